/*
 * Holds one line of a maintenance job's details: quantity, description, up to three photos, notes,
 * weight and three dimension parts, tied to a job, a stage and three module references. The
 * Dimension text property is built from DimensionLength, DimensionWidth and DimensionHeight and
 * parsed back into them. Only those three parts are mapped to columns; Dimension itself is not.
 */
using Data.Mapping;
using NHibernate.Envers.Configuration.Attributes;
using NHibernate.Mapping;
using NHibernate.Mapping.ByCode;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection.Emit;
using Environment = System.Environment;

namespace Data.VO.Maintenance
{
    [Audited]
    public class MaintenanceJobDetailsVO : AppBaseEntity
    {
        public virtual decimal Quantity { get; set; }
        public virtual string Description { get; set; }
        public virtual byte[] Photo1 { get; set; }
        public virtual byte[] Photo2 { get; set; }
        public virtual byte[] Photo3 { get; set; }
        public virtual string FileName { get; set; }
        public virtual bool Repeated { get; set; }
        public virtual bool HasDeductedQuantity { get; set; }
        public virtual string Note { get; set; }
        public virtual bool IsDeleted { get; set; }
        public virtual decimal Weight { get; set; }
        public virtual string Dimension
        {
            get
            {
                // Fraction sets the number of decimal places, and zero or less gives whole
                // numbers; for example Fraction 2 with parts 1.5, 2 and 3 yields "1.50 × 2.00 ×
                // 3.00".
                var format = Fraction > 0 ? "F" + Fraction : "F0";
                return $"{DimensionLength.ToString(format)} × {DimensionWidth.ToString(format)} × {DimensionHeight.ToString(format)}";
            }
            set
            {
                try
                {
                    // Either '×' or a Latin 'x' separates parts and empty pieces are dropped, so
                    // "10x20x30" and "10 × 20 × 30" both give three parts; parts beyond the third
                    // are ignored, and fewer than three reset all parts to zero.
                    var parts = value.Trim().Split(new[] { '×', 'x' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length >= 3)
                    {
                        // decimal.Parse uses the current culture; a FormatException is not caught
                        // here and reaches the caller, and parts parsed before it stay assigned.
                        DimensionLength = decimal.Parse(parts[0].Trim());
                        DimensionWidth = decimal.Parse(parts[1].Trim());
                        DimensionHeight = decimal.Parse(parts[2].Trim());
                    }
                    else
                    {
                        // Invalid format, set to default
                        DimensionLength = decimal.Zero;
                        DimensionWidth = decimal.Zero;
                        DimensionHeight = decimal.Zero;
                    }
                }
                catch (Exception ex) when (!(ex is FormatException))
                {
                    // In case of any other error, set dimension parts to zero
                    DimensionLength = decimal.Zero;
                    DimensionWidth = decimal.Zero;
                    DimensionHeight = decimal.Zero;
                }
            }

        } 
        public virtual decimal DimensionLength { get; set; }
        public virtual decimal DimensionWidth { get; set; }
        public virtual decimal DimensionHeight { get; set; }
        public virtual MaintenanceJobVO MaintenanceJob { get; set; }
        public virtual MaintenanceJobStageVO MaintenanceJobStage { get; set; }
        public virtual MaintenanceModuleVO MaintenanceKind { get; set; }
        public virtual MaintenanceModuleVO MaintenancePart { get; set; }
        public virtual MaintenanceModuleVO MaintenanceDefective { get; set; }

    }
    public class MaintenanceJobDetailsMap : EntityWithIdMapping<MaintenanceJobDetailsVO>
    {
        public MaintenanceJobDetailsMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.Quantity);
            Map(e => e.Description);
            // The photo columns get the maximum length so whole images fit, while Note is limited
            // to 750 characters.
            Map(e => e.Photo1).Length(int.MaxValue);
            Map(e => e.Photo2).Length(int.MaxValue);
            Map(e => e.Photo3).Length(int.MaxValue);
            Map(e => e.Note).Length(750);
            Map(x => x.FileName);
            Map(e => e.Repeated);
            Map(e => e.HasDeductedQuantity);
            Map(e => e.Weight);
            Map(e => e.DimensionLength);
            Map(e => e.DimensionWidth);
            Map(e => e.DimensionHeight);
            // With Cascade.None, saving a detail never saves the referenced modules or the job;
            // the job is required and fetched with a join.
            References(x => x.MaintenanceKind, "MaintenanceKind").Cascade.None();
            References(x => x.MaintenancePart, "MaintenancePart").Cascade.None();
            References(x => x.MaintenanceDefective, "MaintenanceDefective").Cascade.None();
            References(x => x.MaintenanceJob, "MaintenanceJob").Cascade.None().Not.Nullable().Fetch.Join();
            References(x => x.MaintenanceJobStage, "MaintenanceJobStage").Not.LazyLoad().Cascade.Merge().Cascade.Delete();


        }

    }
}
