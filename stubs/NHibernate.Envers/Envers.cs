// Stand-in for NHibernate.Envers (entity auditing), which no registry serves here. It carries the
// audit attributes and the audit reader that the Data part calls, and keeps no audit history: the
// reader finds no revisions and every audit query answers an empty result.
using System.Collections;
using NHibernate.Envers.Query;

namespace NHibernate.Envers.Configuration.Attributes
{
    public enum RelationTargetAuditMode { Audited, NotAudited }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field)]
    public class AuditedAttribute : Attribute
    {
        public RelationTargetAuditMode TargetAuditMode { get; set; } = RelationTargetAuditMode.Audited;
        public bool WithModifiedFlag { get; set; }
    }
}

namespace NHibernate.Envers
{
    public class DefaultRevisionEntity
    {
        public virtual int Id { get; set; }
        public virtual DateTime RevisionDate { get; set; } = DateTime.Now;
    }

    public interface IRevisionEntityInfo<out TEntity, out TRevisionEntity>
    {
        TEntity Entity { get; }
        TRevisionEntity RevisionEntity { get; }
    }

    public class CrossTypeRevisionChangesReader
    {
        public ISet<System.Type> FindEntityTypes(long revision) => new HashSet<System.Type>();
    }

    public class AuditReader
    {
        /// <summary>
        /// Gives default without reading anything, where Envers loads the entity as it stood at
        /// that revision.
        /// </summary>
        public Task<T> FindAsync<T>(object primaryKey, long revision) => Task.FromResult(default(T));
        /// <summary>
        /// Ignores persist and gives a new revision entity on each call, where Envers returns the
        /// one revision entity of the current transaction.
        /// </summary>
        public Task<object> GetCurrentRevisionAsync(bool persist) => Task.FromResult<object>(new DefaultRevisionEntity());
        public Task<IEnumerable<long>> GetRevisionsAsync(System.Type entityType, object primaryKey) => Task.FromResult(Enumerable.Empty<long>());
        public AuditQueryCreator CreateQuery() => new();
        public CrossTypeRevisionChangesReader CrossTypeRevisionChangesReader() => new();
    }

    public static class AuditReaderFactory
    {
        public static AuditReader Auditer(this ISession session) => new();
    }
}

namespace NHibernate.Envers.Query
{
    public class AuditCriterion { }
    public class AuditProjection { }

    public class AuditProperty
    {
        public AuditCriterion Eq(object value) => new();
        public AuditProjection Max() => new();
    }

    public static class AuditEntity
    {
        public static AuditProperty Id() => new();
        public static AuditProperty RevisionNumber() => new();
        public static AuditCriterion Conjunction() => new();
    }

    public class AuditQuery
    {
        /// <summary>
        /// Criteria and projections are dropped and no query runs, so results come back empty or
        /// default, unlike Envers.
        /// </summary>
        public AuditQuery Add(AuditCriterion criterion) => this;
        public AuditQuery AddProjection(AuditProjection projection) => this;
        public IList GetResultList() => new ArrayList();
        public Task<IList> GetResultListAsync() => Task.FromResult<IList>(new ArrayList());
        public Task<IList<T>> GetResultListAsync<T>() => Task.FromResult<IList<T>>(new List<T>());
        public Task<T> GetSingleResultAsync<T>() => Task.FromResult(default(T));
    }

    public class EntityAuditQuery<T>
    {
        public EntityAuditQuery<T> Add(AuditCriterion criterion) => this;
        public EntityAuditQuery<T> TraverseRelation(string associationName, SqlCommand.JoinType joinType) => this;
        public EntityAuditQuery<T> Up() => this;
        public Task<IEnumerable<T>> ResultsAsync() => Task.FromResult(Enumerable.Empty<T>());
    }

    public class AuditQueryCreator
    {
        public AuditQuery ForRevisionsOfEntity(System.Type entity, bool selectEntitiesOnly, bool selectDeletedEntities) => new();
        public AuditQuery ForEntitiesModifiedAtRevision(System.Type entity, long revision) => new();
        public EntityAuditQuery<T> ForEntitiesAtRevision<T>(long revision) => new();
        public EntityAuditQuery<IRevisionEntityInfo<TEntity, TRevisionEntity>> ForHistoryOf<TEntity, TRevisionEntity>() => new();
    }
}

namespace NHibernate.Envers.Synchronization
{
    /// <summary>Where audit work would be queued at flush; the stand-in queues nothing.</summary>
    public class AuditProcess { }
}
