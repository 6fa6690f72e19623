/*
 * Describes an item used at a maintenance job stage and maps it to its table. Each row must belong
 * to one job stage, and points to the item, store, tax and, once invoiced, the invoice line. None
 * of those references cascade, so saving the row writes only its own columns and link keys.
 * Quantity, price, net total, tax and the customer and insurance shares are stored as given;
 * nothing here derives one from another.
 */
using Data.Mapping;
using Data.VO.Accounts;
using Data.VO.Store;

namespace Data.VO.Maintenance
{
    /// <summary>An item used at a job stage, with who pays it and the invoice line it went to.</summary>
    public class MaintenanceStageItemVO : AppBaseEntity
    {
        public enum PaymentKinds { Customer, Insurance, Maintenance }

        /// <summary>
        /// Required by the mapping; the stage's item collection is inverse, so this reference is
        /// what writes the link to the stage.
        /// </summary>
        public virtual MaintenanceJobStageVO MaintenanceJobStage { get; set; }
        public virtual int ItemSequence { get; set; }
        public virtual ItemVO Item { get; set; }
        public virtual StoreVO Store { get; set; }
        public virtual decimal Quantity { get; set; }
        public virtual decimal ItemPrice { get; set; }
        public virtual decimal TotalNet { get; set; }
        public virtual PaymentKinds PaymentKind { get; set; }
        public virtual decimal CustomerAmount { get; set; }
        public virtual decimal InsuranceAmount { get; set; }
        public virtual InvoiceItemVO InvoiceItem { get; set; }
        /// <summary>Set once the item went to an invoice line; cleared when that invoice is deleted.</summary>
        public virtual bool IsInvoiced { get; set; }
        /// <summary>Only items marked to be invoiced go to the job's invoices.</summary>
        public virtual bool ToBeInvoiced { get; set; }
        public virtual TaxVO Tax { get; set; }
        public virtual decimal PercentageTax { get; set; }
        public virtual decimal TaxAmount { get; set; }
        public virtual decimal DiscountedMoney { get; set; }
    }

    public class MaintenanceStageItemMap : EntityWithIdMapping<MaintenanceStageItemVO>
    {
        public MaintenanceStageItemMap()
        {
            Map(e => e.ItemSequence);
            Map(e => e.Quantity);
            Map(e => e.ItemPrice);
            Map(e => e.TotalNet);
            Map(e => e.PaymentKind);
            Map(e => e.CustomerAmount);
            Map(e => e.InsuranceAmount);
            References(e => e.MaintenanceJobStage, "MaintenanceJobStage").Not.Nullable();
            References(e => e.Item, "Item").Cascade.None();
            References(e => e.Store, "Store").Cascade.None();
            // Not cascaded: the invoice line must be saved on its own before this row can point to
            // it.
            References(e => e.InvoiceItem, "InvoiceItem").Cascade.None();
            Map(e => e.IsInvoiced);
            Map(e => e.ToBeInvoiced);
            References(e => e.Tax, "Tax").Cascade.None();
            Map(e => e.PercentageTax);
            Map(e => e.TaxAmount);
            Map(e => e.DiscountedMoney);
        }
    }
}
