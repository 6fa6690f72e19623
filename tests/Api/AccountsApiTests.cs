/*
 * Exercises the accounting endpoints through ApiHost's host. Most calls go through the shared
 * super-administrator client. Each test posts JSON, checks the status and reads fields from the
 * camel-cased answer; a refused or failed call shows as status 500. Numbers come from Random and
 * codes from Unique, so reruns on the same test database do not collide with earlier records.
 * Records that only the endpoints read, such as a voucher property or a currency, are saved
 * straight through Persist rather than through the API.
 */
using Data;
using Data.DAO.Accounts;
using Data.VO.Accounts;
using static Tests.Api.ApiHost;

namespace Tests.Api;

/// <summary>
/// xUnit runs the tests of one collection one at a time, so these do not overlap other tests of the
/// "Database" collection.
/// </summary>
[Collection("Database")]
public class AccountsApiTests
{
    [Fact]
    public async Task A_new_account_is_prepared_and_its_list_is_refused_to_a_client_that_has_not_logged_in()
    {
        var (status, body) = await Post("Account/New");
        Assert.True(status == 200, body.ToString());
        Assert.True(body.GetProperty("number").GetInt64() > 1000);
        // A client that never called User/Login has no session, and the API answers it with 500.
        Assert.Equal(500, (await Post(Anonymous(), "Account/New")).Status);
    }

    [Fact]
    public async Task Accounts_under_a_main_account_are_added_read_edited_posted_and_deleted_by_their_number()
    {
        // Each sub-account number is the main number with one more digit, e.g. main 4000000 gives
        // 40000001, 40000002 and 40000003.
        var main = Random.Shared.NextInt64(1_000_000, 9_000_000);
        var (status, body) = await Post("Account/Add", new { Number = main, LocalName = "Main " + main, EnglishName = "Main " + main, Type = AccountVO.NodeTypes.Main });
        Assert.True(status == 200, body.ToString());
        foreach (var sub in new[] { main * 10 + 1, main * 10 + 2, main * 10 + 3 })
        {
            (status, body) = await Post("Account/Add", new { Number = sub, ParentNumber = main, LocalName = "Sub " + sub, EnglishName = "Sub " + sub, Type = AccountVO.NodeTypes.Sub });
            Assert.True(status == 200, body.ToString());
        }

        (status, body) = await Post("Account/Get", new { Number = main * 10 + 1 });
        Assert.True(status == 200, body.ToString());
        // Reading a sub-account also returns its parent; this confirms that ParentNumber linked it
        // to the main account.
        Assert.Equal(main, body.GetProperty("parent").GetProperty("number").GetInt64());
        (status, body) = await Post("Account/Edit", new { Number = main * 10 + 2, ParentNumber = main, LocalName = "Bank " + main, EnglishName = "Bank " + main });
        Assert.True(status == 200, body.ToString());
        // An entry voucher needs a voucher property of kind EntryVoucher, saved here with the
        // local currency that Setup guarantees.
        var property = new VoucherPropertiesVO { Code = Unique("V"), LocalName = Unique("Vouchers "), EnglishName = Unique("Vouchers "), VoucherKind = VoucherVO.VoucherKinds.EntryVoucher,
            IsPost = true, IdNumber = Random.Shared.Next(1000, int.MaxValue), Currency = await new CurrencyDAO().GetCurrencyBy(CurrencyVO.Types.Local) };
        await Persist(property);
        var voucherCode = Random.Shared.Next(1000, int.MaxValue);
        (status, body) = await Post("Voucher/EntryVoucher/Add", new { PropertyCode = property.Code, Code = voucherCode,
            VoucherItems = new[] { new { AccountNumber = main * 10 + 1, InputDebit = 50m, InputCredit = 0m }, new { AccountNumber = main * 10 + 2, InputDebit = 0m, InputCredit = 50m } } });
        // The voucher balances: 50 debit on the first sub-account and 50 credit on the second.
        Assert.True(status == 200, body.ToString());
        // An edit that sends new lines only (empty Ids) saves each of them once.
        (status, body) = await Post("Voucher/EntryVoucher/Edit", new { PropertyCode = property.Code, Code = voucherCode,
            VoucherItems = new[] { new { AccountNumber = main * 10 + 1, InputDebit = 30m, InputCredit = 0m }, new { AccountNumber = main * 10 + 1, InputDebit = 20m, InputCredit = 0m },
                new { AccountNumber = main * 10 + 2, InputDebit = 0m, InputCredit = 50m } } });
        // The edit replaces the two lines with three that still balance: 30 and 20 debit against
        // 50 credit.
        Assert.True(status == 200, body.ToString());
        (status, body) = await Post("Voucher/EntryVoucher/Get", new { PropertyCode = property.Code, Code = voucherCode });
        Assert.True(status == 200, body.ToString());
        // Sorted debits read back as 0 (the credit line), 20 and 30. A leftover 50 line, or any
        // line saved twice, would fail this check.
        Assert.Equal(new[] { 0m, 20m, 30m }, body.GetProperty("voucherItems").EnumerateArray().Select(x => x.GetProperty("inputDebit").GetDecimal()).Order());

        (status, body) = await Post("Account/Delete", new { Number = main * 10 + 3 });
        Assert.True(status == 200, body.ToString());
        // Once deleted, the account can no longer be read and Get answers 500.
        Assert.Equal(500, (await Post("Account/Get", new { Number = main * 10 + 3 })).Status);
    }

    [Fact]
    public async Task A_cost_centre_is_added_read_edited_listed_and_deleted()
    {
        var (status, body) = await Post("CostCenter/New");
        Assert.True(status == 200, body.ToString());
        var code = Unique("CC");
        (status, body) = await Post("CostCenter/Add", new { Code = code, LocalName = "Site " + code, EnglishName = "Site " + code, City = "Riyadh" });
        Assert.True(status == 200, body.ToString());

        (status, body) = await Post("CostCenter/Get", new { Code = code });
        Assert.True(status == 200, body.ToString());
        Assert.Equal("Riyadh", body.GetProperty("city").GetString());
        (status, body) = await Post("CostCenter/Edit", new { Code = code, LocalName = "Edited " + code, EnglishName = "Edited " + code });
        Assert.True(status == 200, body.ToString());
        (status, body) = await Post("CostCenter/List", new { Text = code });
        Assert.True(status == 200, body.ToString());
        // Filtering the list by the unique code leaves exactly one entry, and it carries the
        // edited name.
        Assert.Equal("Edited " + code, Assert.Single(body.GetProperty("list").EnumerateArray()).GetProperty("localName").GetString());

        (status, body) = await Post("CostCenter/Delete", new { Code = code });
        Assert.True(status == 200, body.ToString());
        // A second delete of the same code finds nothing and answers 500.
        Assert.Equal(500, (await Post("CostCenter/Delete", new { Code = code })).Status);
    }

    [Fact]
    public async Task Currencies_are_read_by_code_listed_and_the_main_and_local_ones_found()
    {
        var code = Unique("X");
        await Persist(new CurrencyVO { Code = code, Number = Random.Shared.Next(1_000_000, int.MaxValue), LocalName = "Dollar " + code, EnglishName = "Dollar " + code, Type = CurrencyVO.Types.Other, Price = 3.75m });

        var (status, body) = await Post("Currency/Get", new { Code = code });
        Assert.True(status == 200, body.ToString());
        Assert.Equal(3.75m, body.GetProperty("price").GetDecimal());
        (status, body) = await Post("Currency/List", new { Text = code });
        Assert.True(status == 200, body.ToString());
        // Currency/List answers with a bare array, unlike CostCenter/List, whose entries sit under
        // "list".
        Assert.Equal(code, Assert.Single(body.EnumerateArray()).GetProperty("code").GetString());
        // Main and Local are GET routes. Setup saved a currency of each type, so each call finds
        // one, and its JSON gives the type as the enum's number.
        foreach (var (route, type) in new[] { ("Currency/Main", CurrencyVO.Types.Main), ("Currency/Local", CurrencyVO.Types.Local) })
        {
            var response = await Client.GetAsync("/api/" + route);
            Assert.True(response.IsSuccessStatusCode, await response.Content.ReadAsStringAsync());
            Assert.Contains($"\"type\":{(int)type}", await response.Content.ReadAsStringAsync());
        }
        Assert.Equal(500, (await Post("Currency/Get", new { Code = Unique("none") })).Status);
    }

    [Fact]
    public async Task Cheques_are_listed_by_date_and_an_unknown_status_is_refused()
    {
        var (status, body) = await Post("Cheque/List", new { FromDate = DateTime.Today.AddYears(-1), ToDate = DateTime.Today });
        Assert.True(status == 200, body.ToString());
        // An unknown status is refused with 400, unlike the 500 that refusals answer elsewhere in
        // these tests.
        Assert.Equal(400, (await Post("Cheque/List", new { ChequeStatus = "NoSuchStatus" })).Status);
    }

    [Fact]
    public async Task The_cheque_list_is_refused_to_a_user_without_the_right_to_view_it()
    {
        // The user is logged in but only as an Admin, not a super administrator. Lacking the right
        // to view cheques, the user gets 500 for the same list that the shared client can read.
        var user = LogIn(Anonymous(), UserVO.UserTypes.Admin);
        Assert.Equal(500, (await Post(user, "Cheque/List", new { FromDate = DateTime.Today.AddYears(-1), ToDate = DateTime.Today })).Status);
    }
}
