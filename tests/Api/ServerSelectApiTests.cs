/*
 * Checks that each ServerSelect lookup route finds a record of its own kind by code. It builds one
 * record per kind, saves them all and adds an item. It then posts each code as Text, expecting 200
 * and the code somewhere in the answer, and expects 404 for an unknown kind.
 */
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Store;
using static Tests.Api.ApiHost;

namespace Tests.Api;

[Collection("Database")]
public class ServerSelectApiTests
{
    /// <summary>
    /// A customer or supplier with a unique code and the given node type.
    /// </summary>
    private static CustomerSupplierVO Party(CustomerSupplierVO.Kinds kind, CustomerSupplierVO.NodeTypes nodeType) =>
        new() { Code = Unique("CS"), LocalName = Unique("Party "), Kind = kind, NodeType = nodeType };

    /// <summary>
    /// An account of the given node type; its long code is drawn at random between 1,000,000,000
    /// and 2,000,000,000.
    /// </summary>
    private static AccountVO Account(AccountVO.NodeTypes type) =>
        new() { Code = Random.Shared.NextInt64(1_000_000_000, 2_000_000_000), LocalName = Unique("Account "), EnglishName = Unique("Account "), Type = type, AccountLevel = 2 };

    [Fact]
    public async Task Every_lookup_kind_finds_a_record_of_its_kind_by_its_code()
    {
        var mainAccount = Account(AccountVO.NodeTypes.Main);
        var subAccount = Account(AccountVO.NodeTypes.Sub);
        var branch = Unique("BR"); // the branch lookup answers with names only
        // A null Code means the record's own string Code property is read by reflection in the
        // Select; accounts have long codes, so those are given as strings.
        var records = new (string Kind, object Record, string Code)[]
        {
            ("CustomerSub", Party(CustomerSupplierVO.Kinds.Customer, CustomerSupplierVO.NodeTypes.Sub), null!),
            ("CustomerMain", Party(CustomerSupplierVO.Kinds.Customer, CustomerSupplierVO.NodeTypes.Main), null!),
            ("SupplierSub", Party(CustomerSupplierVO.Kinds.Supplier, CustomerSupplierVO.NodeTypes.Sub), null!),
            ("SupplierMain", Party(CustomerSupplierVO.Kinds.Supplier, CustomerSupplierVO.NodeTypes.Main), null!),
            ("AccountMain", mainAccount, mainAccount.Code.ToString()),
            ("AccountSub", subAccount, subAccount.Code.ToString()),
            ("AccountMainSub", mainAccount, mainAccount.Code.ToString()),
            ("ItemGroupSub", new StoreVO { Code = Unique("IG"), LocalName = Unique("Group "), Kind = StoreVO.Kinds.ItemGroup, Type = StoreVO.NodeTypes.Leaf }, null!),
            ("StoreSub", new StoreVO { Code = Unique("ST"), LocalName = Unique("Store "), Kind = StoreVO.Kinds.Store }, null!),
            ("Branch", new BranchVO { Code = branch, LocalName = branch, Type = BranchVO.Types.Branch }, null!),
            ("Currency", new CurrencyVO { Code = Unique("CU"), LocalName = Unique("Currency "), Type = CurrencyVO.Types.Other, Price = 2, Number = Random.Shared.Next(1_000_000, int.MaxValue) }, null!),
        }.Select(r => (r.Kind, r.Record, r.Code ?? (string)r.Record.GetType().GetProperty("Code")!.GetValue(r.Record)!)).ToList();
        // The main account serves two lookup kinds, so Distinct saves it once.
        await Persist(records.Select(r => r.Record).Distinct().ToArray());
        // The item is added after the save because Item saves it itself and answers only its code.
        records.Add(("Item", null!, await InvoiceApiTests.Item()));

        foreach (var (kind, _, code) in records)
        {
            var (status, body) = await Post("ServerSelect/" + kind, new { Text = code });
            Assert.True(status == 200, kind + body);
            // The code is searched for in the whole answer text, because answers differ in shape
            // between kinds.
            Assert.Contains(code, body.ToString());
        }
        (var refused, _) = await Post("ServerSelect/NoSuchKind", new { Text = "x" });
        // An unknown lookup kind is refused with 404 rather than 200.
        Assert.Equal(404, refused);
    }
}
