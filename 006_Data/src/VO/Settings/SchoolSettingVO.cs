using Data.Mapping;
using Data.VO.Store;

namespace Data.VO.Settings
{
    /// <summary>
    /// The single row of school settings: the invoice property that school sales use.
    /// </summary>
    public class SchoolSettingVO : AppBaseEntity
    {
        public virtual InvoicePropertiesVO InvoiceSaleProperty { get; set; }
    }

    public class SchoolSettingMap : EntityWithUserEditedMapping<SchoolSettingVO>
    {
        public SchoolSettingMap()
        {
            Cache.NonStrictReadWrite();
            References(x => x.InvoiceSaleProperty, "InvoiceSaleProperty").Cascade.None();
        }
    }
}
