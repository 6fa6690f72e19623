using Data.Mapping;

namespace Data.VO.Maintenance
{
    /// <summary>Links a maintenance module to one of its sub-modules (a model's parts, a part's defects).</summary>
    public class MaintenanceModuleItemVO : AppBaseEntity
    {
        public virtual MaintenanceModuleVO MaintenanceModuleMain { get; set; }
        public virtual MaintenanceModuleVO MaintenanceModuleItem { get; set; }
    }

    public class MaintenanceModuleItemMap : EntityWithIdMapping<MaintenanceModuleItemVO>
    {
        public MaintenanceModuleItemMap()
        {
            References(e => e.MaintenanceModuleMain, "MaintenanceModuleMain").Not.Nullable();
            References(e => e.MaintenanceModuleItem, "MaintenanceModuleItem").Not.LazyLoad();
        }
    }
}
