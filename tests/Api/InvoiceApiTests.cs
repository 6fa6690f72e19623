/*
 * Drives the invoice routes of the API host end to end with HTTP posts, checking status codes and
 * JSON bodies. Item, PurchasedItem and Property are shared builders. Property saves a posting
 * invoice property with four fresh accounts and adds a main store where none exists. Item adds an
 * item through the API, and PurchasedItem posts a purchase of a new item. The first test takes one
 * credit sale through new, row details, add, get, edit, search, the lists and delete; the second
 * checks that an invoice with no rows is refused.
 */
using Data.DAO.Accounts;
using Data.DAO.Store;
using Data.VO.Accounts;
using Data.VO.Store;
using static Tests.Api.ApiHost;

namespace Tests.Api;

[Collection("Database")]
public class InvoiceApiTests
{
    /// <summary>A new item of a new group, priced 10.</summary>
    public static async Task<string> Item()
    {
        var group = await ItemApiTests.ItemGroup();
        var code = Unique("IT");
        // SalePrice 10 is the price the row-details check in the sale test expects to get back.
        var (status, body) = await Post("Item/Add", new { Code = code, LocalName = "Rice " + code, EnglishName = "Rice " + code, ItemGroupCode = group.Code, SalePrice = 10m });
        Assert.True(status == 200, body.ToString());
        return code;
    }

    /// <summary>A new item bought in: a cash purchase of the quantity at 6.</summary>
    public static async Task<string> PurchasedItem(decimal quantity)
    {
        var item = await Item();
        // The purchase uses a purchase-kind property from Property. That property is built while
        // the request object is built, so before the post, and a main store exists by then.
        var (status, body) = await Post("Invoice/Purchase/Add", new
        {
            Code = Unique("PUR"), InvoiceDate = DateTime.Today, CustomerSupplierName = "Supplier", PropertyCode = (await Property(InvoiceVO.Kinds.Purchase)).Code,
            InvoiceItemList = new[] { new { ItemCode = item, Quantity = quantity, ItemPrice = 6m } }
        });
        Assert.True(status == 200, body.ToString());
        return item;
    }

    /// <summary>An invoice property of the kind that posts, in the local currency, with accounts of its own; a main store exists.</summary>
    public static async Task<InvoicePropertiesVO> Property(InvoiceVO.Kinds kind)
    {
        // Client is read and the result thrown away: only its getter's effect is wanted, and it
        // comes before the DAO calls below.
        _ = Client;
        // A main store is added only where none is found, so repeated calls share the first one
        // saved.
        if (await new StoreDAO().GetmainStore() == null)
            await Persist(new StoreVO { Code = Unique("S"), LocalName = "Main store", Kind = StoreVO.Kinds.Store, IsMain = true });
        // The four types fill, in order, the debit, credit, stock and cost accounts below. A sale
        // debits receivables and credits income; any other kind gets an other-current-asset debit
        // and a bank credit. Codes are random, from 1,000,000,000 to 1,999,999,999.
        var accounts = (kind == InvoiceVO.Kinds.Sale
            ? new[] { AccountVO.AccountTypes.AccountsReceivable, AccountVO.AccountTypes.Income, AccountVO.AccountTypes.OtherCurrentAssest, AccountVO.AccountTypes.CostofGoodsSold }
            : new[] { AccountVO.AccountTypes.OtherCurrentAssest, AccountVO.AccountTypes.Bank, AccountVO.AccountTypes.OtherCurrentAssest, AccountVO.AccountTypes.CostofGoodsSold }).Select(type =>
            new AccountVO { Code = Random.Shared.NextInt64(1_000_000_000, 2_000_000_000), LocalName = Unique("Account "), EnglishName = Unique("Account "), AccountType = type, AccountLevel = 2 }).ToArray();
        var property = new InvoicePropertiesVO
        {
            Code = Unique("P"), LocalName = Unique("Property "), IdNumber = Random.Shared.Next(1_000_000, int.MaxValue), InvoiceKind = kind, IsPost = true,
            AccountDebit = accounts[0], AccountCredit = accounts[1], AccountStock = accounts[2], AccountCost = accounts[3],
            Currency = await new CurrencyDAO().GetCurrencyBy(CurrencyVO.Types.Local)
        };
        // The accounts and the property are persisted in one call, with the accounts ahead of the
        // property in the array.
        await Persist(accounts.Append<object>(property).ToArray());
        return property;
    }

    [Fact]
    public async Task A_purchase_then_a_credit_sale_of_one_item_are_added_and_the_sale_read_edited_found_and_deleted()
    {
        // Ten are bought in, more than the 2 first sold and the 6 the edit later brings the rows
        // to (3 + 1 + 2).
        var item = await PurchasedItem(10m);
        var property = (await Property(InvoiceVO.Kinds.Sale)).Code;
        var code = Unique("INV");

        var customer = new CustomerSupplierVO { Code = Unique("C"), LocalName = Unique("Client "), Kind = CustomerSupplierVO.Kinds.Customer };
        await Persist(customer);

        var (status, body) = await Post("Invoice/Sale/New", new { PropertyCode = property });
        Assert.True(status == 200, body.ToString());
        (status, body) = await Post("Invoice/RowDetails", new { ItemCode = item, Quantity = 2, Kind = (int)InvoiceVO.Kinds.Sale });
        Assert.True(status == 200, body.ToString());
        // The row's price comes back as 10, the item's SalePrice from Item, not the 6 it was
        // bought at.
        Assert.Equal(10m, body.GetProperty("itemPrice").GetDecimal());

        (status, body) = await Post("Invoice/Sale/Add", new
        {
            Code = code, InvoiceDate = DateTime.Today, Type = InvoiceVO.InvoiceTypes.Credit, CustomerSupplierCode = customer.Code, PropertyCode = property,
            InvoiceItemList = new[] { new { ItemCode = item, Quantity = 2m, ItemPrice = 10m } }
        });
        Assert.True(status == 200, body.ToString());

        (status, body) = await Post("Invoice/Sale/Get", new { Code = code, PropertyCode = property });
        Assert.True(status == 200, body.ToString());
        // Assert.Single fails unless the saved sale has exactly one row; that row's id is reused
        // by the edit below.
        var row = Assert.Single(body.GetProperty("invoiceItems").EnumerateArray());
        Assert.Equal(2m, row.GetProperty("quantity").GetDecimal());

        (status, body) = await Post("Invoice/Sale/Edit", new
        {
            Code = code, InvoiceDate = DateTime.Today, Type = InvoiceVO.InvoiceTypes.Credit, CustomerSupplierCode = customer.Code, InvoicePropertyCode = property,
            InvoiceItemList = new[] { new { Id = row.GetProperty("id").GetGuid(), ItemCode = item, Quantity = 3m, ItemPrice = 10m },
                new { Id = Guid.Empty, ItemCode = item, Quantity = 1m, ItemPrice = 10m }, new { Id = Guid.Empty, ItemCode = item, Quantity = 2m, ItemPrice = 10m } }
        });
        Assert.True(status == 200, body.ToString());
        // The row edited, and each of the two new rows (no Id yet) saved once.
        (status, body) = await Post("Invoice/Sale/Get", new { Code = code, PropertyCode = property });
        // Sorting the quantities makes the check independent of the order the rows come back in. A
        // new row saved twice would give four values and fail.
        Assert.Equal(new[] { 1m, 2m, 3m }, body.GetProperty("invoiceItems").EnumerateArray().Select(r => r.GetProperty("quantity").GetDecimal()).Order());
        // An edit of a code no sale has is reported as not found.
        var unknown = Unique("INV");
        (status, body) = await Post("Invoice/Sale/Edit", new { Code = unknown, InvoiceDate = DateTime.Today, InvoicePropertyCode = property, InvoiceItemList = new[] { new { ItemCode = item, Quantity = 1m, ItemPrice = 10m } } });
        // The unknown code comes back as status 500 with that code in the reason text.
        Assert.Equal(500, status);
        Assert.Contains(unknown, body.GetProperty("reason").GetString());

        // Both the general search and the sale list must include the sale in a window from
        // yesterday to tomorrow.
        foreach (var route in new[] { "Invoice/Search", "Invoice/Sale/List" })
        {
            (status, body) = await Post(route, new { FromDate = DateTime.Today.AddDays(-1), ToDate = DateTime.Today.AddDays(1), PageSize = -1 });
            Assert.True(status == 200, route + body);
            Assert.Contains(body.GetProperty("list").EnumerateArray(), i => i.GetProperty("code").GetString() == code);
        }
        (status, body) = await Post("Invoice/Purchase/List", new { FromDate = DateTime.Today.AddDays(-1), ToDate = DateTime.Today.AddDays(1), PageSize = -1 });
        // The purchase list, over the same window, must not include the sale's code.
        Assert.DoesNotContain(body.GetProperty("list").EnumerateArray(), i => i.GetProperty("code").GetString() == code);

        (status, body) = await Post("Invoice/Sale/Delete", new { Code = code, PropertyCode = property });
        Assert.True(status == 200, body.ToString());
    }

    [Fact]
    public async Task An_invoice_without_items_is_refused()
    {
        var property = await Property(InvoiceVO.Kinds.Purchase);
        // No InvoiceItemList is sent at all; the add must fail with 500 and a reason that mentions
        // items in any letter case.
        var (status, body) = await Post("Invoice/Purchase/Add", new { Code = Unique("INV"), InvoiceDate = DateTime.Today, PropertyCode = property.Code });
        Assert.Equal(500, status);
        Assert.Contains("item", body.GetProperty("reason").GetString(), StringComparison.OrdinalIgnoreCase);
    }
}
