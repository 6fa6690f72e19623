using System;
using System.Collections;
using System.Threading.Tasks;
using Data.DAO.Commons;
using Data.Search.CRM;
using Data.VO.CRM;

namespace Data.DAO.CRM
{
    /// <summary>Data access for CRM tasks: the task list, one task with its events, and duplicate checks.</summary>
    public class TaskDAO : RepositoryBase
    {
        /// <summary>
        /// Rows in the order TaskBE.GetTaskList reads them: id, number, code, names, special number,
        /// due date, note, created date, then customer, representative and task type (id and names).
        /// </summary>
        public async Task<IList> GetTaskList(TaskSH search)
        {
            return await Session.CreateQuery(@"
            SELECT task.Id, task.Number, task.Code, task.LocalName, task.EnglishName, task.SpecialNumber, task.DueDate, task.Note, task.CreatedDate,
                customer.Id, customer.LocalName, customer.EnglishName,
                representative.Id, representative.LocalName, representative.EnglishName,
                taskType.Id, taskType.LocalName, taskType.EnglishName
            FROM TaskVO as task
                LEFT JOIN task.Customer as customer
                LEFT JOIN task.Representative as representative
                LEFT JOIN task.TaskType as taskType
            WHERE task.Code LIKE :text OR task.LocalName LIKE :text OR task.EnglishName LIKE :text OR task.SpecialNumber LIKE :text
                OR customer.LocalName LIKE :text OR customer.EnglishName LIKE :text
            ORDER BY task.Number")
                .SetParameter("text", $"%{search?.Text}%")
                .ListAsync();
        }

        /// <summary>The task with its events in sequence order; null when no task has the id.</summary>
        public async Task<TaskVO> GetTaskBy(Guid id)
        {
            var task = await Session.GetAsync<TaskVO>(id);
            if (task != null)
                await NHibernate.NHibernateUtil.InitializeAsync(task.TaskEventList);
            return task;
        }

        public Task<bool> IsCodeExist(Guid id, string code) => this.IsCodeExist<TaskVO>(id, code);

        public Task<bool> IsNumberExist(Guid id, int number) => this.IsNumberExist<TaskVO>(id, number);

        public Task<bool> IsNameExist(TaskVO task) => this.IsNameExist<TaskVO>(task);
    }
}
