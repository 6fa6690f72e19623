/*
 * Drives the invoice, order, stock transfer, item, report, import and voucher business classes
 * against the shared database, and also talks to a card terminal and an OCR service, both run
 * inside the test process. NewGoods builds the store, accounts, tax and item that most tests
 * share. NewInvoice, Row, Totals and Save then fill an invoice as the invoice screen would,
 * working out row totals and cash before the business layer stores it. The helpers are internal,
 * so other test classes, such as the maintenance tests, reuse them. Sessions are cleared between
 * steps, so each save gets detached objects and each read sees stored values.
 */
using Business;
using Business.Store;
using Data.DAO.Accounts;
using Data.DAO.Store;
using Data.VO.Accounts;
using Data.VO.Store;
using static Tests.Business.BusinessSession;

namespace Tests.Business;

/// <summary>
/// Runs one after another with the other Database test classes, since they share one database.
/// </summary>
[Collection("Database")]
public class StoreBusinessTests
{
    /// <summary>
    /// Holds everything one item row needs: the store, the item and its unit, the tax, and the cash
    /// and trade accounts that NewInvoice puts on the debit and credit sides.
    /// </summary>
    internal record Goods(StoreVO Store, AccountVO Cash, AccountVO Trade, ItemVO Item, ItemAttributeVO Unit, TaxVO Tax);

    /// <summary>A store, a cash and a trade account, a 15% tax, and an item of a class and group with its main unit.</summary>
    internal static async Task<Goods> NewGoods()
    {
        // An InvoiceDAO is used here only to persist the reference records one by one.
        var dao = new InvoiceDAO();
        var store = new StoreVO { Code = Unique("S"), LocalName = Unique("Store "), Kind = StoreVO.Kinds.Store, Type = StoreVO.NodeTypes.Leaf };
        var cash = await NewAccount("Cash");
        // Attribute codes are numbers from 100,000 upward, so a sheet that gives unit code "1" can
        // never match a unit made here.
        var unit = new ItemAttributeVO { Code = Random.Shared.Next(100_000, int.MaxValue), LocalName = Unique("Unit "), Kind = ItemAttributeVO.Kinds.Unit };
        var itemClass = new ItemAttributeVO { Code = Random.Shared.Next(100_000, int.MaxValue), LocalName = Unique("Class "), Kind = ItemAttributeVO.Kinds.ItemClass };
        var group = new StoreVO { Code = Unique("G"), LocalName = Unique("Group "), Kind = StoreVO.Kinds.ItemGroup, Type = StoreVO.NodeTypes.Leaf };
        var item = new ItemVO { Code = Unique("I"), LocalName = Unique("Item "), EnglishName = Unique("Item "), ItemClass = itemClass, ItemGroup = group };
        var tax = new TaxVO { Code = Unique("T"), LocalName = Unique("VAT "), PercentageTax = 15, AccountTax = cash };
        // The class and group are stored before the item that refers to them.
        foreach (var entity in new global::Data.AppBaseEntity[] { store, unit, itemClass, group, item, tax })
            await dao.PersistAsync(entity);
        // A conversion rate of 1 makes one unit one main unit, which is why Row and NewOrder set
        // MainQuantity equal to Quantity.
        await dao.PersistAsync(new ItemUnitVO { Item = item, Unit = unit, ConversionRate = 1, BarCode = item.Code });
        var goods = new Goods(store, cash, await NewAccount("Trade"), item, unit, tax);
        // The screens hand the business records read by an earlier request, not the session's own.
        global::Data.DAO.RepositoryBase.SessionClear();
        return goods;
    }

    /// <summary>
    /// A new invoice of a property of its own that posts (perpetual inventory posts a sale's cost
    /// from the property's stock to its cost account), paid in cash from the trade account.
    /// </summary>
    internal static async Task<InvoiceVO> NewInvoice(InvoiceVO.Kinds kind, Goods goods, bool pointOfSale = false)
    {
        // Each invoice gets a property of its own. It posts, it has its own stock and cost
        // accounts, and it uses the local currency read from the database.
        var property = new InvoicePropertiesVO { Code = Unique("P"), LocalName = Unique("Property "), InvoiceKind = kind, IsPost = true, IsPointOfSale = pointOfSale,
            AccountStock = await NewAccount("Stock"), AccountCost = await NewAccount("Cost"), Currency = await new CurrencyDAO().GetCurrencyBy(CurrencyVO.Types.Local) };
        await new InvoiceDAO().PersistAsync(property);
        var invoice = await new InvoiceBE().GetNewInvoice(property);
        invoice.Kind = kind;
        (invoice.AccountDebit, invoice.AccountCredit) = kind == InvoiceVO.Kinds.Purchase ? (goods.Trade, goods.Cash) : (goods.Cash, goods.Trade);
        return invoice;
    }

    /// <summary>A row as the invoice screen fills it: quantity and price, with its tax.</summary>
    internal static InvoiceItemVO Row(InvoiceVO invoice, Goods goods, decimal quantity, decimal price)
    {
        // PercentageTax is copied from the tax, so Totals can work out the tax amount without
        // reading the tax again.
        var row = new InvoiceItemVO { Invoice = invoice, Item = goods.Item, Unit = goods.Unit, Store = goods.Store, Quantity = quantity, MainQuantity = quantity, ItemPrice = price,
            Tax = goods.Tax, PercentageTax = goods.Tax.PercentageTax };
        invoice.InvoiceItems.Add(row);
        return Totals(invoice, row);
    }

    /// <summary>The totals the invoice screen works out for a row; a cash sale takes the total from the customer.</summary>
    internal static InvoiceItemVO Totals(InvoiceVO invoice, InvoiceItemVO row)
    {
        // For 4 at 6 with 15 % tax: net is 24, tax is 24 * 15 / 100 = 3.6, and Total and TotalNet
        // are 27.6.
        decimal net = row.Quantity * row.ItemPrice, tax = net * row.PercentageTax / 100;
        (row.TaxAmount, row.TotalGross, row.TotalNetExcludingTax, row.TotalNet, row.Total) = (tax, net, net, net + tax, net + tax);
        // The cash fields are added to and not set, so after several rows they hold the sum over
        // all rows, and calling Totals twice on one row counts it twice.
        invoice.CustomerCashTaken += net + tax;
        invoice.CashPaid += net + tax;
        return row;
    }

    /// <summary>
    /// Save builds a new invoice and property on every call and stores one row, so each purchase or
    /// sale is its own invoice.
    /// </summary>
    internal static async Task<InvoiceVO> Save(InvoiceVO.Kinds kind, Goods goods, decimal quantity, decimal price, bool pointOfSale = false)
    {
        var invoice = await NewInvoice(kind, goods, pointOfSale);
        Row(invoice, goods, quantity, price);
        await new InvoiceBE().Persist(invoice);
        return invoice;
    }

    [Fact]
    public async Task A_purchase_and_a_sale_saved_with_items_keep_their_totals_and_move_the_stock()
    {
        LogIn(await NewUser());
        var goods = await NewGoods();
        // Ten are bought at 4, so the sale of four has stock to move.
        await Save(InvoiceVO.Kinds.Purchase, goods, 10, 4);
        var sale = await Save(InvoiceVO.Kinds.Sale, goods, 4, 6);
        global::Data.DAO.RepositoryBase.SessionClear();

        var read = await new InvoiceDAO().GetInvoiceById(sale.Id);
        Assert.Equal(24m, read.TotalGross);
        Assert.Equal(3.6m, read.InvoiceTaxTotal);
        Assert.True(read.IsPost);
        // The store's balance is 10 bought minus 4 sold, which is 6.
        Assert.Equal(6m, await new InvoiceItemMovementDAO().GetItemBalanceBy(goods.Item, goods.Store));
    }

    [Fact]
    public async Task A_scale_barcode_scanned_on_the_arabic_screen_gives_the_row_the_price_it_carries()
    {
        LogIn(await NewUser());
        var goods = await NewGoods();
        // Digits 8 to 12 of the barcode carry the price with two decimals: 01250 is 12.50.
        (goods.Item.EnableBarcodeFormat, goods.Item.PriceDigitStart, goods.Item.PriceDigits, goods.Item.PriceDecimal) = (true, 8, 5, 2);
        // The purchase has no rows yet; the scanned barcode adds its first one.
        var purchase = await NewInvoice(InvoiceVO.Kinds.Purchase, goods);
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // The Arabic culture makes the barcode be read under a culture other than the one the
        // tests usually run in; the finally block puts the old culture back even if the insert
        // throws.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("ar");
        try
        {
            // InsertItemAsync2 writes the new row into the list passed as InvoiceItems, which is
            // the purchase's own list, so the assert below reads it from the purchase.
            await new ItemBE().InsertItemAsync2(new ItemInsertRequest { Invoice = purchase, InvoiceItems = purchase.InvoiceItems, Code = "2001234012505",
                Item = goods.Item, MainStore = goods.Store, TaxDefault = goods.Tax, IsTaxable = true });
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }

        Assert.Equal((goods.Item.Id, 12.50m), (purchase.InvoiceItems[0].Item.Id, purchase.InvoiceItems[0].ItemPrice));
        // An inventory line made from the same barcode keeps that price too.
        var line = await new InventoryBE().CreateInventoryItemBy(null, goods.Item, InventoryVO.Kinds.GRN, goods.Store, 1, 0, null, "2001234012505");
        Assert.Equal(12.50m, line.ItemPrice);
    }

    [Fact]
    public async Task A_commission_item_is_priced_on_the_invoice_less_every_commission_line_at_its_quantity()
    {
        LogIn(await NewUser());
        // The second item is flagged as a commission priced at 10 percent.
        var (goods, commission) = (await NewGoods(), await NewGoods());
        (commission.Item.IsPricePercentage, commission.Item.PricePercentage) = (true, 10);
        var sale = await NewInvoice(InvoiceVO.Kinds.Sale, goods);
        Row(sale, goods, 1, 100);
        // The commission row counts for 2 * 10 = 20 of the invoice's 120.
        Row(sale, commission, 2, 10);

        // The invoice screen adds the commission item once more: 10 % of the 100 that is not commission.
        await new ItemBE().InsertItemAsync2(new ItemInsertRequest { Invoice = sale, InvoiceItems = sale.InvoiceItems, RowHandle = 2,
            Item = commission.Item, MainStore = commission.Store, TaxDefault = commission.Tax, IsTaxable = true });

        // The invoice total of 120 minus the commission row's 20 leaves 100, and 10 % of that is
        // 10; RowHandle 2 is the third row.
        Assert.Equal((commission.Item.Id, 10m), (sale.InvoiceItems[2].Item.Id, sale.InvoiceItems[2].ItemPrice));
    }

    [Fact]
    public async Task A_card_payment_asks_the_terminal_for_a_whole_total_in_minor_units()
    {
        LogIn(await NewUser());
        var goods = await NewGoods();
        var invoice = await NewInvoice(InvoiceVO.Kinds.Sale, goods);
        Row(invoice, goods, 2, 50);
        // The total the invoice screen works out before it takes the payment.
        invoice.InvoiceTotal = invoice.InvoiceItems.Sum(o => o.Total);
        // The terminal on this machine: one line a request, idle before the sale and then the sale complete.
        var terminal = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        terminal.Start();
        var sales = new List<string>();
        using var stop = new CancellationTokenSource();
        // The terminal replies OK to every line except getStatus. The first getStatus gets "No
        // TXN" and every later one a completed transaction, and each startTransaction line is kept
        // so its amount can be checked.
        _ = Task.Run(async () =>
        {
            using var client = await terminal.AcceptTcpClientAsync();
            using var reader = new StreamReader(client.GetStream());
            using var writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
            var statuses = 0;
            // The loop ends when the client closes the stream, or the token stops a pending read
            // once the payment call has returned.
            for (string line; (line = await reader.ReadLineAsync(stop.Token)) != null;)
            {
                if (line.StartsWith("startTransaction")) sales.Add(line);
                await writer.WriteLineAsync(!line.StartsWith("getStatus") ? "OK" : statuses++ == 0 ? "No TXN"
                    : "{\"complete\":true,\"authCode\":\"A1\",\"cardType\":\"VISA\",\"sourceid\":\"7\"}");
            }
        });
        // The payment machine points at the loopback address and carries the listener's port as
        // text in PortName.
        var machine = new global::Data.CommonMethods.PaymentMachine { server = "127.0.0.1", PortName = ((System.Net.IPEndPoint)terminal.LocalEndpoint).Port.ToString(),
            TerminalType = global::Data.CommonMethods.PaymentMachine.TerminalTypes.Ngenius };

        // The invoice is passed by ref, so the method can replace it; the net total is read from
        // the invoice variable afterwards.
        var paid = new FDM.Store.InvoiceFDM().CardPayment_NgeniusTerminal(ref invoice, machine);
        stop.Cancel();
        terminal.Stop();

        // The 115 total works out to 11500 in minor units, 115 * 100, which is the amount the
        // terminal must be asked for.
        Assert.Equal(115m, invoice.InvoiceTotalNet);
        // The first element says whether the payment went through, and the second is shown as the
        // message if it did not.
        Assert.True((bool)paid[0], (string)paid[1]);
        Assert.Contains("\"amount\":\"11500\"", Assert.Single(sales));
    }

    [Fact]
    public async Task The_item_movement_report_lists_the_purchase_in_and_the_sale_out()
    {
        LogIn(await NewUser());
        var goods = await NewGoods();
        var purchase = await Save(InvoiceVO.Kinds.Purchase, goods, 10, 4);
        var sale = await Save(InvoiceVO.Kinds.Sale, goods, 4, 6);

        // The window runs from yesterday to tomorrow, so both invoices saved today fall in it, and
        // the item is the only filter given besides ByInvoice.
        var report = await new InvoiceItemMovementBE().GetItemMovementBy(DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1), null, null, 0, 0, goods.Item,
            "", "", null, null, null, null, null, "", null, null, null, null, null, InvoiceVO.MovementFilters.ByInvoice);
        // Sorting by quantity in, highest first, puts the purchase (10 in) before the sale (0 in),
        // matching the expected order.
        Assert.Equal(new[] { (10m, 0m, purchase.Code), (0m, 4m, sale.Code) },
            report.Select(o => (o.MainQuantityIn, o.MainQuantityOut, o.InvoiceItem.Invoice.Code)).OrderByDescending(o => o.Item1));
    }

    /// <summary>A new sales order of a property of its own, for the item at a price of 6.</summary>
    static async Task<OrderVO> NewOrder(Goods goods, decimal quantity)
    {
        // Each order gets a sales order property of its own.
        var orderProperty = new OrderPropertiesVO { Code = Unique("OP"), LocalName = Unique("Orders "), OrderType = OrderVO.OrderTypes.Sales };
        await new OrderDAO().PersistAsync(orderProperty);
        var order = new OrderVO { Code = Unique("O"), OrderProperty = orderProperty, OrderType = OrderVO.OrderTypes.Sales, AccountClient = goods.Cash,
            Currency = await new CurrencyDAO().GetCurrencyBy(CurrencyVO.Types.Local), OrderItems = new List<OrderItemVO>() };
        order.OrderItems.Add(new OrderItemVO { OrderParent = order, Item = goods.Item, Unit = goods.Unit, Store = goods.Store, Quantity = quantity, MainQuantity = quantity, ItemPrice = 6 });
        return order;
    }

    [Fact]
    public async Task An_order_turned_into_an_invoice_has_its_delivered_and_remaining_quantity_updated()
    {
        LogIn(await NewUser());
        var goods = await NewGoods();
        await Save(InvoiceVO.Kinds.Purchase, goods, 10, 4);
        var order = await NewOrder(goods, 5);
        // OrderBE.Persist stores the order with its single row of 5 at price 6.
        await new OrderBE().Persist(order);
        // The invoice screen imports the order as saved.
        order = await new OrderDAO().GetOrderById(order.Id);
        // The clear leaves the order that was read detached, as the invoice screen would hold it.
        global::Data.DAO.RepositoryBase.SessionClear();

        var invoice = await NewInvoice(InvoiceVO.Kinds.Sale, goods);
        invoice.InvoiceProperty.OrderImportType = InvoicePropertiesVO.OrderImportTypes.Manual;
        invoice.Orders = new List<OrderVO> { order };
        // The invoice screen adds the order's item, three of the five ordered.
        await new InvoiceBE().InsertItem(new global::Data.Services.Inventory.InventoryRequestInsertItem { Model = invoice, ItemList = { goods.Item },
            ItemQuantity = 3, IsConvertFromOrder = true, MainStore = goods.Store, TaxDefault = goods.Tax, IsTaxable = true });
        // Totals is applied as the screen would: 3 at 6 is 18 net plus 2.7 tax.
        var row = Totals(invoice, invoice.InvoiceItems[0]);
        Assert.Equal((order.OrderItems[0], goods.Unit.Id, goods.Store.Id, 6m, 15m), (row.OrderItemSource, row.Unit.Id, row.Store.Id, row.ItemPrice, row.PercentageTax));
        await new InvoiceBE().Persist(invoice);
        global::Data.DAO.RepositoryBase.SessionClear();

        var orderItem = (await new OrderDAO().GetOrderById(order.Id)).OrderItems.Single();
        Assert.Equal(3m, orderItem.QuantityDelivered);
        // Of the 5 ordered, 3 went out on the invoice, so 2 are left.
        Assert.Equal(2m, orderItem.QuantityLeft);
        // The order report asked for no currency lists the row delivered against the order.
        var report = await new InvoiceBE().GetInvoiceOrderReport(DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1), new List<Guid>(), null, null, null, null, null, null, null,
            "", "", "", "", new List<Guid>(), null, null, null);
        Assert.Contains(report, r => r.Invoice.Id == invoice.Id);
    }

    [Fact]
    public async Task An_item_added_again_on_an_invoice_that_collects_quantities_adds_one_to_its_row()
    {
        LogIn(await NewUser());
        var goods = await NewGoods();
        var invoice = await NewInvoice(InvoiceVO.Kinds.Purchase, goods);
        // With IsQuantityCollect on, an item that is already on the invoice is added to its
        // existing row and not put on a row of its own.
        invoice.InvoiceProperty.IsQuantityCollect = true;

        // The item is inserted twice, at row handles 0 and 1, and the second insert is expected to
        // add one to the first row.
        for (int row = 0; row < 2; row++)
            await new InvoiceBE().InsertItem(new global::Data.Services.Inventory.InventoryRequestInsertItem { Model = invoice, ItemList = { goods.Item },
                ItemQuantity = 1, RowHandle = row, MainStore = goods.Store, TaxDefault = goods.Tax, IsTaxable = true });

        // Rows without an item are skipped, so exactly one row may carry the item, and its
        // quantity must be 2.
        Assert.Equal(2m, invoice.InvoiceItems.Single(o => o.Item != null).Quantity);
    }

    [Fact]
    public async Task A_transfer_of_an_ordered_item_edited_and_saved_again_counts_its_new_quantity_as_delivered_and_marks_the_order_executed_once_all_is_delivered()
    {
        LogIn(await NewUser());
        var goods = await NewGoods();
        // The purchase gives the source store ten in stock, enough for the whole order.
        await Save(InvoiceVO.Kinds.Purchase, goods, 10, 4);
        var order = await NewOrder(goods, 10);
        await new OrderBE().Persist(order);
        var storeTo = new StoreVO { Code = Unique("S"), LocalName = Unique("Store "), Kind = StoreVO.Kinds.Store, Type = StoreVO.NodeTypes.Leaf };
        await new StoreDAO().PersistAsync(storeTo);
        global::Data.DAO.RepositoryBase.SessionClear();
        // The order request, read on the session the transfer is saved on.
        order = await new OrderDAO().GetOrderById(order.Id);

        // The new transfer is made for the goods' store; both stores are then set on it and on its
        // row.
        var transfer = await new StockTransferBE().GetNewStockTransfer(goods.Store, null);
        (transfer.StoreFrom, transfer.StoreTo) = (goods.Store, storeTo);
        // RequestItemSource ties the row to the order's row, which is how the transfer is expected
        // to count as delivery against the order.
        transfer.TransferItems.Insert(0, new global::Data.VO.Store.StockTransfer.StockTransferItemVO { Item = goods.Item, Unit = goods.Unit, Quantity = 4, ItemPrice = 4,
            StoreFrom = goods.Store, StoreTo = storeTo, RequestItemSource = order.OrderItems[0] });
        await new StockTransferBE().Persist(transfer);
        global::Data.DAO.RepositoryBase.SessionClear();
        Assert.Equal(4m, (await new OrderDAO().GetOrderById(order.Id)).OrderItems.Single().QuantityDelivered);
        global::Data.DAO.RepositoryBase.SessionClear();

        // The transfer is read again on the session, its row given a new quantity and saved.
        async Task Resave(decimal quantity)
        {
            // Resave reads the stored transfer afresh, changes the quantity of its only row and
            // saves it, then clears the session.
            var saved = await new global::Data.DAO.Store.StockTransfer.StockTransferDAO().GetById(transfer.Id);
            saved.TransferItems.Single().Quantity = quantity;
            await new StockTransferBE().Persist(saved);
            global::Data.DAO.RepositoryBase.SessionClear();
        }
        await Resave(6);
        // The new quantity replaces the earlier 4: delivered is 6, not 4 + 6 = 10.
        Assert.Equal(6m, (await new OrderDAO().GetOrderById(order.Id)).OrderItems.Single().QuantityDelivered);
        global::Data.DAO.RepositoryBase.SessionClear();

        // Delivering all ten marks the order executed.
        await Resave(10);
        var done = await new OrderDAO().GetOrderById(order.Id);
        // All 10 of the 10 ordered are now delivered, so the order's status is expected to be
        // Executed.
        Assert.Equal((10m, OrderVO.Statuses.Executed), (done.OrderItems.Single().QuantityDelivered, done.Status));
    }

    [Fact]
    public async Task A_new_order_property_takes_the_next_number_and_the_last_one_keeps_its_own()
    {
        LogIn(await NewUser());
        // The last property is given a number 10 above the current highest, so the next number is
        // known to be its number plus 1.
        var last = new OrderPropertiesVO { Code = Unique("OP"), LocalName = Unique("Orders "), OrderType = OrderVO.OrderTypes.Sales,
            IdNumber = await new OrderPropertiesDAO().getLastIdNumber() + 10 };
        await new OrderDAO().PersistAsync(last);
        global::Data.DAO.RepositoryBase.SessionClear();

        // GetNew is expected to assign the next IdNumber.
        var property = await new OrderPropertiesBE().GetNew();
        (property.LocalName, property.EnglishName) = (Unique("Orders "), Unique("Orders "));
        await new OrderPropertiesBE().Persist(property);
        global::Data.DAO.RepositoryBase.SessionClear();

        Assert.Equal(last.IdNumber, (await new OrderPropertiesDAO().GetById(last.Id)).IdNumber);
        // The new property takes last + 1 both as its IdNumber and, written as text, as its code.
        Assert.Equal((last.IdNumber + 1, (last.IdNumber + 1).ToString()), (property.IdNumber, property.Code));
    }

    [Fact]
    public async Task A_photographed_shopping_list_line_is_read_by_the_OCR_service_and_linked_to_its_item()
    {
        LogIn(await NewUser());
        var goods = await NewGoods();
        var settings = new global::Data.DAO.Settings.AISettingDAO();
        // The existing AI setting is reused if there is one, otherwise a new one is made, and
        // MergeAsync stores either.
        var setting = await settings.GetAISetting() ?? new global::Data.VO.Settings.AISettingVO();
        setting.OCRAddress = await OcrStandIn();
        await settings.MergeAsync(setting);
        // The stand-in reads the photo's text.
        var photo = System.Text.Encoding.UTF8.GetBytes($"Barcode: {goods.Item.Code}\nItem Name: {goods.Item.LocalName}\nPrice: 2.5\nQuantity: 3");

        // ScanAndAddItem sends the photo to the OCR address in the settings and returns the line
        // it built, or null.
        var line = await new FDM.Store.ShoppingListFDM().ScanAndAddItem(photo);
        Assert.NotNull(line);
        // The line is linked to the item whose code the text gives as its barcode, and it takes
        // quantity 3 from the text.
        Assert.Equal((goods.Item.Id, goods.Item.Code, 3m), (line.LinkedItem.Id, line.ScannedBarcode, line.Quantity));
    }

    /// <summary>
    /// The OCR address is kept once the service has answered, so later calls in the same process
    /// reuse the running service.
    /// </summary>
    static string ocrAddress;

    /// <summary>The OCR service's stand-in (stubs/MistralOcr), started once in this process on a free 127.0.0.1 port.</summary>
    static async Task<string> OcrStandIn()
    {
        if (ocrAddress != null)
            return ocrAddress;
        // A listener on port 0 gets a free port from the system, then is stopped so the service
        // can bind that port.
        var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        var address = $"http://127.0.0.1:{((System.Net.IPEndPoint)probe.LocalEndpoint).Port}";
        probe.Stop();
        // The service's assembly is loaded by name and its entry point is called with the address
        // as its only argument.
        var main = System.Reflection.Assembly.Load("MistralOcr").EntryPoint;
        // The entry point runs on a background task, so the polling below can go on while the
        // service starts.
        _ = Task.Run(() => main.Invoke(null, new object[] { new[] { address } }));
        using var client = new HttpClient();
        // The address is polled up to 100 times, 100 ms apart, about ten seconds in all. Any HTTP
        // response counts as started, while HttpRequestException means nothing is listening yet.
        for (int i = 0; i < 100 && ocrAddress == null; i++)
            try { await client.GetAsync(address); ocrAddress = address; }
            catch (HttpRequestException) { await Task.Delay(100); }
        return address;
    }

    [Fact]
    public async Task A_sheet_of_rows_with_no_invoice_code_hands_its_items_to_the_form_even_where_a_unit_code_is_unknown()
    {
        LogIn(await NewUser());
        var goods = await NewGoods();
        // Every cell is text; the columns are the ones the import reads for a sheet without
        // invoice headers.
        var sheet = new System.Data.DataTable();
        foreach (var column in new[] { "invoiceCode", "StoreCode", "CostCenterCode", "ItemCode", "TaxCode", "clientCode", "UnitCode", "ItemQuantity", "ItemPrice",
            "ItemExpiryDateIn", "PercentageTax", "TaxAmount", "Discount", "RowNote", "Reference" })
            sheet.Columns.Add(column);
        // The first row's tax amount is 2 * 5 * 15 % = 1.5. Its unit code "1" matches no unit made
        // by NewGoods, whose codes start at 100,000.
        sheet.Rows.Add("", goods.Store.Code, "", goods.Item.Code, goods.Tax.Code, "", "1", "2", "5", "", "15", "1.5", "", "", "");
        // A row whose tax amount cell is left empty.
        sheet.Rows.Add("", goods.Store.Code, "", goods.Item.Code, goods.Tax.Code, "", "1", "3", "5", "", "15", "", "", "", "");
        var form = new global::Data.CommonMethods.ExcelRecordMessages();

        // With no invoice code in any row, the import hands the rows to the form's list and
        // returns a message instead of saving an invoice.
        var message = await new InvoiceBE().ImportFullInvoice(sheet, await NewInvoice(InvoiceVO.Kinds.Sale, goods), form);
        Assert.Equal("Invoice item list with 2 items has been added to the form.", message);
        // The rows come back in sheet order, with quantities 2 and 3.
        Assert.Equal(new[] { (goods.Item.Id, 2m), (goods.Item.Id, 3m) }, ((IList<InvoiceItemVO>)form.List).Select(o => (o.Item.Id, o.Quantity)));
    }

    [Fact]
    public async Task A_sheet_of_sales_saves_each_invoice_with_the_customer_of_its_client_code()
    {
        LogIn(await NewUser());
        var goods = await NewGoods();
        await Save(InvoiceVO.Kinds.Purchase, goods, 10, 4);
        // The customer has an account of its own, which is stored before the customer in the list
        // below.
        var customer = new CustomerSupplierVO { Code = Unique("C"), LocalName = Unique("Client "), Kind = CustomerSupplierVO.Kinds.Customer, Account = await NewAccount("Client") };
        await new CustomerSupplierDAO().PersistList(new global::Data.EntityBase[] { customer.Account, customer });
        var sale = await NewInvoice(InvoiceVO.Kinds.Sale, goods);
        (sale.InvoiceProperty.AccountDebit, sale.InvoiceProperty.AccountCredit) = (goods.Cash, goods.Trade);
        var sheet = new System.Data.DataTable();
        foreach (var column in new[] { "invoiceCode", "InvoiceType", "InvoiceDate", "BookNumber", "SpecialNumber", "Note", "Document", "clientCode", "clientName", "StoreCode",
            "CostCenterCode", "ItemCode", "TaxCode", "UnitCode", "ItemQuantity", "ItemPrice", "ItemExpiryDateIn", "PercentageTax", "TaxAmount", "Discount", "RowNote", "Reference" })
            sheet.Columns.Add(column);
        // A sales order: the import works out no row totals, and only an order is saved without them.
        sheet.Rows.Add(Unique("INV"), "SalesOrder", DateTime.Today.ToString("s"), "", "", "", "", customer.Code, "", goods.Store.Code,
            "", goods.Item.Code, goods.Tax.Code, goods.Unit.Code.ToString(), "2", "6", "", "15", "", "", "", "");

        // The import saves the invoice under the sale's property, which is how it is found again
        // below.
        await new InvoiceBE().ImportFullInvoice(sheet, sale, new global::Data.CommonMethods.ExcelRecordMessages());
        global::Data.DAO.RepositoryBase.SessionClear();

        // Each call to NewInvoice makes a new property, so the invoice found by this one is the
        // imported one, and its customer is the one whose code the row gave.
        Assert.Equal(customer.Id, (await new InvoiceDAO().GetInvoiceByProperty(sale.InvoiceProperty.Id)).CustomerSupplier?.Id);
    }

    [Fact]
    public async Task A_credit_sale_given_another_customer_moves_the_receipts_paying_it_to_that_customer()
    {
        LogIn(await NewUser());
        var goods = await NewGoods();
        await Save(InvoiceVO.Kinds.Purchase, goods, 10, 4);
        var customers = new List<CustomerSupplierVO>();
        // Two customers are made, each with a receivable account of its own; the second is the one
        // the sale is moved to later.
        foreach (var name in new[] { "Client ", "Other client " })
        {
            var customer = new CustomerSupplierVO { Code = Unique("C"), LocalName = Unique(name), Kind = CustomerSupplierVO.Kinds.Customer, Account = await NewAccount(name) };
            customer.Account.AccountType = AccountVO.AccountTypes.AccountsReceivable;
            await new CustomerSupplierDAO().PersistList(new global::Data.EntityBase[] { customer.Account, customer });
            customers.Add(customer);
        }
        var sale = await NewInvoice(InvoiceVO.Kinds.Sale, goods);
        (sale.Type, sale.CustomerSupplier, sale.AccountDebit) = (InvoiceVO.InvoiceTypes.Credit, customers[0], customers[0].Account);
        Row(sale, goods, 4, 6);
        (sale.CashPaid, sale.CustomerCashTaken) = (0, 0);
        await new InvoiceBE().Persist(sale);
        global::Data.DAO.RepositoryBase.SessionClear();
        var receipt = await AccountsBusinessTests.NewVoucher(VoucherVO.VoucherKinds.Receipt, (customers[0].Account, -20));
        (receipt.VoucherItems.Last().CustomerSupplier, receipt.OppositeAccount, receipt.DiscountAccount) = (customers[0], goods.Cash, await NewAccount("Discount"));
        var vouchers = new FDM.Accounts.VoucherFDM();
        // The receipt's invoice list is built from the first customer's open invoices, and this
        // sale is expected to be the only one.
        receipt.InvoiceVouchers = await vouchers.GetInvoiceVouchersBy(receipt.Id, customers[0].Account, customers[0], VoucherVO.VoucherKinds.Receipt, null);
        // 20 of the sale's 27.6 is paid on this receipt.
        receipt.InvoiceVouchers.Single().AmountPaid = 20;
        await vouchers.Persist(receipt);
        global::Data.DAO.RepositoryBase.SessionClear();
        // A voucher listing a thousand other invoices before the sale reads the sale's earlier payment from the second batch of ids.
        var listed = new VoucherVO { InvoiceVouchers = Enumerable.Range(0, 1000).Select(_ => new InvoiceVoucherVO { Invoice = new InvoiceVO { Id = Guid.NewGuid() } })
            .Append(new InvoiceVoucherVO { Invoice = sale }).ToList() };
        // The call works out the amount already paid on each listed invoice; for the sale it
        // should find the 20 from the receipt.
        await new InvoiceVoucherBE().getAmountPaid_ReturnTotalNetBy(listed);
        Assert.Equal(20m, listed.InvoiceVouchers.Last().AmountPrevious);

        var saved = await new InvoiceDAO().GetInvoiceById(sale.Id);
        saved.CustomerSupplier = customers[1];
        // The call is expected to move the lines of the vouchers paying this invoice to the new
        // customer and that customer's account.
        await new InvoiceBE().InvoiceVouchers_SetCustomerAccount(saved);
        global::Data.DAO.RepositoryBase.SessionClear();

        // The sale has one receipt, and that receipt has one line, now expected to belong to the
        // second customer.
        var line = (await new InvoiceDAO().GetInvoiceById(sale.Id)).InvoiceVouchers.Single().Voucher.VoucherItems.Single();
        Assert.Equal((customers[1].Account.Id, customers[1].Id), (line.Account.Id, line.CustomerSupplier.Id));
    }

    [Fact]
    public async Task A_new_invoice_whose_signed_copy_lies_in_the_users_files_folder_gets_it_attached()
    {
        var user = await NewUser();
        // A fresh temporary folder, so no file from another run is found there.
        user.FilesPath = Directory.CreateTempSubdirectory().FullName;
        LogIn(user);
        var goods = await NewGoods();
        await Save(InvoiceVO.Kinds.Purchase, goods, 10, 4);
        var sale = await NewInvoice(InvoiceVO.Kinds.Sale, goods);
        Row(sale, goods, 4, 6);
        sale.UserEdited = user;
        // The file name is asked for before saving, so the file can be put where the save will
        // look for it.
        var name = await new InvoiceBE().getFileNameForAttachment(sale);
        // The signed copy, put beforehand in the user's files folder under the name the invoice gives it.
        File.WriteAllText(user.FilesPath + "\\" + name, "signed");

        // Saving the new invoice is expected to pick the file up from the folder and attach it.
        await new InvoiceBE().Persist(sale);
        global::Data.DAO.RepositoryBase.SessionClear();

        // The invoice's files are read by its id; exactly one is expected, under the same name.
        Assert.Equal(name, (await new global::Data.DAO.Commons.FileDAO().GetFiles(sale.Id)).Single().LocalName);
    }

    [Fact]
    public async Task An_invoice_with_no_items_is_refused()
    {
        LogIn(await NewUser());
        // The invoice has no rows at all.
        var sale = await NewInvoice(InvoiceVO.Kinds.Sale, await NewGoods());

        var error = await Assert.ThrowsAsync<BEException>(() => new InvoiceBE().Persist(sale));
        Assert.Equal((int)BEException.MessageNumber.NoItemInserted, error.HResult);
        // The exception carries both the message number, as its HResult, and the text shown to the
        // user.
        Assert.Equal("Please insert an item at least", error.DetailMessage);
    }

    [Fact]
    public async Task An_order_with_a_row_of_no_quantity_is_refused()
    {
        LogIn(await NewUser());
        // The order's only row has quantity 0.
        var order = await NewOrder(await NewGoods(), 0);

        var error = await Assert.ThrowsAsync<BEException>(() => new OrderBE().Persist(order));
        Assert.Equal((int)BEException.MessageNumber.FieldIsNull, error.HResult);
        // The message names the field, then a line break, then the text.
        Assert.Equal("Quantity\nPlease do not leave this Field Null", error.Message);
    }
}
