using Business;
using Business.Store;
using Data.DAO.Store;
using Data.VO.Accounts;
using Data.VO.Store;
using static Tests.Business.BusinessSession;

namespace Tests.Business;

[Collection("Database")]
public class StoreBusinessTests
{
    /// <summary>An invoice property of the kind that posts, a store, an account, and an item with its main unit.</summary>
    internal static async Task<(InvoicePropertiesVO Property, StoreVO Store, AccountVO Cash, ItemVO Item, ItemAttributeVO Unit, TaxVO Tax)> Catalog(InvoiceVO.Kinds kind)
    {
        var dao = new InvoiceDAO();
        // Perpetual inventory posts the cost of a sale from the property's stock to its cost account.
        var property = new InvoicePropertiesVO { Code = Unique("P"), LocalName = Unique("Property "), InvoiceKind = kind, IsPost = true,
            AccountStock = await NewAccount("Stock"), AccountCost = await NewAccount("Cost"),
            Currency = await new global::Data.DAO.Accounts.CurrencyDAO().GetCurrencyBy(CurrencyVO.Types.Local) };
        var store = new StoreVO { Code = Unique("S"), LocalName = Unique("Store "), Kind = StoreVO.Kinds.Store, Type = StoreVO.NodeTypes.Leaf };
        var cash = await NewAccount("Cash");
        var unit = new ItemAttributeVO { Code = Random.Shared.Next(100_000, int.MaxValue), LocalName = Unique("Unit "), Kind = ItemAttributeVO.Kinds.Unit };
        var itemClass = new ItemAttributeVO { Code = Random.Shared.Next(100_000, int.MaxValue), LocalName = Unique("Class "), Kind = ItemAttributeVO.Kinds.ItemClass };
        var group = new StoreVO { Code = Unique("G"), LocalName = Unique("Group "), Kind = StoreVO.Kinds.ItemGroup, Type = StoreVO.NodeTypes.Leaf };
        var item = new ItemVO { Code = Unique("I"), LocalName = Unique("Item "), EnglishName = Unique("Item "), ItemClass = itemClass, ItemGroup = group };
        var tax = new TaxVO { Code = Unique("T"), LocalName = Unique("VAT "), PercentageTax = 15, AccountTax = cash };
        foreach (var entity in new global::Data.AppBaseEntity[] { property, store, unit, itemClass, group, item, tax })
            await dao.PersistAsync(entity);
        await dao.PersistAsync(new ItemUnitVO { Item = item, Unit = unit, ConversionRate = 1, BarCode = item.Code });
        // The screens hand the business records read by an earlier request, not the session's own.
        global::Data.DAO.RepositoryBase.SessionClear();
        return (property, store, cash, item, unit, tax);
    }

    /// <summary>A row as the invoice screen fills it: quantity and price, with its tax.</summary>
    internal static InvoiceItemVO Row(InvoiceVO invoice, ItemVO item, ItemAttributeVO unit, StoreVO store, decimal quantity, decimal price, TaxVO tax)
    {
        decimal net = quantity * price, taxAmount = net * tax.PercentageTax / 100;
        var row = new InvoiceItemVO { Invoice = invoice, Item = item, Unit = unit, Store = store, Quantity = quantity, MainQuantity = quantity, ItemPrice = price,
            Tax = tax, PercentageTax = tax.PercentageTax, TaxAmount = taxAmount, TotalGross = net, TotalNetExcludingTax = net, TotalNet = net + taxAmount, Total = net + taxAmount };
        invoice.InvoiceItems.Add(row);
        return row;
    }

    [Fact]
    public async Task A_purchase_and_a_sale_saved_with_items_keep_their_totals_and_move_the_stock()
    {
        var user = await NewUser();
        LogIn(user);
        var (purchases, store, cash, item, unit, tax) = await Catalog(InvoiceVO.Kinds.Purchase);
        var (sales, _, _, _, _, _) = await Catalog(InvoiceVO.Kinds.Sale);
        var trade = await NewAccount("Trade");
        var be = new InvoiceBE();

        var purchase = await be.GetNewInvoice(purchases);
        purchase.Kind = InvoiceVO.Kinds.Purchase;
        purchase.AccountDebit = trade;
        purchase.AccountCredit = cash;
        Row(purchase, item, unit, store, 10, 4, tax);
        await be.Persist(purchase);

        var sale = await be.GetNewInvoice(sales);
        sale.Kind = InvoiceVO.Kinds.Sale;
        sale.AccountDebit = cash;
        sale.AccountCredit = trade;
        Row(sale, item, unit, store, 4, 6, tax);
        sale.CustomerCashTaken = 27.6m;
        await be.Persist(sale);
        global::Data.DAO.RepositoryBase.SessionClear();

        var read = await new InvoiceDAO().GetInvoiceById(sale.Id);
        Assert.Equal(24m, read.TotalGross);
        Assert.Equal(3.6m, read.InvoiceTaxTotal);
        Assert.Equal(6m, await new InvoiceItemMovementDAO().GetItemBalanceBy(item, store));
    }

    [Fact]
    public async Task An_invoice_with_no_items_is_refused()
    {
        var user = await NewUser();
        LogIn(user);
        var (sales, _, cash, _, _, _) = await Catalog(InvoiceVO.Kinds.Sale);
        var be = new InvoiceBE();
        var sale = await be.GetNewInvoice(sales);
        sale.AccountDebit = cash;

        var error = await Assert.ThrowsAsync<BEException>(() => be.Persist(sale));
        Assert.Equal((int)BEException.MessageNumber.NoItemInserted, error.HResult);
        Assert.Equal("Please insert an item at least", error.DetailMessage);
    }
}
