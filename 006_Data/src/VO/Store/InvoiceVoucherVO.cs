namespace Data.VO.Store;

public class InvoiceVoucherVO : AppBaseEntity
{
}
