/*
 * Stores one placed control of a form layout (its name, X and Y position, width and visibility),
 * linked to the owning ControlVO through the ControlParent column.
 */
using Data.Mapping;

namespace Data.VO.Commons
{
    /// <summary>One control of a form layout: its place, width and whether it shows.</summary>
    public class ControlDetailsVO : AppBaseEntity
    {
        public virtual ControlVO ControlParent { get; set; }
        public virtual string ControlName { get; set; }
        public virtual int LocationX { get; set; }
        public virtual int LocationY { get; set; }
        public virtual int Width { get; set; }
        public virtual bool IsShow { get; set; }
    }

    public class ControlDetailsMap : EntityWithNameMapping<ControlDetailsVO>
    {
        public ControlDetailsMap()
        {
            Map(e => e.ControlName);
            Map(e => e.LocationX);
            Map(e => e.LocationY);
            Map(e => e.Width);
            Map(e => e.IsShow);
            // ControlMap's inverse collection reads this reference to fill the key, so each row
            // needs ControlParent set.
            References(e => e.ControlParent, "ControlParent").Cascade.None();
        }
    }
}
