/*
 * Reads amortization records through the NHibernate Session inherited from RepositoryBase, mostly
 * with HQL strings and bound parameters, plus a few LINQ queries. List searches filter by node
 * type (Main or Sub), by parent, and by a LIKE pattern on name, code and number. The two
 * projection searches return raw object[] rows, and getAmortizationList turns them into partly
 * filled AmortizationVO objects. Their SELECT column order and the mapper's read order must
 * therefore stay in step. Single-record lookups go through UniqueResultAsync, and GetLastNumber
 * supplies the next Number to assign.
 */
using Data.VO.FixedAsset;
using NHibernate.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Data.DAO.FixedAsset
{
    public class AmortizationDAO : RepositoryBase
    {
        /// <summary>
        /// Returns nodes of the requested type ordered by Number ascending, capped at 1000 rows by
        /// SetMaxResults.
        /// </summary>
        public async Task<IList<AmortizationVO>> GetAll(AmortizationVO.NodeTypes main)
        {
            string hqlString = @"
			FROM AmortizationVO as amort

			WHERE amort.NodeType =:nodeType

			Order BY amort.Number ASC
			";
            return await Session.CreateQuery(hqlString)
                .SetParameter("nodeType", main)
                .SetMaxResults(1000)
                .ListAsync<AmortizationVO>();
        }

        /// <summary>
        /// The next number is the highest Number plus one, so a maximum of 41 gives 42. A maximum
        /// of 0 returns 1, so numbering starts at 1.
        /// </summary>
        public async Task<int> GetLastNumber()
        {
            int LastNumber = await Session.CreateQuery(@"
			 SELECT MAX  (Number) FROM AmortizationVO
			").UniqueResultAsync<int>();

            if (LastNumber == 0)
            {
                return 1;
            }

            return LastNumber = LastNumber + 1;
        }

        /// <summary>
        /// Loads every record whose Parent is fix and reports whether at least one exists. fix must
        /// be non-null because fix.Id is read.
        /// </summary>
        public async Task<bool> GetChildren(AmortizationVO fix)
        {
            String hqlString = @"
			FROM AmortizationVO as amort
			WHERE amort.Parent.Id =:id
			Order BY amort.Code DESC
			";
            IList<AmortizationVO> list = await Session.CreateQuery(hqlString)
                .SetParameter("id", fix.Id)
                .ListAsync<AmortizationVO>();

            if (list.Count >= 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns Sub nodes with Parent fetch-joined, so each parent is loaded in the same query.
        /// Guid.Empty sets allItem to 1, which makes 1 = :allItem true and returns every Sub node
        /// whatever its parent. Any other id sets allItem to 0, so only that parent's children
        /// match.
        /// </summary>
        public async Task<IList<AmortizationVO>> GetByParentId(Guid parentId)
        {
            String hqlString = @"
			FROM AmortizationVO as amort
			left  join  FETCH amort.Parent parent

			WHERE ( amort.Parent.Id =:parentId OR 1=:allItem)
            AND amort.NodeType =:nodeType

			Order BY amort.Code ASC
			";
            return await Session.CreateQuery(hqlString)
                .SetParameter("nodeType", AmortizationVO.NodeTypes.Sub)
                .SetParameter("parentId", parentId)
                .SetParameter("parentId", parentId != Guid.Empty ? parentId : Guid.Empty)
                .SetParameter("allItem", parentId != Guid.Empty ? 0 : 1)
                .ListAsync<AmortizationVO>();
        }

        /// <summary>
        /// Sub-node search that projects 23 columns, which getAmortizationList reads by position.
        /// Two correlated subqueries give each record's latest DepreciationDate and the SUM of its
        /// DepreciationAmount. A Guid.Empty parentId searches across all parents, as in
        /// GetByParentId.
        /// </summary>
        public async Task<IList<AmortizationVO>> GetBy(string code, Guid parentId)
        {
            String hqlString = @"
			SELECT amort.Id, amort.Number , amort.Code, amort.LocalName, amort.EnglishName, amort.Note,amort.Photo
            , amort.StartingDate , amort.DepreciateToDate 
            , (  SELECT MAX ( depreciation.DepreciationDate )
                FROM DepreciationVO as depreciation
                left OUTER join depreciation.Amortization as amort2
                WHERE amort2.Id= amort.Id)
            , amort.Amount
            ,(  SELECT SUM ( depreciation.DepreciationAmount )
                FROM DepreciationVO as depreciation
                left OUTER join depreciation.Amortization as amort2
                WHERE amort2.Id= amort.Id)
            ,parent.LocalName, parent.EnglishName
            ,branch.Code,branch.LocalName, branch.EnglishName
            ,accountCredit.Code,accountCredit.LocalName, accountCredit.EnglishName
            ,accountDebit.Code,accountDebit.LocalName, accountDebit.EnglishName

			FROM AmortizationVO as amort
			left  join  amort.Parent parent
            left OUTER join amort.Branch as branch
            left OUTER join amort.AccountCredit as accountCredit
            left OUTER join amort.AccountDebit as accountDebit

			WHERE ( amort.Parent.Id =:parentId OR 1=:allItem)
            AND amort.NodeType =:nodeType
			AND
			(
			amort.LocalName LIKE :code
			OR amort.EnglishName LIKE :code
			OR amort.Code LIKE :code
			OR amort.Number LIKE :code
			)

			Order BY amort.Code ASC
			";
            IList list = await Session.CreateQuery(hqlString)
                .SetParameter("nodeType", AmortizationVO.NodeTypes.Sub)
                .SetParameter<Guid>("parentId", parentId)
                .SetParameter("parentId", parentId != Guid.Empty ? parentId : Guid.Empty)
                .SetParameter("allItem", parentId != Guid.Empty ? 0 : 1)
                .SetParameter("code", "%" + code + "%")
                .ListAsync();

            return await getAmortizationList(list);
        }

        /// <summary>
        /// Orders by the string Code, so "10" sorts before "9". Returns null when there are no
        /// records.
        /// </summary>
        public async Task<AmortizationVO> GetFirstAmortization()
        {
            return await Session.Query<AmortizationVO>()
            .OrderBy(x => x.Code)
            .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Returns null when no record has this Number.
        /// </summary>
        public async Task<AmortizationVO> GetAmortizationByNumber(int number)
        {
            return await Session.Query<AmortizationVO>().Where(x => x.Number == number).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Returns the record with the highest Number, or null when the table is empty.
        /// </summary>
        public async Task<AmortizationVO> GetLastAmortization()
        {
            return await Session.Query<AmortizationVO>()
            .OrderByDescending(x => x.Number)
            .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Projects only the first 7 columns, which makes getAmortizationList stop after Photo.
        /// </summary>
        public async Task<IList<AmortizationVO>> GetBy(string code, AmortizationVO.NodeTypes NodeType)
        {
            String hqlString = @"
			SELECT amort.Id, amort.Number, amort.Code, amort.LocalName, amort.EnglishName, amort.Note, amort.Photo

			FROM AmortizationVO as amort
			left  join  amort.Parent parent

			WHERE
            amort.NodeType =:nodeType
			AND
			(
			amort.LocalName LIKE :code
			OR amort.EnglishName LIKE :code
			OR amort.Code LIKE :code
			OR amort.Number LIKE :code
			)

			Order BY amort.Code ASC
			";
            // Binds NodeTypes.Main and caps the result at 1000 rows.
            IList list = await Session.CreateQuery(hqlString)
                .SetParameter("nodeType", AmortizationVO.NodeTypes.Main)
                .SetParameter("code", "%" + code + "%")
                .SetMaxResults(1000)
                .ListAsync();

            return await getAmortizationList(list);
        }
        /// <summary>
        /// Builds VOs from projected rows by reading columns in SELECT order with a running index.
        /// Rows of 7 columns fill the basic fields only. Longer rows follow the 23-column layout of
        /// the Sub search.
        /// </summary>
        async private Task<IList<AmortizationVO>> getAmortizationList(IList list)
        {
            IList<AmortizationVO> result = new List<AmortizationVO>();

            int i = 0;
            // Each row is an object[] because the queries project more than one column.
            foreach (object[] e in list)
            {
                // The index restarts at column 0 for every row.
                i = 0;
                AmortizationVO VO = new AmortizationVO();

                VO.Id = (Guid)e[i++];
                VO.Number = Convert.ToInt32(e[i++]);
                VO.Code = Convert.ToString(e[i++]);
                VO.LocalName = Convert.ToString(e[i++]);
                VO.EnglishName = Convert.ToString(e[i++]);
                VO.Note = Convert.ToString(e[i++]);
                VO.Photo = (byte[])e[i++];
                // Seven-column rows from the Main search end here.
                if (e.Length <= 7)
                {
                    result.Add(VO);
                    continue;
                }
                // Convert.ToDateTime(null) yields DateTime.MinValue and Convert.ToDecimal(null)
                // yields 0. A record with no depreciation rows therefore gets MinValue from the
                // MAX subquery and 0 from the SUM subquery.
                VO.StartingDate = Convert.ToDateTime(e[i++]);
                VO.DepreciateToDate = Convert.ToDateTime(e[i++]);
                VO.FirstDepreciation = Convert.ToDateTime(e[i++]);
                VO.Amount = Convert.ToDecimal(e[i++]);
                VO.AccumulatedDepreciation = Convert.ToDecimal(e[i++]);
                // Parent, Branch and the two accounts are new objects holding only the projected
                // code and name fields, not loaded entities, so their other properties stay at
                // defaults.
                VO.Parent = new AmortizationVO();
                VO.Parent.LocalName = Convert.ToString(e[i++]);
                VO.Parent.EnglishName = Convert.ToString(e[i++]);
                VO.Branch = new Data.VO.Commons.BranchVO();
                VO.Branch.Code = Convert.ToString(e[i++]);
                VO.Branch.LocalName = Convert.ToString(e[i++]);
                VO.Branch.EnglishName = Convert.ToString(e[i++]);
                VO.AccountCredit = new Data.VO.Accounts.AccountVO();
                // Account codes are numeric. A missing account, null from the outer join, converts
                // to 0.
                VO.AccountCredit.Code = Convert.ToInt64(e[i++]);
                VO.AccountCredit.LocalName = Convert.ToString(e[i++]);
                VO.AccountCredit.EnglishName = Convert.ToString(e[i++]);
                VO.AccountDebit = new Data.VO.Accounts.AccountVO();
                VO.AccountDebit.Code = Convert.ToInt64(e[i++]);
                VO.AccountDebit.LocalName = Convert.ToString(e[i++]);
                VO.AccountDebit.EnglishName = Convert.ToString(e[i++]);
                result.Add(VO);
            }
            return result;
        }

        /// <summary>
        /// Assembles the WHERE clause from optional fragments, always filtering on Sub nodes and
        /// StartingDate. Each fragment is added only when its filter is supplied.
        /// </summary>
        public async Task<IList<AmortizationVO>> GetBy
            (string code, Guid parentId, DateTime from, DateTime to, VO.Commons.BranchVO branch, AssetStatuses assetStatuse)
        {
            String assetStatuseHql = "";
            // Holds name/value pairs, growing in step with the fragments, so a parameter is bound
            // only when its placeholder is in the query. The list is passed to RunHQLAsync.
            var notes = new List<(string, object)>()
            {
                new ("nodeType" , AmortizationVO.NodeTypes.Sub),
                new ("from" , from),
                new ("to" , to),
            }; 

            // Any other status value adds no IsStopped condition.
            if (assetStatuse == AssetStatuses.IsStopped)
            {
                assetStatuseHql = @"AND amort.IsStopped = 1";
            }
            else if (assetStatuse == AssetStatuses.ExcludeIsStopped)
            {
                assetStatuseHql = @"AND amort.IsStopped = 0";
            }

            String codeHql = String.Empty;
            // A null or empty code leaves out the text filter entirely, rather than matching with
            // "%%".
            if (!String.IsNullOrEmpty(code))
            {
                codeHql = @"AND
			        (
			        amort.LocalName LIKE :code
			        OR amort.EnglishName LIKE :code
			        OR amort.Code LIKE :code
			        OR amort.Number LIKE :code
			        )";
                notes.Add(("code" , "%" + code + "%"));
             }

            String parentHql = "";
            // Guid.Empty means records under any parent.
            if (parentId != Guid.Empty)
            {
                parentHql = @"AND amort.Parent.Id =:parentId";
                notes.Add(("parentId", parentId));
            }
             
            string branchHql = "";
            // A null branch means all branches; only branch.Id is used.
            if (branch != null)
            {
                branchHql = @"AND amort.Branch.Id =:branch";
                notes.Add(("branch" , branch.Id));
            }

            // BETWEEN includes both ends. When to is at midnight, a StartingDate later on that day
            // falls outside the range.
            String hqlString = $@"
			FROM AmortizationVO as amort
			WHERE
            amort.NodeType =:nodeType
			AND amort.StartingDate BETWEEn :from AND :to
			{branchHql}
            {parentHql}
            {assetStatuseHql}
            {codeHql}

			Order BY amort.Code ASC
			";

            return await RunHQLAsync<AmortizationVO>(hqlString, notes);
        }

        /// <summary>
        /// Matches on either name. UniqueResultAsync returns null when nothing matches and throws
        /// when more than one row does, for example when one record has the local name and another
        /// has the English name.
        /// </summary>
        public async Task<AmortizationVO> GetByName(string localName, string englishName)
        {
            String hqlString = @"
			FROM AmortizationVO as amort
			WHERE amort.LocalName =:localName
            OR amort.EnglishName =:englishName
			";
            return await Session.CreateQuery(hqlString)
                .SetParameter("localName", localName)
                .SetParameter("englishName", englishName)
                .UniqueResultAsync<AmortizationVO>();
        }

        public async Task<AmortizationVO> GetById(Guid id)
        {
            String hqlString = @"
			FROM AmortizationVO as amort
			WHERE amort.Id =:id
			";
            return await Session.CreateQuery(hqlString)
                .SetParameter("id", id)
                .UniqueResultAsync<AmortizationVO>();
        }

        /// <summary>
        /// Like the other single-record lookups, returns null on no match and throws if several
        /// records share the value.
        /// </summary>
        public async Task<AmortizationVO> GetByCode(string code)
        {
            String hqlString = @"
			FROM AmortizationVO as amort
			WHERE amort.Code =:code
			";
            return await Session.CreateQuery(hqlString)
                .SetParameter("code", code)
                .UniqueResultAsync<AmortizationVO>();
        }

        /// <summary>
        /// Finds the amortization linked to the given lease.
        /// </summary>
        public async Task<AmortizationVO> GetByLeaseId(Guid leaseId)
        {
            String hqlString = @"
			FROM AmortizationVO as amort
			WHERE amort.Lease.Id =:leaseId
			";
            return await Session.CreateQuery(hqlString)
                .SetParameter("leaseId", leaseId)
                .UniqueResultAsync<AmortizationVO>();
        }
        /// <summary>
        /// Finds the amortization linked to the given real estate record.
        /// </summary>
        public async Task<AmortizationVO> GetAmortizationByRealEstateId(Guid realEstateId)
        {
            String hqlString = @"
			FROM AmortizationVO as amort
			WHERE amort.RealEstate.Id =:realEstateId
			";
            return await Session.CreateQuery(hqlString)
                .SetParameter("realEstateId", realEstateId)
                .UniqueResultAsync<AmortizationVO>();
        }
    }
}
