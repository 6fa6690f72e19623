/*
 * Generic data access contract over one entity type: persist, merge, delete, look up by id and run
 * HQL with a parameter dictionary.
 */
using System.Collections.Generic;

namespace Data.DAO.FNHConfig
{
    public interface IRepository<TEntity> where TEntity : class
    {
        TEntity Merge(TEntity entity);
        void SaveOrUpdate(TEntity entity);
        void Delete(TEntity entity);
        TEntity FindById(object id);
        IList<TEntity> ExecuteQuery(string hql, IDictionary<string, object> parameters = null);
    }
}
