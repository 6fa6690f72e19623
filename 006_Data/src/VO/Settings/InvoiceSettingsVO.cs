using Data.Mapping;

namespace Data.VO.Settings
{
    public class InvoiceSettingsVO : AppBaseEntity
    {
    }

    public class InvoiceSettingsMap : EntityWithNameMapping<InvoiceSettingsVO>
    {
        public InvoiceSettingsMap()
        {
        }
    }
}
