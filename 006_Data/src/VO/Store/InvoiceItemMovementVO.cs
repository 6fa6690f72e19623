namespace Data.VO.Store;

public class InvoiceItemMovementVO : AppBaseEntity
{
}
