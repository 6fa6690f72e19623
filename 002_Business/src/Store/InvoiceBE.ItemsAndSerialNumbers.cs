/*
 * Looks up items and their units by code, merges duplicate stock-adjustment movements per item,
 * imports serial numbers for invoice lines from an Excel sheet, and builds a localized return
 * message. The import first checks the sheet and the invoice. It then reads the invoice kind from
 * the first line. Sale and ReturnPurchase are outbound: each row must match a serial number
 * already recorded in the system. Any other kind is inbound: each row creates a new serial number.
 * Rows that fail are collected in the caller's ExcelRecordMessages and saved to a separate
 * workbook. All other rows are attached to the matching invoice lines.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Business.Commons;
using Data.VO.Store;
using Data.DAO.Store;
using System.Threading.Tasks;
namespace Business.Store
{
    public partial class InvoiceBE

    {
        /// <summary>
        /// The incoming items and units values are ignored and replaced. Items are loaded by code,
        /// their Ids are used to fetch the item-unit records, and the Unit of each record goes into
        /// a fresh units list through AddListBE.
        /// </summary>
        public async Task<(IList<ItemVO>, IList<ItemAttributeVO>)> getItemsAndUnits(IList<ItemVO> items, IList<ItemAttributeVO> units, List<string> itemCodes)
        {

            items = await new ItemDAO().GetItemsBy(itemCodes);

            var itemIds = items.Select(o => o.Id).ToList();

            units = new List<ItemAttributeVO>();
            units.AddListBE(
                    (await new ItemUnitDAO().GetUnits(itemIds)).Select(o => o.Unit).ToList()
                );
            return (items, units);
        }

        /// <summary>
        /// Because the list is passed by ref, the caller's variable ends up pointing at the rebuilt
        /// list. Item Ids that appear once are left untouched. For example, three movements for one
        /// item with balances 2, null and 5 collapse into one movement with balance 7 at the end of
        /// the list.
        /// </summary>
        public void AggregatingStockAdjustment(ref IList<InvoiceItemMovementVO> list)
        {
            var result = new List<InvoiceItemMovementVO>();
            IList<InvoiceItemMovementVO> data = new List<InvoiceItemMovementVO>();

            var duplicates = list.GroupBy(x => x.Item.Id)
                               .Where(g => g.Count() > 1)
                               .Select(x => x.Key).ToList();
            for (var i = 0; i < duplicates.Count; i++)
            {
                // data[0] is the same object as the first matching entry in list, so the changes
                // below update that entry itself rather than a copy.
                data = list.Where(o => o.Item.Id == duplicates[i]).ToList();
                // Null balances are skipped by the HasValue filter. If every balance is null, Sum
                // returns 0.
                data[0].ActualItemBalance = data.Where(o => o.ActualItemBalance.HasValue).Sum(o => o.ActualItemBalance.Value);
                // The surviving movement gets a fresh Id, so it no longer carries the Id of any
                // merged entry.
                data[0].Id = Guid.NewGuid();
                // Removes every movement for this item, including data[0], so that the next line
                // re-adds exactly one.
                list = list.Where(o => o.Item.Id != duplicates[i]).ToList();
                list.Add(data[0]);
            }

        }

        /// <summary>
        /// Rows are checked one at a time. A bad row is added to UnProcessRecords with a reason and
        /// processing continues. Only a missing invoice, an empty sheet, missing columns, no serial
        /// numbers found in the system, or no serial-tracked items abort the whole import by
        /// throwing.
        /// </summary>
        internal async Task<string> ImportSerialNumbersFromExcel(
     System.Data.DataTable dataTable,
     IList<InvoiceItemVO> invoiceItemList,
     Data.CommonMethods.ExcelRecordMessages excelRecordMessages
        )
        {
            if (invoiceItemList is not { Count: > 0 })
            {
                string msg = "Cannot import serial numbers. No invoice items were provided.";
                // The message language follows the current user session's RightToLeft flag.
                if (Data.CommonMethods.UserSessionManager.CurrentUserSession.RightToLeft)
                {
                    msg = "تعذر استيراد الأرقام التسلسلية. لا توجد أصناف في الفاتورة.";
                }
                throw new BEException(msg, BEException.MessageNumber.NoItemInserted);
            }

            // 1. Validate input data table
            if (dataTable == null || dataTable.Rows.Count == 0)
            {
                throw new System.Exception("No records to import. The Excel file is empty or contains no data.");
            }

            // All five columns must exist even if some of their values are blank, because each row
            // reads all of them by name.
            if (!dataTable.Columns.Contains("ItemCode"))
                throw new System.Exception("The Excel file is missing the required 'ItemCode' column.");
            if (!dataTable.Columns.Contains("SerialNumber"))
                throw new System.Exception("The Excel file is missing the required 'SerialNumber' column.");
            if (!dataTable.Columns.Contains("Note"))
                throw new System.Exception("The Excel file is missing the required 'Note' column.");
            if (!dataTable.Columns.Contains("Reference"))
                throw new System.Exception("The Excel file is missing the required 'Reference' column.");
            if (!dataTable.Columns.Contains("ManufacturingDate"))
                throw new System.Exception("The Excel file is missing the required 'ManufacturingDate' column.");

            // 2. Remove empty rows
            dataTable = dataTable.Rows.Cast<System.Data.DataRow>()
                .Where(row => !row.ItemArray.All(field => field is System.DBNull || string.IsNullOrWhiteSpace(field as string)))
                .CopyToDataTable();

            // The invoice kind is taken from the first line only and applied to every row.
            InvoiceVO.Kinds invoiceKind = invoiceItemList[0].Invoice.Kind;

            // Fetch existing serial numbers from the system (only needed for sale and return invoices)
            IList<ItemSerialNumberVO> dbSerialNumbers = null;
            if (invoiceKind == InvoiceVO.Kinds.Sale
             || invoiceKind == InvoiceVO.Kinds.ReturnPurchase
             || invoiceKind == InvoiceVO.Kinds.Sale)
            {
                // Only distinct, non-empty serial numbers are sent in one query. Whether each one
                // belongs to the right item is checked per row further down.
                var serialNumberList = dataTable.AsEnumerable()
                    .Where(row => !string.IsNullOrEmpty(row["SerialNumber"].ToString()))
                    .Select(row => row["SerialNumber"].ToString())
                    .Distinct()
                    .ToList();
                dbSerialNumbers = await new ItemSerialNumberDAO().GetItemSerialNumbersForSale(serialNumberList);

                // This aborts only when none of the serial numbers are found. Serial numbers that
                // are partly missing are reported row by row instead.
                if (dbSerialNumbers == null || dbSerialNumbers.Count == 0)
                {
                    string msg = "Cannot import serial numbers. The serial numbers provided in the Excel file were not found in the system. Verify that the serial numbers exist and have not already been sold or returned.";
                    if (Data.CommonMethods.UserSessionManager.CurrentUserSession.RightToLeft)
                    {
                        msg = "تعذر استيراد الأرقام التسلسلية. الأرقام التسلسلية المقدمة في ملف Excel غير موجودة في النظام. يرجى التحقق من وجود الأرقام التسلسلية وأنها لم يتم بيعها أو إرجاعها مسبقًا.";
                    }
                    throw new BEException(msg, BEException.MessageNumber.NoItemInserted);
                }
            }

            // Items that have serial number tracking enabled — matched by Excel ItemCode
            var itemsWithSerialEnabled = invoiceItemList
                .Where(x => x.Item != null && x.Item.IsSerialNumberActive)
                .Select(x => x.Item)
                .ToList();

            // Items that do NOT have serial number tracking enabled — used to produce a clearer warning
            var itemsWithSerialDisabled = invoiceItemList
                .Where(x => x.Item != null && !x.Item.IsSerialNumberActive)
                .Select(x => x.Item)
                .ToList();

            // Select never returns null, so only the Count test can be true here.
            if (itemsWithSerialEnabled == null || itemsWithSerialEnabled.Count == 0)
            {
                string msg = "Cannot import serial numbers. No items on this invoice have serial number tracking enabled.";
                if (Data.CommonMethods.UserSessionManager.CurrentUserSession.RightToLeft)
                {
                    msg = "تعذر استيراد الأرقام التسلسلية. لا توجد مواد مفعل لها خاصية الرقم التسلسلي في هذه الفاتورة.";
                }
                throw new BEException(msg, BEException.MessageNumber.NoItemInserted);
            }

            // 3. Initialize lists on invoice items
            foreach (var item in invoiceItemList)
            {
                if (item.Item != null && item.Item.IsSerialNumberActive)
                {
                    if (invoiceKind == InvoiceVO.Kinds.Sale
                     || invoiceKind == InvoiceVO.Kinds.ReturnPurchase
                     || invoiceKind == InvoiceVO.Kinds.Sale)
                    {
                        // Entries whose Id is Guid.Empty are dropped, so only serial numbers that
                        // already carry an Id stay on the line before the imported rows are
                        // appended.
                        item.ItemSerialNumbersOut ??= new List<ItemSerialNumberVO>();
                        item.ItemSerialNumbersOut = item.ItemSerialNumbersOut.Where(o => o.Id != Guid.Empty).ToList();
                    }
                    else
                    {
                        item.ItemSerialNumbersIn ??= new List<ItemSerialNumberVO>();
                        item.ItemSerialNumbersIn = item.ItemSerialNumbersIn.Where(o => o.Id != Guid.Empty).ToList();
                    }
                }
            }

            IList<ItemSerialNumberVO> list = new List<ItemSerialNumberVO>();

            // 5. Process each Excel row individually — failures go to UnProcessRecords
            foreach (System.Data.DataRow row in dataTable.Rows)
            {
                try
                {
                    // The counter goes up before any validation, so it counts failed rows as well.
                    excelRecordMessages.CurrentRow++;

                    var itemSerialNumber = new ItemSerialNumberVO();
                    string code = Convert.ToString(row["ItemCode"]);

                    if (string.IsNullOrEmpty(code))
                    {
                        excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(row, "The 'ItemCode' field is required.");
                        continue;
                    }

                    // Match against serial-enabled items; fall back to the disabled ones to give a meaningful error
                    var matchingItem = itemsWithSerialEnabled.FirstOrDefault(x => x.Code.Equals(code));
                    if (matchingItem == null)
                    {
                        // This second lookup only picks the message. The row is skipped either
                        // way.
                        var codeMatchedItem = itemsWithSerialDisabled.FirstOrDefault(x => x.Code.Equals(code));
                        if (codeMatchedItem != null)
                        {
                            excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(row,
                                $"Item '{codeMatchedItem.Name}' (code: {code}) has serial number tracking disabled. " +
                                "Enable 'IsSerialNumberActive' on the item card to import serial numbers.");
                        }
                        else
                        {
                            excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(row,
                                $"Item code '{code}' was not found in the invoice item list.");
                        }
                        continue;
                    }

                    // When the same item appears on several invoice lines, every serial number for
                    // it goes to the first such line.
                    var invoiceItem = invoiceItemList.FirstOrDefault(x => x.Item.Id == matchingItem.Id);
                    if (invoiceItem == null)
                    {
                        excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(row,
                            $"Item '{matchingItem.Name}' (code: {code}) was found but no matching invoice item row could be located.");
                        continue;
                    }

                    // Zero or negative quantities reject the row. Nothing here checks how many
                    // serial numbers are attached against the quantity.
                    if (invoiceItem.Quantity <= 0m)
                    {
                        excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(row,
                            $"Item '{invoiceItem.Item.Name}' (code: {code}) has a quantity of {invoiceItem.Quantity}. " +
                            "Quantity must be greater than zero to import serial numbers.");
                        continue;
                    }

                    itemSerialNumber.Item = invoiceItem.Item;
                    itemSerialNumber.SerialNumber = Convert.ToString(row["SerialNumber"]);
                    // Both prices take the line's ItemPrice, whatever the invoice kind.
                    itemSerialNumber.ItemPurchasePrice = invoiceItem.ItemPrice;
                    itemSerialNumber.ItemSalePrice = invoiceItem.ItemPrice;
                    itemSerialNumber.Note = Convert.ToString(row["Note"]);
                    itemSerialNumber.Reference = Convert.ToString(row["Reference"]);
                    // Convert.ToDateTime throws on a blank (DBNull) or unparseable date. The catch
                    // below turns that into an unprocessed row rather than aborting the import.
                    itemSerialNumber.ManufacturingDate = Convert.ToDateTime(row["ManufacturingDate"]);

                    if (invoiceItem.Invoice.Kind == InvoiceVO.Kinds.Sale
                     || invoiceItem.Invoice.Kind == InvoiceVO.Kinds.ReturnPurchase
                     || invoiceItem.Invoice.Kind == InvoiceVO.Kinds.Sale)
                    {
                        // For outbound kinds, the existing database record is attached instead of
                        // the new object, so the Note, Reference and ManufacturingDate read from
                        // the row are not carried over.
                        var dr = dbSerialNumbers.FirstOrDefault(x => x.SerialNumber.Equals(itemSerialNumber.SerialNumber));
                        if (dr == null)
                        {
                            excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(row,
                                $"Serial number '{itemSerialNumber.SerialNumber}' was not found in the system. " +
                                "It may not exist or may have already been sold or returned.");
                            continue;
                        }

                        // Ensure the serial number belongs to the correct item
                        if (dr.Item.Id != itemSerialNumber.Item.Id)
                        {
                            excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(row,
                                $"Serial number '{itemSerialNumber.SerialNumber}' belongs to item " +
                                $"'{dr.Item.Name}' (code: {dr.Item.Code}), not '{itemSerialNumber.Item.Name}' (code: {itemSerialNumber.Item.Code}). " +
                                "A serial number cannot be assigned to a different product.");
                            continue;
                        }

                        dr.InvoiceItemOut = invoiceItem;
                        invoiceItem.ItemSerialNumbersOut.Add(dr);
                    }
                    else
                    {
                        // For inbound kinds, the new serial number built from the row is linked to
                        // the line as its incoming invoice item.
                        itemSerialNumber.InvoiceItemIn = invoiceItem;
                        invoiceItem.ItemSerialNumbersIn.Add(itemSerialNumber);
                    }
                }
                catch (Exception recordEx)
                {
                    excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(row,
                        "An error occurred while processing this record: " + recordEx.Message);
                }
            }

            if (excelRecordMessages.UnProcessRecords.Rows.Count > 0)
            {
                // The file name is built from the current day, month, year, hour, minute and
                // second joined without zero padding.
                excelRecordMessages.UnProcessRecordsExcelFileName =
                    $"UnSaved_SerialNumbers_{System.DateTime.Now.Day}{System.DateTime.Now.Month}{System.DateTime.Now.Year}_{System.DateTime.Now.Hour}{System.DateTime.Now.Minute}{System.DateTime.Now.Second}.xlsx";
                excelRecordMessages.UnProcessRecords.SaveDataTableToExcel(excelRecordMessages.UnProcessRecordsExcelFileName);
            }

            // The success count is the number of non-empty rows minus the unprocessed rows. For
            // example, 10 rows with 3 rejected reports 7.
            return $"A total of {dataTable.Rows.Count - excelRecordMessages.UnProcessRecords.Rows.Count} records were imported successfully.";
        }
        /// <summary>
        /// The language is chosen by the static ItemVO.RightToLeft flag rather than the user
        /// session flag used by the import. The code is placed into the message unchanged.
        /// </summary>
        public string GetItemReturnMessage(ItemVO item, string code)
        {

            if (ItemVO.RightToLeft)
            {
                return "تم استرجاع المادة " + item.Name + " , فاتورة مرتجع: " + code;
            }
            else
            {
                return "This " + item.Name + " has been return, Invoice return Code: " + code;
            }




        }



    }
}
