/*
 * Stores a form layout, keyed by form id and optionally by a property id and kind, and owns the
 * list of control rows placed on it.
 */
using System.Collections.Generic;
using Data.Mapping;

namespace Data.VO.Commons
{
    /// <summary>The layout of a form (or of one property's form): its controls and where they sit.</summary>
    public class ControlVO : AppBaseEntity
    {
        public enum PropertyKinds { VoucherProperty, InvoiceProperty, OrderProperty }

        public virtual string FormID { get; set; }
        public virtual string PropertyId { get; set; }
        public virtual PropertyKinds PropertyKind { get; set; }
        public virtual IList<ControlDetailsVO> ControlDetails { get; set; } = new List<ControlDetailsVO>();
    }

    public class ControlMap : EntityWithNameMapping<ControlVO>
    {
        public ControlMap()
        {
            Map(e => e.FormID);
            Map(e => e.PropertyId);
            Map(e => e.PropertyKind);
            // Inverse: the key comes from each row's ControlParent, so it must be set when a row
            // is added; AllDeleteOrphan deletes rows removed from the list.
            HasMany(e => e.ControlDetails).KeyColumn("ControlParent").Inverse().Cascade.AllDeleteOrphan();
        }
    }
}
