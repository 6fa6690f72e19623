/*
 * Lets callers create, load, save, delete and page through projects. Lookups by id, number, first
 * or last go to one ProjectDAO. New records, saving, deleting and searching go to one ProjectBE.
 * Both objects are created with each ProjectFDM and reused by every call on that instance.
 */
using Business.Construction;
using Data.DAO.Construction;
using Data.VO.Construction;

namespace FDM.Construction;
public class ProjectFDM : FDMBase
{
    /// <summary>
    /// Shared by all calls on this instance, unlike the other facades here, which make a fresh
    /// object per call.
    /// </summary>
    private ProjectDAO _dao = new ProjectDAO();
    private ProjectBE _be = new ProjectBE();

    #region Search
    public class Search : BaseFromToSearch
    {
        public int FromCode { get; set; }
        public int ToCode { get; set; }
        public Guid ParentId { get; set; }
    }
    #endregion Search

    public async System.Threading.Tasks.Task<ProjectVO> GetNewProject(ProjectVO parent)
        => await _be.GetNewProject(parent);

    public async System.Threading.Tasks.Task<string> Persist(ProjectVO project)
        => await _be.Persist(project);

    public async System.Threading.Tasks.Task<ProjectVO> GetProjectById(Guid id)
        => await _dao.GetById(id);

    public async System.Threading.Tasks.Task<string> Delete(ProjectVO project)
      => await _be.Delete(project);

    public async System.Threading.Tasks.Task<IList<ProjectVO>> GetProjects(ProjectVO.NodeTypes nodeType, string code)
        => await _dao.GetProjects(nodeType, code);

    /// <summary>
    /// Only Code and ParentId reach ProjectBE; FromCode, ToCode and the search's date range are not
    /// passed.
    /// </summary>
    public async System.Threading.Tasks.Task<IList<ProjectVO>> GetBy(ProjectFDM.Search search)
        => await _be.GetBy(search.Code, search.ParentId);

    public async System.Threading.Tasks.Task<ProjectVO> GetFirst()
        => await _dao.GetFirst();

    public async System.Threading.Tasks.Task<ProjectVO> GetByNumber(int number)
        => await _dao.GetByNumber(number);

    public async System.Threading.Tasks.Task<ProjectVO> GetLast()
        => await _dao.GetLast();
}
