/*
 * Reads attendance-year records through the inherited Session. A search returns projected rows,
 * and two id lookups return whole entities.
 */
using Data.VO.HR.Attendance;
using NHibernate;
using System;
using System.Collections;
using System.Threading.Tasks;
using NHibernate.Linq;
using NHibernate.Criterion;
using System.Linq;

namespace Data.DAO.HR.Attendance
{
    public class AttendanceYearDAO : RepositoryBase
    {
        public async Task<IList> GetAttendanceYears(string search)
        {
            // The WHERE text and the parameter binding below test the same condition and must stay
            // in step, so the query text and its bound parameter agree. A null or empty search
            // returns every year.
            string wherePlus = "";
            if (!string.IsNullOrEmpty(search))
            {
                wherePlus = @"
                        WHERE
                        attendanceYear.Code LIKE :search
                        OR attendanceYear.LocalName LIKE :search
                        OR attendanceYear.EnglishName LIKE :search
                    ";
            }
            // Each row is an object[] of {Id, Code, LocalName, EnglishName}, in that order.
            var query = Session.CreateQuery(@"
                SELECT   attendanceYear.Id, attendanceYear.Code,attendanceYear.LocalName,attendanceYear.EnglishName
			    FROM AttendanceYearVO as attendanceYear
                " + wherePlus + @"
			");

            if (!string.IsNullOrEmpty(search))
            {
                // For example, search "25" becomes "%25%", matching a code such as "2025".
                query.SetParameter("search", "%" + search + "%");
            }

            return await query.ListAsync();
        }
        public async Task<AttendanceYearVO> GetAttendanceYear(Guid id)
        {
            // FutureValue defers the query; GetValueAsync runs it and yields null when no year
            // matches.
            return await Session.QueryOver<AttendanceYearVO>()
                .Where(o => o.Id == id)
                .FutureValue().GetValueAsync();
        }

        public async Task<AttendanceYearVO> GetAttendanceDaysBy(Guid attendanceYearId)
        {
            // Loads the whole year entity by id; UniqueResultAsync returns null when none exists.
            var query = Session.CreateQuery(@"
			    FROM AttendanceYearVO as attendanceYear
                WHERE
                     attendanceYear.Id = :attendanceYearId
			")
                .SetParameter("attendanceYearId", attendanceYearId)
                


                .SetMaxResults(1);
                var test = await query.UniqueResultAsync<AttendanceYearVO>();

                return await query.UniqueResultAsync<AttendanceYearVO>();

        }
    }
}
