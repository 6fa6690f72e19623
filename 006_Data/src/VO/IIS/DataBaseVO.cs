using Data.Mapping;

namespace Data.VO.IIS
{
    public class DataBaseVO : AppBaseEntity
    {
    }

    public class DataBaseMap : EntityWithNameMapping<DataBaseVO>
    {
        public DataBaseMap()
        {
        }
    }
}
