using System.Collections.Generic;
using Data.Mapping;

namespace Data.VO.Maintenance
{
    /// <summary>The stage a job detail line is at, with the items used at that stage.</summary>
    public class MaintenanceJobStageVO : AppBaseEntity
    {
        public virtual MaintenanceStageVO MaintenanceStage { get; set; }
        public virtual IList<MaintenanceStageItemVO> MaintenanceStageItems { get; set; } = new List<MaintenanceStageItemVO>();
    }

    public class MaintenanceJobStageMap : EntityWithIdMapping<MaintenanceJobStageVO>
    {
        public MaintenanceJobStageMap()
        {
            References(e => e.MaintenanceStage, "MaintenanceStage").Cascade.None().Not.LazyLoad();
            HasMany(e => e.MaintenanceStageItems).KeyColumn("MaintenanceJobStage").Inverse().Cascade.AllDeleteOrphan();
        }
    }
}
