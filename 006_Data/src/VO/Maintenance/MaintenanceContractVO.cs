/*
 * Defines an audited maintenance contract entity and its NHibernate mapping. The entity ties a
 * customer, an insurer, a maintenance company and other records to dates, percentages and running
 * order, invoice and voucher totals. It derives display text and a remaining balance, and it
 * derives the contract value whenever a linked order has items. MaintenanceContractMap persists
 * the scalar fields and links related records without cascading. It also owns six child
 * collections keyed by the MaintenanceContract column, which are saved and deleted along with the
 * contract.
 */
using Data.Mapping;
using System;
using System.Collections.Generic;
using Data.VO.Accounts;
using Data.VO.Accounts.Representative;
using Data.VO.Commons;
using Data.VO.FixedAsset;
using Data.VO.RealEstate;
using Data.VO.Resources;
using NHibernate.Envers.Configuration.Attributes;
using Data.VO.Store;
using System.Linq;
using Data.VO.UserAccess;
using Data.DAO.Commons;

namespace Data.VO.Maintenance
{
    [Audited]
    public class MaintenanceContractVO : AppBaseEntity
    {
        public virtual string Code { get; set; }
        /// <summary>
        /// Display text is built from Code and the customer's name, not from the stored value. Code
        /// "C7" with a customer named "B" gives "C7 : B", and Code "C7" with no customer gives "C7
        /// : ". Only when both parts are empty does it return an empty string.
        /// </summary>
        public override string LocalName
        {
            get
            {
                if (!string.IsNullOrEmpty(Code) || !string.IsNullOrEmpty(Customer?.Name))
                    return Code + " : " + Customer?.Name;
                return string.Empty;
            }
            set
            {
                base.LocalName = value;
            }
        }

        public virtual decimal Rating { get; set; }
        public virtual int Number { get; set; }
        public virtual RentPriceVO.RentalKinds RentalKind { get; set; }
        /// <summary>
        /// Description properties like this one are not mapped here; each read passes the current
        /// enum value to DataHelper.GetDescriptionResource.
        /// </summary>
        public virtual string RentalKindDescription => DataHelper.GetDescriptionResource(RentalKind);

        [DescriptionResourceClass(typeof(LocalResources))]
        public enum Statuses
        {
            [DescriptionResourceKey("LeaseVO_Statuses_Inprogress")]
            InProgress,
            [DescriptionResourceKey("DocumentVO_Statuses_Active")]
            Active,
            [DescriptionResourceKey("DocumentVO_Statuses_Expired")]
            Expired,
            [DescriptionResourceKey("DocumentVO_Statuses_Cancel")]
            Cancel,
            /// <summary>A request closed by the maintenance job made from it.</summary>
            Finished
        }

        public virtual Statuses Status { get; set; }
        public virtual string StatusDescription => DataHelper.GetDescriptionResource(Status);

        [DescriptionResourceClass(typeof(LocalResources))]
        public enum Levels
        {
            [DescriptionResourceKey("Contract_Kinds_Normal")]
            Normal,
            [DescriptionResourceKey("Contract_Kinds_Important")]
            Important,
            [DescriptionResourceKey("Contract_Kinds_Special")]
            Special
        }

        public virtual Levels Level { get; set; }
        public virtual string KindDescription => DataHelper.GetDescriptionResource(Level);

        public virtual DateTime ContractDate { get; set; }
        public virtual DateTime StartDate { get; set; }
        public virtual DateTime EndDate { get; set; }
        public virtual DateTime? CanceledDate { get; set; }

        private decimal _contractValue;

        /// <summary>
        /// When an order is linked and its item quantities add up to more than zero, the value is
        /// recomputed as the sum of Total over items with positive quantity and written back to the
        /// field. Example: quantities 3 and -1 with totals 300 and -100 sum to 2, so the value
        /// becomes 300. Quantities 1 and -1 sum to 0, so the previously stored value is kept.
        /// Because the field is overwritten, a later read still returns 300 after OrderRequest is
        /// set to null.
        /// </summary>
        public virtual decimal ContractValue { 
            get {
                if (OrderRequest != null)
                {
                    if (OrderRequest.OrderItems.Sum(o => o.Quantity) > 0)
                        _contractValue = OrderRequest.OrderItems.Where(o => o.Quantity > 0).Sum(o => o.Total);
                }
                return _contractValue;
            }
            set { _contractValue = value; }
        }
        public virtual decimal CustomerPercentage { get; set; }
        public virtual decimal InsuranceCompanyPercentage { get; set; }
        public virtual decimal MaintenancePercentage { get; set; }
        public virtual string Note { get; set; }
      
        public virtual MaintenanceContractPropertyVO MaintenanceContractProperty { get; set; }
        public virtual CustomerSupplierVO Customer { get; set; }
        public virtual CustomerSupplierVO InsuranceCompany { get; set; }
        public virtual CustomerSupplierVO MaintenanceCompany { get; set; }
        public virtual RepresentativeVO Representative { get; set; }
        public virtual MaintenanceModuleVO MaintenanceElement { get; set; }
        public virtual MaintenanceModuleVO MaintenanceModel { get; set; }
        public virtual RealEstateUnitVO RealEstateUnit { get; set; }
        public virtual CostCenterVO CostCenter { get; set; }
        public virtual AmortizationVO Amortization { get; set; }
        public virtual decimal SumOrderTotal { get; set; }
        public virtual decimal SumInvoiceTotal { get; set; }
        public virtual decimal SumVoucherTotal { get; set; }
        /// <summary>
        /// Not mapped; it is recomputed from the two stored totals on every read. For example,
        /// invoices of 1000 and vouchers of 400 give 600, and it goes negative when vouchers exceed
        /// invoices.
        /// </summary>
        public virtual decimal RemainingBalance => SumInvoiceTotal - SumVoucherTotal;
        /// <summary>
        /// Returns null when no order is linked, otherwise the order's own OrderItems list.
        /// </summary>
        public virtual IList<OrderItemVO> OrderRequestItems  { get {  return OrderRequest == null ? null: OrderRequest.OrderItems; }   }
        public virtual OrderVO OrderRequest { get; set; }
        public virtual BranchVO Branch { get; set; }
        public virtual IList<MaintenanceContractKindVO> ContractKinds { get; set; }
        public virtual IList<ConditionVO> ContractConditions { get; set; }
        public virtual IList<MaintenanceContractOrderVO> ContractOrders { get; set; }
        public virtual IList<MaintenanceContractInvoiceVO> ContractInvoices { get; set; }
        public virtual IList<MaintenanceContractVoucherVO> ContractVouchers { get; set; }
        public virtual IList<InstallmentVO> InstallmentList { get; set; }
    }

    public class MaintenanceContractMap : EntityWithNameAndUserEditedCreatedDateMapping<MaintenanceContractVO>
    {
        public MaintenanceContractMap()
        {
            // ContractValue is mapped through its property, so what gets written is whatever the
            // getter yields at flush, including an order-derived value.
            Map(e => e.ContractValue);
            Map(e => e.Code);
            Map(e => e.Rating);
            Map(e => e.Number);
            Map(e => e.RentalKind);
            Map(e => e.Status);
            Map(e => e.Level);
            Map(e => e.ContractDate);
            Map(e => e.StartDate);
            Map(e => e.EndDate);
            Map(e => e.CanceledDate);
            Map(e => e.CustomerPercentage);
            Map(e => e.InsuranceCompanyPercentage);
            Map(e => e.MaintenancePercentage);
            Map(e => e.Note);
            // Cascade.None on every reference means saving or deleting a contract leaves the
            // referenced records untouched, so they are expected to be saved on their own.
            References(e => e.MaintenanceContractProperty, "MaintenanceContractProperty").Cascade.None();
            References(e => e.Customer, "Customer").Cascade.None();
            References(e => e.InsuranceCompany, "InsuranceCompany").Cascade.None();
            References(e => e.MaintenanceCompany, "MaintenanceCompany").Cascade.None();
            References(e => e.Representative, "Representative").Cascade.None();
            References(e => e.MaintenanceElement, "MaintenanceElement").Cascade.None();
            References(e => e.MaintenanceModel, "MaintenanceModel").Cascade.None();
            References(e => e.RealEstateUnit, "RealEstateUnit").Cascade.None();
            References(e => e.CostCenter, "CostCenter").Cascade.None();
            References(e => e.Amortization, "Amortization").Cascade.None();
            Map(e => e.SumOrderTotal);
            Map(e => e.SumInvoiceTotal);
            Map(e => e.SumVoucherTotal);
            References(e => e.OrderRequest, "OrderRequest").Cascade.None();
            References(e => e.Branch, "Branch").Cascade.None();
            // Inverse means each child's MaintenanceContract reference, not this list, sets the
            // foreign key, so a child added here must also point at the contract. AllDeleteOrphan
            // saves and deletes children with the contract and deletes any child removed from the
            // list.
            HasMany(e => e.ContractKinds).KeyColumn("MaintenanceContract").Inverse().Cascade.AllDeleteOrphan();
            HasMany(e => e.ContractConditions).KeyColumn("MaintenanceContract").Inverse().Cascade.AllDeleteOrphan();
            HasMany(e => e.ContractOrders).KeyColumn("MaintenanceContract").Inverse().Cascade.AllDeleteOrphan();
            HasMany(e => e.ContractInvoices).KeyColumn("MaintenanceContract").Inverse().Cascade.AllDeleteOrphan();
            HasMany(e => e.ContractVouchers).KeyColumn("MaintenanceContract").Inverse().Cascade.AllDeleteOrphan();
            HasMany(e => e.InstallmentList).KeyColumn("MaintenanceContract").Inverse().Cascade.AllDeleteOrphan();
        }
    }

}
