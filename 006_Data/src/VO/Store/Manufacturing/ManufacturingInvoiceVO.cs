/*
 * Links a manufacturing property to a sale invoice and a purchase invoice, and lists the sale
 * invoices that point back to it through their ManufacturingInvoiceId column. Its references load
 * lazily and never cascade saves or deletes.
 */
namespace Data.VO.Store.Manufacturing
{
    using Data.Mapping;
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    public class ManufacturingInvoiceVO : AppBaseEntity
    {
        public virtual string Code { get; set; }
        public virtual int Number { get; set; }
        public virtual ManufacturingPropertyVO ManufacturingProperty { get; set; }
        public virtual InvoiceVO SaleInvoice { get; set; }
        public virtual InvoiceVO PurchaseInvoice { get; set; }
        public virtual IList<InvoiceVO> SaleInvoices { get; set; } = new List<InvoiceVO>();
    }
    #region Mapping
    public class ManufacturingInvoiceMap : EntityWithUserEditedCreatedDateMapping<ManufacturingInvoiceVO>
    {
        public ManufacturingInvoiceMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.Code).Index("ManufacturingInvoice_Code");
            Map(e => e.Number);
            References(e => e.ManufacturingProperty).Column("ManufacturingProperty").LazyLoad().Cascade.None();
            References(e => e.SaleInvoice).Column("SaleInvoice").LazyLoad().Cascade.None();
            References(e => e.PurchaseInvoice).Column("PurchaseInvoice").LazyLoad().Cascade.None();
            // Inverse means this collection never writes ManufacturingInvoiceId, so adding to
            // SaleInvoices alone stores no link. Loading one instance's list also fetches, by
            // subselect, the lists of every instance loaded by the same query.
            HasMany(e => e.SaleInvoices).Cascade.None().Inverse().KeyColumn("ManufacturingInvoiceId").BatchSize(50).LazyLoad().Fetch.Subselect();

        }
    }
    #endregion
}
