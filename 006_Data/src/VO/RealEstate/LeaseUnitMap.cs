/*
 * Maps the cached lease-unit link. Saving it never touches the lease but merges the unit.
 */
using Data.Mapping;

namespace Data.VO.RealEstate
{
    public class LeaseUnitMap : EntityWithIdMapping<LeaseUnitVO>
    {
        public LeaseUnitMap()
        {
            Cache.NonStrictReadWrite();
            References(x => x.LeaseParent, "LeaseParent").Cascade.None();
            References(x => x.Unit, "Unit").Cascade.Merge();
        }
    }

}
