/*
 * Facade over MixMatchBE for mix-and-match policies, in which each method builds a new MixMatchBE,
 * forwards to it and keeps no state.
 */
using Business.Store;
using Data.VO.Store;

namespace FDM.Store
{
    public class MixMatchFDM 
    {
        public class Search : BaseFromToSearch
        {
            public string Code { get; set; }
        }
        public async Task<IList<MixMatchVO>> GetBy(Search search)
        {
            // A null search or a null Code becomes an empty string, so MixMatchBE.GetBy never
            // receives null from here.
            return await new MixMatchBE().GetBy(search?.Code ?? string.Empty);
        }

        public async Task<MixMatchVO> GetNew()
        {
            return await new MixMatchBE().GetNew();
        }

        public async Task<MixMatchVO> GetById(Guid id)
        {
            return await new MixMatchBE().GetById(id);
        }

        /// <summary>
        /// The invoice date is handed to MixMatchBE, which decides which policies count as active
        /// on it.
        /// </summary>
        public async Task<IList<MixMatchVO>> GetActivePolicies(DateTime invoiceDate)
        {
            return await new MixMatchBE().GetActivePolicies(invoiceDate);
        }

        public async Task<string> Persist(MixMatchVO mixMatch)
        {
            return await new MixMatchBE().Persist(mixMatch);
        }

        public async Task<string> Delete(MixMatchVO mixMatch)
        {
            return await new MixMatchBE().Delete(mixMatch);
        }
    }
}
