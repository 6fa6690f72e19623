using Data.Mapping;

namespace Data.VO.Commons
{
    public class ScheduleRecurringVO : AppBaseEntity
    {
    }
}
