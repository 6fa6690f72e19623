/*
 * Records one cashier's cash-up: a count and a total for each kind of sale, return, payment and
 * receipt, the cash handed over, and the net, shortage and surplus amounts derived from them. The
 * map stores every total, including the three derived ones, and references the cashier, accounts
 * and settings with no cascade. The entry voucher is merged along with the cash-up. The document
 * lists are not mapped and are filled separately.
 */
using Data.Mapping;
using Data.VO.Accounts.Representative;
using Data.VO.Commons;
using Data.VO.Store;
using Data.VO.Store.Manufacturing;

namespace Data.VO.Accounts.Cashup
{
    /// <summary>
    /// A cashier's cash-up: the sales, returns and cash vouchers since the last one, the cash
    /// handed over and the entry voucher that books the difference.
    /// </summary>
    public class CashUpVO : AppBaseEntity
    {
        public virtual int Number { get; set; }
        public virtual string Note { get; set; }
        /// <summary>
        /// Both ends of the period default to the moment the object is created; they should be set
        /// before the totals are gathered.
        /// </summary>
        public virtual DateTime CashUpFrom { get; set; } = DateTime.Now;
        public virtual DateTime CashUpTo { get; set; } = DateTime.Now;

        /// <summary>
        /// Counts and totals come in pairs per payment kind; multi-payment invoices split their
        /// amount between MultiCashTotal and MultiCardTotal.
        /// </summary>
        public virtual int CashInvoiceCount { get; set; }
        public virtual decimal CashTotal { get; set; }
        public virtual int CardInvoiceCount { get; set; }
        public virtual decimal CardTotal { get; set; }
        public virtual int MultiInvoiceCount { get; set; }
        public virtual decimal MultiCashTotal { get; set; }
        public virtual decimal MultiCardTotal { get; set; }
        public virtual int CreditInvoiceCount { get; set; }
        public virtual decimal CreditTotal { get; set; }
        /// <summary>
        /// Stored as given, not summed from the totals above in this class.
        /// </summary>
        public virtual decimal SalesTotal { get; set; }
        public virtual decimal SalesDiscount { get; set; }

        public virtual int ReturnCashCount { get; set; }
        public virtual decimal ReturnCashTotal { get; set; }
        public virtual int ReturnCreditCount { get; set; }
        public virtual decimal ReturnCreditTotal { get; set; }
        public virtual int ReturnOrderCount { get; set; }
        public virtual decimal ReturnOrderTotal { get; set; }
        public virtual int ReturnWithoutVoucherCount { get; set; }
        public virtual decimal ReturnWithoutVoucherTotal { get; set; }
        /// <summary>
        /// Stored as given, not summed from the return totals in this class.
        /// </summary>
        public virtual decimal ReturnInvoicesTotal { get; set; }

        public virtual int PaymentCashCount { get; set; }
        public virtual decimal PaymentCashTotal { get; set; }
        public virtual int PaymentChequeCount { get; set; }
        public virtual decimal PaymentChequeTotal { get; set; }
        public virtual int PaymentPDCCount { get; set; }
        public virtual decimal PaymentPDCTotal { get; set; }
        public virtual int ReceiptCashCount { get; set; }
        public virtual decimal ReceiptCashTotal { get; set; }
        public virtual int ReceiptChequeCount { get; set; }
        public virtual decimal ReceiptChequeTotal { get; set; }
        public virtual int ReceiptPDCCount { get; set; }
        public virtual decimal ReceiptPDCTotal { get; set; }

        /// <summary>The cash the cashier hands over.</summary>
        public virtual decimal AmountReceived { get; set; }
        /// <summary>Cash taken by cash and multi-payment invoices.</summary>
        public virtual decimal InvoicesCashTotal => CashTotal + MultiCashTotal;
        /// <summary>
        /// The cash the drawer should hold: cash sales and receipts less payments and cash returns.
        /// Example: sales 1000, receipts 200, payments 150, returns 50 give 1000. This and the two
        /// amounts below are always derived from the totals; they are stored so that queries can
        /// read them, and a value assigned to them is ignored.
        /// </summary>
        public virtual decimal CashNetTotal { get => InvoicesCashTotal + ReceiptCashTotal - PaymentCashTotal - ReturnCashTotal; set { } }
        /// <summary>
        /// Example: with a CashNetTotal of 1000 and 950 received, the shortage is 50 and the
        /// surplus 0.
        /// </summary>
        public virtual decimal AmountShortage { get => AmountReceived < CashNetTotal ? CashNetTotal - AmountReceived : 0; set { } }
        /// <summary>
        /// Example: with a CashNetTotal of 1000 and 1020 received, the surplus is 20 and the
        /// shortage 0. When the two amounts are equal, both are 0, so at most one of them is ever
        /// nonzero.
        /// </summary>
        public virtual decimal AmountSurplus { get => AmountReceived > CashNetTotal ? AmountReceived - CashNetTotal : 0; set { } }

        public virtual UserVO Cashier { get; set; }
        public virtual UserVO Supervisor { get; set; }
        public virtual RepresentativeVO Representative { get; set; }
        public virtual BranchVO Branch { get; set; }
        public virtual CashUpPropertyVO CashUpProperty { get; set; }
        public virtual AccountVO AccountCash { get; set; }
        public virtual AccountVO AccountShortage { get; set; }
        public virtual AccountVO AccountSurplus { get; set; }
        public virtual VoucherVO Voucher { get; set; }
        public virtual ManufacturingInvoiceVO ManufacturingInvoice { get; set; }

        /// <summary>The documents the cash-up covers, loaded by the DAOs; the invoices and vouchers refer back to it.</summary>
        public virtual IList<InvoiceVO> Invoices { get; set; }
        public virtual IList<InvoiceVO> ReturnSaleInvoices { get; set; }
        public virtual IList<VoucherVO> Vouchers { get; set; }
        public virtual IList<InvoiceItemVO> InvoiceItems { get; set; }
    }

    /// <summary>
    /// The base map adds UserEdited and CreatedDate but no name columns, since a cash-up has none.
    /// </summary>
    public class CashUpMap : EntityWithUserEditedCreatedDateMapping<CashUpVO>
    {
        public CashUpMap()
        {
            Map(e => e.Number);
            Map(e => e.Note);
            Map(e => e.CashUpFrom);
            Map(e => e.CashUpTo);
            Map(e => e.CashInvoiceCount);
            Map(e => e.CashTotal);
            Map(e => e.CardInvoiceCount);
            Map(e => e.CardTotal);
            Map(e => e.MultiInvoiceCount);
            Map(e => e.MultiCashTotal);
            Map(e => e.MultiCardTotal);
            Map(e => e.CreditInvoiceCount);
            Map(e => e.CreditTotal);
            Map(e => e.SalesTotal);
            Map(e => e.SalesDiscount);
            Map(e => e.ReturnCashCount);
            Map(e => e.ReturnCashTotal);
            Map(e => e.ReturnCreditCount);
            Map(e => e.ReturnCreditTotal);
            Map(e => e.ReturnOrderCount);
            Map(e => e.ReturnOrderTotal);
            Map(e => e.ReturnWithoutVoucherCount);
            Map(e => e.ReturnWithoutVoucherTotal);
            Map(e => e.ReturnInvoicesTotal);
            Map(e => e.PaymentCashCount);
            Map(e => e.PaymentCashTotal);
            Map(e => e.PaymentChequeCount);
            Map(e => e.PaymentChequeTotal);
            Map(e => e.PaymentPDCCount);
            Map(e => e.PaymentPDCTotal);
            Map(e => e.ReceiptCashCount);
            Map(e => e.ReceiptCashTotal);
            Map(e => e.ReceiptChequeCount);
            Map(e => e.ReceiptChequeTotal);
            Map(e => e.ReceiptPDCCount);
            Map(e => e.ReceiptPDCTotal);
            Map(e => e.AmountReceived);
            // On save, NHibernate writes the getter's current value. On load, the column goes into
            // the empty setter, so the loaded object shows amounts recomputed from its loaded
            // totals rather than the stored ones.
            Map(e => e.CashNetTotal);
            Map(e => e.AmountShortage);
            Map(e => e.AmountSurplus);
            References(e => e.Cashier, "Cashier").Cascade.None();
            References(e => e.Supervisor, "Supervisor").Cascade.None();
            References(e => e.Representative, "Representative").Cascade.None();
            References(e => e.Branch, "Branch").Cascade.None();
            References(e => e.CashUpProperty, "CashUpProperty").Cascade.None();
            References(e => e.AccountCash, "AccountCash").Cascade.None();
            References(e => e.AccountShortage, "AccountShortage").Cascade.None();
            References(e => e.AccountSurplus, "AccountSurplus").Cascade.None();
            // Merge cascade: when the cash-up is merged into a session, its voucher is merged too;
            // the other save and delete operations do not cascade to it.
            References(e => e.Voucher, "Voucher").Cascade.Merge();
            // No cascade, so the manufacturing invoice has to be saved on its own before the
            // cash-up refers to it.
            References(e => e.ManufacturingInvoice, "ManufacturingInvoice").Cascade.None();
        }
    }
}
