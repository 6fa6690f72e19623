/*
 * Owns one NHibernate session, opened in the constructor, and at most one transaction on that
 * session. Repositories share the session, while callers get explicit begin, commit and rollback
 * steps. BeginTransaction does nothing while a transaction is still active, so nested begins reuse
 * the outer transaction. Commit and Rollback act only on an active transaction. A failed commit is
 * rolled back and rethrown as ApplicationException, and Dispose releases the transaction before
 * the session.
 */
using NHibernate;
using System;
using System.Data;

namespace Data.DAO.FNHConfig
{


    public class NHibernateUnitOfWork : IUnitOfWork, IDisposable
    {
        private readonly ISessionFactory _sessionFactory;
        private ITransaction _transaction;

        public ISession Session { get; private set; }

        public NHibernateUnitOfWork(ISessionFactory sessionFactory)
        {
            _sessionFactory = sessionFactory ?? throw new ArgumentNullException(nameof(sessionFactory));
            Session = _sessionFactory.OpenSession();
        }

        public void BeginTransaction()
        {
            // Returning early here means an inner BeginTransaction joins the transaction already
            // running instead of opening a second one.
            if (_transaction != null && _transaction.IsActive)
                return;

            _transaction = Session.BeginTransaction(IsolationLevel.ReadCommitted);
        }

        public void Commit()
        {
            try
            {
                if (_transaction != null && _transaction.IsActive)
                {
                    _transaction.Commit();
                }
            }
            catch (HibernateException ex)
            {
                // A commit that fails is rolled back before the error is rethrown. If the rollback
                // fails too, its ApplicationException replaces the commit error.
                Rollback();
                throw new ApplicationException("Error committing transaction", ex);
            }
        }

        public void Rollback()
        {
            try
            {
                if (_transaction != null && _transaction.IsActive)
                {
                    _transaction.Rollback();
                }
            }
            catch (HibernateException ex)
            {
                throw new ApplicationException("Error rolling back transaction", ex);
            }
        }

        public void Dispose()
        {
            _transaction?.Dispose();
            Session?.Dispose();
        }
    }
}
