/*
 * Forwards discount work. Listing, new records, saving and deleting go through DiscountBE. A
 * single read by id goes straight to DiscountDAO, and a discount's item groups come from StoreBE.
 */
using Business.Commons;
using Business.Store;
using Data.DAO.Commons;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Store;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FDM.Commons
{
    public class DiscountFDM
    {
        public async Task<string> Delete(DiscountVO discount)
        {
            return await new DiscountBE().Delete(discount);
        }

        public async Task<IList<DiscountVO>> GetDiscounts()
        {
            return await new DiscountBE().GetDiscounts();
        }
        public async Task<DiscountVO> GetDiscount(Guid guid)
        {
            return await new DiscountDAO().GetDiscount(guid);
        }
        public async Task<DiscountVO>GetDiscountNew()
        {
            return await new DiscountBE().GetDiscountNew();
        }
        /// <summary>
        /// The item group list and the group ids go along with the discount in one business-layer
        /// call.
        /// </summary>
        public async Task<string> Persist(IList<StoreVO> itemGroupList, DiscountVO discount, List<Guid> groupIds)
        {
            return await new DiscountBE().Persist(itemGroupList, discount, groupIds);
        }

        /// <summary>
        /// Asks StoreBE for stores of kind DiscountItemGroup that belong to the given discount.
        /// </summary>
        public async Task<IList<StoreVO>> GetDiscountItemGroupsBy(DiscountVO _discount)
        {
            return await new StoreBE().GetDiscountItemGroupsBy(StoreVO.Kinds.DiscountItemGroup, _discount);
        }
    }
}
