using Data.Mapping;

namespace Data.VO.License
{
    public class CompanyLicenseVO : AppBaseEntity
    {
    }

    public class CompanyLicenseMap : EntityWithNameMapping<CompanyLicenseVO>
    {
        public CompanyLicenseMap()
        {
        }
    }
}
