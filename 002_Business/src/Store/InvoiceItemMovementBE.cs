/*
 * Turns the row sets returned by InvoiceItemMovementDAO into InvoiceItemMovementVO lists for item
 * movement, unit balance, balance lookup and summary reports. Each public method makes one awaited
 * DAO call, then walks positional object[] rows and copies columns into newly built VOs. Columns
 * are read either by fixed index or by a running cursor j where column groups are optional, so the
 * column order of the DAO results is the contract between the two layers. GetItemMovementBy reads
 * up to three result sets in sequence and links its transfer item rows back to transfer headers
 * read earlier in the same call. GetGeneralItemUnitsReport splits each item's balance across that
 * item's units, from the largest conversion rate down.
 */
using Data;
using Data.DAO.Store;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Construction;
using Data.VO.Store;
using Data.VO.Store.StockTransfer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Business.Store
{
    /// <summary>
    /// Apart from the dao field, every method works only on locals and returns a new list on each
    /// call.
    /// </summary>
    public class InvoiceItemMovementBE
    {
        /// <summary>
        /// Shared by GetGeneralItemUnitsReport, GetItemMovementBy and GetItemListBalanceBy;
        /// GetItemMovementSummaryBy creates its own DAO instance instead.
        /// </summary>
        InvoiceItemMovementDAO dao = new InvoiceItemMovementDAO();
        /// <summary>
        /// Makes no DAO call and reads none of its arguments; every call returns a new, empty list.
        /// </summary>
        public IList<InvoiceItemMovementVO> GetItemMovementDetails(DateTime from, DateTime to
                                                                       , List<Guid> itemIds
                                                                       , Guid? store
                                                                       , Guid? itemGroup
                                                                       , Guid? itemClass
                                                                       , BranchVO branch
                                                                       , InvoiceVO.Kinds? kind)
        {
            return new List<InvoiceItemMovementVO>();
        }


        /// <summary>
        /// Returns rows that express each item's stock balance in mixed units: the largest unit
        /// gets whole tenths of the balance and each smaller unit gets what is left. A null DAO
        /// result gives an empty list. The final list is sorted by ConversionRate ascending, so
        /// rows of different items are interleaved by unit size rather than grouped by item.
        /// </summary>
        public async Task<IList<InvoiceItemMovementVO>> GetGeneralItemUnitsReport(DateTime fromDate, DateTime to
                                                                       , IList<Guid> itemIds
                                                                       , Guid? store
                                                                       , IList<Guid> groupIds
                                                                       , Guid? itemClass
                                                                       , BranchVO branch
                                                                       , IList<string> itemPrices)
        {
            // Two result sets are read: [0] holds unit definitions (item id, unit name, conversion
            // rate, sale price, purchase price) and [1] holds one balance row per item.
            IList spResult = await dao.GetGeneralItemUnitsReport(fromDate, to, itemIds, store, groupIds, itemClass, branch, itemPrices);
            IList<InvoiceItemMovementVO> listInvoiceItemMovement = new List<InvoiceItemMovementVO>(); ;

            // A null result returns the empty list before any result set is indexed.
            if (spResult == null)
            {
                return listInvoiceItemMovement;
            }

            // Used only when an item in the balance rows has no unit rows in result set [0].
            ItemUnitDAO itemUnitDAO = new ItemUnitDAO();
            IList<ItemUnitVO> itemUnits = new List<ItemUnitVO>(); ; ;
            ItemUnitVO itemUnit = null;
            IList<ItemUnitVO> unitsForBalance = null;
            // balanceTrunc holds the fraction cut off when a unit count is rounded down to one
            // decimal; balacanceReduceValue holds the quantity still to be spread over smaller
            // units.
            decimal balanceTrunc, balacanceReduceValue;
            // Caches every unit of every item from result set [0], so balance rows can find their
            // units without another query.
            foreach (object[] item in ((IList)spResult[0]))
            {
                itemUnit = new ItemUnitVO();
                itemUnit.Item = new ItemVO();
                itemUnit.Item.Id = (Guid)item[0];
                itemUnit.Unit = new ItemAttributeVO();
                itemUnit.Unit.LocalName = item[1].ToString();
                // Column 6 of a balance row is divided by this rate, so a rate of 12 turns a
                // balance of 24 into 2.
                itemUnit.ConversionRate = Convert.ToDecimal(item[2]);
                itemUnit.SalePrice = Convert.ToDecimal(item[3]);
                itemUnit.PurchasePrice = Convert.ToDecimal(item[4]);

                itemUnits.Add(itemUnit);
            }

            unitsForBalance = null;
            balanceTrunc = 0;
            balacanceReduceValue = 0;

            foreach (object[] item in ((IList)spResult[1]))
            {
                // Column 10 is a flag; rows where it is false produce no output rows at all.
                if (Convert.ToBoolean(item[10]))
                {
                    // Clears the remainder so the previous item's leftover cannot carry into this
                    // item's rows.
                    balacanceReduceValue = 0;

                    InvoiceItemMovementVO invoice = new InvoiceItemMovementVO();
                    invoice.Item = new ItemVO();
                    invoice.Item.Id = (Guid)item[0];
                    invoice.Item.Code = item[1].ToString();
                    invoice.Item.LocalName = item[2].ToString(); invoice.Unit = new ItemAttributeVO();
                    invoice.Unit.Id = (Guid)item[3];
                    invoice.Unit.LocalName = item[4].ToString();

                    // Sorts this item's units by conversion rate, largest first, so index 0 is the
                    // biggest unit and the loop below moves toward smaller ones. ToList makes a
                    // new list, so the Remove call later leaves itemUnits untouched.
                    unitsForBalance = itemUnits.Where(o => o.Item.Id == invoice.Item.Id).OrderByDescending(o => o.ConversionRate).ToList();

                    // Falls back to the item's unit records from ItemUnitDAO when result set [0]
                    // had none for this item.
                    if(unitsForBalance.Count == 0)
                    {
                        unitsForBalance = await itemUnitDAO.GetBy(invoice.Item.Id);
                    }
                    balanceTrunc = 0;


                    invoice = new InvoiceItemMovementVO();
                    invoice.Item = new ItemVO();
                    invoice.Item.Id = (Guid)item[0];
                    invoice.Item.Code = item[1].ToString();
                    invoice.Item.LocalName = item[2].ToString();
                    invoice.Unit = unitsForBalance[0].Unit;
                    invoice.SalePrice = unitsForBalance[0].SalePrice;
                    invoice.PurchasePrice = unitsForBalance[0].PurchasePrice;
                    invoice.Item.ItemGroup = new StoreVO();
                    invoice.Item.ItemGroup.LocalName = item[5].ToString();
                    // Column 6 is divided by the largest unit's rate: for example, a balance of 25
                    // with a rate of 12 gives 2.0833….
                    invoice.BalanceAfter = (decimal)item[6];
                    invoice.BalanceAfter = invoice.BalanceAfter / unitsForBalance[0].ConversionRate;
                    invoice.ConversionRate = unitsForBalance[0].ConversionRate;

                    // Only when smaller units exist is the count cut down to a multiple of 0.1, so
                    // the cut part can be shown in those units: 2.0833… becomes 2.0 with
                    // balanceTrunc 0.0833…. Because decimal % keeps the sign of the dividend,
                    // -2.08 becomes -2.0, which is truncation toward zero. A single-unit item
                    // keeps its exact quotient.
                    if (unitsForBalance.Count > 1)
                    {
                        balanceTrunc = invoice.BalanceAfter % 0.1M;
                        invoice.BalanceAfter -= balanceTrunc;
                    }


                    // ItemColor is always created; its fields are filled only when column 7 is
                    // non-null, so otherwise it is an empty VO rather than null.
                    invoice.InvoiceItem = new InvoiceItemVO();
                    invoice.InvoiceItem.ItemColor = new ItemAttributeVO();
                    if (item[7] != null)
                    {
                        invoice.InvoiceItem.ItemColor.Id = (Guid)item[7];
                        invoice.InvoiceItem.ItemColor.LocalName = Convert.ToString(item[8]);
                        invoice.InvoiceItem.ItemColor.EnglishName = Convert.ToString(item[9]);
                    }

                    listInvoiceItemMovement.Add(invoice);


                    // Index 0 has already been read, so Count is at least 1 here, and this branch
                    // means there are smaller units to receive the remainder.
                    if (unitsForBalance.Count != 1)
                    {
                        // The remainder in column-6 terms after the largest unit's share: with the
                        // numbers above, 25 - 2.0 × 12 = 1.
                        balacanceReduceValue = (Convert.ToDecimal(item[6]) - (invoice.BalanceAfter * unitsForBalance[0].ConversionRate));

                        // Drops the largest unit, so the loop visits only the smaller ones, still
                        // in descending rate order.
                        unitsForBalance.Remove(unitsForBalance[0]);


                        // Each smaller unit takes the whole tenths of the remainder it can hold
                        // and passes the rest down. The loop stops at the first unit with rate 1,
                        // which takes everything that is left.
                        foreach (var roundUnitForBalance in unitsForBalance)
                        {
                            invoice = new InvoiceItemMovementVO();
                            invoice.Item = new ItemVO();
                            invoice.Item.Id = (Guid)item[0];
                            invoice.Item.Code = item[1].ToString();
                            invoice.Item.LocalName = item[2].ToString(); invoice.Unit = roundUnitForBalance.Unit;
                            invoice.ConversionRate = roundUnitForBalance.ConversionRate;
                            invoice.SalePrice = roundUnitForBalance.SalePrice;
                            invoice.PurchasePrice = roundUnitForBalance.PurchasePrice;
                            invoice.Item.ItemGroup = new StoreVO();
                            invoice.Item.ItemGroup.LocalName = item[5].ToString();


                            invoice.BalanceAfter = balacanceReduceValue;



                            // A rate-1 unit takes the full remainder without rounding, and the
                            // break means that units after it in the list get no row.
                            if (roundUnitForBalance.ConversionRate == 1)
                            {
                                invoice.BalanceAfter = balacanceReduceValue;
                                listInvoiceItemMovement.Add(invoice);
                                break;
                            }

                            // Worked example: a remainder of 1 and a rate of 6 give 0.1666…, cut
                            // to 0.1, which leaves 1 - 0.1 × 6 = 0.4 for the next unit. If no
                            // rate-1 unit follows, that last leftover is not shown in any row.
                            invoice.BalanceAfter = (balacanceReduceValue / roundUnitForBalance.ConversionRate);
                            balanceTrunc = invoice.BalanceAfter % 0.1M;
                            invoice.BalanceAfter -= balanceTrunc;
                            balacanceReduceValue -= (invoice.BalanceAfter * roundUnitForBalance.ConversionRate);

                            listInvoiceItemMovement.Add(invoice);

                        }

                    }
                }
            
             }
            // Sorts the whole list by ConversionRate ascending. LINQ OrderBy is stable, so rows
            // with equal rates keep their insertion order, which is the item order of result set
            // [1].
            listInvoiceItemMovement = listInvoiceItemMovement.OrderBy(o => o.ConversionRate).ToList();


            return listInvoiceItemMovement;
        }


        /// <summary>
        /// Builds a detailed movement list from up to three result sets: transfer headers (only
        /// when kind is Transfer or null), invoice item rows, and transfer item rows if a further
        /// set exists. Invoice money values are scaled by each row's rate in column 59, and return
        /// rows get negated amounts only when a return kind was requested.
        /// </summary>
        public async Task<IList<InvoiceItemMovementVO>> GetItemMovementBy(DateTime fromDate, DateTime toDate
                                                                          , InvoiceVO.Kinds? kind
                                                                          , InvoiceVO.InvoiceTypes? type
                                                                          , int fromCode
                                                                          , int toCode
                                                                          , ItemVO item
                                                                          , string bookNumber
                                                                          , string code
                                                                          , ItemAttributeVO itemColor
                                                                          , ItemAttributeVO itemSize
                                                                          , Guid? store
                                                                          , IList<Guid> representativeIdList
                                                                          , InvoicePropertiesVO invoiceProperty
                                                                          , string clientName
                                                                          , IList<Guid> userIds
                                                                          , BranchVO branch
                                                                          , IList<Guid> groupIds
                                                                          , CustomerSupplierVO customer
                                                                          , CostCenterVO costCenter
                                                                          , InvoiceVO.MovementFilters movementFilter)
        {
            // The number and order of result sets must match the index walk below: headers first
            // only for a Transfer or null kind, then invoice rows, then transfer item rows.
            IList spResult = await dao.GetItemMovementBy(fromDate, toDate, kind, type, fromCode, toCode, item, bookNumber, code, itemColor, itemSize, store, representativeIdList, invoiceProperty, clientName, userIds, branch, groupIds, customer, costCenter, movementFilter);

            // Position of the next result set to read; it is advanced after each set is consumed.
            int indexInvoiceMovementTransfer = 0;

            IList<StockTransferVO> stockTransferList = new List<StockTransferVO>();


            int j = 0;
            // Headers are read only for these kinds, so for any other kind the invoice rows are
            // read from set [0].
            if (kind == InvoiceVO.Kinds.Transfer || kind == null)
            {
                foreach (object[] stockTransfer in ((IList)spResult[indexInvoiceMovementTransfer]))
                {
                    // j is a running column cursor: an optional group either reads its columns or
                    // skips over them, which keeps later columns aligned.
                    j = 0;
                    StockTransferVO stockTransferVO = new
                        StockTransferVO();
                    stockTransferVO.Id = (Guid)stockTransfer[j++];
                    // A null branch id skips all four branch columns and leaves Branch null.
                    if (stockTransfer[j] != null)
                    {
                        stockTransferVO.Branch = new BranchVO();
                        stockTransferVO.Branch.Id = (Guid)stockTransfer[j++];
                        stockTransferVO.Branch.Code = (string)stockTransfer[j++];
                        stockTransferVO.Branch.LocalName = (string)stockTransfer[j++];
                        stockTransferVO.Branch.EnglishName = (string)stockTransfer[j++];
                    }
                    else
                    {
                        j += 4;
                    }

                    // No skip is needed on the null side, because the user columns are the last
                    // ones read from a header.
                    if (stockTransfer[j] != null)
                    {
                        stockTransferVO.UserEdited = new UserVO();
                        stockTransferVO.UserEdited.Id = (Guid)stockTransfer[j++];
                        stockTransferVO.UserEdited.LocalName = (string)stockTransfer[j++];
                        stockTransferVO.UserEdited.EnglishName = (string)stockTransfer[j++];
                    }

                    // Kept so that transfer item rows later in this call can copy Branch and
                    // UserEdited from their header, matched by Id.
                    stockTransferList.Add(stockTransferVO);
                }

                indexInvoiceMovementTransfer++;
            }
            

            IList<InvoiceItemMovementVO> listInvoiceItemMovement = new List<InvoiceItemMovementVO>();
            decimal changePriceRate;
            int groupNumber = 0;
            string currentCode = "";
            // Invoice rows use fixed column positions up to 116; unlike transfer rows, a null
            // optional group here does not shift the columns after it.
            foreach (object[] invoiceItemMovement in ((IList)spResult[indexInvoiceMovementTransfer]))
            {
                // Column 59 scales the money fields below, and a stored 0 is treated as 1 so
                // amounts are not wiped out: a price of 10 with a rate of 3.5 gives 35. Quantities
                // and CommissionPrice are not scaled.
                changePriceRate = Convert.ToDecimal(invoiceItemMovement[59]);
                if (changePriceRate == 0)
                    changePriceRate = 1;
                InvoiceItemMovementVO invoice = new InvoiceItemMovementVO();
                invoice.MainQuantityIn = (decimal)invoiceItemMovement[0];
                invoice.SecondaryQuantityIn = (decimal)invoiceItemMovement[1];
                invoice.MainQuantityOut = (decimal)invoiceItemMovement[2];
                invoice.SecondaryQuantityOut = (decimal)invoiceItemMovement[3];
                invoice.MainQuantityBalance = invoice.MainQuantityIn - invoice.MainQuantityOut;
                invoice.MovementDate = (DateTime)invoiceItemMovement[4];
                invoice.Item = new ItemVO();
                invoice.Item.Code = invoiceItemMovement[5].ToString();
                invoice.Item.LocalName = invoiceItemMovement[6].ToString();
                invoice.Item.EnglishName = invoiceItemMovement[7].ToString();
                invoice.Item.ItemGroup = new StoreVO();
                invoice.Item.ItemGroup.LocalName = invoiceItemMovement[8]?.ToString();
                invoice.Item.ItemGroup.EnglishName = invoiceItemMovement[9]?.ToString();
                invoice.Unit = new ItemAttributeVO();
                invoice.Unit.LocalName = invoiceItemMovement[10].ToString();
                invoice.Unit.EnglishName = invoiceItemMovement[11].ToString();
                invoice.Store = new StoreVO();
                invoice.Store.LocalName = invoiceItemMovement[12].ToString();
                invoice.Store.EnglishName = invoiceItemMovement[13].ToString();
                invoice.InvoiceItem = new InvoiceItemVO();
                // A provisional quantity; it is replaced from column 33 after GetTotal is switched
                // off.
                invoice.InvoiceItem.Quantity = invoice.MainQuantityOut + invoice.MainQuantityIn;
                invoice.InvoiceItem.ItemPrice = (invoiceItemMovement[14] != null ? (decimal)invoiceItemMovement[14] : 0)*changePriceRate;
                invoice.InvoiceItem.GetTotal = true;
                invoice.InvoiceItem.Total = (invoiceItemMovement[15] != null ? (decimal)invoiceItemMovement[15] : 0) * changePriceRate;
                invoice.InvoiceItem.ItemProfit = (invoiceItemMovement[16] != null ? (decimal)invoiceItemMovement[16] : 0) * changePriceRate;
                invoice.InvoiceItem.ItemProfitMargin = (invoiceItemMovement[17] != null ? (decimal)invoiceItemMovement[17] : 0) * changePriceRate;
                invoice.InvoiceItem.Invoice = new InvoiceVO();
                // A null kind, type or code falls back to Purchase, Cash or an empty string.
                invoice.InvoiceItem.Invoice.Kind = invoiceItemMovement[18] != null ? (InvoiceVO.Kinds)invoiceItemMovement[18] : InvoiceVO.Kinds.Purchase;
                invoice.InvoiceItem.Invoice.Type = invoiceItemMovement[19] != null ? (InvoiceVO.InvoiceTypes)invoiceItemMovement[19] : InvoiceVO.InvoiceTypes.Cash;
                invoice.InvoiceItem.Invoice.Code = invoiceItemMovement[20] != null ? invoiceItemMovement[20].ToString() : "";

                // groupNumber rises each time the invoice code differs from the previous row's
                // code, so it numbers runs of consecutive rows: codes A, A, B, A give 1, 1, 2, 3.
                // A first row with an empty code matches the initial "" and gets 0.
                if (!currentCode.Equals(invoice.InvoiceItem.Invoice.Code))
                {
                    currentCode = invoice.InvoiceItem.Invoice.Code;
                    groupNumber++;
                }

                invoice.InvoiceItem.Invoice.GroupNumber = groupNumber;



                invoice.InvoiceItem.Invoice.ClientName = invoiceItemMovement[21]?.ToString();
                invoice.InvoiceItem.Invoice.Id = invoiceItemMovement[22] != null ? (Guid)invoiceItemMovement[22] : Guid.Empty;
                invoice.InvoiceItem.CostPrice = (invoiceItemMovement[23] != null ? (decimal)invoiceItemMovement[23] : 0) * changePriceRate;
                // Color, size and cost center objects are always created, even when their name
                // columns are null.
                invoice.InvoiceItem.ItemColor = new ItemAttributeVO { LocalName = (string)invoiceItemMovement[24], EnglishName = (string)invoiceItemMovement[25] };
                invoice.InvoiceItem.ItemSize = new ItemAttributeVO { LocalName = (string)invoiceItemMovement[26], EnglishName = (string)invoiceItemMovement[27] };
                invoice.InvoiceItem.CostCenter = new CostCenterVO { LocalName = (string)invoiceItemMovement[28], EnglishName = (string)invoiceItemMovement[29] };
                invoice.InvoiceItem.DiscountedMoney = (Convert.ToDecimal(invoiceItemMovement[30])) * changePriceRate;
                invoice.InvoiceItem.PercentageTax = Convert.ToDecimal(invoiceItemMovement[31]) * changePriceRate;
                invoice.InvoiceItem.TaxAmount = Convert.ToDecimal(invoiceItemMovement[32]) * changePriceRate;
                invoice.InvoiceItem.GetTotal = false;
                invoice.InvoiceItem.Quantity = Convert.ToDecimal(invoiceItemMovement[33]);

                // Tax is created only when column 34 holds a tax code.
                if (invoiceItemMovement[34] != null)
                {
                    invoice.InvoiceItem.Tax = new TaxVO { Code = Convert.ToString(invoiceItemMovement[34]), LocalName = Convert.ToString(invoiceItemMovement[35]), EnglishName = Convert.ToString(invoiceItemMovement[36]) };
                }
                invoice.InvoiceItem.CommissionPrice = Convert.ToDecimal(invoiceItemMovement[37]);
                if (invoiceItemMovement[38] != null)
                {
                    invoice.InvoiceItem.Invoice.Representative = new Data.VO.Accounts.Representative.RepresentativeVO { LocalName = Convert.ToString(invoiceItemMovement[38]), EnglishName = Convert.ToString(invoiceItemMovement[39]) };
                }
                invoice.InvoiceItem.Note = Convert.ToString(invoiceItemMovement[40]);
                invoice.InvoiceItem.Invoice.AccountDebit = new AccountVO { LocalName = Convert.ToString(invoiceItemMovement[41]), EnglishName = Convert.ToString(invoiceItemMovement[42]) };
                invoice.InvoiceItem.Invoice.AccountCredit = new AccountVO { LocalName = Convert.ToString(invoiceItemMovement[43]), EnglishName = Convert.ToString(invoiceItemMovement[44]) };
                if (invoiceItemMovement[45] != null)
                {
                    invoice.InvoiceItem.ItemAccount = new AccountVO();
                    invoice.InvoiceItem.ItemAccount.Code = Convert.ToInt64(invoiceItemMovement[45]);
                    invoice.InvoiceItem.ItemAccount.LocalName = Convert.ToString(invoiceItemMovement[46]);
                    invoice.InvoiceItem.ItemAccount.EnglishName = Convert.ToString(invoiceItemMovement[47]);
                }


                invoice.InvoiceItem.Invoice.BookNumber = Convert.ToString(invoiceItemMovement[48]);
                invoice.InvoiceItem.Invoice.SpecialNumber = Convert.ToString(invoiceItemMovement[49]);
                invoice.InvoiceItem.Invoice.Document = Convert.ToString(invoiceItemMovement[50]);
                invoice.InvoiceItem.Invoice.Note = Convert.ToString(invoiceItemMovement[51]);

                if (invoiceItemMovement[52] != null)
                {
                    invoice.InvoiceItem.Invoice.CustomerSupplier = new CustomerSupplierVO();
                    invoice.InvoiceItem.Invoice.CustomerSupplier.Code = Convert.ToString(invoiceItemMovement[52]);
                    invoice.InvoiceItem.Invoice.CustomerSupplier.LocalName = Convert.ToString(invoiceItemMovement[53]);
                    invoice.InvoiceItem.Invoice.CustomerSupplier.EnglishName = Convert.ToString(invoiceItemMovement[54]);
                    // The tax number comes from column 71, out of sequence with the other customer
                    // columns.
                    invoice.InvoiceItem.Invoice.CustomerSupplier.TaxNumber = Convert.ToString(invoiceItemMovement[71]);
                }
                // CostCenter always exists at this point, having been created from columns 28–29.
                invoice.InvoiceItem.CostCenter.Code = Convert.ToString(invoiceItemMovement[55]);
                invoice.Unit.Code = Convert.ToInt32(invoiceItemMovement[56]);
                invoice.InvoiceItem.Reference = Convert.ToString(invoiceItemMovement[57]);
                invoice.Store.Code = Convert.ToString(invoiceItemMovement[58]);

                // InvoiceItem.Store refers to the same StoreVO as invoice.Store, so a later change
                // to one shows in both.
                invoice.InvoiceItem.Store = invoice.Store;

                invoice.InvoiceItem.Invoice.CreditCardNumber = Convert.ToString(invoiceItemMovement[60]);
                invoice.Item.ItemGroup.Parent = new StoreVO();
                invoice.Item.ItemGroup.Parent.LocalName = invoiceItemMovement[61]?.ToString();
                invoice.Item.ItemGroup.Parent.EnglishName = invoiceItemMovement[62]?.ToString();

                invoice.InvoiceItem.Invoice.ShippingAddress = new ContactVO();
                invoice.InvoiceItem.Invoice.ShippingAddress.LocalName = Convert.ToString(invoiceItemMovement[63]);
                invoice.InvoiceItem.Invoice.ShippingAddress.EnglishName = Convert.ToString(invoiceItemMovement[64]);

                invoice.SecondaryUnit = new ItemAttributeVO();
                invoice.SecondaryUnit.Code = Convert.ToInt32(invoiceItemMovement[65]);
                invoice.SecondaryUnit.LocalName = Convert.ToString(invoiceItemMovement[66]);
                invoice.SecondaryUnit.EnglishName = Convert.ToString(invoiceItemMovement[67]);

                invoice.InvoiceItem.Invoice.Branch = new BranchVO();
                invoice.InvoiceItem.Invoice.Branch.Code = Convert.ToString(invoiceItemMovement[68]);
                invoice.InvoiceItem.Invoice.Branch.LocalName = Convert.ToString(invoiceItemMovement[69]);
                invoice.InvoiceItem.Invoice.Branch.EnglishName = Convert.ToString(invoiceItemMovement[70]);

                if (invoiceItemMovement[72] != null)
                {
                    invoice.Item.Supplier = new CustomerSupplierVO();
                    invoice.Item.Supplier.Code = Convert.ToString(invoiceItemMovement[72]);
                    invoice.Item.Supplier.LocalName = Convert.ToString(invoiceItemMovement[73]);
                    invoice.Item.Supplier.EnglishName = Convert.ToString(invoiceItemMovement[74]);
                    // The supplier cell phone is read from column 116, the last column used in the
                    // row.
                    invoice.Item.Supplier.CellPhone = Convert.ToString(invoiceItemMovement[116]);
                    
                }

                invoice.Item.ManufacturingCountry = Convert.ToString(invoiceItemMovement[75]);

                // The customer cell phone is stored only when columns 52–54 produced a
                // CustomerSupplier.
                if (invoice.InvoiceItem.Invoice.CustomerSupplier != null)
                {
                     invoice.InvoiceItem.Invoice.CustomerSupplier.CellPhone = Convert.ToString(invoiceItemMovement[76]);
                }

                if (invoiceItemMovement[77] != null)
                    invoice.Item.Photo = (byte[])invoiceItemMovement[77];
                // Precondition: a row with a parent code in column 80 must also carry a customer
                // code in column 52, because CustomerSupplier is dereferenced here without a
                // check.
                if (invoiceItemMovement[80] != null)
                {
                    invoice.InvoiceItem.Invoice.CustomerSupplier.Parent = new CustomerSupplierVO();
                    invoice.InvoiceItem.Invoice.CustomerSupplier.Parent.Code = Convert.ToString(invoiceItemMovement[80]);
                    invoice.InvoiceItem.Invoice.CustomerSupplier.Parent.LocalName = Convert.ToString(invoiceItemMovement[81]);
                    invoice.InvoiceItem.Invoice.CustomerSupplier.Parent.EnglishName = Convert.ToString(invoiceItemMovement[82]);
                }

                invoice.InvoiceItem.Count = Convert.ToDecimal(invoiceItemMovement[83]);

                // When an in-expiry date is present, ExpiryDate starts as that date and is
                // replaced by the out date only if the out date's year is above 1500.
                // Convert.ToDateTime(null) returns DateTime.MinValue (year 1), so a missing out
                // date leaves the in date in place.
                if (invoiceItemMovement[84] != null)
                {
                    invoice.InvoiceItem.ItemExpiryDateIn = new ItemExpiryDateInVO();
                    invoice.InvoiceItem.ItemExpiryDateIn.ExpiryDate = Convert.ToDateTime(invoiceItemMovement[84]);
                    invoice.InvoiceItem.ExpiryDate = invoice.InvoiceItem.ItemExpiryDateIn.ExpiryDate;

                    invoice.InvoiceItem.ItemExpiryDateOut = new ItemExpiryDateOutVO();
                    invoice.InvoiceItem.ItemExpiryDateOut.ExpiryDateOut = Convert.ToDateTime(invoiceItemMovement[85]);
                    if(invoice.InvoiceItem.ItemExpiryDateOut.ExpiryDateOut.Year > 1500)
                        invoice.InvoiceItem.ExpiryDate = invoice.InvoiceItem.ItemExpiryDateOut.ExpiryDateOut;
                }


                invoice.InvoiceItem.Invoice.UserEdited = new UserVO();
                invoice.InvoiceItem.Invoice.UserEdited.LocalName= Convert.ToString(invoiceItemMovement[86]);
                invoice.InvoiceItem.Invoice.UserEdited.EnglishName=Convert.ToString(invoiceItemMovement[87]);

                invoice.InvoiceItem.CostCenter.Number = Convert.ToInt32(invoiceItemMovement[88]);
                invoice.InvoiceItem.CostCenter.ApproximateCost =  Convert.ToDecimal(invoiceItemMovement[89]);
                invoice.InvoiceItem.CostCenter.City = Convert.ToString(invoiceItemMovement[90]);
                invoice.InvoiceItem.CostCenter.District = Convert.ToString(invoiceItemMovement[91]);
                invoice.InvoiceItem.CostCenter.Zone = Convert.ToString(invoiceItemMovement[92]);
                invoice.InvoiceItem.CostCenter.Plot = Convert.ToString(invoiceItemMovement[93]);
                invoice.InvoiceItem.CostCenter.Size = Convert.ToString(invoiceItemMovement[94]);
                invoice.InvoiceItem.CostCenter.PhoneSiteSupervisor = Convert.ToString(invoiceItemMovement[95]);


                invoice.Item.ItemGroup.Code = invoiceItemMovement[96]?.ToString();

                invoice.Item.SalePrice = Convert.ToDecimal(invoiceItemMovement[97]);
                invoice.InvoiceItem.InputCode = invoiceItemMovement[98]?.ToString();

                invoice.InvoiceItem.Invoice.InvoiceProperty = new InvoicePropertiesVO();

                invoice.InvoiceItem.Invoice.InvoiceProperty.Code = Convert.ToString(invoiceItemMovement[99]);
                invoice.InvoiceItem.Invoice.InvoiceProperty.LocalName= Convert.ToString(invoiceItemMovement[100]);
                invoice.InvoiceItem.Invoice.InvoiceProperty.EnglishName= Convert.ToString(invoiceItemMovement[101]);
                // MovementProperty copies the Name of the property VO just filled from columns
                // 99–101.
                invoice.MovementProperty = invoice.InvoiceItem.Invoice.InvoiceProperty.Name;

                invoice.Item.ItemGroupRoot= new StoreVO();
                invoice.Item.ItemGroupRoot.Code = Convert.ToString(invoiceItemMovement[102]);
                invoice.Item.ItemGroupRoot.LocalName= Convert.ToString(invoiceItemMovement[103]);
                invoice.Item.ItemGroupRoot.EnglishName= Convert.ToString(invoiceItemMovement[104]);
               
                invoice.InvoiceItem.InputCode = Convert.ToString(invoiceItemMovement[105]);

                invoice.Item.AveragePrice = Convert.ToDecimal(invoiceItemMovement[106]);
                // Signs are flipped only when both the row's kind and the requested kind are
                // returns; with a null or non-return kind, return rows keep their stored signs.
                // ItemProfit is negated only when positive, so it always ends non-positive, while
                // the other fields are negated unconditionally.
                if (invoice.InvoiceItem.Invoice.Kind == InvoiceVO.Kinds.ReturnPurchase || invoice.InvoiceItem.Invoice.Kind == InvoiceVO.Kinds.ReturnSale)
                {
                    if (kind == InvoiceVO.Kinds.ReturnPurchase || kind == InvoiceVO.Kinds.ReturnSale)
                    {
                        invoice.InvoiceItem.ItemPrice = -invoice.InvoiceItem.ItemPrice;
                        if(invoice.InvoiceItem.ItemProfit > 0)
                            invoice.InvoiceItem.ItemProfit = -invoice.InvoiceItem.ItemProfit;
                        invoice.InvoiceItem.ItemProfitMargin = -invoice.InvoiceItem.ItemProfitMargin;
                        invoice.InvoiceItem.CostPrice = -invoice.InvoiceItem.CostPrice;
                        invoice.InvoiceItem.Total = -invoice.InvoiceItem.Total;
                        invoice.InvoiceItem.TotalGross = -invoice.InvoiceItem.TotalGross;
                        invoice.InvoiceItem.TotalNet = -invoice.InvoiceItem.TotalNet;
                    }
                }
                invoice.InvoiceItem.Invoice.Document = Convert.ToString(invoiceItemMovement[107]);
                if(invoiceItemMovement[108] != null)
                {
                    invoice.InvoiceItem.Project = new ProjectVO();
                    invoice.InvoiceItem.Project.LocalName= Convert.ToString(invoiceItemMovement[108]);
                    invoice.InvoiceItem.Project.EnglishName= Convert.ToString(invoiceItemMovement[109]);
                    invoice.InvoiceItem.Project.Code = Convert.ToString(invoiceItemMovement[110]);

                }
                invoice.InvoiceItem.ItemCost =Convert.ToDecimal(invoiceItemMovement[111]);
                invoice.InvoiceItem.ProfitCalculation = Convert.ToDecimal(invoiceItemMovement[112]);

                invoice.InvoiceItem.Invoice.CashPaid = Convert.ToDecimal(invoiceItemMovement[113]);

                // The card amount is assigned only until some earlier row with the same Invoice.Id
                // holds a positive value; after that, later rows of that invoice are left
                // unassigned. For example, three rows of one invoice with 50 in column 114 set 50
                // on the first row only. Rows with a null id all share Guid.Empty and so share
                // this check.
                if (!listInvoiceItemMovement.Any(x => x.InvoiceItem.Invoice.Id == invoice.InvoiceItem.Invoice.Id && x.InvoiceItem.Invoice.AmountCardPaid > 0))
                    invoice.InvoiceItem.Invoice.AmountCardPaid = Convert.ToDecimal(invoiceItemMovement[114]);

                invoice.Item.CostPrice = Convert.ToDecimal(invoiceItemMovement[115]);
                listInvoiceItemMovement.Add(invoice);

                // These are set after Add, but the list holds the same reference, so the values
                // still appear in the result.
                invoice.InvoiceItem.Invoice.DueDate = Convert.ToDateTime(invoiceItemMovement[78]);
                invoice.SequenceNo = Convert.ToInt32(invoiceItemMovement[79]);
            }

            // Reaching here with a single set means only invoice rows were returned, so there are
            // no transfer item rows to read.
            if (spResult.Count == 1)
                return listInvoiceItemMovement;

            indexInvoiceMovementTransfer++;

            // Transfer item rows use the running cursor j, because several column groups are
            // optional and may be null.
            foreach (object[] transItemMovement in ((IList)spResult[indexInvoiceMovementTransfer]))
            {
                j = 0;
                InvoiceItemMovementVO invoice = new InvoiceItemMovementVO();
                invoice.MainQuantityIn = (decimal)transItemMovement[j++];
                invoice.SecondaryQuantityIn = (decimal)transItemMovement[j++];
                invoice.MainQuantityOut = (decimal)transItemMovement[j++];
                invoice.SecondaryQuantityOut = (decimal)transItemMovement[j++];
                invoice.MainQuantityBalance = invoice.MainQuantityIn - invoice.MainQuantityOut;
                invoice.MovementDate = (DateTime)transItemMovement[j++];
                invoice.Item = new ItemVO();
                invoice.Item.Code = transItemMovement[j++].ToString();
                invoice.Item.LocalName = transItemMovement[j++].ToString();
                invoice.Item.EnglishName = transItemMovement[j++].ToString();
                invoice.Item.ItemGroup = new StoreVO();
                invoice.Item.ItemGroup.LocalName = transItemMovement[j++]?.ToString();
                invoice.Item.ItemGroup.EnglishName = transItemMovement[j++]?.ToString();
                invoice.Unit = new ItemAttributeVO();
                invoice.Unit.LocalName = transItemMovement[j++].ToString();
                invoice.Unit.EnglishName = transItemMovement[j++].ToString();
                invoice.Store = new StoreVO();
                invoice.Store.LocalName = transItemMovement[j++].ToString();
                invoice.Store.EnglishName = transItemMovement[j++].ToString();
                invoice.StockTransferItem = new StockTransferItemVO();
                invoice.InvoiceItem = new InvoiceItemVO();
                invoice.InvoiceItem.Invoice = new InvoiceVO();
                // Transfer rows carry no invoice kind, so only KindDescrption is filled: the
                // localized label when AppBaseEntity.RightToLeft is set, and the English one
                // otherwise.
                invoice.InvoiceItem.Invoice.KindDescrption = AppBaseEntity.RightToLeft ? "مناقلة" : "Transfer";
                // A null quantity or price is skipped by advancing j, and the VO's value is left
                // unset.
                if (transItemMovement[j] != null)
                    invoice.StockTransferItem.Quantity = (decimal)transItemMovement[j++];
                else
                    j++;
                if (transItemMovement[j] != null)
                {
                    invoice.StockTransferItem.ItemPrice = (decimal)transItemMovement[j++];
                    invoice.InvoiceItem.ItemPrice = invoice.StockTransferItem.ItemPrice;
                }
                else
                    j++;
                invoice.StockTransferItem.StockTransfer = new StockTransferVO();
                invoice.StockTransferItem.StockTransfer.Id = (Guid)transItemMovement[j++];
                invoice.StockTransferItem.StockTransfer.Code = transItemMovement[j++]?.ToString();

                // The cursor reads the color pair, and below it the size pair, only when the
                // caller passed that filter. The DAO must include those columns under the same
                // condition, or every later column shifts by two.
                if (itemColor != null)
                {
                    invoice.StockTransferItem.ItemColor = new ItemAttributeVO { LocalName = (string)transItemMovement[j++], EnglishName = (string)transItemMovement[j++] };
                }
                if (itemSize != null)
                {
                    invoice.StockTransferItem.ItemSize = new ItemAttributeVO { LocalName = (string)transItemMovement[j++], EnglishName = (string)transItemMovement[j++] };
                }

                invoice.Item.ItemGroup.Parent = new StoreVO();
                invoice.Item.ItemGroup.Parent.LocalName = transItemMovement[j++]?.ToString();
                invoice.Item.ItemGroup.Parent.EnglishName = transItemMovement[j++]?.ToString();
                invoice.SecondaryUnit = new ItemAttributeVO();
                invoice.SecondaryUnit.Code = Convert.ToInt32(transItemMovement[j++]);
                invoice.SecondaryUnit.LocalName = Convert.ToString(transItemMovement[j++]);
                invoice.SecondaryUnit.EnglishName = Convert.ToString(transItemMovement[j++]);

                invoice.InvoiceItem.Invoice.Code = invoice.StockTransferItem.StockTransfer.Code;
                // Links the row to its header read earlier in this call. With no match, for
                // example when kind was neither Transfer nor null and so no headers were read,
                // Branch and UserEdited stay unset.
                StockTransferVO transferVO = stockTransferList.Where(x => x.Id == invoice.StockTransferItem.StockTransfer.Id).FirstOrDefault();
                if(transferVO != null)
                {
                    invoice.InvoiceItem.Invoice.Branch = stockTransferList.Where(x => x.Id == invoice.StockTransferItem.StockTransfer.Id).FirstOrDefault().Branch;
                }


                // When the supplier, photo or project group is absent, j advances by that group's
                // full width, keeping the columns after it aligned.
                if (transItemMovement[j] != null)
                {
                    invoice.Item.Supplier = new CustomerSupplierVO();
                    invoice.Item.Supplier.Code = Convert.ToString(transItemMovement[j++]);
                    invoice.Item.Supplier.LocalName = Convert.ToString(transItemMovement[j++]);
                    invoice.Item.Supplier.EnglishName = Convert.ToString(transItemMovement[j++]);
                }
                else
                    j += 3;

                invoice.Item.ManufacturingCountry = transItemMovement[j++]?.ToString();

                if (transItemMovement[j] != null)
                    invoice.Item.Photo = (byte[])transItemMovement[j++];
                else
                    j++;

                if (transferVO != null)
                {
                    invoice.InvoiceItem.Invoice.UserEdited = transferVO.UserEdited;
                }
               
                // The remaining columns are group code, sale price, average price, movement
                // property, an optional three-column project group, and cost price.
                invoice.Item.ItemGroup.Code = transItemMovement[j++]?.ToString();
                invoice.Item.SalePrice = Convert.ToDecimal(transItemMovement[j++]);
                invoice.Item.AveragePrice = Convert.ToDecimal(transItemMovement[j++]);
                invoice.MovementProperty = Convert.ToString(transItemMovement[j++]);
                if (transItemMovement[j] != null)
                {
                    invoice.InvoiceItem.Project = new ProjectVO();
                    invoice.InvoiceItem.Project.LocalName = Convert.ToString(transItemMovement[j++]);
                    invoice.InvoiceItem.Project.EnglishName = Convert.ToString(transItemMovement[j++]);
                    invoice.InvoiceItem.Project.Code = Convert.ToString(transItemMovement[j++]);
                }
                else
                    j+=3;
                invoice.Item.CostPrice = Convert.ToDecimal(transItemMovement[j++]);
                listInvoiceItemMovement.Add(invoice);

            }
            return listInvoiceItemMovement;
        }

        /// <summary>
        /// Returns one row per balance record, holding the item id, the store id and the balance
        /// from the third column.
        /// </summary>
        public async Task<IList<InvoiceItemMovementVO>> GetItemListBalanceBy(IList<Guid> itemIdList, IList<Guid> storeIdList)
        {
            IList listForm = await dao.GetItemListBalanceBy(itemIdList, storeIdList);
            IList<InvoiceItemMovementVO> listInvoiceItemMovement = new List<InvoiceItemMovementVO>();
            int j = 0;
            // Here the DAO returns a flat list of rows, not a list of result sets as in the other
            // methods.
            foreach (object[] item in listForm)
            {
                j = 0;
                InvoiceItemMovementVO invoice = new InvoiceItemMovementVO();
                invoice.Item = new ItemVO();
                invoice.Item.Id = (Guid)item[j++];
                invoice.Store = new StoreVO();
                invoice.Store.Id = (Guid)item[j++];
                // j is not advanced after the balance, because it is the last column read.
                invoice.BalanceAfter = Convert.ToDecimal(item[j]);
                listInvoiceItemMovement.Add(invoice);
            }
            return listInvoiceItemMovement;
        }

        /// <summary>
        /// Builds one summary row per row of result set [0]. Signs are flipped for returns under
        /// the same rule as in GetItemMovementBy, except that ItemProfit is negated unconditionally
        /// here.
        /// </summary>
        public async Task<IList<InvoiceItemMovementVO>> GetItemMovementSummaryBy(DateTime from, DateTime to
                                                                                 , IList<Guid> itemIds
                                                                                 , Guid? store
                                                                                 , Guid? itemGroup
                                                                                 , Guid? itemClass
                                                                                 , BranchVO branch
                                                                                 , InvoiceVO.Kinds? kind
                                                                                 , IList<Guid> userIds = null
                                                                                 , IList<Guid> representativeIdList = null
                                                                                 , InvoicePropertiesVO invoiceProperty = null
                                                                                 , IList<Guid> groupIds = null
                                                                                 , IList<InvoiceVO.InvoiceTypes> invoiceTypes = null
                                                                                 , string clientName = null
                                                                                 , CustomerSupplierVO customerSupplier = null)
        {
            // Uses a new DAO instance rather than the dao field.
            IList spResult = await new InvoiceItemMovementDAO().GetItemMovementSummaryBy
                (from, to, itemIds, store, itemGroup, itemClass, branch, kind, userIds, representativeIdList, invoiceProperty, groupIds, invoiceTypes, clientName, customerSupplier);
            IList<InvoiceItemMovementVO> listInvoiceItemMovement = new List<InvoiceItemMovementVO>();


            foreach (object[] invoiceItemMovement in ((IList)spResult[0]))
            {
                InvoiceItemMovementVO invoice = new InvoiceItemMovementVO();

                invoice.Item = new ItemVO();
                invoice.Item.Id = (Guid)invoiceItemMovement[0];
                invoice.Item.Code = invoiceItemMovement[1].ToString();
                invoice.Item.LocalName = invoiceItemMovement[2].ToString();
                invoice.Unit = new ItemAttributeVO();
                invoice.Unit.LocalName = invoiceItemMovement[3].ToString();
                invoice.Item.ItemGroup = new StoreVO();
                invoice.Item.ItemGroup.LocalName = Convert.ToString(invoiceItemMovement[4]);
                invoice.MainQuantityIn = (decimal)invoiceItemMovement[5];
                invoice.MainQuantityOut = (decimal)invoiceItemMovement[6];
                invoice.InvoiceItem = new InvoiceItemVO();
                // Null money columns become 0, so each cast runs only on a non-null value.
                invoice.InvoiceItem.ItemPrice = invoiceItemMovement[7] != null ? (decimal)invoiceItemMovement[7] : 0;
                invoice.InvoiceItem.Quantity = invoice.MainQuantityOut + invoice.MainQuantityIn;
                invoice.InvoiceItem.GetTotal = true;
                invoice.InvoiceItem.Total = invoiceItemMovement[8] != null ? (decimal)invoiceItemMovement[8]: 0;
                invoice.InvoiceItem.TaxAmount = invoiceItemMovement[9] != null ? (decimal)invoiceItemMovement[9] : 0;
                invoice.InvoiceItem.DiscountedMoney = invoiceItemMovement[10] != null ? (decimal)invoiceItemMovement[10] : 0;
                invoice.InvoiceItem.TotalNet = invoiceItemMovement[11] != null ? (decimal)invoiceItemMovement[11] : 0;
                invoice.InvoiceItem.TotalGross = invoiceItemMovement[12] != null ? (decimal)invoiceItemMovement[12] : 0;
                // Supplier details come as a block of ten columns, filled only when the supplier
                // code in column 13 is present.
                if(invoiceItemMovement[13] != null)
                {
                    invoice.Item.Supplier= new CustomerSupplierVO();
                    invoice.Item.Supplier.Code = Convert.ToString(invoiceItemMovement[13]);
                    invoice.Item.Supplier.LocalName = Convert.ToString(invoiceItemMovement[14]);
                    invoice.Item.Supplier.EnglishName = Convert.ToString(invoiceItemMovement[15]);
                    invoice.Item.Supplier.IdNumber = Convert.ToString(invoiceItemMovement[16]);
                    invoice.Item.Supplier.CardNumber = Convert.ToString(invoiceItemMovement[17]);
                    invoice.Item.Supplier.LandPhone = Convert.ToString(invoiceItemMovement[18]);
                    invoice.Item.Supplier.CellPhone = Convert.ToString(invoiceItemMovement[19]);
                    invoice.Item.Supplier.Email = Convert.ToString(invoiceItemMovement[20]);
                    invoice.Item.Supplier.HomeAdrees = Convert.ToString(invoiceItemMovement[21]);
                    invoice.Item.Supplier.WorkAdrees = Convert.ToString(invoiceItemMovement[22]);
                }
                invoice.Unit.Code = Convert.ToInt32(invoiceItemMovement[23]);
                invoice.Unit.BarCode = Convert.ToString(invoiceItemMovement[24]);
                invoice.InvoiceItem.Invoice= new InvoiceVO();
                // Without column 25, Kind keeps its initial value, and that value decides whether
                // totalQuantity below is set.
                if (invoiceItemMovement[25] != null)
                    invoice.InvoiceItem.Invoice.Kind = (InvoiceVO.Kinds)invoiceItemMovement[25];
                // When a transfer price exists, Total is replaced by StockTransferItem.Total,
                // which is read after its price and quantity have been set.
                if (invoiceItemMovement[26] != null)
                {
                    invoice.StockTransferItem = new StockTransferItemVO();
                    invoice.StockTransferItem.ItemPrice = Convert.ToDecimal(invoiceItemMovement[26]);
                    invoice.StockTransferItem.Quantity = Convert.ToDecimal(invoiceItemMovement[27]);
                    invoice.InvoiceItem.Total = invoice.StockTransferItem.Total;

                }

                // Sale rows count their outgoing quantity, and return rows count their incoming
                // quantity as negative (5 returned gives -5); any other kind leaves totalQuantity
                // unset.
                if (invoice.InvoiceItem.Invoice.Kind == InvoiceVO.Kinds.Sale || invoice.InvoiceItem.Invoice.Kind == InvoiceVO.Kinds.Sale)
                {
                    invoice.totalQuantity = invoice.MainQuantityOut;
                }
                else if (invoice.InvoiceItem.Invoice.Kind == InvoiceVO.Kinds.ReturnPurchase || invoice.InvoiceItem.Invoice.Kind == InvoiceVO.Kinds.ReturnSale)
                {
                    invoice.totalQuantity = -invoice.MainQuantityIn;
                }

                // Both the row's kind and the requested kind must be returns. ItemProfit,
                // ItemProfitMargin and CostPrice are not read from this row, so their negation
                // acts on whatever InvoiceItemVO already holds.
                if (invoice.InvoiceItem.Invoice.Kind == InvoiceVO.Kinds.ReturnPurchase || invoice.InvoiceItem.Invoice.Kind == InvoiceVO.Kinds.ReturnSale)
                {
                    if (kind == InvoiceVO.Kinds.ReturnPurchase || kind == InvoiceVO.Kinds.ReturnSale)
                    {
                        invoice.InvoiceItem.ItemPrice = -invoice.InvoiceItem.ItemPrice;
                        invoice.InvoiceItem.ItemProfit = -invoice.InvoiceItem.ItemProfit;
                        invoice.InvoiceItem.ItemProfitMargin = -invoice.InvoiceItem.ItemProfitMargin;
                        invoice.InvoiceItem.CostPrice = -invoice.InvoiceItem.CostPrice;
                        invoice.InvoiceItem.Total = -invoice.InvoiceItem.Total;
                        invoice.InvoiceItem.TotalGross = -invoice.InvoiceItem.TotalGross;
                        invoice.InvoiceItem.TotalNet = -invoice.InvoiceItem.TotalNet;
                    }
                }
                listInvoiceItemMovement.Add(invoice);
            }

            return listInvoiceItemMovement;
        }

    }
}
