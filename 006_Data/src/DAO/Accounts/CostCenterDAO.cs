/*
 * Data access for cost-center rows, which form a parent/child tree through Parent and a Type whose
 * Sub value marks child nodes. Rows are split by ObjectKind, and many queries are scoped to one
 * kind. The methods cover text search, uniqueness checks on name and code within a kind, working
 * out the next Number or Code, tree navigation such as finding Sub nodes under given parents, and
 * single-row lookups. Queries mix HQL strings and LINQ over the session from RepositoryBase, and
 * several use the query cache.
 */
using Data;
using Data.DAO;
using Data.VO.Accounts;
using NHibernate;
using NHibernate.Criterion;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Data.VO;
using FluentNHibernate.Conventions;
using NHibernate.Linq;

namespace Data.DAO.Accounts
{
    public class CostCenterDAO : RepositoryBase
    {
        public async Task<IList<CostCenterVO>> GetBy(string code, CostCenterVO.ObjectKinds objectKind)
        {
            // The term is wrapped in % wildcards and matched against code, number, both names,
            // manager and note, so an empty code returns every row of the kind.
            return await Session.CreateQuery(@"
			FROM CostCenterVO as co
			WHERE
            co.ObjectKind =:objectKind
            AND (
			            co.Code Like : code
			            OR co.Number Like : code
			            OR co.LocalName Like : code
                        OR co.EnglishName Like : code
                        OR co.Manager Like : code
                        OR co.Note Like : code
                )
			")
                .SetParameter("code", "%" + code + "%")
                .SetParameter("objectKind", objectKind)
                .SetCacheable(true)
                .ListAsync<CostCenterVO>();
        }

        public async Task<bool> IsExistName(CostCenterVO costCenter)
        {
            // Counts other rows of the same kind that have this LocalName. The row's own Id is
            // excluded, so editing an existing record is not reported as a duplicate; true means
            // the name is taken.
            var count = await Session.CreateQuery(@"
            SELECT COUNT (costCenter.Id)
			FROM CostCenterVO as costCenter
			WHERE
			costCenter.LocalName =:localName
            AND costCenter.ObjectKind =:objectKind
			AND costCenter.Id <> :id
			")
                .SetParameter("localName", costCenter.LocalName)
                .SetParameter("id", costCenter.Id)
                .SetParameter("objectKind", costCenter.ObjectKind)
                .SetMaxResults(1)
                .UniqueResultAsync<long>();

            if (count == 0)
                return false;

            return true;
        }

        public async Task<bool> IsExistCode(CostCenterVO costCenter)
        {
            // The same check as IsExistName, but on Code, again within the object kind and
            // excluding the row itself.
            var count = await Session.CreateQuery(@"
            SELECT COUNT (costCenter.Id)
			FROM CostCenterVO as costCenter
			WHERE
			costCenter.Code =:code
            AND costCenter.ObjectKind = :objectKind
			AND costCenter.Id <> :id
			")
                 .SetParameter("code", costCenter.Code)
                 .SetParameter("id", costCenter.Id)
                 .SetParameter("objectKind", costCenter.ObjectKind)
                 .SetMaxResults(1)
                 .UniqueResultAsync<long>();

            if (count == 0)
                return false;

            return true;
        }

        /// <summary>
        /// Returns the Number and Code of the highest-numbered child of the parent, within the
        /// parent's object kind, or null when it has none.
        /// </summary>
        public async Task<object[]> GetLastCostCenterNumberBy(CostCenterVO parent)
        {
            // The subquery finds the largest Number among the parent's children of that kind, and
            // the outer query returns the child that carries it. SetMaxResults(1) stops
            // UniqueResultAsync from failing if two children share that maximum.
            return await Session.CreateQuery(@"
            SELECT costCenter.Number, costCenter.Code
			FROM CostCenterVO as costCenter
			WHERE
			 costCenter.Parent.Id =: parentId
            AND costCenter.ObjectKind = :objectKind
			AND costCenter.Number = (SELECT MAX (costCenter2.Number)
			FROM CostCenterVO as costCenter2
			LEFT JOIN  costCenter2.Parent as parent2
			WHERE
			parent2.Id =: parentId
            AND costCenter2.ObjectKind = :objectKind)

			")
                .SetMaxResults(1)
                .SetParameter("parentId", parent.Id)
                .SetParameter("objectKind", parent.ObjectKind)
                .UniqueResultAsync<object[]>();
        }

        public async Task<long> getNumberParentRoot(CostCenterVO.ObjectKinds objectKind)
        {
            // Returns how many root rows, meaning rows without a parent, exist in the given kind.
            return await Session.CreateQuery(@"
			SELECT COUNT(*) FROM CostCenterVO as costCenter

            WHERE costCenter.Parent IS NULL
            AND costCenter.ObjectKind = :objectKind
			")
                .SetParameter("objectKind", objectKind)
                .UniqueResultAsync<long>();
        }

        /// <summary>
        /// Returns untyped object[] rows of Id, Number, Code, LocalName and EnglishName for Sub
        /// nodes of the kind. When costCenterIdList has entries, only nodes whose parent is in the
        /// list are kept; otherwise all Sub nodes of the kind come back.
        /// </summary>
        public async Task<IList> GetCostCenters(CostCenterVO.ObjectKinds objectKind, IList<Guid> costCenterIdList)
        {
            var costCenterWhere = string.Empty;
            if (costCenterIdList != null && costCenterIdList.Count > 0)
            {
                // The IN clause is added only for a non-empty list, and the list parameter is
                // bound below under the same condition. The two checks must stay in step so that
                // the query never names a parameter that is not bound.
                costCenterWhere += " AND parent.Id IN (:costCenterIdList) ";
            }
            
            // The left join keeps Sub nodes that have no parent when no list filter is applied.
            var query =Session.CreateQuery(@"
			SELECT costCenter.Id,costCenter.Number,costCenter.Code,costCenter.LocalName,costCenter.EnglishName
            FROM CostCenterVO as costCenter
                LEFT JOIN costCenter.Parent as parent

            WHERE
                costCenter.ObjectKind = :objectKind
                AND costCenter.Type =:type
                " + costCenterWhere + @"
			")
                .SetParameter("type", CostCenterVO.NodeTypes.Sub)
                .SetParameter("objectKind", objectKind)
                .SetCacheable(true);

            if (costCenterIdList != null && costCenterIdList.Count > 0)
            {
                query.SetParameterList("costCenterIdList", costCenterIdList);
            }
            
			return await	query.ListAsync();
        }

        public async Task<IList<CostCenterVO>> GetCostCenters(string code, CostCenterVO.NodeTypes type,
            CostCenterVO.ObjectKinds objectKind)
        {
            // This is the same wildcard search as the first GetBy, but it is also restricted to
            // one node type.
            return await Session.CreateQuery(@"
			FROM CostCenterVO as co
			WHERE
            co.ObjectKind = :objectKind
            AND
			( co.Code Like : code
			OR co.Number Like : code
			OR co.LocalName Like : code
            OR co.EnglishName Like : code
            OR co.Manager Like : code
            OR co.Note Like : code )
            AND co.Type =:type
			")
                .SetParameter("code", "%" + code + "%")
                .SetParameter("type", type)
                .SetParameter("objectKind", objectKind)
                .SetCacheable(true)
                .ListAsync<CostCenterVO>();
        }

        /// <summary>
        /// نمونه ای از اولین مرکز هزینه تعریف شده
        /// </summary>
        /// <returns></returns>
        public async Task<CostCenterVO> GetFirstCostCenter(CostCenterVO.ObjectKinds objectKind)
        {
			// Ordering is by Code as a string, so "10" sorts before "9". Null comes back when the
			// kind has no rows.
			return await Session.Query<CostCenterVO>().Where(o => o.ObjectKind == objectKind).OrderBy(x => x.Code).FirstOrDefaultAsync();
        }

        public async Task<CostCenterVO> GetCostCenterByNumber(int number, CostCenterVO.ObjectKinds objectKind)
        {
            // FirstOrDefaultAsync returns null when no row of the kind has this Number.
            return await Session.Query<CostCenterVO>().Where(x => x.Number == number && x.ObjectKind == objectKind).FirstOrDefaultAsync();
        }

        /// <summary>
        /// objectKind defaults to CostCenter, so callers that want another kind must pass it.
        /// </summary>
        public async Task<CostCenterVO> GetCostCenterByCode(string code, CostCenterVO.ObjectKinds objectKind = CostCenterVO.ObjectKinds.CostCenter)
        {
            return await Session.Query<CostCenterVO>().Where(x => x.Code == code && x.ObjectKind == objectKind).FirstOrDefaultAsync();
        }
        public async Task<CostCenterVO> GetCostCenterByName(string name)
        {
            // Unlike the other lookups, this one does not filter by ObjectKind, so if several
            // kinds share a name, whichever matching row comes first is returned.
            return await Session.Query<CostCenterVO>().Where(x => x.Name == name).FirstOrDefaultAsync();
        }

        public async Task<CostCenterVO> GetLastCostCenter(CostCenterVO.ObjectKinds objectKind)
        {
			// Takes the highest Code as a string within the kind, so "9" ranks above "10"; the
			// result is null when the kind is empty.
			return await Session.Query<CostCenterVO>().Where(o => o.ObjectKind == objectKind ).OrderByDescending(x => x.Code).FirstOrDefaultAsync();
        }

        public async Task<bool> CheckChildren(CostCenterVO costCenter)
        {
            // The entity itself is bound to Parent, so NHibernate compares by its identifier. All
            // children are loaded, and true means at least one row has this cost center as its
            // parent.
            var query = await Session.CreateQuery(@"
			FROM CostCenterVO as co
			WHERE
            co.Parent =:id
			")
                    .SetParameter("id", costCenter)
                    .SetCacheable(true)
                    .ListAsync<CostCenterVO>();

            if (query.Count > 0)
                return true;

            return false;
        }

        public async Task<int> GetLastNumber(CostCenterVO.ObjectKinds objectKind)
        {
            var num = await Session.CreateQuery(@"
                SELECT MAX(co.Number)
			    FROM CostCenterVO as co
                WHERE
                co.ObjectKind = :objectKind
			")
                .SetMaxResults(1)
                .SetParameter("objectKind", objectKind)
                .UniqueResultAsync<int>();

            // A maximum of 0 gives 1; otherwise the result is the maximum plus one, so 14 gives
            // 15.
            if (num == 0)
                return 1;

            return ++num;
        }

        public async Task<IList<CostCenterVO>> GetCostCenterAll(CostCenterVO.ObjectKinds objectKind)
        {
            // Runs through ExecuteWithSessionAsync and uses the session passed into the lambda
            // rather than the Session property.
            return await ExecuteWithSessionAsync(async session =>
            {
                var costCenter =
                await session.CreateQuery(@"
			            FROM CostCenterVO as co
			            WHERE co.Type =:type
                        AND co.ObjectKind = :objectKind
			        ")
                    .SetParameter("type", CostCenterVO.NodeTypes.Sub)
                    .SetParameter("objectKind", objectKind)
                    .SetCacheable(true)
                    .ListAsync<CostCenterVO>();

                // A new blank CostCenterVO is placed at index 0, so callers see an empty first
                // entry ahead of the Sub nodes; with three Sub nodes the list holds four items.
                costCenter.Insert(0, new CostCenterVO());

                return costCenter;
            });
        }

        public async Task<List<Guid>> GetCostCenterByParent(IList<Guid> mainIds)
        {
            IList<Guid> costCenterIds = new List<Guid>();
            // An empty mainIds returns an empty list without querying, so an empty IN list is
            // never bound.
            if (mainIds.Count == 0)
            {
                return costCenterIds.ToList();
            }
            // Only Ids of Sub nodes whose parent is among mainIds are returned, and no ObjectKind
            // filter applies.
            costCenterIds = await Session.CreateQuery(@"
			SELECT co.Id
			FROM CostCenterVO as co
			LEFT JOIN FETCH co.Parent parent
			WHERE  co.Parent.Id IN (:mainIds)
			AND co.Type =:type
			")
                .SetParameter("type", CostCenterVO.NodeTypes.Sub)
                .SetParameterList("mainIds", mainIds)
                .SetCacheable(true)
                .ListAsync<Guid>();

            return costCenterIds.ToList();
        }

        public async Task<IList<CostCenterVO>> GetBy(CostCenterVO.NodeTypes nodeType, List<string> costCenterCodes)
        {
            // A null or empty code list returns an empty list without querying. Otherwise the
            // result is rows of the node type whose Code is in the list, in any kind.
            if (costCenterCodes == null || costCenterCodes.Count == 0)
                return new List<CostCenterVO>();
            
            return await Session.CreateQuery(@"
			FROM CostCenterVO as co

			WHERE co.Type =:nodeType
			AND co.Code IN (:code)
			")
                .SetParameter("nodeType", nodeType)
                .SetParameterList("code", costCenterCodes)
                .SetCacheable(true)
                .ListAsync<CostCenterVO>();
           

        }

        public async Task<CostCenterVO> GetById(Guid entityId)
        {
			// GetAsync returns null when no row has the Id, and it may serve an entity already
			// loaded in the session.
			return  await Session.GetAsync<CostCenterVO>(entityId);
        }
        public async Task<string> GetCostCenterNameBy(Guid costCenterId)
        {
            // The selected property depends on AppBaseEntity.RightToLeft: LocalName when it is
            // true, EnglishName otherwise. It is spliced into the HQL because a property name
            // cannot be a query parameter. The result is null when the Id is unknown.
            string costCenterNameField = "EnglishName";
            if (AppBaseEntity.RightToLeft)
                costCenterNameField = "LocalName";
			 return await Session.CreateQuery(@"
			SELECT co."+ costCenterNameField+ @"
			FROM CostCenterVO as co
			WHERE  co.Id = :Id
			")
                .SetParameter("Id", costCenterId)
                .SetMaxResults(1)
                .SetCacheable(true)
                .UniqueResultAsync<string>();
        }

        public async Task<IList> GetCostCenterListBy(IList<string> costCenterCodeList)
        {
            // Returns untyped rows of Id and Code for the given codes, across all kinds and node
            // types.
            return await Session.CreateQuery(@"
			SELECT 
                costCenter.Id,costCenter.Code
			FROM CostCenterVO as costCenter
			WHERE 
                costCenter.Code IN (:branchCodeList)
			")
                .SetParameterList("branchCodeList", costCenterCodeList)
                .SetReadOnly(true)
                .ListAsync();
        }

        public async Task<string> GetLastCodeBy(CostCenterVO.ObjectKinds objectKind)
        {
            // First finds the largest Number in the kind, then the largest Code among rows with
            // that Number. For example, Numbers 3 and 7 with Codes A03 and A07 give A07. The
            // result is null when the kind has no rows.
            return await Session.CreateQuery(@"
                SELECT MAX(co.Code)
			    FROM CostCenterVO as co
                WHERE
                co.ObjectKind = :objectKind
                AND co.Number = ( SELECT MAX(co2.Number)
			                        FROM CostCenterVO as co2
                                    WHERE
                                        co2.ObjectKind = :objectKind
                                    )
			")
                .SetMaxResults(1)
                .SetParameter("objectKind", objectKind)
                .UniqueResultAsync<string>();
        }
    }
}
