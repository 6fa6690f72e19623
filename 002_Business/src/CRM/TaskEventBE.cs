/*
 * Business rules for the events of a task. Events form a chain through NextTaskEvent and are
 * ordered by ItemSequence. Code and number generation, uniqueness checks and
 * first/previous/next/last navigation are all scoped to one parent task: each passes the DAO a
 * LEFT JOIN on entity.TaskParent plus a task.Id condition. Persist validates, turns a
 * NextTaskEvent placeholder with an empty Id into a real follow-up event, then merges.
 * AddNextTaskEvent drives that path from the open end of the chain, and Delete only removes the
 * end of the chain after unlinking the event before it. The loaders map positional object[] rows
 * into VOs.
 */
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
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NHibernate.Mapping;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Business.CRM
{
    public class TaskEventBE
    {
        /// <summary>
        /// Shared by most members. GetTaskEventList and GetTaskEventBy create their own
        /// TaskEventDAO.
        /// </summary>
        TaskEventDAO _dao = new TaskEventDAO();

        /// <summary>
        /// Row layout: sixteen scalar columns, then eight for the parent task and its customer,
        /// then four for the representative including Photo, then the next-event group. EventType
        /// and Status are cast from their stored values to the enums, so the query must return
        /// values those casts accept.
        /// </summary>
        public async Task<IList<TaskEventVO>> GetTaskEventList(TaskEventSH search)
        {
            var results = await new TaskEventDAO().GetTaskEventList(search);
            IList<TaskEventVO> list = new List<TaskEventVO>();
            foreach (object[] obj in results)
            {
                var i = 0;
                TaskEventVO t = new TaskEventVO();
                t.Id = (Guid)obj[i++];
                t.Number = (int)obj[i++];
                t.Code = Convert.ToString(obj[i++]);
                t.LocalName = Convert.ToString(obj[i++]);
                t.EnglishName = Convert.ToString(obj[i++]);
                t.Subject = Convert.ToString(obj[i++]);
                t.EventType = (TaskEventVO.EventTypes)obj[i++];
                t.Status = (TaskEventVO.EventStatus)obj[i++];
                t.DueDate = obj[i++] as DateTime?;
                t.Outcome = Convert.ToString(obj[i++]);
                t.Note = Convert.ToString(obj[i++]);
                t.CreatedDate = (DateTime)obj[i++];
                t.PhoneNumber = Convert.ToString(obj[i++]);
                t.Location = Convert.ToString(obj[i++]);
                t.EmailTo = Convert.ToString(obj[i++]);
                t.EmailSubject = Convert.ToString(obj[i++]);

                // When the parent task is absent, the index skips its eight columns so the
                // representative is read from the right place. For example, i goes from 16 to 24,
                // and the representative id is then obj[24].
                if (obj[i] != null)
                {
                    t.TaskParent = new TaskVO()
                    {
                        Id = (Guid)obj[i++],
                        Code = Convert.ToString(obj[i++]),
                        LocalName = Convert.ToString(obj[i++]),
                        EnglishName = Convert.ToString(obj[i++]),
                        Customer = new CustomerSupplierVO()
                        {
                            Id = (Guid)obj[i++],
                            Code = Convert.ToString(obj[i++]),
                            LocalName = Convert.ToString(obj[i++]),
                            EnglishName = Convert.ToString(obj[i++]),
                        }
                    };
                }
                else
                {
                    i += 8;
                }

                if (obj[i] != null)
                {
                    t.Representative = new RepresentativeVO()
                    {
                        Id = (Guid)obj[i++],
                        LocalName = Convert.ToString(obj[i++]),
                        EnglishName = Convert.ToString(obj[i++]),
                        Photo = (byte[])obj[i++]
                    };
                }
                else
                {
                    // Skips the representative's four columns: id, two names and photo.
                    i += 4;
                }

                // Only the id, both names and the subject of the linked next event are loaded,
                // enough to show the link rather than a full event.
                if (obj[i] != null)
                {
                    t.NextTaskEvent = new TaskEventVO()
                    {
                        Id = (Guid)obj[i++],
                        LocalName = Convert.ToString(obj[i++]),
                        EnglishName = Convert.ToString(obj[i++]),
                        Subject = Convert.ToString(obj[i++]),
                    };
                }
                else i += 3;

                list.Add(t);
            }
            return list;
        }

        /// <summary>
        /// The parent must already be saved, because the code and number are computed only among
        /// that task's events, using the join and task.Id filter. The code call gets the condition
        /// both as an AND fragment and as a Where clause, while the number call takes the bare
        /// condition. ItemSequence follows the parent's loaded TaskEventList, so with three events
        /// loaded the new one gets 4; a null list throws here.
        /// </summary>
        public async Task<TaskEventVO> NewTaskEvent(TaskVO taskParent, RepresentativeVO representative = null, TaskEventVO.EventTypes eventType = TaskEventVO.EventTypes.PhoneCall)
        {
            if (taskParent == null || taskParent.Id == Guid.Empty)
                throw new BEException("task parent.", BEException.MessageNumber.FieldIsRequired);

            TaskEventVO taskEvent = new TaskEventVO();
            string leftJoin = "LEFT JOIN entity.TaskParent as task ";
            string whereCondition = $"task.Id = '{taskParent.Id}'";
            taskEvent.Code = await _dao.GetNextUniqueCode(taskEvent, taskEvent.Code, "AND " + whereCondition, $"Where task.Id = '{taskParent.Id}'", leftJoin);
            taskEvent.Number = await _dao.GetNextUniqueNumber(taskEvent, taskEvent.Number, whereCondition, leftJoin);
            taskEvent.TaskParent = taskParent;
            taskEvent.ItemSequence = taskParent.TaskEventList.Count + 1;
            taskEvent.Status = TaskEventVO.EventStatus.Open;
            taskEvent.EventType = eventType;
            taskEvent.Representative = representative;
            taskEvent.RepresentativeInvolvedList = new List<RepresentativeInvolvedVO>();
            return taskEvent;
        }

        /// <summary>
        /// Validation comes first so a follow-up is only built for a valid event.
        /// createNextTaskEvent runs before the merge so the merged event already carries its new
        /// NextTaskEvent.
        /// </summary>
        public async Task<String> Persist(TaskEventVO taskEvent)
        {
            await this.Validation(taskEvent);
            await createNextTaskEvent(taskEvent);
            return await _dao.MergeAsync(taskEvent);
        }

        /// <summary>
        /// A NextTaskEvent with an empty Id is a request for a new follow-up; a linked event that
        /// already has an Id is left untouched. The placeholder supplies the representative and
        /// type passed to NewTaskEvent, then several values are overwritten from the current event.
        /// For example, an event with Number 4, ItemSequence 4 and Subject "Call" yields a
        /// follow-up with Number 5, ItemSequence 5 and Subject "Call - Next".
        /// </summary>
        private async Task createNextTaskEvent(TaskEventVO taskEvent)
        {
            if (taskEvent.NextTaskEvent != null && taskEvent.NextTaskEvent.Id == Guid.Empty)
            {
                taskEvent.NextTaskEvent = await NewTaskEvent(taskEvent.TaskParent, taskEvent.NextTaskEvent.Representative, taskEvent.NextTaskEvent.EventType);
                // Replaces the code NewTaskEvent computed with one that StringLib.GetLastDigit
                // derives from the current event's code.
                taskEvent.NextTaskEvent.Code = StringLib.GetLastDigit(taskEvent.Code);
                taskEvent.NextTaskEvent.Number = taskEvent.Number + 1;
                taskEvent.NextTaskEvent.ItemSequence = taskEvent.ItemSequence + 1;
                taskEvent.NextTaskEvent.Subject = taskEvent.Subject + " - Next";
                // Keeps the placeholder's representative if it had one; otherwise the current
                // event's representative is used.
                taskEvent.NextTaskEvent.Representative ??= taskEvent.Representative;
                // Overwrites the type that came from the placeholder, so the placeholder's type
                // only affects the NewTaskEvent call above.
                taskEvent.NextTaskEvent.EventType = taskEvent.EventType;
                taskEvent.NextTaskEvent.Note = "This is a follow-up event.";
            }
        }

        /// <summary>
        /// Checks run in order: subject, parent, code presence, then code and number uniqueness
        /// within the parent, number greater than zero, local name, and the type-specific field.
        /// The parent check must precede the uniqueness checks, which read TaskParent.Id. Both
        /// duplicate errors report the code text, even for a duplicate number.
        /// </summary>
        private async Task Validation(TaskEventVO taskEvent)
        {

            if (string.IsNullOrWhiteSpace(taskEvent.Subject))
            {
                throw new BEException(nameof(taskEvent.Subject), BEException.MessageNumber.FieldIsRequired);
            }
            if (taskEvent.TaskParent == null)
            {
                throw new BEException(nameof(taskEvent.TaskParent), BEException.MessageNumber.FieldIsRequired);
            }
            if (string.IsNullOrEmpty(taskEvent.Code))
            {
                throw new BEException(nameof(taskEvent.Code), BEException.MessageNumber.FieldIsNull);
            }

            // The uniqueness checks only compare against events of the same parent task, so two
            // tasks may reuse the same event codes and numbers.
            string leftJoin = "LEFT JOIN entity.TaskParent as task ";
            var whereCondition = $"AND task.Id = '{taskEvent.TaskParent.Id}'";
            if (await _dao.IsCodeExist(taskEvent.Id, taskEvent.Code, whereCondition, leftJoin))
            {
                throw new BEException("Code : " + taskEvent.Code, BEException.MessageNumber.CodeExist);
            }
            else if (await _dao.IsNumberExist(taskEvent.Id, taskEvent.Number, whereCondition, leftJoin))
            {
                throw new BEException("Code : " + taskEvent.Code, BEException.MessageNumber.NumerExist);
            }
            if (taskEvent.Number <= 0)
            {
                throw new BEException(nameof(taskEvent.Number), BEException.MessageNumber.MustBeGreaterThanZero);
            }
            if (string.IsNullOrEmpty(taskEvent.LocalName))
            {
                throw new BEException(nameof(taskEvent.LocalName), BEException.MessageNumber.FieldIsNull);
            }
            if (string.IsNullOrEmpty(taskEvent.Code))
            {
                throw new BEException(nameof(taskEvent.Code), BEException.MessageNumber.FieldIsNull);
            }

            // validate both phone and location 
            switch (taskEvent.EventType)
            {
                // A phone call requires a phone number and a meeting requires a location. Any
                // other event type needs neither field.
                case TaskEventVO.EventTypes.PhoneCall:
                    if (string.IsNullOrWhiteSpace(taskEvent.PhoneNumber))
                        throw new BEException(nameof(taskEvent.PhoneNumber), BEException.MessageNumber.FieldIsRequired);
                    break;
                case TaskEventVO.EventTypes.AppointmentOrMeeting:
                    if (string.IsNullOrWhiteSpace(taskEvent.Location))
                        throw new BEException(nameof(taskEvent.Location), BEException.MessageNumber.FieldIsRequired);
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Only the end of the chain, an event with no NextTaskEvent, can be deleted, so events are
        /// removed from last to first. Before the delete, the event pointing to this one is found,
        /// its link is cleared and it is merged, so no remaining event references the deleted row.
        /// If no such event exists, the event is simply deleted.
        /// </summary>
        public async Task<String> Delete(TaskEventVO taskEvent)
        {
            if (taskEvent.NextTaskEvent != null)
            {
                throw new BEException($"Cannot delete task event '{taskEvent.Code}: {taskEvent.Name}' because it is not the last event in the sequence. Task events must be deleted in reverse order, starting from the last event.", BEException.MessageNumber.AccountCanNotDeleted);
            }

            TaskEventVO secondToLastEvent = _dao.getSecondToLastTaskEvent(taskEvent);
            if (secondToLastEvent != null)
            {
                secondToLastEvent.NextTaskEvent = null;
                await _dao.MergeAsync(secondToLastEvent);
            }
            return await _dao.DeleteAsync(taskEvent);
        }

        /// <summary>
        /// Links a representative to the event through a new RepresentativeInvolvedVO that points
        /// back to the event. A null representative does nothing, and a representative already in
        /// the list, matched by Id, throws. RepresentativeInvolvedList must already exist;
        /// NewTaskEvent and GetRepresentativeInvolvedListBy both create it.
        /// </summary>
        public void AddingRepresentativeInvolved(TaskEventVO taskEvent, RepresentativeVO representative)
        {
            if (taskEvent == null)
            {
                throw new BEException(nameof(taskEvent), BEException.MessageNumber.FieldIsRequired);
            }
            if (representative != null)
            {
                // Check if the representative already exists in the list
                bool exists = taskEvent.RepresentativeInvolvedList.Any(x => x.Representative.Id == representative.Id);
                if (exists)
                {
                    throw new BEException("This representative is already involved.", BEException.MessageNumber.ObjectDoesnotExsit);
                }


                var representativeInvolved = new RepresentativeInvolvedVO()
                {
                    TaskEvent = taskEvent,
                    Representative = representative,
                };
                taskEvent.RepresentativeInvolvedList.Add(representativeInvolved);
            }
        }

        /// <summary>
        /// Replaces the task's whole event list with the DAO result. An unsaved task throws
        /// instead.
        /// </summary>
        public async Task GetTaskEventListByTaskId(TaskVO task)
        {
            if (task.Id == Guid.Empty)
            {
                throw new BEException(nameof(task), BEException.MessageNumber.TransactionMustBeSavedFirst);
            }
            task.TaskEventList = await _dao.GetTaskEventListByTaskId(task.Id);
        }

        /// <summary>
        /// Reads one row. A null first column means the task has no event, which throws. The
        /// returned TaskEventVO holds only id, code and both names, not a fully loaded event.
        /// </summary>
        public async Task<TaskEventVO> getLastTaskEventBy(TaskVO task)
        {
            if (task == null || task.Id == Guid.Empty)
                throw new BEException(nameof(task), BEException.MessageNumber.FieldIsRequired);

            var result = await _dao.getLastTaskEventBy(task);

            if (result[0] == null)
                throw new BEException("Last Task Event", BEException.MessageNumber.ObjectDoesnotExsit);

            int i = 0;
            TaskEventVO t = new TaskEventVO();
            t.Id = (Guid)result[i++];
            t.Code = Convert.ToString(result[i++]);
            t.LocalName = Convert.ToString(result[i++]);
            t.EnglishName = Convert.ToString(result[i++]);
            return t;
        }

        public async Task<TaskEventVO> GetTaskEventBy(Guid id)
        {
            var taskEventDAO = new TaskEventDAO();
            var taskEvent = await taskEventDAO.GetTaskEventBy(id);

            // Throws instead of returning null, so callers never receive a missing event.
            if (taskEvent == null)
                throw new BEException("Task Event", BEException.MessageNumber.ObjectDoesnotExsit);

            return taskEvent;
        }

        /// <summary>
        /// Loads the events when the list is null or empty. It then picks, among events without a
        /// NextTaskEvent, the one with the highest ItemSequence: the open end of the chain. That
        /// event must have a local name. Setting a blank TaskEventVO, whose Id is Guid.Empty, makes
        /// Persist build the real follow-up. Persist validates the chosen event, so a missing phone
        /// or location there throws. Returns the partial last event, or null when the task has no
        /// events even after loading; the first event must come from NewTaskEvent.
        /// </summary>
        public async Task<TaskEventVO> AddNextTaskEvent(TaskVO task)
        {
            if (task.Id == Guid.Empty)
                throw new InvalidOperationException("The task must be saved before adding events.");

            // Ensure that the task event list is loaded
            if (task.TaskEventList == null || task.TaskEventList.Count <= 0)
                await GetTaskEventListByTaskId(task);

            // Find the event without a NextTaskEvent
            if (task.TaskEventList.Count > 0)
            {
                var secondLastEvent = task.TaskEventList.Where(x => x.NextTaskEvent == null).OrderByDescending(x => x.ItemSequence).FirstOrDefault();

                if (secondLastEvent == null || secondLastEvent.NextTaskEvent != null)
                {
                    throw new Exception("Something wrong with the last event");
                }

                if (string.IsNullOrEmpty(secondLastEvent.LocalName))
                    throw new Exception("Cannot add a new event. The last event must be completed first.");

                // assign new task event 
                secondLastEvent.NextTaskEvent = new TaskEventVO();

                // save 
                await Persist(secondLastEvent);

                return await getLastTaskEventBy(task);
            }
            return null;
        }

        /// <summary>
        /// Writes only the Status column through the DAO and skips Validation entirely.
        /// </summary>
        public async Task<string> UpdateEventStatus(TaskEventVO taskEvent)
        {
            return await _dao.UpdateAsync(taskEvent, nameof(TaskEventVO.Status), taskEvent.Status);
        }

        /// <summary>
        /// This and the next three navigation methods scope the DAO search to one parent task with
        /// the same join and task.Id filter. An unsaved parent throws.
        /// </summary>
        public async Task<Guid> GetFirst(TaskVO taskParent)
        {
            if (taskParent == null || taskParent.Id == Guid.Empty)
                throw new BEException("Task Parent", BEException.MessageNumber.FieldIsRequired);

            var whereClause = $"task.Id = '{taskParent.Id}'";
            var leftJoin = $"LEFT JOIN entity.TaskParent as task";
            return await _dao.GetFirst<TaskEventVO>(whereClause, leftJoin);
        }

        public async Task<Guid> GetPrevious(TaskVO taskParent, int number)
        {
            if (taskParent == null || taskParent.Id == Guid.Empty)
                throw new BEException("Task Parent", BEException.MessageNumber.FieldIsRequired);

            var whereClause = $"task.Id = '{taskParent.Id}'";
            var leftJoin = $"LEFT JOIN entity.TaskParent as task";
            return await _dao.GetPrevious<TaskEventVO>(number, whereClause, leftJoin);
        }

        public async Task<Guid> GetNext(TaskVO taskParent, int number)
        {
            if (taskParent == null || taskParent.Id == Guid.Empty)
                throw new BEException("Task Parent", BEException.MessageNumber.FieldIsRequired);

            var whereClause = $"task.Id = '{taskParent.Id}'";
            var leftJoin = $"LEFT JOIN entity.TaskParent as task";
            return await _dao.GetNext<TaskEventVO>(number, whereClause, leftJoin);
        }

        public async Task<Guid> GetLast(TaskVO taskParent)
        {
            if (taskParent == null || taskParent.Id == Guid.Empty)
                throw new BEException("Task Parent", BEException.MessageNumber.FieldIsRequired);

            var whereClause = $"task.Id = '{taskParent.Id}'";
            var leftJoin = $"LEFT JOIN entity.TaskParent as task";
            return await _dao.GetLast<TaskEventVO>(whereClause, leftJoin);
        }

        /// <summary>
        /// An unsaved event returns at once and keeps its current list. Otherwise the list is
        /// rebuilt from rows laid out as id, ItemSequence, then six representative columns. A null
        /// Kind becomes 0, and every entry's TaskEvent points back to the event passed in.
        /// </summary>
        internal async Task GetRepresentativeInvolvedListBy(TaskEventVO taskEvent)
        {
            if (taskEvent.Id == Guid.Empty)
                return;

            var result = await _dao.GetRepresentativeInvolvedListBy(taskEvent);
            taskEvent.RepresentativeInvolvedList = new List<RepresentativeInvolvedVO>();
            var i = 0;

            foreach (object[] obj in result)
            {
                // The index is reset for each row because columns are read by position from the
                // start of every row.
                i = 0;
                RepresentativeInvolvedVO t = new RepresentativeInvolvedVO();
                t.Id = (Guid)obj[i++];
                t.ItemSequence = (int)obj[i++];

                if (obj[i] != null)
                {
                    t.Representative = new RepresentativeVO()
                    {
                        Id = (Guid)obj[i++],
                        Code = Convert.ToString(obj[i++]),
                        Kind = (RepresentativeVO.Kinds?)obj[i++] ?? 0,
                        LocalName = Convert.ToString(obj[i++]),
                        EnglishName = Convert.ToString(obj[i++]),
                        Photo = (byte[])obj[i++]
                    };
                }
                else i += 5;

                t.TaskEvent = taskEvent;
                taskEvent.RepresentativeInvolvedList.Add(t);
            }
        }

    }
}
