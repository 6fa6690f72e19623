using Data.Mapping;

namespace Data.VO.Store;

/// <summary>
/// A table (or level) of a restaurant floor plan, with its status and the form it opens.
/// </summary>
public class FloorPlanVO : AppBaseEntity
{
    public enum Statuses { Free = 0, Occupied, Orderd, Merged, UnderReview }
    public enum PropertTypes { Invoice = 0, Order, Voucher, StockTransfer, ManufacturingProperty, MaintenanceRequest, MaintenanceJob, MaintenanceContract, CashUp }

    public virtual int Number { get; set; }
    public virtual bool Hide { get; set; }
    public virtual Statuses Status { get; set; }
    public virtual DateTime LastUpdated { get; set; } = DateTime.Now;
    public virtual Guid CostCenterId { get; set; }
    public virtual string PropertyFormID { get; set; }
    public virtual Guid? PropertyID { get; set; }
    public virtual PropertTypes PropertType { get; set; }
    /// <summary>Not stored: the name of the form the table opens.</summary>
    public virtual string PropertyName { get; set; }
    public virtual FloorPlanVO FloorLevel { get; set; }
}

public class FloorPlanMap : EntityWithNameMapping<FloorPlanVO>
{
    public FloorPlanMap()
    {
        Map(e => e.Number);
        Map(e => e.Hide);
        Map(e => e.Status);
        Map(e => e.LastUpdated);
        Map(e => e.CostCenterId);
        Map(e => e.PropertyFormID);
        Map(e => e.PropertyID);
        Map(e => e.PropertType);
        References(e => e.FloorLevel, "FloorLevel").Cascade.None();
    }
}
