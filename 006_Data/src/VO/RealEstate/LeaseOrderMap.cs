/*
 * Maps the cached lease-to-order link. Both sides are required and load eagerly, and the lease is
 * indexed and never cascaded.
 */
using System;
using System.Linq;
using Data.Mapping;

namespace Data.VO.RealEstate
{
    public class LeaseOrderMap : EntityWithIdMapping<LeaseOrderVO>
    {
        public LeaseOrderMap()
        {
            Cache.NonStrictReadWrite();
            References(x => x.LeaseParent, "LeaseParent").Cascade.None().Not.LazyLoad().Not.Nullable()
                .Index("LeaseParent");
            // Merging this row also merges the attached order.
            References(x => x.LeaseOrder, "LeaseOrder").Cascade.Merge().Not.LazyLoad().Not.Nullable();
        }
    }
}
