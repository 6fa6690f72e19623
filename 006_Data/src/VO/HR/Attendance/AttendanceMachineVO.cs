/*
 * Audited settings for one attendance device, with resource-described enums for device type, log
 * mode and whether existing data is deleted, plus fields that hold one read record.
 */
using Data.VO.Resources;
using NHibernate.Envers.Configuration.Attributes;
using System;
using System.ComponentModel.DataAnnotations;

namespace Data.VO.HR.Attendance
{

    [AuditedAttribute]
    public class AttendanceMachineVO : AppBaseEntity
    {
        #region  Constructors
        public AttendanceMachineVO()
        {
        }
        #endregion
        public virtual string Code { get; set; }
        public virtual int Number { get; set; }

        [DescriptionResourceClass(typeof(LocalResources))]
        public enum DeviceTypes
        {

            [DescriptionResourceKey("FingerPrint")]
            FingerPrint = 0,

            [DescriptionResourceKey("IFace")]
            IFace = 1,
        }

        /// <summary>
        /// New instances start with Port "4370" and StartFromDays 7; the port is kept as a string.
        /// </summary>
        public virtual string Port { get; set; } = "4370";
        public virtual string IpAddress { get; set; }
        public virtual DeviceTypes DeviceType { get; set; }

        [DescriptionResourceClass(typeof(LocalResources))]
        public enum LogModes
        {

            [DescriptionResourceKey("DeviceMode")]
            DeviceMode = 0,

            [DescriptionResourceKey("RecordSequence")]
            RecordSequence = 1,
        }

        public virtual LogModes LogMode { get; set; }

        /// <summary>
        /// Not mapped by AttendanceMachineMap, so it is not stored with the machine.
        /// </summary>
        public virtual string Message { get; set; }
        public virtual int IgnoreIntervalTime { get; set; }
        public virtual int IntervalMinute { get; set; }

        public virtual int StartFromDays { get; set; } = 7;

        /// <summary>
        /// Default is None (0); Delete is the only other choice.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum DeleteExistingDataTypes
        {
            [DescriptionResourceKey("AccountVO_CashFlows_None")]
            None = 0,

            [DescriptionResourceKey("TriggerKinds_Delete")]
            Delete = 1,
        }

        public virtual DeleteExistingDataTypes DeleteExistingData { get; set; }

        /// <summary>
        /// These record fields and DateTimeRecord are not mapped by AttendanceMachineMap, so they
        /// hold values only in memory.
        /// </summary>
        public virtual int MachineNumber { get; set; }
        public virtual int IndRegID { get; set; }
        public virtual int dwInOutMode { get; set; }
        public virtual int dwWorkCode { get; set; }

        public virtual DateTime DateTimeRecord { get; set; }

    }
}
