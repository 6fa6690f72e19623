/*
 * Transaction boundary around an NHibernate session, disposed when the work ends.
 */
using System;
using NHibernate;

namespace Data.DAO.FNHConfig
{
    public interface IUnitOfWork : IDisposable
    {
        void BeginTransaction();
        void Commit();
        void Rollback();
        ISession Session { get; }
    }
}
