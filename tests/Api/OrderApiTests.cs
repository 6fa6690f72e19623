/*
 * Drives the order endpoints of the API host against the shared database. Each test saves its own
 * uniquely coded records with Persist, then sends Post calls and checks the status codes and JSON
 * answers. The first test takes a sale order through New, RowDetails, Add, Get, Edit, both list
 * routes and Delete. It carries the row id from Get into Edit. The second test checks the totals
 * of an order that falls back on the first-start default property. The third expects a refusal
 * that names ItemCode.
 */
using Data.DAO.Accounts;
using Data.VO.Accounts;
using Data.VO.Store;
using static Tests.Api.ApiHost;

namespace Tests.Api;

/// <summary>
/// Shares the Database collection with the other API and business test classes, so xUnit runs them
/// one after another against one database.
/// </summary>
[Collection("Database")]
public class OrderApiTests
{
    /// <summary>An order property of the type with its client account and currency, the default of the single-item kind (the one that prices rows).</summary>
    private static async Task<OrderPropertiesVO> Property(OrderVO.OrderTypes type)
    {
        // The code is drawn at random between 1,000,000,000 and 2,000,000,000 so that reruns on
        // the same database seldom reuse a code.
        var client = new AccountVO { Code = Random.Shared.NextInt64(1_000_000_000, 2_000_000_000), LocalName = Unique("Clients "), EnglishName = Unique("Clients "), AccountLevel = 2 };
        // The currency is the existing Local one, looked up rather than created.
        var property = new OrderPropertiesVO
        {
            Code = Unique("OP"), LocalName = Unique("Orders "), IdNumber = Random.Shared.Next(1_000_000, int.MaxValue), OrderType = type,
            OrderKind = OrderVO.Kinds.Individual, IsDefault = 1, AccountClient = client,
            Currency = await new CurrencyDAO().GetCurrencyBy(CurrencyVO.Types.Local)
        };
        // Saves the client account together with the property that points to it.
        await Persist(client, property);
        return property;
    }

    [Fact]
    public async Task A_sale_order_of_one_item_is_added_read_edited_found_and_deleted()
    {
        // Item answers the code of a newly saved item, which is sent below as ItemCode.
        var item = await InvoiceApiTests.Item();
        await InvoiceApiTests.Property(InvoiceVO.Kinds.Sale);
        var property = await Property(OrderVO.OrderTypes.Sale);
        var customer = new CustomerSupplierVO { Code = Unique("C"), LocalName = Unique("Client "), Kind = CustomerSupplierVO.Kinds.Customer };
        await Persist(customer);
        var code = Unique("ORD");

        // Only the status is checked: New must accept the property created above.
        var (status, body) = await Post("Order/Sale/New", new { PropertyCode = property.Code });
        Assert.True(status == 200, body.ToString());
        (status, body) = await Post("Order/RowDetails", new { ItemCode = item, CustomerSupplierCode = customer.Code, Quantity = 2, Type = (int)OrderVO.OrderTypes.Sale });
        Assert.True(status == 200, body.ToString());
        // RowDetails answers a row built from the item code and quantity, so quantity 2 comes back
        // as 2m and the item code appears under item.code.
        Assert.Equal(2m, body.GetProperty("quantity").GetDecimal());
        Assert.Equal(item, body.GetProperty("item").GetProperty("code").GetString());

        (status, body) = await Post("Order/Sale/Add", new
        {
            Code = code, OrderDate = DateTime.Today, CustomerSupplierCode = customer.Code, PropertyCode = property.Code,
            OrderItems = new[] { new { ItemCode = item, Quantity = 2m, ItemPrice = 10m } }
        });
        Assert.True(status == 200, body.ToString());
        (status, body) = await Post("Order/Sale/Get", new { Code = code, PropertyCode = property.Code });
        Assert.True(status == 200, body.ToString());
        // Get must answer exactly the one row Add sent, and its id is reused so that Edit
        // addresses that row.
        var row = Assert.Single(body.GetProperty("orderItems").EnumerateArray());

        (status, body) = await Post("Order/Sale/Edit", new
        {
            Code = code, OrderDate = DateTime.Today, CustomerSupplierCode = customer.Code, PropertyCode = property.Code,
            OrderItems = new[] { new { Id = row.GetProperty("id").GetGuid(), ItemCode = item, Quantity = 5m, ItemPrice = 10m } }
        });
        Assert.True(status == 200, body.ToString());
        (status, body) = await Post("Order/Sale/Get", new { Code = code, PropertyCode = property.Code });
        // After Edit the order still has a single row, now with quantity 5 instead of 2.
        Assert.Equal(5m, Assert.Single(body.GetProperty("orderItems").EnumerateArray()).GetProperty("quantity").GetDecimal());

        // Both routes get a window from yesterday to tomorrow around today's order date, and each
        // must list the new code.
        foreach (var route in new[] { "Order/Search", "Order/Sale/List" })
        {
            (status, body) = await Post(route, new { FromDate = DateTime.Today.AddDays(-1), ToDate = DateTime.Today.AddDays(1), PageSize = -1 });
            Assert.True(status == 200, route + body);
            Assert.Contains(body.GetProperty("list").EnumerateArray(), o => o.GetProperty("code").GetString() == code);
        }
        (status, body) = await Post("Order/Sale/Delete", new { Code = code, PropertyCode = property.Code });
        // Delete is checked only by its status.
        Assert.True(status == 200, body.ToString());
    }

    /// <summary>A sale order made and read without a property takes the default one of the order kind that the web program's
    /// first start makes (SetupFDM.DefaultsPersist, which the API host does not run); its gross, tax and net totals follow its
    /// two rows (114 + 17.1 tax and 25 + 3.75 tax at the default 15 %) in what Add and Get answer and in the lists.</summary>
    [Fact]
    public async Task A_sale_order_without_a_property_takes_the_first_starts_one_and_answers_its_totals()
    {
        // Reads ApiHost's Client only for the effect of evaluating it, before the session and
        // defaults below are set up.
        _ = Client;
        // The first start runs once an administrator is saved.
        await Tests.Business.BusinessSession.NewUser();
        await new FDM.Commons.SetupFDM().DefaultsPersist();
        // Two separate items, so the order has two rows with their own prices.
        var (first, second) = (await InvoiceApiTests.Item(), await InvoiceApiTests.Item());
        var customer = new CustomerSupplierVO { Code = Unique("C"), LocalName = Unique("Client "), Kind = CustomerSupplierVO.Kinds.Customer };
        await Persist(customer);
        var code = Unique("ORD");

        // New is called with no PropertyCode at all.
        var (status, body) = await Post("Order/Sale/New", new { });
        Assert.True(status == 200, body.ToString());
        (status, body) = await Post("Order/Sale/Add", new
        {
            Code = code, OrderDate = DateTime.Today, CustomerSupplierCode = customer.Code,
            OrderItems = new[] { new { ItemCode = first, Quantity = 2m, ItemPrice = 57m }, new { ItemCode = second, Quantity = 2m, ItemPrice = 12.5m } }
        });
        Assert.True(status == 200, body.ToString());
        // Add nests the saved order under model, while Get answers the order itself; both are kept
        // so that every shape is checked the same way.
        var orders = new List<System.Text.Json.JsonElement> { body.GetProperty("model") };
        (status, body) = await Post("Order/Sale/Get", new { Code = code });
        Assert.True(status == 200, body.ToString());
        orders.Add(body);
        foreach (var route in new[] { "Order/Search", "Order/Sale/List" })
        {
            (status, body) = await Post(route, new { FromDate = DateTime.Today.AddDays(-1), ToDate = DateTime.Today.AddDays(1), PageSize = -1 });
            Assert.True(status == 200, route + body);
            // Assert.Single with a predicate also proves that the code appears only once in each
            // list.
            orders.Add(Assert.Single(body.GetProperty("list").EnumerateArray(), o => o.GetProperty("code").GetString() == code));
        }
        // Gross 114 + 25 = 139; tax 17.1 + 3.75 = 20.85; net 139 + 20.85 = 159.85, the same in all
        // four answers.
        foreach (var order in orders)
            Assert.Equal((139m, 20.85m, 159.85m), (order.GetProperty("totalGross").GetDecimal(), order.GetProperty("taxAmountTotal").GetDecimal(), order.GetProperty("orderTotalNet").GetDecimal()));
    }

    [Fact]
    public async Task An_order_of_an_unknown_item_is_refused()
    {
        // A purchase property, so the order goes to the Purchase route.
        var property = await Property(OrderVO.OrderTypes.Purchase);
        // A freshly made unique code that no saved item has.
        var (status, body) = await Post("Order/Purchase/Add", new { Code = Unique("ORD"), OrderDate = DateTime.Today, PropertyCode = property.Code, OrderItems = new[] { new { ItemCode = Unique("none"), Quantity = 1m } } });
        // An unknown item makes Add answer 500, and the reason must name the ItemCode field.
        Assert.Equal(500, status);
        Assert.Contains("ItemCode", body.GetProperty("reason").GetString());
    }
}
