/*
 * Forwards task-event operations to the business layer. Each method builds a fresh TaskEventBE and
 * awaits or returns its result, so no state survives between calls. The navigation helpers take a
 * whole TaskEventVO but pass on only its TaskParent and, for previous or next, its Number; each
 * yields the Guid of another event. Saves, deletes and status changes return whatever string
 * TaskEventBE produces.
 */
using Business.CRM;
using Data.Search.CRM;
using Data.VO.Accounts.Representative;
using Data.VO.CRM;

namespace FDM.CRM;

#region TaskEventFDM

public class TaskEventFDM : FDMBase
{
    #region AddingRepresentativeInvolved

    /// <summary>
    /// Runs synchronously and returns nothing; linking the event and the representative is left
    /// entirely to TaskEventBE.
    /// </summary>
    public void AddingRepresentativeInvolved(TaskEventVO taskEvent, RepresentativeVO representative)
        => new TaskEventBE().AddingRepresentativeInvolved(taskEvent, representative);

    #endregion AddingRepresentativeInvolved

    #region Delete

    public async System.Threading.Tasks.Task<string> Delete(TaskEventVO taskEvent)
        => await new TaskEventBE().Delete(taskEvent);
    #endregion

    #region GetBy

    public async System.Threading.Tasks.Task<Guid> GetFirst(TaskEventVO taskEvent)
        => await new TaskEventBE().GetFirst(taskEvent.TaskParent);

    /// <summary>
    /// Passes the parent task together with the event's Number, as GetNext does, while GetFirst and
    /// GetLast need only the parent.
    /// </summary>
    public async System.Threading.Tasks.Task<Guid> GetPrevious(TaskEventVO taskEvent)
        => await new TaskEventBE().GetPrevious(taskEvent.TaskParent, taskEvent.Number);

    public async System.Threading.Tasks.Task<Guid> GetNext(TaskEventVO taskEvent)
        => await new TaskEventBE().GetNext(taskEvent.TaskParent, taskEvent.Number);

    public async System.Threading.Tasks.Task<Guid> GetLast(TaskEventVO taskEvent)
        => await new TaskEventBE().GetLast(taskEvent.TaskParent);

    #endregion GetBy

    #region Get

    public async System.Threading.Tasks.Task<TaskEventVO> GetTaskEventBy(Guid id)
        => await new TaskEventBE().GetTaskEventBy(id);

    public async System.Threading.Tasks.Task<IList<TaskEventVO>> GetTaskEventList(TaskEventSH search)
        => await new TaskEventBE().GetTaskEventList(search);

    #endregion Get

    /// <summary>
    /// Hands TaskEventBE the parent task, null as the second argument and the task event type, so
    /// callers cannot choose another type through this method.
    /// </summary>
    public async System.Threading.Tasks.Task<TaskEventVO> NewTaskEvent(TaskVO taskParent)
        => await new TaskEventBE().NewTaskEvent(taskParent, null, TaskEventVO.EventTypes.task);

    #region task Order

    public async System.Threading.Tasks.Task<string> Persist(TaskEventVO taskEvent)
        => await new TaskEventBE().Persist(taskEvent);
    #endregion

    #region taskStatus

    public async System.Threading.Tasks.Task<string> UpdateEventStatus(TaskEventVO taskEvent)
        => await new TaskEventBE().UpdateEventStatus(taskEvent);

    #endregion taskStatus
}

#endregion TaskEventFDM
