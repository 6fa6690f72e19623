/*
 * Audited entity for one serial-numbered unit of an item. It is linked to the invoice line that
 * brought it in, an optional colour and size, and the invoice line that sent it out. Its display
 * name is the serial number. Purchase and sale prices come from the linked invoice lines when
 * those lines are present; otherwise they come from stored fields. Profit is computed from those
 * two prices.
 */
using Data.Mapping;
using Data.VO.Resources;
using NHibernate.Envers.Configuration.Attributes;
using System.Xml.Serialization;

namespace Data.VO.Store
{
    /// <summary>
    /// الرمز التسلسلى
    /// </summary>
    [Audited]
    public class ItemSerialNumberVO : AppBaseEntity
    {
        /// <summary>
        /// Filter choices for listing serial numbers. They are not stored on the entity. Each label
        /// is read from LocalResources.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum Statuses
        {
            [DescriptionResourceKey("TemplateVO_Kinds_All")]
            All,
            [DescriptionResourceKey("ItemSerialNumberVO_Statuses_AvailableOnly")]
            AvailableOnly,
            [DescriptionResourceKey("ItemSerialNumberVO_Statuses_Sold")]
            Sold,
        }

        private decimal _itemPurchasePrice;

        private decimal _itemSalePrice;

        /// <summary>
        /// The getter ignores the base value and returns SerialNumber. A name assigned through the
        /// setter goes to the base property and is not read back here.
        /// </summary>
        public override string LocalName
        {
            get
            {
                return SerialNumber;
            }

            set
            {
                base.LocalName = value;
            }
        }

        /// <summary>
        /// الرقم التسلسلي
        /// </summary>
        public virtual string SerialNumber { get; set; }

        /// <summary>
        /// For example, an incoming line priced 80 gives 80 whatever was set. With no incoming
        /// line, the getter returns the stored field, which is 0 unless it was set.
        /// </summary>
        public virtual decimal ItemPurchasePrice
        {
            get
            {
                if (InvoiceItemIn != null)
                {
                    return InvoiceItemIn.ItemPrice;
                }
                return _itemPurchasePrice;
            }
            set
            {
                _itemPurchasePrice = value;
            }
        }

        /// <summary>
        /// Works the same way as the purchase price, but uses the outgoing line. A unit not yet
        /// sold has no outgoing line, so it reports the stored field.
        /// </summary>
        public virtual decimal ItemSalePrice
        {
            get
            {
                if (InvoiceItemOut != null)
                {
                    return InvoiceItemOut.ItemPrice;
                }
                return _itemSalePrice;
            }
            set
            {
                _itemSalePrice = value;
            }
        }

        /// <summary>
        /// For example, sale 100 minus purchase 80 gives 20. An unsold unit whose stored sale price
        /// is 0 gives -80.
        /// </summary>
        public virtual decimal ItemProfit => ItemSalePrice - ItemPurchasePrice;

        /// <summary>
        /// Set to the local clock time when the object is constructed. A value loaded or assigned
        /// afterwards replaces it.
        /// </summary>
        public virtual DateTime ManufacturingDate { get; set; } = DateTime.Now;

        public virtual string Note { get; set; }

        public virtual string Reference { get; set; }

        /// <summary>
        /// الصنف
        /// </summary>
        public virtual ItemVO Item { get; set; }

        /// <summary>
        /// صنف الفاتورة اللوارد 
        /// </summary>
        public virtual InvoiceItemVO InvoiceItemIn { get; set; }

        /// <summary>
        /// لون السلعة اللواردة
        /// </summary>
        public virtual ItemAttributeVO ItemColorIn { get; set; }

        /// <summary>
        /// حجم السلعة اللواردة
        /// </summary>
        public virtual ItemAttributeVO ItemSizeIn { get; set; }

        /// <summary>
        /// صنف الفاتورة الصادر 
        /// </summary>
        public virtual InvoiceItemVO InvoiceItemOut { get; set; }
    }
}
