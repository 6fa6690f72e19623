/*
 * Front-end facade for item attributes that keeps no state, since each call builds a fresh
 * ItemAttributeBE or ItemAttributeDAO and awaits it. Reads go straight to the DAO, while delete,
 * persist and new-record creation go through the business layer.
 */
using Business.Store;
using Data.DAO.Store;
using Data.VO.Store;

namespace FDM.Store
{
    public class ItemAttributeFDM 
    {
        public class Search : BaseFromToSearch
        {
            public int FromCode { get; set; }

            public int ToCode { get; set; }

            public ItemAttributeVO.Kinds Kind { get; set; }
        }
        public async Task<string> Delete(ItemAttributeVO item)
        {
            return await new ItemAttributeBE().Delete(item);
        }

        /// <summary>
        /// The query is built from search.Code, which comes from the base search, and the separate
        /// Kind parameter. FromCode, ToCode and search.Kind are not passed on.
        /// </summary>
        public async Task<IList<ItemAttributeVO>> GetBy(Search search, ItemAttributeVO.Kinds Kind)
        {
            return await new ItemAttributeDAO().GetBy(search.Code, Kind);
        }

        public async Task<ItemAttributeVO> GetBy(Guid id)
        {
            return await new ItemAttributeDAO().GetBy(id);
        }

        /// <summary>
        /// The kind chooses which sort of blank attribute ItemAttributeBE prepares.
        /// </summary>
        public async Task<ItemAttributeVO> GetNewItemAttribute(ItemAttributeVO.Kinds kind)
        {
            return await new ItemAttributeBE().GetNewItemAttribute(kind);
        }

        public async Task<string> Persist(ItemAttributeVO item)
        {
            return await new ItemAttributeBE().Persist(item);
        }

    }
}
