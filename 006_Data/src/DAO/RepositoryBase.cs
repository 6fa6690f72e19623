using System.Collections;
using NHibernate;
using NLog;

namespace Data.DAO
{
    /// <summary>
    /// Base of the DAOs: one shared session of the connected database. A caller that disposes it
    /// gets a new one on the next read of Session.
    /// </summary>
    public class RepositoryBase
    {
        private static ISession _session;

        /// <summary>The session of the current caller where a program keeps one per caller (the web program:
        /// one per request or circuit); null, or none set, means the shared session.</summary>
        public static Func<ISession> SessionOfCaller { get; set; }

        /// <summary>Null until a connection has built the session factory.</summary>
        public static ISession Session
        {
            get
            {
                var session = SessionOfCaller?.Invoke() is { IsOpen: true } own ? own
                    : _session is { IsOpen: true } ? _session : _session = SessionFactoryGenerator.SessionFactory?.OpenSession();
                // A query marked read-only restores, when it ends, the flag it found: two that overlap can leave the
                // session read-only, and whatever it loads after that is never updated. Each caller gets it writable.
                if (session != null)
                    session.DefaultReadOnly = false;
                return session;
            }
        }

        /// <summary>A session of its own, for work the caller disposes when done.</summary>
        public static Task<ISession> GetSessionForAsyncOperation(CancellationToken cancellationToken = default)
        {
            return Task.FromResult(SessionFactoryGenerator.SessionFactory.OpenSession());
        }

        public static Task RefreshEntityAsync(EntityBase entity) => Session.RefreshAsync(entity);

        public static void SessionClear() => Session?.Clear();

        /// <summary>Closes the shared session (not a caller's own), as when its factory is replaced.</summary>
        public static void SharedSessionDispose() { _session?.Dispose(); _session = null; }

        private static string Saved(object entity) => Message(entity, "تم الحفظ بنجاح", "was Saved successfully");
        private static string Deleted(object entity) => Message(entity, "تم الحذف بنجاح", "was Deleted successfully");

        private static string Message(object entity, string local, string english)
        {
            var name = (entity as AppBaseEntity)?.Name;
            return AppBaseEntity.RightToLeft ? $"{name}\n {local}" : $"{name} {english}";
        }

        /// <summary>Runs the work in a transaction of the shared session: committed when it ends, rolled back when it throws.</summary>
        public async Task<TResult> ExecuteUpdateWithSessionAsync<TResult>(Func<ISession, CancellationToken, Task<TResult>> work, CancellationToken cancellationToken = default, System.Data.IsolationLevel isolationLevel = System.Data.IsolationLevel.Unspecified)
        {
            var session = Session;
            using var transaction = session.BeginTransaction(isolationLevel);
            try
            {
                var result = await work(session, cancellationToken);
                await transaction.CommitAsync(cancellationToken);
                return result;
            }
            catch
            {
                await transaction.RollbackAsync(cancellationToken);
                session.Clear();
                throw;
            }
        }

        private Task<string> Write(Func<ISession, CancellationToken, Task> work, string message, CancellationToken cancellationToken = default)
        {
            return ExecuteUpdateWithSessionAsync(async (session, ct) =>
            {
                await work(session, ct);
                return message;
            }, cancellationToken);
        }

        /// <summary>Saves a new entity or updates a stored one; one that can't be attached is merged.</summary>
        private static async Task Store(ISession session, object entity, CancellationToken cancellationToken)
        {
            if (entity is EntityBase entityBase)
                entityBase.IsOnHold = false;
            try
            {
                await session.SaveOrUpdateAsync(entity, cancellationToken);
            }
            catch (HibernateException e) when (e is NonUniqueObjectException || e.Message.Contains("two open sessions"))
            {
                // Another instance under the same Id, or an entity still tied to a session of its own
                // reading: its state is merged instead.
                await session.MergeAsync(entity, cancellationToken);
            }
        }

        public Task<string> PersistAsync<T>(T entity, CancellationToken cancellationToken = default) where T : class
            => Write((session, ct) => Store(session, entity, ct), Saved(entity), cancellationToken);

        /// <summary>Merges the entity into the session; a new entity takes the Id it was stored under.</summary>
        public async Task<string> MergeAsync<T>(T entity, CancellationToken cancellationToken = default) where T : class
        {
            // A record the shared session holds (read back by the business to be saved) whose lists
            // were replaced by new ones is merged from a session of its own, and the shared session
            // lets go of the stale copy.
            if (Session.Contains(entity) && HasReplacedLists(entity))
            {
                if (entity is EntityBase onHold)
                    onHold.IsOnHold = false;
                await InOwnSession(own => own.MergeAsync(entity, cancellationToken), cancellationToken);
                SessionClear();
                return Saved(entity);
            }
            return await Write(async (session, ct) =>
            {
                if (entity is EntityBase entityBase)
                    entityBase.IsOnHold = false;
                // An entity the session still holds from its reading is merged as a detached copy, so
                // lists the screen replaced (on it or on its rows) are taken as they are; so is one merged
                // while the session holds another record whose lists were replaced, which its flush refuses.
                if (session.Contains(entity) || HoldsReplacedLists(session))
                    session.Clear();
                var merged = await session.MergeAsync(entity, ct);
                if (entity is EntityBase original && merged is EntityBase stored)
                    original.Id = stored.Id;
            }, Saved(entity), cancellationToken);
        }

        private static bool HoldsReplacedLists(ISession session) =>
            session.GetSessionImplementation().PersistenceContext.EntityEntries.Keys.Cast<object>().Any(HasReplacedLists);

        private static bool HasReplacedLists(object entity)
        {
            var metadata = Session.SessionFactory.GetClassMetadata(NHibernateUtil.GetClass(entity));
            return metadata.PropertyNames.Where((_, i) => metadata.PropertyTypes[i].IsCollectionType)
                .Any(name => metadata.GetPropertyValue(entity, name) is { } list && list is not NHibernate.Collection.IPersistentCollection);
        }

        public Task<string> DeleteAsync<T>(T entity, CancellationToken cancellationToken = default) where T : class
            => Write((session, ct) => session.DeleteAsync(entity, ct), Deleted(entity), cancellationToken);

        /// <summary>Saves the list in one transaction, flushing every batchSize entities.</summary>
        public Task<string> PersistList<T>(IEnumerable<T> list, int batchSize = 100) where T : class
        {
            return Write(async (session, ct) =>
            {
                var count = 0;
                foreach (var entity in list)
                {
                    await Store(session, entity, ct);
                    if (++count % batchSize == 0)
                        await session.FlushAsync(ct);
                }
            }, Saved(list.FirstOrDefault()));
        }

        /// <summary>Merges the list in one transaction, flushing every batchSize entities; a new entity takes the Id it was stored under.</summary>
        public Task<string> MergeList<T>(IEnumerable<T> list, int batchSize = 100) where T : class
        {
            return Write(async (session, ct) =>
            {
                var count = 0;
                foreach (var entity in list)
                {
                    var merged = await session.MergeAsync(entity, ct);
                    if (entity is EntityBase original && merged is EntityBase stored)
                        original.Id = stored.Id;
                    if (++count % batchSize == 0)
                        await session.FlushAsync(ct);
                }
            }, Saved(list.FirstOrDefault()));
        }

        public Task<string> DeleteListAsync<T>(IEnumerable<T> list, CancellationToken cancellationToken = default) where T : class
        {
            return Write(async (session, ct) =>
            {
                foreach (var entity in list)
                    await session.DeleteAsync(entity, ct);
            }, Deleted(list.FirstOrDefault()), cancellationToken);
        }

        /// <summary>Sets one property of the stored entity (and of the given instance) by an HQL update, in a session
        /// of its own: the shared one may hold records whose lists were replaced, which its flush refuses.</summary>
        public async Task<string> UpdateAsync<T>(T entity, string propertyName, object value) where T : EntityBase
        {
            entity.GetType().GetProperty(propertyName)?.SetValue(entity, value);
            await InOwnSession(own => own.CreateQuery($"UPDATE {EntityName(entity)} SET {propertyName} = :value WHERE Id = :id")
                .SetParameter("value", value).SetParameter("id", entity.Id).ExecuteUpdateAsync());
            return Saved(entity);
        }

        /// <summary>Runs the work in a transaction of a session of its own, committed when it ends.</summary>
        private static async Task InOwnSession(Func<ISession, Task> work, CancellationToken cancellationToken = default)
        {
            using var own = SessionFactoryGenerator.SessionFactory.OpenSession();
            using var transaction = own.BeginTransaction();
            await work(own);
            await transaction.CommitAsync(cancellationToken);
        }

        /// <summary>Sets one property on every stored row of the entity's type that meets the condition.</summary>
        public Task<string> UpdateWhereAsync<T>(T entity, string propertyName, object value, string whereCondition) where T : EntityBase
        {
            return Write((session, ct) => session.CreateQuery($"UPDATE {EntityName(entity)} SET {propertyName} = :value WHERE {whereCondition}")
                .SetParameter("value", value).ExecuteUpdateAsync(ct), Saved(entity));
        }

        private static string EntityName(object entity) => NHibernateUtil.GetClass(entity).Name;

        public async Task<TResult> ExecuteWithSessionAsync<TResult>(Func<ISession, Task<TResult>> work) => await work(Session);

        public async Task ExecuteWithSessionAsync(Func<ISession, Task> work) => await work(Session);

        private static IQuery Query(string hql, IEnumerable<(string Name, object Value)> parameters)
        {
            var query = Session.CreateQuery(hql);
            foreach (var (name, value) in parameters ?? [])
            {
                if (value is IEnumerable list and not string)
                    query.SetParameterList(name, list);
                else
                    query.SetParameter(name, value);
            }
            return query;
        }

        public Task<IList> RunHQLAsync(string hql, List<(string Name, object Value)> parameters) => Query(hql, parameters).ListAsync();

        public Task<IList<T>> RunHQLAsync<T>(string hql, List<(string Name, object Value)> parameters) => Query(hql, parameters).ListAsync<T>();

        /// <summary>Runs each query with its own parameters and answers their rows in the same order.</summary>
        public async Task<IList<IList>> RunMultipleHQLAsync<T>(List<(string Query, List<(string Name, object Value)> Parameters)> queries)
        {
            var results = new List<IList>();
            foreach (var (hql, parameters) in queries)
                results.Add(await Query(hql, parameters).ListAsync());
            return results;
        }

        /// <summary>Writes the failure of work on an entity to the program's log.</summary>
        public Task loggErrorMessage(AppBaseEntity entity, string message, Exception exception)
        {
            LogManager.GetCurrentClassLogger().Error(exception, "{0} {1}: {2}", entity?.GetType().Name, entity?.Id, message);
            return Task.CompletedTask;
        }
    }

    /// <summary>A stateless session that is closed when the scope is disposed.</summary>
    public sealed class StatelessSessionScope : IDisposable, IAsyncDisposable
    {
        public IStatelessSession Session { get; }

        private StatelessSessionScope(IStatelessSession session) => Session = session;

        public static Task<StatelessSessionScope> CreateStatelessSessionScopeAsync()
        {
            return Task.FromResult(new StatelessSessionScope(SessionFactoryGenerator.SessionFactory.OpenStatelessSession()));
        }

        public void Dispose() => Session.Dispose();

        public ValueTask DisposeAsync()
        {
            Session.Dispose();
            return ValueTask.CompletedTask;
        }
    }
}
