namespace Data.VO.Settings;

public class InvoiceSettingsVO : AppBaseEntity
{
}
