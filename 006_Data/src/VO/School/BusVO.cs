using Data.Mapping;
using NHibernate.Envers.Configuration.Attributes;
using System.Collections.Generic;

namespace Data.VO.School
{
    /// <summary>
    /// A school bus with its seats and its fee for each kind of subscription; audited.
    /// </summary>
    [Audited]
    public class BusVO : AppBaseEntityWithCode
    {
        public virtual int Capacity { get; set; }
        public virtual IList<BusFeeVO> BusFees { get; set; } = new List<BusFeeVO>();
    }

    /// <summary>
    /// The fee of one kind of bus subscription.
    /// </summary>
    [Audited]
    public class BusFeeVO : AppBaseEntity
    {
        public virtual BusVO Bus { get; set; }
        public virtual EnrollmentManagementVO.BusSubscriptions BusSubscription { get; set; }
        public virtual decimal Price { get; set; }
    }

    public class BusMap : EntityWithNameAndUserEditedCreatedDateMapping<BusVO>
    {
        public BusMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.Code);
            Map(e => e.Number);
            Map(e => e.Capacity);
            HasMany(e => e.BusFees).KeyColumn("Bus").Not.LazyLoad().Inverse().Not.KeyNullable().Not.KeyUpdate().Cascade.AllDeleteOrphan();
        }
    }

    public class BusFeeMap : EntityWithIdMapping<BusFeeVO>
    {
        public BusFeeMap()
        {
            Map(e => e.BusSubscription);
            Map(e => e.Price);
            References(x => x.Bus, "Bus").Not.Nullable().Cascade.None();
        }
    }
}
