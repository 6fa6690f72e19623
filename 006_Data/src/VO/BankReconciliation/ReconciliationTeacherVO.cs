/*
 * Records whether a teacher is reconciled within one reconciliation and maps it to the database.
 * The mapping uses a non-strict read-write cache and loads both references eagerly, without
 * cascading saves or deletes to either.
 */
using Data.Mapping;
using Data.VO.Accounts;

namespace Data.VO.BankReconciliation
{
    public class ReconciliationTeacherVO : AppBaseEntity
    {
        public virtual TeacherVO Teacher { get; set; }
        public virtual ReconciliationVO Reconciliation { get; set; }
        public virtual bool IsReconciled { get; set; }
    }
    public class ReconciliationTeacherMap : EntityWithIdMapping<ReconciliationTeacherVO>
    {
        public ReconciliationTeacherMap()
        {

            Cache.NonStrictReadWrite();

            Map(e => e.IsReconciled);

            References(x => x.Reconciliation, "Reconciliation").Cascade.None().Not.LazyLoad();
            References(x => x.Teacher, "Teacher").Cascade.None().Not.LazyLoad();

        }
    }
}
