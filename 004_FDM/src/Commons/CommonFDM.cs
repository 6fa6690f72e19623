/*
 * Reloads one row of type T by id and class name through CommonDAO and hands back the result; T
 * must derive from AppBaseEntity.
 */
using Business.Commons;
using Data;
using Data.DAO.Commons;
using System.Threading.Tasks;

namespace FDM.Commons
{
    public class CommonFDM
    {
        public async Task<T> UpdateCurrentRowDataFromDatabase<T>(System.Guid id, string className)where T:AppBaseEntity
        {
          return  await new CommonDAO().UpdateCurrentRowDataFromDatabase<T>(id, className);
        }
    }
}
