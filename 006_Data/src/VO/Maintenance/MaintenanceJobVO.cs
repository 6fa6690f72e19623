/*
 * Records one maintenance job and maps it: its kind, the request it came from, status and
 * priority, the parties involved, the item or unit being serviced, and the dates and notes of
 * receiving, checking and delivery. Detail lines, invoice links and voucher links are owned child
 * collections that save and delete with the job. Every other reference is a foreign key that
 * saving never cascades into. The Total fields have no Map call, so loading a job leaves them at
 * zero until a query fills them. StatusDescription and PriorityDescription turn the enums into
 * display text.
 */
using System;
using System.Collections.Generic;
using Data.DAO.Commons;
using Data.Mapping;
using Data.VO.Accounts;
using Data.VO.Accounts.Representative;
using Data.VO.RealEstate;
using Data.VO.Store;

namespace Data.VO.Maintenance
{
    /// <summary>The work done for a maintenance request: its detail lines by stage and the invoices raised for it.</summary>
    public class MaintenanceJobVO : AppBaseEntityWithCode
    {
        public enum Statuses { New, InProgress, Finished, Delivered, Canceled }

        public virtual MaintenanceJobPropertyVO MaintenanceJobProperty { get; set; }
        public virtual MaintenanceRequestVO MaintenanceRequest { get; set; }
        public virtual Statuses Status { get; set; }
        /// <summary>
        /// Not mapped; it is read anew from DataHelper on each access, so it follows Status.
        /// </summary>
        public virtual string StatusDescription => DataHelper.GetDescriptionResource(Status);
        public virtual MaintenanceRequestVO.Priorities Priority { get; set; }
        public virtual string PriorityDescription => DataHelper.GetDescriptionResource(Priority);
        /// <summary>
        /// Optional, as are the expected delivery and delivery dates; ReceivedDate instead defaults
        /// to the moment the object is created.
        /// </summary>
        public virtual DateTime? DueDate { get; set; }
        public virtual string Note { get; set; }
        public virtual string SpecialNumber { get; set; }
        /// <summary>
        /// Deletion is recorded as a mapped flag and reason on the job itself.
        /// </summary>
        public virtual bool IsDeleted { get; set; }
        public virtual string DeletedReason { get; set; }
        public virtual CostCenterVO CostCenter { get; set; }
        /// <summary>
        /// Customer, insurer and maintenance company are three separate CustomerSupplierVO
        /// references, each a nullable foreign key.
        /// </summary>
        public virtual CustomerSupplierVO Customer { get; set; }
        public virtual CustomerSupplierVO InsuranceCompany { get; set; }
        public virtual CustomerSupplierVO MaintenanceCompany { get; set; }
        public virtual MaintenanceModuleVO MaintenanceElement { get; set; }
        public virtual MaintenanceModuleVO MaintenanceModel { get; set; }
        public virtual RealEstateUnitVO RealEstateUnit { get; set; }
        public virtual RepresentativeVO Sender { get; set; }
        public virtual RepresentativeVO Receiver { get; set; }
        /// <summary>
        /// The three lists start empty, so a new job can gather lines, invoice links and voucher
        /// links before it is first saved.
        /// </summary>
        public virtual IList<MaintenanceJobDetailsVO> MaintenanceJobDetails { get; set; } = new List<MaintenanceJobDetailsVO>();
        public virtual IList<MaintenanceJobInvoiceVO> MaintenanceJobInvoices { get; set; } = new List<MaintenanceJobInvoiceVO>();
        public virtual IList<MaintenanceJobVoucherVO> MaintenanceJobVouchers { get; set; } = new List<MaintenanceJobVoucherVO>();
        // The stages of the job screen: received, checked, delivered.
        public virtual DateTime ReceivedDate { get; set; } = DateTime.Now;
        public virtual decimal Mileage { get; set; }
        public virtual decimal MaintenanceAmount { get; set; }
        public virtual bool ClientProvidesParts { get; set; }
        public virtual ItemAttributeVO ItemColor { get; set; }
        public virtual ItemAttributeVO ItemSize { get; set; }
        public virtual RepresentativeVO Representative { get; set; }
        public virtual DateTime? ExpectedDeliveryDate { get; set; }
        public virtual string CheckingNote { get; set; }
        public virtual DateTime? DeliveryDate { get; set; }
        public virtual string DeliveryNote { get; set; }
        // Totals that the job list fills from its query.
        public virtual decimal TotalNet { get; set; }
        /// <summary>
        /// Like TotalNet, these have no Map call, so loading or saving a job neither reads nor
        /// writes them.
        /// </summary>
        public virtual decimal TotalNetInvoiced { get; set; }
        public virtual decimal TotalNetNotInvoiced { get; set; }
        public virtual decimal TotalReceipt { get; set; }
        public virtual decimal TotalBalance { get; set; }
        public virtual decimal TotalInvoiceBalance { get; set; }
    }

    public class MaintenanceJobMap : EntityWithNameAndUserEditedCreatedDateMapping<MaintenanceJobVO>
    {
        public MaintenanceJobMap()
        {
            // Code is indexed for lookups by code; Number carries no unique constraint here.
            Map(e => e.Code).Index("MaintenanceJob_Code");
            Map(e => e.Number);
            Map(e => e.Status);
            Map(e => e.Priority);
            Map(e => e.DueDate);
            Map(e => e.Note);
            Map(e => e.SpecialNumber);
            Map(e => e.IsDeleted);
            Map(e => e.DeletedReason);
            Map(e => e.ReceivedDate);
            Map(e => e.Mileage);
            Map(e => e.MaintenanceAmount);
            Map(e => e.ClientProvidesParts);
            Map(e => e.ExpectedDeliveryDate);
            Map(e => e.CheckingNote);
            Map(e => e.DeliveryDate);
            Map(e => e.DeliveryNote);
            References(e => e.ItemColor, "ItemColor").Cascade.None();
            References(e => e.ItemSize, "ItemSize").Cascade.None();
            References(e => e.Representative, "Representative").Cascade.None();
            // None of the references cascade: saving a job writes only their keys, so each
            // referenced record must already be saved.
            References(e => e.MaintenanceJobProperty, "MaintenanceJobProperty").Cascade.None();
            References(e => e.MaintenanceRequest, "MaintenanceRequest").Cascade.None();
            References(e => e.CostCenter, "CostCenter").Cascade.None();
            References(e => e.Customer, "Customer").Cascade.None();
            References(e => e.InsuranceCompany, "InsuranceCompany").Cascade.None();
            References(e => e.MaintenanceCompany, "MaintenanceCompany").Cascade.None();
            References(e => e.MaintenanceElement, "MaintenanceElement").Cascade.None();
            References(e => e.MaintenanceModel, "MaintenanceModel").Cascade.None();
            References(e => e.RealEstateUnit, "RealEstateUnit").Cascade.None();
            References(e => e.Sender, "Sender").Cascade.None();
            References(e => e.Receiver, "Receiver").Cascade.None();
            // Each collection is inverse, so each child's MaintenanceJob reference writes the key.
            // Removing a child from the list deletes it, and deleting the job deletes all its
            // children. With no lazy-load setting, the list loads on first access.
            HasMany(e => e.MaintenanceJobDetails).KeyColumn("MaintenanceJob").Inverse().Cascade.AllDeleteOrphan();
            HasMany(e => e.MaintenanceJobInvoices).KeyColumn("MaintenanceJob").Inverse().Cascade.AllDeleteOrphan();
            HasMany(e => e.MaintenanceJobVouchers).KeyColumn("MaintenanceJob").Inverse().Cascade.AllDeleteOrphan();
        }
    }
}
