/*
 * Saves an invoice and carries out the side effects of saving it. Persist validates the invoice
 * and then takes one of two paths. A held invoice has its items posted, its order quantities and
 * statuses synced, and is merged at once. Any other invoice is posted or unposted, stamped,
 * numbered and locked, then merged, after which costing statuses, post-merge work and a WhatsApp
 * notice follow. The helpers share the invoiceSetting and DAO fields of the partial class, and
 * several of them read or write the linked order items, vouchers and files. SendToZatca is a
 * separate entry point that reports a saved sale or sale return.
 */
using Business.Accounts;
using Business.Commons;
using Business.SaudiRSD;
using Data;
using Data.CommonMethods;
using Data.DAO.Accounts;
using Data.DAO.Commons;
using Data.DAO.Settings;
using Data.DAO.Store;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Settings;
using Data.VO.Store;
using Data.VO.Store.StockTransfer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static Business.Store.OrderBE;
using InvoiceVO = Data.VO.Store.InvoiceVO;



namespace Business.Store;

public partial class InvoiceBE
{
    /// <summary>
    /// The steps run in a fixed order. Validation sees the raw input. Posting sets IsPost before
    /// lockWithPost reads it, and numbering and order quantities are settled before MergeAsync.
    /// When isAutoSave is false nothing is merged here, and msg stays empty unless
    /// ExecutePostMergeOperations sets it.
    /// </summary>
    public async Task<string> Persist(InvoiceVO invoice, bool isAutoSave = true)
    {
        string msg = "";
        InvoiceDAO dao = new InvoiceDAO();
        // initialize invoice setting
        invoiceSetting = await daoInvoiceSettings.GetInvoiceSettings();

        await invoiceValidation(invoice);

        // A held invoice returns from this branch. It skips the stock transfer, posting, dating,
        // numbering, locking and notification steps below, but its order items are still updated.
        if (invoice.InvoiceOnHold)
        {
            invoice = await InvoiceItemPost(invoice);
            setRowUpdatedCounter(ref invoice);
            await updateOrderQuantity(invoice);
            await updateOrderStatus(invoice);
            msg = await dao.MergeAsync(invoice);
            msg = msg + ", " + "Invoice " + invoice.Code + " is On Hold";

            return msg;
        }
        //removing expiry date from itemExpiryDateOut
        await ItemExpiryDateOutUnpost(invoice, true);

        invoice.Voucher = invoice.Voucher.Unproxy();
        // A voucher whose items are not loaded is fetched again by Id, so posting works on a full
        // voucher rather than a bare reference.
        if (invoice.Voucher != null && invoice.Voucher.Id != Guid.Empty
                                    && invoice.Voucher.VoucherItems == null)
        {
            invoice.Voucher = await new VoucherDAO().getById(invoice.Voucher.Id);
        }

        invoice = await stockTransfer(invoice);

        // PostAnyway is kept true only while the posting steps run and is cleared afterwards, so
        // the merged invoice carries false.
        if (invoice.InvoiceProperty.IsPost || AppBaseEntity.IsAutoPost || invoice.PostAnyway)
        {
            invoice.PostAnyway = true;
            invoice = await InvoiceItemPost(invoice);
            if (invoice.Voucher != null && invoice.Voucher.Id != Guid.Empty)
            {
                invoice.Voucher = invoice.Voucher.Unproxy();
            }
            await InvoiceTeacherPost(invoice);
            invoice.IsPost = true;
            LoyaltyPoint(ref invoice);
            invoice.PostAnyway = false;
        }
        else
        {
            // When none of the three post conditions hold, any earlier posting is reversed, so
            // saving an unposted invoice undoes its postings.
            await InvoiceUnPost(invoice, true, true, false);
        }

        invoice.IsDeleted = false;
        setInvoiceDateTime(ref invoice);
        await setFollowUp(invoice);
        invoiceIsCashedUp(ref invoice);

        await getUnselectedOrderItemSource(invoice);
        await pharmacyRsd(invoice);
        await addSignDocument(invoice);

        // we need to check row counter before persist to database
        setRowUpdatedCounter(ref invoice);
        // This comes after the posting decision, so it reads the final IsPost.
        await lockWithPost(invoice);

        // A new invoice, or one whose number is 0, gets the next number for its invoice property.
        if (invoice.Id == Guid.Empty || invoice.Number == 0)
        {
            invoice.Number = await dao.GetLastInvoiceNumber(invoice.InvoiceProperty.Id);
        }
        // A code that is already taken, or the literal "0", is replaced with the next code for the
        // property.
        if (await _dao.isCodeExist(invoice) || string.Equals(invoice.Code, "0"))
        {
            invoice = await getLastCodeNumber(invoice, invoice.InvoiceProperty);
        }
        await updateOrderQuantity(invoice);

        // This is taken before the merge, because the merge is where a new invoice gets its Id.
        // The notification needs to know whether the invoice was new.
        bool isNew = invoice.Id == Guid.Empty;

        if (isAutoSave)
        {
            msg = await dao.MergeAsync(invoice);
        }

        await RefreshCostingSheetStatuses(invoice);

        msg = await ExecutePostMergeOperations(invoice, isAutoSave, msg);

        await notifyCustomerViaWhatsApp(invoice, isNew);


        return msg;
    }

    /// <summary>
    /// Sends only for a new invoice whose property has a template and whose customer has a cell
    /// phone. Any missing piece returns silently.
    /// </summary>
    private async Task notifyCustomerViaWhatsApp(InvoiceVO invoice, bool isNew)
    {
        if (string.IsNullOrEmpty(invoice.InvoiceProperty.WhatsAppTemplate) || invoice.CustomerSupplier == null || string.IsNullOrEmpty(invoice.CustomerSupplier.CellPhone) || !isNew) return;

        // The API is initialized before Instance is used, with each template field paired in the
        // tuple list.
        await Business.ERP.BrilliantWhatsAppAPI.Initialize(false);
        await Business.ERP.BrilliantWhatsAppAPI.Instance.sendTemplate(invoice.CustomerSupplier.CellPhone, invoice.InvoiceProperty.WhatsAppTemplate, new List<(string key, string value)>()
            {
                (invoice.CustomerSupplier.Name,"person_name"),
                (invoice.Code, "code"),
                (Data.CommonMethods.UserSessionManager.CurrentUser?.Company?.Name, "company_name")
            });
    }

    /// <summary>
    /// Current invoice items are refreshed in memory. The purchase items they reach through costing
    /// links are also refreshed, and only those purchase items have their CostingSheetStatus column
    /// written back here.
    /// </summary>
    private async Task RefreshCostingSheetStatuses(InvoiceVO invoice)
    {
        if (invoice?.InvoiceItems == null) return;

        // Collect affected purchase invoice items
        var affectedPurchaseItems = new HashSet<InvoiceItemVO>();

        // First refresh all current invoice items
        foreach (var invoiceItem in invoice.InvoiceItems.Where(x => x != null))
        {
            invoiceItem.RefreshCostingSheetStatus();
        }

        // Collect purchase invoice items from costing links
        foreach (var invoiceItem in invoice.InvoiceItems.Where(x => x != null))
        {
            // This assumes CostingSheetPurchaseLinks is non-null on every non-null invoice item,
            // because only the links themselves are null-filtered.
            foreach (var link in invoiceItem.CostingSheetPurchaseLinks.Where(x => x != null))
            {
                if (link.PurchaseInvoiceItem != null)
                {
                    link.PurchaseInvoiceItem.RefreshCostingSheetStatus();
                    affectedPurchaseItems.Add(link.PurchaseInvoiceItem);
                }
            }
        }

        // Update purchase invoice items status in database
        foreach (var purchaseItem in affectedPurchaseItems)
        {
            await _dao.UpdateAsync(purchaseItem, nameof(purchaseItem.CostingSheetStatus), purchaseItem.CostingSheetStatus);
        }
    }


    /// <summary>
    /// Takes shelf-tracked quantities out of the shelves' allocated stock. This applies only to
    /// items with shelves enabled, a store and a shelf transaction with lines.
    /// </summary>
    private async Task updateShelfQuantities(InvoiceVO invoice)
    {
        ShelfBE shelfBE = new ShelfBE();
        foreach (var invoiceItem in invoice.InvoiceItems)
        {
            if (invoiceItem.Item != null && invoiceItem.Store != null
                                         && invoiceItem.Item.EnableShelf
                                         && invoiceItem.ShelfTransaction != null)
            {
                var shelfTransactionItemList = invoiceItem.ShelfTransaction.ShelfTransactionItemList;
                if (shelfTransactionItemList != null && shelfTransactionItemList.Count > 0)
                {
                    var shelfQuantityItemList = await shelfBE.GetShelfQuantityItemListBy(invoiceItem.Item, invoiceItem.Store);
                    foreach (var shelfTransactionItem in invoiceItem.ShelfTransaction.ShelfTransactionItemList)
                    {
                        // Lines with zero or negative quantity are skipped. So are lines whose
                        // shelf has no quantity row for this item and store.
                        if (shelfTransactionItem.Quantity <= 0) continue;

                        var shelfQuantityItem = shelfQuantityItemList.FirstOrDefault(o => o.Shelf.Id == shelfTransactionItem.Shelf.Id);
                        if (shelfQuantityItem != null)
                        {
                            // The line quantity is clamped to what is allocated, so the allocation
                            // never goes negative. For example, with 5 allocated and 8 requested,
                            // the line becomes 5 and the new allocation is 0.
                            if (shelfTransactionItem.Quantity > shelfQuantityItem.AllocatedQuantity)
                            {
                                shelfTransactionItem.Quantity = shelfQuantityItem.AllocatedQuantity;
                            }
                            decimal newAllocatedQuantity = shelfQuantityItem.AllocatedQuantity - shelfTransactionItem.Quantity;
                            await _dao.UpdateAsync(shelfQuantityItem, nameof(shelfQuantityItem.AllocatedQuantity), newAllocatedQuantity);

                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns a status message in every case. It returns a settings message when no ZATCA branch
    /// setting exists, a success message after mapping, the exception message on failure, and a "no
    /// need" message otherwise.
    /// </summary>
    public async Task<string> SendToZatca(InvoiceVO invoice)
    {
        try
        {
            BranchVO company = await new BranchDAO().GetZATCASetting();
            if (company == null)
            {
                return "No setting has been completed for ZATCA";
            }

            if (invoice.Kind == InvoiceVO.Kinds.Sale || invoice.Kind == InvoiceVO.Kinds.ReturnSale)
            {
                if (company.ZatcaEnable)
                {
                    // Only sales and sale returns with ZATCA enabled that are unreported qualify,
                    // meaning the status is empty or "NOT_REPORTED". An already reported invoice
                    // falls through to the "no need" message.
                    if (string.IsNullOrEmpty(invoice.ReportingStatusZATCA) || invoice.ReportingStatusZATCA.Equals("NOT_REPORTED"))
                    {
                        // The last Pih value is loaded onto the invoice before mapping. The mapper
                        // then fills PihZATCA, ICV, TaxQR and the status fields, and each of these
                        // is written as a separate column update.
                        await _dao.GetLastPihZATCA(invoice);
                        invoice.Company = company;
                        new Zatca.ZATCAInvoiceMap().Map(ref invoice);
                        await _dao.UpdateAsync(invoice, nameof(invoice.PihZATCA), invoice.PihZATCA);
                        await _dao.UpdateAsync(invoice, nameof(invoice.ICV), invoice.ICV);
                        await _dao.UpdateAsync(invoice, nameof(invoice.TaxQR), invoice.TaxQR);
                        await _dao.UpdateAsync(invoice, nameof(invoice.ReportingStatusZATCA), invoice.ReportingStatusZATCA);
                        await _dao.UpdateAsync(invoice, nameof(invoice.ValidationResultsStatusZATCA), invoice.ValidationResultsStatusZATCA);
                        if (invoice.ErrorMessageZATCA != null)
                        {
                            // The error text is cut to its first 255 characters before storing. A
                            // 300-character message keeps characters 0 to 254.
                            if (invoice.ErrorMessageZATCA.Length > 255)
                            {
                                invoice.ErrorMessageZATCA = invoice.ErrorMessageZATCA.Substring(0, 255);
                            }
                        }
                        await _dao.UpdateAsync(invoice, nameof(invoice.ErrorMessageZATCA), invoice.ErrorMessageZATCA);
                        return "Sent to ZATCA Successfully";
                    }
                }
            }

        }
        catch (Exception e)
        {
            // The failure is logged with the current user's name and the inner exception, and the
            // message goes back to the caller instead of being rethrown.
            CurrentLogger.Instance.Error(
                $" User : {AppBaseEntity.Instance.UserCurrentStatic?.Name} \r\n ZATCA: \r\n\r\n {e.Message}"
                + $"  :\r\n {e.InnerException} \r\n\r\n\r\n\r\n", e);
            return e.Message;
        }
        return "invoice " + invoice.Code + " No need to send to ZATCA"; ;
    }

    /// <summary>
    /// Runs only for a new invoice whose property has AutoTransfer. It builds one stock transfer
    /// that moves each invoice line's quantity and unit from the property's source store to that
    /// line's store.
    /// </summary>
    private async Task<InvoiceVO> stockTransfer(InvoiceVO invoice)
    {
        if (!invoice.InvoiceProperty.AutoTransfer) return invoice;
        if (invoice.Id != Guid.Empty) return invoice;

        // With TransferZeroBalanceOnly set, the transfer is made only if the zero-balance check
        // finishes for every item without throwing. The first exception skips the transfer and
        // returns the invoice unchanged.
        if (invoice.InvoiceProperty.TransferZeroBalanceOnly)
        {
            try
            {
                foreach (InvoiceItemVO invoiceItem in invoice.InvoiceItems)
                {
                    await noSaleZeroBalanceValidation(invoice, invoiceItem, daoInvoiceItemMovement);
                }
            }
            catch (Exception e)
            {
                return invoice;
            }
        }
        StockTransferBE stockTransferBE = new StockTransferBE();

        StockTransferVO stockTransfer = await stockTransferBE.GetNewStockTransfer(
            invoice.InvoiceProperty.StoreTransferFrom,
            invoice.InvoiceProperty.StockTransferProperty);

        // The new transfer is emptied first, so it holds exactly one line per invoice item.
        stockTransfer.TransferItems.Clear();
        foreach (InvoiceItemVO invoiceItem in invoice.InvoiceItems)
        {
            StockTransferItemVO stockTransferItem = new StockTransferItemVO();
            stockTransferItem.Item = invoiceItem.Item;
            stockTransferItem.Quantity = invoiceItem.Quantity;
            stockTransferItem.Unit = invoiceItem.Unit;
            stockTransferItem.StoreFrom = invoice.InvoiceProperty.StoreTransferFrom;
            stockTransferItem.StoreTo = invoiceItem.Store;
            stockTransfer.TransferItems.Add(stockTransferItem);
        }
        await stockTransferBE.Persist(stockTransfer);
        return invoice;
    }

    /// <summary>
    /// Keeps delivered totals on source order items in step with this invoice. For a saved invoice,
    /// the stored line figures are first taken back out and the current ones are added. For
    /// example, delivered 10 with a stored 4 and a new 6 gives 10 - 4 + 6 = 12. A new invoice just
    /// adds, giving 16.
    /// </summary>
    private async Task updateOrderQuantity(InvoiceVO invoice)
    {
        List<InvoiceItemVO> invoiceItemList = invoice.InvoiceItems.Where(item => item.OrderItemSource != null).ToList();

        if (!invoiceItemList.Any())
        {
            return;
        }

        foreach (InvoiceItemVO invoiceItem in invoiceItemList)
        {
            invoiceItem.OrderItemSource = invoiceItem.OrderItemSource.Unproxy();
            if (invoice.Id != Guid.Empty)
            {
                var invoiceItemQuantity = await _dao.GetInvoiceItemQuantity(invoiceItem.Id);

                invoiceItem.OrderItemSource.QuantityDelivered -= invoiceItemQuantity.Item1;
                invoiceItem.OrderItemSource.MainQuantityDelivered -= invoiceItemQuantity.Item2;
                invoiceItem.OrderItemSource.TotalNetDelivered -= invoiceItemQuantity.Item3;
            }
            invoiceItem.OrderItemSource.QuantityDelivered += invoiceItem.Quantity;
            invoiceItem.OrderItemSource.MainQuantityDelivered += invoiceItem.MainQuantity;
            invoiceItem.OrderItemSource.MainUnit = invoiceItem.MainUnit;
            invoiceItem.OrderItemSource.TotalNetDelivered += invoiceItem.TotalNet;

            if (invoiceItem.OrderItemSourceList != null && invoiceItem.OrderItemSourceList.Count > 0)
            {
                // Extra sources in OrderItemSourceList get the same adjustment, except the one
                // that is the line's main source, so that one is not counted twice. The subtracted
                // figures are those stored for the invoice line itself.
                foreach (var orderItemPreDone in invoiceItem.OrderItemSourceList)
                {
                    if (orderItemPreDone.Id != invoiceItem.OrderItemSource.Id)
                    {
                        var unproxiedSource = orderItemPreDone.Unproxy();
                        if (invoice.Id != Guid.Empty)
                        {
                            var prevQuantity = await _dao.GetInvoiceItemQuantity(invoiceItem.Id);
                            unproxiedSource.QuantityDelivered -= prevQuantity.Item1;
                            unproxiedSource.MainQuantityDelivered -= prevQuantity.Item2;
                            unproxiedSource.TotalNetDelivered -= prevQuantity.Item3;
                        }
                        unproxiedSource.QuantityDelivered += invoiceItem.Quantity;
                        unproxiedSource.MainQuantityDelivered += invoiceItem.MainQuantity;
                        unproxiedSource.MainUnit = invoiceItem.MainUnit;
                        unproxiedSource.TotalNetDelivered += invoiceItem.TotalNet;
                    }
                }
            }
        }
    }

    /// <summary>
    /// After an auto-save, a new invoice takes its Id from the listener's recorded entityId. All
    /// attached files are then given that owner Id and merged as a list.
    /// </summary>
    private async Task filesPersist(InvoiceVO invoice, bool isAutoSave)
    {
        if (invoice.Id == Guid.Empty & isAutoSave)
        {
            invoice.Id = Data.DAO.Commons.NHListener.AuditableListener.entityId;
        }

        if (invoice.Files == null
            || invoice.Files.Count == 0) return;
        foreach (var file in invoice.Files)
        {
            file.OwnerId = invoice.Id;
        }

        await _dao.MergeList(invoice.Files);
    }

    /// <summary>
    /// Has an effect only when the property has LockWithPost, and then locking simply follows
    /// IsPost. Without that flag, IsLocked is left as it is.
    /// </summary>
    private async Task lockWithPost(InvoiceVO invoice)
    {
        if (invoice.IsPost && invoice.InvoiceProperty.LockWithPost)
        {
            invoice.IsLocked = true;
        }
        else if (!invoice.IsPost && invoice.InvoiceProperty.LockWithPost)
        {
            invoice.IsLocked = false;
        }
    }

    private async Task<VoucherVO> GetVoucherById(Guid voucherId)
    {
        return await new VoucherDAO().getById(voucherId);
    }

    /// <summary>
    /// Attaches a file found under the editing user's files path with the invoice's attachment
    /// name. If no such file exists, nothing happens.
    /// </summary>
    private async Task addSignDocument(InvoiceVO invoice)
    {
        FileVO _file = new FileVO();
        _file.OwnerId = invoice.Id;

        _file.LocalName = await getFileNameForAttachment(invoice);
        // If UserEdited is null, the path starts with the separator alone.
        _file.Path = invoice.UserEdited?.FilesPath + "\\" + _file.LocalName;

        if (!File.Exists(_file.Path)) return;

        // A new invoice has no Id before its merge, so its file joins the invoice's files, which
        // take the Id after the merge.
        if (invoice.Id == Guid.Empty)
        {
            (invoice.Files ??= new List<FileVO>()).Add(_file);
            return;
        }

        FileBE fileBE = new FileBE();
        await fileBE.Persist(_file);
    }

    /// <summary>
    /// Each of the four sale and purchase kinds, including returns, goes to its matching pharmacy
    /// RSD call. Any other kind does nothing.
    /// </summary>
    private async Task pharmacyRsd(InvoiceVO invoice)
    {
        if (invoice == null) return;
        switch (invoice.Kind)
        {
            case InvoiceVO.Kinds.Sale:
                await new PharmacyRsdBE().PharmacySale(invoice);
                break;
            case InvoiceVO.Kinds.Purchase:
                await new PharmacyRsdBE().PharmacyPurchase(invoice);
                break;
            case InvoiceVO.Kinds.ReturnSale:
                await new PharmacyRsdBE().PharmacyReturnSale(invoice);
                break;
            case InvoiceVO.Kinds.ReturnPurchase:
                await new PharmacyRsdBE().PharmacyPurchaseReturn(invoice);
                break;
        }
    }

    private void setInvoiceDateTime(ref InvoiceVO invoice)
    {
        // A new invoice, or a time before the year 2000 such as the default year 1, gets the
        // invoice's date with the current clock time. For example, a date of the 3rd and a clock
        // of 14:05:09 gives the 3rd at 14:05:09.
        if (invoice.Id == Guid.Empty || invoice.InvoiceTime.Year < 2000)
        {
            invoice.InvoiceTime = new DateTime(invoice.InvoiceDate.Year, invoice.InvoiceDate.Month, invoice.InvoiceDate.Day,
                DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
        }

        // New point-of-sale invoices with UseSystemDate replace both the date and the time with
        // now, whatever date was entered.
        if (invoice.Id == Guid.Empty && invoice.InvoiceProperty.IsPointOfSale && invoice.InvoiceProperty.UseSystemDate)
        {
            invoice.InvoiceDate = DateTime.Now;
            invoice.InvoiceTime = new DateTime(invoice.InvoiceDate.Year, invoice.InvoiceDate.Month, invoice.InvoiceDate.Day,
                DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
        }
    }

    /// <summary>
    /// For a point-of-sale invoice with a client name, a phone and a customer parent, this creates
    /// a customer when no customer has that phone. It links the new customer to the invoice and
    /// stores the link column.
    /// </summary>
    private async Task customerAutoAdding(InvoiceVO invoice)
    {
        try
        {
            if (!invoice.InvoiceProperty.IsPointOfSale
                || string.IsNullOrEmpty(invoice.ClientName)
                || string.IsNullOrEmpty(invoice.ClientPhone)
                || invoice.InvoiceProperty.CustomerParent == null)
            {
                return;
            }

            bool isExist = await new CustomerSupplierDAO().isClientPhoneExist(invoice.ClientPhone);
            if (isExist) return;

            CustomerSupplierBE customerSupplierBE = new CustomerSupplierBE();
            CustomerSupplierVO customer = await customerSupplierBE.GetNewCustSupp(
                invoice.InvoiceProperty.CustomerParent,
                CustomerSupplierVO.Kinds.Customer);

            customer.LocalName = invoice.ClientName;
            customer.CellPhone = invoice.ClientPhone;
            await customerSupplierBE.Persist(customer, false, true);
            invoice.CustomerSupplier = customer;
            await _dao.UpdateAsync(invoice, nameof(invoice.CustomerSupplier), customer);
        }
        catch (Exception e)
        {

        }
    }

    /// <summary>
    /// Gathers every source order item from the lines, including extra sources, and finds their
    /// distinct parent orders. For each order, the items that GetOrderItemsBeside returns are added
    /// to its OrderItems.
    /// </summary>
    private async Task getUnselectedOrderItemSource(InvoiceVO invoice)
    {
        if (invoice.InvoiceItems.FirstOrDefault(o => o.OrderItemSource != null) == null) return;

        HashSet<Data.VO.Store.OrderItemVO> selectedOrderItemSourceList = new HashSet<Data.VO.Store.OrderItemVO>();
        foreach (var invoiceItem in invoice.InvoiceItems)
        {
            if (invoiceItem.OrderItemSource != null)
            {
                selectedOrderItemSourceList.Add(invoiceItem.OrderItemSource);
            }

            if (invoiceItem.OrderItemSourceList != null)
            {
                foreach (var orderItemSource in invoiceItem.OrderItemSourceList)
                {
                    selectedOrderItemSourceList.Add(orderItemSource);
                }
            }
        }

        IList<Data.VO.Store.OrderVO> orders = selectedOrderItemSourceList.Where(o => o?.OrderParent != null).Select(o => o.OrderParent).Distinct().ToList();

        foreach (var order in orders)
        {
            var orderItemList = order.OrderItems;
            var unselectedOrderItemList = await new OrderDAO().GetOrderItemsBeside(order);

            orderItemList.AddListBE(unselectedOrderItemList);
        }
    }

    /// <summary>
    /// The first line with a main source decides which order's completion is checked further down.
    /// The quantity sync before that covers every source on every line.
    /// </summary>
    private async Task updateOrderStatus(InvoiceVO invoice)
    {
        var invoiceItem = invoice.InvoiceItems.FirstOrDefault(o => o.OrderItemSource != null);
        if (invoiceItem == null) return;

        // Keying by Id means an order item shared by several lines is updated once, with the last
        // instance seen.
        var orderItemsToSync = new Dictionary<Guid, Data.VO.Store.OrderItemVO>();

        foreach (var currentInvoiceItem in invoice.InvoiceItems)
        {
            if (currentInvoiceItem.OrderItemSource == null &&
                (currentInvoiceItem.OrderItemSourceList == null || currentInvoiceItem.OrderItemSourceList.Count == 0))
            {
                continue;
            }

            if (currentInvoiceItem.OrderItemSource != null)
            {
                orderItemsToSync[currentInvoiceItem.OrderItemSource.Id] = currentInvoiceItem.OrderItemSource;
            }

            if (currentInvoiceItem.OrderItemSourceList != null)
            {
                foreach (var orderItemPreDone in currentInvoiceItem.OrderItemSourceList)
                {
                    if (orderItemPreDone != null)
                    {
                        orderItemsToSync[orderItemPreDone.Id] = orderItemPreDone;
                    }
                }
            }
        }

        if (orderItemsToSync.Count > 0)
        {
            // Persist final quantities in controlled order to avoid lock timeout.
            await _dao.ExecuteUpdateWithSessionAsync<bool>(async (session, ct) =>
            {
                foreach (var orderItem in orderItemsToSync.Values)
                {
                    // Runtime proxy types carry "Proxy" in their name, so it is stripped to get
                    // the entity name the update query targets.
                    string orderItemEntityName = orderItem.GetType().Name.Replace("Proxy", "");

                    // The quantity-left values are written as they stand in memory and are not
                    // recomputed here.
                    await session.CreateQuery($"UPDATE {orderItemEntityName} SET QuantityDelivered=:qd, MainQuantityDelivered=:mqd, QuantityLeft=:ql, MainQuantityLeft=:mql WHERE Id=:id")
                        .SetParameter("qd", orderItem.QuantityDelivered)
                        .SetParameter("mqd", orderItem.MainQuantityDelivered)
                        .SetParameter("ql", orderItem.QuantityLeft)
                        .SetParameter("mql", orderItem.MainQuantityLeft)
                        .SetParameter("id", orderItem.Id)
                        .ExecuteUpdateAsync(ct)
                        .ConfigureAwait(false);
                }

                return true;
            }, CancellationToken.None, System.Data.IsolationLevel.ReadCommitted);
        }

        var orderItemSource = invoiceItem.OrderItemSource;
        if (orderItemSource?.OrderParent == null || orderItemSource.OrderParent.FloorPlan == null) return;
        orderItemSource.OrderParent.FloorPlan = orderItemSource.OrderParent.FloorPlan.Unproxy();

        // When the order's total quantity left is zero or less, the order is marked Delivered and
        // its floor plan UnderReview in one session. The in-memory floor plan is then set to
        // match.
        if (await new OrderDAO().GetSumQuantityLeft(orderItemSource.OrderParent.Id) <= 0)
        {
            await _dao.ExecuteUpdateWithSessionAsync<bool>(async (session, ct) =>
            {
                string orderEntityName = orderItemSource.OrderParent.GetType().Name.Replace("Proxy", "");
                string floorPlanEntityName = orderItemSource.OrderParent.FloorPlan.GetType().Name.Replace("Proxy", "");

                await session.CreateQuery($"UPDATE {orderEntityName} SET Status=:status WHERE Id=:id")
                    .SetParameter("status", Data.VO.Store.OrderVO.Statuses.Delivered)
                    .SetParameter("id", orderItemSource.OrderParent.Id)
                    .ExecuteUpdateAsync(ct)
                    .ConfigureAwait(false);

                await session.CreateQuery($"UPDATE {floorPlanEntityName} SET Status=:status, LastUpdated=:lastUpdated WHERE Id=:id")
                    .SetParameter("status", FloorPlanVO.Statuses.UnderReview)
                    .SetParameter("lastUpdated", DateTime.Now)
                    .SetParameter("id", orderItemSource.OrderParent.FloorPlan.Id)
                    .ExecuteUpdateAsync(ct)
                    .ConfigureAwait(false);

                return true;
            }, CancellationToken.None, System.Data.IsolationLevel.ReadCommitted);

            orderItemSource.OrderParent.FloorPlan.Status = FloorPlanVO.Statuses.UnderReview;
        }
    }

}
