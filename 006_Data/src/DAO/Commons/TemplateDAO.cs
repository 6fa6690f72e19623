/*
 * Runs HQL and LINQ queries over TemplateVO for lookups by kind, branch, parent, text and id, for
 * code uniqueness, and for the next template number. Search methods match the text as a substring
 * of code, number and both names. Flags such as 1=:allBranch and Kinds.All switch filters off
 * without changing the query text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Data.VO.Accounts;
using Data.VO.Commons;
using NHibernate.Linq;
using System;

namespace Data.DAO.Commons
{
	/// <summary>
	/// <em>TemplateDAO</em>
	/// </summary>
	public class TemplateDAO : RepositoryBase
	{
		/// <summary>
		/// A user with a branch sees only templates of that branch; the left join makes templates
		/// without a branch drop out. A user without a branch sees every template of the kind. A
		/// null current user throws before the query runs.
		/// </summary>
		public async Task<IList<TemplateVO>> GetFloorPlanTable_ByBranch(TemplateVO.Kinds kind)
		{
			return await Session.CreateQuery(@"
			FROM TemplateVO as template
            LEFT OUTER JOIN FETCH template.Branch as brnach
            WHERE
            ( template.Kind =:kind )
            AND (brnach.Id= :brnachId OR 1=:allBranch)

			")
				.SetParameter("kind", kind)
				.SetParameter("brnachId", AppBaseEntity.Instance.UserCurrentStatic.Branch != null ? AppBaseEntity.Instance.UserCurrentStatic.Branch.Id : Guid.Empty)
				.SetParameter("allBranch", AppBaseEntity.Instance.UserCurrentStatic.Branch == null ? 1 : 0)
				.ListAsync<TemplateVO>();
		}

		/// <summary>
		/// Passing Kinds.All sets AllKind to 1 and returns templates of every kind. Parents are
		/// fetched in the same query and the results are ordered by parent code.
		/// </summary>
		public async Task<IList<TemplateVO>> GetByKind(string code, TemplateVO.Kinds kind )
		{
			return await Session.CreateQuery(@"
			FROM TemplateVO as tem
            LEFT JOIN FETCH tem.Parent as parent
			WHERE
            ( tem.Kind =:kind OR 1=: AllKind)
            AND
            (
                tem.Code LIKE :code
			    OR tem.Number LIKE :code
			    OR tem.LocalName LIKE :code
			    OR tem.EnglishName LIKE :code
            )
            ORDER BY   parent.Code ASC
			")
            .SetParameter("code", "%" + code + "%")
            .SetParameter("kind", kind)
            .SetParameter("AllKind",kind  == TemplateVO.Kinds.All? 1:0) 
			.ListAsync<TemplateVO>();
		}

		/// <summary>
		/// Returns the next template number as text.
		/// </summary>
		public async Task<string> GetNewCode()
		{
            // Reads the template with the highest Number; an empty table gives "1", and a top
            // number of 12 gives "13".
            var newTemplate= await Session.CreateQuery(@"
			FROM TemplateVO as tem
			Order BY tem.Number DESC
			").SetMaxResults(1)
			.UniqueResultAsync<TemplateVO>();
            if (newTemplate == null)
            {
                return "1";
            }
            TemplateVO templateVO = newTemplate;
            return (templateVO.Number + 1)+"";
		}

        public async Task<TemplateVO> GetById(Guid id)
		{
            return await Session.CreateQuery(@"
			FROM TemplateVO as tem
			Where tem.Id = :id
			")
            .SetParameter("id",id)
			.UniqueResultAsync<TemplateVO>();
		}

		/// <summary>
		/// Excluding the template's own Id lets an existing template keep its code when saved. The
		/// result is true only if a different template already uses the code.
		/// </summary>
		public async Task<bool> IsExistCode(TemplateVO template)
		{
			return await Session.Query<TemplateVO>()
			.AnyAsync(o=> o.Code == template.Code && o.Id != template.Id);
		}

		/// <summary>
		/// Same as GetNewCode but returns an int, e.g. 7 returns 8.
		/// </summary>
		public async Task<int> GetLastNumber()
		{
			var templ= await Session.CreateQuery(@"
			FROM TemplateVO as tem
			Order BY tem.Number DESC
			").SetMaxResults(1)
			.UniqueResultAsync<TemplateVO>();
			if (templ == null)
			{
				return 1;
			}
			TemplateVO template = templ;
			return template.Number + 1;
		}

		/// <summary>
		/// Guid.Empty for parentId disables the parent filter. A template matches the requested
		/// kind, and also any template marked All or AllVouchers. Only Sub nodes are returned,
		/// highest parent code first.
		/// </summary>
		public async Task<IList<TemplateVO>> GetBy(Guid parentId, string code,TemplateVO.Kinds kind)
		{
			
			return await Session.CreateQuery(@"
			FROM TemplateVO as tem
            LEFT JOIN FETCH tem.Parent as parent
			WHERE
            (tem.Code LIKE :code
			OR tem.Number LIKE :code
			OR tem.LocalName LIKE :code
			OR tem.EnglishName LIKE :code
            )
            AND
            ( tem.Kind =:kind
            OR tem.Kind = :AllKind
            OR tem.Kind = :AllKinds
            )
            AND (parent.Id = :parentId OR 1=:AllTemp)
            AND tem.NodeType =:nodeType
            ORDER BY parent.Code DESC
			")
			.SetParameter("code", "%" + code + "%")
			.SetParameter("kind", kind)
			.SetParameter("AllKind", TemplateVO.Kinds.All)
			.SetParameter("AllKinds", TemplateVO.Kinds.AllVouchers)
			.SetParameter("parentId", parentId == Guid.Empty ? Guid.Empty : parentId)
			.SetParameter("AllTemp", parentId == Guid.Empty ? 1 : 0)
			.SetParameter("nodeType", AccountVO.NodeTypes.Sub)
			.ListAsync<TemplateVO>(); 
		}

		public async Task<IList<TemplateVO>> GetTemplateBy(string text, AccountVO.NodeTypes nodeType,
			TemplateVO.Kinds? kind = null)
		{
            string kindCode = "";
            // The kind clause and its parameter are added together, so a null kind searches all
            // kinds.
            if (kind.HasValue)
            {
				kindCode = " AND tem.Kind =:kind";
            }

			var query= Session.CreateQuery(@"

            FROM TemplateVO as tem
			WHERE
            tem.NodeType =:nodeType
            AND
            (tem.Code LIKE :code
			OR tem.Number LIKE :code
			OR tem.LocalName LIKE :code
			OR tem.EnglishName LIKE :code
            )
            "+kindCode+@"
			")
			.SetParameter("code", "%" + text + "%")
			.SetParameter("nodeType", nodeType);
            if(kind.HasValue)
            {
				query.SetParameter("kind", kind.Value);
            }

			return await query.ListAsync<TemplateVO>();
		}

    }
}
