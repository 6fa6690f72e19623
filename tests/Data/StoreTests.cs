/*
 * Tests the store data layer: invoices saved with their rows and read back with totals, item stock
 * derived from posted purchase and sale movements, the latest invoice of a property, and the TLV
 * content of an invoice's Saudi QR value. SaveCatalog gives each test its own property, store and
 * item with unique codes. SaveInvoice builds rows through Row, with one movement per row whose
 * direction follows the invoice kind. The session is cleared before reads so the queries see
 * stored data.
 */
using System.Collections;
using System.Text;
using Data;
using Data.DAO;
using Data.DAO.Store;
using Data.VO.Commons;
using Data.VO.Store;

namespace Tests.Data;

[Collection("Database")]
public class StoreTests
{
    /// <summary>
    /// Eight hex characters of a new GUID after the prefix keep codes and names apart between runs.
    /// </summary>
    internal static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N")[..8];

    internal static async Task<(InvoicePropertiesVO Property, StoreVO Store, ItemVO Item)> SaveCatalog(InvoiceVO.Kinds kind)
    {
        TestDatabase.Connect();
        var property = new InvoicePropertiesVO { Code = Unique("P"), LocalName = Unique("Property "), InvoiceKind = kind };
        var store = new StoreVO { Code = Unique("S"), LocalName = Unique("Store "), Kind = StoreVO.Kinds.Store, Type = StoreVO.NodeTypes.Leaf };
        var item = new ItemVO { Code = Unique("I"), LocalName = Unique("Item ") };
        var dao = new InvoiceDAO();
        await dao.PersistAsync(property);
        await dao.PersistAsync(store);
        await dao.PersistAsync(item);
        return (property, store, item);
    }

    static InvoiceItemVO Row(InvoiceVO invoice, ItemVO item, StoreVO store, decimal quantity, decimal price, decimal taxPercent)
    {
        // Net is quantity times price and tax is that percentage of net; 2 × 50 = 100 net at 15%
        // gives 15 tax, and 115 as TotalNet and Total.
        decimal net = quantity * price, tax = net * taxPercent / 100;
        var row = new InvoiceItemVO
        {
            Invoice = invoice, Item = item, Store = store, Quantity = quantity, MainQuantity = quantity, ItemPrice = price,
            PercentageTax = taxPercent, TaxAmount = tax, TotalGross = net, TotalNetExcludingTax = net, TotalNet = net + tax, Total = net + tax
        };
        invoice.InvoiceItems.Add(row);
        return row;
    }

    static async Task<InvoiceVO> SaveInvoice(InvoicePropertiesVO property, InvoiceVO.Kinds kind, bool post, params (ItemVO Item, StoreVO Store, decimal Quantity, decimal Price)[] rows)
    {
        var invoice = new InvoiceVO { Code = Unique("INV-"), InvoiceProperty = property, Kind = kind, IsPost = post, InvoiceItems = new List<InvoiceItemVO>() };
        foreach (var (item, store, quantity, price) in rows)
        {
            // Every row is taxed at 15 percent.
            var row = Row(invoice, item, store, quantity, price, 15);
            // The movement the posting writes: a purchase brings the quantity in, a sale takes it out.
            row.InvoiceItemMovement = new InvoiceItemMovementVO { InvoiceItem = row, Item = item, Store = store,
                MainQuantityIn = kind == InvoiceVO.Kinds.Purchase ? quantity : 0, MainQuantityOut = kind == InvoiceVO.Kinds.Sale ? quantity : 0 };
        }
        invoice.InvoiceTotal = invoice.TotalGross;
        await new InvoiceDAO().PersistAsync(invoice);
        return invoice;
    }

    [Fact]
    public async Task An_invoice_saved_with_its_items_reads_back_with_its_totals()
    {
        var (property, store, item) = await SaveCatalog(InvoiceVO.Kinds.Sale);
        var other = new ItemVO { Code = Unique("I"), LocalName = Unique("Item ") };
        await new ItemDAO().PersistAsync(other);
        var saved = await SaveInvoice(property, InvoiceVO.Kinds.Sale, true, (item, store, 2, 50), (other, store, 4, 25));
        RepositoryBase.SessionClear();

        var dao = new InvoiceDAO();
        var read = await dao.GetInvoiceById(saved.Id);
        Assert.Equal(saved.Code, read.Code);
        // Rows of 2 × 50 and 4 × 25 give 200 gross, and 15 percent of each 100 gives 30 tax.
        Assert.Equal(200m, read.TotalGross);
        Assert.Equal(30m, read.InvoiceTaxTotal);
        Assert.Equal(200m, read.InvoiceTotalNet);
        // Ordered by quantity, 2 before 4, so the first item comes before the other.
        Assert.Equal(new[] { item.Id, other.Id }, (await dao.GetInvoiceItems(saved.Id)).OrderBy(o => o.Quantity).Select(o => o.Item.Id));
        // The stored totals, as the lists read them without the rows.
        var listed = Assert.Single(await dao.GetInvoicesBy(saved.Code));
        Assert.Equal(200m, listed.InvoiceTotalNet);
        Assert.Equal(saved.Id, (await dao.GetInvoiceByCode(saved.Code, property)).Id);
    }

    [Fact]
    public async Task The_stock_of_an_item_follows_its_purchases_and_sales_in_each_store()
    {
        var (purchases, store, item) = await SaveCatalog(InvoiceVO.Kinds.Purchase);
        var (sales, otherStore, _) = await SaveCatalog(InvoiceVO.Kinds.Sale);
        var movements = new InvoiceItemMovementDAO();

        var purchase = await SaveInvoice(purchases, InvoiceVO.Kinds.Purchase, true, (item, store, 10, 4), (item, otherStore, 3, 4));
        var sale = await SaveInvoice(sales, InvoiceVO.Kinds.Sale, true, (item, store, 4, 6));
        // A sale still held (not posted) takes nothing out.
        await SaveInvoice(sales, InvoiceVO.Kinds.Sale, false, (item, store, 5, 6));
        RepositoryBase.SessionClear();

        // In the first store 10 bought less 4 sold leaves 6; the other store holds its 3; across
        // stores the item has 9.
        Assert.Equal(6m, await movements.GetItemBalanceBy(item, store));
        Assert.Equal(3m, await movements.GetItemBalanceBy(item, otherStore));
        Assert.Equal(9m, (await movements.GetItemBalance(new[] { item.Id }))[item.Id]);
        // The expected values match the balance without the named invoice's own rows: 13 in
        // without the sale, and the sale's 4 out, or −4, without the purchase.
        Assert.Equal(13m, (await movements.GetItemsOldBalanceBy(new[] { item.Id }, sale.Id))[item.Id]);
        Assert.Equal(-4m, (await movements.GetItemsOldBalanceBy(new[] { item.Id }, purchase.Id))[item.Id]);
        Assert.True(await new ItemDAO().ItemHasMovement(item.Id));
        // The item movement report: the posted rows of the item, in and out, by date.
        var report = await movements.GetItemMovementBy(DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1), InvoiceVO.Kinds.Sale_ReturnSale, null, 0, 0, item,
            "", "", null, null, null, null, null, "", null, null, null, null, null, InvoiceVO.MovementFilters.ByInvoice);
        // Rows of the first result list are object arrays; index 0 is read as quantity in, 2 as
        // quantity out and 20 as the invoice code. With the sale filter only the posted sale
        // shows: 0 in, 4 out.
        Assert.Equal(new[] { (0m, 4m, sale.Code) }, ((IList)report[0]).Cast<object[]>().Select(o => ((decimal)o[0], (decimal)o[2], (string)o[20])));
        var all = await movements.GetItemMovementBy(DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1), null, null, 0, 0, item,
            "", "", null, null, null, null, null, "", null, null, null, null, null, InvoiceVO.MovementFilters.ByDelivery);
        // The second list, with no kind filter, gives in minus out per row: the two purchase rows
        // (10 and 3) and the sale (−4); the held sale is absent.
        Assert.Equal(new[] { 10m, 3m, -4m }, ((IList)all[1]).Cast<object[]>().Select(o => (decimal)o[0] - (decimal)o[2]).OrderByDescending(o => o));
    }

    [Fact]
    public async Task The_invoice_of_a_property_is_its_highest_numbered_one()
    {
        var (property, _, _) = await SaveCatalog(InvoiceVO.Kinds.Sale);
        var dao = new InvoiceDAO();
        // Number 2 is saved first, so the answer depends on the number, not on the order of
        // saving.
        foreach (var number in new[] { 2, 1 })
            await dao.PersistAsync(new InvoiceVO { Code = Unique("INV-"), Number = number, InvoiceProperty = property, Kind = InvoiceVO.Kinds.Sale, InvoiceItems = new List<InvoiceItemVO>() });
        RepositoryBase.SessionClear();

        Assert.Equal(2, (await dao.GetInvoiceByProperty(property.Id)).Number);
    }

    /// <summary>
    /// Reads records of a tag byte, a length byte and that many UTF-8 bytes, stepping 2 + length
    /// each time; a record of tag 1 and length 6 yields (1, "Seller").
    /// </summary>
    static List<(int Tag, string Value)> ReadTlv(string base64)
    {
        var bytes = Convert.FromBase64String(base64);
        var tags = new List<(int, string)>();
        for (int i = 0; i < bytes.Length; i += 2 + bytes[i + 1])
            tags.Add((bytes[i], Encoding.UTF8.GetString(bytes, i + 2, bytes[i + 1])));
        return tags;
    }

    [Fact]
    public void The_Saudi_QR_of_an_invoice_carries_the_company_the_time_and_the_totals_less_the_contracting_deductions()
    {
        var invoice = new InvoiceVO { InvoiceDate = new DateTime(2024, 5, 1), InvoiceTime = new DateTime(2024, 5, 1, 9, 30, 15), InvoiceTotal = 1150,
            ContractingRetention = 100, ContractingAdvance = 50, ContractingVatAmount = 15, InvoiceTaxTotal = 150 };
        // The current user is static state shared by every test, so it is saved here and put back
        // in the finally block.
        var before = AppBaseEntity.Instance.UserCurrentStatic;
        try
        {
            AppBaseEntity.Instance.UserCurrentStatic = null;
            // With no current user the QR value is empty.
            Assert.Equal("", invoice.SaudiQR);
            AppBaseEntity.Instance.UserCurrentStatic = new UserVO { Company = new BranchVO { LocalName = "Seller", EnglishName = "Seller", TaxNumber = "300000000000003" } };
            // The time comes from InvoiceTime in UTC ISO form; 985.00 is 1150 less 100 retention,
            // 50 advance and 15 contracting VAT, and 135.00 is the 150 tax less the 15.
            Assert.Equal(new[] { (1, "Seller"), (2, "300000000000003"), (3, "2024-05-01T09:30:15Z"), (4, "985.00"), (5, "135.00") }, ReadTlv(invoice.SaudiQR));
        }
        finally
        {
            AppBaseEntity.Instance.UserCurrentStatic = before;
        }
    }
}
