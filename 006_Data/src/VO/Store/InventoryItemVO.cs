using Data.VO.Accounts;

namespace Data.VO.Store;

/// <summary>Not stored: a line of an inventory request (opening stock, entry or goods receipt) before it becomes an invoice row.</summary>
public class InventoryItemVO : AppBaseEntity
{
    public virtual ItemVO Item { get; set; }
    public virtual string InputCode { get; set; }
    public virtual string Note { get; set; }
    public virtual string Reference { get; set; }
    public virtual int ItemSequence { get; set; }
    public virtual decimal Quantity { get; set; }
    public virtual decimal ItemPrice { get; set; }
    public virtual DateTime? ExpiryDate { get; set; }
    public virtual StoreVO Store { get; set; }
    public virtual ItemAttributeVO Unit { get; set; }
    public virtual ItemAttributeVO ItemColor { get; set; }
    public virtual ItemAttributeVO ItemSize { get; set; }
    public virtual CostCenterVO CostCenter { get; set; }
}
