/*
 * Defines the audited maintenance request header and its mapping. A request links a customer, an
 * insurer, a maintenance company, module element and model, a real estate unit, a contract and
 * sender and receiver representatives. It owns its entries (RequestKinds) and lines
 * (RequestItems); both cascade fully, and the child side holds the foreign key. Status reuses the
 * contract status enum. Deletion can be recorded through IsDeleted and DeletedReason, which are
 * plain mapped columns.
 */
using System;
using System.Collections.Generic;
using Data.VO.Resources;
using NHibernate.Envers.Configuration.Attributes;
using Data.VO.Accounts;
using Data.VO.RealEstate;
using Data.VO.Accounts.Representative;
using Data.DAO.Commons;
using Data.Mapping;

namespace Data.VO.Maintenance
{
    [Audited]
    public class MaintenanceRequestVO : AppBaseEntity
    {
        /// <summary>
        /// Display names come from LocalResources; Normal and Important reuse the contract kind
        /// keys.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum Priorities
        {
            [DescriptionResourceKey("Contract_Kinds_Normal")]
            Normal,
            [DescriptionResourceKey("Contract_Kinds_Important")]
            Important,
            [DescriptionResourceKey("Priorities_Critical")]
            Critical
        }
        public virtual string Code { get; set; }
        public virtual int Number { get; set; }
        /// <summary>
        /// The initializer stamps local creation time. When NHibernate loads a row it replaces this
        /// value with the stored date.
        /// </summary>
        public virtual DateTime RequestDate { get; set; } = DateTime.Now;
        /// <summary>
        /// Null means the request has no due date.
        /// </summary>
        public virtual DateTime? DueDate { get; set; }
        public virtual string Note { get; set; }
        /// <summary>
        /// These are ordinary columns; setting IsDeleted does not remove the row or its children.
        /// </summary>
        public virtual bool IsDeleted { get; set; }
        public virtual string DeletedReason { get; set; }
        /// <summary>
        /// The request shares the status values of MaintenanceContractVO.
        /// </summary>
        public virtual MaintenanceContractVO.Statuses Status { get; set; }
        public virtual string StatusDescription => DataHelper.GetDescriptionResource(Status);
        public virtual string SpecialNumber { get; set; }
        public virtual string SerialNumber { get; set; }
        
        public virtual Priorities Priority { get; set; }
        public virtual string PriorityDescription => DataHelper.GetDescriptionResource(Priority);
        /// <summary>
        /// The getter ignores the stored name and builds "Code: customer name", so Code "MR-5" with
        /// customer "Acme" gives "MR-5: Acme". Without a customer it gives "MR-5: ". Assigned
        /// values go only to the base property.
        /// </summary>
        public override string LocalName { get => Code + ": " + Customer?.Name; set => base.LocalName = value; }
        /// <summary>
        /// This value is stored as assigned; nothing here sums it from the entries or lines.
        /// </summary>
        public virtual decimal Total { get; set; }
 
        public virtual CostCenterVO CostCenter { get; set; }
        public virtual MaintenanceRequestPropertyVO MaintenanceRequestProperty { get; set; }
        public virtual CustomerSupplierVO Customer { get; set; }
        public virtual CustomerSupplierVO InsuranceCompany { get; set; }
        public virtual CustomerSupplierVO MaintenanceCompany { get; set; }
        public virtual MaintenanceModuleVO MaintenanceElement { get; set; }
        public virtual MaintenanceModuleVO MaintenanceModel { get; set; }
        public virtual RealEstateUnitVO RealEstateUnit { get; set; }
        public virtual MaintenanceContractVO MaintenanceContract{ get; set; }
        public virtual IList<MaintenanceRequestKindVO> RequestKinds { get; set; }
        public virtual IList<MaintenanceRequestItemVO> RequestItems { get; set; }
        public virtual RepresentativeVO Sender { get; set; }
        public virtual RepresentativeVO Receiver { get; set; }
    }

    /// <summary>
    /// Unlike the other maps in this folder, this one enables no second-level cache.
    /// </summary>
    public class MaintenanceRequestMap : EntityWithNameAndUserEditedCreatedDateMapping<MaintenanceRequestVO>
    {
        public MaintenanceRequestMap()
        {
            Map(e => e.Code);
            Map(e => e.Number);
            Map(e => e.RequestDate);
            Map(e => e.DueDate);
            Map(e => e.Note);
            Map(e => e.IsDeleted);
            Map(e => e.DeletedReason);
            Map(e => e.Status);
            Map(e => e.SpecialNumber);
            Map(e => e.SerialNumber);
            Map(e => e.Priority);
            Map(e => e.Total);
            References(e => e.CostCenter, "CostCenter").Cascade.None();
            References(e => e.MaintenanceRequestProperty, "MaintenanceRequestProperty").Cascade.None();
            References(e => e.Customer, "Customer").Cascade.None();
            References(e => e.InsuranceCompany, "InsuranceCompany").Cascade.None();
            References(e => e.MaintenanceCompany, "MaintenanceCompany").Cascade.None();
            References(e => e.MaintenanceElement, "MaintenanceElement").Cascade.None();
            References(e => e.MaintenanceModel, "MaintenanceModel").Cascade.None();
            References(e => e.RealEstateUnit, "RealEstateUnit").Cascade.None();
            References(e => e.MaintenanceContract, "MaintenanceContract").Cascade.None();
            // Both collections are inverse with AllDeleteOrphan. Each child must reference this
            // request before flush, because its MaintenanceRequest column is NOT NULL. Children
            // removed from a list are deleted.
            HasMany(e => e.RequestKinds).KeyColumn("MaintenanceRequest").Inverse().Cascade.AllDeleteOrphan();
            HasMany(e => e.RequestItems).KeyColumn("MaintenanceRequest").Inverse().Cascade.AllDeleteOrphan();
            // Sender and receiver are plain references, so saving the request never saves the
            // representatives.
            References(e => e.Sender, "Sender").Cascade.None();
            References(e => e.Receiver, "Receiver").Cascade.None();
        }
    }

}
