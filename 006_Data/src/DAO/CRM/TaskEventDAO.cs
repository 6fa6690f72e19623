using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Data.DAO.Commons;
using Data.Search.CRM;
using Data.VO.CRM;

namespace Data.DAO.CRM
{
    /// <summary>
    /// Data access for the events of CRM tasks: the event list, one event, the events of a task,
    /// the last events of the chain, the representatives involved, and duplicate checks within a task.
    /// </summary>
    public class TaskEventDAO : RepositoryBase
    {
        /// <summary>
        /// Rows in the order TaskEventBE.GetTaskEventList reads them: the event's own columns, its
        /// task and the task's customer, its representative, then the next event.
        /// </summary>
        public async Task<IList> GetTaskEventList(TaskEventSH search)
        {
            return await Session.CreateQuery(@"
            SELECT taskEvent.Id, taskEvent.Number, taskEvent.Code, taskEvent.LocalName, taskEvent.EnglishName, taskEvent.Subject, taskEvent.EventType,
                taskEvent.Status, taskEvent.DueDate, taskEvent.Outcome, taskEvent.Note, taskEvent.CreatedDate, taskEvent.PhoneNumber, taskEvent.Location,
                taskEvent.EmailTo, taskEvent.EmailSubject,
                task.Id, task.Code, task.LocalName, task.EnglishName, customer.Id, customer.Code, customer.LocalName, customer.EnglishName,
                representative.Id, representative.LocalName, representative.EnglishName, representative.Photo,
                nextEvent.Id, nextEvent.LocalName, nextEvent.EnglishName, nextEvent.Subject
            FROM TaskEventVO as taskEvent
                LEFT JOIN taskEvent.TaskParent as task
                LEFT JOIN task.Customer as customer
                LEFT JOIN taskEvent.Representative as representative
                LEFT JOIN taskEvent.NextTaskEvent as nextEvent
            WHERE taskEvent.Code LIKE :text OR taskEvent.LocalName LIKE :text OR taskEvent.EnglishName LIKE :text OR taskEvent.Subject LIKE :text
                OR task.Code LIKE :text OR task.LocalName LIKE :text
            ORDER BY task.Number, taskEvent.ItemSequence")
                .SetParameter("text", $"%{search?.Text}%")
                .ListAsync();
        }

        /// <summary>The event with its task and representatives involved; null when no event has the id.</summary>
        public async Task<TaskEventVO> GetTaskEventBy(Guid id)
        {
            var taskEvent = await Session.GetAsync<TaskEventVO>(id);
            if (taskEvent != null)
                await NHibernate.NHibernateUtil.InitializeAsync(taskEvent.RepresentativeInvolvedList);
            return taskEvent;
        }

        public async Task<IList<TaskEventVO>> GetTaskEventListByTaskId(Guid taskId)
        {
            return await Session.CreateQuery("FROM TaskEventVO as taskEvent WHERE taskEvent.TaskParent.Id = :task ORDER BY taskEvent.ItemSequence")
                .SetParameter("task", taskId)
                .ListAsync<TaskEventVO>();
        }

        /// <summary>[id, code, local name, English name] of the task's event with the highest sequence; all null when it has none.</summary>
        public async Task<object[]> getLastTaskEventBy(TaskVO task)
        {
            var rows = await Session.CreateQuery(@"
            SELECT taskEvent.Id, taskEvent.Code, taskEvent.LocalName, taskEvent.EnglishName
            FROM TaskEventVO as taskEvent
            WHERE taskEvent.TaskParent.Id = :task
            ORDER BY taskEvent.ItemSequence DESC")
                .SetParameter("task", task.Id)
                .SetMaxResults(1)
                .ListAsync<object[]>();
            return rows.FirstOrDefault() ?? new object[4];
        }

        /// <summary>The event whose next event is the given one; null when it is the first of its chain.</summary>
        public TaskEventVO getSecondToLastTaskEvent(TaskEventVO taskEvent)
        {
            return Session.CreateQuery("FROM TaskEventVO as taskEvent WHERE taskEvent.NextTaskEvent.Id = :id")
                .SetParameter("id", taskEvent.Id)
                .SetMaxResults(1)
                .UniqueResult<TaskEventVO>();
        }

        /// <summary>Rows [id, sequence, representative id, code, kind, local name, English name, photo] of the representatives involved in the event.</summary>
        public async Task<IList> GetRepresentativeInvolvedListBy(TaskEventVO taskEvent)
        {
            return await Session.CreateQuery(@"
            SELECT involved.Id, involved.ItemSequence, representative.Id, representative.Code, representative.Kind,
                representative.LocalName, representative.EnglishName, representative.Photo
            FROM RepresentativeInvolvedVO as involved
                LEFT JOIN involved.Representative as representative
            WHERE involved.TaskEvent.Id = :id
            ORDER BY involved.ItemSequence")
                .SetParameter("id", taskEvent.Id)
                .ListAsync();
        }

        public Task<bool> IsCodeExist(Guid id, string code, string whereCondition, string leftJoin)
            => this.IsCodeExist<TaskEventVO>(id, code, whereCondition, leftJoin);

        public Task<bool> IsNumberExist(Guid id, int number, string whereCondition, string leftJoin)
            => this.IsNumberExist<TaskEventVO>(id, number, whereCondition, leftJoin);
    }
}
