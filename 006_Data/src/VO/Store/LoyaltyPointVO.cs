/*
 * Records one loyalty movement for a customer on an invoice. Earned points go in PointsIn and
 * redeemed points in PointsOut. The rate fields keep the earning figures that applied at the time,
 * stored beside the points.
 */
using Data.Mapping;
using Data.VO.Accounts;

namespace Data.VO.Store;

/// <summary>The loyalty points a customer earns (PointsIn) or redeems (PointsOut) on an invoice.</summary>
public class LoyaltyPointVO : AppBaseEntity
{
    /// <summary>
    /// Points are whole numbers, while the earning rates below are decimals.
    /// </summary>
    public virtual int PointsIn { get; set; }
    public virtual int PointsOut { get; set; }
    /// <summary>
    /// The default is the local time when the object is built; loading a stored row overwrites it.
    /// </summary>
    public virtual DateTime MovementDate { get; set; } = DateTime.Now;
    public virtual decimal EarnPoint { get; set; }
    public virtual decimal ForAmount { get; set; }
    public virtual decimal ClassificationEarnPoint { get; set; }
    public virtual decimal ClassificationForEachPoint { get; set; }
    public virtual CustomerSupplierVO CustomerSupplier { get; set; }
    public virtual InvoiceVO Invoice { get; set; }
}

public class LoyaltyPointMap : EntityWithIdMapping<LoyaltyPointVO>
{
    public LoyaltyPointMap()
    {
        Map(e => e.PointsIn);
        Map(e => e.PointsOut);
        Map(e => e.MovementDate);
        Map(e => e.EarnPoint);
        Map(e => e.ForAmount);
        Map(e => e.ClassificationEarnPoint);
        Map(e => e.ClassificationForEachPoint);
        References(e => e.CustomerSupplier, "CustomerSupplier").Cascade.None();
        // The invoice and customer links carry no cascade, so both must already be saved.
        References(e => e.Invoice, "Invoice").Cascade.None();
    }
}
