/*
 * Maps each user permission as a row of nullable foreign keys: the user plus eleven property or
 * record references, each in a column of its own. Every reference uses Cascade.None, so saving or
 * deleting a permission row never saves or deletes the user or the property it points at.
 */
using Data.Mapping;
using Data.VO.Accounts;
using Data.VO.HR.HRCommon;
using Data.VO.Maintenance;
using Data.VO.Store;
using Data.VO.Store.StockTransfer;

namespace Data.VO.UserAccess
{
    /// <summary>
    /// A user allowed to work with one property (voucher, invoice, order, stock transfer, request,
    /// contract, job, maintenance or manufacturing stage property). A property with no such rows is open to every user.
    /// </summary>
    public class PropertyUserVO : AppBaseEntity
    {
        /// <summary>
        /// Unlike the owner columns of the other UserAccess maps, this one is not marked
        /// Not.Nullable.
        /// </summary>
        public virtual UserVO UserProperty { get; set; }
        public virtual VoucherPropertiesVO VoucherProperty { get; set; }
        public virtual InvoicePropertiesVO InvoiceProperty { get; set; }
        public virtual OrderPropertiesVO OrderProperty { get; set; }
        public virtual StockTransferPropertyVO StockTransferProperty { get; set; }
        public virtual EmployeeRequestPropertyVO EmployeeRequestProperty { get; set; }
        public virtual MaintenanceRequestPropertyVO MaintenanceRequestProperty { get; set; }
        public virtual MaintenanceContractPropertyVO MaintenanceContractProperty { get; set; }
        /// <summary>
        /// This one, MaintenanceStage and ManufacturingStage point at records rather than at
        /// property types, so a row can tie a user to one contract or stage.
        /// </summary>
        public virtual MaintenanceContractVO MaintenanceContract { get; set; }
        public virtual MaintenanceJobPropertyVO MaintenanceJobProperty { get; set; }
        public virtual MaintenanceStageVO MaintenanceStage { get; set; }
        public virtual Store.Manufacturing.ManufacturingStageVO ManufacturingStage { get; set; }
    }

    public class PropertyUserMap : EntityWithIdMapping<PropertyUserVO>
    {
        public PropertyUserMap()
        {
            // None of these references turns lazy loading off, so each one comes as a proxy and
            // needs an open session the first time it is read.
            References(e => e.UserProperty, "UserProperty").Cascade.None();
            References(e => e.VoucherProperty, "VoucherProperty").Cascade.None();
            References(e => e.InvoiceProperty, "InvoiceProperty").Cascade.None();
            References(e => e.OrderProperty, "OrderProperty").Cascade.None();
            References(e => e.StockTransferProperty, "StockTransferProperty").Cascade.None();
            References(e => e.EmployeeRequestProperty, "EmployeeRequestProperty").Cascade.None();
            References(e => e.MaintenanceRequestProperty, "MaintenanceRequestProperty").Cascade.None();
            References(e => e.MaintenanceContractProperty, "MaintenanceContractProperty").Cascade.None();
            References(e => e.MaintenanceContract, "MaintenanceContract").Cascade.None();
            References(e => e.MaintenanceJobProperty, "MaintenanceJobProperty").Cascade.None();
            References(e => e.MaintenanceStage, "MaintenanceStage").Cascade.None();
            References(e => e.ManufacturingStage, "ManufacturingStage").Cascade.None();
        }
    }
}
