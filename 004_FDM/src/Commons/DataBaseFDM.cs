/*
 * Hands a Connection to a single DataBaseBE, held in a field and reused across calls, and returns
 * its result string.
 */
using Business.Commons;
using Data;
using System.Threading.Tasks;

namespace FDM.Commons
{
    public class DataBaseFDM
    {
        DataBaseBE _be = new DataBaseBE();
        public async Task<string> UpdateDataBase(Connection connection)
        {
            return await _be.UpdateDataBase(connection);
        }
     }
}
