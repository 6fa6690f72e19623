/*
 * Buys 7 of a new item through InvoiceApiTests.PurchasedItem. It then reads that item's movement
 * and its general inventory row over a window from yesterday to tomorrow.
 */
using static Tests.Api.ApiHost;

namespace Tests.Api;

[Collection("Database")]
public class InventoryApiTests
{
    [Fact]
    public async Task A_purchased_item_shows_its_movement_and_its_balance_in_the_general_inventory()
    {
        var item = await InvoiceApiTests.PurchasedItem(7m);
        var dates = new { FromDate = DateTime.Today.AddDays(-1), ToDate = DateTime.Today.AddDays(1) };

        var (status, body) = await Post("Inventory/ItemMovement", new { ItemCode = item, dates.FromDate, dates.ToDate });
        Assert.True(status == 200, body.ToString());
        Assert.Equal(7m, Assert.Single(body.EnumerateArray()).GetProperty("mainQuantityIn").GetDecimal());

        (status, body) = await Post("Inventory/GeneralInventory", new { ItemCodeList = new[] { item }, dates.FromDate, dates.ToDate });
        Assert.True(status == 200, body.ToString());
        Assert.Equal(item, Assert.Single(body.GetProperty("list").EnumerateArray()).GetProperty("item").GetProperty("code").GetString());
        // An item code that does not exist, sent with no dates, must make the general inventory
        // fail with 500.
        Assert.Equal(500, (await Post("Inventory/GeneralInventory", new { ItemCodeList = new[] { Unique("none") } })).Status);
    }
}
