namespace Data.VO.Store.Manufacturing;

public class ItemRawVO : AppBaseEntity
{
}
