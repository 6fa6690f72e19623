/*
 * Links invoices to payment and receipt vouchers. It loads invoice-voucher data through
 * InvoiceVoucherDAO and turns the untyped object[] rows the DAO returns into InvoiceVoucherVO or
 * InvoiceVoucherReportVO objects, reading the columns by position. It also derives the previous,
 * paid and remaining amounts. Each reader depends on its query returning columns in exactly the
 * order read here, so a change to a select list must be matched in the reader. The grid handlers
 * change the voucher, its first voucher item, its first cheque and the lists passed in, so that
 * the voucher's totals follow what is paid against invoices.
 */
using Business.Accounts;
using Data.DAO.Store;
using Data.VO.Store;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Data.VO.Accounts;
using static Data.VO.Store.InvoiceVO;
using System.Linq;
using System;
using NHibernate;
using Data.VO.Commons;

namespace Business.Store
{
    /// <summary>
    /// Holds no state besides the DAO below, so an instance can be created per use; the grid
    /// handlers work only on the objects passed to them.
    /// </summary>
    public class InvoiceVoucherBE
    {
        /// <summary>
        /// One DAO per instance, used by most of the query methods; a few methods below create
        /// their own DAO instead.
        /// </summary>
        private InvoiceVoucherDAO dao = new InvoiceVoucherDAO();

        /// <summary>
        /// Builds the invoice rows for a voucher, sorted by invoice number and then by paid amount,
        /// largest first. It reuses the caller's rows when they are given and no single invoice is
        /// asked for; otherwise it lets the DAO query them.
        /// </summary>
        public async Task<IList<InvoiceVoucherVO>> GetInvoiceVouchersBy(Guid voucherId, AccountVO account, CustomerSupplierVO customerSupplier, VoucherVO.VoucherKinds voucherKind, InvoiceVO invoice, IList<InvoiceVoucherVO> invoiceVouchers = null, BranchVO branch = null)
        {
            if (customerSupplier == null)
            {
                // A missing customer or supplier stops the call before any database access; the
                // exception carries only the NoClientSelected message number.
                throw new BEException("", BEException.MessageNumber.NoClientSelected);
            }

            List<InvoiceVoucherVO> invoiceVoucherList = new List<InvoiceVoucherVO>();

            // A non-null invoice always takes the DAO path, even when preloaded rows are passed,
            // and so does an empty or null list.
            if (invoiceVouchers != null && invoiceVouchers.Count > 0 && invoice == null)
            {
                // ToList copies only the references, so the amount updates below change the
                // caller's own row objects.
                invoiceVoucherList = invoiceVouchers.ToList();

                foreach (InvoiceVoucherVO invoiceVoucher in invoiceVoucherList)
                {
                    // Runs one awaited DAO query per row, one after another, to get what has
                    // already been paid on that invoice.
                    invoiceVoucher.AmountPrevious = await dao.getAmountPaid(invoiceVoucher.Invoice.Id);
                    // The row's own AmountPaid is not subtracted here: a net of 1000 with 300 paid
                    // before gives an AmountLeft of 700.
                    invoiceVoucher.AmountLeft = invoiceVoucher.Invoice.InvoiceTotalNet - invoiceVoucher.AmountPrevious;
                }
            }
            else
            {
                // The DAO receives the still empty list, and whatever it holds afterwards is what
                // gets sorted and returned.
                await dao.GetInvoiceVoucherObjectsBy(invoiceVoucherList, voucherId, account, customerSupplier, voucherKind, invoice, branch);
            }

            // Every row needs a non-null Invoice here, or the sort key selector throws.
            invoiceVoucherList = invoiceVoucherList.OrderBy(o => o.Invoice.Number).ThenByDescending(o => o.AmountPaid).ToList();

            return invoiceVoucherList.ToList();
        }

        /// <summary>
        /// Recomputes and stores the payment status of invoices from their paid totals. Each row is
        /// read as id, total and paid amount, and all statuses are written in one DAO call at the
        /// end.
        /// </summary>
        public async Task InvoicesPaymentStatus(IList<Guid> invoiceIds, IList<Guid> invoiceVoucherIds)
        {
            IList objects = await dao.getInvoicesAmountPaid(invoiceIds, invoiceVoucherIds);

            // A null result writes nothing, so the stored statuses stay as they were.
            if (objects == null)
                return;

            Dictionary<Guid, PaymentStatuses> pairs = new Dictionary<Guid, PaymentStatuses>();

            foreach (var resultObj in objects)
            {
                // Columns 1 and 2 are unboxed straight to decimal, so they must arrive as decimal;
                // a boxed double or int throws InvalidCastException.
                object[] resultDataObj = (object[])resultObj;

                // Equality is tested first: 500 of 500 gives Completely, and so does 0 of 0. 200
                // of 500 gives Partially, and so does an overpaid 600 of 500. Nothing paid gives
                // Unpaid.
                if ((decimal)resultDataObj[1] == (decimal)resultDataObj[2])
                {
                    // Dictionary.Add throws on a repeated key, so each invoice id may appear only
                    // once in the query result.
                    pairs.Add((Guid)resultDataObj[0], PaymentStatuses.Completely);
                }
                else if ((decimal)resultDataObj[2] > 0)
                {
                    pairs.Add((Guid)resultDataObj[0], PaymentStatuses.Partially);
                }
                else
                {
                    pairs.Add((Guid)resultDataObj[0], PaymentStatuses.Unpaid);
                }
            }

            // The statuses are written only after every row has been classified.
            await dao.SetInvoiceStatus(pairs);
        }

        /// <summary>
        /// Maps each flat report row into an InvoiceVoucherVO with a nested VoucherVO and
        /// InvoiceVO. There are 19 columns: 3 for the link, 6 for the voucher and 10 for the
        /// invoice.
        /// </summary>
        public async Task<IList<InvoiceVoucherVO>> GetInvoiceVouchersReportBy(InvoiceVoucherVO.DateSearch dateSearch, DateTime from, DateTime to, InvoiceVO.Kinds? kind,
            BranchVO branch, Guid? currency, CostCenterVO costCenter, string clientName, string bookNumber, string document, string note, PaymentStatuses? paymentStatus)
        {
            IList<InvoiceVoucherVO> invoiceVouchers = new List<InvoiceVoucherVO>();

            IList columns = await dao.GetInvoiceVouchersReportBy(dateSearch, from, to, kind, branch, currency,
               costCenter, clientName, bookNumber, document, note, paymentStatus);

            // A null result gives an empty list rather than null.
            if (columns == null)
            {
                return invoiceVouchers;
            }

            InvoiceVoucherVO invoiceVoucher;

            // Column cursor; it is reset at the start of each row so that every row is read from
            // column 0.
            byte b = 0;

            foreach (object[] objects in columns)
            {
                b = 0;
                invoiceVoucher = new InvoiceVoucherVO();

                invoiceVoucher.Id = (Guid)objects[b++];
                invoiceVoucher.AmountPaid = Convert.ToDecimal(objects[b++]);
                invoiceVoucher.AmountLeft = Convert.ToDecimal(objects[b++]);

                // Object initializers are evaluated in the order written, so the b++ reads follow
                // the column order. Code uses a direct int unbox and fails unless the column is a
                // boxed Int32, while the Convert calls accept other numeric types.
                invoiceVoucher.Voucher = new VoucherVO()
                {
                    Id = (Guid)objects[b++],
                    Code = (int)objects[b++],
                    LocalTotal = Convert.ToDecimal(objects[b++]),
                    VoucherDate = Convert.ToDateTime(objects[b++]),
                    VoucherKind = (VoucherVO.VoucherKinds)objects[b++],
                    VoucherType = (VoucherVO.VoucherTypes)objects[b++]
                };

                // The invoice block starts at column 9; its payment status uses a direct cast, so
                // a null in that column throws here, unlike the aging reader.
                invoiceVoucher.Invoice = new InvoiceVO
                {
                    Id = (Guid)objects[b++],
                    DueDate = Convert.ToDateTime(objects[b++]),
                    InvoiceDate = Convert.ToDateTime(objects[b++]),
                    Code = Convert.ToString(objects[b++]),
                    ClientName = Convert.ToString(objects[b++]),
                    Kind = (InvoiceVO.Kinds)objects[b++],
                    PaymentStatus = (PaymentStatuses)objects[b++],
                    InvoiceTotal = Convert.ToDecimal(objects[b++]),
                    DiscountedMoney = Convert.ToDecimal(objects[b++]),
                    InvoiceVoucherAmountPaid = Convert.ToDecimal(objects[b++])
                };

                invoiceVouchers.Add(invoiceVoucher);
            }

            return invoiceVouchers;
        }

        /// <summary>
        /// Builds an aging report. The DAO returns one row list per period, and the outer index r
        /// selects the period that labels each row.
        /// </summary>
        public async Task<IList<InvoiceVoucherVO>> GetInvoiceVouchersAgingReportBy(InvoiceVoucherVO.DateSearch dateSearch, DateTime from, DateTime to, InvoiceVO.Kinds? kind,
            BranchVO branch, Guid? currency, CostCenterVO costCenter, string clientName, string bookNumber, string document, string note, PaymentStatuses? paymentStatus,
            int daysPeriodAging, int countPeriod, Data.VO.Accounts.Representative.RepresentativeVO representative = null)
        {
            IList<InvoiceVoucherVO> invoiceVouchers = new List<InvoiceVoucherVO>();

            IList columns = await dao.GetInvoiceVouchersAgingReportBy(dateSearch, from, to, kind, branch, currency,
               costCenter, clientName, bookNumber, document, note, paymentStatus, daysPeriodAging, countPeriod, representative);

            if (columns == null)
            {
                return invoiceVouchers;
            }

            InvoiceVoucherVO invoiceVoucher;

            byte b = 0;

            // r is the zero-based period index; PeriodOrder stores it one-based.
            for (int r = 0; r < columns.Count; r++)
            {
                foreach (object[] objects in (IList)columns[r])
                {
                    b = 0;
                    invoiceVoucher = new InvoiceVoucherVO();
                    // With 30 days per period, r=0 gives "1 - 30", r=1 gives "31 - 60" and r=2
                    // gives "61 - 90".
                    invoiceVoucher.DurationPeriod = $"{daysPeriodAging * r + 1} - {daysPeriodAging + (daysPeriodAging * r)}"; ;
                    invoiceVoucher.PeriodOrder = r + 1;
                    // The list at index countPeriod is open-ended: with 30 days and countPeriod 3,
                    // its rows are labelled "> 90" instead of "91 - 120".
                    if (r == countPeriod)
                    {
                        invoiceVoucher.DurationPeriod = $"> {daysPeriodAging * r}";
                    }

                    invoiceVoucher.DaysPeriod = daysPeriodAging;
                    invoiceVoucher.Invoice = new InvoiceVO();
                    invoiceVoucher.Invoice.Id = (Guid)objects[b++];
                    invoiceVoucher.Invoice.DueDate = Convert.ToDateTime(objects[b++]);
                    invoiceVoucher.Invoice.InvoiceDate = Convert.ToDateTime(objects[b++]);
                    invoiceVoucher.Invoice.Code = Convert.ToString(objects[b++]);
                    invoiceVoucher.Invoice.ClientName = Convert.ToString(objects[b++]);
                    invoiceVoucher.Invoice.Kind = (InvoiceVO.Kinds)objects[b++];
                    // A null payment status leaves the default on the invoice, but the cursor
                    // still moves past the column so the three amounts after it stay aligned.
                    if (objects[b] != null)
                    {
                        invoiceVoucher.Invoice.PaymentStatus = (PaymentStatuses)objects[b++];
                    }
                    else
                        b++;

                    invoiceVoucher.Invoice.InvoiceTotal = Convert.ToDecimal(objects[b++]);
                    invoiceVoucher.Invoice.DiscountedMoney = Convert.ToDecimal(objects[b++]);
                    invoiceVoucher.Invoice.InvoiceVoucherAmountPaid = Convert.ToDecimal(objects[b++]);
                    // The per-period totals are copied from the invoice, so summing them over a
                    // period's rows gives that period's net and paid amounts.
                    invoiceVoucher.InvoiceTotalNetPeriod = invoiceVoucher.Invoice.InvoiceTotalNet;
                    invoiceVoucher.VoucherLocalTotalPeriod = invoiceVoucher.Invoice.InvoiceVoucherAmountPaid;
                    invoiceVouchers.Add(invoiceVoucher);
                }
            }

            return invoiceVouchers;
        }
       

        /// <summary>
        /// Builds a payment summary from up to two result lists. lists[0] holds invoice rows and
        /// lists[1] holds voucher rows. Both are merged into one list, sorted by date and given a
        /// running balance.
        /// </summary>
        public async Task<IList<InvoiceVoucherReportVO>> GetInvoicePaymentSummary(InvoiceVoucherVO.DateSearch dateSearch, DateTime from, DateTime to, InvoiceVO.Kinds? kind,
            BranchVO branch, Guid? currency, CostCenterVO costCenter = null, string clientName = null, string bookNumber = null, string document = null, string note = null, PaymentStatuses? paymentStatus = null, PaymentStatusReport? secondPaymentStatus = null,
            IList<Guid> userIds = null, InvoiceVO.ReturnInvoiceViews returnInvoiceView = default, CustomerSupplierVO customerSupplier = null, VoucherVO.VoucherKinds? voucherKind = null)
        {
            IList<InvoiceVoucherReportVO> invoiceVoucherReportList = new List<InvoiceVoucherReportVO>();

            IList<IList> lists = await dao.GetInvoicePaymentSummary(dateSearch, from, to, kind,
                branch, currency, costCenter, clientName, bookNumber, document, note, paymentStatus, secondPaymentStatus, userIds, returnInvoiceView, customerSupplier, voucherKind);

            if (lists == null)
            {
                return invoiceVoucherReportList;
            }

            InvoiceVoucherReportVO invoiceVoucherReport;

            byte b = 0;

            // An invoice row has 14 fixed columns, then 9 for cost center, representative and
            // branch, then an optional customer block of 8 columns with an optional parent block
            // of 3.
            foreach (object[] objects in lists[0])
            {
                b = 0;
                invoiceVoucherReport = new InvoiceVoucherReportVO();

                invoiceVoucherReport.InvoiceId = (Guid)objects[b++];
                invoiceVoucherReport.SpecialNumber = Convert.ToString(objects[b++]);
                invoiceVoucherReport.Document = Convert.ToString(objects[b++]);
                invoiceVoucherReport.DueDate = Convert.ToDateTime(objects[b++]);
                invoiceVoucherReport.InvoiceDate = Convert.ToDateTime(objects[b++]);
                invoiceVoucherReport.InvoiceCode = Convert.ToString(objects[b++]);
                invoiceVoucherReport.CustomerName = Convert.ToString(objects[b++]);
                invoiceVoucherReport.Kind = (Kinds)objects[b++];
                // Invoice rows use their invoice kind as their movement type; voucher rows below
                // get Receipt or Payment instead.
                invoiceVoucherReport.MovementType = invoiceVoucherReport.Kind;
                // Unboxing a null into the nullable enum gives null, so a missing status becomes
                // the enum's zero value instead of throwing.
                invoiceVoucherReport.PaymentStatus = ((PaymentStatuses?)objects[b++]).GetValueOrDefault();
                invoiceVoucherReport.InvoiceTotalNet = Convert.ToDecimal(objects[b++]);
                invoiceVoucherReport.InvoicePropertyName = Convert.ToString(objects[b++]);
                invoiceVoucherReport.AmountPaid = Convert.ToDecimal(objects[b++]);
                invoiceVoucherReport.InvoiceTaxTotal = Convert.ToDecimal(objects[b++]);
                invoiceVoucherReport.ReturnTotalNet = Convert.ToDecimal(objects[b++]);

                // When the filter combines sales with sale returns, or purchases with purchase
                // returns, return amounts are negated so they subtract in totals: a return with a
                // net of 200 shows as -200. The kind argument must have a value here, since .Value
                // throws on null.
                if (kind.Value == Kinds.Sale_ReturnSale || kind.Value == Kinds.Purchase_ReturnPurchase)
                {
                    if (invoiceVoucherReport.Kind == Kinds.ReturnPurchase || invoiceVoucherReport.Kind == Kinds.ReturnSale)
                    {
                        invoiceVoucherReport.InvoiceTotalNet = -(invoiceVoucherReport.InvoiceTotalNet);
                        invoiceVoucherReport.InvoiceTaxTotal = -(invoiceVoucherReport.InvoiceTaxTotal);
                    }
                }

                // These nested objects are not created in this method, so the report VO must
                // supply them before their fields are set.
                invoiceVoucherReport.CostCenter.Code = Convert.ToString(objects[b++]);
                invoiceVoucherReport.CostCenter.LocalName = Convert.ToString(objects[b++]);
                invoiceVoucherReport.CostCenter.EnglishName = Convert.ToString(objects[b++]);
                invoiceVoucherReport.Representative.Code = Convert.ToString(objects[b++]);
                invoiceVoucherReport.Representative.LocalName = Convert.ToString(objects[b++]);
                invoiceVoucherReport.Representative.EnglishName = Convert.ToString(objects[b++]);
                invoiceVoucherReport.Branch.Code = Convert.ToString(objects[b++]);
                invoiceVoucherReport.Branch.LocalName = Convert.ToString(objects[b++]);
                invoiceVoucherReport.Branch.EnglishName = Convert.ToString(objects[b++]);

                // A null customer id means the customer columns are absent; nothing is read after
                // this block, so the cursor needs no further adjustment.
                if (objects[b] != null)
                {
                    invoiceVoucherReport.CustomerSupplier.Id = (System.Guid)objects[b++];
                    invoiceVoucherReport.CustomerSupplier.Code = Convert.ToString(objects[b++]);
                    invoiceVoucherReport.CustomerSupplier.LocalName = Convert.ToString(objects[b++]);
                    invoiceVoucherReport.CustomerSupplier.EnglishName = Convert.ToString(objects[b++]);
                    invoiceVoucherReport.CustomerSupplier.HomeAdrees = Convert.ToString(objects[b++]);
                    invoiceVoucherReport.CustomerSupplier.WorkAdrees = Convert.ToString(objects[b++]);
                    invoiceVoucherReport.CustomerSupplier.WebSite = Convert.ToString(objects[b++]);
                    invoiceVoucherReport.CustomerSupplier.TaxNumber = Convert.ToString(objects[b++]);
                    // The parent columns are read only when the parent id is present; otherwise
                    // Parent stays as the report VO left it.
                    if (objects[b] != null)
                    {
                        invoiceVoucherReport.CustomerSupplier.Parent = new CustomerSupplierVO();
                        invoiceVoucherReport.CustomerSupplier.Parent.Id = (Guid)objects[b++];
                        invoiceVoucherReport.CustomerSupplier.Parent.LocalName = Convert.ToString(objects[b++]);
                        invoiceVoucherReport.CustomerSupplier.Parent.EnglishName = Convert.ToString(objects[b++]);
                    }
                }
                invoiceVoucherReportList.Add(invoiceVoucherReport);
            }

            // With only invoice rows returned, the running balance is still computed before
            // returning.
            if (lists.Count == 1)
            {
                calcBalanceByDate(ref invoiceVoucherReportList);
                return invoiceVoucherReportList;
            }

            // A voucher row has 8 leading columns, then the 8 customer columns and an optional
            // 3-column parent block.
            foreach (object[] objects in lists[1])
            {
                b = 0;
                invoiceVoucherReport = new InvoiceVoucherReportVO();

                invoiceVoucherReport.Voucher.Id = (Guid)objects[b++];
                invoiceVoucherReport.InvoiceCode = Convert.ToString(objects[b++]);
                invoiceVoucherReport.InvoiceDate = Convert.ToDateTime(objects[b++]);
                invoiceVoucherReport.SpecialNumber = Convert.ToString(objects[b++]);
                invoiceVoucherReport.Voucher.BookNumber = Convert.ToString(objects[b++]);
                // Only Receipt and Payment set a movement type; any other voucher kind keeps the
                // default from the report VO.
                invoiceVoucherReport.Voucher.VoucherKind = (VoucherVO.VoucherKinds)objects[b++];
                {
                    if (invoiceVoucherReport.Voucher.VoucherKind == VoucherVO.VoucherKinds.Receipt)
                    {
                        invoiceVoucherReport.MovementType = MovementTypes.Receipt;
                    }
                    else if (invoiceVoucherReport.Voucher.VoucherKind == VoucherVO.VoucherKinds.Payment)
                    {
                        invoiceVoucherReport.MovementType = MovementTypes.Payment;
                    }
                }
                invoiceVoucherReport.Voucher.Note = Convert.ToString(objects[b++]);
                invoiceVoucherReport.AmountPaid = Convert.ToDecimal(objects[b++]);
                invoiceVoucherReport.CustomerSupplier.Id = (System.Guid)objects[b++];
                invoiceVoucherReport.CustomerSupplier.Code = Convert.ToString(objects[b++]);
                invoiceVoucherReport.CustomerSupplier.LocalName = Convert.ToString(objects[b++]);
                invoiceVoucherReport.CustomerSupplier.EnglishName = Convert.ToString(objects[b++]);
                invoiceVoucherReport.CustomerSupplier.HomeAdrees = Convert.ToString(objects[b++]);
                invoiceVoucherReport.CustomerSupplier.WorkAdrees = Convert.ToString(objects[b++]);
                invoiceVoucherReport.CustomerSupplier.WebSite = Convert.ToString(objects[b++]);
                invoiceVoucherReport.CustomerSupplier.TaxNumber = Convert.ToString(objects[b++]);
                if (objects[b] != null)
                {
                    invoiceVoucherReport.CustomerSupplier.Parent = new CustomerSupplierVO();
                    invoiceVoucherReport.CustomerSupplier.Parent.Id = (Guid)objects[b++];
                    invoiceVoucherReport.CustomerSupplier.Parent.LocalName = Convert.ToString(objects[b++]);
                    invoiceVoucherReport.CustomerSupplier.Parent.EnglishName = Convert.ToString(objects[b++]);
                }

                // Voucher rows have no invoice customer name, so the name is taken from the
                // customer just read.
                invoiceVoucherReport.CustomerName = invoiceVoucherReport.CustomerSupplier.Name;
                invoiceVoucherReportList.Add(invoiceVoucherReport);
            }


            calcBalanceByDate(ref invoiceVoucherReportList);
            return invoiceVoucherReportList;
        }


        /// <summary>
        /// Sorts the rows by InvoiceDate and gives each one the running sum of RemainingBalance up
        /// to and including itself. OrderBy is stable, so rows with the same date keep their order.
        /// For remaining balances of 100, -40 and 60 in date order, BalanceByDate becomes 100, 60
        /// and 120.
        /// </summary>
        private void calcBalanceByDate(ref IList<InvoiceVoucherReportVO> invoiceVoucherReportList)
        {
            // The sort builds a new list, and the ref parameter is what hands it back to the
            // caller.
            invoiceVoucherReportList = invoiceVoucherReportList.OrderBy(o => o.InvoiceDate).ToList();

            decimal balance = 0;
            for (int i = 0; i < invoiceVoucherReportList.Count; i++)
            {
                balance = balance + invoiceVoucherReportList[i].RemainingBalance;
                invoiceVoucherReportList[i].BalanceByDate = balance;
            }
        }

        /// <summary>
        /// Lists every voucher payment recorded against one invoice. It reads 12 columns per row,
        /// in order: the link, the invoice, the voucher and its flags, the note, the voucher kind
        /// and the reference. This method uses its own DAO instance.
        /// </summary>
        public async Task<IList<InvoiceVoucherVO>> GetInvoiceVouchersBy(Guid invoiceId)
        {
            InvoiceVoucherDAO invoiceVoucherDAO = new InvoiceVoucherDAO();
            IList objects = await invoiceVoucherDAO.GetInvoiceVouchersBy(invoiceId);
            int col = 0;
            IList<InvoiceVoucherVO> invoiceVouchers = new List<InvoiceVoucherVO>();
            foreach (object[] objectArray in objects)
            {
                col = 0;
                InvoiceVoucherVO invoiceVoucher = new InvoiceVoucherVO();
                invoiceVoucher.Id = (Guid)objectArray[col++];
                invoiceVoucher.AmountPaid = Convert.ToDecimal(objectArray[col++]);
                invoiceVoucher.Invoice = new InvoiceVO();
                invoiceVoucher.Invoice.Id = (Guid)objectArray[col++];
                invoiceVoucher.Invoice.InvoiceTotalNet = Convert.ToDecimal(objectArray[col++]);
                invoiceVoucher.Voucher = new VoucherVO();
                invoiceVoucher.Voucher.Id = (Guid)objectArray[col++];
                invoiceVoucher.Voucher.Code = Convert.ToInt32(objectArray[col++]);
                // A direct unbox, so the column must arrive as a boxed DateTime; the other columns
                // go through Convert.
                invoiceVoucher.Voucher.VoucherDate = (DateTime)objectArray[col++];
                invoiceVoucher.Voucher.IsDeleted = Convert.ToBoolean(objectArray[col++]);
                invoiceVoucher.Voucher.IsPost = Convert.ToBoolean(objectArray[col++]);
                invoiceVoucher.Note = Convert.ToString(objectArray[col++]);
                invoiceVoucher.Voucher.VoucherKind = (VoucherVO.VoucherKinds)objectArray[col++];
                invoiceVoucher.Reference = Convert.ToString(objectArray[col++]);

                invoiceVouchers.Add(invoiceVoucher);
            }
            return invoiceVouchers;
        }

        /// <summary>
        /// Returns the item-level payment rows of an invoice voucher. It loads the saved rows and
        /// then adds one new row for each invoice item that has an Item and is not yet on the
        /// voucher's own list, paying that item's Total in full.
        /// </summary>
        public async Task<IList<InvoiceItemVoucherVO>> GetInvoiceItemVouchers(InvoiceVO invoice, InvoiceVoucherVO invoiceVoucher)
        {
            IList<InvoiceItemVoucherVO> invoiceItemVouchers = new List<InvoiceItemVoucherVO>();

            // This replaces the empty list allocated above; new rows are appended to what the DAO
            // returned.
            invoiceItemVouchers = await dao.getInvoiceItemVoucherBy(invoiceVoucher.Id);

            // Makes sure the list exists so the duplicate check below can run on a voucher that
            // has none yet.
            if (invoiceVoucher.InvoiceItemVouchers == null)
            {
                invoiceVoucher.InvoiceItemVouchers = new List<InvoiceItemVoucherVO>();
            }

            InvoiceItemVoucherVO invoiceItemVoucher = null;

            for (int itemIndex = 0; itemIndex < invoice.InvoiceItems.Count; itemIndex++)
            {
                if (invoice.InvoiceItems[itemIndex].Item != null)
                {
                    // Duplicates are checked against the voucher's attached rows, not against the
                    // rows just loaded from the DAO.
                    if (!invoiceVoucher.InvoiceItemVouchers.Any(o => o.InvoiceItem.Id == invoice.InvoiceItems[itemIndex].Id))
                    {
                        invoiceItemVoucher = new InvoiceItemVoucherVO();

                        invoiceItemVoucher.InvoiceItem = invoice.InvoiceItems[itemIndex];
                        invoiceItemVoucher.InvoiceVoucher = invoiceVoucher;
                        invoiceItemVoucher.AmountPaid = invoice.InvoiceItems[itemIndex].Total;
                        invoiceItemVouchers.Add(invoiceItemVoucher);
                    }
                }
            }

            // When nothing was loaded or added, the rows already attached to the voucher are
            // returned instead.
            if (invoiceItemVouchers.Count == 0)
            {
                invoiceItemVouchers = invoiceVoucher.InvoiceItemVouchers;
            }

            return invoiceItemVouchers;
        }

        public async Task getAmountPaid_ReturnTotalNetBy(VoucherVO voucher)
        {
            // Lines without an invoice are left out of the queries and keep their current amounts.
            List<Guid> invoiceIds = voucher.InvoiceVouchers.Where(o => o.Invoice != null).Select(o => o.Invoice.Id).ToList();
            IList results = null;
            // Ids are queried in groups of at most 1000 per call, and the rows of each of a group's
            // two result lists are appended to the same list of the first result.
            foreach (Guid[] invoicesIdsArray in invoiceIds.Chunk(1000))
            {
                IList tmpResults = await dao.getAmountPaid_ReturnTotalNetBy(invoicesIdsArray.ToList());
                // The first chunk's result becomes the accumulator; each list of a later chunk is
                // appended to the list at the same index.
                if (results == null)
                {
                    results = tmpResults;
                }
                else
                {
                    for (int list = 0; list < tmpResults.Count; list++)
                    {
                        foreach (var item in (IList)tmpResults[list])
                        {
                            ((IList)results[list]).Add(item);
                        }
                    }
                }
            }

            // An empty id list produces no chunks, so results stays null and the voucher is
            // returned untouched.
            if (results == null)
            {
                return;
            }

            // Rows in the first list are read as invoice id and amount paid before; rows in the
            // second list are read as invoice id and return total. Each value goes to the first
            // line that has that invoice.
            foreach (IList result in (IList)results[0])
            {
                voucher.InvoiceVouchers.Where(o => o.Invoice != null && o.Invoice.Id == (Guid)result[0]).FirstOrDefault().AmountPrevious = Convert.ToDecimal(result[1]);
            }
            foreach (IList result in (IList)results[1])
            {
                voucher.InvoiceVouchers.Where(o => o.Invoice != null && o.Invoice.Id == (Guid)result[0]).FirstOrDefault().ReturnTotalNet =Convert.ToDecimal(result[1]);
            }

            // Remaining amounts and return invoices are handled only when the voucher has invoice
            // lines and its first item names a customer or supplier.
            if (voucher.InvoiceVouchers != null && voucher.InvoiceVouchers.Count > 0 && voucher.VoucherItems.Count > 0 && voucher.VoucherItems[0].CustomerSupplier != null)
            {
                // The first line's invoice kind selects which returns to offer: Purchase maps to
                // ReturnPurchase and Sale maps to ReturnSale, while any other kind is kept as it
                // is.
                InvoiceVO.Kinds invoiceKind = voucher.InvoiceVouchers[0].Invoice.Kind;

                if (invoiceKind == InvoiceVO.Kinds.Purchase)
                    invoiceKind = InvoiceVO.Kinds.ReturnPurchase;
                else if (invoiceKind == InvoiceVO.Kinds.Sale)
                    invoiceKind = InvoiceVO.Kinds.ReturnSale;

                foreach (InvoiceVoucherVO invoiceVoucher in voucher.InvoiceVouchers)
                {
                    // Returns count as settled: a net of 1000 with 300 paid before and 200
                    // returned leaves 500.
                    invoiceVoucher.AmountLeft = invoiceVoucher.Invoice.InvoiceTotalNet - (invoiceVoucher.AmountPrevious + invoiceVoucher.ReturnTotalNet);
                }

                // With return invoices hidden, the method stops after the remaining amounts have
                // been set.
                if (voucher.VoucherProperty.ViewReturnInvoices == false)
                    return;

                CustomerSupplierVO customerSupplier = voucher.VoucherItems[0].CustomerSupplier;

                // This local InvoiceDAO hides the field named dao for the rest of the block.
                InvoiceDAO dao = new InvoiceDAO();
                IList<InvoiceVO> returnInvoices = await dao.GetReturnInvoicesBy(invoiceKind, customerSupplier);

                foreach (InvoiceVO invoice in returnInvoices)
                {
                    InvoiceVoucherVO invoiceVoucher = new InvoiceVoucherVO();
                    invoiceVoucher.Invoice = invoice;
                    invoiceVoucher.Voucher = voucher;
                    invoiceVoucher.AmountPrevious = await new InvoiceVoucherDAO().getAmountPaid(invoice.Id);
                    // Return lines carry a negative remainder: a return with a net of 200 and
                    // nothing paid gets an AmountLeft of -200. These lines are added after the
                    // loop above, so that calculation does not touch them.
                    invoiceVoucher.AmountLeft = -invoice.InvoiceTotalNet - invoiceVoucher.AmountPrevious;
                    invoiceVoucher.ReturnTotalNet = invoice.InvoiceTotalNet;
                    voucher.InvoiceVouchers.Add(invoiceVoucher);
                }
            }
        }

        /// <summary>
        /// Reacts to an edit in the invoice grid, chosen by the edited property name; any name
        /// other than the two handled cases does nothing.
        /// </summary>
        public async Task InvoiceVoucher_CellValueChanged(VoucherVO voucher, InvoiceVoucherVO invoiceVoucher, string propertyName, IList<InvoiceVoucherVO> invoiceVoucherList, IList<VoucherItemVO> voucherItemList, IList<InvoiceItemVoucherVO> invoiceItemVoucherList)
        {
            switch (propertyName)
            {
                case "AmountPaid":
                    {
                        // An overpayment is clamped: with a net of 1000, 300 paid before and 800
                        // typed, the left amount is -100, so AmountPaid becomes 700 and AmountLeft
                        // becomes 0.
                        invoiceVoucher.AmountLeft = invoiceVoucher.Invoice.InvoiceTotalNet - invoiceVoucher.AmountPrevious - invoiceVoucher.AmountPaid;

                        if (invoiceVoucher.AmountLeft < 0)
                        {
                            invoiceVoucher.AmountPaid = invoiceVoucher.Invoice.InvoiceTotalNet - invoiceVoucher.AmountPrevious;
                            invoiceVoucher.AmountLeft = invoiceVoucher.Invoice.InvoiceTotalNet - invoiceVoucher.AmountPrevious - invoiceVoucher.AmountPaid;
                        }

                        // Item-level rows are attached to the invoice lines before the paid
                        // amounts are summed.
                        EndEditInvoiceVoucherGrid(invoiceVoucherList, invoiceItemVoucherList);

                        // The first voucher item follows the invoice payments only in
                        // pay-from-invoice mode, or while the items still total zero. Once that
                        // mode is set it stays set. voucherItemList must have at least one entry.
                        if (voucher.IsPayFromInvoice || voucherItemList.Sum(o => o.InputCredit + o.InputDebit) == 0)
                        {
                            voucher.IsPayFromInvoice = true;

                            if (voucher.VoucherKind == VoucherVO.VoucherKinds.Payment)
                            {
                                voucherItemList[0].InputDebit = invoiceVoucherList.Sum(o => o.AmountPaid);
                            }
                            else if (voucher.VoucherKind == VoucherVO.VoucherKinds.Receipt)
                            {
                                voucherItemList[0].InputCredit = invoiceVoucherList.Sum(o => o.AmountPaid);
                            }
                        }

                        // Runs last, so the first cheque follows the voucher item total just
                        // updated.
                        ChequeBalancing(voucher);
                    }
                    break;
                case "PayAmountLeft":
                    decimal voucherItemsAmount = 0;

                    // Ticking pays what is left on the invoice; unticking clears the payment.
                    if (invoiceVoucher.PayAmountLeft)
                    {
                        // In pay-from-invoice mode the whole remainder is paid, and the first
                        // item's debit (Payment) or credit (Receipt) is reset from the paid
                        // amounts.
                        if (voucher.IsPayFromInvoice || voucherItemList.Sum(o => o.InputCredit + o.InputDebit) == 0)
                        {
                            voucher.IsPayFromInvoice = true;
                            invoiceVoucher.AmountPaid = invoiceVoucher.AmountLeft;

                            voucherItemsAmount = invoiceVoucherList.Where(o => o.Invoice.Kind != InvoiceVO.Kinds.ReturnPurchase || o.Invoice.Kind != InvoiceVO.Kinds.ReturnSale).Sum(o => o.AmountPaid);
                            if (voucher.VoucherKind == VoucherVO.VoucherKinds.Payment)
                            {
                                voucherItemList[0].InputDebit = voucherItemsAmount;
                            }
                            else if (voucher.VoucherKind == VoucherVO.VoucherKinds.Receipt)
                            {
                                voucherItemList[0].InputCredit = voucherItemsAmount;
                            }
                        }
                        else
                        {
                            // Here the voucher items were entered by hand, so the invoice can take
                            // only the part of their total not yet spent. Return payments are
                            // negated before being added back. For example, items of 1000 with 600
                            // already paid on invoices leave 400 free.
                            decimal invoiceReturnPayAmount = -invoiceVoucherList.Where(o => o.Invoice.Kind == InvoiceVO.Kinds.ReturnPurchase || o.Invoice.Kind == InvoiceVO.Kinds.ReturnSale).Sum(o => o.AmountPaid);
                            decimal invoicePayAmount = invoiceVoucherList.Where(o => o.Invoice.Kind != InvoiceVO.Kinds.ReturnPurchase & o.Invoice.Kind != InvoiceVO.Kinds.ReturnSale).Sum(o => o.AmountPaid);

                            decimal voucherPayAmount = voucherItemList.Sum(o => o.InputCredit + o.InputDebit) - (invoicePayAmount + invoiceReturnPayAmount);

                            // For a return line with enough free amount, AmountPaid becomes the
                            // negated free amount minus the earlier payments: 400 free and 50 paid
                            // before gives -450.
                            if ((invoiceVoucher.Invoice.Kind == InvoiceVO.Kinds.ReturnPurchase || invoiceVoucher.Invoice.Kind == InvoiceVO.Kinds.ReturnSale)
                                && voucherPayAmount >= invoiceVoucher.AmountLeft)
                            {
                                invoiceVoucher.AmountPaid = -voucherPayAmount - invoiceVoucher.AmountPrevious;
                            }
                            else if (voucherPayAmount >= invoiceVoucher.AmountLeft)
                            {
                                invoiceVoucher.AmountPaid = invoiceVoucher.AmountLeft;
                            }
                            else if (voucherPayAmount > 0)
                            {
                                invoiceVoucher.AmountPaid = voucherPayAmount;
                            }
                            else
                            {
                                invoiceVoucher.AmountPaid = 0;
                            }
                        }
                    }
                    else
                    {
                        // Clearing a payment in pay-from-invoice mode also re-sums the first
                        // item's amount; otherwise only the line's payment is cleared.
                        if (voucher.IsPayFromInvoice && voucher.VoucherItems.Count > 0)
                        {
                            invoiceVoucher.AmountPaid = 0;
                            voucherItemsAmount = invoiceVoucherList.Where(o => o.Invoice.Kind != InvoiceVO.Kinds.ReturnPurchase || o.Invoice.Kind != InvoiceVO.Kinds.ReturnSale).Sum(o => o.AmountPaid);
                            if (voucher.VoucherKind == VoucherVO.VoucherKinds.Payment)
                            {
                                voucherItemList[0].InputDebit = voucherItemsAmount;
                            }
                            else if (voucher.VoucherKind == VoucherVO.VoucherKinds.Receipt)
                            {
                                voucherItemList[0].InputCredit = voucherItemsAmount;
                            }
                        }
                        else
                            invoiceVoucher.AmountPaid = 0;
                    }

                    // Recomputed after every branch, so AmountLeft matches whichever payment was
                    // set above.
                    invoiceVoucher.AmountLeft = invoiceVoucher.Invoice.InvoiceTotalNet - invoiceVoucher.AmountPrevious - invoiceVoucher.AmountPaid;
                    if (voucherItemList != null && voucherItemList.Count > 0)
                    {
                        // An empty note is filled from this invoice; an existing note is
                        // regenerated from every ticked line. Both happen only when the payment is
                        // positive.
                        if (string.IsNullOrEmpty(voucherItemList[0].Note) && invoiceVoucher.AmountPaid > 0)
                        {
                            voucherItemList[0].Note = await (new VoucherBE()).GenerateVoucherRowNoteForInvoicePayment(invoiceVoucher);
                        }
                        else if (invoiceVoucher.AmountPaid > 0)
                        {
                            List<InvoiceVoucherVO> payedInvoiceVouchers = invoiceVoucherList.Where(X => X.PayAmountLeft == true).ToList();
                            if (payedInvoiceVouchers.Count > 0)
                            {
                                voucherItemList[0].Note = await (new VoucherBE()).GenerateVoucherRowNoteForInvoicePayment(payedInvoiceVouchers);
                            }
                        }
                    }
                    ChequeBalancing(voucher);
                    break;
            }
        }

        /// <summary>
        /// Keeps the first cheque equal to the voucher's item total on vouchers that use balancing
        /// entries. Only new vouchers, with an empty Id, that have at least one cheque are changed;
        /// saved vouchers keep their cheque amount.
        /// </summary>
        public void ChequeBalancing(VoucherVO voucher)
        {
            if (voucher.VoucherProperty.BalancingEntryVoucher == false)
                return;

            if (voucher.Id == Guid.Empty && voucher.VoucherCheques.Count > 0)
            {
                voucher.VoucherCheques[0].LocalAmount = voucher.VoucherItems.Sum(o => o.InputCredit + o.InputDebit);
            }
        }

        /// <summary>
        /// Attaches the item-level payment rows being edited to an invoice line. The invoice list
        /// must be non-empty whenever item rows are passed.
        /// </summary>
        public void EndEditInvoiceVoucherGrid(IList<InvoiceVoucherVO> invoiceVoucherList, IList<InvoiceItemVoucherVO> invoiceItemVoucherList)
        {
            if (invoiceItemVoucherList != null && invoiceItemVoucherList.Count > 0)
            {
                // Unsaved item rows, with an empty Id, go straight onto the first invoice line.
                if (invoiceItemVoucherList[0].Id == Guid.Empty)
                {
                    invoiceVoucherList[0].InvoiceItemVouchers = invoiceItemVoucherList;
                }
                else
                {
                    // SingleOrDefault throws if more than one line has that invoice. The matched
                    // line is removed and added again, so it moves to the end of the list with the
                    // item rows attached.
                    InvoiceVoucherVO invoiceVoucher = invoiceVoucherList.SingleOrDefault(o => o.Invoice.Id == invoiceVoucherList[0].Invoice.Id);

                    if (invoiceVoucher != null)
                    {
                        invoiceVoucherList.Remove(invoiceVoucher);
                        invoiceVoucher.InvoiceItemVouchers = invoiceItemVoucherList;
                        invoiceVoucherList.Add(invoiceVoucher);
                    }
                }

            }
        }
    }
}
