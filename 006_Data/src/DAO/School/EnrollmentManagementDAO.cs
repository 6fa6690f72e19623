using Data.VO.School;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Data.DAO.School
{
    public class EnrollmentManagementDAO : RepositoryBase
    {
        public async Task<EnrollmentManagementVO> getBy(Guid enrollmentId)
        {
            return await Session.GetAsync<EnrollmentManagementVO>(enrollmentId);
        }

        /// <summary>
        /// Null when no enrollment has the code.
        /// </summary>
        public async Task<EnrollmentManagementVO> GetEnrollmentsBy(string code)
        {
            return await Session.CreateQuery(@"
                FROM EnrollmentManagementVO as enrollment
                WHERE enrollment.Code = :code")
                .SetParameter("code", code)
                .SetMaxResults(1)
                .UniqueResultAsync<EnrollmentManagementVO>();
        }

        /// <summary>
        /// Enrollments created in the range whose code, student or guardian matches the text. Rows:
        /// Id, Code, Number, StudentNumber, BusSubscription, then code, local and English name of
        /// the student, the guardian and the bus.
        /// </summary>
        public async Task<IList> GetEnrollmentsBy(string code, DateTime from, DateTime to)
        {
            return await Session.CreateQuery(@"
                SELECT enrollment.Id, enrollment.Code, enrollment.Number, enrollment.StudentNumber, enrollment.BusSubscription,
                    student.Code, student.LocalName, student.EnglishName,
                    guardian.Code, guardian.LocalName, guardian.EnglishName,
                    bus.Code, bus.LocalName, bus.EnglishName
                FROM EnrollmentManagementVO as enrollment
                LEFT JOIN enrollment.Student as student
                LEFT JOIN enrollment.Guardian as guardian
                LEFT JOIN enrollment.Bus as bus
                WHERE enrollment.CreatedDate BETWEEN :from AND :to
                    AND (enrollment.Code LIKE :code OR student.Code LIKE :code OR student.LocalName LIKE :code
                        OR student.EnglishName LIKE :code OR guardian.LocalName LIKE :code OR guardian.EnglishName LIKE :code)
                ORDER BY enrollment.Number")
                .SetParameter("code", "%" + code + "%")
                .SetParameter("from", from)
                .SetParameter("to", to)
                .SetReadOnly(true)
                .ListAsync();
        }

        /// <summary>
        /// Seats of the bus not yet taken on the way to school (one-way departure or round trip).
        /// </summary>
        public async Task<int> GetFetchingLeft(BusVO bus)
        {
            return await seatsLeft(bus, EnrollmentManagementVO.BusSubscriptions.OneWay_Departure);
        }

        /// <summary>
        /// Seats of the bus not yet taken on the way back (back or round trip).
        /// </summary>
        public async Task<int> GetDroppingLeft(BusVO bus)
        {
            return await seatsLeft(bus, EnrollmentManagementVO.BusSubscriptions.Back);
        }

        async Task<int> seatsLeft(BusVO bus, EnrollmentManagementVO.BusSubscriptions oneWay)
        {
            if (bus == null)
                return 0;
            var taken = await Session.CreateQuery(@"
                SELECT COUNT(enrollment.Id)
                FROM EnrollmentManagementVO as enrollment
                WHERE enrollment.Bus.Id = :busId
                    AND enrollment.BusSubscription IN (:subscriptions)")
                .SetParameter("busId", bus.Id)
                .SetParameterList("subscriptions", new[] { oneWay, EnrollmentManagementVO.BusSubscriptions.RoundTrip })
                .UniqueResultAsync<long>();
            var capacity = await Session.CreateQuery("SELECT bus.Capacity FROM BusVO as bus WHERE bus.Id = :busId")
                .SetParameter("busId", bus.Id)
                .UniqueResultAsync<int>();
            return capacity - (int)taken;
        }
    }
}
