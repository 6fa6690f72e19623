using Data.Mapping;

namespace Data.VO.Commons
{
    public class ClientInfoVO : AppBaseEntity
    {
    }

    public class ClientInfoMap : EntityWithNameMapping<ClientInfoVO>
    {
        public ClientInfoMap()
        {
        }
    }
}
