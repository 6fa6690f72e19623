/*
 * Saves, deletes and creates appointments through AppointmentBE and reads the list or one
 * appointment through AppointmentDAO. A new helper is built for each call. The class derives from
 * nothing, unlike the FDMBase facades.
 */
using Data.DAO.Schedular;
using Data.VO.Schedular;
using Business.Schedular;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FDM.Schedular
{
    public class AppointmentFDM
    {
        public async Task<String> Persist(AppointmentVO appointment) => await new AppointmentBE().Persist(appointment);

        public async Task<String> Delete(AppointmentVO appointment) => await new AppointmentBE().Delete(appointment);

        /// <summary>
        /// Forwards to GetNewAppointment on the business object.
        /// </summary>
        public async Task<AppointmentVO> GetNewAppoinment() => await new AppointmentBE().GetNewAppointment();

        public async Task<IList<AppointmentVO>> GetAppointmentList() => await new AppointmentDAO().GetAppointmentList();

        /// <summary>
        /// Looks up a single appointment by its Guid through the DAO.
        /// </summary>
        public async Task<AppointmentVO> GetAppointmentBy(System.Guid guid) => await new AppointmentDAO().GetAppointmentBy(guid);
    }
}
