/*
 * Business layer for CRM tasks. It offers id-based navigation by Number through the DAO and a list
 * search that maps flat query rows into TaskVO objects with nested customer, representative and
 * task type. It also creates a blank task pre-filled with the next free number and code. Persist
 * runs Validation first, so any rule failure throws a BEException before the merge; when all rules
 * pass, Validation also renumbers the task's events before they are saved. GetTaskBy hands a text
 * search to the indexed-object service, filtered by representative.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Text.Json;
using System.Threading.Tasks;
using Business.Commons;
using Business.Tools;
using Data.DAO.Accounts;
using Data.DAO.CRM;
using Data.DAO.HR;
using Data.DAO.Commons;
using Data.Search.CRM;
using Data.VO;
using Data.VO.Accounts;
using Data.VO.Accounts.Representative;
using Data.VO.CRM;
using Data.VO.HR;

namespace Business.CRM
{
    public class TaskBE
    {
        /// <summary>
        /// One DAO instance is shared by navigation, NewTask, Validation and Persist. GetTaskList
        /// creates its own instead.
        /// </summary>
        TaskDAO _dao = new TaskDAO();

        public async Task<Guid> GetFirst()
        {
            return await _dao.GetFirst<TaskVO>();
        }

        /// <summary>
        /// The current task's Number is passed straight to the DAO, which picks the neighbouring
        /// record. Only its Guid comes back, not a loaded TaskVO.
        /// </summary>
        public async Task<Guid> GetPrevious(int number)
        {
            return await _dao.GetPrevious<TaskVO>(number);
        }

        public async Task<Guid> GetNext(int number)
        {
            return await _dao.GetNext<TaskVO>(number);
        }

        public async Task<Guid> GetLast()
        {
            return await _dao.GetLast<TaskVO>();
        }

        /// <summary>
        /// Each row is read by position: nine scalar columns, then three groups of three (id, local
        /// name, English name) for customer, representative and task type, making 18 columns. The
        /// column order must match the DAO query exactly.
        /// </summary>
        public async Task<IList<TaskVO>> GetTaskList(TaskSH search)
        {
            var results = await new TaskDAO().GetTaskList(search);
            IList<TaskVO> list = new List<TaskVO>();
            foreach (object[] obj in results)
            {
                var i = 0;
                TaskVO t = new TaskVO();
                t.Id = (Guid)obj[i++];
                t.Number = (int)obj[i++];
                t.Code = Convert.ToString(obj[i++]);
                t.LocalName = Convert.ToString(obj[i++]);
                t.EnglishName = Convert.ToString(obj[i++]);
                t.SpecialNumber = Convert.ToString(obj[i++]);
                // The `as DateTime?` cast turns a database null into a null due date instead of
                // throwing.
                t.DueDate = obj[i++] as DateTime?;
                t.Note = Convert.ToString(obj[i++]);
                t.CreatedDate = (DateTime)obj[i++];

                // A null id means the join found no customer. The index then skips that group's
                // three columns so the next group stays aligned. For example, with no customer, i
                // is 9, obj[9] is null, i becomes 12, and the representative is read from column
                // 12.
                if (obj[i] != null)
                {
                    t.Customer = new CustomerSupplierVO()
                    {
                        Id = (Guid)obj[i++],
                        LocalName = Convert.ToString(obj[i++]),
                        EnglishName = Convert.ToString(obj[i++]),
                    };
                }
                else i += 3;


                if (obj[i] != null)
                {
                    t.Representative = new RepresentativeVO()
                    {
                        Id = (Guid)obj[i++],
                        LocalName = Convert.ToString(obj[i++]),
                        EnglishName = Convert.ToString(obj[i++]),
                    };
                }
                else i += 3;

                if (obj[i] != null)
                {
                    t.TaskType = new HRDictionaryVO()
                    {
                        Id = (Guid)obj[i++],
                        LocalName = Convert.ToString(obj[i++]),
                        EnglishName = Convert.ToString(obj[i++]),
                    };
                }
                else i += 3;
                list.Add(t);
            }
            return list;
        }
        /// <summary>
        /// Number and Code start from the new object's defaults and are replaced by the DAO's next
        /// free values. The event list starts empty so Validation's renumbering loop always has a
        /// list to walk.
        /// </summary>
        public async Task<TaskVO> NewTask()
        {
            TaskVO task = new TaskVO();
            task.Number = await _dao.GetNextUniqueNumber(task, task.Number);
            task.Code = await _dao.GetNextUniqueCode(task, task.Code);
            task.DueDate = null;
            task.TaskEventList = new List<TaskEventVO>();
            return task;
        }

        /// <summary>
        /// Returns the DAO's merge result; a validation failure throws before anything is written.
        /// </summary>
        public async Task<String> Persist(TaskVO task)
        {
            await this.Validation(task);
            return await _dao.MergeAsync(task);
        }

        /// <summary>
        /// Rules are checked in a fixed order: code, then number, then customer, then local name.
        /// The first failure throws, so later rules are not checked. The uniqueness checks receive
        /// the task's own Id along with the value.
        /// </summary>
        private async Task Validation(TaskVO task)
        {
            if (string.IsNullOrWhiteSpace(task.Code))
            {
                throw new BEException(nameof(task.Code), BEException.MessageNumber.CodeIsRequired);
            }
            else if (await _dao.IsCodeExist(task.Id, task.Code))
            {
                throw new BEException(task.Code, BEException.MessageNumber.CodeExist);
            }
            if (task.Number <= 0)
            {
                throw new BEException("Number must be greater than zero", BEException.MessageNumber.MustBeGreaterThanZero);
            }
            else if (await _dao.IsNumberExist(task.Id, task.Number))
            {
                throw new BEException(task.Number.ToString(), BEException.MessageNumber.NumerExist);
            }
            if (task.Customer == null)
            {
                throw new BEException(nameof(task.Customer), BEException.MessageNumber.FieldIsRequired);
            }
            if (string.IsNullOrWhiteSpace(task.LocalName))
            {
                throw new BEException(nameof(task.LocalName), BEException.MessageNumber.FieldIsNull);
            }
            else if (await _dao.IsNameExist(task))
            {
                throw new BEException(task.NameDisplay, BEException.MessageNumber.NameIsExist);
            }
            // Runs only after every rule passes and renumbers events 1..n in list order; three
            // events get 1, 2 and 3 whatever they held before. TaskEventList must not be null at
            // this point.
            for (int i = 0; i < task.TaskEventList.Count; i++)
            {
                task.TaskEventList[i].ItemSequence = i + 1;
            }
        }

        /// <summary>Tasks whose code or name contains the text, of the representative given (all with none).</summary>
        public async Task<IList<TaskVO>> GetTaskBy(string searchText, Guid? representativeId = null)
            => await Data.IndexedObjects.IndexedObjectServices<TaskVO>.GetBy(searchText, condition: "AND (entity.Representative.Id = :representativeId OR 1 = :allRepresentatives)",
                parameters: new (string, object)[] { ("representativeId", representativeId ?? Guid.Empty), ("allRepresentatives", representativeId == null ? 1 : 0) });
    }
}
