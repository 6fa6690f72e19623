/*
 * Part of the invoice business logic that builds voucher entries for a returned purchase, keeps a
 * credit invoice's linked vouchers pointing at its current customer, and unposts an invoice. It
 * also runs the follow-up steps after an invoice merge: order status, files, customer auto-adding,
 * ZATCA reporting and shelf quantities. Each of these is wrapped in a retry loop that records its
 * outcome in a PostMergeOperationContext instead of throwing. ExecutePostMergeOperations starts
 * them all, waits for them, logs the results and folds warnings into the caller's message. The
 * methods share the class's invoiceSetting, invoiceSettings and _dao fields.
 */
using Business.Accounts;
using Business.Commons;
using Data;
using Data.CommonMethods;
using Data.DAO.Commons;
using Data.DAO.Settings;
using Data.DAO.Store;
using Data.VO.Commons;
using Data.VO.Settings;
using Data.VO.Store;
using NHibernate;
using NHibernate.Criterion;
using System.Diagnostics;
using System.Text;

namespace Business.Store
{
    public partial class InvoiceBE
    {

            /// <summary>
            /// This method calcuate the current credit of to the given invoice (Only Perpetual System - Sale Return)
            /// </summary>
            /// <param name="invoiceItem"></param>
            /// <param name="currentCredit"></param>
            /// <returns></returns>
        private decimal CalculateCurrentCredit_Perpetual_ReturnSale(Data.VO.Store.InvoiceItemVO invoiceItem, ref decimal currentCredit)
        {
            // Without a link to a source sale line, the unit value comes from the configured stock
            // policy. With a link, it is taken from the original sale line's cost, so the return
            // reverses the cost that sale used.
            if (invoiceItem.InvoiceItemReturn == null)
            {
                // MovingMedian and MainCost both read AveragePrice. A policy that matches none of
                // these branches leaves currentCredit at the value passed in, and that value is
                // still multiplied by Quantity below.
                if (invoiceSetting.StockPolicy == Data.VO.Settings.InvoiceSettingsVO.StockPolicies.MovingMedian)
                {
                    currentCredit = invoiceItem.Item.AveragePrice;
                }
                else if (invoiceSetting.StockPolicy == Data.VO.Settings.InvoiceSettingsVO.StockPolicies.Cost)
                {
                    currentCredit = invoiceItem.Item.CostPrice;
                }
                else if (invoiceSetting.StockPolicy == Data.VO.Settings.InvoiceSettingsVO.StockPolicies.MainCost)
                {
                    currentCredit = invoiceItem.Item.AveragePrice;
                }
                else if ((invoiceSetting.StockPolicy == Data.VO.Settings.InvoiceSettingsVO.StockPolicies.LastPurchasePrice) || (invoiceSetting.StockPolicy == Data.VO.Settings.InvoiceSettingsVO.StockPolicies.LatestArrivalPrice))
                {
                    currentCredit = invoiceItem.Item.LastEntryPrice;
                }
                else if (invoiceSetting.StockPolicy == Data.VO.Settings.InvoiceSettingsVO.StockPolicies.SpecificIdentification)
                {
                    // SpecificIdentification uses the cost stored on this invoice line rather than
                    // a price held on the item.
                    currentCredit = invoiceItem.ItemCost;
                }

                // Example: AveragePrice 12.5 and Quantity 4 give a credit of 50.
                currentCredit = currentCredit * invoiceItem.Quantity;

            }
            else
            {
                // The source line's total cost is prorated by the returned quantity. Example: a
                // source CostPrice of 300 for 10 units and a return of 3 gives 30 × 3 = 90. A
                // source Quantity of zero makes the decimal division throw DivideByZeroException.
                currentCredit = (invoiceItem.InvoiceItemReturn.InvoiceItemSource.CostPrice / invoiceItem.InvoiceItemReturn.InvoiceItemSource.Quantity) * invoiceItem.Quantity;
            }



            // The same value is returned and also written back through the ref parameter.
            return currentCredit;

        }


        /// <summary>
        /// This method Teachers the invoice in Perpetual System
        /// </summary>
        /// <param name="invoice"></param>
        /// <returns></returns>
        private async Task<Data.VO.Store.InvoiceVO> TeacherPerpetual_ReturnPurchase(Data.VO.Store.InvoiceVO invoice)
        {
            //استرجاع فاتورة شراء

            Int32 movementNumber = 0;
            // The movement number is read from the voucher as it stands before GetInvoiceVoucher
            // is called below. Only a voucher already saved (non-empty Id) can supply it.
            if (invoice.Voucher != null && invoice.Voucher.Id != Guid.Empty)
            {
                IList<Data.VO.Accounts.VoucherItemVO> listTest = invoice.Voucher.VoucherItems.Where(o => o.TeacherDebit != null).ToList();
                listTest = listTest.Where(o => o.TeacherDebit.MovementNumber > 0).ToList();
                // If no entry has a positive movement number, it stays 0.
                if (listTest.Count > 0)
                {
                    movementNumber = listTest[0].TeacherDebit.MovementNumber;
                }
            }


            Business.Accounts.VoucherBE beVoucher = new Business.Accounts.VoucherBE();
            Data.VO.Accounts.VoucherItemVO voucherItem = null;

            // From here on, invoice and invoice.Voucher are whatever GetInvoiceVoucher returns.
            // Every entry built below is attached to that voucher.
            invoice = await GetInvoiceVoucher(invoice);

            voucherItem = new Data.VO.Accounts.VoucherItemVO();


            // This one line gathers the credit for periodic-system, non-account items that have no
            // cost center. It is added to the voucher after the loop even if its amount stayed
            // zero.
            Data.VO.Accounts.VoucherItemVO voucherItemCredit = new Data.VO.Accounts.VoucherItemVO();
            voucherItemCredit.Account = invoice.AccountCredit;

            // Each pass creates a fresh net-of-tax entry for the line. It may also add a stock
            // debit and a tax credit.
            foreach (Data.VO.Store.InvoiceItemVO invoiceItem in invoice.InvoiceItems)
            {
                voucherItem = new Data.VO.Accounts.VoucherItemVO();
                voucherItem.Note = createInvoiceNote(invoice.KindDescrption, invoice.Code, invoiceItem);


                voucherItem.Reference = invoiceItem.Reference;
                // The line amount is credited without its tax, because tax gets its own credit
                // entry further down.
                voucherItem.InputCredit = invoiceItem.Total - invoiceItem.TaxAmount;
                voucherItem.VoucherMain = invoice.Voucher;

                // A line with a cost center posts against the invoice's debit account. A cost
                // center with an empty Id is treated as none and is cleared on the invoice item
                // too.
                if (invoiceItem.CostCenter != null)
                {
                    voucherItem.Account = invoice.AccountDebit;
                    if (invoiceItem.CostCenter.Id == Guid.Empty)
                    {
                        voucherItem.CostCenter = null;
                        invoiceItem.CostCenter = null;
                    }
                    else
                    {
                        voucherItem.CostCenter = invoiceItem.CostCenter;
                    }
                    // Only here, under the periodic system with a non-account item, is the
                    // cost-center entry added. The other branches below add it themselves or leave
                    // it out.
                    if (invoiceSettings.InventorySystem == Data.VO.Settings.InvoiceSettingsVO.InventorySystems.PeriodicSystem && !invoiceItem.Item.IsAccount)
                    {
                        invoice.Voucher.VoucherItems.Add(voucherItem);
                    }
                }

                // The project is set after the entry may already have been added. That still
                // works, because the list holds the same object.
                voucherItem.Project = invoiceItem.Project;

                // An account-type item replaces the account chosen above with the item's own
                // account and customer, and the entry is added once.
                if (invoiceItem.Item.IsAccount)
                {
                    voucherItem.Account = invoiceItem.ItemAccount;
                    voucherItem.CustomerSupplier = invoiceItem.CustomerSupplier;
                    invoice.Voucher.VoucherItems.Add(voucherItem);
                }
                else if (invoiceSettings.InventorySystem == Data.VO.Settings.InvoiceSettingsVO.InventorySystems.PerpetualSystem)
                {
                    // Under the perpetual system the net credit goes to the stock account for
                    // returns. A second entry then debits that same account with the line's
                    // DiscountedMoney.
                    voucherItem.Account = GetStockAccountForPrepetual_Return(invoiceItem);

                    invoice.Voucher.VoucherItems.Add(voucherItem);

                    // A new object is needed here, since the previous entry is already in the
                    // voucher's list and must not be overwritten.
                    voucherItem = new Data.VO.Accounts.VoucherItemVO();
                    voucherItem.Account = GetStockAccountForPrepetual_Return(invoiceItem);
                    voucherItem.InputDebit = invoiceItem.DiscountedMoney;

                    voucherItem.VoucherMain = invoice.Voucher;

                    voucherItem.Note = createInvoiceNote(invoice.KindDescrption, invoice.Code, invoiceItem);

                    invoice.Voucher.VoucherItems.Add(voucherItem);

                }
                else
                {
                    // Periodic lines without a cost center are summed into the shared credit
                    // entry. Its note ends up describing whichever such line came last.
                    if (invoiceItem.CostCenter == null)
                    {
                        voucherItemCredit.InputCredit = voucherItemCredit.InputCredit + (invoiceItem.Total - invoiceItem.TaxAmount);
                        voucherItemCredit.Note = createInvoiceNote(invoice.KindDescrption, invoice.Code, invoiceItem);
                    }
                }

                // Tax is credited separately to the tax's own account, using the line's TaxAmount.
                if (invoiceItem.Tax != null)
                {
                    voucherItem = new Data.VO.Accounts.VoucherItemVO();
                    voucherItem.Account = invoiceItem.Tax.AccountTax;
                    voucherItem.InputCredit = invoiceItem.TaxAmount;

                    voucherItem.Note = createInvoiceNote(invoice.KindDescrption, invoice.Code, invoiceItem);

                    voucherItem.VoucherMain = invoice.Voucher;
                    invoice.Voucher.VoucherItems.Add(voucherItem);
                }
            }


            invoice.Voucher.SpecialNumber = invoice.SpecialNumber;
            voucherItemCredit.VoucherMain = invoice.Voucher;
            // The shared credit entry is added once here, after every line has contributed to it.
            invoice.Voucher.VoucherItems.Add(voucherItemCredit);

            // The balancing debit carries the invoice's net total and the movement number found at
            // the start, which is 0 when none was found.
            voucherItem = new Data.VO.Accounts.VoucherItemVO { TeacherDebit = new Data.VO.Accounts.TeacherVO() };
            voucherItem.TeacherDebit.MovementNumber = movementNumber;
            voucherItem.Account = invoice.AccountDebit;
            voucherItem.InputDebit = invoice.InvoiceTotalNet;
            voucherItem.VoucherMain = invoice.Voucher;

            // Internal purchases leave the customer/supplier off the balancing debit.
            voucherItem.CustomerSupplier = invoice.Type == Data.VO.Store.InvoiceVO.InvoiceTypes.InternalPurchase ? null : invoice.CustomerSupplier;


            // The note is built from the first invoice line, so this needs at least one line. An
            // empty list makes the indexer throw.
            voucherItem.Note = createInvoiceNote(invoice.KindDescrption, invoice.Code, invoice.InvoiceItems[0]);

            invoice.Voucher.VoucherItems.Add(voucherItem);

            invoice.Voucher.Currency = invoice.Currency;
            invoice.Voucher.CurrencyEquivalent = invoice.CurrencyEquivalent;

            invoice.Voucher.Branch = invoice.Branch;

            // Currency, exchange equivalent and branch are copied onto the voucher before it is
            // handed to VoucherBE.PersistVoucher.
            await beVoucher.PersistVoucher(invoice.Voucher);
            return invoice;
        }

        //هذا الكود بيفحص لو العميل تغير في الفاتورة عالقيود ويغير العميل في القيد

        public async Task<string> InvoiceVouchers_SetCustomerAccount(Data.VO.Store.InvoiceVO invoice)
        {
            // The list collects every link whose voucher had an entry changed. A link is added
            // once per changed entry, so it can appear more than once.
            IList<Data.VO.Store.InvoiceVoucherVO> invoiceVouchers = new List<Data.VO.Store.InvoiceVoucherVO>();
            //تحقق من نوع الفاتورة
            if (invoice.Id != Guid.Empty && invoice.Type == Data.VO.Store.InvoiceVO.InvoiceTypes.Credit && invoice.InvoiceVouchers != null && invoice.InvoiceVouchers.Count > 0)
            {
                // This runs only for a saved credit invoice with linked vouchers. Any other
                // invoice skips to the empty-string return.
                foreach (InvoiceVoucherVO invoiceVoucher in invoice.InvoiceVouchers)
                {
                    foreach (Data.VO.Accounts.VoucherItemVO voucherItem in invoiceVoucher.Voucher.VoucherItems)
                    {
                        //جعل العنصر في القيد هو العميل المسجل في الفاتورة
                        if (voucherItem.Account != null && invoice.CustomerSupplier.Account != null && voucherItem.Account.Id != invoice.CustomerSupplier.Account.Id)
                        {
                            voucherItem.Account = invoice.CustomerSupplier.Account;
                            // Every entry with an account other than the customer's own account is
                            // switched to it, not just the receivable line.
                            invoiceVouchers.Add(invoiceVoucher);

                        }
                        //جعل العنصر في القيد فرع الفرع للعميل مسجل في الفاتورة  
                        else if (voucherItem.Account != null && invoice.CustomerSupplier.Account == null && invoice.CustomerSupplier.Parent != null && invoice.CustomerSupplier.Parent.Account != null && voucherItem.Account.Id != invoice.CustomerSupplier.Parent.Account.Id)
                        {
                            // When the customer has no account of its own, its parent's account is
                            // used in the same way.
                            voucherItem.Account = invoice.CustomerSupplier.Parent.Account;
                            invoiceVouchers.Add(invoiceVoucher);

                        }

                        // The customer link on each entry is corrected on its own, apart from the
                        // account check above.
                        if (voucherItem.CustomerSupplier != null && invoice.CustomerSupplier != null && voucherItem.CustomerSupplier.Id != invoice.CustomerSupplier.Id)
                        {
                            voucherItem.CustomerSupplier = invoice.CustomerSupplier;
                            invoiceVouchers.Add(invoiceVoucher);
                        }

                    }
                }
                // The changed links are saved with their vouchers, and the save message is returned.
                return await _dao.MergeList(invoiceVouchers);
            }
            // An empty string means nothing was checked or saved.
            return "";
        }
        /// <summary>
        /// Remove Invoice from posting by GUID.
        /// </summary>
        public async Task<string> InvoiceUnpost(Guid InvoiceId, Data.VO.Store.InvoiceVO invoice = null)
        {
            Data.DAO.Store.InvoiceDAO dao = new Data.DAO.Store.InvoiceDAO();
            // The invoice is loaded by Id only when the caller did not pass one.
            if (invoice == null)
            {
                invoice = await dao.GetInvoiceById(InvoiceId);
            }
            // Linked vouchers are kept, and the invoice is merged right away rather than deferred.
            return await InvoiceUnPost(invoice, toBeSavedLater: false, deleteInvoiceVouchers: false);
        }
        public async Task<string> InvoiceUnPost(Data.VO.Store.InvoiceVO invoice, bool toBeSavedLater = false, bool post_Receipt_Delivery_Notes = true, bool deleteInvoiceVouchers = true)
        {
            Data.DAO.Store.InvoiceDAO dao = new Data.DAO.Store.InvoiceDAO();
            Business.Accounts.VoucherBE beVoucher = new Business.Accounts.VoucherBE();

            // A voucher object with an empty Id on a saved invoice means the in-memory copy is not
            // the stored one, so the stored invoice is reloaded.
            if (invoice.Voucher != null && invoice.Voucher.Id == Guid.Empty && invoice.Id != Guid.Empty)
            {
                invoice = await dao.GetInvoiceById(invoice.Id);
            }
            // The voucher is unposted only after SaveUnpostInvoice returns, and it uses the
            // invoice that call returns.
            invoice = await SaveUnpostInvoice(invoice);

            // If VoucherBE refuses to unpost the voucher, the whole unpost stops with a dependency
            // error that carries the voucher's code.
            if ((invoice.Voucher != null) && !(await beVoucher.voucherUnpost(invoice.Voucher)))
            {
                throw new BEException(invoice.Voucher.Code.ToString(), (int)BEException.MessageNumber.CanNOTDeleteHaveDependencies);
            }
            // Stock is reversed only for an invoice that was posted. This check must come before
            // IsPost is cleared on the next line.
            if (invoice.IsPost)
            {
                invoice = await InvoiceItemRetrieval(invoice);
            }

            invoice.IsPost = false;
            // Receipt and delivery notes imported into this invoice are marked as not imported, so
            // they can be picked up again.
            if (post_Receipt_Delivery_Notes)
            {
                foreach (Data.VO.Store.InvoiceVO receipt in invoice.GoodsReceiptNote)
                {
                    receipt.IsImported = false;
                }
                foreach (Data.VO.Store.InvoiceVO delivery in invoice.DeliveryNotes)
                {
                    delivery.IsImported = false;
                }
            }

            // Each linked voucher is moved to the recycle bin through VoucherBE.RemoveToRecycle.
            if (deleteInvoiceVouchers && invoice.InvoiceVouchers != null && invoice.InvoiceVouchers.Count > 0)
            {
                Business.Accounts.VoucherBE vbe = new Business.Accounts.VoucherBE();
                foreach (InvoiceVoucherVO invoiceVoucher in invoice.InvoiceVouchers)
                {

                    //delete Voucher for (Voucher and InvoiceVouchers)
                    await vbe.RemoveToRecycle(invoiceVoucher.Voucher, true);
                }
            }
            if (invoice.LoyaltyPoint != null)
            {
                // The loyalty record is unproxied before its earned points are set to zero.
                invoice.LoyaltyPoint = invoice.LoyaltyPoint.Unproxy<Data.VO.Store.LoyaltyPointVO>();
                invoice.LoyaltyPoint.PointsIn = 0;
            }

            // lockWithPost runs in both modes, before either the deferred return or the merge.
            await lockWithPost(invoice);
            // In deferred mode nothing is merged, and the caller gets this marker string instead
            // of a save message.
            if (toBeSavedLater)
                return "to Be Saved Later";
            return await dao.MergeAsync(invoice);
        }

        private void setRowUpdatedCounter(ref Data.VO.Store.InvoiceVO invoice)
        {

            // Only lines already stored (non-empty Id) have their counter raised. New lines keep
            // theirs.
            if (invoice.InvoiceItems != null && invoice.InvoiceItems.Count > 0)
                foreach (var item in invoice.InvoiceItems)
                {
                    if (item.Id != Guid.Empty)
                    {
                        item.RowUpdatedCounter = item.RowUpdatedCounter + 1;

                    }
                }
        }

        /// <summary>
        /// Safely updates the order status with retry logic.
        /// Failures are recorded on the invoice instead of blocking the main operation.
        /// </summary>
        private async Task<PostMergeOperationContext> SafeUpdateOrderStatus(Data.VO.Store.InvoiceVO invoice)
        {
            // MaxRetries 3 allows up to four passes of the loop, and fewer if CanRetry stops it
            // sooner.
            var context = new PostMergeOperationContext("UpdateOrderStatus", maxRetries: 3);
            int retryCount = 0;

            // Mark that we're attempting to sync this order
            if (invoice.Id != Guid.Empty)
            {
                // The pending flag is written before the first attempt. It stays true if every
                // attempt fails, while OrderSyncError receives the summary.
                try
                {
                    await _dao.UpdateAsync(invoice, "OrderSyncPending", true);
                }
                catch (Exception ex)
                {
                    // Log but continue - this is metadata
                    CurrentLogger.Instance.Warn($"Failed to set OrderSyncPending flag for invoice {invoice?.Code}: {ex.Message}", ex);
                }
            }

            // retryCount is the zero-based number of the current attempt. It is copied into the
            // context, which is how the diagnostics later report attempts.
            while (retryCount <= context.MaxRetries)
            {
                try
                {
                    context.RetryCount = retryCount;
                    await updateOrderStatus(invoice);
                    context.MarkSuccess();

                    // Mark that sync succeeded
                    if (invoice.Id != Guid.Empty)
                    {
                        try
                        {
                            // On success, the pending flag and any earlier error are cleared. A
                            // failure to write these flags is only logged and does not undo the
                            // success.
                            await _dao.UpdateAsync(invoice, "OrderSyncPending", false);
                            await _dao.UpdateAsync(invoice, "OrderSyncError", null);
                        }
                        catch (Exception ex)
                        {
                            // Log but don't fail - this is metadata
                            CurrentLogger.Instance.Warn($"Failed to clear OrderSyncPending flag for invoice {invoice?.Code}: {ex.Message}", ex);
                        }
                    }

                    return context;
                }
                catch (Exception ex)
                {
                    // Each error is recorded with a transient flag from
                    // IsTransientDatabaseException. The context's CanRetry then decides whether
                    // another pass happens.
                    bool isTransient = IsTransientDatabaseException(ex);
                    context.AddError($"{ex.GetType().Name}: {ex.Message}", isTransient);

                    if (!context.CanRetry())
                    {
                        context.MarkCompletion();
                        CurrentLogger.Instance.Warn($"UpdateOrderStatus failed after {retryCount} attempts for invoice {invoice?.Code}: {ex.Message}", ex);

                        // Store the error on the invoice so it can be reviewed later
                        if (invoice.Id != Guid.Empty)
                        {
                            try
                            {
                                // The final error summary is saved on the invoice. A failure to
                                // save it is logged, and the context is still returned.
                                await _dao.UpdateAsync(invoice, "OrderSyncError", context.GetErrorSummary());
                            }
                            catch (Exception metaEx)
                            {
                                CurrentLogger.Instance.Warn($"Failed to record OrderSyncError for invoice {invoice?.Code}: {metaEx.Message}", metaEx);
                            }
                        }

                        return context;
                    }

                    retryCount++;
                    // Backoff doubles from 500 ms: pass 1 waits 500, pass 2 waits 1000, pass 3
                    // waits 2000. From retryCount 5 onward the 8000+ ms result is capped at 5000.
                    await Task.Delay(Math.Min(500 * (int)Math.Pow(2, retryCount - 1), 5000));
                }
            }

            // Reached only if the loop condition ends the loop. Every other path returns from
            // inside it.
            context.MarkCompletion();
            return context;
        }



        /// <summary>
        /// Checks if an exception is transient (timeout/lock-related) or object-state related (which warrants a reload+retry)
        /// </summary>
        private static bool IsTransientDatabaseException(Exception ex)
        {
            // Check for timeout/connection issues
            if (ex is TimeoutException || ex is System.Net.Http.HttpRequestException)
                return true;

            // Check for NHibernate object state issues (stale or deleted rows) - retryable with fresh copy
            if (ex is NHibernate.StaleObjectStateException || ex is NHibernate.StaleStateException)
                return true;

            // Check for NHibernate ADOException with SQL errors
            if (ex is NHibernate.ADOException nhEx)
            {
                // An ADOException is judged by its SqlException error number when it wraps one.
                // Without one it counts as transient.
                if (nhEx.InnerException is System.Data.SqlClient.SqlException sqlEx)
                    return IsTransientSqlErrorNumber(sqlEx.Number);
                // NHibernate ADOException without SqlException inner - assume transient
                return true;
            }

            // Check for transient SQL Server errors in the inner exception
            if (ex.InnerException is System.Data.SqlClient.SqlException sqlEx2)
                return IsTransientSqlErrorNumber(sqlEx2.Number);

            // Only one level of InnerException is inspected. Any other exception type counts as
            // not transient.
            return false;
        }

        /// <summary>
        /// Determines if a SQL error number is transient
        /// </summary>
        private static bool IsTransientSqlErrorNumber(int errorNumber)
        {
            // Deadlock, timeout, connection issues are transient
            return errorNumber is 1205  // Deadlock
                or -2  // Timeout
                or 233 // No process on the other end of the pipe
                or 40197  // Service error processing the request (SQL Azure)
                or 40501  // Service busy (SQL Azure)
                or 40613  // Database unavailable (SQL Azure)
                or 4060   // Cannot open database
                or 10060  // Network-related connection failure
                or 10928  // Resource limit reached (SQL Azure)
                or 10929  // Resource limit reached (SQL Azure)
                or 64;    // Connection error during login
        }

        /// <summary>
        /// Safely persists files with retry logic. Files are important but not critical for main operation.
        /// </summary>
        private async Task<PostMergeOperationContext> SafeFilesPersist(Data.VO.Store.InvoiceVO invoice, bool isAutoSave)
        {
            // MaxRetries 2 allows up to three passes, with the same backoff as the order-status
            // loop.
            var context = new PostMergeOperationContext("FilesPersist", maxRetries: 2);
            int retryCount = 0;

            while (retryCount <= context.MaxRetries)
            {
                try
                {
                    context.RetryCount = retryCount;

                    // Skip if files already exist and aren't new
                    if (invoice.Files != null && invoice.Files.Count > 0)
                    {
                        // When every file already has an Id, there is nothing new to save and the
                        // step succeeds without calling filesPersist. A null or empty Files list
                        // still goes to filesPersist.
                        var alreadyPersistedCount = invoice.Files.Where(f => f.Id != Guid.Empty).Count();
                        if (alreadyPersistedCount == invoice.Files.Count)
                        {
                            context.MarkSuccess();
                            return context;
                        }
                    }

                    await filesPersist(invoice, isAutoSave);
                    context.MarkSuccess();
                    return context;
                }
                catch (Exception ex)
                {
                    // Only I/O errors and timeouts are flagged as transient for files.
                    bool isTransient = ex is System.IO.IOException || ex is TimeoutException;
                    context.AddError($"{ex.GetType().Name}: {ex.Message}", isTransient);

                    if (!context.CanRetry())
                    {
                        context.MarkCompletion();
                        CurrentLogger.Instance.Warn($"FilesPersist failed after {retryCount} attempts for invoice {invoice?.Code}: {ex.Message}", ex);
                        return context;
                    }

                    retryCount++;
                    await Task.Delay(Math.Min(500 * (int)Math.Pow(2, retryCount - 1), 5000));
                }
            }

            context.MarkCompletion();
            return context;
        }

        /// <summary>
        /// Safely executes customer auto-adding (POS-specific). Non-critical operation.
        /// </summary>
        private async Task<PostMergeOperationContext> SafeCustomerAutoAdding(Data.VO.Store.InvoiceVO invoice)
        {
            // This step makes exactly one attempt. There is no loop, even though MaxRetries is set
            // to 1.
            var context = new PostMergeOperationContext("CustomerAutoAdding", maxRetries: 1);

            try
            {
                context.RetryCount = 0;

                // The step succeeds without action unless the invoice is a point-of-sale invoice
                // with both a client name and a client phone.
                if (invoice.InvoiceProperty == null || !invoice.InvoiceProperty.IsPointOfSale ||
                    string.IsNullOrEmpty(invoice.ClientName) || string.IsNullOrEmpty(invoice.ClientPhone))
                {
                    context.MarkSuccess();
                    return context;
                }

                await customerAutoAdding(invoice);
                context.MarkSuccess();
                return context;
            }
            catch (Exception ex)
            {
                // Don't retry - it's a business logic operation
                context.AddError($"{ex.GetType().Name}: {ex.Message}", false);
                // The failure is recorded as not transient and logged, and the exception is not
                // rethrown.
                context.MarkCompletion();
                CurrentLogger.Instance.Warn($"CustomerAutoAdding failed for invoice {invoice?.Code}: {ex.Message}", ex);
                return context;
            }
        }

        /// <summary>
        /// Safely processes ZATCA operations with retry logic.
        /// </summary>
        private async Task<PostMergeOperationContext> SafeSendToZatca(Data.VO.Store.InvoiceVO invoice)
        {
            // MaxRetries 3 allows up to four passes, with timeouts and other failures handled in
            // separate catch blocks.
            var context = new PostMergeOperationContext("SendToZatca", maxRetries: 3);
            int retryCount = 0;

            while (retryCount <= context.MaxRetries)
            {
                try
                {
                    context.RetryCount = retryCount;

                    // Check if already successfully reported to ZATCA
                    if (!string.IsNullOrEmpty(invoice.ReportingStatusZATCA) && invoice.ReportingStatusZATCA.Equals("NOT_REPORTED", StringComparison.OrdinalIgnoreCase) == false)
                    {
                        context.MarkSuccess();
                        return context;
                    }

                    using (var cts = new CancellationTokenSource(millisecondsDelay: 60000))
                    {
                        // ConfigureAwait(false) lets the rest of this method continue without
                        // returning to the caller's synchronization context.
                        await SendToZatca(invoice).ConfigureAwait(false);
                    }

                    context.MarkSuccess();
                    return context;
                }
                catch (OperationCanceledException ex)
                {
                    // A cancellation is always recorded as a transient timeout.
                    context.AddError($"Timeout: {ex.Message}", isTransient: true);

                    if (!context.CanRetry())
                    {
                        context.MarkCompletion();
                        CurrentLogger.Instance.Warn($"SendToZatca timeout after {retryCount} attempts for invoice {invoice?.Code}", ex);
                        return context;
                    }

                    retryCount++;
                    await Task.Delay(Math.Min(500 * (int)Math.Pow(2, retryCount - 1), 5000));
                }
                catch (Exception ex)
                {
                    // In the general catch, only timeouts and HTTP request failures count as
                    // transient.
                    bool isTransient = ex is TimeoutException || ex is System.Net.Http.HttpRequestException;
                    context.AddError($"{ex.GetType().Name}: {ex.Message}", isTransient);

                    if (!context.CanRetry())
                    {
                        context.MarkCompletion();
                        CurrentLogger.Instance.Warn($"SendToZatca failed after {retryCount} attempts for invoice {invoice?.Code}: {ex.Message}", ex);
                        return context;
                    }

                    retryCount++;
                    await Task.Delay(Math.Min(500 * (int)Math.Pow(2, retryCount - 1), 5000));
                }
            }

            context.MarkCompletion();
            return context;
        }

        /// <summary>
        /// Safely updates shelf quantities with retry logic.
        /// </summary>
        private async Task<PostMergeOperationContext> SafeUpdateShelfQuantities(Data.VO.Store.InvoiceVO invoice)
        {
            // MaxRetries 3 allows up to four passes, with the same backoff as the other loops.
            var context = new PostMergeOperationContext("UpdateShelfQuantities", maxRetries: 3);
            int retryCount = 0;

            while (retryCount <= context.MaxRetries)
            {
                try
                {
                    context.RetryCount = retryCount;

                    // Early exit if no shelf transactions
                    if (invoice.InvoiceItems == null || !invoice.InvoiceItems.Any(item => item.ShelfTransaction != null))
                    {
                        context.MarkSuccess();
                        return context;
                    }

                    await updateShelfQuantities(invoice);
                    context.MarkSuccess();
                    return context;
                }
                catch (Exception ex)
                {
                    // Timeouts and DBConcurrencyException count as transient here.
                    bool isTransient = ex is TimeoutException || ex is System.Data.DBConcurrencyException;
                    context.AddError($"{ex.GetType().Name}: {ex.Message}", isTransient);

                    if (!context.CanRetry())
                    {
                        context.MarkCompletion();
                        CurrentLogger.Instance.Warn($"UpdateShelfQuantities failed after {retryCount} attempts for invoice {invoice?.Code}: {ex.Message}", ex);
                        return context;
                    }

                    retryCount++;
                    await Task.Delay(Math.Min(500 * (int)Math.Pow(2, retryCount - 1), 5000));
                }
            }

            context.MarkCompletion();
            return context;
        }

        /// <summary>
        /// Executes all post-merge operations with proper error handling and isolation.
        /// Critical operations (OrderNo, Files) are separated from non-critical operations.
        /// </summary>
        private async Task<string> ExecutePostMergeOperations(Data.VO.Store.InvoiceVO invoice, bool isAutoSave, string msg)
        {
            // The result holds two lists of contexts: critical operations decide success, while
            // non-critical ones are only reported.
            var result = new PostMergeOperationResult();

            // CRITICAL OPERATIONS
            // These are essential for data integrity (OrderNo) and file persistence

            var criticalOrderStatusTask = SafeUpdateOrderStatus(invoice);
            // Both critical tasks are started before either is awaited, so they can run at the
            // same time on the same invoice object.
            var criticalFilesPersistTask = SafeFilesPersist(invoice, isAutoSave);

            // Wait for critical operations - their failures are captured but don't throw
            var orderStatusResult = await criticalOrderStatusTask;
            result.CriticalOperations.Add(orderStatusResult);

            var filesPersistResult = await criticalFilesPersistTask;
            result.CriticalOperations.Add(filesPersistResult);

            // NON-CRITICAL OPERATIONS
            // Customer auto-adding is optional (POS enhancement)
            // ZATCA is important but other operations can take precedence
            // Shelf quantities can be reconciled later if needed

            // Run non-critical operations in parallel
            var nonCriticalTasks = new[]
            {
                SafeCustomerAutoAdding(invoice),
                SafeSendToZatca(invoice),
                SafeUpdateShelfQuantities(invoice)
            };

            // Task.WhenAll returns the three contexts in the order of the array, whether or not
            // each one succeeded. None of the Safe methods throws out of its catch blocks.
            var nonCriticalResults = await Task.WhenAll(nonCriticalTasks).ConfigureAwait(false);
            result.NonCriticalOperations.AddRange(nonCriticalResults);

            // Check if all critical operations completed
            result.AllCriticalOperationsSucceeded = result.CriticalOperations.All(op => op.IsSuccess);

            // Log the overall result
            var summary = result.GetSummary();
            CurrentLogger.Instance.Info($"Post-merge operations completed for invoice {invoice?.Code}: {summary}");

            // Log detailed diagnostics for each operation
            LogPostMergeOperationDiagnostics(result, invoice?.Code);

            // Add the ZATCA messages if ZATCA reported an error
            var zatcaResult = result.NonCriticalOperations.FirstOrDefault(op => op.OperationName == "SendToZatca");
            // ZATCA details are added only when that step finished without error but left an error
            // message on the invoice. Status, error and validation status are each added on a new
            // line.
            if (zatcaResult?.IsSuccess == true && !string.IsNullOrEmpty(invoice.ErrorMessageZATCA))
            {
                msg += "\n" + invoice.ReportingStatusZATCA;
                msg += "\n" + invoice.ErrorMessageZATCA;
                msg += "\n" + invoice.ValidationResultsStatusZATCA;
            }

            // Combine error messages if there were any failures
            var failedMessages = result.GetFailedOperationMessages();
            // The warning is added only when a critical operation failed. When every critical one
            // succeeded, non-critical failures appear only in the logs.
            if (failedMessages.Count > 0 && !result.AllCriticalOperationsSucceeded)
            {
                msg += "\nWarning: Post-merge operations partial failure: " + string.Join(" | ", failedMessages);
            }

            // msg starts as the caller's message and only ever has text appended to it.
            return msg;
        }

        /// <summary>
        /// Logs detailed diagnostics for post-merge operations to help with debugging and monitoring
        /// </summary>
        private void LogPostMergeOperationDiagnostics(PostMergeOperationResult result, string? invoiceCode)
        {
            var diagState = new StringBuilder();

            diagState.AppendLine($"[PostMergeOps Diagnostics] Invoice: {invoiceCode}");
            diagState.AppendLine($"Critical Ops Success: {result.AllCriticalOperationsSucceeded}");

            // Log critical operations
            foreach (var op in result.CriticalOperations)
            {
                // Attempts is RetryCount + 1 because the loops store the zero-based attempt
                // number. An operation that succeeded on its third pass shows Attempts=3.
                diagState.AppendLine($"  {op.OperationName}: " +
                    $"Success={op.IsSuccess}, Attempts={op.RetryCount + 1}, " +
                    $"ElapsedMs={op.ElapsedMs}");

                if (!op.IsSuccess && op.ErrorMessages.Count > 0)
                {
                    diagState.AppendLine($"    Errors: {string.Join(" | ", op.ErrorMessages)}");
                }
            }

            // Log non-critical operations
            foreach (var op in result.NonCriticalOperations)
            {
                // Non-critical operations are tagged [BG] in the same layout, so the two groups
                // can be told apart in one log entry.
                diagState.AppendLine($"  [BG] {op.OperationName}: " +
                    $"Success={op.IsSuccess}, Attempts={op.RetryCount + 1}, " +
                    $"ElapsedMs={op.ElapsedMs}");

                if (!op.IsSuccess && op.ErrorMessages.Count > 0)
                {
                    diagState.AppendLine($"    Errors: {string.Join(" | ", op.ErrorMessages)}");
                }
            }

            // Log to debug level to avoid verbose logging in production
            CurrentLogger.Instance.Debug(diagState.ToString());
        }
    }
}
