/*
 * Business logic for store orders: builds unsaved orders from an order property template,
 * validates, normalises and persists them through OrderDAO, imports orders from an Excel
 * DataTable, exports rows to a workbook, and maps the positional object[] rows the data layer
 * returns into report VOs. Persist is the shared write path for imports, posting and table merges.
 * It runs orderValidation, ItemUnitEquivalent and OrderRequestMvement in that order, so blank rows
 * are gone and main quantities exist before request-source deliveries change. Cancellation records
 * link a cancelled order to its parent. Two instance flags make the worksheet builder fill sales
 * dates and week numbers once per call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Business.Accounts;
using Business.Commons;
using Business.Helpers;
using Business.Tools;
using ClosedXML.Excel;
using Data;
using Data.CommonMethods;
using Data.DAO.Accounts;
using Data.DAO.Commons;
using Data.DAO.Commons.NHListener;
using Data.DAO.Settings;
using Data.DAO.Store;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Store;
using Data.VO.Store.Reports;
using Data.VO.Store.StockTransfer;

namespace Business.Store
{
    /// <summary>
    /// Holds no state apart from the DAO field and the two worksheet flags. GetOrderWorksheetBy
    /// resets and reads those flags, so two worksheet builds running on one instance at the same
    /// time would share them.
    /// </summary>
    public class OrderBE
    {
        /// <summary>
        /// Shared DAO for most reads and writes. Some methods create their own OrderDAO.
        /// ItemUnitEquivalent and PrepareOrderForReport each declare a local named dao that hides
        /// this field inside them.
        /// </summary>
        private OrderDAO dao = new();

        /// <summary>
        /// Returns an order that is not yet stored. Code and number come from the last stored
        /// values for the property, header fields and default rows come from the property, 50 blank
        /// rows follow for grid entry, and followups are prepared from the property's approval
        /// chain. When orderProperty is null, the default property for orderType is loaded, and
        /// orderType itself defaults to the enum's default value. Callers that need no blank rows,
        /// such as ImportFullOrder and GetOrderByFloorPlanId, clear OrderItems afterwards.
        /// </summary>
        public async Task<OrderVO> GetNewOrder(OrderPropertiesVO orderProperty, OrderVO.OrderTypes orderType = default)
        {
            OrderVO order = new OrderVO();
            if (orderProperty == null)
            {
                OrderPropertiesDAO dr = new();
                orderProperty = await dr.GetDefualtProbertyBy(orderType);
            }

            // Code & Number
            order.Code = await dao.GetLastOrderCode(orderProperty);
            // The last stored code is passed through StringLib.GetLastDigit before it becomes this
            // order's code; getLastCode applies the same call when validation finds a clash.
            order.Code = Business.Tools.StringLib.GetLastDigit(order.Code);
            order.Number = await dao.GetLastOrderNumber(orderProperty);


            // This branch is provisional: it is assigned again further down, from the property
            // branch or, when that is null, from the signed-in user's branch.
            order.Branch = orderProperty.Branch;
            order.AccountClient = orderProperty.AccountClient;
            order.OrderType = orderProperty.OrderType;
            order.Kind = orderProperty.OrderKind;

            order.OrderItems = new List<OrderItemVO>();
            // With a null OrderDefaultValueList, the lifted comparison i < null is false, so the
            // loop does not run. Insert at index i into a list that grows from empty has the same
            // effect as Add, so the property's row order is kept.
            for (int i = 0; i < orderProperty.OrderDefaultValueList?.Count; i++)
            {
                order.OrderItems.Insert(i, new OrderItemVO
                {
                    Item = orderProperty.OrderDefaultValueList[i].Item,
                    Unit = orderProperty.OrderDefaultValueList[i].Unit,
                    ItemPrice = orderProperty.OrderDefaultValueList[i].ItemPrice,
                    Quantity = orderProperty.OrderDefaultValueList[i].Quantity,
                    Store = orderProperty.OrderDefaultValueList[i].Store,
                    CostCenter = orderProperty.OrderDefaultValueList[i].CostCenter,
                });
            }

            // Fifty empty rows are appended after the defaults, so a property with 3 default rows
            // gives 53 items. Rows whose Item stays null are dropped by orderValidation and by the
            // export and print helpers, so they never reach storage.
            for (int i = 0; i < 50; i++)
            {
                order.OrderItems.Add(new OrderItemVO());
            }

            // Currency is copied only when the property has one; otherwise the order keeps what
            // OrderVO sets, and orderValidation later rejects an order with no currency.
            if (orderProperty.Currency != null)
            {
                order.Currency = orderProperty.Currency;
            }

            // Followup templates, sorted by SequenceOrder, become a chain in which each step is
            // sent from the previous approver to the next. Example: OrderUser U and approvers A,
            // B, C in that sequence give U to A, A to B and B to C, all Pending and each stamped
            // with DateTime.Now.
            if (orderProperty.OrderPropertyFollowups != null && orderProperty.OrderPropertyFollowups.Count > 0)
            {
                FollowupBE be = new();
                UserVO fromUser = orderProperty.OrderUser;
                foreach (OrderPropertyFollowupVO template in orderProperty.OrderPropertyFollowups.OrderBy(x => x.SequenceOrder))
                {
                    FollowupVO followup = await be.GetNewVoucherFollowup(template.Approver);
                    followup.OrderVO = order;
                    followup.SendDate = DateTime.Now;
                    followup.FromUser = fromUser;
                    followup.ToUser = template.Approver;
                    followup.Status = FollowupVO.Statuses.Pending;
                    order.OrderFollowups.Add(followup);
                    fromUser = template.Approver;
                }
            }
            else if (orderProperty.AutoFollowup)
            {
                FollowupBE be = new();
                FollowupVO followup = await be.GetNewVoucherFollowup(null);
                followup.OrderVO = order;
                followup.SendDate = DateTime.Now;
                followup.FromUser = orderProperty.OrderUser;
                followup.ToUser = orderProperty.UserFollowup;
                if (order.OrderFollowups == null)
                {
                    order.OrderFollowups = new List<FollowupVO>();
                }
                order.OrderFollowups.Add(followup);
            }

            order.Store = orderProperty.Store;
            order.OrderProperty = orderProperty;

            // The branch is resolved last: the property branch comes first, otherwise the
            // signed-in user's branch is used. The earlier copy from the property is overwritten
            // either way.
            if (order.OrderProperty.Branch != null)
            {
                order.Branch = order.OrderProperty.Branch;
            }
            else
            {
                order.Branch = UserSessionManager.CurrentUser.Branch;
            }

            return order;
        }

        /// <summary>
        /// Maps each DAO row by position into a RequestTrackingVO. Columns 0–9 are the request
        /// item, 10–26 its order header with currency, customer/supplier and branch names, 27–47
        /// the item, unit, tax, store, ItemColor, ItemSize and cost-center triples, and 48–49 the
        /// order property. Object initializers run in textual order, so each i++ consumes the next
        /// column, and reordering a property here or in the query shifts every later column.
        /// Convert calls turn nulls into 0, an empty string or DateTime.MinValue, but the Guid and
        /// enum casts throw on null.
        /// </summary>
        public async Task<IList<RequestTrackingVO>> GetRequestTracking(OrderPropertiesVO.RequestTypes requestType, DateTime from, DateTime to, BranchVO branch, string code, IList<Guid> itemIds, Guid requestId, Guid orderId, Guid itemTransferId)
        {
            IList list = await dao.GetRequestTracking(requestType, from, to, branch, code, itemIds, requestId, orderId, itemTransferId);
            IList<RequestTrackingVO> res = new List<RequestTrackingVO>();
            int i = 0;
            foreach (object[] row in list)
            {
                // Each row is read again from column 0.
                i = 0;

                RequestTrackingVO vo = new()
                {
                    RequestItemSource = new()
                    {
                        Id = (Guid)row[i++],
                        Quantity = Convert.ToDecimal(row[i++]),
                        QuantityDelivered = Convert.ToDecimal(row[i++]),
                        QuantityLeft = Convert.ToDecimal(row[i++]),
                        ItemPrice = Convert.ToDecimal(row[i++]),
                        PercentageTax = Convert.ToDecimal(row[i++]),
                        TaxAmount = Convert.ToDecimal(row[i++]),
                        Discount = Convert.ToString(row[i++]),
                        Total = Convert.ToDecimal(row[i++]),
                        Note = Convert.ToString(row[i++]),
                        OrderParent = new()
                        {
                            Id = (Guid)row[i++],
                            OrderDate = Convert.ToDateTime(row[i++]),
                            Code = Convert.ToString(row[i++]),
                            SpecialNumber = Convert.ToString(row[i++]),
                            BookNumber = Convert.ToString(row[i++]),
                            Document = Convert.ToString(row[i++]),
                            Kind = (OrderVO.Kinds)row[i++],
                            Status = (OrderVO.Statuses)row[i++],
                            OrderTotal = Convert.ToDecimal(row[i++]),
                            OrderTotalNet = Convert.ToDecimal(row[i++]),
                            ClientName = Convert.ToString(row[i++]),
                            Currency = new()
                            {
                                LocalName = Convert.ToString(row[i++]),
                                EnglishName = Convert.ToString(row[i++])
                            },
                            CustomerSupplier = new()
                            {
                                LocalName = Convert.ToString(row[i++]),
                                EnglishName = Convert.ToString(row[i++])
                            },
                            Branch = new()
                            {
                                LocalName = Convert.ToString(row[i++]),
                                EnglishName = Convert.ToString(row[i++])
                            }
                        },
                        Item = new()
                        {
                            Code = Convert.ToString(row[i++]),
                            LocalName = Convert.ToString(row[i++]),
                            EnglishName = Convert.ToString(row[i++])
                        },
                        Unit = new()
                        {
                            Code = Convert.ToInt32(row[i++]),
                            LocalName = Convert.ToString(row[i++]),
                            EnglishName = Convert.ToString(row[i++])
                        },
                        Tax = new()
                        {
                            Code = Convert.ToString(row[i++]),
                            LocalName = Convert.ToString(row[i++]),
                            EnglishName = Convert.ToString(row[i++])
                        },
                        Store = new()
                        {
                            Code = Convert.ToString(row[i++]),
                            LocalName = Convert.ToString(row[i++]),
                            EnglishName = Convert.ToString(row[i++])
                        },
                        ItemColor = new()
                        {
                            Code = Convert.ToInt32(row[i++]),
                            LocalName = Convert.ToString(row[i++]),
                            EnglishName = Convert.ToString(row[i++])
                        },
                        ItemSize = new()
                        {
                            Code = Convert.ToInt32(row[i++]),
                            LocalName = Convert.ToString(row[i++]),
                            EnglishName = Convert.ToString(row[i++])
                        },
                        CostCenter = new()
                        {
                            Code = Convert.ToString(row[i++]),
                            LocalName = Convert.ToString(row[i++]),
                            EnglishName = Convert.ToString(row[i++])
                        }
                    }
                };

                vo.RequestItemSource.OrderParent.OrderProperty = new OrderPropertiesVO
                {
                    Id = (Guid)row[i++],
                    IsTouchScreen = Convert.ToBoolean(row[i++])
                };

                // From column 50 the layout depends on requestType. OrderRequest rows carry 13
                // more columns (4 for the fulfilling order item and 9 for its order). Other
                // request types carry 9 (2 for the stock-transfer item and 7 for its transfer).
                // The query for each type must return exactly that tail.
                if (requestType == OrderPropertiesVO.RequestTypes.OrderRequest)
                {
                    vo.OrderItem = new()
                    {
                        Id = (Guid)row[i++],
                        Quantity = Convert.ToDecimal(row[i++]),
                        QuantityDelivered = Convert.ToDecimal(row[i++]),
                        QuantityLeft = Convert.ToDecimal(row[i++]),
                        OrderParent = new()
                        {
                            Id = (Guid)row[i++],
                            OrderDate = Convert.ToDateTime(row[i++]),
                            Code = Convert.ToString(row[i++]),
                            SpecialNumber = Convert.ToString(row[i++]),
                            BookNumber = Convert.ToString(row[i++]),
                            Document = Convert.ToString(row[i++]),
                            Status = (OrderVO.Statuses)row[i++],
                            OrderTotal = Convert.ToDecimal(row[i++]),
                            OrderTotalNet = Convert.ToDecimal(row[i++]),
                        }
                    };
                }
                else
                {
                    vo.StockTransferItem = new()
                    {
                        Id = (Guid)row[i++],
                        Quantity = Convert.ToDecimal(row[i++]),
                        StockTransfer = new()
                        {
                            Id = (Guid)row[i++],
                            TransferDate = Convert.ToDateTime(row[i++]),
                            Code = Convert.ToString(row[i++]),
                            SpecialNumber = Convert.ToString(row[i++]),
                            BookNumber = Convert.ToString(row[i++]),
                            Document = Convert.ToString(row[i++]),
                            Total = Convert.ToDecimal(row[i++]),
                        }
                    };
                }
                res.Add(vo);
            }
            return res;
        }

        /// <summary>
        /// Saves an order. Validation, unit conversion and request movement change the order in
        /// place before the merge, and a BEException from orderValidation stops the save before any
        /// write. New followups are numbered, then the order is merged, its files are stored, and
        /// MergeAsync's message is returned. With toBeSavedLater, a fixed text is returned before
        /// any merge. The caller is left with an order whose rows were filtered and whose request
        /// sources were adjusted in memory, and OrderRequestMvement may already have written a
        /// source order's Delivered status.
        /// </summary>
        public async Task<string> Persist(OrderVO order, bool toBeSavedLater = false)
        {
            string msg = "";
            FollowupDAO daoOrderFollowup = new();

            // The order of these calls matters. orderValidation removes rows with no Item, so
            // ItemUnitEquivalent never meets a null item. ItemUnitEquivalent fills the
            // MainQuantity and MainUnit that OrderRequestMvement then adds to the request source.
            await orderValidation(order);
            await this.ItemUnitEquivalent(order);
            await OrderRequestMvement(order);
            foreach (FollowupVO vo in order.OrderFollowups)
            {
                // Only followups without an Id get a number, each from its own getLastNumber call;
                // followups already saved keep theirs.
                if (vo.Id == Guid.Empty)
                {
                    vo.Number = await daoOrderFollowup.getLastNumber();
                }
            }

            // Captured before MergeAsync stores the order, so isNew reflects the state the caller
            // passed in.
            bool isNew = order.Id == Guid.Empty;
            if (toBeSavedLater)
            {
                return "to be sale later";
            }
            msg = await dao.MergeAsync(order);
            // Files are merged after the order so that, for a new order, the id recorded by
            // AuditableListener during that merge is available as their owner id.
            await filesPersist(order);
            await notifyCustomerViaWhatsApp(order, isNew);

            return msg;
        }

        private async Task notifyCustomerViaWhatsApp(OrderVO order, bool isNew)
        {
        }

        /// <summary>
        /// Stores attachments with OwnerId set to the order id; no files means no write. When the
        /// order object still has an empty Id after the merge, the id is read from
        /// AuditableListener.entityId, so this step depends on that field still holding the id from
        /// the order's MergeAsync.
        /// </summary>
        private async Task filesPersist(OrderVO order)
        {
            if (order.Files == null || order.Files.Count == 0)
            {
                return;
            }
            if (order.Id == Guid.Empty)
            {
                order.Id = AuditableListener.entityId;
            }
            foreach (FileVO item in order.Files)
            {
                item.OwnerId = order.Id;
            }
            await dao.MergeList(order.Files);
        }
        /// <summary>
        /// Keeps delivered quantities on request-source rows in step with the rows that fulfil
        /// them. For an order already stored, the row's previously saved quantities are loaded and
        /// subtracted before the current ones are added, so an edit moves the total by the
        /// difference. Example: source delivered 10, saved row 4 and edited row 6 give 10 − 4 + 6 =
        /// 12. Rows already stored also get RowUpdatedCounter raised by one on every save.
        /// </summary>
        private async Task OrderRequestMvement(OrderVO order)
        {
            foreach (OrderItemVO orderItem in order.OrderItems)
            {

                #region requset items
                if (orderItem.RequestItemSource != null)
                {
                    if (order.Id != Guid.Empty)
                    {
                        OrderItemVO old = await new OrderDAO().GetorderItem(orderItem.Id);
                        orderItem.RequestItemSource.QuantityDelivered -= old.Quantity;
                        orderItem.RequestItemSource.MainQuantityDelivered -= old.MainQuantity;
                    }
                    orderItem.RequestItemSource.QuantityDelivered += orderItem.Quantity;
                    orderItem.RequestItemSource.MainUnit = orderItem.MainUnit;
                    orderItem.RequestItemSource.MainQuantityDelivered += orderItem.MainQuantity;
                    orderItem.RequestItemSource.MainUnit = orderItem.MainUnit;
                    // When the summed QuantityLeft over all rows of the source order is zero or
                    // below, the source order's Status is written as Delivered at once through
                    // UpdateAsync. This write is separate from the later merge of this order.
                    if (orderItem.RequestItemSource.OrderParent.OrderItems.Sum((o) => o.QuantityLeft) <= 0)
                    {
                        await dao.UpdateAsync(orderItem.RequestItemSource.OrderParent, nameof(orderItem.RequestItemSource.OrderParent.Status), OrderVO.Statuses.Delivered);
                    }
                }
                #endregion
                if (orderItem.Id != Guid.Empty)
                {
                    orderItem.RowUpdatedCounter++;
                }
            }

        }
        /// <summary>
        /// Imports rows from a sheet. It removes blank rows, collects codes and checks the
        /// mandatory ones, batch-loads the referenced cost centers, stores, taxes,
        /// customers/suppliers, items and units, and then runs one of two modes. With no usable
        /// OrderCode, the rows become items handed back through excelRecordMessages.List and
        /// nothing is stored. Otherwise each OrderCode group becomes a new order built from
        /// order.OrderProperty and is persisted. The template order supplies Kind, Currency and
        /// OrderType.
        /// </summary>
        public async Task<string> ImportFullOrder(DataTable dataTable, OrderVO order, ExcelRecordMessages excelRecordMessages)
        {
            string msg = "";
            // A row is dropped when every cell is DBNull or whitespace. A non-string value such as
            // a number gives null from `as string` and so also counts as blank, which means only
            // rows with at least one non-blank text cell survive. If none survive, CopyToDataTable
            // throws InvalidOperationException.
            dataTable = dataTable.Rows.Cast<DataRow>().Where(row => !row.ItemArray.All(field =>
                                   field is DBNull || string.IsNullOrWhiteSpace(field as string))).CopyToDataTable();
            // Rows are grouped by OrderCode. Groups whose code is empty or DBNull (which converts
            // to an empty string) are discarded, and when every group is discarded the
            // single-order mode below runs.
            var dtGroup = dataTable.AsEnumerable().GroupBy(r => new { Col1 = r["OrderCode"] }).ToList();
            dtGroup = dtGroup.Where(O => !string.IsNullOrEmpty(O.Key.Col1.ToString())).ToList();
            List<string> costCenterCodes = new List<string>();
            List<string> storeCodes = new List<string>();
            List<string> itemCodes = new List<string>();
            List<string> taxCodes = new List<string>();
            List<string> customerCodes = new List<string>();

            // Every row must have ItemCode, StoreCode and UnitCode in both modes, and the first
            // row missing one throws with that row's OrderCode before any lookup runs. Codes are
            // gathered here so each reference table is queried once.
            foreach (DataRow dr in dataTable.Rows)
            {
                storeCodes.Add(Convert.ToString(dr["StoreCode"]));
                costCenterCodes.Add(Convert.ToString(dr["CostCenterCode"]));
                itemCodes.Add(Convert.ToString(dr["ItemCode"]));
                taxCodes.Add(Convert.ToString(dr["TaxCode"]));
                customerCodes.Add(Convert.ToString(dr["clientCode"]));

                if (string.IsNullOrEmpty(Convert.ToString(dr["ItemCode"])))
                {
                    throw new BEException(Convert.ToString(dr["OrderCode"]), BEException.MessageNumber.ObjectDoesnotExsit);
                }
                if (string.IsNullOrEmpty(Convert.ToString(dr["StoreCode"])))
                {
                    throw new BEException(Convert.ToString(dr["OrderCode"]), BEException.MessageNumber.StoreIsNull);
                }
                if (string.IsNullOrEmpty(Convert.ToString(dr["UnitCode"])))
                {
                    throw new BEException(Convert.ToString(dr["OrderCode"]), BEException.MessageNumber.UnitIsNull);
                }
            }

            costCenterCodes = costCenterCodes.Distinct().ToList();
            // Only cost centers of node type Sub are loaded, so a code naming another kind of node
            // leaves the row's CostCenter null.
            IList<CostCenterVO> costCenters = await new CostCenterDAO().GetBy(CostCenterVO.NodeTypes.Sub, costCenterCodes);

            storeCodes = storeCodes.Distinct().ToList();
            IList<StoreVO> stores = await new StoreDAO().GetListBy(StoreVO.Kinds.Store, storeCodes);
            // The import stops when none of the store codes match a store of kind Store; single
            // unmatched codes are handled per mode below.
            if (stores.Count == 0)
            {
                throw new BEException("Please Add Stores", BEException.MessageNumber.ObjectDoesnotExsit);
            }

            taxCodes = taxCodes.Distinct().ToList();
            IList<TaxVO> taxs = await new TaxDAO().GetTaxsBy(taxCodes);

            customerCodes = customerCodes.Distinct().ToList();
            // The customer/supplier lookup kind stays None unless the template order's type is
            // Purchase_Invoice, which selects Customer.
            CustomerSupplierVO.Kinds kind = CustomerSupplierVO.Kinds.None;
            if (order.OrderType == OrderVO.OrderTypes.Purchase_Invoice)
            {
                kind = CustomerSupplierVO.Kinds.Customer;
            }
            IList<CustomerSupplierVO> customerSuppliers = await new CustomerSupplierDAO().GetCustomerSuppliersBy(customerCodes, true, kind);

            IList<ItemVO> items = null;
            IList<ItemAttributeVO> units = null;
            (items, units) = await new InvoiceBE().getItemsAndUnits(items, units, itemCodes);

            Calculations calc = new();

            #region one order import
            // Single-order mode. Rows whose ItemCode matches no loaded item are skipped and
            // counted in the message, while a store, cost center or tax that does not match stays
            // null.
            if (dtGroup.Count == 0)
            {
                IList<OrderItemVO> orderItems = new List<OrderItemVO>();
                foreach (DataRow dr in dataTable.Rows)
                {
                    {
                        OrderItemVO orderItem = new();
                        orderItem.Item = items.FirstOrDefault(o => o.Code == Convert.ToString(dr["ItemCode"]));
                        if (orderItem.Item != null)
                        {

                            orderItem.Store = stores.FirstOrDefault(o => o.Code == Convert.ToString(dr["StoreCode"]));

                            orderItem.CostCenter = costCenters.FirstOrDefault(o => o.Code == Convert.ToString(dr["CostCenterCode"]));

                            orderItem.Tax = taxs.FirstOrDefault(o => o.Code == Convert.ToString(dr["TaxCode"]));

                            // The unit is looked up first in the batch-loaded units, then among
                            // the item's own units; a code found in neither leaves Unit null.
                            orderItem.Unit = units.FirstOrDefault(o => o.Code == Convert.ToInt32(dr["UnitCode"]));
                            if (orderItem.Unit == null)
                            {
                                orderItem.Unit = orderItem.Item.Units.FirstOrDefault(o => o.Unit.Code == Convert.ToInt32(dr["UnitCode"]))?.Unit;
                            }

                            // Numeric cells are converted directly here, so an empty quantity,
                            // price, percentage-tax or tax-amount cell makes Convert throw.
                            orderItem.Quantity = Convert.ToDecimal(dr["ItemQuantity"]);
                            orderItem.ItemPrice = Convert.ToDecimal(dr["ItemPrice"]);
                            orderItem.PercentageTax = Convert.ToDecimal(dr["PercentageTax"]);
                            orderItem.TaxAmount = Convert.ToDecimal(dr["TaxAmount"]);
                            orderItem.Discount = Convert.ToString(dr["Discount"]);
                            if (!string.IsNullOrEmpty(orderItem.Discount))
                            {
                                // Quantity and price are set first because FormulaCalculation
                                // evaluates the discount text against the row's TotalExcludeTax.
                                // The text is then replaced by the computed amount, which
                                // DiscountedMoney parses back.
                                orderItem.Discount = calc.FormulaCalculation(orderItem.Discount, orderItem.TotalExcludeTax, false).ToString();
                                orderItem.DiscountedMoney = Convert.ToDecimal(orderItem.Discount);
                            }

                            orderItem.Note = Convert.ToString(dr["RowNote"]);
                            orderItem.Reference = Convert.ToString(dr["Reference"]);
                            orderItems.Add(orderItem);
                        }
                    }
                }

                excelRecordMessages.List = orderItems;
                // Example: 10 surviving rows of which 8 match items return a text reporting 8
                // items, followed by a line saying 2 rows were ignored.
                string result = $"Invoice item list with {orderItems.Count} items has been added to the form.";
                if (dataTable.Rows.Count > orderItems.Count)
                {
                    result += $"\n{dataTable.Rows.Count - orderItems.Count} rows have been ignored because the item code does not exist.";
                }
                return result;
            }
            #endregion

            // Multi-order mode. Each OrderCode group gets a fresh order from the template's
            // property, with its 50 blank rows cleared. The account variable is kept across the
            // group's rows, so a later row without its own account reuses the first one found.
            foreach (var item in dtGroup)
            {

                OrderVO currentOrder = await GetNewOrder(order.OrderProperty);
                currentOrder.OrderItems.Clear();
                AccountVO account = null;
                foreach (DataRow dr in item.ToList())
                {
                    // CurrentRow advances for every row read, including the one that stops a group
                    // whose code already exists.
                    excelRecordMessages.CurrentRow++;
                    // The group's OrderCode becomes the code while Document is still empty.
                    // Document is set from the first row further down, so later rows normally
                    // leave the code alone.
                    if (string.IsNullOrEmpty(currentOrder.Document))
                    {
                        currentOrder.Code = Convert.ToString(dr["OrderCode"]);
                    }
                    // An order code that already exists stops reading the group. On the first row
                    // this leaves no items, and the empty group is not persisted.
                    bool isExist = await dao.isCodeExist(currentOrder);
                    if (isExist)
                    {
                        break;
                    }
                    currentOrder.Kind = order.Kind;
                    // BookNumber, SpecialNumber, Note and Document take the first non-empty value
                    // seen in the group. OrderDate, CustomerSupplier, ClientName and Status are
                    // set on every row, so the last row's values win.
                    if (string.IsNullOrEmpty(currentOrder.BookNumber))
                    {
                        currentOrder.BookNumber = Convert.ToString(dr["BookNumber"]); ;
                    }
                    if (string.IsNullOrEmpty(currentOrder.SpecialNumber))
                    {
                        currentOrder.SpecialNumber = Convert.ToString(dr["SpecialNumber"]);
                    }
                    if (string.IsNullOrEmpty(currentOrder.Note))
                    {
                        currentOrder.Note = Convert.ToString(dr["Note"]);
                    }
                    if (string.IsNullOrEmpty(currentOrder.Document))
                    {
                        currentOrder.Document = Convert.ToString(dr["Document"]);
                    }
                    currentOrder.OrderDate = Convert.ToDateTime(dr["OrderDate"]);

                    currentOrder.CustomerSupplier = customerSuppliers.FirstOrDefault(o => o.Code == Convert.ToString(dr["clientCode"]));
                    currentOrder.ClientName = currentOrder.CustomerSupplier?.Name;
                    currentOrder.Status = OrderVO.Statuses.New;

                    // The client account is the customer's own account. When it has none and no
                    // account was found earlier in the group, the parent's account is used, after
                    // Unproxy is applied to the parent.
                    if (currentOrder.CustomerSupplier != null)
                    {
                        if (currentOrder.CustomerSupplier.Account != null)
                        {
                            account = currentOrder.CustomerSupplier.Account;
                        }
                        else if (account == null)
                        {
                            currentOrder.CustomerSupplier.Parent = currentOrder.CustomerSupplier.Parent.Unproxy();
                            account = currentOrder.CustomerSupplier.Parent.Account;

                        }
                        currentOrder.AccountClient = account;
                    }

                    // Unlike single-order mode, an unknown item, store or unit here throws with
                    // the offending code. The unit is searched only in the batch-loaded units, not
                    // among the item's own units.
                    OrderItemVO orderItem = new();
                    orderItem.Item = items.FirstOrDefault(o => o.Code == Convert.ToString(dr["ItemCode"]));
                    if (orderItem.Item == null)
                    {
                        throw new BEException(Convert.ToString(dr["ItemCode"]), BEException.MessageNumber.ObjectDoesnotExsit);
                    }

                    orderItem.Store = stores.FirstOrDefault(o => o.Code == Convert.ToString(dr["StoreCode"]));
                    if (orderItem.Store == null)
                    {
                        throw new BEException(Convert.ToString(dr["StoreCode"]), BEException.MessageNumber.ObjectDoesnotExsit);
                    }

                    orderItem.CostCenter = costCenters.FirstOrDefault(o => o.Code == Convert.ToString(dr["CostCenterCode"]));

                    orderItem.Tax = taxs.FirstOrDefault(o => o.Code == Convert.ToString(dr["TaxCode"]));

                    orderItem.Unit = units.FirstOrDefault(o => o.Code == Convert.ToInt32(dr["UnitCode"]));
                    if (orderItem.Unit == null)
                    {
                        throw new BEException(Convert.ToString(dr["UnitCode"]), BEException.MessageNumber.ObjectDoesnotExsit);
                    }

                    orderItem.Quantity = Convert.ToDecimal(dr["ItemQuantity"]);
                    orderItem.ItemPrice = Convert.ToDecimal(dr["ItemPrice"]);
                    // A non-empty PercentageTax cell wins, and TaxAmount is read only when
                    // PercentageTax is empty. With both empty, neither field is set from the
                    // sheet.
                    if (!string.IsNullOrEmpty(Convert.ToString(dr["PercentageTax"])))
                    {
                        orderItem.PercentageTax = Convert.ToDecimal(dr["PercentageTax"]);
                    }
                    else if (!string.IsNullOrEmpty(Convert.ToString(dr["TaxAmount"])))
                    {
                        orderItem.TaxAmount = Convert.ToDecimal(dr["TaxAmount"]);
                    }
                    orderItem.Discount = Convert.ToString(dr["Discount"]);
                    if (!string.IsNullOrEmpty(orderItem.Discount))
                    {
                        orderItem.Discount = calc.FormulaCalculation(orderItem.Discount, orderItem.TotalExcludeTax, false).ToString();
                        orderItem.DiscountedMoney = Convert.ToDecimal(orderItem.Discount);
                    }
                    orderItem.Note = Convert.ToString(dr["RowNote"]);
                    currentOrder.OrderItems.Add(orderItem);
                }

                // Groups that produced rows get totals summed from their rows, no shipping address
                // and the template's currency, then go through the full Persist path. Groups are
                // saved one by one, so an exception in a later group leaves earlier groups stored.
                // The returned text is the message of the last persisted group.
                if(currentOrder.OrderItems.Count>0)
                {
                    currentOrder.OrderTotal = currentOrder.OrderItems.Sum(o => o.Total);
                    currentOrder.DiscountedMoney = currentOrder.OrderItems.Sum(o => o.DiscountedMoney);
                    currentOrder.ShippingAddress = null;
                    currentOrder.Currency = order.Currency;

                    msg = await Persist(currentOrder);
                }
            }
            return msg;
        }

        /// <summary>
        /// Reloads a stored order, clears IsDeleted and saves it through Persist. Validation, unit
        /// conversion and request-source movement therefore run again on the reloaded data.
        /// </summary>
        public async Task<string> OrderPost(Guid orderId)
        {
            OrderVO order = await dao.GetOrderById(orderId);
            order.IsDeleted = false;
            return await Persist(order);
        }

        /// <summary>
        /// Checks an order before saving and normalises it in place. Every failed check throws
        /// BEException, and the returned string is always empty. Blank rows are removed first, so
        /// the 50 from GetNewOrder never trigger the zero-quantity check, and OrderTotal is
        /// recomputed from the rows that remain. Code and Number are regenerated when they clash, a
        /// CurrencyEquivalent of 0 becomes 1, conditions are numbered from 1, and OrderTime is
        /// filled for new orders.
        /// </summary>
        public async Task<string> orderValidation(OrderVO order)
        {
            string msg = "";

            if (order.OrderProperty.IsBranchMandatory && order.Branch == null)
            {
                throw new BEException(nameof(order.Branch), BEException.MessageNumber.FieldIsNull);
            }
            if (order.OrderProperty.IsRepresentativeMandatory && order.Representative == null)
            {
                throw new BEException(nameof(order.Representative), BEException.MessageNumber.FieldIsNull);
            }
            order.OrderItems = order.OrderItems.Where(o => o.Item != null).ToList();
            order.OrderTotal = order.OrderItems.Where(o => o.Item != null).ToList().Sum(s => s.Total);

            if (order.OrderItems.Any(o => o.Quantity == 0))
            {
                throw new BEException("Quantity", BEException.MessageNumber.FieldIsNull);
            }

            #region Check Manditory fields

            if (order.AccountClient == null)
            {
                throw new BEException(order.Code, BEException.MessageNumber.AddClient);
            }

            // Checked after the rows are filtered, so an order holding only blank rows fails here.
            if (order.OrderItems.Count == 0)
            {
                throw new BEException(order.Code, BEException.MessageNumber.NoItemInserted);
            }

            // A floor-plan order without a cost center takes the floor plan's CostCenterId when it
            // is set, otherwise the cost center the floor plan is linked to.
            if (order.FloorPlan != null && order.CostCenter == null)
            {
                order.CostCenter = order.FloorPlan.CostCenterId != Guid.Empty ? await new CostCenterDAO().GetById(order.FloorPlan.CostCenterId) : await new FloorPlanDAO().GetCostCenterByFloorPlan(order.FloorPlan.Id);
            }
            // Only the Yes setting makes the cost center mandatory.
            if (order.OrderProperty.CostCenterCompulsory == InvoicePropertiesVO.Compulsory.Yes && order.CostCenter == null)
            {
                throw new BEException("Cost Center", BEException.MessageNumber.CostCenterIsNull);
            }

            #endregion

            int i = 0;
            foreach (OrderItemVO orderItem in order.OrderItems)
            {
                #region Item Properties

                // ItemSequence is 0-based, while i, already advanced, gives a 1-based row in the
                // error text: the third row gets ItemSequence 2 and reports "Row : 3".
                orderItem.ItemSequence = i++;

                // On a Delivered order, or on a row with delivered main quantity, a RowStatus of
                // NotString becomes ConfirmDeleted; other statuses are kept.
                if (order.Status == OrderVO.Statuses.Delivered || orderItem.MainQuantityDelivered > 0)
                {
                    if (orderItem.RowStatus == InvoiceItemVO.RowStatuses.NotString)
                    {
                        orderItem.RowStatus = InvoiceItemVO.RowStatuses.ConfirmDeleted;
                    }
                }
                // A fractional quantity is rejected on an item whose QuantityIsInteger is On: 2.5
                // % 1 is 0.5, while 3 % 1 is 0.
                if (orderItem.Quantity % 1 != 0 && orderItem.Item.QuantityIsInteger == CommonVO.ToggleOption.On)
                {
                    throw new BEException($"Row : {i}\nQuantity - 1 , 23 , 456", BEException.MessageNumber.InvalidFormat);
                }

                #endregion
            }

            // A code already used by another order, or the code "0", is replaced through
            // getLastCode.
            if ((await dao.isCodeExist(order)) || string.Equals(order.Code, "0"))
            {
                await getLastCode(order);
            }

            #region Currency and Equivalent
            if (order.Currency == null)
            {
                throw new BEException(nameof(order.Currency), BEException.MessageNumber.FieldIsNull);
            }
            if (order.CurrencyEquivalent == 0)
            {
                order.CurrencyEquivalent = 1;
            }
            #endregion
            // A clashing Number is replaced with the last number the property's sequence gives.
            if ((await dao.IsNumberExisted(order)))
            {
                order.Number = await dao.GetLastOrderNumber(order.OrderProperty);
            }
            // A new shipping address with no name is dropped rather than stored as an empty
            // contact.
            if (order.ShippingAddress != null && order.ShippingAddress.Id == Guid.Empty && string.IsNullOrEmpty(order.ShippingAddress.Name))
            {
                order.ShippingAddress = null;
            }
            // Conditions are numbered from 1 in list order and linked back to this order.
            if (order.Conditions != null)
            {
                int conditoinRowNumber = 1;
                foreach (var condition in order.Conditions)
                {
                    condition.ItemSequence = conditoinRowNumber++;
                    condition.OrderVO = order;
                }

            }
            // New orders, and orders whose OrderTime is unset (year 1 for a default DateTime) or
            // before 2000, get OrderDate's calendar day combined with the current clock time.
            if (order.Id == Guid.Empty || order.OrderTime.Year < 2000)
            {
                order.OrderTime = new DateTime(order.OrderDate.Year, order.OrderDate.Month, order.OrderDate.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
            }
            return msg;
        }
        /// <summary>
        /// Generates a free code. It starts from the last stored code, or from the property's
        /// SpecialNumber when there is no stored code and SpecialNumber is positive. It then
        /// applies StringLib.GetLastDigit and keeps applying it while isCodeExist reports a clash.
        /// </summary>
        private async Task getLastCode(OrderVO order)
        {
            order.Code = await dao.GetLastOrderCode(order.OrderProperty);

            if (string.IsNullOrEmpty(order.Code) && order.OrderProperty.SpecialNumber > 0)
            {
                order.Code = order.OrderProperty.SpecialNumber.ToString();
            }
            order.Code = Business.Tools.StringLib.GetLastDigit(order.Code);
            while (await dao.isCodeExist(order))
            {
                order.Code = Business.Tools.StringLib.GetLastDigit(order.Code);
            }
        }
        /// <summary>
        /// Converts each row's quantity to the item's main unit, loading the item's units for every
        /// row. A rate other than 1 multiplies the quantity and picks the item's unit with rate 1
        /// as the main unit; for example, 3 units at rate 12 give MainQuantity 36. Single throws
        /// InvalidOperationException unless exactly one unit matches, so every row needs an Item
        /// and a Unit that occur once, and converted items need exactly one rate-1 unit. Each row
        /// is also linked to the order.
        /// </summary>
        public async Task ItemUnitEquivalent(OrderVO order)
        {
            ItemUnitDAO dao = new();
            foreach (OrderItemVO orderItem in order.OrderItems)
            {
                ItemUnitVO orderItemUnit = (await dao.GetUnits(orderItem.Item)).Single(o => o.Unit.Id == orderItem.Unit.Id);
                if (orderItemUnit.ConversionRate != 1)
                {
                    orderItem.MainQuantity = orderItem.Quantity * orderItemUnit.ConversionRate;
                    orderItem.MainUnit = orderItem.Item.Units.Single(o => o.ConversionRate == 1).Unit;
                }
                else if (orderItemUnit.ConversionRate == 1)
                {
                    orderItem.MainQuantity = orderItem.Quantity;
                    orderItem.MainUnit = orderItemUnit.Unit;
                }
                orderItem.OrderParent = order;
            }
        }

        /// <summary>
        /// Delegates to InvoiceBE.GetItemPrice with no invoice and this order, so the pricing rules
        /// live there.
        /// </summary>
        public async Task<decimal> GetItemPrice(OrderVO order, ItemVO item, ItemAttributeVO secondaryUnit, bool isWholesalePrice)
        {
            InvoiceBE invoiceBE = new();
            return await invoiceBE.GetItemPrice(null, item, secondaryUnit, isWholesalePrice, order);
        }
        /// <summary>
        /// Moves an order to the recycle state instead of deleting it. A null order returns an
        /// empty string. The order is reloaded, so any edits on the passed object other than
        /// DeletedReason are discarded. Blank rows are dropped, the floor plan is freed and
        /// detached, and each row's quantities are subtracted from its request source, the reverse
        /// of OrderRequestMvement.
        /// </summary>
        public async Task<string> RemoveToRecycle(OrderVO order)
        {
            if (order == null)
            {
                return "";
            }
            string deletedReason = order.DeletedReason;
            order = await dao.GetOrderById(order.Id);
            if (!string.IsNullOrEmpty(deletedReason))
            {
                order.DeletedReason = deletedReason;
            }
            order.OrderItems = order.OrderItems.Where(o => o.Item != null).ToList();
            order.IsDeleted = true;

            #region Floor Plans
            // The table's status goes back to Free and is merged on its own before the order lets
            // go of it.
            if (order.FloorPlan != null)
            {
                order.FloorPlan.Status = FloorPlanVO.Statuses.Free;
                await dao.MergeAsync(order.FloorPlan);
            }
            order.FloorPlan = null;
            #endregion


            foreach (OrderItemVO orderItem in order.OrderItems)
            {
                #region Quotation Items
                if (orderItem.RequestItemSource != null && order.Id != Guid.Empty)
                {
                    orderItem.RequestItemSource.QuantityDelivered -= orderItem.Quantity;
                    orderItem.RequestItemSource.MainQuantityDelivered -= orderItem.MainQuantity;
                }
                #endregion
            }

            // When any row references a request source, MergeAsync runs once here and then again
            // for the returned message.
            if (order.OrderItems.Any(o => o.RequestItemSource != null))
            {
                await dao.MergeAsync(order);
            }

            return await dao.MergeAsync(order);
        }

        /// <summary>
        /// Hard-deletes the order loaded by GetOrderBy. Unlike RemoveToRecycle, it touches neither
        /// request-source quantities nor the floor plan.
        /// </summary>
        public async Task<string> OrderDelete(Guid orderId)
        {
            OrderVO order = await dao.GetOrderBy(orderId);
            return await dao.DeleteAsync(order);
        }


        #region
        /// <summary>
        /// Builds a purchase worksheet per item from the result sets the DAO returns. Set 0 holds
        /// the base rows, set 1 pending quantity, set 2 actual balance, set 3 minimum order
        /// quantity, sets 4–10 sales for seven single days and sets 11–17 sales for seven weeks.
        /// Each later set is matched to base rows by the item code in column 0, and values for
        /// codes without a base row are dropped.
        /// </summary>
        public async Task<IList<OrderWorksheetVO>> GetOrderWorksheetBy(DateTime fromDate, DateTime toDate, BranchVO branch, CustomerSupplierVO supplier, IList<Guid> itemIds, Guid? itemGroup, ClassificationVO classification, Guid? storeId, OrderWorksheetVO.ItemSupplierVisibility itemSupplierVisibility)
        {
            IList<OrderWorksheetVO> orderWorksheets = new List<OrderWorksheetVO>();
            IList rows = await dao.GetOrderWorksheetBy(fromDate, toDate, branch, supplier, itemIds, itemGroup, classification, storeId, itemSupplierVisibility);

            #region PURCHASE QUANTITY
            int i = 0;
            foreach (object[] row in (IList)rows[0])
            {
                i = 0;
                // Item, Unit and ItemGroup use nested initializers without new, which assign into
                // the instances OrderWorksheetVO already holds; a null instance there would throw
                // NullReferenceException. Columns: 0–2 item, 3 last purchase, 4 its date, 5–7
                // unit, 8–10 item group.
                OrderWorksheetVO vo = new()
                {
                    Item =
                    {
                        Code = Convert.ToString(row[i++]),
                        LocalName = Convert.ToString(row[i++]),
                        EnglishName = Convert.ToString(row[i++])
                    },
                    LastPurchase = Convert.ToDecimal(row[i++]),
                    LastPurchaseDate = Convert.ToDateTime(row[i++]),
                    Unit =
                    {
                        Code = Convert.ToInt32(row[i++]),
                        LocalName = Convert.ToString(row[i++]),
                        EnglishName = Convert.ToString(row[i++])
                    },
                    ItemGroup =
                    {
                        Code = Convert.ToString(row[i++]),
                        LocalName = Convert.ToString(row[i++]),
                        EnglishName = Convert.ToString(row[i++])
                    },
                };
                // Columns 11–16 hold the supplier and its classification. A null supplier id skips
                // all six, so the column count stays aligned.
                if (row[i] != null)
                {
                    vo.Supplier = new()
                    {
                        Id = (Guid)row[i++],
                        Code = Convert.ToString(row[i++]),
                        LocalName = Convert.ToString(row[i++]),
                        EnglishName = Convert.ToString(row[i++]),
                        Classification = new()
                        {
                            LocalName = Convert.ToString(row[i++]),
                            EnglishName = Convert.ToString(row[i++])
                        }
                    };
                }
                else
                {
                    i += 6;
                }

                orderWorksheets.Add(vo);
            }
            #endregion

            #region PEDNING ORDER
            foreach (object[] row in (IList)rows[1])
            {
                i = 0;
                // Only the first worksheet row with the matching item code receives the value, and
                // `_ =` just discards the assignment's result. The same pattern fills
                // ActualBalance and MinimumOrderQuantity below.
                if (orderWorksheets.Any(o => o.Item != null && o.Item.Code.Equals(Convert.ToString(row[0]))))
                    _ = orderWorksheets.First(o => o.Item.Code.Equals(Convert.ToString(row[0]))).PendingQuantity = Convert.ToDecimal(row[1]);
            }
            #endregion


            #region ACTUAL BALANCE
            foreach (object[] row in (IList)rows[2])
            {
                i = 0;
                if (orderWorksheets.Any(o => o.Item != null && o.Item.Code.Equals(Convert.ToString(row[0]))))
                    _ = orderWorksheets.First(o => o.Item.Code.Equals(Convert.ToString(row[0]))).ActualBalance = Convert.ToDecimal(row[1]);
            }
            #endregion

            #region MINIMUM QUANTITY
            foreach (object[] row in (IList)rows[3])
            {
                if (orderWorksheets.Any(o => o.Item != null && o.Item.Code.Equals(Convert.ToString(row[0]))))
                    _ = orderWorksheets.First(o => o.Item.Code.Equals(Convert.ToString(row[0]))).MinimumOrderQuantity = Convert.ToDecimal(row[1]);
            }
            #endregion

            #region DATES
            string itemCode = "";
            // Reset so the sales dates are filled again on this call; setSalesDateNumber sets the
            // flag on its first run.
            _isDateDeducted = false;
            // Result set j holds day j − 3: set 4 fills SalesQuantity1 and set 10 fills
            // SalesQuantity7. Column 1 overwrites InputCode each time, so the last matching row
            // decides it.
            for (int j = 4; j <= 10; j++)
            {
                foreach (object[] row in (IList)rows[j])
                {
                    itemCode = Convert.ToString(row[0]);
                    OrderWorksheetVO vo = orderWorksheets.FirstOrDefault(o => o.Item?.Code == itemCode);

                    if (vo != null)
                    {
                        vo.InputCode = Convert.ToString(row[1]);
                        decimal value = Convert.ToDecimal(row[2]);
                        switch (j)
                        {
                            case 4:
                                vo.SalesQuantity1 = value;
                                break;
                            case 5:
                                vo.SalesQuantity2 = value;
                                break;
                            case 6:
                                vo.SalesQuantity3 = value;
                                break;
                            case 7:
                                vo.SalesQuantity4 = value;
                                break;
                            case 8:
                                vo.SalesQuantity5 = value;
                                break;
                            case 9:
                                vo.SalesQuantity6 = value;
                                break;
                            case 10:
                                vo.SalesQuantity7 = value;
                                break;

                        }

                        // Only the first matched row in these sets triggers the date fill, which
                        // covers every worksheet row. When no daily row matches, the SalesDate
                        // fields stay unset.
                        setSalesDateNumber(ref orderWorksheets, toDate, itemCode);
                    }
                }

            }
            #endregion


            #region WEEKS
            // Cleared so the week numbers are filled on this call, as the day flag is before the
            // day sets.
            _isWeekNumberSet = false;
            // Set j fills week j − 10: set 11 is SalesWeekQuantity1 and set 17 is
            // SalesWeekQuantity7. Week numbers are filled on the first match, as with the dates.
            for (int j = 11; j <= 17; j++)
            {
                foreach (object[] row in (IList)rows[j])
                {
                    itemCode = Convert.ToString(row[0]);
                    OrderWorksheetVO vo = orderWorksheets.FirstOrDefault(o => o.Item?.Code == itemCode);

                    if (vo != null)
                    {
                        vo.InputCode = Convert.ToString(row[1]);
                        decimal value = Convert.ToDecimal(row[2]);
                        switch (j)
                        {
                            case 11:
                                vo.SalesWeekQuantity1 = value;
                                break;
                            case 12:
                                vo.SalesWeekQuantity2 = value;
                                break;
                            case 13:
                                vo.SalesWeekQuantity3 = value;
                                break;
                            case 14:
                                vo.SalesWeekQuantity4 = value;
                                break;
                            case 15:
                                vo.SalesWeekQuantity5 = value;
                                break;
                            case 16:
                                vo.SalesWeekQuantity6 = value;
                                break;
                            case 17:
                                vo.SalesWeekQuantity7 = value;
                                break;
                        }

                        setWeeksNumber(ref orderWorksheets, toDate, itemCode);
                    }
                }

            }
            #endregion

            return orderWorksheets;
        }

        #region Helping Methods
        /// <summary>
        /// Fills SalesDate1–7 on every worksheet row, once per worksheet build. For each k, the
        /// matching row's field is set first and then every row, that one included, gets toDate
        /// minus k days. With toDate on the 10th, the dates therefore run from the 9th back to the
        /// 3rd. The ref parameter is never reassigned.
        /// </summary>
        private void setSalesDateNumber(ref IList<OrderWorksheetVO> orderWorksheets, DateTime toDate, string itemCode)
        {
            if (_isDateDeducted) return;
            _isDateDeducted = true;
            orderWorksheets.First(o => o.Item.Code.Equals(itemCode)).SalesDate1 = toDate.AddDays(-1);
            orderWorksheets.ForEach(o => o.SalesDate1 = toDate.AddDays(-1));

            orderWorksheets.First(o => o.Item.Code.Equals(itemCode)).SalesDate2 = toDate.AddDays(-1);
            orderWorksheets.ForEach(o => o.SalesDate2 = toDate.AddDays(-2));

            orderWorksheets.First(o => o.Item.Code.Equals(itemCode)).SalesDate3 = toDate.AddDays(-1);
            orderWorksheets.ForEach(o => o.SalesDate3 = toDate.AddDays(-3));

            orderWorksheets.First(o => o.Item.Code.Equals(itemCode)).SalesDate4 = toDate.AddDays(-1);
            orderWorksheets.ForEach(o => o.SalesDate4 = toDate.AddDays(-4));

            orderWorksheets.First(o => o.Item.Code.Equals(itemCode)).SalesDate5 = toDate.AddDays(-1);
            orderWorksheets.ForEach(o => o.SalesDate5 = toDate.AddDays(-5));

            orderWorksheets.First(o => o.Item.Code.Equals(itemCode)).SalesDate6 = toDate.AddDays(-1);
            orderWorksheets.ForEach(o => o.SalesDate6 = toDate.AddDays(-6));

            orderWorksheets.First(o => o.Item.Code.Equals(itemCode)).SalesDate7 = toDate.AddDays(-1);
            orderWorksheets.ForEach(o => o.SalesDate7 = toDate.AddDays(-7));
        }
        /// <summary>
        /// Guards setSalesDateNumber. It is reset at the start of the dates section in
        /// GetOrderWorksheetBy and set on the first fill.
        /// </summary>
        private bool _isDateDeducted = false;
        /// <summary>
        /// Fills SalesWeek1–7 on every row, once per worksheet build, with the ISO week of toDate
        /// minus 1, 8, 15, 22, 29, 36 and 43 days. The offsets are 7 apart, so each field is one
        /// week earlier than the previous one, reaching back into the prior year's weeks near
        /// January.
        /// </summary>
        private void setWeeksNumber(ref IList<OrderWorksheetVO> orderWorksheets, DateTime toDate, string itemCode)
        {
            if (_isWeekNumberSet) return;
            _isWeekNumberSet = true;
            int weekNo = GetIso8601WeekOfYear(toDate.AddDays(-1));
            orderWorksheets.First(o => o.Item.Code.Equals(itemCode)).SalesWeek1 = weekNo;
            orderWorksheets.ForEach(o => o.SalesWeek1 = weekNo);

            weekNo = GetIso8601WeekOfYear(toDate.AddDays(-8));
            orderWorksheets.First(o => o.Item.Code.Equals(itemCode)).SalesWeek2 = weekNo;
            orderWorksheets.ForEach(o => o.SalesWeek2 = weekNo);


            weekNo = GetIso8601WeekOfYear(toDate.AddDays(-15));
            orderWorksheets.First(o => o.Item.Code.Equals(itemCode)).SalesWeek3 = weekNo;
            orderWorksheets.ForEach(o => o.SalesWeek3 = weekNo);

            weekNo = GetIso8601WeekOfYear(toDate.AddDays(-22));
            orderWorksheets.First(o => o.Item.Code.Equals(itemCode)).SalesWeek4 = weekNo;
            orderWorksheets.ForEach(o => o.SalesWeek4 = weekNo);


            weekNo = GetIso8601WeekOfYear(toDate.AddDays(-29));
            orderWorksheets.First(o => o.Item.Code.Equals(itemCode)).SalesWeek5 = weekNo;
            orderWorksheets.ForEach(o => o.SalesWeek5 = weekNo);


            weekNo = GetIso8601WeekOfYear(toDate.AddDays(-36));
            orderWorksheets.First(o => o.Item.Code.Equals(itemCode)).SalesWeek6 = weekNo;
            orderWorksheets.ForEach(o => o.SalesWeek6 = weekNo);

            weekNo = GetIso8601WeekOfYear(toDate.AddDays(-43));
            orderWorksheets.First(o => o.Item.Code.Equals(itemCode)).SalesWeek7 = weekNo;
            orderWorksheets.ForEach(o => o.SalesWeek7 = weekNo);
        }

        /// <summary>
        /// Returns the ISO 8601 week number using the invariant calendar. Monday to Wednesday are
        /// moved three days forward to the Thursday–Saturday of the same week. GetWeekOfYear with
        /// FirstFourDayWeek and a Monday start then agrees with ISO, including late-December days
        /// that ISO puts in week 1 of the next year.
        /// </summary>
        public int GetIso8601WeekOfYear(DateTime time)
        {
            DayOfWeek day = System.Globalization.CultureInfo.InvariantCulture.Calendar.GetDayOfWeek(time);
            if (day >= DayOfWeek.Monday && day <= DayOfWeek.Wednesday)
            {
                time = time.AddDays(3);
            }

            return System.Globalization.CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(time, System.Globalization.CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        }

        /// <summary>
        /// Guards setWeeksNumber. It is cleared before the weeks section and set on the first fill.
        /// </summary>
        private bool _isWeekNumberSet = false;
        #endregion
        #endregion

        #region
        /// <summary>
        /// Computes the price share for a percentage-priced item: the order's TotalGross, minus
        /// price times quantity of the rows whose item is itself percentage-priced, times
        /// PricePercentage / 100. Example: TotalGross 1000, percentage rows 200 and PricePercentage
        /// 10 give (1000 − 200) × 0.10 = 80. A null order gives 0.
        /// </summary>
        public decimal SalePricePercentageCalculate(ItemVO item, OrderVO order)
        {
            decimal variabelGross = 0;
            if (order != null)
            {
                decimal othetItemPrice = order.OrderItems.Where(o => o.Item != null && o.Item.IsPricePercentage).Sum(o => o.ItemPrice * o.Quantity);
                variabelGross = (order.TotalGross - othetItemPrice) * (item.PricePercentage / 100);
            }
            return variabelGross;
        }
        #endregion

        #region
        /// <summary>
        /// Returns nine lists in fixed positions. Set 0 has columns Kind, OrderType, Status,
        /// TotalRecords and RequestType. Index 0 holds Sales with Purchase_Invoice and index 1
        /// Sales with Sales_Invoice. Indexes 2 and 4 hold Store with Purchase_Invoice, and indexes
        /// 3 and 5 Store with Sales_Invoice, for OrderRequest and QuotationRequest respectively.
        /// Set 1 has no Status column: index 6 holds Sales, while indexes 7 and 8 hold Store with
        /// OrderRequest and QuotationRequest. Rows matching none of these are dropped.
        /// </summary>
        public async Task<ArrayList> GetOrderDashboardBy(DateTime fromdate, DateTime todate)
        {
            IList rows = await dao.GetOrderDashboardBy(fromdate, todate);
            ArrayList arrayList = new ArrayList();
            int i = 0;

            //Sales
            IList sales = new List<OrderVO>();
            IList salesReturn = new List<OrderVO>();
            IList salesRequsetApproved = new List<OrderVO>();
            IList salesRequsetPending = new List<OrderVO>();
            IList salesRequsetCompleted = new List<OrderVO>();
            IList salesRequsetDeliverd = new List<OrderVO>();

            foreach (object[] row in (IList)rows[0])
            {
                i = 0;
                OrderVO vo = new OrderVO();
                vo.Kind = (OrderVO.Kinds)row[i++];
                vo.OrderType = (OrderVO.OrderTypes)row[i++];
                vo.Status = (OrderVO.Statuses)row[i++];
                vo.TotalRecords = Convert.ToInt32(row[i++]);
                vo.OrderProperty = new OrderPropertiesVO();
                vo.OrderProperty.RequestType = (OrderPropertiesVO.RequestTypes)row[i++];

                if (vo.Kind == OrderVO.Kinds.Sales && vo.OrderType == OrderVO.OrderTypes.Purchase_Invoice)
                {
                    sales.Add(vo);
                }
                else if (vo.Kind == OrderVO.Kinds.Sales && vo.OrderType == OrderVO.OrderTypes.Sales_Invoice)
                {
                    salesReturn.Add(vo);
                }
                else if (vo.Kind == OrderVO.Kinds.Store && vo.OrderType == OrderVO.OrderTypes.Purchase_Invoice)
                {
                    if (vo.OrderProperty.RequestType == OrderPropertiesVO.RequestTypes.OrderRequest)
                    {
                        salesRequsetApproved.Add(vo);
                    }
                    else if (vo.OrderProperty.RequestType == OrderPropertiesVO.RequestTypes.QuotationRequest)
                    {
                        salesRequsetCompleted.Add(vo);
                    }
                }
                else if (vo.Kind == OrderVO.Kinds.Store && vo.OrderType == OrderVO.OrderTypes.Sales_Invoice)
                {
                    if (vo.OrderProperty.RequestType == OrderPropertiesVO.RequestTypes.OrderRequest)
                    {
                        salesRequsetPending.Add(vo);
                    }
                    else if (vo.OrderProperty.RequestType == OrderPropertiesVO.RequestTypes.QuotationRequest)
                    {
                        salesRequsetDeliverd.Add(vo);
                    }
                }
            }
            arrayList.Add(sales);
            arrayList.Add(salesReturn);
            arrayList.Add(salesRequsetApproved);
            arrayList.Add(salesRequsetPending);
            arrayList.Add(salesRequsetCompleted);
            arrayList.Add(salesRequsetDeliverd);

            IList transfer = new List<OrderVO>();
            IList transferRequestApproved = new List<OrderVO>();
            IList transferRequestPending = new List<OrderVO>();

            foreach (object[] row in (IList)rows[1])
            {
                i = 0;
                OrderVO vo = new OrderVO();
                vo.Kind = (OrderVO.Kinds)row[i++];
                vo.OrderType = (OrderVO.OrderTypes)row[i++];
                vo.TotalRecords = Convert.ToInt32(row[i++]);
                vo.OrderProperty = new OrderPropertiesVO();
                vo.OrderProperty.RequestType = (OrderPropertiesVO.RequestTypes)row[i++];

                if (vo.Kind == OrderVO.Kinds.Sales)
                {
                    transfer.Add(vo);
                }
                else if (vo.Kind == OrderVO.Kinds.Store)
                {
                    if (vo.OrderProperty.RequestType == OrderPropertiesVO.RequestTypes.OrderRequest)
                    {
                        transferRequestApproved.Add(vo);
                    }
                    else if (vo.OrderProperty.RequestType == OrderPropertiesVO.RequestTypes.QuotationRequest)
                    {
                        transferRequestPending.Add(vo);
                    }
                }
            }
            arrayList.Add(transfer);
            arrayList.Add(transferRequestApproved);
            arrayList.Add(transferRequestPending);

            return arrayList;
        }
        #endregion
        #region
        /// <summary>
        /// Builds display orders from item rows whose columns are item local and English name,
        /// quantity, note, order id, code and time. Rows are grouped by order id, and the first
        /// row's OrderParent becomes the order holding all rows of its group; other rows keep their
        /// own OrderParent objects. The orderList argument is replaced, so the result depends only
        /// on the query.
        /// </summary>
        public async Task<IList<OrderVO>> GetOrderListDisplay(IList<OrderVO> orderList, DateTime from, DateTime to, IList<OrderVO.Statuses> statusList)
        {
            IList rows = await new OrderDAO().GetOrderListDisplay(from, to, statusList);
            IList<OrderItemVO> orderItemsList = new List<OrderItemVO>();
            int i = 0;
            foreach (object[] row in rows)
            {
                i = 0;
                OrderItemVO orderItem = new OrderItemVO();
                orderItem.Item = new ItemVO();
                orderItem.Item.LocalName = Convert.ToString(row[i++]);
                orderItem.Item.EnglishName = Convert.ToString(row[i++]);
                orderItem.Quantity = Convert.ToDecimal(row[i++]);
                orderItem.Note = Convert.ToString(row[i++]);
                orderItem.OrderParent = new OrderVO();
                orderItem.OrderParent.Id = (Guid)row[i++];
                orderItem.OrderParent.Code = Convert.ToString(row[i++]);
                orderItem.OrderParent.OrderTime = Convert.ToDateTime(row[i++]);
                orderItemsList.Add(orderItem);
            }

            orderList = new List<OrderVO>();
            orderList = orderItemsList.GroupBy(item => item.OrderParent.Id)
                                      .Select(group =>
                                      {
                                          var order = group.First().OrderParent;
                                          order.OrderItems = group.ToList();
                                          return order;
                                      })
                                      .ToList();
            return orderList;
        }
        #endregion
        #region
        public string ExportOrderItemsToExcel(string selectedFolderPath, OrderVO order)
        {
            using (var workbook = new XLWorkbook())
            {
                order.OrderItems = order.OrderItems.Where(o => o.Item != null).ToList();
                if (order.OrderItems.Count == 0)
                {
                    throw new BEException("", BEException.MessageNumber.NoItemInserted);
                }
                var grn = workbook.Worksheets.Add("Order Items List");
                grn.Cell("A1").Value = "OrderCode";
                grn.Cell("B1").Value = "BookNumber";
                grn.Cell("C1").Value = "SpecialNumber";
                grn.Cell("D1").Value = "Document";
                grn.Cell("E1").Value = "OrderDate";
                grn.Cell("F1").Value = "OrderType";
                grn.Cell("G1").Value = "clientCode";
                grn.Cell("H1").Value = "clientName";
                grn.Cell("I1").Value = "Note";

                grn.Cell("J1").Value = "ItemCode";
                grn.Cell("K1").Value = "ItemPrice";
                grn.Cell("L1").Value = "ItemQuantity";
                grn.Cell("M1").Value = "Discount";
                grn.Cell("N1").Value = "StoreCode";
                grn.Cell("O1").Value = "CostCenterCode";
                grn.Cell("P1").Value = "UnitCode";
                grn.Cell("Q1").Value = "TaxCode";
                grn.Cell("R1").Value = "PercentageTax";
                grn.Cell("S1").Value = "TaxAmount";
                grn.Cell("T1").Value = "RowNote";
                grn.Cell("U1").Value = "Reference";


                int row = 2;
                for (int j = 0; j < order.OrderItems.Count; j++)
                {
                    grn.Cell($"J{row}").Value = order.OrderItems[j].Item.Code;
                    grn.Cell($"K{row}").Value = order.OrderItems[j].ItemPrice;
                    grn.Cell($"L{row}").Value = order.OrderItems[j].Quantity;
                    grn.Cell($"M{row}").Value = order.OrderItems[j].Discount;
                    grn.Cell($"N{row}").Value = order.OrderItems[j].Store?.Code;
                    grn.Cell($"O{row}").Value = order.OrderItems[j].CostCenter?.Code;
                    grn.Cell($"P{row}").Value = order.OrderItems[j].Unit?.Code;
                    grn.Cell($"Q{row}").Value = order.OrderItems[j].Tax?.Code;
                    grn.Cell($"R{row}").Value = order.OrderItems[j].PercentageTax;
                    grn.Cell($"S{row}").Value = order.OrderItems[j].TaxAmount;
                    grn.Cell($"T{row}").Value = order.OrderItems[j].Note;
                    grn.Cell($"U{row}").Value = order.OrderItems[j].Reference;
                    row++;
                }
                // The file is saved in the chosen folder and named after the order code and
                // today's date in ddMMyyyy form.
                workbook.SaveAs(selectedFolderPath + $"\\OrderItems_{order.Code}_{DateTime.Now.ToString("ddMMyyyy")}.xlsx");
            }
            // Runs after the workbook is disposed and the file is written. UseShellExecute is true
            // so the directory path opens through the shell instead of being started as a program.
            Process.Start(new ProcessStartInfo(selectedFolderPath)
            {
                UseShellExecute = true
            });
            return "the file saved successfuly at " + selectedFolderPath;
        }
        #endregion

        #region Order Canceled
        /// <summary>
        /// Prepares an unsaved cancellation record: its code is the highest stored code plus one,
        /// its number comes from the last stored number, the given order is its parent, and its
        /// status is Cancelled.
        /// </summary>
        public async Task<OrderCanceledVO> GetNewOrderCanceled(OrderVO order = null)
        {
            OrderCanceledVO orderCanceled = new OrderCanceledVO();

            // Code & Number
            orderCanceled.Code = await dao.GetLastCodePlusOne<OrderCanceledVO>("", "", "", nameof(orderCanceled.Code));
            orderCanceled.Number = await dao.GetLastNumber(typeof(OrderCanceledVO), "", "");
            orderCanceled.OrderParent = order;
            orderCanceled.Status = OrderVO.Statuses.Cancelled;

            return orderCanceled;
        }

        public async Task<OrderCanceledVO> GetOrderCanceledBy(Guid id)
        {
            return await new OrderDAO().GetOrderCanceledBy(id);
        }

        /// <summary>
        /// Validates, copies the parent's Kind and OrderType onto the record, gives the parent the
        /// record's status (Cancelled or Deleted, as validation allows) and merges the record.
        /// </summary>
        public async Task<string> Persist(OrderCanceledVO orderCanceled)
        {
            await OrderCanceledValidation(orderCanceled);
            orderCanceled.Kind = orderCanceled.OrderParent.Kind;
            orderCanceled.Type = orderCanceled.OrderParent.OrderType;
            orderCanceled.OrderParent.Status = orderCanceled.Status;
            return await dao.MergeAsync(orderCanceled);
        }

        private async Task OrderCanceledValidation(OrderCanceledVO orderCanceled)
        {
            // Runs the full order validation on the parent, which can also renumber its code or
            // number and remove its blank rows.
            await orderValidation(orderCanceled.OrderParent);

            if (string.IsNullOrEmpty(orderCanceled.Code))
            {
                throw new BEException("Code", BEException.MessageNumber.FieldIsNull);
            }
            bool isExistedCode = orderCanceled.Id != Guid.Empty;   // check the existance code only if the record is existed because on new enquiry, the code is auto incremented
            if (isExistedCode)
            {
                isExistedCode = await dao.IsCodeExist(orderCanceled.GetType(), orderCanceled.Id, orderCanceled.Code, nameof(orderCanceled.Code), "");
            }
            if (isExistedCode)
            {
                throw new BEException(orderCanceled.Code, BEException.MessageNumber.CodeExist);
            }
            if (orderCanceled.OrderParent == null)
            {
                throw new BEException("order", BEException.MessageNumber.FieldIsNull);
            }

            // Only Cancelled and Deleted are accepted; any other status is reported with the
            // status name.
            if (orderCanceled.Status != OrderVO.Statuses.Cancelled && orderCanceled.Status != OrderVO.Statuses.Deleted)
            {
                throw new BEException(orderCanceled.Status.ToString(), BEException.MessageNumber.FieldIsNull);
            }

            // For a new record only, an order that already has a cancellation record is rejected,
            // so each order gets at most one through this path.
            bool isOrderExist = orderCanceled.Id == Guid.Empty;   // check the order repeataion .. if we create the record the order is not
            if (isOrderExist)
            {
                isOrderExist = (await new OrderDAO().GetOrderCanceledIdByOrder(orderCanceled.OrderParent.Id)) != Guid.Empty;
            }
            if (isOrderExist)
            {
                throw new BEException(orderCanceled.OrderParent.Code, BEException.MessageNumber.OrderExsitForOrderCanceled);
            }
        }

        /// <summary>
        /// Columns: id, code, number, date, reason, status, kind, type, then parent order id and
        /// code.
        /// </summary>
        public async Task<IList<OrderCanceledVO>> GetOrderCanceledListBy(DateTime fromDate, DateTime toDate, Guid orderId, OrderVO.Statuses? status, OrderVO.Kinds? kind, OrderVO.OrderTypes? type)
        {
            IList rows = await new OrderDAO().GetOrderCanceledListBy(fromDate, toDate, orderId, status, kind, type);
            IList<OrderCanceledVO> orderCanceledList = new List<OrderCanceledVO>();
            int i = 0;
            foreach (object[] row in rows)
            {
                i = 0;
                OrderCanceledVO orderCanceled = new OrderCanceledVO();
                orderCanceled.Id = (Guid)row[i++];
                orderCanceled.Code = Convert.ToString(row[i++]);
                orderCanceled.Number = Convert.ToInt32(row[i++]);
                orderCanceled.Date = Convert.ToDateTime(row[i++]);
                orderCanceled.Reason = Convert.ToString(row[i++]);
                orderCanceled.Status = (OrderVO.Statuses)row[i++];
                orderCanceled.Kind = (OrderVO.Kinds)row[i++];
                orderCanceled.Type = (OrderVO.OrderTypes)row[i++];
                orderCanceled.OrderParent = new OrderVO();
                orderCanceled.OrderParent.Id = (Guid)row[i++];
                orderCanceled.OrderParent.Code = Convert.ToString(row[i++]);
                orderCanceledList.Add(orderCanceled);
            }
            return orderCanceledList;
        }

        public async Task<Guid> GetOrderCanceledByOrder(OrderVO order)
        {
            return (await new OrderDAO().GetOrderCanceledIdByOrder(order.Id));
        }

        /// <summary>
        /// Undoes a cancellation: the parent is reloaded and its status set back to New, then the
        /// record is merged with that parent and deleted.
        /// </summary>
        public async Task<string> Delete(OrderCanceledVO orderCanceled)
        {
            orderCanceled.OrderParent = await dao.GetOrderBy(orderCanceled.OrderParent.Id);
            orderCanceled.OrderParent.Status = OrderVO.Statuses.New;
            await dao.MergeAsync(orderCanceled);
            return await dao.DeleteAsync(orderCanceled);
        }
        #endregion

        #region 

        /// <summary>
        /// Sets the quantity to 0 before throwing, so a fractional quantity such as 1.5 on an
        /// integer-only item is both cleared on the row and reported.
        /// </summary>
        public void CheckItemQuantity(ref OrderItemVO orderItem)
        {
            if (orderItem.Quantity % 1 != 0 && orderItem.Item.QuantityIsInteger == CommonVO.ToggleOption.On)
            {
                orderItem.Quantity = 0;
                throw new BEException("Quantity - 1 , 23 , 456", BEException.MessageNumber.InvalidFormat);
            }
        }
        #endregion

        #region
        /// <summary>
        /// Looks an order up by code within a property, loading the default property for orderType
        /// when none is given.
        /// </summary>
        public async Task<OrderVO> GetOrderBy(string code, OrderVO.OrderTypes orderType, OrderPropertiesVO orderProperty)
        {
            if (orderProperty == null)
            {
                orderProperty = await new OrderPropertiesDAO().GetDefualtProbertyBy(orderType);
            }
            return await dao.GetOrderBy(code, orderProperty);
        }
        #endregion

        #region Order List for Report
        /// <summary>
        /// Maps 45 columns per row. Columns 0–8 are header values, 17 is kind, 18–21 the property,
        /// 22–24 note and tax totals, 36 special number, and 39–44 touch-screen flag, deletion
        /// flag, gross total, editing user names and order time. Optional groups lead with a column
        /// that is null when absent: customer/supplier 9–14, cost center 15–16, shipping address
        /// 25–35, representative 37–38. A null lead skips the whole group, keeping later columns
        /// aligned. CompleteDateTime is read as a nullable DateTime.
        /// </summary>
        public async Task<IList<OrderVO>> GetOrderListBy(DateTime fromDate, DateTime toDate, bool dueDate, IList<Guid> itemIds, Guid? store, Guid? itemGroup, Guid? itemClass, OrderVO.Kinds? kind, BranchVO branch, Guid? currencyId, CostCenterVO costCenter, string clientName, string bookNumber, string document, string note, IList<Guid> userIds, OrderPropertiesVO orderProperty, OrderVO.OrderTypes? orderType, IList<OrderVO.Statuses> statusList, bool useTime, DateTime fromTime, DateTime toTime, CustomerSupplierVO customerSupplier)
        {
            IList rows = await dao.GetOrderListBy(fromDate, toDate, dueDate, itemIds, store, itemGroup, itemClass, kind, branch, currencyId, costCenter, clientName, bookNumber, document, note, userIds, orderProperty, orderType, statusList, useTime, fromTime, toTime, customerSupplier);
            IList<OrderVO> voList = new List<OrderVO>();
            int i = 0;

            foreach (object[] row in rows)
            {
                i = 0;
                OrderVO vo = new OrderVO
                {
                    Id = (Guid)row[i++],
                    Code = Convert.ToString(row[i++]),
                    OrderDate = Convert.ToDateTime(row[i++]),
                    CompleteDateTime = (DateTime?)row[i++],
                    OrderType = (OrderVO.OrderTypes)row[i++],
                    Status = (OrderVO.Statuses)row[i++],
                    OrderTotal = Convert.ToDecimal(row[i++]),
                    DiscountedMoney = Convert.ToDecimal(row[i++]),
                    OrderTotalNet = Convert.ToDecimal(row[i++])
                };
                if (row[i] != null)
                {
                    vo.CustomerSupplier = new()
                    {
                        Code = Convert.ToString(row[i++]),
                        LocalName = Convert.ToString(row[i++]),
                        EnglishName = Convert.ToString(row[i++]),
                        Kind = (CustomerSupplierVO.Kinds)row[i++],
                        TaxNumber = Convert.ToString(row[i++]),
                        CellPhone = Convert.ToString(row[i++]),
                    };
                }
                else
                {
                    i += 6;
                }
                if (row[i] != null)
                {
                    vo.CostCenter = new()
                    {
                        LocalName = Convert.ToString(row[i++]),
                        EnglishName = Convert.ToString(row[i++]),
                    };
                }
                else
                {
                    i += 2;
                }
                vo.Kind = (OrderVO.Kinds)row[i++];
                vo.OrderProperty = new()
                {
                    Id = (Guid)row[i++],
                    Code = Convert.ToString(row[i++]),
                    LocalName = Convert.ToString(row[i++]),
                    EnglishName = Convert.ToString(row[i++])
                };
                vo.Note = Convert.ToString(row[i++]);
                vo.TotalNetExcludingTax = Convert.ToDecimal(row[i++]);
                vo.TaxAmountTotal = Convert.ToDecimal(row[i++]);

                if (row[i] != null)
                {
                    vo.ShippingAddress = new()
                    {
                        Id = (Guid)row[i++],
                        LocalName = Convert.ToString(row[i++]),
                        EnglishName = Convert.ToString(row[i++]),
                        Fax = Convert.ToString(row[i++]),
                        LandPhone = Convert.ToString(row[i++]),
                        CellPhone = Convert.ToString(row[i++]),
                        Email = Convert.ToString(row[i++]),
                        WebSite = Convert.ToString(row[i++]),
                        HomeAdrees = Convert.ToString(row[i++]),
                        WorkAdrees = Convert.ToString(row[i++]),
                        PostCode = Convert.ToString(row[i++]),
                    };
                }
                else
                {
                    i += 11;
                }
                vo.SpecialNumber = Convert.ToString(row[i++]);

                if (row[i] != null)
                {
                    vo.Representative = new() { LocalName = Convert.ToString(row[i++]), EnglishName = Convert.ToString(row[i++]) };
                }
                else
                {
                    i += 2;
                }
                vo.OrderProperty.IsTouchScreen = Convert.ToBoolean(row[i++]);
                vo.IsDeleted = Convert.ToBoolean(row[i++]);
                vo.TotalGross = Convert.ToDecimal(row[i++]);
                vo.UserEdited = new()
                {
                    LocalName = Convert.ToString(row[i++]),
                    EnglishName = Convert.ToString(row[i++])
                };
                vo.OrderTime = Convert.ToDateTime(row[i++]);
                voList.Add(vo);
            }
            return voList;
        }

        #endregion

        #region Open Order and Closed Order with StoreList
        /// <summary>
        /// Returns stores of kind Class restricted by Id to the item groups listed on the property;
        /// an empty group list returns all of them.
        /// </summary>
        public async Task<IList<StoreVO>> GetStoreListBy(OrderPropertiesVO orderProperty)
        {
            IList<StoreVO> propertyStoreList = orderProperty.OrderItemGroups.Select(x => x.ItemGroup).ToList();

            IList<StoreVO> stores = await new StoreDAO().GetStoreListBy(StoreVO.Kinds.Class, string.Empty);

            if (propertyStoreList == null || propertyStoreList.Count == 0)
            {
                return stores;
            }

            return stores.Where(store => propertyStoreList.Any(pStore => pStore.Id == store.Id)).ToList();
        }

        #endregion

        #region LoadList Reads
        /// <summary>
        /// Returns lookup lists in fixed positions: 0 the stores from GetStoreListBy, 1
        /// ItemAttribute entries of kind Size, 2 stores of kind Store, 3 cost centers, 4 the
        /// company-taxable flag and 5 taxes. Callers read by index, so the order of the Add calls
        /// is part of the contract.
        /// </summary>
        public async Task<ArrayList> GetOrderObjectLoadList(OrderPropertiesVO orderProperty)
        {
            ArrayList arrayList = new ArrayList();

            IList<StoreVO> stores = await this.GetStoreListBy(orderProperty);
            arrayList.Add(stores);

            IList<ItemAttributeVO> colors = await new ItemAttributeDAO().GetAttributeBy(ItemAttributeVO.Kinds.Size);
            arrayList.Add(colors);

            IList<StoreVO> itemGroups = await new StoreDAO().GetBy(StoreVO.Kinds.Store, "");
            arrayList.Add(itemGroups);

            IList<CostCenterVO> costCenters = await new CostCenterDAO().GetCostCenterAll(CostCenterVO.ObjectKinds.CostCenter);
            arrayList.Add(costCenters);

            bool isCompanyTaxable = await new TaxSettingDAO().isCompanyTaxable();
            arrayList.Add(isCompanyTaxable);

            if (isCompanyTaxable)
            {
                // The tax kind none is equaled to inclusive
                TaxVO.TaxKinds kind = TaxVO.TaxKinds.SaleTax;
                // Purchase orders load purchase taxes, and every other order type loads sale
                // taxes. A company that is not taxable gets an empty list at the same position.
                if (orderProperty.OrderType == OrderVO.OrderTypes.Purchase_Invoice)
                {
                    kind = TaxVO.TaxKinds.PurchaseTax;
                }
                IList<TaxVO> taxs = await new TaxDAO().GetTaxsBy("", kind);
                arrayList.Add(taxs);
            }
            else
            {
                arrayList.Add(new List<TaxVO>());
            }

            return arrayList;
        }

        /// <summary>
        /// Picks the tax for one grid row and applies it. rowHandle must index the list. The order
        /// type comes from the first row with a parent, and First throws when no row has one. The
        /// item's own sale or purchase tax wins. A taxable item without one falls back to
        /// taxDefault, which is loaded from TaxDAO when null. Without any tax, the row's Tax,
        /// TaxAmount and PercentageTax are cleared. Order types other than the two invoice types
        /// use no item tax and, on the fallback, only a passed taxDefault.
        /// </summary>
        public async Task<OrderItemVO> InsertTaxForItem(IList<OrderItemVO> orderItemList, ItemVO currentItem, int rowHandle, TaxVO taxDefault, bool isTaxable)
        {
            if (orderItemList == null || orderItemList.Count <= 0)
            {

                throw new ArgumentNullException(nameof(orderItemList));
            }
            if (rowHandle < 0 || rowHandle >= orderItemList.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(rowHandle));
            }

            TaxVO taxOrder = null;
            OrderVO.OrderTypes orderType = orderItemList.First(o=>o.OrderParent!=null).OrderParent.OrderType;
            if (orderType == OrderVO.OrderTypes.Sales_Invoice)
            {
                if (currentItem.SaleTax != null)
                {
                    taxOrder = currentItem.SaleTax;
                }
            }
            else if (orderType == OrderVO.OrderTypes.Purchase_Invoice)
            {
                if (currentItem.PurchaseTax != null)
                {
                    taxOrder = currentItem.PurchaseTax;
                }
            }

            if (taxOrder == null && currentItem.TaxKind == ItemVO.TaxKinds.Taxable)
            {
                if (taxDefault == null && orderType == OrderVO.OrderTypes.Purchase_Invoice)
                {
                    taxDefault = await new TaxDAO().GetDefaultTax(TaxVO.TaxKinds.PurchaseTax);
                }
                else if (taxDefault == null && orderType == OrderVO.OrderTypes.Sales_Invoice)
                {
                    taxDefault = await new TaxDAO().GetDefaultTax(TaxVO.TaxKinds.SaleTax);
                }

                taxOrder = taxDefault;
            }

            if (taxOrder != null)
            {
                // Unproxy is applied before the tax is attached, so the row holds the object
                // Unproxy returns.
                taxOrder = taxOrder.Unproxy();

                insertTaxForOrder(taxOrder, orderItemList[rowHandle], isTaxable);
            }
            else
            {
                orderItemList[rowHandle].Tax = null;
                orderItemList[rowHandle].TaxAmount = 0;
                orderItemList[rowHandle].PercentageTax = 0;
            }

            return orderItemList[rowHandle];
        }

        /// <summary>
        /// A non-taxable context or item clears Tax and PercentageTax but leaves TaxAmount as it
        /// was; otherwise the row takes the tax and its percentage.
        /// </summary>
        public OrderItemVO insertTaxForOrder(TaxVO tax, OrderItemVO orderItem, bool isTaxable)
        {
            if (!isTaxable || orderItem.Item.TaxKind == ItemVO.TaxKinds.NonTaxable)
            {
                orderItem.Tax = null;
                orderItem.PercentageTax = 0;
                return orderItem;
            }

            orderItem.Tax = tax;
            orderItem.PercentageTax = tax.PercentageTax;
            return orderItem;
        }

        /// <summary>
        /// Reads the order id, the property id, the RepPasswordRequest flag and, when present, the
        /// representative id. Representative stays unset when that column is null, and a missing
        /// row throws.
        /// </summary>
        public async Task<OrderVO> GetOrderForCheckingRepPassword(Guid orderId)
        {
            object[] row = await dao.GetOrderForCheckingRepPassword(orderId) as object[];
            if (row != null)
            {
                int i = 0;
                OrderVO orderVO = new()
                {
                    Id = (Guid)row[i++],
                    OrderProperty = new OrderPropertiesVO { Id = (Guid)row[i++], RepPasswordRequest = Convert.ToBoolean(row[i++]) },
                };
                if (row[i] != null)
                {
                    orderVO.Representative = new()
                    {
                        Id = (Guid)row[i++]
                    };
                }
                return orderVO;
            }
            else
            {
                throw new Exception("Order not found for checking representative password.");
            }
        }
        /// <summary>
        /// Returns a copy of the property's cost-center list extended with one blank entry for each
        /// cost center not yet present, sorted by CostCenter.Number. The input list itself is not
        /// modified. Example: with entries for A and an input of A and B, one new entry for B is
        /// added.
        /// </summary>
        public IList<OrderPropertyCostCenterVO> GetOrderPropertyCostCenterBy(IList<OrderPropertyCostCenterVO> orderPropertyCostCenterList, IList<CostCenterVO> costCenterList)
        {
            IList<OrderPropertyCostCenterVO> orderPropertyCostCenterListCloned = new List<OrderPropertyCostCenterVO>(orderPropertyCostCenterList);
            foreach (CostCenterVO costCenter in costCenterList)
            {
                if (!orderPropertyCostCenterList.Any(x => x.CostCenter.Id == costCenter.Id))
                {

                    OrderPropertyCostCenterVO orderPropertyCostCenterVO = new();
                    orderPropertyCostCenterVO.CostCenter = costCenter;
                    orderPropertyCostCenterListCloned.Add(orderPropertyCostCenterVO);
                }
            }

            return orderPropertyCostCenterListCloned.OrderBy(x => x.CostCenter.Number).ToList();
        }

        /// <summary>
        /// Writes only the Status column of a stored order; a null order, or one without an Id,
        /// throws ArgumentNullException.
        /// </summary>
        public async Task<string> UpdateOrderStatus(OrderVO order)
        {
            if (order == null || order.Id == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(order));
            }

            return await dao.UpdateAsync(order, nameof(OrderVO.Status), order.Status);
        }

        /// <summary>
        /// Maps 80 columns per row: 0–11 row values, 12–25 order header, 26 optional order time,
        /// 27–28 currency, 29–31 customer/supplier, 32–33 branch, and 34–54 code and name triples
        /// for item, unit, tax, store, ItemColor, ItemSize and cost center. Then come 55–58
        /// property, 59 optional CompleteType, 60–62 item group, 63–68 editing user, representative
        /// and authorised user, and 69–79 optional shipping address. Each optional column or group
        /// is skipped as a whole when null, so the columns after it keep their places.
        /// </summary>
        public async Task<IList<OrderItemVO>> GetOrderItemStatusBy(DateTime from, DateTime to, IList<Guid> itemIds, Guid? store, Guid? itemGroup, Guid? itemClass, BranchVO branch, OrderItemVO.ReportModes reportMode, IList<Guid> propertyIdList, List<OrderVO.Kinds> orderKinds, List<OrderVO.OrderTypes> orderTypes, List<Guid> groupIds, bool useTime, DateTime fromTime, DateTime toTime)
        {
            IList rows = await new OrderDAO().GetOrderItemStatusBy(from, to, itemIds, store, itemGroup, itemClass, branch, reportMode, propertyIdList, orderKinds, orderTypes, groupIds, useTime, fromTime, toTime);
            OrderItemVO orderItemVO = null;
            int counter = 0;
            IList<OrderItemVO> voList = new List<OrderItemVO>();
            foreach (object[] rw in rows)
            {
                counter = 0;
                orderItemVO = new();
                orderItemVO.Id = (System.Guid)rw[counter++];
                orderItemVO.Quantity = Convert.ToDecimal(rw[counter++]);
                orderItemVO.QuantityDelivered = Convert.ToDecimal(rw[counter++]);
                orderItemVO.QuantityLeft = Convert.ToDecimal(rw[counter++]);
                orderItemVO.ItemPrice = Convert.ToDecimal(rw[counter++]);
                orderItemVO.PercentageTax = Convert.ToDecimal(rw[counter++]);
                orderItemVO.TaxAmount = Convert.ToDecimal(rw[counter++]);
                orderItemVO.Discount = Convert.ToString(rw[counter++]);
                orderItemVO.Total = Convert.ToDecimal(rw[counter++]);
                orderItemVO.Note = Convert.ToString(rw[counter++]);
                orderItemVO.DiscountedMoney = Convert.ToDecimal(rw[counter++]);
                orderItemVO.TotalNetDelivered = Convert.ToDecimal(rw[counter++]);

                orderItemVO.OrderParent = new OrderVO();
                orderItemVO.OrderParent.Id = (Guid)rw[counter++];
                orderItemVO.OrderParent.OrderDate = Convert.ToDateTime(rw[counter++]);
                orderItemVO.OrderParent.Code = Convert.ToString(rw[counter++]);
                orderItemVO.OrderParent.SpecialNumber = Convert.ToString(rw[counter++]);
                orderItemVO.OrderParent.BookNumber = Convert.ToString(rw[counter++]);
                orderItemVO.OrderParent.Document = Convert.ToString(rw[counter++]);
                orderItemVO.OrderParent.CurrencyEquivalent = Convert.ToDecimal(rw[counter++]);
                orderItemVO.OrderParent.DueDate = Convert.ToDateTime(rw[counter++]);
                orderItemVO.OrderParent.Kind = (OrderVO.Kinds)rw[counter++];
                orderItemVO.OrderParent.Status = (OrderVO.Statuses)rw[counter++];
                orderItemVO.OrderParent.OrderType = (OrderVO.OrderTypes)rw[counter++];
                orderItemVO.OrderParent.OrderTotal = Convert.ToDecimal(rw[counter++]);
                orderItemVO.OrderParent.OrderTotalNet = Convert.ToDecimal(rw[counter++]);
                orderItemVO.OrderParent.ClientName = Convert.ToString(rw[counter++]);
                if (rw[counter] != null)
                {
                    orderItemVO.OrderParent.OrderTime = Convert.ToDateTime(rw[counter++]);
                }
                else
                {
                    counter++;
                }
                orderItemVO.OrderParent.Currency = new CurrencyVO();
                orderItemVO.OrderParent.Currency.LocalName = Convert.ToString(rw[counter++]);
                orderItemVO.OrderParent.Currency.EnglishName = Convert.ToString(rw[counter++]);

                orderItemVO.OrderParent.CustomerSupplier = new CustomerSupplierVO();
                orderItemVO.OrderParent.CustomerSupplier.LocalName = Convert.ToString(rw[counter++]);
                orderItemVO.OrderParent.CustomerSupplier.EnglishName = Convert.ToString(rw[counter++]);
                orderItemVO.OrderParent.CustomerSupplier.CellPhone = Convert.ToString(rw[counter++]);

                orderItemVO.OrderParent.Branch = new BranchVO();
                orderItemVO.OrderParent.Branch.LocalName = Convert.ToString(rw[counter++]);
                orderItemVO.OrderParent.Branch.EnglishName = Convert.ToString(rw[counter++]);

                orderItemVO.Item = new ItemVO();
                orderItemVO.Item.Code = Convert.ToString(rw[counter++]);
                orderItemVO.Item.LocalName = Convert.ToString(rw[counter++]);
                orderItemVO.Item.EnglishName = Convert.ToString(rw[counter++]);

                orderItemVO.Unit = new ItemAttributeVO();
                orderItemVO.Unit.Code = Convert.ToInt32(rw[counter++]);
                orderItemVO.Unit.LocalName = Convert.ToString(rw[counter++]);
                orderItemVO.Unit.EnglishName = Convert.ToString(rw[counter++]);

                orderItemVO.Tax = new TaxVO();
                orderItemVO.Tax.Code = Convert.ToString(rw[counter++]);
                orderItemVO.Tax.LocalName = Convert.ToString(rw[counter++]);
                orderItemVO.Tax.EnglishName = Convert.ToString(rw[counter++]);

                orderItemVO.Store = new StoreVO();
                orderItemVO.Store.Code = Convert.ToString(rw[counter++]);
                orderItemVO.Store.LocalName = Convert.ToString(rw[counter++]);
                orderItemVO.Store.EnglishName = Convert.ToString(rw[counter++]);

                orderItemVO.ItemColor = new ItemAttributeVO();
                orderItemVO.ItemColor.Code = Convert.ToInt32(rw[counter++]);
                orderItemVO.ItemColor.LocalName = Convert.ToString(rw[counter++]);
                orderItemVO.ItemColor.EnglishName = Convert.ToString(rw[counter++]);

                orderItemVO.ItemSize = new ItemAttributeVO();
                orderItemVO.ItemSize.Code = Convert.ToInt32(rw[counter++]);
                orderItemVO.ItemSize.LocalName = Convert.ToString(rw[counter++]);
                orderItemVO.ItemSize.EnglishName = Convert.ToString(rw[counter++]);


                orderItemVO.CostCenter = new CostCenterVO();
                orderItemVO.CostCenter.Code = Convert.ToString(rw[counter++]);
                orderItemVO.CostCenter.LocalName = Convert.ToString(rw[counter++]);
                orderItemVO.CostCenter.EnglishName = Convert.ToString(rw[counter++]);

                orderItemVO.OrderParent.OrderProperty = new OrderPropertiesVO();
                orderItemVO.OrderParent.OrderProperty.Id = (Guid)rw[counter++];
                orderItemVO.OrderParent.OrderProperty.IsTouchScreen = Convert.ToBoolean(rw[counter++]);
                orderItemVO.OrderParent.OrderProperty.LocalName = Convert.ToString(rw[counter++]);
                orderItemVO.OrderParent.OrderProperty.EnglishName = Convert.ToString(rw[counter++]);

                if (rw[counter] == null)
                {
                    counter++;
                }
                else
                {

                    orderItemVO.OrderParent.OrderProperty.CompleteType = (OrderPropertiesVO.CompleteTypes)(rw[counter++]);
                }


                orderItemVO.Item.ItemGroup = new StoreVO();
                orderItemVO.Item.ItemGroup.Code = Convert.ToString(rw[counter++]);
                orderItemVO.Item.ItemGroup.LocalName = Convert.ToString(rw[counter++]);
                orderItemVO.Item.ItemGroup.EnglishName = Convert.ToString(rw[counter++]);

                orderItemVO.OrderParent.UserEdited = new UserVO();
                orderItemVO.OrderParent.UserEdited.LocalName = Convert.ToString(rw[counter++]);
                orderItemVO.OrderParent.UserEdited.EnglishName = Convert.ToString(rw[counter++]);

                orderItemVO.OrderParent.Representative = new Data.VO.Accounts.Representative.RepresentativeVO();
                orderItemVO.OrderParent.Representative.LocalName = Convert.ToString(rw[counter++]);
                orderItemVO.OrderParent.Representative.EnglishName = Convert.ToString(rw[counter++]);

                orderItemVO.AuthorisedUser = new UserVO();
                orderItemVO.AuthorisedUser.LocalName = Convert.ToString(rw[counter++]);
                orderItemVO.AuthorisedUser.EnglishName = Convert.ToString(rw[counter++]);

                if (rw[counter] != null)
                {
                    orderItemVO.OrderParent.ShippingAddress = new ContactVO()
                    {
                        Id = (Guid)rw[counter++],
                        LocalName = Convert.ToString(rw[counter++]),
                        EnglishName = Convert.ToString(rw[counter++]),
                        Fax = Convert.ToString(rw[counter++]),
                        LandPhone = Convert.ToString(rw[counter++]),
                        CellPhone = Convert.ToString(rw[counter++]),
                        Email = Convert.ToString(rw[counter++]),
                        WebSite = Convert.ToString(rw[counter++]),
                        HomeAdrees = Convert.ToString(rw[counter++]),
                        WorkAdrees = Convert.ToString(rw[counter++]),
                        PostCode = Convert.ToString(rw[counter++])
                    };
                }
                else
                {
                    counter += 11;
                }
                voList.Add(orderItemVO);
            }
            return voList;
        }
        #endregion

        #region Floor Plan
        /// <summary>
        /// Returns the open order for a table or, when none exists, a new order from the property
        /// with its blank rows cleared.
        /// </summary>
        internal async Task<OrderVO> GetOrderByFloorPlanId(Guid floorPlanId, OrderPropertiesVO orderProperty)
        {
            Guid orderId = await new OrderDAO().GetOrderId_ForTable(floorPlanId);
            if (orderId == Guid.Empty)
            {
                OrderVO newOrderResult = await GetNewOrder(orderProperty);
                newOrderResult.OrderItems.Clear();
                return newOrderResult;
            }
            return await dao.GetOrderById(orderId);
        }

        /// <summary>
        /// Moves all rows of order onto the order already open on the target table, then cancels
        /// the source order. The target must be in Orderd status and have an order. Both orders are
        /// reloaded. Each source row is cloned with an empty Id so it is inserted as a new row of
        /// the target, and the target is persisted with full validation. The source table is then
        /// marked Merged and detached, and a cancellation record explaining the merge is persisted,
        /// which sets the source order's status to Cancelled.
        /// </summary>
        internal async Task<string> Merge(OrderVO order, FloorPlanVO tagetfloorPlan)
        {
            if (tagetfloorPlan.Status != FloorPlanVO.Statuses.Orderd)
            {
                throw new Exception("please choos a table that is booked");
            }

            Guid orderId = await new OrderDAO().GetOrderId_ForTable(tagetfloorPlan.Id);
            if (orderId == Guid.Empty)
            {
                throw new Exception("please choos a table that is booked");
            }
            OrderVO tagetOrder = await dao.GetOrderById(orderId);
            order = await dao.GetOrderById(order.Id);
            foreach (OrderItemVO orderItem in order.OrderItems)
            {
                OrderItemVO newOrderItem = orderItem.EntityClone();
                newOrderItem.Id = Guid.Empty;
                newOrderItem.OrderParent = tagetOrder;
                tagetOrder.OrderItems.Add(newOrderItem);
            }
            await Persist(tagetOrder);

            OrderCanceledVO orderCanceled = await GetNewOrderCanceled(order);


            await new FloorPlanBE().UpdateFloorPlanStatus(order.FloorPlan, FloorPlanVO.Statuses.Merged);
            order.FloorPlan = null;
            orderCanceled.Type = order.OrderType;
            // For example, merging order 17 into order 12 gives "Order merged into target Order
            // No. 12 from Order No. 17."
            orderCanceled.Reason = $"Order merged into target Order No. {tagetOrder.Code} from Order No. {order.Code}.";
            return await Persist(orderCanceled);
        }

        /// <summary>
        /// Marks the order's table Merged in memory and through two column updates, status and
        /// LastUpdated, then detaches the table from the order.
        /// </summary>
        private async Task MarkOrderFloorPlanAsCompleted(OrderVO order)
        {
            order.FloorPlan.Status = FloorPlanVO.Statuses.Merged;
            await dao.UpdateAsync(order.FloorPlan, nameof(order.FloorPlan.Status), FloorPlanVO.Statuses.Merged);
            await dao.UpdateAsync(order.FloorPlan, nameof(order.FloorPlan.LastUpdated), DateTime.Now);
            order.FloorPlan = null;
        }
        #endregion

        #region Print
        /// <summary>
        /// Returns the rows to print. A saved order is reloaded first, so unsaved edits are not
        /// printed. Special-offer rows whose parent hides them in print are removed. When the
        /// property prints only saved orders, an unsaved order with printLastOrder set is replaced
        /// by the last stored one. A null result gives an empty list; otherwise blank rows, hidden
        /// offer rows and rows with RowStatus NotString are left out.
        /// </summary>
        public async Task<IList<OrderItemVO>> PrepareOrderForReport(OrderVO order, bool printLastOrder = false)
        {
            OrderDAO dao = new();
            if (order.Id != Guid.Empty)
            {
                order = await dao.GetOrderById(order.Id);
            }

            #region SpecialOffer
            if (order.OrderItems.Any(o => o.Item != null && o.Item.IsSpecialOfferEnable))
            {
                IList<OrderItemVO> orderItemList = new List<OrderItemVO>();
                orderItemList.AddRange(order.OrderItems.Where(o => o.itemSpecialOfferParent != null && o.itemSpecialOfferParent.HideSpecialOfferInPrint).ToList());
                order.OrderItems = order.OrderItems.Except(orderItemList).ToList();
            }
            #endregion

            if (order.OrderProperty.PrintAfterSaveOnly && order.Id == Guid.Empty && printLastOrder)
            {
                // The special-offer filter is repeated on orderItems below because this
                // replacement order is loaded after the first filter ran.
                order = await dao.GetLastInvoice(order);
            }
            if (order == null)
            {
                return new List<OrderItemVO>();
            }
            var orderItems = order.OrderItems.Where(o => o.Item != null).ToList();
            if (orderItems.Any(o => o.Item != null && o.Item.IsSpecialOfferEnable))
            {
                orderItems = orderItems.Where(o => o.itemSpecialOfferParent == null || !o.itemSpecialOfferParent.HideSpecialOfferInPrint).ToList();
            }

            return orderItems.Where(x => x.RowStatus != InvoiceItemVO.RowStatuses.NotString).ToList();
        }
        #endregion
    }
}
