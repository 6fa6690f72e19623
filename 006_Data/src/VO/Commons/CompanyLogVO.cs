using Data.Mapping;

namespace Data.VO.Commons
{
    public class CompanyLogVO : AppBaseEntity
    {
    }

    public class CompanyLogMap : EntityWithNameMapping<CompanyLogVO>
    {
        public CompanyLogMap()
        {
        }
    }
}
