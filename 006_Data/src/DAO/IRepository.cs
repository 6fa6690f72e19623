/*
 * Write-side repository contract: save, update and delete either one entity or a list.
 */
using System.Collections.Generic;

namespace Data.DAO
{
    public interface IRepository<T> where T : class
    {
        void Save(T entity);
        void Save(IList<T> listentity);
        void Update(T entity);
        void Update(IList<T> listUpdate);
        void Delete(T entity);
        void Delete(IList<T> listDelete);
    }
}
