/*
 * Reads attendance machine records through the NHibernate Session inherited from RepositoryBase,
 * and never writes. It offers a text search across code and both names, a lookup by id, an id
 * lookup by network endpoint, and a batch lookup by a list of codes. Each method builds one query
 * and awaits its result.
 */
using Data.VO.HR.Attendance;
using NHibernate;
using NHibernate.Criterion;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using NHibernate.Linq;
using NHibernate.Criterion;
using System.Linq;

namespace Data.DAO.HR.Attendance
{
    public class AttendanceMachineDAO : RepositoryBase
    {
        public async Task<IList<AttendanceMachineVO>> GetAttendanceMachines(string code)
        {
            // With an empty pattern, MatchMode.Anywhere gives "%%", which matches any non-null
            // value. A null search therefore lists every machine with a non-null Code, LocalName
            // or EnglishName.
            if (code == null) { code = ""; };

            return await Session.QueryOver<AttendanceMachineVO>()
               .Where(Restrictions.Like("Code", code, MatchMode.Anywhere)
                   || Restrictions.Like("LocalName", code, MatchMode.Anywhere)
                   || Restrictions.Like("EnglishName", code, MatchMode.Anywhere))
               .ReadOnly()
               .ListAsync<AttendanceMachineVO>();
        }

        public async Task<AttendanceMachineVO> GetAttendanceMachine(Guid attendanceMachineId)
        {

            // SingleOrDefault returns null when no machine has this id.
            return await Session.QueryOver<AttendanceMachineVO>()
                .Where(o => o.Id == attendanceMachineId)
                .ReadOnly()
                .Cacheable()
                .SingleOrDefaultAsync<AttendanceMachineVO>();
        }
        /// <summary>
        /// Returns a non-generic list holding at most one Id for the given IpAddress and Port, or
        /// an empty list when none match.
        /// </summary>
        public async Task<IList> GetIdBy(string IpAddress, string Port)
        {
            return await Session.CreateQuery(@"
			SELECT attendanceMachine.Id
            FROM AttendanceMachineVO as attendanceMachine

			WHERE
                attendanceMachine.IpAddress =:IpAddress
                AND
                attendanceMachine.Port =:Port
			")
            .SetParameter("IpAddress", IpAddress)
            .SetParameter("Port", Port)
            .SetMaxResults(1)
            .ListAsync();
        }

        /// <summary>
        /// For ["A1","B2"], this returns machines with either code; a code with no match adds
        /// nothing.
        /// </summary>
        public async Task<IList<AttendanceMachineVO>> GetAttendanceMachinesBy(IList<string> attendanceMachineCode)
        {
            return await Session.CreateQuery(@"
            FROM AttendanceMachineVO as attendanceMachine

			WHERE
                attendanceMachine.Code IN (:CodeList)
			")
            .SetParameterList("CodeList", attendanceMachineCode)
            .SetReadOnly(true)
            .ListAsync<AttendanceMachineVO>();
        }

    }
}
