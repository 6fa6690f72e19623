using System.Collections;
using Data.VO.Commons;

namespace Data.DAO.Commons
{
    public class DiscountDAO : RepositoryBase
    {
        /// <summary>The discount with its item groups.</summary>
        public async Task<DiscountVO> GetDiscount(Guid id)
        {
            return await Session.GetAsync<DiscountVO>(id);
        }

        /// <summary>
        /// Every discount by number as rows of Id, Code, LocalName, EnglishName, Amount, Percentage,
        /// DiscountType, ApprovalNeeded (the order DiscountBE.GetDiscounts reads).
        /// </summary>
        public async Task<IList> GetDiscount()
        {
            return await Session.CreateQuery(@"
                SELECT discount.Id, discount.Code, discount.LocalName, discount.EnglishName,
                    discount.Amount, discount.Percentage, discount.DiscountType, discount.ApprovalNeeded
                FROM DiscountVO as discount
                ORDER BY discount.Number")
                .ListAsync();
        }

        /// <summary>
        /// The item groups a discount applies to, as rows of Id, Code, LocalName, EnglishName (the
        /// order StoreBE.GetItemGroupsBy reads).
        /// </summary>
        public async Task<IList> GetItemGroupsBy(DiscountVO discount)
        {
            return await Session.CreateQuery(@"
                SELECT itemGroup.Id, itemGroup.Code, itemGroup.LocalName, itemGroup.EnglishName
                FROM DiscountItemGroupVO as discountItemGroup
                    join discountItemGroup.ItemGroup as itemGroup
                WHERE discountItemGroup.Discount.Id = :discountId
                ORDER BY itemGroup.Code")
                .SetParameter("discountId", discount.Id)
                .ListAsync();
        }
    }
}
