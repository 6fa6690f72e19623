/*
 * Reads overdue recurring tasks and decides which process may run them using a SQL Server
 * application lock. TryAcquireLockAsync returns a SessionLock that owns the session and open
 * transaction holding the lock. Disposing it releases the lock, rolls back and closes the session.
 */
using Data.VO.Commons;
using Microsoft.Extensions.Logging;
using NHibernate;

namespace Data.DAO.Commons
{
    public class RecurringTaskDAO : RepositoryBase
    {
        public RecurringTaskDAO()
        {
        }

        /// <summary>
        /// Returns tasks with the given IsDone flag, a TaskDate before the current local time and a
        /// non-null ScheduleRecurring; any exception yields an empty list, indistinguishable from
        /// no due tasks.
        /// </summary>
        public async Task<IList<RecurringTaskVO>> GetTasks(bool isDone)
        {
            try
            {
                await using var scope = await StatelessSessionScope.CreateStatelessSessionScopeAsync();

                var session = scope.Session;
                IList<RecurringTaskVO> tasks = await session.CreateQuery($@"
	        FROM RecurringTaskVO AS a
	        WHERE
			a.IsDone =: isDone
			AND a.TaskDate < :today
			AND a.ScheduleRecurring is not null

			")
             .SetParameter("isDone", isDone)
             .SetParameter("today", DateTime.Now)
             .ListAsync<RecurringTaskVO>();
                return tasks;
            }
            catch (Exception)
            {
                return new List<RecurringTaskVO>();
            }
        }
        /// <summary>
        /// Opens a dedicated session rather than the shared one, because a lock owned by 'Session'
        /// lives as long as that database connection stays open.
        /// </summary>
        public async Task<IDisposable?> TryAcquireLockAsync()
        {


            ISession session = SessionFactoryGenerator.SessionFactory.OpenSession();

            try
            {
                session.BeginTransaction();

                // With LockTimeout 0 the request does not wait; sp_getapplock returns a
                // non-negative value when the lock is granted and a negative one otherwise.
                var result = await session.CreateSQLQuery("declare @result int; exec @result = sp_getapplock @Resource = 'RecurringTask', @LockMode = 'Exclusive', @LockOwner = 'Session', @LockTimeout = 0; select @result as result")
                    .UniqueResultAsync<int>();

                if (result >= 0)
                {
                    return new SessionLock(session);
                }
                else
                {
                    // When another holder has the lock, the session is rolled back and closed here
                    // and null is returned, so the caller only owns a session when it gets a
                    // SessionLock.
                    session.Transaction.Rollback();
                    session.Dispose();
                    return null;
                }
            }
            catch
            {
                session.Dispose();
                return null;
            }
        }


        /// <summary>
        /// Holds the locking session until disposal; callers should dispose it (for example with
        /// using) to free the lock for other processes.
        /// </summary>
        public class SessionLock : IDisposable
        {
            private ISession _session;

            public SessionLock(ISession session)
            {
                _session = session;
            }

            public void Dispose()
            {
                // An already closed session is skipped, since closing the connection frees a
                // session-owned lock anyway.
                if (_session != null && _session.IsOpen)
                {
                    // Release errors are swallowed so the rollback and session disposal below
                    // still run.
                    try
                    {
                        // Release the lock
                        _session.CreateSQLQuery("exec sp_releaseapplock @Resource = 'RecurringTask', @LockOwner = 'Session'").ExecuteUpdate();
                    }
                    catch {}

                    if (_session.Transaction?.IsActive == true)
                        _session.Transaction.Rollback();

                    _session.Dispose();
                }
            }
        }

    }
}
