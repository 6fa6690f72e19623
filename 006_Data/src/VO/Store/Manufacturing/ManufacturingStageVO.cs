namespace Data.VO.Store.Manufacturing;

public class ManufacturingStageVO : AppBaseEntity
{
}
