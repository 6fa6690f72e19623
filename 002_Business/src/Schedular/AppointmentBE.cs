/*
 * Saves appointments and expands a recurring appointment into separate child appointments. Persist
 * checks that an employee and a user are set, stores the appointment, then, when it carries
 * recurrence info, builds one child per occurrence from its recurrence details and merges each
 * child through the same DAO. Delete passes straight to the DAO, and GetNewAppointment fills a
 * blank appointment with the code the DAO reports and the current time.
 */
using System;
using System.Threading.Tasks;
using Data.DAO.Schedular;
using Data.DAO.Store;
using Data.VO.Schedular;
using Data.VO.Store;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace Business.Schedular
{
    public class AppointmentBE
    {

        /// <summary>
        /// Persist, the recurrence loop, Delete and GetNewAppointment all go through this one DAO
        /// instance.
        /// </summary>
        private AppointmentDAO _dao = new AppointmentDAO();

        /// <summary>
        /// Order matters: validate throws BEException before anything is stored, and children are
        /// built only after the parent is persisted, since each child refers to it as
        /// RecurrenceParent. The fixed text "Saved" is returned, not a DAO result.
        /// </summary>
        public async Task<string> Persist(AppointmentVO appointment)
        {
            validate(appointment);
            await _dao.PersistAsync(appointment);
            await AppointmentRecurrence(appointment);
            return "Saved";
        }
        private async Task AppointmentRecurrence(AppointmentVO appointment)
        {
            // With no recurrence info the appointment stays single and no children are made.
            if (string.IsNullOrEmpty(appointment.RecurrenceInfo))
                return;
            DateTime newStart = new DateTime(), newEnd = new DateTime();
            // The parent's length, e.g. 09:00 to 10:30 gives 1h30, is reused as the length of
            // every non-daily child.
            var duration = appointment.EndTime - appointment.StartTime;
            string type = System.Convert.ToString(appointment.RecurrenceDetails.Type);
            // With no end date the series is capped at ten occurrences, and that count is written
            // into the parent's own recurrence details.
            if (System.Convert.ToString(appointment.RecurrenceDetails.Range) == "NoEndDate")
                appointment.RecurrenceDetails.OccurrenceCount = 10;
            for (int i = 0; i < appointment.RecurrenceDetails.OccurrenceCount; i++)
            {
                AppointmentVO child = new AppointmentVO();
                child.RecurrenceParent = appointment;
                child.Subject = appointment.Subject;
                child.Status = appointment.Status;
                child.Description = appointment.Description;
                child.Label = appointment.Label;
                child.Location = appointment.Location;
                child.AllDay = appointment.AllDay;
                child.EventType = appointment.EventType;
                child.Employee = appointment.Employee;
                child.UserSelected = appointment.UserSelected;

                // The first child starts at the recurrence start but keeps the parent's end time;
                // later children step forward from these two values.
                if (i == 0)
                {
                    child.StartTime = appointment.RecurrenceDetails.Start;
                    child.EndTime = appointment.EndTime;
                    newStart = appointment.RecurrenceDetails.Start;
                    newEnd = appointment.EndTime;
                }
                else
                {
                    // Daily shifts both start and end by the period; the other types shift the
                    // start and add the parent's duration. E.g. Weekly with periodicity 2 from Mon
                    // 09:00 gives Mon 09:00 two weeks later, ending at 10:30. A type outside this
                    // list leaves start and end as the previous child's.
                    if (type == "Daily")
                    {
                        newStart = newStart.AddDays(appointment.RecurrenceDetails.Periodicity);
                        newEnd = newEnd.AddDays(appointment.RecurrenceDetails.Periodicity);
                    }
                    else if (type == "Weekly")
                    {
                        newStart = newStart.AddDays(7 * appointment.RecurrenceDetails.Periodicity);
                        newEnd = newStart + duration;
                    }
                    else if (type == "Monthly")
                    {
                        newStart = newStart.AddMonths(appointment.RecurrenceDetails.Periodicity);
                        newEnd = newStart + duration;
                    }
                    else if (type == "Yearly")
                    {
                        newStart = newStart.AddYears(appointment.RecurrenceDetails.Periodicity);
                        newEnd = newStart + duration;
                    }
                    else if (type == "Minutely")
                    {
                        newStart = newStart.AddMinutes(appointment.RecurrenceDetails.Periodicity);
                        newEnd = newStart + duration;
                    }
                    else if (type == "Hourly")
                    {
                        newStart = newStart.AddHours(appointment.RecurrenceDetails.Periodicity);
                        newEnd = newStart + duration;
                    }
                    child.StartTime = newStart;
                    child.EndTime = newEnd;
                }
                // Each child is merged separately, one awaited call per occurrence.
                await _dao.MergeAsync(child);
            }
        }
        public async Task<string> Delete(AppointmentVO appointment)
        {
            return await _dao.DeleteAsync(appointment);
        }
        private void validate(AppointmentVO appointment)
        {
            if (appointment.Employee == null)
                throw new BEException(appointment.Code, BEException.MessageNumber.NoEmployee);
            if (appointment.UserSelected == null)
                throw new BEException(appointment.Code, BEException.MessageNumber.NoUser);
        }

        public async Task<AppointmentVO> GetNewAppointment()
        {
            AppointmentVO appointment = new AppointmentVO();
            // The DAO result is used as both the code text and the number, so Convert.ToInt32
            // throws unless it is numeric.
            appointment.Code = System.Convert.ToString(await _dao.GetLastCode());
            appointment.Number = System.Convert.ToInt32(appointment.Code);
            appointment.StartTime = DateTime.Now;
            appointment.EndTime = DateTime.Now;
            return appointment;
        }


    }
}
