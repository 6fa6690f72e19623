using NHibernate;

namespace Data.DAO
{
    /// <summary>
    /// Base of the DAOs: one shared session of the connected database. A caller that disposes it
    /// gets a new one on the next read of Session.
    /// </summary>
    public class RepositoryBase
    {
        private static ISession _session;

        /// <summary>Null until a connection has built the session factory.</summary>
        public static ISession Session
        {
            get
            {
                if (_session is { IsOpen: true })
                    return _session;
                return _session = SessionFactoryGenerator.SessionFactory?.OpenSession();
            }
        }

        /// <summary>A session of its own, for work the caller disposes when done.</summary>
        public static Task<ISession> GetSessionForAsyncOperation(CancellationToken cancellationToken = default)
        {
            return Task.FromResult(SessionFactoryGenerator.SessionFactory.OpenSession());
        }

        public static Task RefreshEntityAsync(EntityBase entity) => Session.RefreshAsync(entity);

        public static void SessionClear() => Session?.Clear();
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
