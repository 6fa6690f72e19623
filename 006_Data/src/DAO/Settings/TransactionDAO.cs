/*
 * Searches and lists vouchers, invoices, orders, maintenance jobs and cheques through NHibernate
 * HQL multi-queries, for deleted-item, posted-transaction and free-search screens. Each public
 * method builds its queries with the same optional-filter pattern, where a flag parameter set to 1
 * turns the matching condition into "OR 1 = 1", runs them in one round trip and gets back one
 * result list per query in the order the queries were added. GetDeletedItems and GetSearchFor
 * return those raw lists of object[] rows. GetTransactionBy passes its two lists to
 * convertToTransaction, which maps each row to a TransactionVO by column position, so the SELECT
 * column order and the mapping indexes must change together.
 */
using Data.DAO.Commons;
using Data.VO;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Maintenance;
using Data.VO.Settings;
using Data.VO.Store;
using Data.VO.Store.StockTransfer;
using NHibernate;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Data.DAO.Settings
{
    /// <summary>
    /// Repository for transaction listings; it reads sessions from RepositoryBase and returns
    /// either raw row lists or TransactionVO objects.
    /// </summary>
    public class TransactionDAO : RepositoryBase
    {
        /// <summary>
        /// Returns four lists of deleted rows, in this order: vouchers, invoices, orders,
        /// maintenance jobs. A null currency, kind or branch, an empty user list or an empty note
        /// leaves that filter off. Not every query applies every filter: maintenance jobs are
        /// filtered only by received date, users and note.
        /// </summary>
        public async Task<IList> GetDeletedItems(DateTime fromDate, DateTime toDate, Guid? currency, int fromCode, int toCode, IList<Guid> userIds, VoucherVO.VoucherKinds? voucherKind, InvoiceVO.Kinds? invoiceKind, BranchVO branch, string note)
        {

            // Zero means no upper code bound, so fromCode = 5 and toCode = 0 become the range 5 to
            // int.MaxValue.
            if (toCode == 0)
            {
                toCode = int.MaxValue;
            }

            // The multi-query sends all added queries together, and ListAsync returns their
            // results in the same order they are added here.
            var multiQuery = (await GetSessionForAsyncOperation()).CreateMultiQuery();

            // Deleted vouchers, leaving out InvoiceVoucher kinds. Each optional filter pairs a
            // value with an "All" flag: a missing value sends a placeholder such as Guid.Empty
            // together with flag 1. An empty user list is sent as a one-item list holding
            // Guid.Empty, because HQL cannot expand an empty IN list. The "code" pattern "%%" only
            // requires one of SpecialNumber, Number or Code to be non-null. The last selected
            // column is the property Id.
            multiQuery.Add(@"
            SELECT vou.Id,vou.VoucherDate,vou.Note,vou.VoucherKind,vou.Number,vou.IsPost,vou.UserEdited.LocalName,vou.UserEdited.EnglishName
            ,vou.LocalTotal, vou.DeletedReason
            ,vou.Code ,vou.VoucherType
            , property.Id
			FROM VoucherVO as vou
            LEFT JOIN vou.VoucherProperty as property

			WHERE
			vou.IsDeleted =1
            AND (vou.VoucherDate BETWEEN :fromDate AND :toDate)
            AND (vou.Currency.Id =: currencyId OR 1= :AllCurrency)
            AND (vou.Code BETWEEN :fromCode AND :toCode)
            AND (vou.UserEdited.Id IN (:userIds) OR 1= :AlluserIds)
            AND ( vou.VoucherKind =: voucherKind OR 1=:AllvoucherKind )
            AND (  vou.Branch.Id = :branch OR 1= :AllBranch)

            AND
            vou.VoucherKind <> :invoiceVoucher
			AND
            (
			vou.SpecialNumber Like : code
            OR vou.Number Like : code
			OR vou.Code Like : code
            )
            AND (vou.Note LIKE :note OR 1= :AllNote)

			")
                .SetParameter("fromDate", fromDate)
                .SetParameter("toDate", toDate)
                .SetParameter("voucherKind", voucherKind)
                .SetParameter("AllvoucherKind", voucherKind.HasValue == false ? 1 : 0)
                .SetParameter("fromCode", fromCode)
                .SetParameter("toCode", toCode)
                .SetParameter("note", "%" + note + "%")
                .SetParameter("AllNote", string.IsNullOrEmpty(note) ? 1 : 0)
                .SetParameter("currencyId", currency.HasValue ? currency : Guid.Empty)
                .SetParameter("AllCurrency", currency.HasValue ? 0 : 1)
                .SetParameter("code", "%%")
                .SetParameter("invoiceVoucher", VoucherVO.VoucherKinds.InvoiceVoucher)
                .SetParameter("branch", branch != null ? branch.Id : Guid.Empty)
                .SetParameter("AllBranch", branch == null ? 1 : 0)
                .SetParameterList("userIds", userIds.Count == 0 ? new List<Guid>() { Guid.Empty } : userIds)
                .SetParameter("AlluserIds", userIds.Count == 0 ? 1 : 0);

            // Deleted invoices, using the same flag pattern as the voucher query plus an optional
            // invoiceKind. This query has no code range condition, so fromCode and toCode do not
            // narrow invoices.
            multiQuery.Add(@"
            SELECT invoice.Id,invoice.InvoiceDate,invoice.Note,invoice.Kind,invoice.Number,invoice.IsPost,invoice.UserEdited.LocalName,invoice.UserEdited.EnglishName
            ,invoice.InvoiceTotal, invoice.DeletedReason
            ,invoice.Code ,invoice.Type
            , property.Id
            FROM InvoiceVO as invoice
            LEFT JOIN invoice.InvoiceProperty as property


			WHERE
			invoice.IsDeleted =1
            AND (invoice.InvoiceDate BETWEEN :fromDate AND :toDate)
            AND (invoice.Currency.Id =: currencyId OR 1= :AllCurrency)
            AND ( invoice.UserEdited.Id IN (:userIds) OR 1= :AlluserIds)
            AND (  invoice.Kind = :kind OR 1= :AllKind)
            AND (  invoice.Branch.Id = :branch OR 1= :AllBranch)

			AND
            (
			invoice.SpecialNumber Like : code
            OR invoice.Number Like : code
			OR invoice.Code Like : code
            )
            AND (invoice.Note LIKE :note OR 1= :AllNote)

			")
                .SetParameter("fromDate", fromDate)
                .SetParameter("toDate", toDate)
                .SetParameter("currencyId", currency.HasValue ? currency : Guid.Empty)
                .SetParameter("code", "%%")
                .SetParameterList("userIds", userIds.Count == 0 ? new List<Guid>() { Guid.Empty } : userIds)
                .SetParameter("AlluserIds", userIds.Count == 0 ? 1 : 0)
                .SetParameter("note", "%" + note + "%")
                .SetParameter("AllNote", string.IsNullOrEmpty(note) ? 1 : 0)
                .SetParameter("AllCurrency", currency.HasValue ? 0 : 1)
                .SetParameter("kind", invoiceKind)
                .SetParameter("AllKind", invoiceKind.HasValue == false ? 1 : 0)
                .SetParameter("branch", branch != null ? branch.Id : Guid.Empty)
                .SetParameter("AllBranch", branch == null ? 1 : 0);


            // Deleted orders, with no kind filter. The note condition has no "All" flag: a null or
            // empty note becomes the pattern "%%", and orders whose Note is null match whatever
            // note is given. OrderType is selected twice, at positions 4 and 11.
            multiQuery.Add(@"
            SELECT ord.Id, ord.Number, ord.OrderDate, ord.Kind, ord.OrderType,ord.Note,ord.OrderTotalNet
            ,ord.UserEdited.LocalName,ord.UserEdited.EnglishName, ord.DeletedReason
            ,ord.Code ,ord.OrderType
            , property.Id
			FROM OrderVO as ord
            LEFT JOIN ord.OrderProperty as property

			WHERE
			ord.IsDeleted = 1
            AND (ord.OrderDate BETWEEN :fromDate AND :toDate)
            AND (ord.Currency.Id =: currencyId OR 1= :AllCurrency)
            AND ( ord.UserEdited.Id IN (:userIds) OR 1= :AlluserIds)

            AND (  ord.Branch.Id = :branch OR 1= :AllBranch)

			AND (ord.Note LIKE :note OR ord.Note IS NULL)

			")
                .SetParameter("fromDate", fromDate)
                .SetParameter("toDate", toDate)
                .SetParameter("currencyId", currency.HasValue ? currency : Guid.Empty)
                .SetParameter("AllCurrency", currency.HasValue ? 0 : 1)
                .SetParameterList("userIds", userIds.Count == 0 ? new List<Guid>() { Guid.Empty } : userIds)
                .SetParameter("AlluserIds", userIds.Count == 0 ? 1 : 0)
                .SetParameter("note", "%" + note + "%")
                .SetParameter("branch", branch != null ? branch.Id : Guid.Empty)
                .SetParameter("AllBranch", branch == null ? 1 : 0);


            // Deleted maintenance jobs, filtered only by received date, editing users and note.
            // The selected column order is the one convertToTransaction reads for maintenance
            // rows.
            multiQuery.Add(@"
            SELECT maint.Id,maint.Code, maint.Number, maint.ReceivedDate
            , maint.Status,maint.Note
            ,maint.UserEdited.LocalName,maint.UserEdited.EnglishName, maint.DeletedReason
            ,property.Id

			FROM MaintenanceJobVO as maint
            LEFT JOIN maint.MaintenanceJobProperty as property

			WHERE
			maint.IsDeleted = 1
            AND (maint.ReceivedDate BETWEEN :fromDate AND :toDate)
            AND ( maint.UserEdited.Id IN (:userIds) OR 1= :AlluserIds)

			AND (maint.Note LIKE :note OR maint.Note IS NULL)

			")
                .SetParameter("fromDate", fromDate)
                .SetParameter("toDate", toDate)
                .SetParameter("fromCode", fromCode)
                .SetParameter("toCode", toCode)
                .SetParameterList("userIds", userIds.Count == 0 ? new List<Guid>() { Guid.Empty } : userIds)
                .SetParameter("AlluserIds", userIds.Count == 0 ? 1 : 0)
                .SetParameter("note", "%" + note + "%");


            // The result is an IList whose four items are each an IList of object[] rows.
            return await multiQuery.ListAsync();
        }

        /// <summary>
        /// Maps a multi-query result to TransactionVO objects by column position. list[0] holds
        /// voucher rows and list[1] holds invoice rows. list[2] (orders) and list[3] (maintenance
        /// jobs) are read only when the result has more than two lists.
        /// </summary>
        private async Task<IList<TransactionVO>> convertToTransaction(IList list)
        {
            IList<TransactionVO> result = new List<TransactionVO>();
            // Any cast or parse failure ends the mapping and is passed on to the caller.
            try
            {
                // Each row is an object[] in the column order of the voucher SELECT.
                foreach (object[] item in list[0] as IList)
                {
                    // MovementType is found by enum name: the voucher kind's name must also be a
                    // member name of MovementTypes, or Enum.Parse throws an ArgumentException.
                    var transaction = new TransactionVO
                    {
                        Id = (Guid)item[0],
                        ItemDate = (DateTime)item[1],
                        Note = (string)item[2],
                        ItemKind = ((VoucherVO.VoucherKinds)item[3]).GetDescriptionResource(),
                        MovementType = (MovementTypes)Enum.Parse(typeof(MovementTypes), ((VoucherVO.VoucherKinds)item[3]).ToString()),
                        ItemType = TransactionVO.ItemTypes.Voucher,
                        Number = (int)item[4],
                        IsPost = (bool)item[5],
                    };
                    // UserEdited is set only when the local name is present; otherwise it keeps
                    // whatever the TransactionVO leaves it as.
                    if (item[6] != null)
                    {
                        transaction.UserEdited = new UserVO();
                        transaction.UserEdited.LocalName = (string)item[6];
                        transaction.UserEdited.EnglishName = (string)item[7];
                    }
                    // An unboxing cast needs the boxed value to be exactly a decimal, or it throws
                    // InvalidCastException.
                    transaction.LocalTotal = (decimal)item[8];
                    transaction.DeletedReason = Convert.ToString(item[9]);
                    // Code is read only when the row has more than ten columns.
                    if (item.Length > 10)
                    {
                        transaction.Code = Convert.ToString(item[10]);
                    }
                    // The type is always taken from the last column. A 12-column row from
                    // GetTransactionBy gives item[11], which is VoucherType.
                    transaction.ItemKindType = ((VoucherVO.VoucherTypes)item[item.Length-1]).GetDescriptionResource();


                    result.Add(transaction);
                }
                // Invoice rows use the same positions as voucher rows. Kind and type are read as
                // invoice enums, and the movement type is parsed from the invoice kind's name.
                foreach (object[] item in list[1] as IList)
                {
                    var transaction = new TransactionVO
                    {
                        Id = (Guid)item[0],
                        ItemDate = (DateTime)item[1],
                        Note = (string)item[2],
                        ItemKind = ((InvoiceVO.Kinds)item[3]).GetDescriptionResource(),
                        MovementType = (MovementTypes)Enum.Parse(typeof(MovementTypes), ((InvoiceVO.Kinds)item[3]).ToString()),
                        ItemType = TransactionVO.ItemTypes.Invoice,
                        Number = (int)item[4],
                        IsPost = (bool)item[5],
                    };
                    if (item[6] != null)
                    {
                        transaction.UserEdited = new UserVO();
                        transaction.UserEdited.LocalName = (string)item[6];
                        transaction.UserEdited.EnglishName = (string)item[7];
                    }
                    transaction.LocalTotal = (decimal)item[8];
                    transaction.DeletedReason = Convert.ToString(item[9]);
                    if (item.Length > 10)
                    {
                        transaction.Code = Convert.ToString(item[10]);
                    }
                    // The last column is read as InvoiceVO.InvoiceTypes; for GetTransactionBy rows
                    // this is invoice.Type at item[11].
                    transaction.ItemKindType = ((InvoiceVO.InvoiceTypes)item[item.Length-1]).GetDescriptionResource();

                    result.Add(transaction);
                }

                // GetTransactionBy sends only two queries, so its results skip this block. Order
                // and maintenance rows are expected in the column layout of GetDeletedItems.
                if (list.Count > 2)
                {
                    // Order row layout: Id, Number, OrderDate, Kind, OrderType, Note,
                    // OrderTotalNet, user names, DeletedReason, Code, OrderType.
                    foreach (object[] item in list[2] as IList)
                    {
                        var transaction = new TransactionVO
                        {
                            Id = (Guid)item[0],
                            Number = (int)item[1],
                            ItemDate = (DateTime)item[2],
                            ItemKind = ((OrderVO.Kinds)item[3]).GetDescriptionResource(),
                        };
                        // Kind and order type are joined into one label, for example "<kind
                        // description>, <order type description>".
                        transaction.ItemKind = transaction.ItemKind + ", " + ((OrderVO.OrderTypes)item[4]).GetDescriptionResource();
                        transaction.Note = (string)item[5];
                        // Convert.ToDecimal accepts any convertible numeric value and turns null
                        // into 0, unlike the direct casts used for vouchers and invoices.
                        transaction.LocalTotal = Convert.ToDecimal(item[6]);
                        transaction.ItemType = TransactionVO.ItemTypes.Order;
                        if (item[7] != null)
                        {
                            transaction.UserEdited = new UserVO();
                            transaction.UserEdited.LocalName = (string)item[7];
                            transaction.UserEdited.EnglishName = (string)item[8];
                        }
                        transaction.DeletedReason = Convert.ToString(item[9]);
                        // Order rows always have at least eleven columns here, so Code is read
                        // without a length check.
                        transaction.Code = Convert.ToString(item[10]);
                        transaction.ItemKindType = ((OrderVO.OrderTypes)item[11]).GetDescriptionResource();
                        result.Add(transaction);
                    }

                    // Maintenance rows are read in sequence with a running index, so the object
                    // initializer's order must follow the SELECT column order.
                    foreach (object[] item in list[3] as IList)
                    {
                        var index = 0;
                        // UserEdited is always created here, and Convert.ToString turns null names
                        // into empty strings. The kind label is a fixed text chosen by
                        // AppBaseEntity.RightToLeft, and the status fills ItemKindType.
                        var transaction = new TransactionVO
                        {
                            Id = (Guid)item[index++],
                            Code = Convert.ToString(item[index++]),
                            Number = Convert.ToInt32(item[index++]),
                            ItemDate = Convert.ToDateTime(item[index++]),
                            ItemKindType = ((MaintenanceJobVO.Statuses)item[index++]).GetDescriptionResource(),
                            Note = Convert.ToString(item[index++]),
                             UserEdited = new UserVO {
                                 LocalName = Convert.ToString(item[index++]),
                                 EnglishName = Convert.ToString(item[index++])
                                },
                            DeletedReason = Convert.ToString(item[index++]),
                            ItemType = TransactionVO.ItemTypes.Maintenance,
                            ItemKind = AppBaseEntity.RightToLeft ? "مهام  الصيانة" : "Maintenance Job"
                        };
                        result.Add(transaction);
                    }
                }
                // Vouchers come first, then invoices, then orders and maintenance jobs, each group
                // in the order the database returned its rows.
                return result;
            }
            catch (Exception)
            {
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Loads non-deleted vouchers and invoices whose IsPost equals isPosted, within the date
        /// and code ranges, and maps them to TransactionVO. A null kind or a null property object
        /// leaves that filter off.
        /// </summary>
        public async Task<IList<TransactionVO>> GetTransactionBy(int fromCode, int toCode, DateTime fromDate, DateTime toDate, UserVO user, bool isPosted, VoucherVO.VoucherKinds? voucherKind, InvoiceVO.Kinds? invoiceKind, InvoicePropertiesVO invoiceProperty, VoucherPropertiesVO voucherProperty, VO.Accounts.Cashup.CashUpPropertyVO cashUpProperty, StockTransferPropertyVO stockTransferProperty)
        {

            // As in GetDeletedItems, zero means no upper code bound.
            if (toCode == 0)
            {
                toCode = int.MaxValue;
            }

            // The session comes from the Session property, not from GetSessionForAsyncOperation.
            var multiQuery = Session.CreateMultiQuery();

            #region Vouchers load
            // Vouchers are joined to their cash-up and its property through outer joins, so
            // vouchers without a cash-up still pass when no cashUpProperty is given. With a
            // cashUpProperty, only vouchers whose cash-up has that property match. The twelve
            // columns end with VoucherType, which convertToTransaction reads as the last column.
            multiQuery.Add(@"
            SELECT vou.Id,vou.VoucherDate,vou.Note,vou.VoucherKind,vou.Number,vou.IsPost,userEdited.LocalName,userEdited.EnglishName,vou.LocalTotal
            ,vou.DeletedReason,vou.Code,vou.VoucherType
			FROM VoucherVO as vou
            LEFT JOIN  vou.UserEdited as userEdited
            LEFT OUTER JOIN vou.CashUp as cashUp
            LEFT OUTER JOIN cashUp.CashUpProperty as cashUpProperty

			WHERE
            vou.IsDeleted =:isDeleted
			AND vou.IsPost = :isPosted
			AND (vou.VoucherDate BETWEEN :fromDate AND :toDate)
			AND (vou.Code BETWEEN :fromCode AND :toCode)
			AND ( vou.VoucherKind =: voucherKind OR 1=:AllvoucherKind )
            AND ( vou.VoucherProperty.Id = :voucherProperty OR 1=:AllVoucherProperty )
            AND ( cashUpProperty.Id = :cashUpProperty OR 1=:AllCashUpProperty)
            AND vou.VoucherKind <> :invoiceVoucher

			")
               .SetParameter("invoiceVoucher", VoucherVO.VoucherKinds.InvoiceVoucher)
               .SetParameter("isPosted", isPosted)
            .SetParameter("isDeleted", false)
            .SetParameter("fromDate", fromDate)
            .SetParameter("toDate", toDate)
            .SetParameter("fromCode", fromCode)
            .SetParameter("toCode", toCode)
            .SetParameter("voucherKind", voucherKind)
            .SetParameter("AllvoucherKind", voucherKind.HasValue == false ? 1 : 0)
            .SetParameter("voucherProperty", voucherProperty != null ? voucherProperty.Id : Guid.Empty)
            .SetParameter("AllVoucherProperty", voucherProperty == null ? 1 : 0)
            .SetParameter("cashUpProperty", cashUpProperty != null ? cashUpProperty.Id : Guid.Empty)
            .SetParameter("AllCashUpProperty", cashUpProperty == null ? 1 : 0);
            #endregion

            #region Invoices load
            // For invoices the code range is applied to invoice.Number, not to invoice.Code. The
            // twelve columns end with invoice.Type.
            multiQuery.Add(@"
            SELECT invoice.Id,invoice.InvoiceDate,invoice.Note,invoice.Kind,invoice.Number,invoice.IsPost,userEdited.LocalName,userEdited.EnglishName,invoice.InvoiceTotal
            ,invoice.DeletedReason,invoice.Code ,invoice.Type
            FROM InvoiceVO as invoice
            LEFT JOIN  invoice.UserEdited as userEdited
            LEFT OUTER JOIN invoice.InvoiceProperty as invoiceProperty

			WHERE
			invoice.IsPost=:isPosted
            AND invoice.IsDeleted = :isDeleted
			AND (invoice.InvoiceDate BETWEEN :fromDate AND :toDate)
			AND (invoice.Number BETWEEN :fromCode AND :toCode)
			AND ( invoice.Kind =: invoiceKind OR 1=:AllinvoiceKind )
            AND ( invoiceProperty.Id = :invoiceProperty OR 1=:AllInvoiceProperty )
			")
            .SetParameter("isPosted", isPosted)
            .SetParameter("isDeleted", false)
            .SetParameter("fromDate", fromDate)
            .SetParameter("toDate", toDate)
            .SetParameter("fromCode", fromCode)
            .SetParameter("toCode", toCode)
            .SetParameter("invoiceKind", invoiceKind)
            .SetParameter("AllinvoiceKind", invoiceKind.HasValue == false ? 1 : 0)
            .SetParameter("invoiceProperty", invoiceProperty != null ? invoiceProperty.Id : Guid.Empty)
            .SetParameter("AllInvoiceProperty", invoiceProperty == null ? 1 : 0);
            #endregion

            // Two result lists: non-deleted vouchers, then non-deleted invoices.
            IList list = await multiQuery.ListAsync();

            // With only two lists, convertToTransaction skips its order and maintenance branches.
            return await convertToTransaction(list);
        }

        /// <summary>
        /// Runs one free search over vouchers, invoices, orders and cheques, all limited to the
        /// date range. searchParameter picks which fields the code text is matched against. It
        /// returns the four raw row lists in the order voucher, invoice, order, cheque, or null for
        /// an Amount search with no code.
        /// </summary>
        public async Task<IList> GetSearchFor(DateTime fromDate, DateTime toDate, Guid? currency, List<Guid> userIds, VoucherVO.VoucherKinds? voucherKind, InvoiceVO.Kinds? invoiceKind, BranchVO branch, string code, bool isVoucher, bool isInvoice, bool isOrder, VO.Settings.TransactionVO.SearchParameters searchParameter)
        {
            // This session comes from the static RepositoryBase.Session property.
            var multiQuery = RepositoryBase.Session.CreateMultiQuery();

            // Default fragments match the code exactly. Search parameters not handled in the
            // switch below keep these defaults.
            var voucherCode = "AND vou.Code = :code";
            var invoiceCode = "AND invoice.Code = :code";
            var orderCode = "AND ord.Code = :code";
            var chequeCode = " AND(cheque.ChequeNumber = :code)";

            // Each case replaces the WHERE fragments that are appended to the fixed query texts
            // below. Every fragment binds the single :code parameter.
            switch (searchParameter)
            {
                // An Amount search matches header totals, or any item whose amount equals the code
                // after rounding to two places. A stored 10.456 is compared as 10.46.
                case VO.Settings.TransactionVO.SearchParameters.Amount:
                    voucherCode = @"AND (
                         vou.LocalTotal = : code
                         OR (SELECT COUNT (*) FROM VoucherItemVO as voucherItem WHERE voucherItem.VoucherMain.Id= vou.Id AND ( (ROUND(voucherItem.LocalCredit ,2)) = :code OR (ROUND(voucherItem.LocalDebit ,2)) = :code)) > 0
                         )";


                    chequeCode = @"
                         AND (ROUND(cheque.LocalAmount ,2)) = :code
                         ";

                    invoiceCode = @"AND (
                        (invoice.InvoiceTotal = : code OR (ROUND(invoice.InvoiceTotalNet ,2)) = : code OR (ROUND(invoice.InvoiceTaxTotal ,2)) = : code OR (ROUND(invoice.TotalNetExcludingTax ,2))  = : code)
                        OR
                        (SELECT COUNT (*) FROM InvoiceItemVO as invoiceItem WHERE invoiceItem.Invoice.Id = invoice.Id AND (ROUND(invoiceItem.Total ,2)) = :code ) > 0
                        )";


                    orderCode = @" AND (
                        ( (ROUND(ord.OrderTotalNet ,2)) = :code OR (ROUND(ord.OrderTotal ,2)) = :code OR (ROUND(ord.TotalGross ,2)) = :code)
                        OR
                        (SELECT COUNT (*) FROM OrderItemVO as orderItem WHERE orderItem.OrderParent.Id = ord.Id AND (ROUND(orderItem.Total ,2)) = :code ) > 0
                        )";

                    // The fragments are built before this check, but the method returns before any
                    // query is created or run.
                    if (string.IsNullOrEmpty(code))
                    {
                        return null;
                    }


                    break;
                // Code and ChequeNumber searches both use exact matches on Code for documents and
                // on ChequeNumber for cheques.
                case VO.Settings.TransactionVO.SearchParameters.Code:
                case VO.Settings.TransactionVO.SearchParameters.ChequeNumber:
                    voucherCode = "AND vou.Code = :code";
                    invoiceCode = "AND invoice.Code = :code";
                    orderCode = "AND ord.Code = :code";
                    chequeCode = " AND(cheque.ChequeNumber = :code)";
                    break;
                // A Note search matches the text anywhere in the header note or in any item note,
                // using '%' || :code || '%'. Cheques keep the default ChequeNumber match.
                case VO.Settings.TransactionVO.SearchParameters.Note:
                    voucherCode = @"AND (vou.Note LIKE  '%' || :code || '%'
                        OR (SELECT COUNT (*) FROM VoucherItemVO as voucherItem WHERE voucherItem.VoucherMain.Id= vou.Id AND voucherItem.Note LIKE '%' || :code || '%') > 0
                        )";


                    invoiceCode = @"AND ( invoice.Note LIKE '%' || :code || '%'
                        OR
                        (SELECT COUNT (*) FROM InvoiceItemVO as invoiceItem WHERE invoiceItem.Invoice.Id = invoice.Id AND invoiceItem.Note LIKE '%' || :code || '%' ) > 0
                        )";

                    orderCode = @"AND (ord.Note LIKE '%' || :code || '%'
                        OR
                        (SELECT COUNT (*) FROM OrderItemVO as orderItem WHERE orderItem.OrderParent.Id = ord.Id AND orderItem.Note LIKE '%' || :code || '%' ) > 0
                        )";

                    break;
                // A SpecialNumber search matches documents exactly on SpecialNumber, while cheques
                // stay on the default ChequeNumber match.
                case VO.Settings.TransactionVO.SearchParameters.SpecialNumber:
                    voucherCode = "AND vou.SpecialNumber = :code";
                    invoiceCode = "AND invoice.SpecialNumber = :code";
                    orderCode = "AND ord.SpecialNumber = :code";
                    break;
            }

            // The cheque query always runs. It outer-joins each cheque's voucher for number, note,
            // kind and user columns, and its rows are ordered by cheque number.
            var chequeQuery = RepositoryBase.Session.CreateQuery(@"
            SELECT

            cheque.Id , cheque.ChequeNumber, cheque.Number ,vou.SpecialNumber, cheque.ChequeDate ,vou.Note ,vou.VoucherKind,vou.IsPost
            , cheque.LocalAmount
            , cheque.chequeStatus
            ,vou.Id
            ,vou.UserEdited.LocalName,vou.UserEdited.EnglishName
            ,vou.VoucherProperty.LocalName,vou.VoucherProperty.EnglishName

			FROM VoucherChequeVO as cheque
            LEFT JOIN  cheque.VoucherMain as vou
            WHERE

             (cheque.ChequeDate BETWEEN :fromDate AND :toDate)

            " + chequeCode + @"
            ORDER BY cheque.Number
			")
                .SetParameter("fromDate", fromDate)
                .SetParameter("toDate", toDate)
                .SetParameter("code", code)
                .SetReadOnly(true);

            // A search with isVoucher set selects full voucher rows with no IsDeleted condition,
            // so it matches rows whatever their deleted flag.
            IQuery voucherQuery, invoiceQuery;
            if (isVoucher)
            {
                voucherQuery = RepositoryBase.Session.CreateQuery(@"
            SELECT vou.Id, vou.Code, vou.Number, vou.SpecialNumber,vou.VoucherDate,vou.Note,vou.VoucherKind,vou.IsPost,vou.LocalTotal
            ,vou.UserEdited.LocalName,vou.UserEdited.EnglishName
            ,vou.VoucherProperty.LocalName,vou.VoucherProperty.EnglishName

			FROM VoucherVO as vou

			WHERE

            (vou.VoucherDate BETWEEN :fromDate AND :toDate)
			" + voucherCode + @"
			")
                .SetParameter("fromDate", fromDate)
                .SetParameter("toDate", toDate)
                .SetParameter("code", code)
                .SetReadOnly(true);
            }
            else
            {
                // When vouchers are not searched, a one-row Id query holds the voucher slot, so
                // invoices, orders and cheques stay at indexes 1, 2 and 3 of the result.
                voucherQuery = RepositoryBase.Session.CreateQuery(@"
            SELECT vou.Id
			FROM VoucherVO as vou
			")
                .SetMaxResults(1)
                .SetReadOnly(true);
            }

            // Invoice rows also carry the invoice property's names and its IsPointOfSale and
            // IsTouchScreen flags.
            if (isInvoice)
            {
                invoiceQuery = RepositoryBase.Session.CreateQuery(@"
            SELECT invoice.Id,invoice.Code,invoice.Number,invoice.SpecialNumber,invoice.InvoiceDate,invoice.Note,invoice.Kind,invoice.IsPost,invoice.InvoiceTotal
            ,invoice.UserEdited.LocalName,invoice.UserEdited.EnglishName
            ,invoice.InvoiceProperty.LocalName,invoice.InvoiceProperty.EnglishName,invoice.InvoiceProperty.IsPointOfSale,invoice.InvoiceProperty.IsTouchScreen

            FROM InvoiceVO as invoice

			WHERE

            (invoice.InvoiceDate BETWEEN :fromDate AND :toDate)
            " + invoiceCode + @"

			")
            .SetParameter("fromDate", fromDate)
            .SetParameter("toDate", toDate)
            .SetParameter("code", code)
            .SetReadOnly(true);
            }
            else
            {

                // Placeholder that keeps the invoice slot at index 1 when invoices are not
                // searched.
                invoiceQuery = RepositoryBase.Session.CreateQuery(@"
            SELECT invoice.Id
            FROM InvoiceVO as invoice
			")
                    .SetMaxResults(1)
                    .SetReadOnly(true);
            }

            IQuery orderQuery;
            // Order rows select DeletedReason twice, at positions 11 and 14.
            if (isOrder)
            {
                orderQuery = RepositoryBase.Session.CreateQuery(@"
            SELECT ord.Id,ord.Code, ord.Number,ord.SpecialNumber, ord.OrderDate, ord.Kind, ord.OrderType,ord.Note,ord.OrderTotalNet
            ,ord.UserEdited.LocalName,ord.UserEdited.EnglishName, ord.DeletedReason
            ,ord.OrderProperty.LocalName,ord.OrderProperty.EnglishName, ord.DeletedReason

			FROM OrderVO as ord

			WHERE

            (ord.OrderDate BETWEEN :fromDate AND :toDate)
			" + orderCode + @"

			")
            .SetParameter("fromDate", fromDate)
            .SetParameter("toDate", toDate)
            .SetParameter("code", code)
            .SetReadOnly(true);
            }
            else
            {

                // Placeholder that keeps the order slot at index 2 when orders are not searched.
                orderQuery = RepositoryBase.Session.CreateQuery(@"
            SELECT ord.Id
			FROM OrderVO as ord
			")
                    .SetMaxResults(1)
                    .SetReadOnly(true);
            }

            // The order of these adds fixes the result order: vouchers, invoices, orders, cheques.
            multiQuery.Add(voucherQuery);
            multiQuery.Add(invoiceQuery);
            multiQuery.Add(orderQuery);
            multiQuery.Add(chequeQuery);


            // The lists are returned unmapped; placeholder slots hold at most one row with a
            // single Id column.
            IList list = await multiQuery.ListAsync();

            return list;
        }
    }
}
