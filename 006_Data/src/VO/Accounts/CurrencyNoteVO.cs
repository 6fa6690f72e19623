using Data.Mapping;
using Data.VO.Store;

namespace Data.VO.Accounts
{
    /// <summary>
    /// A bank note of an invoice property's currency, with its picture, for counting cash.
    /// </summary>
    public class CurrencyNoteVO : AppBaseEntity
    {
        public virtual decimal Amount { get; set; }
        public virtual byte[] Photo { get; set; }
        public virtual InvoicePropertiesVO InvoiceProperty { get; set; }
    }

    public class CurrencyNoteMap : EntityWithIdMapping<CurrencyNoteVO>
    {
        public CurrencyNoteMap()
        {
            Map(e => e.Amount);
            Map(e => e.Photo).Length(int.MaxValue);
            References(e => e.InvoiceProperty, "InvoiceProperty").Cascade.None();
        }
    }
}
