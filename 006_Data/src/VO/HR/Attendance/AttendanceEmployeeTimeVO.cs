/*
 * One punch pair for an attendance day, with a log type and its localized text; IsCalculated and
 * SalaryOnceOff tie the entry to a salary once-off record.
 */
using Data.DAO.Commons;
using Data.VO.HR.Salary;
using Data.VO.Resources;
using System;

namespace Data.VO.HR.Attendance
{

    public class AttendanceEmployeeTimeVO : AppBaseEntity
    {
        #region Constructors

        public AttendanceEmployeeTimeVO()
        {
        }

        #endregion
        public virtual DateTime LogIn { get; set; }
        public virtual DateTime LogOut { get; set; }
        public virtual string Note { get; set; }

        /// <summary>
        /// Log type text is looked up by these resource keys; Normal is value 0, so a new entry
        /// starts as Normal.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum LogTypes
        {

            [DescriptionResourceKey("Contract_Kinds_Normal")]
            Normal = 0,

            [DescriptionResourceKey("AutoLogin")]
            AutoLogin = 1,

            [DescriptionResourceKey("AutoLogOut")]
            AutoLogOut = 2,

        }

        public virtual LogTypes LogType { get; set; }

        public virtual string LogTypeDescription
        {
            get
            {
                return DataHelper.GetDescriptionResource(LogType);
            }
        }

        public virtual bool IsCalculated { get; set; }
        /// <summary>
        /// Back reference that the day's inverse collection relies on to write the foreign key, so
        /// it must be set before the entry is saved.
        /// </summary>
        public virtual AttendanceEmployeeDayVO AttendanceEmployeeDay{ get; set; }
        public virtual SalaryOnceOffVO SalaryOnceOff { get; set; }
    }
}
