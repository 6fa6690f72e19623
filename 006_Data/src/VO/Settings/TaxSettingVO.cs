namespace Data.VO.Settings;

public class TaxSettingVO : AppBaseEntity
{
}
