/*
 * Defines an audited setup record for maintenance requests and its mapping. The record carries a
 * code, unique numbers, an icon, display flags, an optional branch and the user assignments it
 * owns. The mapping saves and deletes those assignments together with the record.
 */
using FluentNHibernate.Mapping;
using NHibernate.Envers.Configuration.Attributes;
using System.Collections.Generic;
using Data.Mapping;

namespace Data.VO.Maintenance
{
    [Audited]
    public class MaintenanceRequestPropertyVO : AppBaseEntity
    {
        public virtual string Code { get; set; }
        public virtual int Number { get; set; }
        public virtual string Note { get; set; }
        public virtual int IdNumber { get; set; }
        public virtual int IsDefault { get; set; }
        public virtual byte[] ImageIco { get; set; }
        /// <summary>
        /// The list starts empty, so users can be added to a new instance before it is saved.
        /// </summary>
        public virtual IList<UserAccess.PropertyUserVO> PropertyUsers { get; set; } = new List<UserAccess.PropertyUserVO>();
        public virtual bool ShowItems { get; set; }
        public virtual Commons.CommonVO.ToggleOption ShowWeightAndDimension { get; set; }
        public virtual Commons.BranchVO Branch { get; set; }
    }

    public class MaintenanceRequestPropertyMap : EntityWithNameMapping<MaintenanceRequestPropertyVO>
	{
		public MaintenanceRequestPropertyMap()
		{
			Cache.NonStrictReadWrite();
			Map(e => e.Code);
			// Number gets its own unique constraint. IdNumber is unique through a key named
			// "IdNumber".
			Map(e => e.Number).Unique();
			Map(e => e.IsDefault);
			Map(e => e.Note);
			Map(e => e.ShowItems);
			Map(e => e.ImageIco).Length(int.MaxValue);
			Map(e => e.IdNumber).UniqueKey("IdNumber");
			Map(e => e.ShowWeightAndDimension);
			References(e => e.Branch, "Branch").Cascade.None().LazyLoad();
			// The user rows own the MaintenanceRequestProperty key. They are saved and deleted
			// with this record, and users removed from the list are deleted.
			HasMany(e => e.PropertyUsers).KeyColumn("MaintenanceRequestProperty").LazyLoad().Cascade.AllDeleteOrphan().Inverse().Not.KeyNullable().Not.KeyUpdate().Fetch.Join().BatchSize(25);
		}
	}
}
