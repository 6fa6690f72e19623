using Data.Mapping;

namespace Data.VO.Settings
{
    public class ContractSettingVO : AppBaseEntity
    {
    }

    public class ContractSettingMap : EntityWithNameMapping<ContractSettingVO>
    {
        public ContractSettingMap()
        {
        }
    }
}
