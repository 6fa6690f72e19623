namespace Data.VO.Commons;

public class DiscountVO : AppBaseEntity
{
}
