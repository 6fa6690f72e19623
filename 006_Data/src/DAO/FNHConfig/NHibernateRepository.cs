/*
 * Generic repository that routes persistence calls for one entity type through the ISession
 * exposed by an IUnitOfWork. Writes and HQL queries catch HibernateException and rethrow it as
 * ApplicationException with a short message, keeping the original as the inner exception. FindById
 * lets its errors pass through unchanged. The repository never begins or commits a transaction, so
 * callers such as UserService have to wrap calls in the unit of work's BeginTransaction and
 * Commit.
 */
using NHibernate;
using System;
using System.Collections.Generic;

namespace Data.DAO.FNHConfig
{

    public class NHibernateRepository<TEntity> : IRepository<TEntity> where TEntity : class
    {
        protected readonly IUnitOfWork _unitOfWork;

        public NHibernateRepository(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork ?? throw new ArgumentNullException(nameof(unitOfWork));
        }
        public NHibernateRepository()
        {
        }
        /// <summary>
        /// Merge copies the state of the given object onto the session's persistent instance and
        /// returns that instance. The argument itself stays detached, so callers should keep using
        /// the returned object.
        /// </summary>
        public TEntity Merge(TEntity entity)
        {
            try
            {
                return _unitOfWork.Session.Merge(entity);
            }
            catch (HibernateException ex)
            {
                throw new ApplicationException("Error merging entity", ex);
            }
        }

        public void SaveOrUpdate(TEntity entity)
        {
            try
            {
                _unitOfWork.Session.SaveOrUpdate(entity);
            }
            catch (HibernateException ex)
            {
                throw new ApplicationException("Error saving or updating entity", ex);
            }
        }

        public void Delete(TEntity entity)
        {
            try
            {
                _unitOfWork.Session.Delete(entity);
            }
            catch (HibernateException ex)
            {
                throw new ApplicationException("Error deleting entity", ex);
            }
        }

        /// <summary>
        /// Get returns null when no row has this id, and it can be served from the session cache
        /// without querying the database.
        /// </summary>
        public TEntity FindById(object id)
        {
            return _unitOfWork.Session.Get<TEntity>(id);
        }

        public IList<TEntity> ExecuteQuery(string hql, IDictionary<string, object> parameters = null)
        {
            try
            {
                var query = _unitOfWork.Session.CreateQuery(hql);
                // A null dictionary runs the query with no parameters. Each key must match a named
                // parameter in the HQL, otherwise NHibernate rejects it.
                if (parameters != null)
                {
                    foreach (var param in parameters)
                    {
                        query.SetParameter(param.Key, param.Value);
                    }
                }
                // Every result row is expected to be a TEntity. HQL that selects a list of scalar
                // columns would fail when the rows are cast.
                return query.List<TEntity>();
            }
            catch (HibernateException ex)
            {
                throw new ApplicationException("Error executing HQL query", ex);
            }
        }

    }

}
