/*
 * Passes branch requests straight through to a BranchBE, creating a new one for each call and
 * returning whatever it gives back; no state is kept between calls.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using Data;
using Data.VO.Commons;
using Business.Commons;

namespace FDM.Commons
{
    public class BranchFDM:FDMBase
    {
        public async Task<BranchVO>GetById(System.Guid id)
        {
            return await new BranchBE().GetById(id);
        }
        public async Task<string> Delete(System.Guid id)
        {
            return await new BranchBE().Delete(id);
        }
        public async Task<IList<Data.VO.Commons.BranchVO>> GetByAll(string str)
        {
            return await new BranchBE().GetByAll(str);
        }
        public async Task<BranchVO> GetNew()
        {
            return await new BranchBE().GetNew();
        }
        public async Task<string> Persist(BranchVO branch)
        {
            return await new BranchBE().Persist(branch);
        }
        /// <summary>
        /// The branch goes by ref, so whatever the business layer assigns to it replaces the
        /// caller's variable. This is the only synchronous member here.
        /// </summary>
        public string ZatcaRegister(ref BranchVO branch)
        {
            return new BranchBE().ZatcaRegister(ref branch);
        }

    }
}
