/*
 * Maps attendance device settings: a unique code, number, port and address, device and log modes,
 * interval options and import window; Message and the fields from MachineNumber to DateTimeRecord
 * are not mapped here.
 */
using Data.Mapping;
using Data.VO;
using Data.VO.HR.Attendance;
using FluentNHibernate.Mapping;

namespace Data.VO.HR.Attendance
{
    public class AttendanceMachineMap : EntityWithNameMapping<AttendanceMachineVO>
    {
        #region Constructors
        public AttendanceMachineMap()
        {
            Cache.NonStrictReadWrite();

            Map(e => e.Code).Unique();
            Map(e => e.Number);
            Map(e => e.Port);

            Map(e => e.IpAddress);
            Map(e => e.DeviceType);
            Map(e => e.LogMode);
            Map(e => e.IgnoreIntervalTime);
            Map(e => e.IntervalMinute);

            Map(e => e.StartFromDays);
            Map(e => e.DeleteExistingData);
        }

        #endregion
    }
}
