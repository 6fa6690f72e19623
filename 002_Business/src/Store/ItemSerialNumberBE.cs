/*
 * Turns serial-number search rows from ItemSerialNumberDAO into ItemSerialNumberVO graphs, and
 * links serials to a sale line. GetItemSerialNumberBySearch passes its filters straight to the
 * DAO. Each object[] row then goes through MapSearchRow, which reads fixed column positions with
 * MapAttribute, MapInvoice and GetGuid.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Data;
using Data.VO.Store;

namespace Business.Store;

public class ItemSerialNumberBE
{
    public async Task<IList<ItemSerialNumberVO>> GetItemSerialNumberBySearch(
        DateTime fromDate,
        DateTime toDate,
        InvoiceVO.Kinds? kind,
        IList<Guid> itemIds,
        string clientName,
        string note,
        IList<Guid> userIds,
        ItemSerialNumberVO.Statuses status)
    {
        var list = await new Data.DAO.Store.ItemSerialNumberDAO().GetItemSerialNumberBySearch(fromDate, toDate, kind, itemIds, clientName, note, userIds, status);
        IList<ItemSerialNumberVO> result = new List<ItemSerialNumberVO>();
        foreach (object[] i in list)
            result.Add(MapSearchRow(i));
        return result;
    }

    /// <summary>
    /// Column layout: 0 id, 1 serial, 2-5 item, 6-8 item group, 9-11 color, 12-14 size, 15-16
    /// inbound line id and price, 17-20 inbound invoice, 21-22 outbound line id and price, 23-26
    /// outbound invoice. One ItemVO instance is shared by the serial and both lines.
    /// </summary>
    private static ItemSerialNumberVO MapSearchRow(object[] row)
    {
        var item = new ItemVO { Id = GetGuid(row[2]), Code = Convert.ToString(row[3]), LocalName = Convert.ToString(row[4]), EnglishName = Convert.ToString(row[5]), ItemGroup = new StoreVO { Id = GetGuid(row[6]), LocalName = Convert.ToString(row[7]), EnglishName = Convert.ToString(row[8]) } };
        var result = new ItemSerialNumberVO { Id = GetGuid(row[0]), SerialNumber = Convert.ToString(row[1]), Item = item, ItemColorIn = MapAttribute(row, 9), ItemSizeIn = MapAttribute(row, 12) };

        var inInvoice = MapInvoice(row, 17);
        // An inbound line is built only when its id column holds a non-empty Guid, and its Invoice
        // stays null when column 17 is empty.
        if (GetGuid(row[15]) != Guid.Empty)
            result.InvoiceItemIn = new InvoiceItemVO { Id = GetGuid(row[15]), Item = item, ItemPrice = Convert.ToDecimal(row[16]), Invoice = inInvoice };

        var outInvoice = MapInvoice(row, 23);
        if (GetGuid(row[21]) != Guid.Empty)
            result.InvoiceItemOut = new InvoiceItemVO { Id = GetGuid(row[21]), Item = item, ItemPrice = Convert.ToDecimal(row[22]), Invoice = outInvoice };

        return result;
    }

    private static ItemAttributeVO MapAttribute(object[] row, int idIndex)
    {
        var id = GetGuid(row[idIndex]);
        // Returns null rather than an empty attribute when the id column is empty, so a serial
        // with no size gets a null ItemSizeIn.
        return id == Guid.Empty ? null : new ItemAttributeVO { Id = id, LocalName = Convert.ToString(row[idIndex + 1]), EnglishName = Convert.ToString(row[idIndex + 2]) };
    }

    private static InvoiceVO MapInvoice(object[] row, int idIndex)
    {
        var id = GetGuid(row[idIndex]);
        return id == Guid.Empty ? null : new InvoiceVO { Id = id, Code = Convert.ToString(row[idIndex + 1]), InvoiceDate = (DateTime)row[idIndex + 2], ClientName = Convert.ToString(row[idIndex + 3]) };
    }

    private static Guid GetGuid(object value)
    {
        // Any non-Guid value, such as a database null, becomes Guid.Empty, which the mappers treat
        // as absent.
        return value is Guid guid ? guid : Guid.Empty;
    }

    public IList<ItemSerialNumberVO> ConvertSerialNumbersForSale(InvoiceItemVO focusedInvoiceItem, IList<ItemSerialNumberVO> itemSerialNumbers, IList<ItemSerialNumberVO> itemSerialNumbersOut)
    {
        // Changes the given serials in place, pointing each non-null one at the focused line, and
        // returns that same list.
        foreach (var serial in itemSerialNumbers)
        {
            if (serial != null)
                serial.InvoiceItemOut = focusedInvoiceItem;
        }

        return itemSerialNumbers;
    }
}
