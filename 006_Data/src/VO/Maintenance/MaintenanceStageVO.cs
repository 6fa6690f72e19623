/*
 * Maps a maintenance stage with a unique Number and an IdNumber, and owns its PropertyUserVO rows.
 * Removing one from PropertyUsers deletes it, and the lists of up to 25 stages load in one query.
 */
using System.Collections.Generic;
using Data.Mapping;
using Data.VO.UserAccess;

namespace Data.VO.Maintenance
{
    /// <summary>A stage that the detail lines of a maintenance job go through.</summary>
    public class MaintenanceStageVO : AppBaseEntityWithCode
    {
        public virtual int IdNumber { get; set; }
        public virtual IList<PropertyUserVO> PropertyUsers { get; set; } = new List<PropertyUserVO>();
    }

    public class MaintenanceStageMap : EntityWithNameMapping<MaintenanceStageVO>
    {
        public MaintenanceStageMap()
        {
            Map(e => e.Code);
            Map(e => e.Number).Unique();
            Map(e => e.IdNumber);
            HasMany(e => e.PropertyUsers).KeyColumn("MaintenanceStage").Cascade.AllDeleteOrphan().Inverse().BatchSize(25);
        }
    }
}
