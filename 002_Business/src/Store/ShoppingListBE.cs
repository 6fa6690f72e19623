/*
 * Supports turning a shopping list into an invoice: it searches items by a query, copies a chosen
 * item's code, name and sale price onto a list entry, then maps each entry to an invoice line.
 */
using Data.DAO.Store;
using Data.VO.Store;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Business.Store;

public class ShoppingListBE
{
    public async Task<IList<ItemVO>> SearchItemByCodeOrName(string query)
    {
        // A blank or whitespace query returns an empty list without querying.
        if (string.IsNullOrWhiteSpace(query))
            return new List<ItemVO>();

        var items = await new ItemDAO().GetItemsByCode(query, Guid.Empty);
        // A null result becomes an empty list, so callers never receive null.
        return items ?? new List<ItemVO>();
    }

    public void LinkItem(ShoppingListItemVO listItem, ItemVO item)
    {
        if (listItem == null || item == null)
            return;

        listItem.LinkedItem = item;
        // ConvertToInvoice later uses this barcode as both the line's Code and InputCode.
        listItem.ScannedBarcode = item.Code;
        listItem.ItemName = item.Name;
        listItem.UnitPrice = item.SalePrice;
    }

    public InvoiceVO ConvertToInvoice(ShoppingListVO shoppingList, InvoiceVO.Kinds kind)
    {
        var invoice = new InvoiceVO
        {
            Kind = kind,
            InvoiceDate = DateTime.Now
        };

        // shoppingList and its Items must be non-null, or this loop throws.
        foreach (var listItem in shoppingList.Items)
        {
            var invoiceItem = new InvoiceItemVO
            {
                Invoice = invoice,
                Code = listItem.ScannedBarcode,
                Item = listItem.LinkedItem,
                Quantity = listItem.Quantity,
                ItemPrice = listItem.UnitPrice,
                InputCode = listItem.ScannedBarcode
            };

            invoice.InvoiceItems.Add(invoiceItem);
        }

        return invoice;
    }
}
