/*
 * Audited single-day entry of a vacation order, with its mapping. Each row holds one date and a
 * required link to its VacationOrderVO, which lists these rows ordered by date and cascades saves
 * and deletes to them.
 */
using Data.DAO.Commons;
using Data.Mapping;
using NHibernate.Envers.Configuration.Attributes;
using System;

namespace Data.VO.HR.Vacation
{
    [Audited]
    public class VacationOrderDetailVO : AppBaseEntity
    {
        public virtual DateTime VacationDate { get; set; }

        public virtual VacationOrderVO VacationOrder { get; set; }

        public VacationOrderDetailVO()
            : base()
        {
        }
    }

    public class VacationOrderDetailMap : EntityWithIdMapping<VacationOrderDetailVO>
    {
        public VacationOrderDetailMap()
            : base()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.VacationDate);

            References(x => x.VacationOrder, "VacationOrder").Not.Nullable().Cascade.None().Not.LazyLoad();
        }
    }
}
