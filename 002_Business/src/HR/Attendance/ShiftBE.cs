/*
 * Creates, lists, checks and stores work shifts defined by a FromTime and ToTime. GetNewShift
 * prepares a blank shift with the next code and number. The two list methods turn DAO rows into
 * ShiftVO objects with different column sets. Persist saves only after validation passes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Business.Commons;
using Data;
using Data.DAO.Commons;
using Data.DAO.HR.Attendance;
using Data.VO.HR.Attendance;

namespace Business.HR.Attendance
{
    public class ShiftBE
    {
        private ShiftDAO _dao = new ShiftDAO();

        /// <summary>
        /// The new shift is not stored here; its code comes from GetLastCodePlusOne, with no
        /// existence loop like the attendance year's.
        /// </summary>
        public async Task<ShiftVO> GetNewShift()
        {
            var shiftEmployee = new ShiftVO();
            shiftEmployee.Code = await _dao.GetLastCodePlusOne<ShiftVO>();
            shiftEmployee.Number = await _dao.GetLastNumber(shiftEmployee.GetType());
            // Both times are set to the same moment with seconds removed, so a new shift has zero
            // length. Validation rejects that until the times are changed.
            shiftEmployee.ToTime = shiftEmployee.FromTime = DateTime.Now.AddSeconds(-DateTime.Now.Second);
            return shiftEmployee;
        }

        public async Task<IList<ShiftVO>> GetShiftListBy(string text)
        {
            IList results = await _dao.GetShiftListBy(text);
            var shiftEmployees = new List<ShiftVO>();
            int i = 0;
            // Rows are read as Id, Code, Number, LocalName, EnglishName, Note, FromTime, ToTime.
            foreach (object[] item in results)
            {
                i = 0;
                var shiftEmployee = new ShiftVO();
                shiftEmployee.Id = (Guid)item[i++];
                shiftEmployee.Code = Convert.ToString(item[i++]);
                shiftEmployee.Number = Convert.ToInt32(item[i++]);
                shiftEmployee.LocalName = Convert.ToString(item[i++]);
                shiftEmployee.EnglishName = Convert.ToString(item[i++]);
                shiftEmployee.Note = Convert.ToString(item[i++]);
                shiftEmployee.FromTime = Convert.ToDateTime(item[i++]);
                shiftEmployee.ToTime = Convert.ToDateTime(item[i++]);
                shiftEmployees.Add(shiftEmployee);
            }

            return shiftEmployees;
        }

        public async Task<IList<ShiftVO>> GetShiftSelectListBy(string text)
        {
            IList results = await _dao.GetShiftSelectListBy(text);
            var shiftEmployees = new List<ShiftVO>();
            int i = 0;
            // This lighter projection omits Code, Number and Note but adds MaxOverTime. Rows are
            // read as Id, LocalName, EnglishName, FromTime, ToTime, MaxOverTime.
            foreach (object[] item in results)
            {
                i = 0;
                var shiftEmployee = new ShiftVO();
                shiftEmployee.Id = (Guid)item[i++];
                shiftEmployee.LocalName = Convert.ToString(item[i++]);
                shiftEmployee.EnglishName = Convert.ToString(item[i++]);
                shiftEmployee.FromTime = Convert.ToDateTime(item[i++]);
                shiftEmployee.ToTime = Convert.ToDateTime(item[i++]);
                shiftEmployee.MaxOverTime = Convert.ToInt32(item[i++]);
                shiftEmployees.Add(shiftEmployee);
            }

            return shiftEmployees;
        }

        /// <summary>
        /// Unlike AttendanceYearBE.Persist, no code is reassigned and no name uniqueness check
        /// runs. The shift is stored with the code it carries.
        /// </summary>
        public async Task<string> Persist(ShiftVO shiftEmployee)
        {
            await validation(shiftEmployee);
            return await _dao.PersistAsync(shiftEmployee);
        }

        async Task validation(ShiftVO shiftEmployee)
        {

            if (string.IsNullOrEmpty(shiftEmployee.Code))
            {
                throw new BEException("Code", BEException.MessageNumber.FieldIsNull);
            }

            if (string.IsNullOrEmpty(shiftEmployee.LocalName))
            {
                throw new BEException("Local Name", BEException.MessageNumber.FieldIsNull);
            }

            if (await _dao.IsCodeExist(shiftEmployee.GetType(), shiftEmployee.Id, shiftEmployee.Code))
            {
                throw new BEException(shiftEmployee.Code, BEException.MessageNumber.CodeExist);
            }

            // TotalTime must be from 1 to 1440 minutes inclusive, so a shift of exactly 24 hours
            // passes and one of 30 seconds fails.
            if (shiftEmployee.TotalTime.TotalMinutes < 1)
            {
                throw new BEException(shiftEmployee.TotalTimeString, BEException.MessageNumber.DateLessThan);
            }
            if (shiftEmployee.TotalTime.TotalMinutes > 1440)
            {
                throw new BEException(shiftEmployee.TotalTimeString, BEException.MessageNumber.ShiftExceeds24Hours);
            }
        }
    }
}
