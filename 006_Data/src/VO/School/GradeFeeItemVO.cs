/*
 * Stores one priced item line of a grade fee and maps it, with its changes audited. The grade fee
 * reference is required; the item and cost center links never cascade, so they must already be
 * saved.
 */
using Data.Mapping;
using Data.VO.Accounts;
using Data.VO.Store;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.School
{
    /// <summary>
    /// One item of a grade fee or price plan with its price, optionally for one cost center.
    /// </summary>
    [Audited]
    public class GradeFeeItemVO : AppBaseEntity
    {
        public virtual GradeFeeVO GradeFee { get; set; }
        public virtual int ItemSequence { get; set; }
        public virtual ItemVO Item { get; set; }
        public virtual CostCenterVO CostCenter { get; set; }
        public virtual decimal Price { get; set; }
    }

    public class GradeFeeItemMap : EntityWithIdMapping<GradeFeeItemVO>
    {
        public GradeFeeItemMap()
        {
            Map(e => e.ItemSequence);
            Map(e => e.Price);
            References(x => x.GradeFee, "GradeFee").Not.Nullable().Cascade.None();
            // Loaded together with the line, so the item is at hand without a further lazy fetch.
            References(x => x.Item, "Item").Cascade.None().Not.LazyLoad();
            References(x => x.CostCenter, "CostCenter").Cascade.None();
        }
    }
}
