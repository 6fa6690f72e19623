/*
 * Defines the settings for one kind of cash-up and the note values its cashier counts, along with
 * their maps. CashUpPropertyMap stores the flags, and references the cashier, supervisor, branch
 * and cash-box accounts with no cascade. The note list belongs to the setting and is read back in
 * SequenceNumber order.
 */
using Data.Mapping;
using Data.VO.Commons;

namespace Data.VO.Accounts.Cashup
{
    /// <summary>
    /// Settings of one kind of cash-up: which cashier it closes, what it takes in and the accounts
    /// its entry voucher uses.
    /// </summary>
    public class CashUpPropertyVO : AppBaseEntity
    {
        public virtual string Code { get; set; }
        public virtual int IdNumber { get; set; }
        /// <summary>
        /// Mapped with an unlimited length, so the whole icon fits in one binary column.
        /// </summary>
        public virtual byte[] ImageIco { get; set; }
        /// <summary>1 marks the default setting.</summary>
        public virtual int IsDefault { get; set; }
        /// <summary>
        /// New settings show invoices unless this is switched off; the other Show flags start
        /// false.
        /// </summary>
        public virtual bool ShowInvoices { get; set; } = true;
        public virtual bool ShowSaleReturn { get; set; }
        public virtual bool ShowPaymentVouchers { get; set; }
        public virtual bool ShowReceiptVouchers { get; set; }
        /// <summary>Whether the cash-up stops at the chosen time rather than taking everything not yet cashed up.</summary>
        public virtual bool CashUpToDateTime { get; set; }
        public virtual bool IncludePrintItems { get; set; }
        /// <summary>Whether a cash-up makes the manufacturing invoice of the items it sold.</summary>
        public virtual CommonVO.ToggleOption AutoManufacturing { get; set; }
        public virtual UserVO Cashier { get; set; }
        public virtual UserVO Supervisor { get; set; }
        public virtual BranchVO Branch { get; set; }
        public virtual AccountVO AccountCash { get; set; }
        public virtual AccountVO AccountShortage { get; set; }
        public virtual AccountVO AccountSurplus { get; set; }
        public virtual AccountVO AccountReceiptCashBox { get; set; }
        public virtual AccountVO AccountPaymentCashBox { get; set; }
        public virtual AccountVO SaleReturnCashBox { get; set; }
        /// <summary>
        /// Starts empty, so notes can be added to a new setting before it is first saved.
        /// </summary>
        public virtual IList<CashNoteVO> CashNoteList { get; set; } = new List<CashNoteVO>();
    }

    /// <summary>A bank note value the cashier counts at cash-up.</summary>
    public class CashNoteVO : AppBaseEntity
    {
        public virtual int SequenceNumber { get; set; }
        /// <summary>
        /// The face value of one note; counted notes multiplied by this value give the cash total.
        /// </summary>
        public virtual decimal NoteUnit { get; set; }
    }

    public class CashUpPropertyMap : EntityWithNameMapping<CashUpPropertyVO>
    {
        public CashUpPropertyMap()
        {
            Map(e => e.Code);
            Map(e => e.IdNumber);
            Map(e => e.ImageIco).Length(int.MaxValue);
            Map(e => e.IsDefault);
            Map(e => e.ShowInvoices);
            Map(e => e.ShowSaleReturn);
            Map(e => e.ShowPaymentVouchers);
            Map(e => e.ShowReceiptVouchers);
            Map(e => e.CashUpToDateTime);
            Map(e => e.IncludePrintItems);
            Map(e => e.AutoManufacturing);
            References(e => e.Cashier, "Cashier").Cascade.None();
            References(e => e.Supervisor, "Supervisor").Cascade.None();
            References(e => e.Branch, "Branch").Cascade.None();
            References(e => e.AccountCash, "AccountCash").Cascade.None();
            References(e => e.AccountShortage, "AccountShortage").Cascade.None();
            References(e => e.AccountSurplus, "AccountSurplus").Cascade.None();
            References(e => e.AccountReceiptCashBox, "AccountReceiptCashBox").Cascade.None();
            References(e => e.AccountPaymentCashBox, "AccountPaymentCashBox").Cascade.None();
            References(e => e.SaleReturnCashBox, "SaleReturnCashBox").Cascade.None();
            // The key is written from the parent side because the map is not Inverse and
            // CashNoteVO holds no reference back. AllDeleteOrphan deletes a note once it is
            // removed from the list, and OrderBy makes the loaded order follow SequenceNumber, not
            // the order of insertion.
            HasMany(e => e.CashNoteList).KeyColumn("CashUpProperty").Cascade.AllDeleteOrphan().OrderBy("SequenceNumber");
        }
    }

    /// <summary>
    /// Maps only the id and the two values; the CashUpProperty key column is filled by the parent's
    /// HasMany.
    /// </summary>
    public class CashNoteMap : EntityWithIdMapping<CashNoteVO>
    {
        public CashNoteMap()
        {
            Map(e => e.SequenceNumber);
            Map(e => e.NoteUnit);
        }
    }
}
