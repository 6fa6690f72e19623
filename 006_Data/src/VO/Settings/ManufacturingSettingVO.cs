namespace Data.VO.Settings;

public class ManufacturingSettingVO : AppBaseEntity
{
}
