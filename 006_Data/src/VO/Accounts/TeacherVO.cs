/*
 * Records one ledger movement of an account in three pairs of amount columns: local, main and
 * other. Each row is tagged with cost center, project, currency and the voucher or invoice it came
 * from. SetDebit and SetCredit fill a row through the shared Set and then zero the opposite side,
 * so after either call the row holds amounts on one side only. TeacherMap stores only the movement
 * columns and references; the report fields after Invoice are filled in memory.
 */
using Data.Mapping;
using Data.VO.Commons;
using Data.VO.Construction;
using Data.VO.Store;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.Accounts
{
    /// <summary>
    /// A ledger row: one debit or credit movement of an account, written when a voucher or an
    /// invoice is posted.
    /// </summary>
    [Audited]
    public class TeacherVO : AppBaseEntity
    {
        /// <summary>
        /// Starts as the creation time. Set replaces it with the voucher or invoice date, and keeps
        /// it when neither is given.
        /// </summary>
        public virtual DateTime MovementDate { get; set; } = DateTime.Now;
        public virtual int MovementNumber { get; set; }
        public virtual MovementTypes MovementType { get; set; }
        public virtual int ItemOrder { get; set; }
        public virtual string Note { get; set; }
        public virtual string Reference { get; set; }
        /// <summary>
        /// Local amounts are mapped without an explicit precision, while TeacherMap gives main and
        /// other amounts 19 digits with 5 decimals.
        /// </summary>
        public virtual decimal LocalDebit { get; set; }
        public virtual decimal LocalCredit { get; set; }
        public virtual decimal MainDebit { get; set; }
        public virtual decimal MainCredit { get; set; }
        public virtual decimal OtherDebit { get; set; }
        public virtual decimal OtherCredit { get; set; }

        public virtual AccountVO Account { get; set; }
        /// <summary>
        /// Customer is mapped but set only by callers; Set does not touch it.
        /// </summary>
        public virtual CustomerSupplierVO Customer { get; set; }
        public virtual CostCenterVO CostCenter { get; set; }
        public virtual ProjectVO Project { get; set; }
        public virtual CurrencyVO Currency { get; set; }
        public virtual VoucherVO Voucher { get; set; }
        public virtual InvoiceVO Invoice { get; set; }

        // Not stored: filled by the ledger reports.
        public virtual decimal Balance { get; set; }
        public virtual string BookNumber { get; set; }
        public virtual string Document { get; set; }
        public virtual string ChequeNumbers { get; set; }
        public virtual string MovementProperty { get; set; }
        public virtual VoucherVO.VoucherTypes VoucherType { get; set; }
        public virtual InvoiceVO.InvoiceTypes InvoiceType { get; set; }
        public virtual BranchVO Branch { get; set; }
        /// <summary>
        /// Unlike Customer, this customer field is not in TeacherMap.
        /// </summary>
        public virtual CustomerSupplierVO CustomerSupplier { get; set; }
        public virtual Representative.RepresentativeVO Representative { get; set; }
        public virtual IList<InvoiceItemVO> InvoiceItemsList { get; set; }
        public virtual IList<AccountAgingVO> AccountAgingList { get; set; }

        /// <summary>Makes this row a debit of the account in the three currencies; the credit side is cleared.</summary>
        public virtual void SetDebit(AccountVO account, decimal localDebit, decimal mainDebit, decimal otherDebit, CostCenterVO costCenter, ProjectVO project,
            MovementTypes movementType, VoucherVO voucher, InvoiceVO invoice, int movementNumber, string note, string reference, int itemOrder)
        {
            // Set fills the shared fields first, then the debit amounts are written. Example: a
            // row holding LocalCredit 50 that gets SetDebit with 100, 80 and 0 ends with
            // LocalDebit 100, MainDebit 80, OtherDebit 0 and every credit 0.
            Set(account, costCenter, project, movementType, voucher, invoice, movementNumber, note, reference, itemOrder);
            LocalDebit = localDebit; MainDebit = mainDebit; OtherDebit = otherDebit;
            LocalCredit = MainCredit = OtherCredit = 0;
        }

        /// <summary>Makes this row a credit of the account in the three currencies; the debit side is cleared.</summary>
        public virtual void SetCredit(AccountVO account, decimal localCredit, decimal mainCredit, decimal otherCredit, CostCenterVO costCenter, ProjectVO project,
            MovementTypes movementType, VoucherVO voucher, InvoiceVO invoice, int movementNumber, string note, string reference, int itemOrder)
        {
            // Mirrors SetDebit: after SetCredit with 40, 40 and 0, the credits are 40, 40 and 0
            // and every debit is 0, whatever the row held before.
            Set(account, costCenter, project, movementType, voucher, invoice, movementNumber, note, reference, itemOrder);
            LocalCredit = localCredit; MainCredit = mainCredit; OtherCredit = otherCredit;
            LocalDebit = MainDebit = OtherDebit = 0;
        }

        /// <summary>The row takes its date and currency from the voucher, else from the invoice.</summary>
        private void Set(AccountVO account, CostCenterVO costCenter, ProjectVO project, MovementTypes movementType, VoucherVO voucher, InvoiceVO invoice,
            int movementNumber, string note, string reference, int itemOrder)
        {
            Account = account;
            CostCenter = costCenter;
            Project = project;
            MovementType = movementType;
            Voucher = voucher;
            Invoice = invoice;
            MovementNumber = movementNumber;
            Note = note;
            Reference = reference;
            ItemOrder = itemOrder;
            // The voucher wins when both are given, so its date and currency are used even if the
            // invoice's differ. With neither, MovementDate and Currency keep whatever they held.
            if (voucher != null)
            {
                MovementDate = voucher.VoucherDate;
                Currency = voucher.Currency;
            }
            else if (invoice != null)
            {
                MovementDate = invoice.InvoiceDate;
                Currency = invoice.Currency;
            }
        }
    }

    public class TeacherMap : EntityWithUserEditedCreatedDateMapping<TeacherVO>
    {
        public TeacherMap()
        {
            // Named indexes on MovementDate, Account, Voucher and Invoice serve ledger queries
            // filtered by date, account or source document.
            Map(e => e.MovementDate).Index("TeacherVO_MovementDate");
            Map(e => e.MovementNumber);
            Map(e => e.MovementType);
            Map(e => e.ItemOrder);
            // Notes are capped at 4000 characters in the schema.
            Map(e => e.Note).Length(4000);
            Map(e => e.Reference);
            Map(e => e.LocalDebit);
            Map(e => e.LocalCredit);
            Map(e => e.MainDebit).Precision(19).Scale(5);
            Map(e => e.MainCredit).Precision(19).Scale(5);
            Map(e => e.OtherDebit).Precision(19).Scale(5);
            Map(e => e.OtherCredit).Precision(19).Scale(5);
            References(e => e.Account, "Account").Index("TeacherVO_Account").Cascade.None();
            References(e => e.Customer, "Customer").Cascade.None();
            References(e => e.CostCenter, "CostCenter").Cascade.None();
            References(e => e.Project, "Project").Cascade.None();
            References(e => e.Currency, "Currency").Cascade.None();
            References(e => e.Voucher, "Voucher").Index("TeacherVO_Voucher").Cascade.None();
            References(e => e.Invoice, "Invoice").Index("TeacherVO_Invoice").Cascade.None();
        }
    }
}
