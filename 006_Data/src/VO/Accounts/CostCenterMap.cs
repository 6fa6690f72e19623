/*
 * Sets up the NHibernate mapping for CostCenterVO. The base mapping runs first, then a non-strict
 * read-write second-level cache is enabled, each stored scalar is mapped, and Parent and Supplier
 * are linked through named columns. The computed CodeName and TypeDescrption are not mapped.
 */
using Data.Mapping;
using Data.VO.Accounts;
using System;
using System.Linq.Expressions;

namespace Data.VO.Accounts
{
    public class CostCenterMap : EntityWithNameMapping<CostCenterVO>
    {
        public CostCenterMap()
            : base()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.Note);
            Map(e => e.Number);
            Map(e => e.Code);
            Map(e => e.Type);
            Map(e => e.Manager);
            Map(e => e.StartDate);
            Map(e => e.EndDate);
            Map(e => e.ApproximateCost);
            Map(e => e.TreeLevel);
            Map(e => e.ObjectKind);
            Map(e => e.SiteSupervisor);
            Map(e => e.PhoneSiteSupervisor);
            Map(e => e.City);
            Map(e => e.District);
            Map(e => e.Zone);
            Map(e => e.Plot);
            Map(e => e.Size);
            Map(e => e.ActualDeliveryDate);
            Map(e => e.AdditionalAmount);
            Map(e => e.Reference);
            Map(e => e.ProjectMandatory);
            // Cascade.None means saving or deleting a cost center never touches its parent or
            // supplier. Not.LazyLoad loads both together with the row rather than as proxies.
            References(x => x.Parent, "Parent").Cascade.None().Not.LazyLoad();
            References(e => e.Supplier, "CustomerSupplier").Cascade.None().Not.LazyLoad();
        }
    }
}
