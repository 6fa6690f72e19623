/*
 * Reads representatives and their links to customers and suppliers through the shared NHibernate
 * Session. It supports picker searches, a projected grid list under a parent node, single lookups,
 * duplicate checks and next-number generation. The search methods build their HQL from condition
 * fragments chosen at run time. A named parameter is bound only when its fragment is in the query.
 * The current user's branch, read from AppBaseEntity.Instance.UserCurrentStatic, narrows results
 * to that branch plus representatives with no branch.
 */
using System;
using Data.VO.Accounts;
using System.Threading.Tasks;
using System.Collections;
using NHibernate;
using Data.VO.Accounts.Representative;
using System.Collections.Generic;
using System.Linq;

namespace Data.DAO.Accounts.Representative
{
    public class RepresentativeDAO : RepositoryBase
    {
        /// <summary>
        /// Returns Sub-level representatives matching the search text. A given customer or supplier
        /// with linked representatives takes precedence, and that path ignores every other filter.
        /// </summary>
        public async Task<IList<RepresentativeVO>> GetAll(string code, AccountVO.NodeTypes nodeType = AccountVO.NodeTypes.Sub, CustomerSupplierVO customerSupplier = null, RepresentativeVO.Kinds kind = RepresentativeVO.Kinds.All, Data.VO.Commons.BranchVO branch = null)
        {
            IList<RepresentativeVO> result = null;

            if (customerSupplier != null)
            {
                // The links are ordered by representative Number. Only when this yields nothing
                // does the general search below run.
                result = (await getCustSuppRepresentative(customerSupplier)).Select(o => o.Representative).ToList();
            }

            if (result != null && result.Count > 0)
                return result;

            string conditionBranch = string.Empty;
            // With Kinds.All, rows whose Kind equals All or is null match. With a specific kind
            // such as Kinds.X, only rows with Kind X match.
            string condRepKind = "(rep.Kind = :repKind or rep.Kind IS NULL)";

            if (kind != RepresentativeVO.Kinds.All)
                condRepKind = "rep.Kind = :repKind";

            // Either the user's branch or the branch argument switches on branch filtering.
            // Representatives with no branch always stay in the result.
            if (AppBaseEntity.Instance.UserCurrentStatic.Branch != null || branch != null)
                conditionBranch = "AND (branch.Id = :branch OR branch is null)";

            var query = Session.CreateQuery($@"

            FROM RepresentativeVO as rep
			LEFT JOIN FETCH rep.Parent
            LEFT OUTER JOIN FETCH rep.Branch as branch

            WHERE rep.NodeType =:nodeType
            AND {condRepKind}
            AND
            (
            rep.LocalName LIKE :code
            OR rep.EnglishName LIKE :code
            OR rep.Code LIKE :code
            OR str(rep.Number) LIKE :code
            )
            {conditionBranch}
			Order BY  rep.Code ASC,rep.NodeType ASC
			")
    .SetParameter("nodeType", nodeType)
    .SetParameter("code", "%" + code + "%")
    .SetParameter("repKind", kind)
    .SetCacheable(true);


            // The user's branch wins over the branch argument. A user in branch B calling with
            // branch C still gets B's representatives.
            if (AppBaseEntity.Instance.UserCurrentStatic.Branch != null)
                query.SetParameter("branch", AppBaseEntity.Instance.UserCurrentStatic.Branch.Id);
            else if (branch != null)
                query.SetParameter("branch", branch?.Id);


            // The code is wrapped as "%code%", so a null or empty code becomes "%%". That matches
            // any row where one of the searched fields is non-null. Results are ordered by Code,
            // then NodeType.
            result = await query.ListAsync<RepresentativeVO>();

            return result;
        }

        /// <summary>
        /// Fetch-join fragment spliced into GetRepresentativeBy. It loads parent, contact, bank and
        /// nationality in the same query.
        /// </summary>
        private async Task<string> LeftJoinFetch()
        {
            return @"
            LEFT JOIN FETCH rep.Parent
            LEFT JOIN FETCH rep.Contact
            LEFT JOIN FETCH rep.Bank
            LEFT JOIN FETCH rep.Nationality";
        }

        /// <summary>
        /// Loads one representative with its related entities eagerly fetched. It returns null when
        /// no row has this id.
        /// </summary>
        public async Task<RepresentativeVO> GetRepresentativeBy(System.Guid id)
        {
            return await Session.CreateQuery(@"
			FROM RepresentativeVO as rep
			" + await LeftJoinFetch() + @"
			WHERE rep.Id =:id
			")

    .SetParameter("id", id)
    .SetCacheMode(CacheMode.Get)
    .SetCacheable(true)
    .UniqueResultAsync<RepresentativeVO>();
        }

        /// <summary>
        /// Returns untyped rows for a grid. Each row is an object array: Id, Number, Code,
        /// LocalName, EnglishName, Note, Photo, CellPhone, LandPhone, Fax, Email, branch LocalName,
        /// branch EnglishName.
        /// </summary>
        public async Task<IList> GetBy(Guid parentId, string code, RepresentativeVO.Kinds kind)
        {
            try
            {
                string condRepKind = "(rep.Kind = :repKind or rep.Kind IS NULL)";
                if (kind != RepresentativeVO.Kinds.All)
                    condRepKind = "rep.Kind = :repKind";

                string conditionBranch = string.Empty;

                string condDummyRepInvoice = "";

                #region Query
                string baseQuery = $@"SELECT rep.Id,rep.Number,rep.Code,rep.LocalName,rep.EnglishName,rep.Note,rep.Photo
                ,contact.CellPhone,contact.LandPhone,contact.Fax,contact.Email
                ,branch.LocalName , branch.EnglishName
                FROM RepresentativeVO as rep
                LEFT JOIN rep.Contact as contact
                LEFT OUTER JOIN rep.Branch as branch";

                // Unlike GetAll, only the current user's branch is considered here.
                if (AppBaseEntity.Instance.UserCurrentStatic.Branch != null)
                    conditionBranch = "AND (branch.Id = :branch OR branch is null)";

                IQuery query = null;

                // An empty parent id lists all Sub representatives ordered by Number. Otherwise
                // rows are kept whose parent or grandparent has this id, ordered by Code.
                if (parentId == System.Guid.Empty)
                {
                    query = Session.CreateQuery($@"
                        {baseQuery}

                        WHERE {condDummyRepInvoice}
                        rep.NodeType =:nodeType
                        AND {condRepKind}
                        AND
                        (
                        rep.LocalName LIKE :code
                        OR rep.EnglishName LIKE :code
                        OR rep.Code LIKE :code
                        OR str(rep.Number) LIKE :code
                        )
                        {conditionBranch}
                        Order BY rep.Number ASC
                        ")
    .SetParameter("nodeType", AccountVO.NodeTypes.Sub)
    .SetParameter("code", "%" + code + "%")
    .SetParameter("repKind", kind)
    .SetCacheable(true);
                }
                else
                {
                    query = Session.CreateQuery($@"

                    {baseQuery}

                    WHERE
			        ( rep.Parent.Id =:parentId OR rep.Parent.Parent.Id =:parentId OR rep.Parent.Parent.Id =:parentId )
                    AND rep.NodeType =:nodeType
                    AND {condRepKind}
                    AND
                    (
                    rep.LocalName LIKE :code
                    OR rep.EnglishName LIKE :code
                    OR rep.Code LIKE :code
                    OR str(rep.Number) LIKE :code
                    )
                    {conditionBranch}
                    Order BY rep.Code ASC
                    ")
    .SetParameter("nodeType", AccountVO.NodeTypes.Sub)
    .SetParameter("parentId", parentId)
    .SetParameter("code", "%" + code + "%")
    .SetParameter("repKind", kind)
    .SetCacheable(true);
                }
                if (AppBaseEntity.Instance.UserCurrentStatic.Branch != null)
                    query.SetParameter("branch", AppBaseEntity.Instance.UserCurrentStatic.Branch.Id);

                #endregion

                return await query.ListAsync();
            }
            catch (Exception)
            {
                // Any failure while building or running the query is returned as null rather than
                // an empty list.
                return null;
            }
        }

        /// <summary>
        /// custSupp must not be null, because its Id is read directly.
        /// </summary>
        public async Task<IList<CustomerSupplierRepresentativeVO>> getCustSuppRepresentative(CustomerSupplierVO custSupp)
        {
            return await Session.CreateQuery(@"
            FROM CustomerSupplierRepresentativeVO as rep
            LEFT JOIN FETCH rep.CustomerSupplier as custSupp
            LEFT JOIN FETCH rep.Representative as representative

			WHERE
            custSupp.Id =:customerSupplierId
			Order BY  representative.Number ASC
			")
    .SetParameter("customerSupplierId", custSupp.Id)
    .SetCacheable(true)
    .ListAsync<CustomerSupplierRepresentativeVO>();
        }

        /// <summary>
        /// Loads one customer-supplier link by its own id, with both ends fetched.
        /// </summary>
        public async Task<CustomerSupplierRepresentativeVO> getCustSuppRepresentativeById(System.Guid customerSupplierRepresentativeId)
        {
            return await Session.CreateQuery(@"
            FROM CustomerSupplierRepresentativeVO as rep
            LEFT JOIN FETCH rep.CustomerSupplier as custSupp
            LEFT JOIN FETCH rep.Representative as representative

			WHERE
            rep.Id =:customerSupplierRepresentativeId

			")
    .SetParameter("customerSupplierRepresentativeId", customerSupplierRepresentativeId)
    .UniqueResultAsync<CustomerSupplierRepresentativeVO>();
        }

        /// <summary>
        /// True when another representative of the same Kind already uses this Code. The
        /// representative's own Id is excluded, so re-saving an existing record does not count as a
        /// clash.
        /// </summary>
        public async Task<bool> IsCodeExist(RepresentativeVO representative)
        {
            var count =(await Session.CreateQuery(@"
			FROM RepresentativeVO  as rep
			WHERE
			    rep.Code =:code
                AND rep.Kind = :kind
			    AND rep.Id <> :id
			Order BY rep.Code DESC
			")
    .SetParameter("code", representative.Code)
    .SetParameter("kind", representative.Kind)
    .SetParameter("id", representative.Id)
    .ListAsync<RepresentativeVO>()).Count;
            if (count == 0)
                return false;
            return true;
        }

        /// <summary>
        /// Name uniqueness is checked across all kinds, unlike IsCodeExist.
        /// </summary>
        public async Task<bool> IsExistName(VO.Accounts.Representative.RepresentativeVO representative)
        {
            int count = (await Session.CreateQuery(@"
			FROM RepresentativeVO as rep
			WHERE
			rep.LocalName =:localName
			AND rep.Id <> :id
			Order BY rep.Code DESC
			")
    .SetParameter("localName", representative.LocalName)
    .SetParameter("id", representative.Id)
    .ListAsync<RepresentativeVO>()).Count;
            if (count == 0)
                return false;
            return true;
        }

        /// <summary>
        /// Next free Number within one kind.
        /// </summary>
        public async Task<int> GetLastNumber(RepresentativeVO.Kinds kind)
        {
            int result = await Session.CreateQuery(@"
			 SELECT MAX  (Number)
            FROM RepresentativeVO as rep
            WHERE rep.Kind = :kind
			")
    .SetParameter("kind", kind)
    .UniqueResultAsync<int>();

            // A maximum of 0 yields 1. Otherwise the result is one above the highest Number, so a
            // maximum of 7 gives 8.
            if (result == 0)
                return 1;
            else
                return result = result + 1;
        }

    }
}
