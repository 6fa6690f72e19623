/*
 * Reads ProjectVO records through NHibernate on the Session from RepositoryBase, using both LINQ
 * and HQL. Projects form a tree through Parent and carry a NodeType; several lookups limit results
 * to Sub nodes and to children of given parents. Text searches wrap the input in "%" and test
 * LocalName, EnglishName, Code and Number, returning at most 1000 rows ordered by Code. Some
 * methods map object[] rows into ProjectVO by column position, while others return the raw rows,
 * so callers must know the SELECT order. New numbers are the current maximum plus one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Intrinsics.X86;
using System.Security.Principal;
using System.Threading.Tasks;
using Data.VO.Commons;
using Data.VO.Construction;
using Newtonsoft.Json.Linq;
using NHibernate;
using NHibernate.Context;
using NHibernate.Linq;
using NHibernate.Util;

namespace Data.DAO.Construction
{
	public class ProjectDAO: RepositoryBase
	{
        /// <summary>
        /// Returns the first project with that Number, or null when none has it.
        /// </summary>
        public async Task<ProjectVO> GetByNumber(int number)
        {
            return await Session.Query<ProjectVO>()
                              .Where(x => x.Number == number)
                              .FirstOrDefaultAsync();
        }

        /// <summary>
        /// GetFirst and GetLast return the projects at either end of the Code ordering, or null
        /// when the table is empty.
        /// </summary>
        public async Task<ProjectVO> GetFirst()
        {
            return await Session.Query<ProjectVO>()
                               .OrderBy(x => x.Code)
                               .FirstOrDefaultAsync();
        }

        public async Task<ProjectVO> GetLast()
        {
            return await Session.Query<ProjectVO>()
                               .OrderByDescending(x => x.Code)
                               .FirstOrDefaultAsync();
        }

        /// <summary>
        /// True when at least one project has this one as its Parent; the children are loaded as
        /// entities only to count them.
        /// </summary>
        public async Task<bool> GetChildren(ProjectVO project)
        {
            var query = $@"
			FROM ProjectVO as project
			WHERE project.Parent.Id =:id
			Order BY project.Code DESC
			";

            var list = await Session.CreateQuery(query)
                                       .SetParameter("id", project.Id)
                                       .ListAsync<ProjectVO>();

            if (list.Count >= 1)
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// Returns null when no project has this Id.
        /// </summary>
        public async Task<ProjectVO> GetById(Guid projectId)
        {
            var query = $@"
			FROM ProjectVO as project
			WHERE project.Id =:id
			";

            var result = await Session.CreateQuery(query)
                     .SetParameter("id", projectId)
                     .UniqueResultAsync<ProjectVO>();

            return result;

        }

        /// <summary>
        /// Searches projects of one NodeType by the code text, sorted by Code and capped at 1000
        /// rows, then maps them through getProjectList, whose column positions must match this
        /// SELECT.
        /// </summary>
        public async Task<IList<ProjectVO>> GetProjects(ProjectVO.NodeTypes nodeType, string code)
        {
            var query = $@"
			SELECT project.Photo, project.LocalName, project.EnglishName, project.Code, project.Note,project.Id,project.Photo

			FROM ProjectVO as project
			left  join  project.Parent parent

			WHERE
            project.NodeType =:nodeType
			AND
			(
			project.LocalName LIKE :code
			OR project.EnglishName LIKE :code
			OR project.Code LIKE :code
			OR project.Number LIKE :code
			)

			Order BY project.Code ASC
			";

            var list = await Session.CreateQuery(query)
                                       .SetParameter("nodeType", nodeType)
                                       .SetParameter("code", "%" + code + "%")
                                       .SetMaxResults(1000)
                                       .ListAsync();

            return await getProjectList(list);

        }

        /// <summary>
        /// True when a different project (another Id) already uses this Code; excluding the
        /// project's own Id lets an existing project be saved again under its own code.
        /// </summary>
        public async Task<bool> isCodeExist(ProjectVO project)
        {
            var query = $@"
			FROM ProjectVO as project
			WHERE
			project.Code =:code
			AND project.Id <> :id
			Order BY project.Code DESC
			";

            var result = await Session.CreateQuery(query)
                                       .SetParameter("code", project.Code)
                                       .SetParameter("id", project.Id)
                                       .SetMaxResults(1).UniqueResultAsync<ProjectVO>();

            if (result == null)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Highest Number plus one, for example 41 gives 42; a result of 0 gives 1.
        /// </summary>
        public async Task<int> GetLastNumber()
        {
            var query = $@"
			 SELECT MAX  (Number) FROM ProjectVO
			";

            var result = await Session.CreateQuery(query)
                                     .UniqueResultAsync<int>();

            if (result == 0)
            {
                return 1;
            }
            else
            {
                return result = result + 1;
            }
        }

        /// <summary>
        /// With parentId equal to Guid.Empty, allItem is 1, so "1=:allItem" holds and every Sub
        /// project is searched; any other parentId sets allItem to 0 and limits the search to that
        /// parent's children. Returns raw rows in SELECT order, up to 1000.
        /// </summary>
        public async Task<IList> GetBy(string code, Guid parentId)
        {
            var query = $@"
			SELECT project.Id, project.Photo, project.LocalName, project.EnglishName, project.Code, project.Note, project.Photo
                , project.StartDate, project.ExpectedEndDate, project.ActualEndDate

			FROM ProjectVO as project
			left  join  project.Parent parent

			WHERE ( project.Parent.Id =:parentId OR 1=:allItem)
            AND project.NodeType =:nodeType
			AND
			(
			project.LocalName LIKE :code
			OR project.EnglishName LIKE :code
			OR project.Code LIKE :code
			OR project.Number LIKE :code
			)

			Order BY project.Code ASC
			";

            var list = await Session.CreateQuery(query)
                                       .SetParameter("nodeType", ProjectVO.NodeTypes.Sub)
                                       .SetParameter("parentId", parentId)
                                       .SetParameter("parentId", parentId != Guid.Empty ? parentId : Guid.Empty)
                                       .SetParameter("allItem", parentId != Guid.Empty ? 0 : 1)
                                       .SetParameter("code", "%" + code + "%")
                                       .SetMaxResults(1000)
                                       .ListAsync();

            return list;

        }

        /// <summary>
        /// Expects the column order of the NodeType search: Photo, LocalName, EnglishName, Code,
        /// Note, Id, Photo; Id is unboxed, and text columns use ?.ToString so nulls stay null.
        /// </summary>
        private async Task<IList<ProjectVO>> getProjectList(IList list)
        {

            IList<ProjectVO> appointmentList = new List<ProjectVO> { };
            foreach (object[] row in list)
            {
                var project = new ProjectVO
                {
                    Photo = (byte[])row[0],
                    LocalName = row[1]?.ToString(),
                    EnglishName = row[2]?.ToString(),
                    Code = row[3]?.ToString(),
                    Note = row[4]?.ToString(),
                    Id = (Guid)row[5],
                };
                // Column 6 is a second copy of Photo and replaces the value set from column 0 only
                // when it is not null.
                if (row[6] != null)
                {
                    project.Photo = (byte[])row[6];
                    
                }
                
                appointmentList.Add(project);
            }
            return appointmentList;
        }

        /// <summary>
        /// Builds HQL text only and does not run it. The Sub node type is inlined as its stored
        /// number rather than bound as a parameter.
        /// </summary>
        public static async Task<string> GetProjects()
        {
            var query = $@"
            SELECT project.Id,project.Code,project.Number,project.LocalName,project.EnglishName, project.CostCenterMandatory
            FROM ProjectVO as project
            WHERE project.NodeType = {(int)ProjectVO.NodeTypes.Sub}";

            return query;
        }

        /// <summary>
        /// Builds the WHERE clause from the filters given: code only gives WHERE (text match);
        /// nodeType only gives WHERE NodeType; both give WHERE (text match) AND NodeType; neither
        /// gives no filter. Results are capped at 1000 and ordered by Code.
        /// </summary>
        public async Task<IList<ProjectVO>> GetProjects(String code, ProjectVO.NodeTypes? nodeType=null)
        {
            string queryCondition = string.Empty;
            if (!string.IsNullOrEmpty(code))
            {
                queryCondition = @"WHERE
			(
			project.LocalName LIKE :code
			OR project.EnglishName LIKE :code
			OR project.Code LIKE :code
			OR project.Number LIKE :code
			)";
            }
            string queryNodeType = string.Empty;
            if (nodeType != null)
            {
                if (string.IsNullOrEmpty(code))
                {
                    queryNodeType = @"WHERE project.NodeType =:nodeType";
                }
                else
                {
                    queryNodeType = @"AND project.NodeType =:nodeType";
                }
            }
            string query = $@"
			SELECT project.Id, project.Code,project.LocalName, project.EnglishName, project.NodeType

			FROM ProjectVO as project
            {queryCondition}
            {queryNodeType}
			Order BY project.Code ASC
			";

            var result = Session.CreateQuery(query).SetMaxResults(1000);
            if (!string.IsNullOrEmpty(code))
            {
                result.SetParameter("code", "%" + code + "%");
            }

            if (nodeType != null)
            {
                result.SetParameter("nodeType", nodeType);
            }

            IList list = await result.ListAsync();

            IList<ProjectVO> projectList = new List<ProjectVO> { };
            int j = 0;
            foreach (object[] row in list)
            {
                // j restarts for each row and follows Id, Code, LocalName, EnglishName, NodeType;
                // Id and NodeType are unboxed, so nulls there would throw.
                j = 0;
                var project = new ProjectVO
                {
                    Id = (Guid)row[j++],
                    Code = row[j++]?.ToString(),
                    LocalName = row[j++]?.ToString(),
                    EnglishName = row[j++]?.ToString(),
                    NodeType = (ProjectVO.NodeTypes)row[j++],
                };
                projectList.Add(project);
            }


            return projectList;

        }

        /// <summary>
        /// Returns the Ids of Sub projects whose Parent is in mainIds; an empty mainIds returns an
        /// empty list without querying.
        /// </summary>
        public async Task<List<Guid>> GetProjectsByParent(IList<Guid> mainIds)
        {
            IList<Guid> idList = new List<Guid>();
			if (mainIds.Count == 0)
			{
                return  idList.ToList();
			}

            String HQL = @"
			SELECT co.Id
			FROM ProjectVO as co
			LEFT JOIN co.Parent parent
			WHERE  co.Parent.Id IN (:mainIds)
			AND co.NodeType =:type
			";
            idList = await Session.CreateQuery(HQL)
                                   .SetParameter("type", ProjectVO.NodeTypes.Sub)
                                   .SetParameterList("mainIds", mainIds)
                                   .SetCacheable(true)
                                   .ListAsync<Guid>();
            return idList.ToList();
        }

        /// <summary>
        /// Returns raw [Id, Code] rows for the given codes; codes with no project produce no row.
        /// </summary>
        public async Task<IList> GetProjectListBy(IList<string> projectCodeList)
        {
            var query = $@"
			SELECT 
                project.Id,project.Code
			FROM ProjectVO as project
			WHERE 
                project.Code IN (:projectCodeList)
			";
            var list = await Session.CreateQuery(query)
                                     .SetParameterList("projectCodeList", projectCodeList)
			                        .SetReadOnly(true)
			                        .ListAsync();
            return list;
        }
    }
}
