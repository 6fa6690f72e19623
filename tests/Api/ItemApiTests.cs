/*
 * Tests item add, get, edit, list and delete over the REST API, plus item numbering and the
 * refusal of a New request that has no group. ItemGroup builds a fresh group for each test and is
 * public so other test classes can use it. It also makes sure a unit and an item class exist
 * before any item is saved.
 */
using Data.DAO.Store;
using Data.VO.Store;
using static Tests.Api.ApiHost;

namespace Tests.Api;

[Collection("Database")]
public class ItemApiTests
{
    /// <summary>A new item group (a leaf store of kind ItemGroup); a unit and an item class exist for its items.</summary>
    public static async Task<StoreVO> ItemGroup()
    {
        // Starting the client brings up the host, logs it in and runs its Setup, so the
        // ItemAttributeDAO query below uses the session the host connected.
        _ = Client;
        var attributes = new ItemAttributeDAO();
        // A unit and an item class with code 1 are saved only when getFirstUnit finds none of that
        // kind, so later runs reuse the first ones.
        foreach (var kind in new[] { ItemAttributeVO.Kinds.Unit, ItemAttributeVO.Kinds.ItemClass })
            if (await attributes.getFirstUnit(kind) == null)
                await Persist(new ItemAttributeVO { Code = 1, LocalName = kind.ToString(), EnglishName = kind.ToString(), Kind = kind, ConversionRate = 1, StockEffect = true });
        var group = new StoreVO { Code = Unique("IG"), LocalName = Unique("Group "), Kind = StoreVO.Kinds.ItemGroup, Type = StoreVO.NodeTypes.Leaf };
        await Persist(group);
        return group;
    }

    [Fact]
    public async Task An_item_is_added_to_a_group_read_edited_listed_and_deleted()
    {
        var group = await ItemGroup();
        var code = Unique("IT");

        // New needs the group's code. The last test checks that New without it is refused.
        var (status, body) = await Post("Item/New", new { ItemGroupCode = group.Code });
        Assert.True(status == 200, body.ToString());
        (status, body) = await Post("Item/Add", new { Code = code, LocalName = "Tea " + code, EnglishName = "Tea " + code, ItemGroupCode = group.Code, SalePrice = 12.5m });
        Assert.True(status == 200, body.ToString());

        (status, body) = await Post("Item/Get", new { Code = code });
        Assert.True(status == 200, body.ToString());
        Assert.Equal(12.5m, body.GetProperty("salePrice").GetDecimal());
        (status, body) = await Post("Item/Edit", new { Code = code, LocalName = "Green tea " + code, EnglishName = "Green tea " + code, ItemGroupCode = group.Code, SalePrice = 14m });
        Assert.True(status == 200, body.ToString());
        (status, body) = await Post("Item/List", new { GroupCodeList = new[] { group.Code } });
        Assert.True(status == 200, body.ToString());
        var listed = Assert.Single(body.GetProperty("list").EnumerateArray());
        Assert.Equal(14m, listed.GetProperty("salePrice").GetDecimal());

        (status, body) = await Post("Item/Delete", new { Code = code });
        Assert.True(status == 200, body.ToString());
        Assert.Equal(500, (await Post("Item/Get", new { Code = code })).Status);
    }

    [Fact]
    public async Task Items_added_one_after_another_to_a_group_without_a_number_each_get_their_own()
    {
        var group = await ItemGroup();
        var numbers = new List<string>();
        for (var i = 0; i < 3; i++)
        {
            var code = Unique("IT");
            // No Number is sent, so the API makes one up and returns it in model.number.
            var (status, body) = await Post("Item/Add", new { Code = code, LocalName = "Tea " + code, EnglishName = "Tea " + code, ItemGroupCode = group.Code });
            Assert.True(status == 200, body.ToString());
            numbers.Add(body.GetProperty("model").GetProperty("number").GetString()!);
        }
        // The first number is the group's code followed by 0001. For example, group IG1a2b3c4d5e
        // gives IG1a2b3c4d5e0001. Only this first value is pinned down, and the other two must
        // simply differ from it.
        Assert.Equal(group.Code + "0001", numbers[0]);
        Assert.Equal(3, numbers.Distinct().Count());
    }

    [Fact]
    public async Task A_new_item_without_its_group_is_refused()
    {
        var (status, body) = await Post("Item/New", new { });
        Assert.Equal(500, status);
        // The refusal's reason must name the missing ItemGroupCode field.
        Assert.Contains("ItemGroupCode", body.GetProperty("reason").GetString());
    }
}
