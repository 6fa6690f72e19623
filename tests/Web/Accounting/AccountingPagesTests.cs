/*
 * Drives the accounting web pages through bUnit: each test signs in, creates its own accounts,
 * properties or parties under unique names, renders the real page beside the shared dialogs and
 * acts on its markup as a user would. Accounts are chosen by Pick on the shared selection dialog,
 * and the picked field carries the last searched name from one pick to the next. Stored vouchers
 * are read by Stored on a session apart from the page's, and Until polls them until a condition
 * holds. Steps on rendered elements sit in WaitForAssertion so they retry until the element
 * exists.
 */
using Bunit;
using Data;
using Data.DAO;
using Data.DAO.Accounts;
using NHibernate.Linq;
using Data.VO.Accounts;
using Data.VO.Commons;
using FDM;
using FDM.Commons;
using Microsoft.AspNetCore.Components;
using Business.Accounts;
using Data.DAO.Commons;
using WebAccounting.Components.Pages;
using WebAccounting.Components.Pages.Reports;
using WebAccounting.Components.Pages.Vouchers;
using FDM.Accounts;
using WebAccounting;
using WebCommon;
using Resources = global::Data.Localization.Resources;
using WebCommon.Components.Layout;
using static Tests.Business.BusinessSession;

namespace Tests.Web.Accounting;

/// <summary>The accounting pages' jobs, each through the real page as the program joins it: the program's
/// services, a manager signed in on a visitor's session, the shared dialogs, the test database.</summary>
[Collection("Database")]
public class AccountingPagesTests : WebPageTests
{
    /// <summary>The vouchers of a property as stored, read on a session of the test's own (the page works on the
    /// shared one meanwhile): id, local total, rows, deleted.</summary>
    static async Task<List<(Guid Id, decimal Total, int Rows, bool Deleted)>> Stored(Guid propertyId)
    {
        // A session of its own, disposed when the method returns; the rows are counted before
        // that, while it is still open.
        using var session = await RepositoryBase.GetSessionForAsyncOperation();
        // Every voucher of the property, deleted ones included, so a delete shows up as Deleted
        // rather than as a missing voucher.
        var vouchers = await session.Query<VoucherVO>().Where(v => v.VoucherProperty.Id == propertyId).ToListAsync();
        return vouchers.Select(v => (v.Id, v.LocalTotal, v.VoucherItems.Count, v.IsDeleted)).ToList();
    }

    /// <summary>Waits up to 20 s for the stored vouchers of the property to meet the condition.</summary>
    static async Task Until(Guid propertyId, Func<List<(Guid Id, decimal Total, int Rows, bool Deleted)>, bool> condition)
    {
        // Up to 100 checks 200 ms apart, about 20 s; the final Assert reads once more so a timeout
        // fails on the condition's own result.
        for (var i = 0; i < 100 && !condition(await Stored(propertyId)); i++) await Task.Delay(200);
        Assert.True(condition(await Stored(propertyId)));
    }

    /// <summary>
    /// Clicks the first button whose trimmed text equals the text, retrying until such a button is
    /// rendered.
    /// </summary>
    static void Click<T>(IRenderedComponent<T> cut, string text) where T : IComponent =>
        cut.WaitForAssertion(() => cut.FindAll("button").First(b => b.TextContent.Trim() == text).Click());

    /// <summary>Picks the row of the shared selection dialog that shows the name, searched by it once the dialog's
    /// own first search is done (its rows no longer the last pick's one row, no spinner): one search at a time.</summary>
    void Pick(IRenderedComponent<CommonComponents> dialogs, string name)
    {
        // picked is null on a test's first pick, so the clause about the previous pick's lone row
        // only applies from the second pick on.
        dialogs.WaitForAssertion(() => Assert.True(dialogs.FindAll(".dx-popup tbody tr") is { Count: > 0 } rows && dialogs.FindAll(".dx-popup .spinner-border").Count == 0
            && !(picked != null && rows.Count == 1 && rows[0].TextContent.Contains(picked))));
        // Records the name in picked before searching, for the next call's check.
        dialogs.Find("#SelectionDialogSearchBox").Input(picked = name);
        AngleSharp.Dom.IElement Row() => dialogs.FindAll(".dx-popup tbody tr").Single(r => r.TextContent.Contains(name));
        // A click selects the row and a double click then takes it; each retries until the
        // searched row is the one shown.
        dialogs.WaitForAssertion(() => Row().Click());
        dialogs.WaitForAssertion(() => Row().DoubleClick());
    }

    /// <summary>
    /// Shared across Pick calls of one test; xUnit builds a new class instance per test, so it
    /// starts null in each.
    /// </summary>
    string? picked;

    /// <summary>Enters a row of the voucher's grid: its debit and credit, and its account through the dialog.</summary>
    void EnterRow(IRenderedComponent<PageVoucher> page, IRenderedComponent<CommonComponents> dialogs, int row, decimal debit, decimal credit, AccountVO account)
    {
        AngleSharp.Dom.IElement Row() => page.FindAll(".dxgrid tbody tr")[row];
        // Run on the renderer's dispatcher and blocked on; the row is clicked into edit mode only
        // when it shows no input yet, and the whole step retries until the debit input exists.
        page.WaitForAssertion(() => page.InvokeAsync(() => { if (Row().QuerySelector("input") == null) Row().Click(); Row().QuerySelectorAll("input")[0].Change(debit.ToString()); }).Wait());
        // The row's second input is the credit; its button opens the account dialog.
        Row().QuerySelectorAll("input")[1].Change(credit.ToString());
        Row().QuerySelector("button").Click();
        Pick(dialogs, account.Name);
        page.WaitForAssertion(() => Assert.Contains(account.Name, Row().TextContent));
    }

    [Fact]
    public async Task Journal_voucher_is_saved_with_balanced_rows_refused_unbalanced_opened_edited_and_deleted()
    {
        await SignIn();
        var (expenses, bank) = (await NewAccount("Expenses"), await NewAccount("Bank"));
        var property = await Tests.Business.AccountsBusinessTests.NewVoucherProperty(VoucherVO.VoucherKinds.EntryVoucher);
        var dialogs = Dialogs();
        var page = ctx.Render<PageVoucher>(p => p.Add(x => x.PageMode, property.Id.ToString()).Add(x => x.Id, "New"));
        // The heading shows the property's name and " - New" once a new voucher is ready.
        page.WaitForAssertion(() => Assert.Contains(property.Name + " - New", page.Markup));
        // A journal voucher's rows take a project.
        Assert.Contains("Project", page.Find(".dxgrid thead").TextContent);

        EnterRow(page, dialogs, 0, 250, 0, expenses);
        EnterRow(page, dialogs, 1, 0, 200, bank);
        Click(page, "Save");
        // Debits of 250 against credits of 200 are refused with a message, and nothing is stored.
        dialogs.WaitForAssertion(() => Assert.Contains("Debits And Credits", dialogs.Markup));
        Assert.Empty(await Stored(property.Id));
        Click(dialogs, "OK");

        // Balanced: the credit row made equal to the debit one, then saved.
        page.WaitForAssertion(() => page.FindAll(".dxgrid tbody tr")[1].QuerySelectorAll("input")[1].Change("250"));
        Click(page, "Save");
        // After the save the heading changes to the property's name and a number sign.
        page.WaitForAssertion(() => Assert.Contains(property.Name + " #", page.Markup));
        // The pattern needs exactly one stored voucher, totalling 250, with two rows, not deleted.
        await Until(property.Id, v => v is [{ Total: 250m, Rows: 2, Deleted: false }]);
        var saved = (await Stored(property.Id))[0];

        // Opened by its id, edited (both rows to 300) and saved again.
        page = ctx.Render<PageVoucher>(p => p.Add(x => x.PageMode, property.Id.ToString()).Add(x => x.Id, saved.Id.ToString()));
        page.WaitForAssertion(() => Assert.Contains(bank.Name, page.Markup));
        Assert.Contains(expenses.Name, page.Markup);
        // Row 0's first input is its debit and row 1's second its credit; setting both to 300
        // keeps the voucher balanced at a 300 total.
        foreach (var (row, input) in new[] { (0, 0), (1, 1) })
        {
            page.WaitForAssertion(() => page.FindAll(".dxgrid tbody tr")[row].Click());
            page.WaitForAssertion(() => page.FindAll(".dxgrid tbody tr")[row].QuerySelectorAll("input")[input].Change("300"));
        }
        Click(page, "Save");
        await Until(property.Id, v => v is [{ Total: 300m, Rows: 2 }]);

        // The list of the property's vouchers shows it with its total.
        var list = ctx.Render<PageVoucherList>(p => p.Add(x => x.PageMode, property.Id.ToString()));
        list.WaitForAssertion(() => Assert.Contains("300", list.FindAll(".dxgrid tbody tr").Single(r => r.TextContent.Contains(bank.Name)).TextContent));

        // Deleted once the reason is confirmed: the voucher goes to the recycle bin.
        Click(page, "Delete");
        dialogs.WaitForAssertion(() => dialogs.Find("textarea").Input("entered twice"));
        Click(dialogs, "Delete");
        await Until(property.Id, v => v is [{ Deleted: true }]);
    }

    [Theory]
    [InlineData(VoucherVO.VoucherKinds.Receipt)]
    [InlineData(VoucherVO.VoucherKinds.Payment)]
    public async Task A_receipt_or_payment_typed_on_the_page_is_saved_with_its_total_and_moves_the_cash_its_way(VoucherVO.VoucherKinds kind)
    {
        await SignIn();
        var cash = await NewAccount("Cash");
        // A payment's row picks a customer or supplier: a supplier of the party account's name, on it (payable).
        var party = new AccountVO { Code = Random.Shared.NextInt64(1_000_000_000, long.MaxValue), LocalName = Unique("Party "), EnglishName = Unique("Party "), AccountLevel = 2,
            AccountType = kind == VoucherVO.VoucherKinds.Payment ? AccountVO.AccountTypes.AccountsPayable : default };
        // AccountVO is saved through MessageDAO here and at the bank account's merge further down.
        await new MessageDAO().PersistAsync(party);
        await new CustomerSupplierDAO().PersistAsync(new CustomerSupplierVO { Code = Unique("C"), LocalName = party.LocalName, EnglishName = party.EnglishName, Kind = CustomerSupplierVO.Kinds.Supplier, Account = party });
        var property = await Tests.Business.AccountsBusinessTests.NewVoucherProperty(kind);
        (property.AccountOpposite, property.AccountDiscount) = (cash, await NewAccount("Discount"));
        await new VoucherPropertiesDAO().MergeAsync(property);
        var dialogs = Dialogs();
        var page = ctx.Render<PageVoucher>(p => p.Add(x => x.PageMode, property.Id.ToString()).Add(x => x.Id, "New"));
        page.WaitForAssertion(() => Assert.Contains(property.Name + " - New", page.Markup));

        // The row's one amount, in the column the page shows for the kind.
        AngleSharp.Dom.IElement Row() => page.FindAll(".dxgrid tbody tr")[0];
        // The first row of a receipt or payment has one input, its amount, set to 120 after the
        // row is clicked into edit mode.
        page.WaitForAssertion(() => page.InvokeAsync(() => { Row().Click(); Row().QuerySelector("input")!.Change("120"); }).Wait());
        Row().QuerySelector("button")!.Click();
        Pick(dialogs, party.Name);
        page.WaitForAssertion(() => Assert.Contains(party.Name, Row().TextContent));
        Click(page, "Save");
        await Until(property.Id, v => v is [{ Total: 120m, Rows: 1 }]);

        // The cash (opposite) account takes the money in on a receipt and pays it out on a payment.
        using var session = await RepositoryBase.GetSessionForAsyncOperation();
        // TeacherVO rows of the cash account; the account is new to this test, so exactly one is
        // expected, and SingleAsync fails on none or several.
        var posted = await session.Query<TeacherVO>().Where(t => t.Account.Id == cash.Id).SingleAsync();
        Assert.Equal(kind == VoucherVO.VoucherKinds.Receipt ? (120m, 0m) : (0m, 120m), (posted.LocalDebit, posted.LocalCredit));
    }

    /// <summary>Types the text in the filter row's box of the grid column at the index.</summary>
    static void Filter<T>(IRenderedComponent<T> cut, int column, string text) where T : IComponent =>
        cut.WaitForAssertion(() => cut.FindAll(".dxgrid thead input")[column].Input(text));

    /// <summary>The text of the grid row that shows the name.</summary>
    static string RowOf<T>(IRenderedComponent<T> cut, string name) where T : IComponent =>
        cut.FindAll(".dxgrid tbody tr").Single(r => r.TextContent.Contains(name)).TextContent;

    [Fact]
    public async Task Trial_balance_income_statement_and_balance_sheet_show_a_posted_voucher()
    {
        await SignIn();
        var (sales, bank) = (await NewAccount("Sales"), await NewAccount("Bank"));
        // The bank account is retyped as Bank and merged before the voucher is posted.
        bank.AccountType = AccountVO.AccountTypes.Bank;
        await new MessageDAO().MergeAsync(bank);
        // An entry voucher posted directly through VoucherBE: 400 on the bank account and −400 on
        // sales, so the reports have balances to show.
        await new VoucherBE().PersistVoucher(await Tests.Business.AccountsBusinessTests.NewVoucher(VoucherVO.VoucherKinds.EntryVoucher, (bank, 400), (sales, -400)));
        Dialogs();

        var trial = ctx.Render<PageTrialBalance>();
        Filter(trial, 2, bank.Name);
        trial.WaitForAssertion(() => Assert.Contains("400", RowOf(trial, bank.Name)));

        // The income statement and the balance sheet are the same page component; the address
        // navigated to before rendering decides which report it builds, as the differing rows
        // show.
        Navigation.NavigateTo("/Accounting/Reports/IncomeStatement");
        var income = ctx.Render<PageBalanceSheet>();
        Filter(income, 2, sales.Name);
        income.WaitForAssertion(() => Assert.Contains("400", RowOf(income, sales.Name)));
        // Sales is on the income statement and bank is not; the balance sheet below shows the
        // reverse.
        Assert.DoesNotContain(bank.Name, income.Markup);

        Navigation.NavigateTo("/Accounting/Reports/BalanceSheet");
        var sheet = ctx.Render<PageBalanceSheet>();
        // The heading confirms the balance sheet before the filter is typed.
        sheet.WaitForAssertion(() => Assert.Equal(global::Data.Localization.Resources.BalanceSheet, sheet.Find("h3").TextContent));
        Filter(sheet, 2, bank.Name);
        sheet.WaitForAssertion(() => Assert.Contains("400", RowOf(sheet, bank.Name)));
        Assert.DoesNotContain(sales.Name, sheet.Markup);
    }

    [Theory]
    [InlineData(CustomerSupplierVO.Kinds.Customer, CustomerSupplierVO.Kinds.Supplier)]
    [InlineData(CustomerSupplierVO.Kinds.Supplier, CustomerSupplierVO.Kinds.Customer)]
    public async Task Customers_and_suppliers_list_each_its_own_kind(CustomerSupplierVO.Kinds kind, CustomerSupplierVO.Kinds other)
    {
        await SignIn();
        var names = new Dictionary<CustomerSupplierVO.Kinds, string>();
        foreach (var each in new[] { kind, other })
        {
            // Both kinds get unique names; the list rendered with PageMode set to the first kind
            // must show its own party alone and hide the other's even when filtered by its name.
            var party = new CustomerSupplierVO { Code = Unique("C"), LocalName = Unique(each + " "), EnglishName = Unique(each + " "), Kind = each };
            await new CustomerSupplierDAO().PersistAsync(party);
            names[each] = party.Name;
        }
        Dialogs();

        var list = ctx.Render<PageCustomerSupplierList>(p => p.Add(x => x.PageMode, kind.ToString()));
        Filter(list, 2, names[kind]);
        list.WaitForAssertion(() => Assert.Single(list.FindAll(".dxgrid tbody tr"), r => r.TextContent.Contains(names[kind])));
        Filter(list, 2, names[other]);
        list.WaitForAssertion(() => Assert.DoesNotContain(names[other], list.Find(".dxgrid tbody").TextContent));
    }

    [Fact]
    public async Task A_cheque_received_on_a_voucher_is_listed_and_its_page_shows_its_status_and_collection()
    {
        await SignIn();
        var (customer, chequesDue, bank) = (await NewAccount("Customer"), await NewAccount("Cheques due"), await NewAccount("Bank"));
        var receipt = await Tests.Business.AccountsBusinessTests.NewVoucher(VoucherVO.VoucherKinds.Receipt, (customer, -300));
        (receipt.OppositeAccount, receipt.DiscountAccount) = (chequesDue, await NewAccount("Discount"));
        // The cheque gets a new bank whose account is the bank account; the bank is saved first,
        // then the cheque goes in with the receipt.
        var cheque = new VoucherChequeVO { ChequeNumber = Unique("C"), LocalAmount = 300, VoucherMain = receipt, ChequeDate = DateTime.Today,
            Bank = new BankVO { Code = Unique("B"), LocalName = Unique("Bank "), Account = bank } };
        await new BankDAO().PersistAsync(cheque.Bank);
        receipt.VoucherCheques.Add(cheque);
        await new VoucherBE().PersistVoucher(receipt);
        Dialogs();

        var list = ctx.Render<PageChequeList>();
        Filter(list, 2, cheque.ChequeNumber);
        list.WaitForAssertion(() => Assert.Contains("300", RowOf(list, cheque.ChequeNumber)));

        // Its row's view button opens the cheque's page.
        list.FindAll(".dxgrid tbody tr").Single(r => r.TextContent.Contains(cheque.ChequeNumber)).QuerySelector("button").Click();
        // The view button navigates to the cheque page, whose address ends in a 36-character GUID;
        // that last segment is the Id the page is rendered with.
        list.WaitForAssertion(() => Assert.Matches("/Accounting/Cheque/[0-9a-f-]{36}$", Navigation.Uri));
        var page = ctx.Render<PageCheque>(p => p.Add(x => x.Id, Navigation.Uri.Split('/')[^1]));
        // Its number and status, and the collection voucher it prepares, which names the cheque in its note.
        page.WaitForAssertion(() => Assert.Contains($"Cheque No: {cheque.ChequeNumber}", page.Markup));
        // The status input reads Ready.
        Assert.Contains($"value=\"{VoucherChequeVO.ChequeStatuses.Ready}\"", page.Markup);
        Assert.Contains($"value=\"{cheque.ChequeNumber}\"", page.Markup);
    }

    [Fact]
    public async Task A_cheque_handed_over_before_any_collection_opens_on_its_page()
    {
        await SignIn();
        var receipt = await Tests.Business.AccountsBusinessTests.NewVoucher(VoucherVO.VoucherKinds.Receipt, (await NewAccount("Customer"), -300));
        (receipt.OppositeAccount, receipt.DiscountAccount) = (await NewAccount("Cheques due"), await NewAccount("Discount"));
        // This cheque is saved already handed over, and with no bank.
        var cheque = new VoucherChequeVO { ChequeNumber = Unique("C"), LocalAmount = 300, VoucherMain = receipt, ChequeDate = DateTime.Today,
            chequeStatus = VoucherChequeVO.ChequeStatuses.Delivered };
        receipt.VoucherCheques.Add(cheque);
        await new VoucherBE().PersistVoucher(receipt);
        // The cheque's id is read on a separate session disposed at the end of the using
        // statement.
        Guid id;
        using (var session = await RepositoryBase.GetSessionForAsyncOperation())
            id = await session.Query<VoucherChequeVO>().Where(c => c.ChequeNumber == cheque.ChequeNumber).Select(c => c.Id).SingleAsync();
        // Opened later, as the list opens it: read back from the database.
        RepositoryBase.SessionClear();
        var dialogs = Dialogs();

        var page = ctx.Render<PageCheque>(p => p.Add(x => x.Id, id.ToString()));
        // Its number and status show once the page's load is done, with no error beside them.
        page.WaitForAssertion(() => Assert.Contains($"value=\"{VoucherChequeVO.ChequeStatuses.Delivered}\"", page.Markup));
        Assert.Contains($"value=\"{cheque.ChequeNumber}\"", page.Markup);
        // Error messages are projected to their text so a failure lists them.
        Assert.Empty(dialogs.FindAll(".message-error").Select(e => e.TextContent));
    }

    [Fact]
    public async Task Voucher_followup_lists_a_followup_sent_on_a_voucher()
    {
        var manager = await SignIn();
        var voucher = await Tests.Business.AccountsBusinessTests.NewVoucher(VoucherVO.VoucherKinds.EntryVoucher, (await NewAccount("Expenses"), 50), (await NewAccount("Bank"), -50));
        await new VoucherBE().PersistVoucher(voucher);
        // A new followup from the current user, set to name the voucher and carry a unique note
        // used as the filter text.
        var followup = await new VoucherFDM().GetNewVoucherFollowup(AppBaseEntity.Instance.UserCurrentStatic);
        (followup.Voucher, followup.Note, followup.FromUser) = (voucher, Unique("check "), AppBaseEntity.Instance.UserCurrentStatic);
        await new VoucherFDM().Persist(followup);
        Dialogs();

        var report = ctx.Render<PageVoucherFollowup>();
        Filter(report, 8, followup.Note);
        report.WaitForAssertion(() => Assert.Contains(voucher.Code.ToString(), RowOf(report, followup.Note)));
        // Its status and its sender.
        Assert.Contains("Pending" + manager.LocalName, RowOf(report, followup.Note));
    }

    [Fact]
    public async Task Item_info_dialog_shows_an_item_moves_to_the_next_and_adds_it_with_its_quantity()
    {
        // Two items that are never saved; the dialog works on the list it is given.
        var items = new List<global::Data.VO.Store.ItemVO> { new() { Code = Unique("I"), LocalName = Unique("Item "), EnglishName = Unique("Item ") },
            new() { Code = Unique("I"), LocalName = Unique("Item "), EnglishName = Unique("Item ") } };
        WebItemInfoDialogArgs? added = null;
        var dialog = ctx.Render<WebAccounting.Components.Dialog.WebItemInfoDialog>(p => p.Add(x => x.OnAdd, (WebItemInfoDialogArgs a) => added = a));
        // Opened on the first item with the Add button shown and a quantity of 2; the dialog
        // reports its place as 1 / 2.
        await dialog.InvokeAsync(() => dialog.Instance.ShowDialog(items[0], items, showBtnAdd: true, quantity: 2));
        dialog.WaitForAssertion(() => Assert.Contains($"Item: {items[0].Code} - {items[0].Name}", dialog.Markup));
        Assert.Contains("1 / 2", dialog.Markup);

        dialog.Find("button[title=Next]").Click();
        dialog.WaitForAssertion(() => Assert.Contains($"Item: {items[1].Code} - {items[1].Name}", dialog.Markup));
        Assert.True(dialog.Find("button[title=Next]").HasAttribute("disabled"));
        Click(dialog, Resources.Add);
        dialog.WaitForAssertion(() => Assert.Same(items[1], added?.Item));
        // After moving to the next item, the added item carries a quantity of 1, not the 2 the
        // dialog opened with.
        Assert.Equal(1m, added!.Quantity);
    }

    [Fact]
    public async Task A_cheque_entered_in_the_cheque_part_of_a_receipt_is_saved_with_it_ready()
    {
        await SignIn();
        var (customer, chequesDue, bankAccount) = (await NewAccount("Customer"), await NewAccount("Cheques due"), await NewAccount("Bank"));
        var property = await Tests.Business.AccountsBusinessTests.NewVoucherProperty(VoucherVO.VoucherKinds.Receipt);
        (property.AccountBank, property.AccountOpposite, property.AccountDiscount) = (chequesDue, chequesDue, await NewAccount("Discount"));
        await new VoucherPropertiesDAO().MergeAsync(property);
        var bank = new BankVO { Code = Unique("B"), LocalName = Unique("Bank "), EnglishName = Unique("Bank "), Account = bankAccount };
        await new BankDAO().PersistAsync(bank);
        var dialogs = Dialogs();
        var page = ctx.Render<PageVoucher>(p => p.Add(x => x.PageMode, property.Id.ToString()).Add(x => x.Id, "New"));
        page.WaitForAssertion(() => Assert.Contains(property.Name + " - New", page.Markup));

        // A cheque receipt of 300 from the customer.
        page.WaitForAssertion(() => page.FindAll("button").First(b => b.TextContent.Contains("▸")).Click());
        page.WaitForAssertion(() => page.FindAll("select").Single(s => s.QuerySelectorAll("option").Any(o => o.TextContent == "PDC")).Change(((int)VoucherVO.VoucherTypes.Cheque).ToString()));
        AngleSharp.Dom.IElement Row() => page.FindAll(".dxgrid tbody tr")[0];
        // The single row takes 300 from the customer, picked through the dialog.
        page.WaitForAssertion(() => page.InvokeAsync(() => { Row().Click(); Row().QuerySelector("input")!.Change("300"); }).Wait());
        Row().QuerySelector("button")!.Click();
        Pick(dialogs, customer.Name);

        // The cheque part: its first blank row takes the amount, number and bank; another row's click keeps it.
        page.WaitForAssertion(() => page.FindAll(".nav-link, button").First(b => b.TextContent.Trim() == "Cheque").Click());
        AngleSharp.Dom.IElement Cheque(int row) => page.Find(".cm-voucher-cheque-container").QuerySelectorAll("tbody tr")[row];
        var number = Unique("C");
        // The cheque row's first input is its amount and the second its number; its bank is the
        // select option whose text is the bank's name.
        page.WaitForAssertion(() => page.InvokeAsync(() => { Cheque(0).Click(); Cheque(0).QuerySelectorAll("input")[0].Change("300"); }).Wait());
        Cheque(0).QuerySelectorAll("input")[1].Change(number);
        var select = Cheque(0).QuerySelector("select")!;
        select.Change(select.QuerySelectorAll("option").Single(o => o.TextContent == bank.Name).GetAttribute("value"));
        Cheque(1).Click();
        // The cheques total reading 300 shows the row was kept before saving.
        page.WaitForAssertion(() => Assert.Contains("Cheques Total : 300", page.Markup));

        Click(page, "Save");
        // The stored voucher has one row, the customer's; the cheque is stored apart from the rows
        // and is found by its unique number.
        await Until(property.Id, v => v is [{ Rows: 1, Deleted: false }]);
        using var session = await RepositoryBase.GetSessionForAsyncOperation();
        var stored = await session.Query<VoucherChequeVO>().SingleAsync(c => c.ChequeNumber == number);
        // Stored with the entered amount and bank, and with the Ready status, though no status was
        // chosen.
        Assert.Equal((300m, VoucherChequeVO.ChequeStatuses.Ready, bank.Id), (stored.LocalAmount, stored.chequeStatus, stored.Bank.Id));
    }
}
