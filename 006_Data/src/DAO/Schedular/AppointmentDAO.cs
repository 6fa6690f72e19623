/*
 * Reads appointments through the shared session: the next code, every appointment by start time,
 * and one appointment by id.
 */
using Data.DAO.Commons;
using Data.VO.Schedular;

namespace Data.DAO.Schedular
{
    public class AppointmentDAO : RepositoryBase
    {
        /// <summary>The code the next appointment takes.</summary>
        public async Task<string> GetLastCode()
        {
            return await this.GetLastCode<AppointmentVO>();
        }

        /// <summary>Every appointment by start time, with its employee and user.</summary>
        public async Task<IList<AppointmentVO>> GetAppointmentList()
        {
            // Left join fetch loads employee and user in this same query, and keeps appointments
            // that have neither.
            return await Session.CreateQuery(@"
                FROM AppointmentVO as appointment
                left join fetch appointment.Employee
                left join fetch appointment.UserSelected
                ORDER BY appointment.StartTime")
                .ListAsync<AppointmentVO>();
        }

        public async Task<AppointmentVO> GetAppointmentBy(Guid id)
        {
            // Null when no appointment has the id.
            return await Session.GetAsync<AppointmentVO>(id);
        }
    }
}
