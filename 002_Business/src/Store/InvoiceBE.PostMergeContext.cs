/*
 * Holds two private helpers for post-merge operations and several invoice helpers. The first
 * helper records one operation's retry count, error messages, transient flag and elapsed time; the
 * second groups these records into critical and background lists and builds failure and summary
 * text. GetItemBalanceNotification runs a zero-balance sale check, then compares the item's
 * movement balance with the store's minimum to build a warning string. Other methods locate an
 * invoice's source order and map raw costing-sheet rows to link objects by column position.
 * PrepareInvoiceForReport readies an invoice's items for printing, swapping an empty unsaved
 * point-of-sale invoice for the last saved one and attaching the customer's price plans.
 */
using Business.Accounts;
using Business.Commons;
using Data;
using Data.DAO.Accounts;
using Data.DAO.Commons;
using Data.DAO.School;
using Data.DAO.Settings;
using Data.DAO.Store;
using Data.Search.Store;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.School;
using Data.VO.Settings;
using Data.VO.Store;
using KellermanSoftware.CompareNetObjects;
using NHibernate;
using NHibernate.Linq;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;

namespace Business.Store
{
    public partial class InvoiceBE
    {
        #region post merge operation handler (nested classes)

        /// <summary>
        /// Context for tracking post-merge operation state, timing, and errors
        /// </summary>
        private class PostMergeOperationContext
        {
            public string OperationName { get; set; }
            public int RetryCount { get; set; }
            public int MaxRetries { get; set; }
            /// <summary>
            /// Each entry is prefixed with the attempt number taken from RetryCount when it is
            /// added, so the caller must increment RetryCount between attempts for the labels to
            /// differ.
            /// </summary>
            public List<string> ErrorMessages { get; } = new List<string>();
            public bool IsSuccess { get; set; }
            /// <summary>
            /// Each AddError overwrites this flag, so only the most recent error's classification
            /// decides CanRetry.
            /// </summary>
            public bool IsTransientError { get; set; }
            public DateTime StartTime { get; private set; }
            /// <summary>
            /// Stays 0 until MarkSuccess or MarkCompletion is called.
            /// </summary>
            public long ElapsedMs { get; set; }

            /// <summary>
            /// With the default of 3, CanRetry allows retries while RetryCount is 0, 1 or 2.
            /// </summary>
            public PostMergeOperationContext(string operationName, int maxRetries = 3)
            {
                OperationName = operationName;
                MaxRetries = maxRetries;
                RetryCount = 0;
                IsSuccess = false;
                IsTransientError = false;
                StartTime = System.DateTime.Now;
            }

            public void AddError(string message, bool isTransient = false)
            {
                // Example: with RetryCount 0 the stored text is "[Attempt 1] " followed by the
                // message.
                ErrorMessages.Add($"[Attempt {RetryCount + 1}] {message}");
                IsTransientError = isTransient;
            }

            public void MarkSuccess()
            {
                IsSuccess = true;
                // Elapsed time is measured from StartTime on the local clock and truncated by the
                // long cast, e.g. 1234.9 ms becomes 1234.
                ElapsedMs = (long)(System.DateTime.Now - StartTime).TotalMilliseconds;
            }

            public void MarkCompletion()
            {
                // Records duration like MarkSuccess but leaves IsSuccess unchanged, so it also
                // fits a failed operation.
                ElapsedMs = (long)(System.DateTime.Now - StartTime).TotalMilliseconds;
            }

            public bool CanRetry()
            {
                // Both conditions are needed: RetryCount 3 with MaxRetries 3 gives false even for
                // a transient error, and a non-transient last error gives false at any count.
                return RetryCount < MaxRetries && IsTransientError;
            }

            public string GetErrorSummary()
            {
                // Returning null lets GetFailedOperationMessages drop failed critical operations
                // that recorded no errors.
                if (ErrorMessages.Count == 0)
                    return null;
                return $"{OperationName}: {string.Join(" | ", ErrorMessages)}";
            }
        }

        /// <summary>
        /// Aggregated result of all post-merge operations
        /// </summary>
        private class PostMergeOperationResult
        {
            public List<PostMergeOperationContext> CriticalOperations { get; } = new();
            public List<PostMergeOperationContext> NonCriticalOperations { get; } = new();
            /// <summary>
            /// Not computed from the lists here; whoever fills the result sets it.
            /// </summary>
            public bool AllCriticalOperationsSucceeded { get; set; }

            public List<string> GetFailedOperationMessages()
            {
                var messages = new List<string>();
                // Critical failures are listed first, then background failures with a prefix.
                foreach (var op in CriticalOperations.Where(o => !o.IsSuccess))
                    messages.Add(op.GetErrorSummary());
                foreach (var op in NonCriticalOperations.Where(o => !o.IsSuccess))
                    messages.Add($"[Background] {op.GetErrorSummary()}");
                // A failed background operation with no errors still yields "[Background] "
                // because interpolating null gives empty text, so the null filter only removes
                // critical entries.
                return messages.Where(m => m != null).ToList();
            }

            public string GetSummary()
            {
                var sb = new System.Text.StringBuilder();
                // Example: two of three critical contexts with IsSuccess gives "Critical
                // Operations: 2/3 succeeded".
                sb.AppendLine($"Critical Operations: {CriticalOperations.Count(o => o.IsSuccess)}/{CriticalOperations.Count} succeeded");
                sb.AppendLine($"Background Operations: {NonCriticalOperations.Count(o => o.IsSuccess)}/{NonCriticalOperations.Count} succeeded");
                var failures = GetFailedOperationMessages();
                if (failures.Count > 0)
                    sb.AppendLine($"Failures: {string.Join(" | ", failures)}");
                return sb.ToString();
            }
        }

        #endregion

        /// <summary>
        /// Instance fields shared by the methods of this partial class; _dao serves the
        /// costing-sheet report query.
        /// </summary>
        Data.DAO.Store.InvoiceDAO _dao = new Data.DAO.Store.InvoiceDAO();
        Data.DAO.Store.ItemDAO daoItem = new Data.DAO.Store.ItemDAO();
        Data.DAO.Settings.InvoiceSettingsDAO daoInvoiceSettings = new Data.DAO.Settings.InvoiceSettingsDAO();
        InvoiceSettingsVO? invoiceSettings = new InvoiceSettingsVO();
        Data.DAO.Store.InvoiceItemMovementDAO daoInvoiceItemMovement = new Data.DAO.Store.InvoiceItemMovementDAO();


        /// <summary>
        /// Returns an empty string when no threshold applies, and throws BEException with
        /// StoreIsNull before any database work when the line has no store.
        /// </summary>
        public async Task<string> GetItemBalanceNotification(InvoiceItemVO invoiceItem, InvoiceVO.Kinds invoiceKind)
        {
            #region get quantity of current invoice

            string msg = "";
            if (invoiceItem.Store == null)
            {
                throw new BEException("", BEException.MessageNumber.StoreIsNull);
            }
            // This local shadows the field of the same name; the same instance feeds the
            // validation and the balance query.
            InvoiceItemMovementDAO daoInvoiceItemMovement = new InvoiceItemMovementDAO();

            // Runs on a fresh InvoiceBE; any exception it raises ends this method before the
            // balance lookup.
            await new InvoiceBE().noSaleZeroBalanceValidation(invoiceItem.Invoice, invoiceItem, daoInvoiceItemMovement);


            ItemBalanceVO? itemStoreBalance = null;
            decimal itemBalance = await daoInvoiceItemMovement.GetItemBalanceBy(invoiceItem.Item, invoiceItem.Store);

            // If the per-store lookup throws, itemStoreBalance stays null and the item's full
            // balance list is loaded instead, so neither message below is produced.
            try
            {
                itemStoreBalance = await new Data.DAO.Store.ItemBalanceDAO().GetItemBalanceByStore(invoiceItem.Store, invoiceItem.Item, true);
            }
            catch (Exception)
            {
                invoiceItem.Item.ItemBalances = await new Data.DAO.Store.ItemBalanceDAO().GetItemBalancesByItemId(invoiceItem.Item.Id);
            }

            // Example: movement balance 5 and QuantityMinimum 10 on a sale gives "The Quantity of
            // the X is less than :5".
            if ((invoiceKind == InvoiceVO.Kinds.Sale || invoiceKind == InvoiceVO.Kinds.DeliveryNote)
                && itemStoreBalance != null && itemBalance <= itemStoreBalance?.QuantityMinimum)
                msg = "The Quantity of the " + invoiceItem.Item!.Name + " is less than :" + itemBalance;

            // For purchases a message is produced whenever a store balance record exists, whatever
            // the quantity.
            if (invoiceKind == InvoiceVO.Kinds.Purchase && itemStoreBalance != null)
                msg = "The Quantity of the " + invoiceItem.Item!.Name + " is more than :" + itemBalance;

            #endregion
            return msg;
        }

        /// <summary>
        /// Only the first line that has an order item source is used; throws
        /// InvalidOperationException when no line has one or its source has no parent order.
        /// </summary>
        internal OrderVO GetOrderSource(InvoiceVO invoice)
        {
            var orderItem = invoice.InvoiceItems
                .FirstOrDefault(x => x.OrderItemSource != null)
                ?.OrderItemSource?.OrderParent;
            
            if (orderItem == null)
                throw new InvalidOperationException($"Invoice code '{invoice.Code}' does not have an order.");
            
            return orderItem;
        }

        internal async Task<IList<InvoiceItemCostingSheetLinkVO>> GetInvoiceItemCostingSheetReportList(InvoiceItemCostingSheetSH search)
        {
            var dbResult = await _dao.GetInvoiceItemCostingSheetReportList(search);

            IList<InvoiceItemCostingSheetLinkVO> result = [];

            var index = 0;

            foreach (object[] obj in dbResult)
            {
                // Index restarts per row; the 23 columns must come in this exact order: link id,
                // then sale line id, quantity, price, item id, code, local and English names,
                // invoice id, code, date, then the same ten for the purchase line, then the
                // purchase account's local and English names.
                index = 0;

                var itemCostingSheet = new InvoiceItemCostingSheetLinkVO()
                {
                    Id = (Guid)obj[index++],
                    SaleInvoiceItem = new()
                    {
                        Id = (Guid)obj[index++],
                        Quantity = Convert.ToDecimal(obj[index++]),
                        ItemPrice = Convert.ToDecimal(obj[index++]),
                        Item = new()
                        {
                            Id = (Guid)obj[index++],
                            Code = Convert.ToString(obj[index++]),
                            LocalName = Convert.ToString(obj[index++]),
                            EnglishName = Convert.ToString(obj[index++])
                        },
                        Invoice = new()
                        {
                            Id = (Guid)obj[index++],
                            Code = Convert.ToString(obj[index++]),
                            InvoiceDate = Convert.ToDateTime(obj[index++])
                        }
                    },
                    PurchaseInvoiceItem = new()
                    {
                        Id = (Guid)obj[index++],
                        Quantity = Convert.ToDecimal(obj[index++]),
                        ItemPrice = Convert.ToDecimal(obj[index++]),
                        Item = new()
                        {
                            Id = (Guid)obj[index++],
                            Code = Convert.ToString(obj[index++]),
                            LocalName = Convert.ToString(obj[index++]),
                            EnglishName = Convert.ToString(obj[index++])
                        },
                        Invoice = new()
                        {
                            Id = (Guid)obj[index++],
                            Code = Convert.ToString(obj[index++]),
                            InvoiceDate = Convert.ToDateTime(obj[index++])
                        },
                        ItemAccount = new AccountVO()
                        {
                            LocalName = Convert.ToString(obj[index++]),
                            EnglishName = Convert.ToString(obj[index++])
                        }
                    },
                };

                result.Add(itemCostingSheet);
            }

            return result;
        }

        /// <summary>
        /// Returns an empty list when the invoice is null or no last invoice is found; otherwise
        /// only lines that have an Item.
        /// </summary>
        public async Task<IList<InvoiceItemVO>?> PrepareInvoiceForReport(InvoiceVO? invoice, string reportMode = "PointOfSale", bool isPrintLastSale = false)
        {
            if (invoice == null)
            {
                return new List<InvoiceItemVO>();
            }
            Data.DAO.Store.InvoiceDAO dao = new Data.DAO.Store.InvoiceDAO();
            // When printing the last sale of an unsaved point-of-sale invoice set to print after
            // save only, the previous saved invoice is printed regardless of the current lines.
            if (isPrintLastSale && invoice.InvoiceProperty.IsPointOfSale && invoice.Id == Guid.Empty && invoice.InvoiceProperty.PrintAfterSaveOnly)
            {
                invoice = await dao.GetLastInvoice(invoice);
                if (invoice == null)
                {
                    return new List<InvoiceItemVO>();
                }
            }
            else if (invoice.InvoiceProperty.IsPointOfSale && invoice.Id == Guid.Empty)
            {
                // Otherwise an unsaved point-of-sale invoice is replaced only when no line has an
                // Item, so a blank screen prints the previous sale.
                int itemsCount = invoice.InvoiceItems.Count(o => o.Item != null);
                if (itemsCount == 0)
                {
                    invoice = await dao.GetLastInvoice(invoice);
                    if (invoice == null)
                    {
                        return new List<InvoiceItemVO>();
                    }
                }
            }
            // Any mode other than exactly "PointOfSale" loads the maintenance job.
            if (!reportMode.Equals("PointOfSale"))
            {
                await dao.GetMaintenanceJob(invoice);
            }
            // Special-offer lines hidden in print are removed only if at least one line's item has
            // special offers enabled.
            if (invoice.InvoiceItems.Any(o => o.Item != null && o.Item.IsSpecialOfferEnable == true))
            {
                List<InvoiceItemVO> specialOfferItems = invoice.InvoiceItems.Where(o => o.itemSpecialOfferParent != null && o.itemSpecialOfferParent.HideSpecialOfferInPrint == true).ToList();
                invoice.InvoiceItems = invoice.InvoiceItems.Except(specialOfferItems).ToList();
            }

            // Back-references are set after filtering so each remaining line points to the
            // possibly replaced invoice.
            invoice.InvoiceItems.ForEach(o => { o.Invoice = invoice; });
            await getCustomerPricePlan(invoice).ConfigureAwait(false);
            // Outside point-of-sale mode, a voucher whose Code is 0 is reloaded by its Id.
            if (invoice.Voucher != null && !reportMode.Equals("PointOfSale") &&
                invoice.Voucher.Code == 0)
            {
                invoice.Voucher = await new VoucherDAO().getById(invoice.Voucher.Id);
            }
            return invoice.InvoiceItems.Where(o => o.Item != null).ToList();
        }
        /// <summary>
        /// Attaches the customer's price plans to the first line only, and skips the query when
        /// there is no customer or no lines.
        /// </summary>
        private async Task getCustomerPricePlan(InvoiceVO invoice)
        {
            if (invoice.CustomerSupplier == null || invoice.InvoiceItems == null || invoice.InvoiceItems.Count == 0)
                return;
            InvoiceItemVO item = invoice.InvoiceItems[0];
            IList<GradeFeeItemVO> list = await new GradeFeeDAO().getPricePlaneForCustomer(invoice.CustomerSupplier.Id).ConfigureAwait(false);
            item.PricePlans = list;
        }
    }
}
