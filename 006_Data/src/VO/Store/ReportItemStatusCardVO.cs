namespace Data.VO.Store;

public class ReportItemStatusCardVO : AppBaseEntity
{
}
