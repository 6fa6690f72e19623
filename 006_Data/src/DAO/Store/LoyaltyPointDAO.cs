/*
 * Reads loyalty point movements for customers, either as raw report rows or as one customer's net
 * balance. Both queries run read-only.
 */
using Data.VO.Commons;
using Data.VO.Store;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.SqlCommand;
using NHibernate.Transform;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Data.DAO.Store
{
    public class LoyaltyPointDAO : RepositoryBase
    {
        #region Get
        /// <summary>
        /// Returns untyped rows of 13 columns: six movement fields, three customer fields, then
        /// four invoice fields. An empty customer list binds a placeholder Guid.Empty and sets
        /// allcustomer to 1, so the 1=1 branch matches every customer, because an IN list cannot be
        /// empty. A null branch works the same way through AllBranch.
        /// </summary>
        public async Task<System.Collections.IList> GetLoyaltyPointList(DateTime fromDate, DateTime toDate,
            string code, List<Guid> customerIds, BranchVO branch)
        {
            return await Session.CreateQuery(@"
			SELECT loyaltyPoint.Id,loyaltyPoint.PointsIn,loyaltyPoint.PointsOut,loyaltyPoint.MovementDate,loyaltyPoint.EarnPoint,loyaltyPoint.ForAmount
            ,customer.Code ,customer.LocalName ,customer.EnglishName
            ,invoice.Id,invoice.Code ,invoice.Kind ,invoice.Type

			FROM LoyaltyPointVO as loyaltyPoint
            LEFT JOIN loyaltyPoint.Invoice as invoice
            LEFT OUTER JOIN invoice.Branch as branch
            LEFT JOIN loyaltyPoint.CustomerSupplier as customer
			WHERE
            (loyaltyPoint.MovementDate BETWEEN :fromDate AND :toDate)
			AND ( customer.Id IN (:customerIds) OR 1=: allcustomer)
            AND (  branch.Id = :branch OR 1= :AllBranch)

			")
            .SetParameter("fromDate", fromDate)
            .SetParameter("toDate", toDate)
            .SetParameterList("customerIds", customerIds.Count > 0 ? customerIds : new List<Guid> { Guid.Empty })
            .SetParameter("allcustomer", customerIds.Count > 0 ? 0 : 1)
            .SetParameter("branch", branch != null ? branch.Id : Guid.Empty)
            .SetParameter("AllBranch", branch == null ? 1 : 0)
            .SetReadOnly(true).ListAsync();
        }

        /// <summary>
        /// The balance is total points in minus total points out over all of the customer's
        /// movements. The aggregate is read as a long and narrowed to int.
        /// </summary>
        public async Task<int> GetLoyaltyPointBalanceBy(Guid customerId)
        {
            return Convert.ToInt32(await Session.CreateQuery(@"
			SELECT ( SUM(loyaltyPoint.PointsIn) - SUM(loyaltyPoint.PointsOut) )
			FROM LoyaltyPointVO as loyaltyPoint

            LEFT JOIN loyaltyPoint.CustomerSupplier customerSupplier

			WHERE
            customerSupplier.Id =:customerId

			")
            .SetParameter("customerId", customerId)
            .SetReadOnly(true).UniqueResultAsync<long>());
        }
        #endregion
    }
}
