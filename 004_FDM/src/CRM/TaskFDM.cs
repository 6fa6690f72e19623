/*
 * Serves tasks and their events by handing each request to a newly created TaskBE, TaskEventBE or
 * TaskDAO and awaiting the result. Task creation, saving, listing and navigation go through
 * TaskBE, and event work goes through TaskEventBE. Deleting a task and loading one by id reach
 * TaskDAO directly. Navigation returns Guids: first and last need no input, while previous and
 * next start from the task's Number.
 */
using Data.DAO.CRM;
using Business.CRM;
using Data.Search.CRM;
using Data.VO.Accounts.Representative;
using Data.VO.CRM;

namespace FDM.CRM;

#region TaskFDM

public class TaskFDM : FDMBase
{

    #region AddNextTaskEvent

    public async System.Threading.Tasks.Task<TaskEventVO> AddNextTaskEvent(TaskVO task)
        => await new TaskEventBE().AddNextTaskEvent(task);

    #endregion AddNextTaskEvent

    #region Delete

    /// <summary>
    /// Goes straight to TaskDAO.DeleteAsync and skips TaskBE, whereas the event overload below goes
    /// through TaskEventBE.
    /// </summary>
    public async System.Threading.Tasks.Task<string> Delete(TaskVO task)
        => await new TaskDAO().DeleteAsync(task);

    public async System.Threading.Tasks.Task<string> Delete(TaskEventVO taskEvent)
        => await new TaskEventBE().Delete(taskEvent);
    #endregion

    #region GetBy

    public async System.Threading.Tasks.Task<Guid> GetFirst()
        => await new TaskBE().GetFirst();

    public async System.Threading.Tasks.Task<Guid> GetPrevious(TaskVO task)
        => await new TaskBE().GetPrevious(task.Number);

    public async System.Threading.Tasks.Task<Guid> GetNext(TaskVO task)
        => await new TaskBE().GetNext(task.Number);

    public async System.Threading.Tasks.Task<Guid> GetLast()
        => await new TaskBE().GetLast();

    #endregion GetBy

    #region Get

    public async System.Threading.Tasks.Task<TaskVO> GetTaskBy(Guid id)
        => await new TaskDAO().GetTaskBy(id);

    /// <summary>
    /// The awaited call has no result, so nothing is returned to the caller; only the passed task
    /// is handed over.
    /// </summary>
    public async System.Threading.Tasks.Task GetTaskEventListByTaskId(TaskVO task)
        => await new TaskEventBE().GetTaskEventListByTaskId(task);

    public async System.Threading.Tasks.Task<IList<TaskVO>> GetTaskList(TaskSH search)
        => await new TaskBE().GetTaskList(search);

    #endregion Get

    public async System.Threading.Tasks.Task<TaskVO> NewTask()
        => await new TaskBE().NewTask();

    #region task Order

    public async System.Threading.Tasks.Task<string> Persist(TaskVO task)
        => await new TaskBE().Persist(task);
    
    public async System.Threading.Tasks.Task<string> Persist(TaskEventVO taskEvent)
        => await new TaskEventBE().Persist(taskEvent);
    #endregion
}

#endregion TaskFDM
