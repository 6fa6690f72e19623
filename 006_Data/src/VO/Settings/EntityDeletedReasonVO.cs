using Data.Mapping;

namespace Data.VO.Settings
{
    public class EntityDeletedReasonVO : AppBaseEntity
    {
    }

    public class EntityDeletedReasonMap : EntityWithNameMapping<EntityDeletedReasonVO>
    {
        public EntityDeletedReasonMap()
        {
        }
    }
}
