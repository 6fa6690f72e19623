/*
 * Searches invoices with many optional filters and maps each result row into a lightweight
 * InvoiceVO; it also has two helpers that sum posted invoice-item figures. GetInvoicesBySearch
 * builds optional HQL fragments and a matching parameter list side by side, interpolates the
 * fragments into one query, runs it through RunHQLAsync and maps each row by column position. The
 * fragments and parameters must stay in step: a fragment whose named parameter is not added will
 * fail the query. The other two methods query through Session directly and filter on posted
 * invoices.
 */
using Data.DAO.Accounts;
using Data.DAO.Commons;
using Data.VO.Accounts;
using Data.VO.Accounts.Representative;
using Data.VO.Commons;
using Data.VO.Store;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using static Data.VO.Store.InvoiceVO;

namespace Data.DAO.Store
{
    public partial class InvoiceDAO : RepositoryBase
    {

        /// <summary>
        /// Filters that have no value are switched off in one of two ways. Some pair a parameter
        /// with an "All" flag in the form (condition OR 1 = :AllX), where a flag of 1 makes the
        /// condition pass. Others leave their fragment as an empty string. itemIds, userIds,
        /// invoicePropertyIdList, costCenterIdList and invoiceTypes must not be null, because their
        /// Count is read. If the query throws, an empty list is returned. Rows come back ordered by
        /// invoice Number ascending.
        /// </summary>
        public async Task<IList<InvoiceVO>> GetInvoicesBySearch(
            DateTime fromDate,
            DateTime toDate,
            bool dueDate,
            IList<Guid> itemIds,
            Guid? store,
            Guid? itemGroup,
            Guid? itemClass,
            InvoiceVO.Kinds? kind,
            BranchVO branch,
            Guid? currencyId,
            IList<Guid> costCenterIdList,
            string clientName,
            string bookNumber,
            string document,
            string note,
            IList<Guid> userIds,
            IList<Guid> invoicePropertyIdList,
            bool? isPosted,
            InvoiceVO.InvoiceTypes? invoiceType,
            bool? isPointOfSale,
            bool? isCashedUp,
            bool? isStockEffect,
            Guid representativeId,
            ContactVO shippingAddress,
            bool useTime,
            DateTime fromTime,
            DateTime toTime,
            IList<InvoiceVO.InvoiceTypes> invoiceTypes,
            bool? IsRSDPost = false,
            bool isManufacturingInvoiceList = false,
            int fromCode = 0,
            int toCode = 0,
            string itemCode = "",
            CustomerSupplierVO customerSupplier = null)
        {
            // The field name is interpolated directly into the BETWEEN clause, so dueDate chooses
            // which of the invoice's two dates the fromDate..toDate range is tested against.
            string dateField = "InvoiceDate";
            if (dueDate)
            {
                dateField = "DueDate";
            }
            // By default this matches the requested kind, or passes every kind when :AllKind is 1.
            string kindParam = "  AND (  invoice.Kind = :kind OR 1= :AllKind)";

            // The combined kinds also accept the two plain kinds they stand for. The enum member
            // names are interpolated as quoted string literals. The same combined kinds later
            // trigger the sign flip on returns.
            if (kind == InvoiceVO.Kinds.Sale_ReturnSale)
            {
                kindParam = $@"AND  (invoice.Kind = :kind OR invoice.Kind = '{InvoiceVO.Kinds.Sale}' OR invoice.Kind = '{InvoiceVO.Kinds.ReturnSale}' OR 1= :AllKind )";
            }
            else if (kind == InvoiceVO.Kinds.Purchase_ReturnPurchase)
            {
                kindParam = $@"AND  (invoice.Kind = :kind OR invoice.Kind = '{InvoiceVO.Kinds.Purchase}' OR invoice.Kind = '{InvoiceVO.Kinds.ReturnPurchase}' OR 1= :AllKind )";
            }


            string timeWhereString = "";
            // With useTime, the time window is the date part of fromDate and toDate combined with
            // the hour and minute of fromTime and toTime, with seconds dropped. For example,
            // fromTime 08:30 on fromDate's day gives that day at 08:30:00.
            if (useTime)
            {
                fromTime = new DateTime(fromDate.Year, fromDate.Month, fromDate.Day, fromTime.Hour, fromTime.Minute, 0);
                toTime = new DateTime(toDate.Year, toDate.Month, toDate.Day, toTime.Hour, toTime.Minute, 0);
            }
            else
            {
                // Without useTime, the window spans forty years around now, so in practice it
                // matches every time. The extra OR also lets invoices with no InvoiceTime through,
                // which BETWEEN alone would reject.
                fromTime = DateTime.Now.AddYears(-20);
                toTime = DateTime.Now.AddYears(20);
                timeWhereString = "OR invoice.InvoiceTime IS NULL";
            }


            string noteWhereString = "";
            if (!string.IsNullOrEmpty(note))
            {
                // One search text is tested against both Code and Note; the :code and :note
                // parameters both get the same %note% pattern.
                noteWhereString = @"AND (invoice.Code LIKE :code
                OR invoice.Note LIKE :note)";
            }

            string bookNumberWhereString = "";
            if (!string.IsNullOrEmpty(bookNumber))
            {
                // Invoices with no book number still match when a book number is searched. The
                // document and client-name filters below follow the same pattern.
                bookNumberWhereString = @"AND (invoice.BookNumber LIKE :bookNumber OR invoice.BookNumber IS NULL)";
            }

            string documentWhereString = "";
            if (!string.IsNullOrEmpty(document))
            {
                documentWhereString = @"AND (invoice.Document LIKE :document OR invoice.Document IS NULL)";
            }

            string clientNameWhereString = "";
            // A selected customer/supplier takes precedence, and clientName is then ignored. Only
            // one of the two fragments, and only its parameter, is ever added.
            if (customerSupplier != null)
            {
                clientNameWhereString = " AND customerSupplier.Id = :customerSupplierId ";
            }
            else if (!string.IsNullOrEmpty(clientName))
            {
                clientNameWhereString = @"AND (invoice.ClientName LIKE :clientName OR invoice.ClientName is NULL)";
            }

            string rsdPostStr = "AND (invoice.RSDNotificationId IS NULL OR invoice.RSDNotificationId ='')";
            // Without IsRSDPost set to true, only invoices with a null or empty RSDNotificationId
            // are returned.
            if (IsRSDPost.HasValue && IsRSDPost.Value)
            {
                rsdPostStr = "AND (invoice.RSDNotificationId <> NULL OR invoice.RSDNotificationId <>'')";
            }

            string invoiceCodeRangeString = "";
            // A zero or negative bound means "unbounded" on that side. For example, fromCode 0 and
            // toCode 50 produce only " AND invoice.Number <= :toCode".
            if (fromCode > 0)
            {
                invoiceCodeRangeString = "AND invoice.Number >= :fromCode";
            }
            if (toCode > 0)
            {
                invoiceCodeRangeString += " AND invoice.Number <= :toCode";
            }

            IList<InvoiceVO> invoices = new List<InvoiceVO>();
            IList results = null;
            // An empty type list is replaced by DataHelper.InvoiceTypeList. The IN (:invoiceTypes)
            // clause has no All flag, so it is always applied.
            if (invoiceTypes.Count == 0)
            {
                invoiceTypes = DataHelper.InvoiceTypeList;
            }




            string currenyWhereString = "";
            if (currencyId != null && currencyId != Guid.Empty)
            {
                currenyWhereString = "AND currency.Id =: currencyId";
            }


            string invoicePropertyCondition = "";
            // These two IN filters are appended only when their lists are non-empty, which keeps
            // the IN lists from being empty. They share the same fragment string.
            if (invoicePropertyIdList.Count > 0)
            {
                invoicePropertyCondition += " AND  invoiceProperty.Id IN (:invoiceProperty) ";
            }

            if (costCenterIdList.Count > 0)
            {
                invoicePropertyCondition += " AND costCenter.Id IN (:costCenter)";
            }
            // This fragment is always added, so results are always limited to invoice properties
            // whose IsManufacturing equals isManufacturingInvoiceList (false by default).
            string filterInvoicePropertyIsManufacturing = @"AND invoiceProperty.IsManufacturing = :isManufacturing";

            try
            {
                List<(string, object)> parameters = new List<(string, object)>
                {
                    // For list filters, an empty list is sent as a single Guid.Empty so that the
                    // IN clause still receives a value, and the matching All flag is set to 1 so
                    // the test passes anyway. Nullable scalar filters send a placeholder value
                    // (Guid.Empty or false) with their All flag set to 1.
                    new("fromDate", fromDate),
                    new("toDate", toDate),
                    new("fromTime", fromTime),
                    new("toTime", toTime),
                    new("itemIds",itemIds.Count == 0? new List<Guid> { Guid.Empty }: itemIds),
                    new("AllitemIds",itemIds.Count == 0? 1:0),

                    new("store",store ?? Guid.Empty),
                    new("Allstore",store == null?1:0),

                    new("itemGroup",itemGroup ?? Guid.Empty),
                    new("AllitemGroup",itemGroup == null?1:0),

                    new("itemClass",itemClass ?? Guid.Empty),
                    new("AllitemClass",itemClass == null?1:0),

                    new("stockEffect",isStockEffect ?? false),
                    new("AllStockEffect",isStockEffect == null?1:0),

                    new("branch",branch != null ? branch.Id : Guid.Empty),
                    new("AllBranch",branch == null?1:0),

                    new("kind",(kind != null || kind==InvoiceVO.Kinds.Sale_ReturnSale)?kind:null),
                    new("AllKind",(kind != null || kind==InvoiceVO.Kinds.Sale_ReturnSale)?0:1),

                    new("kind",kind ?? null),
                    new("AllKind",kind == null?1:0),

                    new("userIds",userIds.Count == 0? new List<Guid> { Guid.Empty }: userIds),
                    new("AlluserIds",userIds.Count == 0? 1:0),

                    new("representativeId",representativeId != Guid.Empty?representativeId : Guid.Empty),
                    new("AllrepresentativeId",representativeId != Guid.Empty?0:1),

                    new("shippingAddressId",shippingAddress !=null ? shippingAddress.Id : Guid.Empty),
                    new("AllIShippingAddress",shippingAddress==null?1:0),


                    new("isPosted",isPosted ?? false),
                    new("AllPosted",isPosted==null?1:0),

                    new("isPointOfSal",isPointOfSale ?? false),
                    new("AllIsPointOfSal",isPointOfSale == null?1:0),

                    new("isCashedUp",isCashedUp ?? false),
                    new("AllisCashedUp",isCashedUp == null?1:0),
                    new("invoiceTypes",invoiceTypes)
                };

                // The parameters below are added only under the same conditions that added their
                // fragments above. Keep each pair in step when changing either side.
                if (!string.IsNullOrEmpty(note))
                {
                    // Every text filter is wrapped in % on both sides for a contains-match with
                    // LIKE.
                    parameters.Add(new("code", "%" + note + "%"));
                }
                if (customerSupplier != null)
                {
                    parameters.Add(new("customerSupplierId", customerSupplier.Id));
                }
                else if (!string.IsNullOrEmpty(clientName))
                {
                    parameters.Add(new("clientName", "%" + clientName + "%"));
                }
                if (!string.IsNullOrEmpty(bookNumber))
                {
                    parameters.Add(new("bookNumber", "%" + bookNumber + "%"));
                }
                if (!string.IsNullOrEmpty(document))
                {
                    parameters.Add(new("document", "%" + document + "%"));
                }
                if (!string.IsNullOrEmpty(note))
                {
                    parameters.Add(new("note", "%" + note + "%"));
                }
                if (currencyId != null && currencyId != Guid.Empty)
                {
                    parameters.Add(new("currencyId", currencyId!.Value));
                }
                if (invoicePropertyIdList.Count > 0)
                {
                    parameters.Add(new("invoiceProperty", invoicePropertyIdList));
                }
                if (costCenterIdList.Count > 0)
                {
                    parameters.Add(new("costCenter", costCenterIdList));
                }
                // isManufacturing is added unconditionally to match the always-present fragment.
                parameters.Add(new("isManufacturing", isManufacturingInvoiceList));
                // The code-range parameters mirror the fragment conditions: fromCode and toCode
                // are added only when each is greater than zero.
                if (fromCode > 0)
                {
                    parameters.Add(new("fromCode", fromCode));
                }
                if (toCode > 0)
                {
                    parameters.Add(new("toCode", toCode));
                }

                // The mapping loop below reads the SELECT columns by position, so adding, removing
                // or reordering a column shifts every later index. The scalar subqueries supply
                // column 29 (the sum of the items' CostPrice) and column 65 (a maintenance job's
                // SpecialNumber). The item, store, item group, item class and stock-effect filters
                // each test membership in a correlated subquery over this invoice's items, so an
                // invoice matches when any one of its items matches.
                results = await RunHQLAsync($@"
SELECT invoice.Code, invoice.BookNumber, invoice.InvoiceDate, invoice.InvoiceTotal, invoice.DiscountedMoney,
invoice.InvoiceTotalNet, invoice.Kind, invoice.Type, invoice.IsPost,invoice.Id,invoice.InvoiceProfit,invoice.SpecialNumber,
invoice.ClientName,
accountDebit.Code,accountDebit.LocalName,accountDebit.EnglishName,
accountCredit.Code,accountCredit.LocalName,accountCredit.EnglishName,
invoice.InvoiceProperty.IsPointOfSale,
invoice.InvoiceTaxTotal,invoice.DueDate,
invoice.IsCashedUp,invoice.TotalNetExcludingTax,
customerSupplier.TaxNumber,
shippingAddress.LocalName, shippingAddress.EnglishName,
representative.LocalName, representative.EnglishName
,(
    SELECT SUM(invoiceItem.CostPrice )
    FROM InvoiceItemVO as invoiceItem
    LEFT JOIN  invoiceItem.Invoice as invoice2
    WHERE invoice2.Id = invoice.Id
    )
,invoiceProperty.IsTouchScreen
,invoice.CreditCardNumber,invoice.ApprovalCode
,invoice.Number ,invoice.Document
,invoice.IsDeleted,invoice.Note
,invoiceProperty.Id
,costCenter.LocalName, costCenter.EnglishName
,invoice.InvoiceTime
,branch.LocalName,branch.EnglishName
,userEdited.LocalName,userEdited.EnglishName
,invoice.Category
,customerSupplier.CellPhone
,shippingAddress.LandPhone ,shippingAddress.Fax
,invoice.IsImported
,invoice.RSDNotificationId,invoice.RSDResponseMessage
,discountItem.Code,discountItem.LocalName,discountItem.EnglishName
,invoiceProperty.Code,invoiceProperty.LocalName,invoiceProperty.EnglishName
,invoice.CashPaid, invoice.AmountCardPaid, invoice.AmountCreditPaid
,invoice.TotalGross
,invoice.ContractingRetention,invoice.ContractingAdvance, invoice.ContractingVatAmount
, (
    SELECT maintenanceJob.SpecialNumber
    FROM MaintenanceJobInvoiceVO as mainJobInvoice
    LEFT JOIN  mainJobInvoice.Invoice as invoiceForMainJob
    LEFT JOIN  mainJobInvoice.MaintenanceJob as maintenanceJob
    WHERE invoiceForMainJob.Id = invoice.Id
    )
,invoice.ReportingStatusZATCA,invoice.ErrorMessageZATCA, invoice.ICV
,customerSupplier.LocalName, customerSupplier.EnglishName

FROM InvoiceVO as invoice

LEFT JOIN invoice.AccountDebit as accountDebit
LEFT JOIN invoice.AccountCredit as accountCredit
LEFT JOIN invoice.ShippingAddress as shippingAddress
LEFT OUTER JOIN invoice.CustomerSupplier as customerSupplier
LEFT OUTER JOIN invoice.Representative as representative
LEFT OUTER JOIN invoice.CostCenter as costCenter
LEFT OUTER JOIN invoice.Branch as branch
LEFT OUTER JOIN invoice.UserEdited as userEdited
LEFT OUTER JOIN invoice.Currency as currency
LEFT OUTER JOIN invoice.Branch as branch
LEFT OUTER JOIN invoice.InvoiceProperty as invoiceProperty
LEFT OUTER JOIN invoice.DiscountItem as discountItem

WHERE
(invoice.{dateField} BETWEEN :fromDate AND :toDate)
AND ((invoice.InvoiceTime BETWEEN :fromTime AND :toTime) {timeWhereString})
{currenyWhereString}
AND (
        (
            SELECT COUNT(item3.Id)
            FROM InvoiceItemVO as invoiceItem3
            LEFT JOIN  invoiceItem3.Invoice as invoice3
            LEFT JOIN  invoiceItem3.Item as item3
            WHERE
            invoice3.Id = invoice.Id AND item3.Id IN (:itemIds)
        ) > 0  OR 1= :AllitemIds
    )
AND (
        :store IN
        (
            SELECT store4.Id
            FROM InvoiceItemVO as invoiceItem4
            LEFT JOIN invoiceItem4.Invoice as invoice4
            LEFT JOIN  invoiceItem4.Store store4
            WHERE invoice4.Id = invoice.Id
        )  OR 1= :Allstore
    )
AND (
        :itemGroup IN
        (
            SELECT itemGroup5.Id
            FROM InvoiceItemVO as invoiceItem5
            LEFT JOIN invoiceItem5.Invoice as invoice5
            LEFT JOIN  invoiceItem5.Item as item5
            LEFT JOIN item5.ItemGroup as itemGroup5
            WHERE invoice5.Id = invoice.Id
        )  OR 1= :AllitemGroup
    )
AND (
        :itemClass IN
        (
            SELECT itemClass6.Id
            FROM InvoiceItemVO as invoiceItem6
            LEFT JOIN invoiceItem6.Invoice as invoice6
            LEFT JOIN  invoiceItem6.Item as item6
            LEFT JOIN item6.ItemClass as itemClass6
            WHERE
            invoice6.Id = invoice.Id
        ) OR 1= :AllitemClass
     )

AND (
        :stockEffect IN
        (
        SELECT itemClass7.StockEffect
        FROM InvoiceItemVO as invoiceItem7
        LEFT JOIN invoiceItem7.Invoice as invoice7
        LEFT JOIN  invoiceItem7.Item as item7
        LEFT JOIN item7.ItemClass as itemClass7
        WHERE invoice7.Id = invoice.Id
        ) OR 1=:AllStockEffect
    )
AND (  branch.Id = :branch OR 1= :AllBranch)

{kindParam}
{rsdPostStr}
{invoicePropertyCondition}
AND ( userEdited.Id IN (:userIds) OR 1= :AlluserIds)

AND ( invoice.Type IN (:invoiceTypes) )

AND ( shippingAddress.Id = :shippingAddressId OR 1=:AllIShippingAddress )

AND ( representative.Id = :representativeId OR 1=:AllrepresentativeId )

AND ( invoiceProperty.IsPointOfSale = :isPointOfSal OR 1=:AllIsPointOfSal )
AND ( invoice.IsPost = :isPosted OR 1=:AllPosted )
AND ( invoice.IsCashedUp = :isCashedUp OR 1=:AllisCashedUp )

{noteWhereString}
{bookNumberWhereString}
{documentWhereString}
{clientNameWhereString}
{filterInvoicePropertyIsManufacturing}
{invoiceCodeRangeString}
ORDER BY invoice.Number ASC
", parameters);

            }
            catch (Exception)
            {
                // Any query failure ends the search with an empty list rather than propagating the
                // exception.
                return invoices;
            }

            // Each row is an object array in SELECT order: 0–12 are invoice scalars, 13–18 the
            // debit and credit accounts, and 19–70 the remaining joined and computed columns.
            foreach (Object[] singleResult in results)
            {
                InvoiceVO itemInvoice = new InvoiceVO();
                itemInvoice.Code = Convert.ToString(singleResult[0]);
                itemInvoice.BookNumber = Convert.ToString(singleResult[1]);
                itemInvoice.InvoiceDate = (DateTime)singleResult[2];
                itemInvoice.InvoiceTotal = (decimal)singleResult[3];
                itemInvoice.DiscountedMoney = (decimal)singleResult[4];
                itemInvoice.InvoiceTotalNet = (decimal)singleResult[5];
                itemInvoice.Kind = (InvoiceVO.Kinds)singleResult[6];
                itemInvoice.Type = (InvoiceVO.InvoiceTypes)singleResult[7];
                itemInvoice.IsPost = (bool)singleResult[8];
                itemInvoice.Id = (Guid)singleResult[9];
                itemInvoice.InvoiceProfit = (decimal)singleResult[10];
                itemInvoice.SpecialNumber = (string)singleResult[11];
                itemInvoice.ClientName = Convert.ToString(singleResult[12]);
                // A null account code means the left join found no account, so the account is left
                // unset. The same null check on a key column guards the shipping address,
                // representative, branch, user, discount item and invoice-property names below.
                if (singleResult[13] != null)
                {
                    itemInvoice.AccountDebit = new AccountVO
                    {
                        Code = (long)singleResult[13],
                        LocalName = Convert.ToString(singleResult[14]),
                        EnglishName = Convert.ToString(singleResult[15])
                    };
                }

                if (singleResult[16] != null)
                {
                    itemInvoice.AccountCredit = new AccountVO
                    {
                        Code = (long)singleResult[16],
                        LocalName = Convert.ToString(singleResult[17]),
                        EnglishName = Convert.ToString(singleResult[18])
                    };
                }

                // InvoiceProperty is always created here, because later lines set IsTouchScreen,
                // Id, Code and names on it without a null check.
                itemInvoice.InvoiceProperty = new InvoicePropertiesVO()
                {
                    IsPointOfSale = (bool)singleResult[19],
                };
                itemInvoice.InvoiceTaxTotal = (decimal)singleResult[20];
                itemInvoice.DueDate = (DateTime)singleResult[21];
                itemInvoice.IsCashedUp = (bool)singleResult[22];
                itemInvoice.TotalNetExcludingTax = Convert.ToDecimal(singleResult[23]);

                // The customer/supplier object is created if either its tax number (24) or its
                // cell phone (46) is present. Its names (69–70) may create it later if it is still
                // null.
                if (singleResult[24] != null || singleResult[46] != null)
                {
                    itemInvoice.CustomerSupplier = new CustomerSupplierVO()
                    {
                        TaxNumber = Convert.ToString(singleResult[24]),
                        CellPhone = Convert.ToString(singleResult[46]),
                    };
                }
                // LandPhone and Fax (47–48) are copied only when a shipping address name exists,
                // because they belong to that address.
                if (singleResult[25] != null)
                {
                    itemInvoice.ShippingAddress = new ContactVO()
                    {
                        LocalName = (string)singleResult[25],
                        EnglishName = (string)singleResult[26],
                    };
                    itemInvoice.ShippingAddress.LandPhone = Convert.ToString(singleResult[47]);
                    itemInvoice.ShippingAddress.Fax = Convert.ToString(singleResult[48]);

                }

                if (singleResult[27] != null)
                {
                    itemInvoice.Representative = new RepresentativeVO()
                    {
                        LocalName = (string)singleResult[27],
                        EnglishName = (string)singleResult[28],
                    };
                }
                // Column 29 is the summed item CostPrice from the subquery. Convert.ToDecimal
                // turns a null sum into 0.
                itemInvoice.InvoiceCostPrice = Convert.ToDecimal(singleResult[29]);
                itemInvoice.InvoiceProperty.IsTouchScreen = Convert.ToBoolean(singleResult[30]);
                itemInvoice.CreditCardNumber = Convert.ToString(singleResult[31]);
                itemInvoice.ApprovalCode = Convert.ToString(singleResult[32]);
                itemInvoice.Number = Convert.ToInt32(singleResult[33]);
                itemInvoice.Document = Convert.ToString(singleResult[34]);
                itemInvoice.IsDeleted = Convert.ToBoolean(singleResult[35]);
                itemInvoice.Note = Convert.ToString(singleResult[36]);
                // This is a direct cast, so the row is expected to carry an invoice property Id.
                itemInvoice.InvoiceProperty.Id = (Guid)singleResult[37];

                // CostCenter is created for every row, even when the join found none; in that case
                // both names become empty strings.
                itemInvoice.CostCenter = new CostCenterVO();
                itemInvoice.CostCenter.LocalName = Convert.ToString(singleResult[38]);
                itemInvoice.CostCenter.EnglishName = Convert.ToString(singleResult[39]);

                itemInvoice.InvoiceTime = Convert.ToDateTime(singleResult[40]);

                if (singleResult[41] != null)
                {
                    itemInvoice.Branch = new BranchVO();
                    itemInvoice.Branch.LocalName = Convert.ToString(singleResult[41]);
                    itemInvoice.Branch.EnglishName = Convert.ToString(singleResult[42]);
                }

                if (singleResult[43] != null)
                {
                    itemInvoice.UserEdited = new UserVO();
                    itemInvoice.UserEdited.LocalName = Convert.ToString(singleResult[43]);
                    itemInvoice.UserEdited.EnglishName = Convert.ToString(singleResult[44]);
                }
                // A category is kept only for point-of-sale invoices; every other invoice gets
                // Categories.None.
                if (singleResult[45] != null && itemInvoice.InvoiceProperty.IsPointOfSale)
                {
                    itemInvoice.Category = (Categories)singleResult[45];
                }
                else
                {
                    itemInvoice.Category = Categories.None;
                }

                itemInvoice.IsImported = Convert.ToBoolean(singleResult[49]);
                itemInvoice.RSDNotificationId = Convert.ToString(singleResult[50]);
                // RSDToBePosted is only ever set to true here, when a notification id is present;
                // it is not cleared otherwise.
                if (!string.IsNullOrEmpty(itemInvoice.RSDNotificationId))
                {
                    itemInvoice.RSDToBePosted = true;
                }
                itemInvoice.RSDResponseMessage = Convert.ToString(singleResult[51]);

                if (singleResult[52] != null)
                {
                    itemInvoice.DiscountItem = new DiscountVO
                    {
                        Code = Convert.ToString(singleResult[52]),
                        LocalName = Convert.ToString(singleResult[53]),
                        EnglishName = Convert.ToString(singleResult[54])
                    };
                }

                if (singleResult[55] != null)
                {
                    itemInvoice.InvoiceProperty.Code = Convert.ToString(singleResult[55]);
                    itemInvoice.InvoiceProperty.LocalName = Convert.ToString(singleResult[56]);
                    itemInvoice.InvoiceProperty.EnglishName = Convert.ToString(singleResult[57]);
                }

                itemInvoice.CashPaid = Convert.ToDecimal(singleResult[58]);
                itemInvoice.AmountCardPaid = Convert.ToDecimal(singleResult[59]);
                itemInvoice.AmountCreditPaid = Convert.ToDecimal(singleResult[60]);
                itemInvoice.TotalGross = Convert.ToDecimal(singleResult[61]);
                itemInvoice.ContractingRetention = Convert.ToDecimal(singleResult[62]);
                itemInvoice.ContractingAdvance = Convert.ToDecimal(singleResult[63]);
                itemInvoice.ContractingVatAmount = Convert.ToDecimal(singleResult[64]);

                // When the search covers a combined sale/return or purchase/return kind, return
                // invoices have their amounts negated so that totals over the list net out. For
                // example, a 250 sale and a 100 return appear as 250 and -100 and sum to 150.
                if (itemInvoice.Kind == Kinds.ReturnSale || itemInvoice.Kind == Kinds.ReturnPurchase)
                {
                    if (kind == InvoiceVO.Kinds.Sale_ReturnSale || kind == InvoiceVO.Kinds.Purchase_ReturnPurchase)
                    {

                        itemInvoice.InvoiceTotal = -itemInvoice.InvoiceTotal;
                        itemInvoice.DiscountedMoney = -itemInvoice.DiscountedMoney;
                        itemInvoice.InvoiceTotalNet = -itemInvoice.InvoiceTotalNet;
                        itemInvoice.InvoiceProfit = -itemInvoice.InvoiceProfit;
                        itemInvoice.InvoiceCostPrice = -itemInvoice.InvoiceCostPrice;
                        itemInvoice.InvoiceTaxTotal = -itemInvoice.InvoiceTaxTotal;
                        itemInvoice.TotalNetExcludingTax = -itemInvoice.TotalNetExcludingTax;
                    }
                }
                if (singleResult[65] != null)
                {
                    itemInvoice.MaintenanceJobSpecialNumber = Convert.ToString(singleResult[65]);
                }
                itemInvoice.ReportingStatusZATCA = Convert.ToString(singleResult[66]);
                itemInvoice.ErrorMessageZATCA = Convert.ToString(singleResult[67]);
                itemInvoice.ICV = Convert.ToInt32(singleResult[68]);
                // The ??= keeps a customer/supplier already built from the tax number or cell
                // phone, and only adds the names to it.
                if (singleResult[69] != null)
                {
                    itemInvoice.CustomerSupplier ??= new CustomerSupplierVO();
                    itemInvoice.CustomerSupplier.LocalName = Convert.ToString(singleResult[69]);
                    itemInvoice.CustomerSupplier.EnglishName = Convert.ToString(singleResult[70]);
                }

                invoices.Add(itemInvoice);
            }
            return invoices;
        }

        /// <summary>
        /// Sums Quantity for the one invoice item with the given id, counting it only when its
        /// invoice is posted.
        /// </summary>
        public async Task<decimal> GetSumItemQuantityOriginal(Guid invoiceItemId)
        {
            return await Session.CreateQuery(@"
			SELECT  SUM(Quantity)
			FROM InvoiceItemVO as invoiceItem
			WHERE
            invoiceItem.Invoice.IsPost = :post

			AND invoiceItem.Id = :sourceInvoiceItemId
			")
                .SetParameter("sourceInvoiceItemId", invoiceItemId)
                                .SetParameter("post", true)
                                .UniqueResultAsync<decimal>();
        }
        /// <summary>
        /// Computes a value-based balance for an item: the posted purchase totals from other
        /// invoices plus this invoice's contribution, minus the posted sale totals from other
        /// invoices.
        /// </summary>
        public async Task<decimal> GetItemPriceSumForAverage(
          Guid itemId,
          Guid invoiceId,
          decimal itemPriceSumForThisInvoice,
          decimal itemQuantatyForThisInvoice)// total purchase-total sale
        {
            // Excluding invoiceId keeps the invoice being processed from being counted through the
            // database. Its value is added separately from the arguments instead.
            decimal sumPurchase = await Session.CreateQuery(@"
			SELECT SUM(invoiceItemPurchase.Total)
			FROM InvoiceItemVO as invoiceItemPurchase
			WHERE invoiceItemPurchase.Invoice.Kind =:purchaseKind
			AND invoiceItemPurchase.Item.Id =:ItemId
			AND invoiceItemPurchase.Invoice.Id <> :invoiceId
			AND invoiceItemPurchase.Invoice.IsPost = :post
			")
                                .SetParameter("ItemId", itemId)
                                .SetParameter("post", true)
                                .SetParameter("invoiceId", invoiceId)
                                .SetParameter("purchaseKind", Kinds.Purchase)
                                .UniqueResultAsync<decimal>();
            // This invoice's contribution is price times quantity. For example, other purchases of
            // 1000 plus price 5 × quantity 20 gives 1100.
            sumPurchase = sumPurchase + itemPriceSumForThisInvoice * itemQuantatyForThisInvoice;



            // The sale side mirrors the purchase query, with the same item, posted-only and
            // excluded-invoice filters but Kinds.Sale.
            decimal sumSale = await Session.CreateQuery(@"
			SELECT SUM(invoiceItemSale.Total)
			FROM InvoiceItemVO as invoiceItemSale
			LEFT JOIN FETCH invoiceItemSale.Invoice
			WHERE invoiceItemSale.Invoice.Kind =:saleKind
			AND invoiceItemSale.Item.Id =:ItemId
			AND invoiceItemSale.Invoice.Id <> :invoiceId
			AND invoiceItemSale.Invoice.IsPost = :post
			")
                .SetParameter("ItemId", itemId)
                .SetParameter("post", true)
                .SetParameter("invoiceId", invoiceId)
                .SetParameter("saleKind", Kinds.Sale)
                .SetMaxResults(1)
                .UniqueResultAsync<decimal>();

            // Continuing the example, 1100 in purchases minus 300 in sales returns 800.
            return sumPurchase - sumSale;
        }

    }
}
