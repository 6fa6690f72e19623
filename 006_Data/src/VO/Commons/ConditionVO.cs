/*
 * Stores one numbered term that can belong to a lease, maintenance contract, invoice, order,
 * enrollment or employee service end, each through its own foreign key column; none of these keys
 * is marked Not.Nullable.
 */
using Data.Mapping;
using Data.VO.HR.HRCommon;
using Data.VO.Maintenance;
using Data.VO.RealEstate;
using Data.VO.School;
using Data.VO.Store;

namespace Data.VO.Commons
{
    /// <summary>A numbered condition (term) of a lease, contract, invoice, order, enrollment or service end.</summary>
    public class ConditionVO : AppBaseEntity
    {
        public virtual int ItemSequence { get; set; }
        public virtual string Note { get; set; }
        public virtual LeaseVO Lease { get; set; }
        public virtual MaintenanceContractVO MaintenanceContract { get; set; }
        public virtual InvoiceVO Invoice { get; set; }
        public virtual OrderVO OrderVO { get; set; }
        public virtual EnrollmentManagementVO EnrollmentManagement { get; set; }
        public virtual EmployeeServiceEndVO EmployeeServiceEnd { get; set; }
    }

    public class ConditionMap : EntityWithNameMapping<ConditionVO>
    {
        public ConditionMap()
        {
            Map(e => e.ItemSequence);
            Map(e => e.Note).Length(4000);
            // Cascade.None on every parent reference: saving or deleting a term leaves its parent
            // untouched, so the parent must be saved first.
            References(e => e.Lease, "Lease").Cascade.None();
            References(e => e.MaintenanceContract, "MaintenanceContract").Cascade.None();
            References(e => e.Invoice, "Invoice").Cascade.None();
            // The OrderVO property is stored in a column named OrderParent, so queries by column
            // name must use that name.
            References(e => e.OrderVO, "OrderParent").Cascade.None();
            References(e => e.EnrollmentManagement, "EnrollmentManagement").Cascade.None();
            References(e => e.EmployeeServiceEnd, "EmployeeServiceEnd").Cascade.None();
        }
    }
}
