namespace Data.VO.Settings;

public class ItemSettingVO : AppBaseEntity
{
}
