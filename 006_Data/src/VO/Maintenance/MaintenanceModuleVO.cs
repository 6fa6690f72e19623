/*
 * Defines the audited maintenance module entity and its FluentNHibernate mapping. One class holds
 * every module category, and ModuleType tells kinds, elements, parts, models and defectives apart.
 * A module can hang under another module through Parent and can point to a model module through
 * MaintenanceModel. The date setters replace years before 1777 with today's date. The map caches
 * the entity, indexes Code and Number, and saves or deletes the module's items together with the
 * module.
 */
using Data.DAO.Commons;
using Data.VO.Accounts;
using Data.VO.Resources;
using NHibernate.Envers.Configuration.Attributes;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Data.VO.Store;
using Data.Mapping;
using FluentNHibernate.Mapping;

namespace Data.VO.Maintenance
{
    /// <summary>
    /// NHibernate.Envers records a revision of this entity on each change.
    /// </summary>
    [Audited]
    public class MaintenanceModuleVO : AppBaseEntity
    {
        /// <summary>
        /// These backing fields start as default(DateTime), year 1, so an instance whose setters
        /// never ran still returns year 1.
        /// </summary>
        private DateTime _startDate;
        private DateTime _endDate;
        /// <summary>
        /// Display names for these values are looked up in LocalResources through the keys below.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum ModuleTypes
        {
            [DescriptionResourceKey("MaintenancekindVO_ModuleTypes_Maintenancekind")]
            MaintenanceKind,
            [DescriptionResourceKey("MaintenancekindVO_ModuleTypes_MaintenanceElement")]
            MaintenanceElement,
            [DescriptionResourceKey("MaintenancekindVO_ModuleTypes_MaintenancePart")]
            MaintenancePart,
            [DescriptionResourceKey("MaintenancekindVO_ModuleTypes_MaintenanceModel")]
            MaintenanceModel,
            [DescriptionResourceKey("MaintenancekindVO_ModuleTypes_MaintenanceDefective")]
            MaintenanceDefective,
        }

        public virtual string Code { get; set; }
        public virtual int Number { get; set; }
        public virtual byte[] Photo { get; set; }
        public virtual string Note { get; set; }
        public virtual string Description { get; set; }
        public virtual string Remark { get; set; }
        public virtual AccountVO.NodeTypes NodeType { get; set; }
        public virtual ModuleTypes ModuleType { get; set; }
        /// <summary>
        /// This value is derived on each read and is not mapped, so it always follows the current
        /// ModuleType.
        /// </summary>
        public virtual string ModuleTypeDescription => DataHelper.GetDescriptionResource(ModuleType);
        public virtual DateTime StartDate 
        {
            get => _startDate;
            set
            {
                // A year-1 default or any date before 1777 is stored as today's date without a
                // time part; a date in 1777 or later is kept as given.
                if (value.Year < 1777)
                    _startDate = DateTime.Today;
                else
                    _startDate = value;
            } 
        }
        public virtual DateTime EndDate 
        {
            get => _endDate;
            set
            {
                // The end date uses the same rule; nothing here compares it with StartDate.
                if (value.Year < 1777)
                    _endDate = DateTime.Today;
                else
                    _endDate = value;
            } 
        }
        public virtual string SpecialNumber { get; set; }
        public virtual string SerialNumber { get; set; }
        /// <summary>
        /// This self-reference forms a tree of modules.
        /// </summary>
        public virtual MaintenanceModuleVO Parent { get; set; }
        public virtual IList<MaintenanceModuleItemVO> ModuleItems { get; set; }
        /// <summary>
        /// This links to another module row, the one acting as this module's model.
        /// </summary>
        public virtual MaintenanceModuleVO MaintenanceModel { get; set; }
        public virtual ItemAttributeVO ItemColor { get; set; }
        public virtual ItemAttributeVO ItemSize { get; set; }
    }
    /// <summary>
    /// Adds this entity's columns to those the EntityWithNameMapping base maps.
    /// </summary>
    public class MaintenanceKindMap : EntityWithNameMapping<MaintenanceModuleVO>
    {
        public MaintenanceKindMap()
        {
            // The entity goes into the second-level cache with non-strict read-write concurrency.
            Cache.NonStrictReadWrite();
            // Code and Number are required and indexed for lookups.
            Map(e => e.Code).Index("MaintenacekindVO_Code").Not.Nullable();
            Map(e => e.Number).Index("MaintenacekindVO_Number").Not.Nullable();
            // A length of int.MaxValue makes NHibernate choose an unbounded binary column for the
            // image.
            Map(e => e.Photo).Length(int.MaxValue);
            Map(e => e.Note).Length(750);
            Map(e => e.Description).Length(750);
            Map(e => e.Remark).Length(750);
            Map(e => e.NodeType);
            Map(e => e.ModuleType);
            Map(e => e.StartDate);
            Map(e => e.EndDate);
            Map(e => e.SpecialNumber);
            Map(e => e.SerialNumber);
            References(x => x.MaintenanceModel, "MaintenanceModel").Cascade.None();
            // Parent loads as a lazy proxy, so a tree of modules is not fetched at once.
            References(x => x.Parent, "Parent").Cascade.None().LazyLoad();
            References(x => x.ItemColor, "ItemColor").Cascade.None();
            References(x => x.ItemSize, "ItemSize").Cascade.None();
            // The item side owns the MaintenanceModuleMain foreign key (Inverse). Items are saved
            // and deleted with the module, items removed from the list are deleted, and the key
            // can be neither null nor changed. The collection loads on first access, in separate
            // selects, 25 owners per batch.
            HasMany(e => e.ModuleItems).KeyColumn("MaintenanceModuleMain").LazyLoad().Cascade.AllDeleteOrphan().Inverse().Not.KeyNullable().Not.KeyUpdate().BatchSize(25).Fetch.Select();
        }
    }
}
