using System;

namespace Data.VO.Commons
{
    /// <summary>One dated occurrence of a recurring schedule, done once its voucher or depreciation is made.</summary>
    public class RecurringTaskVO : AppBaseEntity
    {
        public virtual ScheduleRecurringVO ScheduleRecurring { get; set; }
        public virtual DateTime TaskDate { get; set; }
        public virtual int TaskNumber { get; set; }
        public virtual bool IsDone { get; set; }
        public virtual decimal Amount { get; set; }
        public virtual string ChequeNumber { get; set; }
    }
}
