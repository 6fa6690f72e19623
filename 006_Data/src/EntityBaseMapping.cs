/*
 * Generic FluentNHibernate class map that gives every AppBaseEntity subclass the same id, name,
 * creation date, user references, caching and locking setup.
 */
using System;
using System.Linq;
 
using FluentNHibernate.Mapping;
using Data.Mapping;
using Data.VO.Commons;
using Data.VO.UserAccess;
using System.Linq.Expressions;

namespace Data
{
    public class EntityBaseMapping<T> : ClassMap<T> where T : AppBaseEntity
    {
        public EntityBaseMapping()
        {
            Cache.NonStrictReadWrite();

            // GuidComb generates ids in the application, with a time-based part that keeps inserts
            // roughly ordered.
            Id(e => e.Id).GeneratedBy.GuidComb();
            Map(e => e.LocalName);
            Map(e => e.EnglishName);
            Map(e => e.CreatedDate);
            References(x => x.UserEdited, "UserEdited").Cascade.None().LazyLoad().Fetch.Join();
            References(x => x.UserHolding, "UserHolding").Cascade.None().LazyLoad().Fetch.Join();
            Map(e => e.IsOnHold);
            // Updates check a version column for concurrent changes, and dynamic update writes
            // only the changed columns.
            OptimisticLock.Version().DynamicUpdate();

        }
    }
}
