/*
 * Builds invoice lines from an Excel data table, turns flat report rows into invoice item objects
 * with their order sources, and works out the unit price for an invoice or order line. Pricing
 * tries up to three sources in turn: the customer's price policy, the item card, and the invoice
 * or order property's price policy. GetItemPrice sets that order and decides when a result ends
 * the search. The customer-card and property lookups multiply a base-unit price by the chosen
 * unit's conversion rate, except for policies whose prices are already kept per unit. Database
 * reads go through the shared _dao and daoItem fields and through DAO objects created per call.
 */
using Data.VO.Store;
using Data.VO.Accounts;
using Data;
using Data.DAO.Store;
using Data.DAO.Settings;
using System;
using Data.VO.Store.StockTransfer;
using NHibernate;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Data.SqlClient;
using NHibernate.Transform;
using System.Collections;
using System.Linq;
using Data.VO.Commons;
using System.Data;

namespace Business.Store
{
    public partial class InvoiceBE
    {
        /// <summary>
        /// Adds one invoice line for each row whose Code matches an item code or, failing that, an
        /// item unit barcode, and skips rows that match neither. Rows need Code, Quantity and
        /// ItemPrice columns. The two numbers go through Convert.ToDecimal, so a blank or
        /// non-numeric cell throws. A null table returns an empty string and adds nothing.
        /// </summary>
        public async Task<string> ImportFromExcel(InvoiceVO invoice, DataTable dataTable, StoreVO store)
        {
            if (dataTable == null)
            {
                return "";
            }
            var daoItemUnit = new ItemUnitDAO();
            int index = 0;
            foreach (DataRow dr in dataTable.Rows)
            {
                InvoiceItemVO invoiceItem = new InvoiceItemVO();
                invoiceItem.Item = await daoItem.GetItemByCode(dr["Code"].ToString());
                if (invoiceItem.Item == null)
                {
                    // When the code is a unit barcode, the line uses the unit that owns that
                    // barcode. First is used because the lookup just found the item through that
                    // same barcode.
                    invoiceItem.Item = await daoItemUnit.GetByItemUnitBarCode(dr["Code"].ToString());
                    if (invoiceItem.Item == null)
                    {
                        continue;
                    }

                    invoiceItem.Unit = invoiceItem.Item.Units.First(o => o.BarCode == dr["Code"].ToString()).Unit;
                }
                // Lines found by item code have no unit yet, so they get the item's base unit, the
                // one with a conversion rate of 1. First throws if the item has no such unit.
                if (invoiceItem.Unit == null)
                {
                    invoiceItem.Unit = invoiceItem.Item.Units.First(o => o.ConversionRate == 1).Unit;
                }
                invoiceItem.Store = store;
                invoiceItem.Quantity = Convert.ToDecimal(dr["Quantity"]);
                invoiceItem.ItemPrice = Convert.ToDecimal(dr["ItemPrice"]);
                // Inserting at a rising index puts imported lines at the top of the invoice, in
                // sheet order and ahead of existing lines. With two existing lines, the first
                // imported row lands at 0, the next at 1, and the old lines shift to 2 and 3.
                invoice.InvoiceItems.Insert(index++, invoiceItem);
            }
            return $"{dataTable.Rows.Count} have been imported";
        }
        /// <summary>
        /// Runs the filtered invoice and order query and turns each untyped row into an
        /// InvoiceItemVO tree. Each tree holds only the fields the report shows. A null query
        /// result gives an empty list, not null.
        /// </summary>
        public async Task<IList<InvoiceItemVO>> GetInvoiceOrderReport(DateTime fromDate, DateTime toDate,
            IList<Guid> itemIds, Guid? store, Guid? itemGroup, Guid? itemClass, InvoiceVO.Kinds? invoiceKind,
            BranchVO branch, Guid? currency, CostCenterVO costCenter, String clientName, String bookNumber,
            String document, String note, IList<Guid> userIds, InvoicePropertiesVO invoiceProperty,
            OrderVO.OrderTypes? orderType, OrderVO.Statuses? orderStatus)
        {
            var list = await _dao.GetInvoiceOrderReport(fromDate, toDate, itemIds, store, itemGroup, itemClass,
                invoiceKind, branch, currency, costCenter, clientName, bookNumber, document, note, userIds,
                invoiceProperty, orderType, orderStatus);
            IList<InvoiceItemVO> invoiceList = new List<InvoiceItemVO>();
            if (list == null)
            {
                return invoiceList;
            }
            Byte dtoIndex = 0;
            foreach (object[] dto in list)
            {
                // The cursor restarts for each row because columns are read strictly by position.
                // Columns 0 to 5 are the line's id and amounts, 6 to 8 the item, 9 to 14 the
                // invoice and its customer, 15 to 24 the store, group, unit, colour and size
                // names, and 25 onward the optional order data. Any change to the query's column
                // order needs the same change here.
                dtoIndex = 0;
                InvoiceItemVO invoiceItem = new InvoiceItemVO()
                {
                    Id = (Guid)dto[dtoIndex++],
                    ItemPrice = Convert.ToDecimal(dto[dtoIndex++]),
                    DiscountedMoney = Convert.ToDecimal(dto[dtoIndex++]),
                    Quantity = Convert.ToDecimal(dto[dtoIndex++]),
                    TaxAmount = Convert.ToDecimal(dto[dtoIndex++]),
                    Total = Convert.ToDecimal(dto[dtoIndex++]),
                    Item = new ItemVO
                    {
                        LocalName = Convert.ToString(dto[dtoIndex++]),
                        EnglishName = Convert.ToString(dto[dtoIndex++]),
                        Code = Convert.ToString(dto[dtoIndex++]),
                    },
                    Invoice = new InvoiceVO
                    {
                        Id = (Guid)dto[dtoIndex++],
                        Code = Convert.ToString(dto[dtoIndex++]),
                        InvoiceDate = Convert.ToDateTime(dto[dtoIndex++]),
                        Kind = (InvoiceVO.Kinds)dto[dtoIndex++],
                        CustomerSupplier = new CustomerSupplierVO
                        {
                            LocalName = Convert.ToString(dto[dtoIndex++]),
                            EnglishName = Convert.ToString(dto[dtoIndex++]),
                        }
                    },
                    Store = new StoreVO
                    {
                        LocalName = Convert.ToString(dto[dtoIndex++]),
                        EnglishName = Convert.ToString(dto[dtoIndex++]),
                    }
                };
                invoiceItem.Item.ItemGroup = new StoreVO
                {
                    LocalName = Convert.ToString(dto[dtoIndex++]),
                    EnglishName = Convert.ToString(dto[dtoIndex++]),
                };
                invoiceItem.Unit = new ItemAttributeVO
                {
                    LocalName = Convert.ToString(dto[dtoIndex++]),
                    EnglishName = Convert.ToString(dto[dtoIndex++]),
                };
                invoiceItem.ItemColor = new ItemAttributeVO
                {
                    LocalName = Convert.ToString(dto[dtoIndex++]),
                    EnglishName = Convert.ToString(dto[dtoIndex++]),
                };
                invoiceItem.ItemSize = new ItemAttributeVO
                {
                    LocalName = Convert.ToString(dto[dtoIndex++]),
                    EnglishName = Convert.ToString(dto[dtoIndex++]),
                };
                // Column 25 tells whether the line came from an order. When it is null the order
                // columns are not read, so OrderItemSource stays null. When it is present, columns
                // 25 to 28 are the order item's quantities and price, and 29 to 34 are the order
                // header.
                if (dto[dtoIndex] != null)
                {
                    invoiceItem.OrderItemSource = new OrderItemVO
                    {
                        Quantity = Convert.ToDecimal(dto[dtoIndex++]),
                        QuantityDelivered = Convert.ToDecimal(dto[dtoIndex++]),
                        QuantityLeft = Convert.ToDecimal(dto[dtoIndex++]),
                        ItemPrice = Convert.ToDecimal(dto[dtoIndex++]),
                    };
                    invoiceItem.OrderItemSource.OrderParent = new OrderVO
                    {
                        Id = (Guid)dto[dtoIndex++],
                        Code = Convert.ToString(dto[dtoIndex++]),
                        OrderDate = Convert.ToDateTime(dto[dtoIndex++]),
                        Kind = (OrderVO.Kinds)dto[dtoIndex++],
                        OrderType = (OrderVO.OrderTypes)dto[dtoIndex++],
                        Status = (OrderVO.Statuses)dto[dtoIndex++],
                    };
                }
                invoiceList.Add(invoiceItem);
            }
            return invoiceList;
        }
        /// <summary>
        /// Resolves a line price by trying the customer card, then the item card, then the invoice
        /// property's price policy. The IsSkipPricePolicyIfPriorityZero setting decides what a zero
        /// means. When it is off, a zero from the first stage that runs is final; when it is on,
        /// the search moves to the next stage. A negative price passes neither check, so it also
        /// moves on.
        /// </summary>
        public async Task<decimal> GetItemPrice(InvoiceVO invoice, ItemVO item, ItemAttributeVO secondaryUnit = null, bool isWholesalePrice = false, OrderVO order = null, StockTransferPropertyVO stockTransferProperty = null)
        {
            // The wholesale flag overrides every policy and does not read the invoice.
            if (isWholesalePrice)
            {
                return item.WholesalePrice;
            }
            // An order or a stock transfer replaces the invoice argument with a new invoice built
            // only for pricing. A Demand order prices as a sale and any other order type as a
            // purchase, using the order's customer and price policy. The caller's invoice object
            // is not modified.
            if (order != null)
            {
                invoice = new InvoiceVO();
                invoice.Kind = order.OrderType == OrderVO.OrderTypes.Demand ? InvoiceVO.Kinds.Sale : InvoiceVO.Kinds.Purchase;
                invoice.CustomerSupplier = order.CustomerSupplier;
                invoice.InvoiceProperty = new InvoicePropertiesVO();
                invoice.InvoiceProperty.PricePolicy = order.OrderProperty.PricePolicy;
            }
            else if (stockTransferProperty != null)
            {
                // A stock transfer prices as a purchase with no customer, so the customer-card
                // stage is skipped and only the transfer's price policy counts.
                invoice = new InvoiceVO();
                invoice.Kind = InvoiceVO.Kinds.Purchase;
                invoice.InvoiceProperty = new InvoicePropertiesVO();
                invoice.InvoiceProperty.PricePolicy = stockTransferProperty.PricePolicy;
            }
            var skipPricePolicyIfPriorityIsZero = await new ItemSettingDAO().IsSkipPricePolicyIfPriorityZero();
            decimal price = 0;
            // Example: with the setting off, if the customer card yields 0 the method returns 0 at
            // once. With the setting on, the same zero falls through to the item card.
            if (invoice.CustomerSupplier != null && invoice.CustomerSupplier.PricePolicy != CustomerSupplierVO.PricePolicies.None)
            {
                price = await GetitemPriceFromCustomerCard(invoice.Kind, invoice.CustomerSupplier, item, secondaryUnit);
                if (!skipPricePolicyIfPriorityIsZero && price == 0)
                {
                    return 0;
                }
                if (price > 0)
                {
                    return price;
                }
            }


            // Items on the SpecialPrice policy and VanSaleOrder invoices skip the item card and go
            // straight to the invoice property. Within this stage, an item-card zero is retried
            // against the invoice property before the zero rule applies.
            if (item.SalePricePolicy != ItemVO.SalePricePolicies.SpecialPrice && invoice.Kind != InvoiceVO.Kinds.VanSaleOrder)
            {
               price = GetitemPriceFromItemCard(invoice.Kind, item, secondaryUnit, invoice);
                
                if (price == 0)
                {
                    price = await GetitemPriceFromInvoiceProperty(invoice.InvoiceProperty.PricePolicy, invoice.Kind, item, secondaryUnit);
                }
                if (!skipPricePolicyIfPriorityIsZero && price == 0)
                {
                    return 0;
                }
                if (price > 0)
                {
                    return price;
                }
            }
            // Reached when the item-card stage is skipped, when it ended at zero with the setting
            // on, or when it gave a negative price. This can repeat a property lookup already
            // made, and its result is returned as it is, zero included.
            price = await GetitemPriceFromInvoiceProperty(invoice.InvoiceProperty.PricePolicy, invoice.Kind, item, secondaryUnit);
            return price;
        }
        /// <summary>
        /// Turns a price into the price for a chosen unit. With a unit and a positive price,
        /// Purchase kinds take the unit's purchase price and otherwise fall back to its sale price.
        /// If both are zero, the given price is kept. With a unit and a zero price, the result is
        /// the unit's sale price or the item's price times the rate. With no unit, or a negative
        /// price, the price comes back unchanged.
        /// </summary>
        private decimal getItemUnitPrice(InvoiceVO.Kinds kind, ItemVO item, ItemAttributeVO secondaryUnit, decimal price)
        {
            if (secondaryUnit != null && price > 0)
            {
                // First requires the unit to be among the item's units here, unlike the
                // FirstOrDefault lookup in the zero-price branch.
                var itemUnit = item.Units.First(o => o.Unit != null && o.Unit.Id == secondaryUnit.Id);
                if (itemUnit.PurchasePrice > 0 && kind == InvoiceVO.Kinds.Purchase)
                {
                    return itemUnit.PurchasePrice;
                }
                if (itemUnit.SalePrice > 0)
                {
                    return itemUnit.SalePrice;
                }
            }
            else if (secondaryUnit != null && price == 0)
            {
                // The unit is matched by its id among the item's units.
                var defaultItemUnit = item.Units.FirstOrDefault(o => o.Unit != null && o.Unit.Id == secondaryUnit.Id);
                if (defaultItemUnit == null || defaultItemUnit.SalePrice == 0)
                {
                    // Without a matching unit, the rate is 1, so the item's own price is
                    // returned unscaled.
                    var conversionRate = defaultItemUnit != null ? defaultItemUnit.ConversionRate : 1;
                    if (kind == InvoiceVO.Kinds.Purchase)
                    {
                        // Example: an item purchase price of 4 and a unit with rate 12 and no sale
                        // price give 48.
                        price = item.PurchasePrice * conversionRate;
                    }
                    else
                    {
                        price = item.SalePrice * conversionRate;
                    }
                    return price;
                }
                return defaultItemUnit.SalePrice;
            }
            return price;
        }
        /// <summary>
        /// Resolves an order price without the zero-skipping setting. The customer card's result is
        /// returned as it is, zero included. The item card handles any item not on the SpecialPrice
        /// policy, so only SpecialPrice items reach the order property's policy.
        /// </summary>
        public async Task<decimal> GetItemPriceForOrder(OrderVO order, ItemVO item, ItemAttributeVO secondaryUnit, bool isWholesalePrice)
        {
            if (isWholesalePrice)
            {
                return item.WholesalePrice;
            }
            InvoiceVO.Kinds kind = order.OrderType == OrderVO.OrderTypes.Demand ? InvoiceVO.Kinds.Sale : InvoiceVO.Kinds.Purchase;
            if (order.CustomerSupplier != null && order.CustomerSupplier.PricePolicy != CustomerSupplierVO.PricePolicies.None)
            {
                return await GetitemPriceFromCustomerCard(kind, order.CustomerSupplier, item, secondaryUnit);
            }
            if (item.SalePricePolicy != ItemVO.SalePricePolicies.SpecialPrice)
            {
                return GetitemPriceFromItemCard(kind, item, secondaryUnit);
            }
            return await GetitemPriceFromInvoiceProperty(order.OrderProperty.PricePolicy, kind, item, secondaryUnit);
        }
        /// <summary>
        /// Prices an item from an invoice or order property's price policy. Policies not listed,
        /// such as None, leave the price at 0. LatestPrice reads the last entry price for this
        /// invoice kind through the DAO. The SalePrice and PurchasePrice helpers write into price
        /// through its ref parameter.
        /// </summary>
        private async Task<decimal> GetitemPriceFromInvoiceProperty(CustomerSupplierVO.PricePolicies pricePolicy, InvoiceVO.Kinds kind, ItemVO item, ItemAttributeVO secondaryUnit)
        {
            bool ignoreConventionRate = false;
            decimal price = 0;
            switch (pricePolicy)
            {
                case CustomerSupplierVO.PricePolicies.FromItemCard:
                    price = GetitemPriceFromItemCard(kind, item, secondaryUnit);
                    ignoreConventionRate = true;
                    break;
                case CustomerSupplierVO.PricePolicies.LatestPrice:
                    price = await _dao.GetLastEntryPrice(kind, item);
                    break;
                case CustomerSupplierVO.PricePolicies.CostPrice:
                    price = item.CostPrice;
                    break;
                case CustomerSupplierVO.PricePolicies.SalePrice:
                    getItemSalePrice(item, secondaryUnit, ref price);
                    ignoreConventionRate = true;
                    break;
                case CustomerSupplierVO.PricePolicies.PurchasePrice:
                    getItemPurchasePrice(item, secondaryUnit, ref price);
                    break;
                case CustomerSupplierVO.PricePolicies.WholesalePrice:
                    price = item.WholesalePrice;
                    ignoreConventionRate = true;
                    break;
                case CustomerSupplierVO.PricePolicies.WholesalePriceHalf:
                    price = item.WholesalePriceHalf;
                    break;
                case CustomerSupplierVO.PricePolicies.LastEntryPrice:
                    price = item.LastEntryPrice;
                    break;
                case CustomerSupplierVO.PricePolicies.SpecialPrice:
                    price = item.SpecialPrice;
                    break;
                case CustomerSupplierVO.PricePolicies.Average:
                    price = item.AveragePrice;
                    break;
            }

            //do not use conversion rate for because SalePrice, PurchasePrice, SpecialPrice for each unit is filled in the item card
            if (!ignoreConventionRate && secondaryUnit != null)
            {
                // FromItemCard, SalePrice and WholesalePrice skip this step. Every other policy
                // treats its price as per base unit and multiplies it by the unit's rate, so a
                // cost price of 5 with a rate-6 unit gives 30. A unit not found on the item leaves
                // the price unscaled.
                var itemUnit = item.Units.FirstOrDefault(o => o.Unit != null && o.Unit.Id == secondaryUnit.Id);
                if (itemUnit != null)
                {
                    price = itemUnit.ConversionRate * price;
                }
            }

            return price;
        }
        /// <summary>
        /// Prices an item from the customer's own price policy. Unlike the property path, the
        /// SalePrice and WholesalePrice policies here read the item's fields directly and are
        /// scaled by the unit rate below. FromItemCard is not scaled.
        /// </summary>
        private async Task<decimal> GetitemPriceFromCustomerCard(InvoiceVO.Kinds kind, CustomerSupplierVO customerSupplier, ItemVO item, ItemAttributeVO secondaryUnit)
        {
            bool ignoreConventionRate = false;
            decimal price = 0;
            if (customerSupplier.PricePolicy == CustomerSupplierVO.PricePolicies.FromItemCard)
            {
                price = GetitemPriceFromItemCard(kind, item, secondaryUnit);
                ignoreConventionRate = true;
            }
            else if (customerSupplier.PricePolicy == CustomerSupplierVO.PricePolicies.LatestPrice)
            {
                price = await _dao.GetLastSalePrice(customerSupplier, item);
            }
            else if (customerSupplier.PricePolicy == CustomerSupplierVO.PricePolicies.CostPrice)
            {
                price = item.CostPrice;
            }
            else if (customerSupplier.PricePolicy == CustomerSupplierVO.PricePolicies.SalePrice)
            {
                price = item.SalePrice;
            }
            else if (customerSupplier.PricePolicy == CustomerSupplierVO.PricePolicies.WholesalePrice)
            {
                price = item.WholesalePrice;
            }
            else if (customerSupplier.PricePolicy == CustomerSupplierVO.PricePolicies.WholesalePriceHalf)
            {
                price = item.WholesalePriceHalf;
            }
            else if (customerSupplier.PricePolicy == CustomerSupplierVO.PricePolicies.LastEntryPrice)
            {
                price = item.LastEntryPrice;
            }
            else if (customerSupplier.PricePolicy == CustomerSupplierVO.PricePolicies.PurchasePrice)
            {
                price = item.PurchasePrice;
            }
            else
            {
                // Any remaining policy uses the customer's special price. For Sale invoices it
                // comes from the DAO for this customer, item and unit, falling back to the item's
                // SpecialPrice. For Purchase and ReturnSale it comes only from the DAO, and other
                // kinds keep 0. With a unit, the DAO price is taken as already per unit, so it is
                // not scaled.
                if (kind == InvoiceVO.Kinds.Sale || kind == InvoiceVO.Kinds.Sale || kind == InvoiceVO.Kinds.Sale)
                {
                    price = await _dao.GetSpecialSalePrice(customerSupplier, item, secondaryUnit);
                    if (price == 0)
                    {
                        price = item.SpecialPrice;
                    }
                    if(secondaryUnit != null)
                    {
                        ignoreConventionRate = true;
                    }
                }
                else if (kind == InvoiceVO.Kinds.Purchase || kind == InvoiceVO.Kinds.Purchase || kind == InvoiceVO.Kinds.ReturnSale)
                {
                    price = await _dao.GetSpecialPurchasePrice(customerSupplier, item, secondaryUnit);
                    if (secondaryUnit != null)
                    {
                        ignoreConventionRate = true;
                    }
                }
                // A zero special price falls back to the customer's SpecialPriceNotDefinedPolicy,
                // and any other setting leaves 0. The LatestPrice fallback keeps the flag set
                // above, so for Sale, Purchase or ReturnSale lines with a unit it also stays
                // unscaled.
                if (price == 0)
                {
                    if (customerSupplier.SpecialPriceNotDefinedPolicy == CustomerSupplierVO.SpecialPriceNotDefinedPolicies.FromItemCard)
                    {
                        price = GetitemPriceFromItemCard(kind, item, secondaryUnit);
                        ignoreConventionRate = true;
                    }
                    else if (customerSupplier.SpecialPriceNotDefinedPolicy == CustomerSupplierVO.SpecialPriceNotDefinedPolicies.LatestPrice)
                    {
                        price = await _dao.GetLastSalePrice(customerSupplier, item);
                    }
                }
            }

            // Example: a customer on CostPrice, an item cost of 2.5 and a unit of rate 10 give 25.
            if (!ignoreConventionRate && secondaryUnit != null)
            {
                //do not use conversion rate for because SalePrice, PurchasePrice, SpecialPrice for each unit is filled in the item card
                var itemUnit = item.Units.FirstOrDefault(o => o.Unit != null && o.Unit.Id == secondaryUnit.Id);
                if (itemUnit != null)
                {
                    price = price * itemUnit.ConversionRate;
                }
            }
            return price;
        }
        /// <summary>
        /// Loads the default invoice property for the kind when none is passed, then builds the
        /// invoice through the overload that takes a property.
        /// </summary>
        public async Task<InvoiceVO> GetNewInvoice(InvoiceVO.Kinds invoiceKind, InvoicePropertiesVO invoiceProperty = null)
        {
            if (invoiceProperty == null)
            {
                invoiceProperty = await new InvoicePropertiesDAO().GetInvoicePropertyDefault(invoiceKind);
            }
            return await GetNewInvoice(invoiceProperty);
        }
    }
}
