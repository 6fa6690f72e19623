/*
 * Each batcher the factory creates keeps its own single-slot semaphore, and every reader execution
 * and batch addition, sync or async, waits on it before reaching the connection. A reader's rows
 * are loaded into memory while the slot is held, so the next command can use the connection while
 * earlier results are still being consumed.
 */
using System.Data.Common;
using NHibernate;
using NHibernate.AdoNet;
using NHibernate.Driver;
using NHibernate.Engine;

namespace Data.DAO
{
    /// <summary>
    /// Lets a session serve callers that overlap (the pages of a web circuit load at once): its commands
    /// run one at a time on its connection, and a query's rows are read whole before the next command.
    /// </summary>
    public class OneCommandAtATimeBatcherFactory : IBatcherFactory
    {
        public IBatcher CreateBatcher(ConnectionManager connectionManager, IInterceptor interceptor) =>
            new OneCommandAtATimeBatcher(connectionManager, interceptor);
    }

    public class OneCommandAtATimeBatcher(ConnectionManager connectionManager, IInterceptor interceptor)
        : NonBatchingBatcher(connectionManager, interceptor)
    {
        /// <summary>
        /// With one slot, a second caller waits until the first command's rows are read or its
        /// batch addition ends.
        /// </summary>
        private readonly SemaphoreSlim gate = new(1, 1);

        public override DbDataReader ExecuteReader(DbCommand cmd)
        {
            gate.Wait();
            try
            {
                // Only an NHybridDataReader is loaded into memory; any other reader is returned as
                // it is and still streams after the gate opens.
                var reader = base.ExecuteReader(cmd);
                (reader as NHybridDataReader)?.ReadIntoMemory();
                return reader;
            }
            finally { gate.Release(); }
        }

        public override async Task<DbDataReader> ExecuteReaderAsync(DbCommand cmd, CancellationToken cancellationToken)
        {
            // A cancelled wait throws before the try, so no slot that was never taken gets
            // released.
            await gate.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                var reader = await base.ExecuteReaderAsync(cmd, cancellationToken).ConfigureAwait(false);
                if (reader is NHybridDataReader hybrid)
                    await hybrid.ReadIntoMemoryAsync(cancellationToken).ConfigureAwait(false);
                return reader;
            }
            finally { gate.Release(); }
        }

        public override void AddToBatch(IExpectation expectation)
        {
            gate.Wait();
            try { base.AddToBatch(expectation); }
            finally { gate.Release(); }
        }

        public override async Task AddToBatchAsync(IExpectation expectation, CancellationToken cancellationToken)
        {
            await gate.WaitAsync(cancellationToken).ConfigureAwait(false);
            try { await base.AddToBatchAsync(expectation, cancellationToken).ConfigureAwait(false); }
            finally { gate.Release(); }
        }
    }
}
