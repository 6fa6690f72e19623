using System;
using Data.Mapping;

namespace Data.VO.Settings
{
    /// <summary>The contract screen's settings.</summary>
    public class ContractSettingVO : AppBaseEntity
    {
    }

    public class ContractSettingMap : EntityWithUserEditedMapping<ContractSettingVO>
    {
    }

    /// <summary>An entity whose deletion asks for a reason while active.</summary>
    public class EntityDeletedReasonVO : AppBaseEntity
    {
        public virtual string EntityName { get; set; }
        public virtual bool IsActive { get; set; }
    }

    public class EntityDeletedReasonMap : EntityWithNameMapping<EntityDeletedReasonVO>
    {
        public EntityDeletedReasonMap()
        {
            Map(e => e.EntityName);
            Map(e => e.IsActive);
        }
    }


}
