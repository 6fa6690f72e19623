using Data.Mapping;

namespace Data.VO.Commons
{
    public class RecurringTaskVO : AppBaseEntity
    {
    }
}
