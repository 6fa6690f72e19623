/*
 * Reads depreciation data: the next Number, whether a voucher is referenced elsewhere, and a
 * filtered report. HasRelationship sends four COUNT queries as one NHibernate multi-query and
 * checks the counts in order. GetDepreciationReport assembles HQL fragments from date, kind and
 * status options. It returns raw object[] rows, so callers depend on its column order.
 */
using Data.VO.Commons;
using Data.VO.FixedAsset;
using NHibernate;
using NHibernate.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Data.DAO.FixedAsset
{
    public class DepreciationDAO : RepositoryBase
    {
        /// <summary>
        /// Highest Number plus one; an empty or zero maximum returns 1.
        /// </summary>
        public async Task<int> GetLastNumber()
        {
            int LastNumber = await Session.CreateQuery(@"
			 SELECT MAX  (Number) FROM DepreciationVO
			").UniqueResultAsync<int>();

            if (LastNumber == 0)
            {
                return 1;
            }

            return LastNumber = LastNumber + 1;
        }
        /// <summary>
        /// Returns true when voucherId is used by a depreciation, a lease entry voucher, a lease
        /// checkout voucher or a salary calculation. It returns false only when all four counts are
        /// 0.
        /// </summary>
        public async Task<bool> HasRelationship(Guid voucherId)
        {
            // Batches the four counts into one multi-query.
            IMultiQuery multiQuery = Session.CreateMultiQuery();

            string hqlString = @"
			 SELECT  COUNT (*)
            FROM DepreciationVO as dep
			WHERE
            dep.Voucher.Id =:voucherId
			";
            IQuery depreciation = Session.CreateQuery(hqlString)
                .SetParameter("voucherId", voucherId)
                .SetMaxResults(1);
            multiQuery.Add(depreciation);

            string hqlString2 = @"
			SELECT  COUNT (*)
            FROM LeaseVO as lease
			WHERE
            lease.EntryVoucher.Id =:voucherId
			";
            IQuery lease = Session.CreateQuery(hqlString2)
                .SetParameter("voucherId", voucherId)
                .SetMaxResults(1);
            multiQuery.Add(lease);

            string hqlString3 = @"
			SELECT  COUNT (*)
            FROM LeaseVO as lease
			WHERE
            lease.EntryVoucherCheckOut.Id =:voucherId
			";
            IQuery leaseCheckOut = Session.CreateQuery(hqlString3)
                .SetParameter("voucherId", voucherId)
                .SetMaxResults(1);
            multiQuery.Add(leaseCheckOut);

            string hqlString4 = @"
			 SELECT  COUNT (*)
            FROM SalaryCalculationVO as salaryCalculation
			WHERE
            salaryCalculation.EntryVoucher.Id =:voucherId
			";
            IQuery salary = Session.CreateQuery(hqlString4)
                .SetParameter("voucherId", voucherId)
                .SetMaxResults(1);
            multiQuery.Add(salary);

            // Results come back in the order the queries were added, each as an IList holding one
            // count.
            var resultList = await multiQuery.ListAsync();
            foreach (var result in resultList)
            {
                // HQL COUNT(*) yields a long, hence the cast. The loop stops at the first nonzero
                // count.
                if ((long)((IList)result)[0] > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns 21 columns per row in SELECT order. The left joins keep each depreciation
        /// whether it belongs to a fixed asset or an amortization, and the absent side's columns
        /// come back null.
        /// </summary>
        public async Task<IList> GetDepreciationReport
                               (DateTime fromDate, DateTime ToDate, DateSearch dateSearch, ObjectKinds objectKind
                               , Guid amortizationId, AssetStatuses assetStatuse, BranchVO branch
                               , Guid costCenterId, Guid fixedAssetId, String note, List<Guid> userIds)
        {
            // Filters on DepreciationDate by default. PurchaseDate switches to the fixed asset's
            // PurchaseDate or the amortization's StartingDate. With any other kind, PurchaseDate
            // keeps DepreciationDate.
            String dateHql = "depreciation.DepreciationDate";
            if (dateSearch == DateSearch.PurchaseDate && objectKind == ObjectKinds.FixedAssest)
            {
                dateHql = "fixedAsset.PurchaseDate";
            }
            else if (dateSearch == DateSearch.PurchaseDate && objectKind == ObjectKinds.Amortization)
            {
                dateHql = "amortization.StartingDate";
            }

            String objectKindHql = "";
            // Limits rows to the chosen kind; any other kind includes both.
            if (objectKind == ObjectKinds.FixedAssest)
            {
                objectKindHql = "AND ( depreciation.FixedAsset IS NOT NULL )";
            }
            else if (objectKind == ObjectKinds.Amortization)
            {
                objectKindHql = "AND ( depreciation.Amortization  IS NOT NULL )";
            }


            String assetStatuseHql = "";
            // IsSold matches a sold fixed asset or a stopped amortization whatever the kind.
            // Combinations not listed add no status filter.
            if (assetStatuse == AssetStatuses.IsSold)
            {
                assetStatuseHql = "AND (fixedAsset.IsSold = 1 OR amortization.IsStopped = 1)";
            }
            else if (assetStatuse == AssetStatuses.ExcludeIsSold && objectKind == ObjectKinds.FixedAssest)
            {
                assetStatuseHql = "AND fixedAsset.IsSold = 0";
            }
            else if (assetStatuse == AssetStatuses.IsStopped && objectKind == ObjectKinds.Amortization)
            {
                assetStatuseHql = "AND amortization.IsStopped = 1";
            }

            String hqlString = $@"
			 SELECT depreciation.Id,depreciation.DepreciationDate,depreciation.DepreciationAmount,depreciation.AssetNetAmount,depreciation.DepreciationDaysNumber
            ,fixedAsset.Code,fixedAsset.LocalName,fixedAsset.EnglishName
            ,fixedAsset.PurchaseDate,fixedAsset.Amount
            ,amortization.Code,amortization.LocalName,amortization.EnglishName
            ,voucher.Code,voucher.VoucherDate
            ,fixedAssetParent.Code,fixedAssetParent.LocalName,fixedAssetParent.EnglishName

            ,amortizationParent.Code,amortizationParent.LocalName,amortizationParent.EnglishName

            FROM DepreciationVO as depreciation
            left  join depreciation.FixedAsset as fixedAsset
            LEFT OUTER JOIN fixedAsset.Parent as fixedAssetParent
            left  join depreciation.Amortization as amortization
            LEFT OUTER JOIN amortization.Parent as amortizationParent
            left  join depreciation.Voucher as voucher

            WHERE
            ({dateHql} BETWEEN :fromDate AND :toDate)
            {objectKindHql}
            AND
            (
                ( fixedAsset.UserEdited.Id IN (:userIds) OR 1= :AlluserIds)
                OR ( amortization.UserEdited.Id IN (:userIds) OR 1= :AlluserIds)
            )
            {assetStatuseHql}
			";
            // When userIds is empty, a one-element list holding Guid.Empty is bound and AlluserIds
            // is 1. The 1 = :AlluserIds branch is then true, so no user filter applies. Otherwise
            // AlluserIds is 0 and a row passes only if its fixed asset or amortization was edited
            // by a listed user.
            return await Session.CreateQuery(hqlString)
                .SetParameter("fromDate", fromDate)
                .SetParameter("toDate", ToDate)
                .SetParameterList("userIds", userIds.Count == 0 ? new List<Guid> { Guid.Empty } : userIds)
                .SetParameter("AlluserIds", userIds.Count == 0 ? 1 : 0)
                .SetReadOnly(true)
                .ListAsync();
        }

    }
}
