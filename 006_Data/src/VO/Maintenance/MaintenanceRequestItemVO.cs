/*
 * Defines one audited line of a maintenance request and its mapping. Each line records the item,
 * store, quantity, price, discount, tax and the split between customer and insurer. TotalGross and
 * TotalNet are computed in their getters. TaxAmount is recomputed only while an item is set.
 * Because these derived values are also mapped, each save writes the freshly computed numbers, and
 * values read back from the database are not what the getters return.
 */
using Data.DAO.Commons;
using Data.Mapping;
using Data.VO.Accounts;
using Data.VO.Store;
using Data.VO.Resources;
using NHibernate.Envers.Configuration.Attributes;
using System;

namespace Data.VO.Maintenance
{
    [Audited]
    public class MaintenanceRequestItemVO : AppBaseEntity
    {
        /// <summary>
        /// This holds the last tax amount, either computed or assigned, and TaxAmount falls back to
        /// it when no item is set.
        /// </summary>
        private decimal _taxAmount;
        private decimal _totalNet;
        /// <summary>
        /// These values say who pays for the line, and their display names come from
        /// LocalResources.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum PaymentKinds
        {
            [DescriptionResourceKey("CustomerSupplierVO_Customer")]
            Customer,
            [DescriptionResourceKey("PaymentKinds_InsuranceCompany")]
            InsuranceCompany,
            [DescriptionResourceKey("PaymentKinds_Sharing")]
            Sharing,

        }
        public virtual int ItemSequence { get; set; }
        public virtual decimal Quantity { get; set; }
        public virtual decimal ItemPrice { get; set; }
        /// <summary>
        /// Only DiscountedMoney enters the totals below; the Discount text is stored as given.
        /// </summary>
        public virtual string Discount { get; set; }
        public virtual decimal DiscountedMoney { get; set; }
        public virtual string CustomerAmountInput { get; set; }
        public virtual decimal CustomerAmount { get; set; }
        public virtual string InsuranceAmountInput { get; set; }
        public virtual decimal InsuranceAmount { get; set; }
        public virtual decimal PercentageTax { get; set; }
        public virtual decimal TaxAmount
        {
            get
            {
                // With an item whose Id is not empty, tax is recomputed on every read and
                // overwrites any assigned value. For example, price 50 × quantity 4 gives gross
                // 200, discount 20 and 15 percent tax, so (200 − 20) × 15 / 100 = 27.
                if (Item != null && Item.Id != Guid.Empty)
                {
                    _taxAmount = ((TotalGross - DiscountedMoney) * PercentageTax / 100);
                    return _taxAmount;
                }

                return _taxAmount;
            }

            set
            {
                _taxAmount = value;
            }
        }
        public virtual decimal TotalGross
        {
            get
            {
                // The setter discards its value, so a loaded TotalGross column is ignored and
                // price × quantity is always returned.
                return ItemPrice * Quantity;
            }

            set
            {
            }
        }
        public virtual decimal TotalNet
        {
            get
            {
                // For the example above, 200 + 27 − 20 = 207. The getter never reads _totalNet, so
                // an assigned value does not change the result.
                return (TotalGross + TaxAmount - DiscountedMoney);
            }

            set
            {
                _totalNet = value;
            }
        }
        /// <summary>
        /// This value is not mapped and is derived on each read, for example 200 − 20 = 180.
        /// </summary>
        public virtual decimal TotalNetExcludingTax => TotalGross - DiscountedMoney;
        public virtual bool IsInvoiced { get; set; }
        public virtual string Note { get; set; }
        public virtual PaymentKinds PaymentKind { get; set; }
        public virtual ItemVO Item { get; set; }
        public virtual StoreVO Store { get; set; }
        public virtual MaintenanceRequestVO MaintenanceRequest { get; set; }
        public virtual TaxVO Tax { get; set; }
    }
    public class MaintenanceRequestItemMap : EntityWithUserEditedMapping<MaintenanceRequestItemVO>
    {
        public MaintenanceRequestItemMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.ItemSequence);
            Map(e => e.Quantity);
            Map(e => e.ItemPrice);
            Map(e => e.Discount);
            Map(e => e.DiscountedMoney);
            // These columns receive the computed values at flush, which keeps the stored totals in
            // line with price, quantity, discount and tax.
            Map(e => e.TotalGross);
            Map(e => e.TotalNet);
            Map(e => e.Note);
            Map(e => e.IsInvoiced);
            Map(e => e.PaymentKind);
            Map(e => e.CustomerAmountInput);
            Map(e => e.CustomerAmount);
            Map(e => e.InsuranceAmountInput);
            Map(e => e.InsuranceAmount);
            Map(e => e.TaxAmount);
            Map(e => e.PercentageTax);
            References(x => x.Item, "Item").Cascade.None();
            References(x => x.Store, "Store").Cascade.None();
            // Each line must reference its request, because the column is NOT NULL.
            References(x => x.MaintenanceRequest, "MaintenanceRequest").Cascade.None().Not.Nullable();
            // Tax is loaded eagerly with an outer join in the same query as the line.
            References(x => x.Tax, "Tax").Cascade.None().Not.LazyLoad().Fetch.Join();
        }
    }
}
