/*
 * Holds one row of a transaction listing drawn from vouchers, invoices, orders, cheques and jobs;
 * ItemType tells which kind of document the row came from. Code, Number, date and note identify
 * the source document for display, and LocalTotal carries its amount.
 */
using Data.VO.Accounts;

namespace Data.VO.Settings
{
    /// <summary>
    /// One row of a transaction listing (recycle bin, posting, search) built from a voucher,
    /// invoice, order, cheque or maintenance job; never stored.
    /// </summary>
    public class TransactionVO : AppBaseEntity
    {
        /// <summary>
        /// Values are set explicitly, so each kind keeps its number even if members are added or
        /// reordered.
        /// </summary>
        public enum ItemTypes
        {
            Voucher = 0,
            Invoice = 1,
            Order = 2,
            Maintenance = 3,
            VoucherCheque = 4,
            Job = 5
        }

        /// <summary>The field a transaction search matches the searched text against.</summary>
        public enum SearchParameters
        {
            /// <summary>
            /// None means no field is chosen for the search.
            /// </summary>
            None = 0,
            Code = 1,
            Amount = 2,
            Note = 3,
            SpecialNumber = 4,
            ChequeNumber = 5
        }

        public virtual string Code { get; set; }
        public virtual int Number { get; set; }
        public virtual string SpecialNumber { get; set; }
        public virtual DateTime ItemDate { get; set; }
        public virtual string Note { get; set; }
        public virtual string ItemKind { get; set; }
        public virtual string ItemKindType { get; set; }
        public virtual ItemTypes ItemType { get; set; }
        public virtual MovementTypes MovementType { get; set; }
        public virtual bool IsPost { get; set; }
        public virtual decimal LocalTotal { get; set; }
        public virtual string DeletedReason { get; set; }
        public virtual Guid? PropertyId { get; set; }
        public virtual string PropertyLocalName { get; set; }
        public virtual string PropertyEnglishName { get; set; }
        public virtual bool IsPointOfSale { get; set; }
        public virtual bool IsTouchScreen { get; set; }
        /// <summary>
        /// Not nullable, so a row without a main voucher carries Guid.Empty here.
        /// </summary>
        public virtual Guid VoucherMainId { get; set; }
        public virtual VoucherChequeVO.ChequeStatuses chequeStatus { get; set; }
    }
}
