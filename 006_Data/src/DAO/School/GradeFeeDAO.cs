using Data.VO.Accounts;
using Data.VO.School;
using Data.VO.Store;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Data.DAO.School
{
    public class GradeFeeDAO : RepositoryBase
    {
        public async Task<GradeFeeVO> getBy(Guid gradeFeeId)
        {
            return await Session.GetAsync<GradeFeeVO>(gradeFeeId);
        }

        /// <summary>
        /// Fees of the kind whose code or name matches the text. Rows: Id, Code, Number, LocalName,
        /// EnglishName, then code, local and English name of the grade.
        /// </summary>
        public async Task<IList> GetGradeFeeBy(string code, GradeFeeVO.Kinds kind)
        {
            return await Session.CreateQuery(@"
                SELECT gradeFee.Id, gradeFee.Code, gradeFee.Number, gradeFee.LocalName, gradeFee.EnglishName,
                    grade.Code, grade.LocalName, grade.EnglishName
                FROM GradeFeeVO as gradeFee
                LEFT JOIN gradeFee.Grade as grade
                WHERE gradeFee.Kind = :kind
                    AND (gradeFee.Code LIKE :code OR gradeFee.LocalName LIKE :code OR gradeFee.EnglishName LIKE :code
                        OR grade.LocalName LIKE :code OR grade.EnglishName LIKE :code)
                ORDER BY gradeFee.Number")
                .SetParameter("kind", kind)
                .SetParameter("code", "%" + code + "%")
                .SetReadOnly(true)
                .ListAsync();
        }

        /// <summary>
        /// True when another fee of the same kind is set for the same grade.
        /// </summary>
        public async Task<bool> IsGradeExist(GradeFeeVO gradeFee)
        {
            return await Session.CreateQuery(@"
                SELECT COUNT(gradeFee.Id)
                FROM GradeFeeVO as gradeFee
                WHERE gradeFee.Grade.Id = :gradeId AND gradeFee.Kind = :kind AND gradeFee.Id <> :id")
                .SetParameter("gradeId", gradeFee.Grade.Id)
                .SetParameter("kind", gradeFee.Kind)
                .SetParameter("id", gradeFee.Id)
                .UniqueResultAsync<long>() > 0;
        }

        /// <summary>
        /// The next number among fees of the same kind.
        /// </summary>
        public async Task<int> GetLastNumber(GradeFeeVO gradeFee)
        {
            var number = await Session.CreateQuery("SELECT MAX(gradeFee.Number) FROM GradeFeeVO as gradeFee WHERE gradeFee.Kind = :kind")
                .SetParameter("kind", gradeFee.Kind)
                .UniqueResultAsync<int?>();
            return (number ?? 0) + 1;
        }

        /// <summary>
        /// The code of the highest-numbered fee of the same kind, "0" when there is none.
        /// </summary>
        public async Task<string> GetLastCode(GradeFeeVO gradeFee)
        {
            var code = await Session.CreateQuery(@"
                SELECT gradeFee.Code FROM GradeFeeVO as gradeFee
                WHERE gradeFee.Kind = :kind ORDER BY gradeFee.Number DESC")
                .SetParameter("kind", gradeFee.Kind)
                .SetMaxResults(1)
                .UniqueResultAsync<string>();
            return code ?? "0";
        }

        /// <summary>
        /// The fee items of the grade's individual fee.
        /// </summary>
        public async Task<IList<GradeFeeItemVO>> GetGradeFeeItems(CustomerSupplierVO grade)
        {
            return await itemsOf(GradeFeeVO.Kinds.Individual, grade.Id);
        }

        /// <summary>
        /// The price plan items of the customer, or of its parent when the customer has none.
        /// </summary>
        public async Task<IList<GradeFeeItemVO>> getPricePlaneForCustomer(Guid customerId)
        {
            var items = await itemsOf(GradeFeeVO.Kinds.Group, customerId);
            if (items.Count > 0)
                return items;
            var parentId = await Session.CreateQuery("SELECT customer.Parent.Id FROM CustomerSupplierVO as customer WHERE customer.Id = :customerId")
                .SetParameter("customerId", customerId)
                .UniqueResultAsync<Guid?>();
            return parentId.HasValue ? await itemsOf(GradeFeeVO.Kinds.Group, parentId.Value) : items;
        }

        /// <summary>
        /// The item's price in the customer's price plan, preferring the line of the cost center;
        /// 0 when the plan has no line for the item.
        /// </summary>
        public async Task<decimal> getItemPriceFromPricePlan(CustomerSupplierVO customer, ItemVO item, CostCenterVO costCenter)
        {
            if (customer == null || item == null)
                return 0;
            var lines = (await getPricePlaneForCustomer(customer.Id)).Where(o => o.Item?.Id == item.Id).ToList();
            var line = lines.FirstOrDefault(o => costCenter != null && o.CostCenter?.Id == costCenter.Id)
                ?? lines.FirstOrDefault(o => o.CostCenter == null);
            return line?.Price ?? 0;
        }

        async Task<IList<GradeFeeItemVO>> itemsOf(GradeFeeVO.Kinds kind, Guid gradeId)
        {
            return await Session.CreateQuery(@"
                SELECT gradeFeeItem
                FROM GradeFeeItemVO as gradeFeeItem
                JOIN gradeFeeItem.GradeFee as gradeFee
                WHERE gradeFee.Kind = :kind AND gradeFee.Grade.Id = :gradeId
                ORDER BY gradeFeeItem.ItemSequence")
                .SetParameter("kind", kind)
                .SetParameter("gradeId", gradeId)
                .ListAsync<GradeFeeItemVO>();
        }
    }
}
