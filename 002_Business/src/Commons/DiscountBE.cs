/*
 * Loads, creates, validates, saves and deletes discounts through one DiscountDAO held per
 * instance. GetDiscounts turns the DAO's raw rows into DiscountVO objects. GetDiscountNew prepares
 * a new discount with the last code and number from the DAO. Persist validates first, then
 * rebuilds the discount's item-group links and merges it.
 */
using Data.DAO.Commons;
using Data.VO.Commons;
using Data.VO.Store;
using System;
using static Data.VO.Commons.DiscountVO;
using Data.DAO.Store;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections;
using Business.Tools;
using Data.CommonMethods;

namespace Business.Commons
{
    public class DiscountBE
    {
       DiscountDAO _dao = new DiscountDAO();
        public async Task<string> Delete(DiscountVO discount)
        {
        // The discount is reloaded by Id, so the DAO deletes the stored record rather than the
        // object passed in.
        discount = await _dao.GetDiscount(discount.Id);
        return await _dao.DeleteAsync(discount);
        }
       public async Task<IList<DiscountVO>> GetDiscounts()
       {
               IList objs = await _dao.GetDiscount();
               IList<DiscountVO> discountList = new List<DiscountVO>();
               int i = 0;
                    // Each row is an object array read in fixed order: Id, Code, LocalName,
                    // EnglishName, Amount, Percentage, DiscountType, ApprovalNeeded. Null in a
                    // Convert column becomes empty text, 0 or false, while Id and DiscountType are
                    // unboxed directly and throw on null.
                    foreach (object[] objVo in objs)
                    {
                        DiscountVO discount = new DiscountVO();
                        i = 0;
                        discount.Id = (Guid)objVo[i++];
                        discount.Code = Convert.ToString(objVo[i++]);
                        discount.LocalName = Convert.ToString(objVo[i++]);
                        discount.EnglishName = Convert.ToString(objVo[i++]);
                        discount.Amount = Convert.ToDecimal(objVo[i++]);
                        discount.Percentage = Convert.ToDecimal(objVo[i++]);
                        discount.DiscountType = (DiscountTypes)objVo[i++];
                        discount.ApprovalNeeded = Convert.ToBoolean(objVo[i++]);

                        discountList.Add(discount);
                    }
            return discountList; 
       }
        public async Task<DiscountVO> GetDiscountNew()
        {
            DiscountVO discount = new DiscountVO();
            discount.Code = await _dao.GetLastCode(typeof(DiscountVO));
            discount.Code = StringLib.GetLastDigit(discount.Code);
            discount.Number = await _dao.GetLastNumber(typeof(DiscountVO));
            return discount; 
        }
        private async Task validate(DiscountVO discount)
        {
            // Code uniqueness is checked before the name, and a null Code throws
            // NullReferenceException here rather than BEException.
            if (await _dao.IsCodeExist(discount.GetType(), discount.Id, discount.Code)) { throw new BEException(discount.Code.ToString(), BEException.MessageNumber.CodeExist); }
            if (string.IsNullOrEmpty(discount.Name)) { throw new BEException(discount.Name, BEException.MessageNumber.FieldIsRequired); }
        }
        public async Task<string> Persist(IList<StoreVO> itemGroupList, DiscountVO discount,List<Guid> groupIds)
        {
            await validate(discount);
            // groupIds decides the links: null leaves DiscountItemGroups untouched, and an empty
            // list clears them. A list such as {g1, g2} replaces them with one link per store
            // fetched by StoreDAO, each pointing back to this discount. In that case the
            // itemGroupList argument is overwritten.
            if (groupIds!=null&&groupIds.Count>0)
            {
                itemGroupList = await new StoreDAO().GetStore(groupIds);
                discount.DiscountItemGroups = new List<DiscountItemGroupVO>();
                foreach (StoreVO itemGroup in itemGroupList)
                {
                    DiscountItemGroupVO discountItemGroup = new DiscountItemGroupVO();
                    discountItemGroup.Discount = discount;
                    discountItemGroup.ItemGroup = itemGroup;
                    discount.DiscountItemGroups.Add(discountItemGroup);
                }
            }
            if (groupIds != null && groupIds.Count == 0)      
            {
                discount.DiscountItemGroups = new List<DiscountItemGroupVO>();           
            }
            return await _dao.MergeAsync(discount);
        }
    }
}
