/*
 * Maps the settings record of a kind of maintenance job with NHibernate. Scalar settings become
 * columns, Number and IdNumber carry unique constraints, and the icon gets a large binary column.
 * The branch, invoice property and parent cost center references are plain foreign keys that
 * saving never cascades into, while the users linked to the kind are owned child rows.
 */
using System.Collections.Generic;
using Data.Mapping;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Store;
using Data.VO.UserAccess;

namespace Data.VO.Maintenance
{
    /// <summary>A kind of maintenance job: how its invoices and cost center are made and what its screen shows.</summary>
    public class MaintenanceJobPropertyVO : AppBaseEntityWithCode
    {
        public virtual string Note { get; set; }
        public virtual int IdNumber { get; set; }
        public virtual int IsDefault { get; set; }
        public virtual byte[] ImageIco { get; set; }
        public virtual BranchVO Branch { get; set; }
        /// <summary>
        /// Starts as an empty list, so a new kind can take users before it is first saved.
        /// </summary>
        public virtual IList<PropertyUserVO> PropertyUsers { get; set; } = new List<PropertyUserVO>();
        public virtual InvoiceVO.Kinds InvoiceKind { get; set; }
        public virtual InvoicePropertiesVO InvoicePropertyForCustomer { get; set; }
        public virtual InvoicePropertiesVO InvoicePropertyForInsurance { get; set; }
        public virtual bool AssignCostCenterToInvoice { get; set; }
        public virtual bool AutoCreateCostCenter { get; set; }
        public virtual CostCenterVO ParentCostCenter { get; set; }
        public virtual bool HideMaintenanceDefective { get; set; }
        public virtual bool HideMaintenancePart { get; set; }
        public virtual bool HidePhoto1 { get; set; }
        public virtual bool HidePhoto2 { get; set; }
        public virtual bool HidePhoto3 { get; set; }
        public virtual CommonVO.ToggleOption ShowWeightAndDimension { get; set; }
    }

    public class MaintenanceJobPropertyMap : EntityWithNameMapping<MaintenanceJobPropertyVO>
    {
        public MaintenanceJobPropertyMap()
        {
            Map(e => e.Code);
            // Number here and IdNumber below each carry a database unique constraint, so saving a
            // second kind with the same value fails at the database.
            Map(e => e.Number).Unique();
            Map(e => e.Note);
            Map(e => e.IdNumber).UniqueKey("MaintenanceJobProperty_IdNumber");
            Map(e => e.IsDefault);
            // A length of int.MaxValue maps the icon to a large binary column, so big images are
            // kept whole.
            Map(e => e.ImageIco).Length(int.MaxValue);
            Map(e => e.InvoiceKind);
            Map(e => e.AssignCostCenterToInvoice);
            Map(e => e.AutoCreateCostCenter);
            Map(e => e.HideMaintenanceDefective);
            Map(e => e.HideMaintenancePart);
            Map(e => e.HidePhoto1);
            Map(e => e.HidePhoto2);
            Map(e => e.HidePhoto3);
            Map(e => e.ShowWeightAndDimension);
            References(e => e.Branch, "Branch").Cascade.None();
            References(e => e.InvoicePropertyForCustomer, "InvoicePropertyForCustomer").Cascade.None();
            References(e => e.InvoicePropertyForInsurance, "InvoicePropertyForInsurance").Cascade.None();
            References(e => e.ParentCostCenter, "ParentCostCenter").Cascade.None();
            // The link column is written from the PropertyUserVO side, not from this list.
            // Removing a user from the list deletes its row, and the lists of up to 25 kinds load
            // in one query.
            HasMany(e => e.PropertyUsers).KeyColumn("MaintenanceJobProperty").Cascade.AllDeleteOrphan().Inverse().BatchSize(25);
        }
    }
}
