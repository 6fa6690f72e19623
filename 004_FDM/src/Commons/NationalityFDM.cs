/*
 * Sends nationality deletion, saving and new-record creation to NationalityBE, and reads a single
 * nationality by id straight from NationalityDAO, with a fresh object per call.
 */
using Business.Commons;
using Data.DAO.Commons;
using Data.VO.Commons;
using System;
using System.Threading.Tasks;

namespace FDM.Commons
{
    public class NationalityFDM:FDMBase
    {
        public async Task<string> Delete(NationalityVO nationality)
        {
            return await new NationalityBE().Delete(nationality);
        }

        public async Task<string> Persist(NationalityVO nationality)
        {
            return await new NationalityBE().Persist(nationality);
        }

        public async Task<NationalityVO> GetNewNationality()
        {
            return await new NationalityBE().GetNewNationality();
        }

        /// <summary>
        /// The only member here that skips the business layer.
        /// </summary>
        public async Task<NationalityVO>GetNationalityBy(Guid id)
        {
            return await new NationalityDAO().GetNationalityBy(id);
        }
    }
}
