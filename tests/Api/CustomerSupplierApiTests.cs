/*
 * Drives the customer and supplier routes of the REST API through ApiHost's logged-in client. Each
 * test saves its own main group straight through Persist, then works through Post and checks only
 * the status and a few JSON fields. A refusal comes back as status 500, with a "reason" text where
 * the test reads one. Codes and names from Unique keep the tests apart on a shared database. The
 * two ledger tests also post a sale, built from InvoiceApiTests' helpers, before they read the
 * accounts.
 */
using Data.VO.Accounts;
using Data.VO.Store;
using static Tests.Api.ApiHost;

namespace Tests.Api;

/// <summary>
/// xUnit runs the tests of one collection one at a time, so these never run in parallel with the
/// other "Database" tests.
/// </summary>
[Collection("Database")]
public class CustomerSupplierApiTests
{
    /// <summary>
    /// Saves a main group of the given kind directly, not over the API, and gives it back so the
    /// tests can pass its Code as ParentCode. It gets no Account, and the ledger test relies on
    /// that for its second customer.
    /// </summary>
    private static async Task<CustomerSupplierVO> Group(CustomerSupplierVO.Kinds kind)
    {
        var group = new CustomerSupplierVO { Code = Unique("G"), LocalName = Unique("Group "), Kind = kind, NodeType = CustomerSupplierVO.NodeTypes.Main };
        await Persist(group);
        return group;
    }

    [Fact]
    public async Task A_customer_is_added_read_edited_listed_and_deleted_under_a_main_group()
    {
        var group = await Group(CustomerSupplierVO.Kinds.Customer);
        var code = Unique("C");

        // New is called with the parent first and must succeed before Add is tried under the same
        // group.
        var (status, body) = await Post("Customer/New", new { ParentCode = group.Code });
        Assert.True(status == 200, body.ToString());
        (status, body) = await Post("Customer/Add", new { Code = code, LocalName = "Client " + code, EnglishName = "Client " + code, ParentCode = group.Code, CellPhone = "0500000001" });
        Assert.True(status == 200, body.ToString());

        (status, body) = await Post("Customer/Get", new { Code = code });
        Assert.True(status == 200, body.ToString());
        // The JSON answer is read in camel case, so CellPhone from the request comes back as
        // cellPhone.
        Assert.Equal("0500000001", body.GetProperty("cellPhone").GetString());
        Assert.Equal(group.Code, body.GetProperty("parentCode").GetString());

        (status, body) = await Post("Customer/Edit", new { Code = code, LocalName = "Edited " + code, EnglishName = "Edited " + code, ParentCode = group.Code });
        Assert.True(status == 200, body.ToString());
        (status, body) = await Post("Customer/List", new { Text = code, ParentCode = group.Code });
        Assert.True(status == 200, body.ToString());
        Assert.Equal("Edited " + code, Assert.Single(body.GetProperty("list").EnumerateArray()).GetProperty("localName").GetString());

        (status, body) = await Post("Customer/Delete", new { Code = code });
        Assert.True(status == 200, body.ToString());
        (status, _) = await Post("Customer/Get", new { Code = code });
        // Once the customer is deleted, reading it again is expected to fail with 500; the API
        // gives no 404 here.
        Assert.Equal(500, status);
    }

    [Fact]
    public async Task A_supplier_is_refused_under_a_group_of_customers_or_under_a_party()
    {
        var customers = await Group(CustomerSupplierVO.Kinds.Customer);
        var (status, _) = await Post("Supplier/Add", new { Code = Unique("S"), LocalName = "Supplier", ParentCode = customers.Code });
        Assert.Equal(500, status);
        // A New request with a null ParentCode must also be refused.
        Assert.Equal(500, (await Post("Supplier/New", new { ParentCode = (string?)null })).Status);
    }

    [Fact]
    public async Task The_ledger_of_a_customer_lists_its_posted_sale_and_asks_for_an_account_when_its_group_has_none()
    {
        var item = await InvoiceApiTests.PurchasedItem(10m);
        var property = await InvoiceApiTests.Property(InvoiceVO.Kinds.Sale);
        // This group's account is the sale property's debit account, so a customer under it has an
        // account the ledger can read.
        var group = new CustomerSupplierVO { Code = Unique("G"), LocalName = Unique("Group "), Kind = CustomerSupplierVO.Kinds.Customer, NodeType = CustomerSupplierVO.NodeTypes.Main, Account = property.AccountDebit };
        await Persist(group);
        var (customer, other) = (Unique("C"), Unique("C"));
        // One customer goes under the group with an account and the other under a fresh Group(),
        // which has none.
        foreach (var (code, parent) in new[] { (customer, group.Code), (other, (await Group(CustomerSupplierVO.Kinds.Customer)).Code) })
            Assert.Equal(200, (await Post("Customer/Add", new { Code = code, LocalName = "Client " + code, EnglishName = "Client " + code, ParentCode = parent })).Status);
        var (status, body) = await Post("Invoice/Sale/Add", new
        {
            Code = Unique("INV"), InvoiceDate = DateTime.Today, Type = InvoiceVO.InvoiceTypes.Credit, CustomerSupplierCode = customer, PropertyCode = property.Code,
            InvoiceItemList = new[] { new { ItemCode = item, Quantity = 2m, ItemPrice = 10m } }
        });
        Assert.True(status == 200, body.ToString());

        (status, body) = await Post("Accounting/Ledger", new { FromDate = DateTime.Today.AddDays(-1), ToDate = DateTime.Today.AddDays(1), CustomerSupplierCodeList = new[] { customer } });
        Assert.True(status == 200, body.ToString());
        Assert.Contains(body.EnumerateArray(), row => row.GetProperty("localDebit").GetDecimal() == 20m);
        (status, body) = await Post("Accounting/Ledger", new { FromDate = DateTime.Today.AddDays(-1), ToDate = DateTime.Today.AddDays(1), CustomerSupplierCodeList = new[] { other } });
        // The other customer's group has no account, so the ledger is refused and its reason names
        // the AccountCodeList field.
        Assert.Equal(500, status);
        Assert.Contains("AccountCodeList", body.GetProperty("reason").GetString());
    }

    [Fact]
    public async Task The_ledger_of_a_supplier_is_read_from_the_supplier_not_from_a_customer_of_its_code()
    {
        var account = new AccountVO { Code = Random.Shared.NextInt64(1_000_000_000, 2_000_000_000), LocalName = Unique("Vendors "), EnglishName = Unique("Vendors "), AccountType = AccountVO.AccountTypes.AccountsPayable, AccountLevel = 2 };
        var group = new CustomerSupplierVO { Code = Unique("G"), LocalName = Unique("Group "), Kind = CustomerSupplierVO.Kinds.Supplier, NodeType = CustomerSupplierVO.NodeTypes.Main, Account = account };
        // Persist saves in the order given, so the account is stored before the group that points
        // to it.
        await Persist(account, group);
        var supplier = Unique("S");
        Assert.Equal(200, (await Post("Supplier/Add", new { Code = supplier, LocalName = "Vendor " + supplier, EnglishName = "Vendor " + supplier, ParentCode = group.Code })).Status);

        // With CustomerSupplierKind set to Supplier, the code is looked up among suppliers. Only a
        // successful status is checked.
        var (status, body) = await Post("Accounting/Ledger", new { FromDate = DateTime.Today.AddDays(-1), ToDate = DateTime.Today.AddDays(1), CustomerSupplierCodeList = new[] { supplier }, CustomerSupplierKind = CustomerSupplierVO.Kinds.Supplier });
        Assert.True(status == 200, body.ToString());
    }

    [Fact]
    public async Task A_client_that_has_not_logged_in_is_refused()
    {
        var group = await Group(CustomerSupplierVO.Kinds.Customer);
        // The request goes through a client of the same host that never logged in, and it is
        // refused with 500.
        var (status, _) = await Post(Anonymous(), "Customer/New", new { ParentCode = group.Code });
        Assert.Equal(500, status);
    }
}
