/*
 * Describes a kind of manufacturing with a code, numbering fields, a default flag, an icon image
 * and three invoice property references, mapped as a cached NHibernate entity.
 */
namespace Data.VO.Store.Manufacturing
{
    using Data.Mapping;
    using System;
    using System.Linq;
    using System.Linq.Expressions;
    public class ManufacturingPropertyVO : AppBaseEntity
    {
        public virtual string Code { get; set; }
        public virtual int Number { get; set; }
        public virtual int AutoNumber { get; set; }
        public virtual int IdNumber { get; set; }
        public virtual bool IsDefault { get; set; }
        public virtual byte[] ImageIco { get; set; }
        public virtual InvoicePropertiesVO InvoiceSaleProperty { get; set; }
        public virtual InvoicePropertiesVO InvoicePurchaseProperty { get; set; }
        public virtual InvoicePropertiesVO SaleProperty { get; set; }
    }

    #region Mapping
    public class ManufacturingPropertyMap : EntityWithNameAndUserEditedMapping<ManufacturingPropertyVO>
    {
        public ManufacturingPropertyMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.Code).Index("ManufacturingProperty_Code");
            Map(e => e.Number);
            Map(e => e.AutoNumber);
            Map(e => e.IdNumber);
            Map(e => e.IsDefault);
            // Int32.MaxValue lets the icon bytes map to an unbounded binary column instead of a
            // fixed-size one.
            Map(e => e.ImageIco).Length(Int32.MaxValue);
            // Column names differ from property names here: InvoiceSaleProperty is stored in
            // InvoicePropertySale and InvoicePurchaseProperty in InvoicePropertyPurchase, so
            // queries on raw columns must use these names.
            References(e => e.InvoiceSaleProperty).Column("InvoicePropertySale").LazyLoad().Cascade.None();
            References(e => e.InvoicePurchaseProperty).Column("InvoicePropertyPurchase").LazyLoad().Cascade.None();
            References(e => e.SaleProperty).Column("SaleProperty").LazyLoad().Cascade.None();
        }
    }
    #endregion
}
