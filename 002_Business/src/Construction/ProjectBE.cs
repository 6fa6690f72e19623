using System.Collections;
using Data.DAO.Construction;
using Data.VO.Construction;

namespace Business.Construction
{
    /// <summary>
    /// Business rules for construction projects: a new node under its parent, the checks before a
    /// save, the delete guard, and the lists that lookups and imports read.
    /// </summary>
    public class ProjectBE
    {
        private readonly ProjectDAO _dao = new ProjectDAO();

        /// <summary>An unsaved project numbered after the last one: Main at the top, Sub under a parent.</summary>
        public async Task<ProjectVO> GetNewProject(ProjectVO parent)
        {
            var number = await _dao.GetLastNumber();
            return new ProjectVO
            {
                Parent = parent,
                Number = number,
                Code = number.ToString(),
                NodeType = parent == null ? ProjectVO.NodeTypes.Main : ProjectVO.NodeTypes.Sub,
                StartDate = DateTime.Today,
                ExpectedEndDate = DateTime.Today,
            };
        }

        /// <summary>Refuses a project that is its own parent, has no name or repeats a code.</summary>
        public async Task<string> Persist(ProjectVO project)
        {
            if (project.Parent != null && project.Id == project.Parent.Id)
                throw new BEException(project.Code, BEException.MessageNumber.ParentCanNotBeTheSameItem);
            if (string.IsNullOrEmpty(project.LocalName))
                throw new BEException(project.Code, BEException.MessageNumber.FieldIsRequired);
            if (await _dao.isCodeExist(project))
                throw new BEException(project.Code, BEException.MessageNumber.CodeExist);
            return await _dao.MergeAsync(project);
        }

        /// <summary>A project that still has children is not deleted.</summary>
        public async Task<string> Delete(ProjectVO project)
        {
            if (await _dao.GetChildren(project))
                throw new BEException(project.Code, BEException.MessageNumber.CanNOTDeleteHaveDependencies);
            return await _dao.DeleteAsync(project);
        }

        /// <summary>Sub projects whose code or name contains the text, under the parent given (all with none).</summary>
        public async Task<IList<ProjectVO>> GetBy(string code, Guid parentId)
        {
            IList<ProjectVO> projects = new List<ProjectVO>();
            // Columns: Id, Photo, LocalName, EnglishName, Code, Note, Photo, StartDate, ExpectedEndDate, ActualEndDate.
            foreach (object[] row in await _dao.GetBy(code ?? string.Empty, parentId))
            {
                projects.Add(new ProjectVO
                {
                    Id = (Guid)row[0],
                    Photo = (byte[])(row[6] ?? row[1]),
                    LocalName = Convert.ToString(row[2]),
                    EnglishName = Convert.ToString(row[3]),
                    Code = Convert.ToString(row[4]),
                    Note = Convert.ToString(row[5]),
                    StartDate = Convert.ToDateTime(row[7]),
                    ExpectedEndDate = Convert.ToDateTime(row[8]),
                    ActualEndDate = (DateTime?)row[9],
                    NodeType = ProjectVO.NodeTypes.Sub,
                });
            }
            return projects;
        }

        /// <summary>Projects of every node type whose code or name contains the text.</summary>
        public async Task<IList<ProjectVO>> GetProjectBy(string searchText)
            => await _dao.GetProjects(searchText);

        /// <summary>Projects from the rows of ProjectDAO.GetProjects(): Id, Code, Number, LocalName, EnglishName, CostCenterMandatory.</summary>
        public static Task<IList<ProjectVO>> GetProjects(IList rows)
        {
            IList<ProjectVO> projects = new List<ProjectVO>();
            foreach (object[] row in rows)
            {
                projects.Add(new ProjectVO
                {
                    Id = (Guid)row[0],
                    Code = Convert.ToString(row[1]),
                    Number = Convert.ToInt32(row[2]),
                    LocalName = Convert.ToString(row[3]),
                    EnglishName = Convert.ToString(row[4]),
                    CostCenterMandatory = (Data.VO.Commons.CommonVO.ToggleOption)(row[5] ?? Data.VO.Commons.CommonVO.ToggleOption.NotUsed),
                });
            }
            return Task.FromResult(projects);
        }

        /// <summary>The projects of the codes given, with their id and code; unknown codes are left out.</summary>
        public async Task<IList<ProjectVO>> GetProjectListBy(IList<string> projectCodeList)
        {
            IList<ProjectVO> projects = new List<ProjectVO>();
            if (projectCodeList.Count == 0)
                return projects;
            foreach (object[] row in await _dao.GetProjectListBy(projectCodeList))
                projects.Add(new ProjectVO { Id = (Guid)row[0], Code = Convert.ToString(row[1]) });
            return projects;
        }
    }
}
