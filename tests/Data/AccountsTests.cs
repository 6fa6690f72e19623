/*
 * Integration tests that run the accounts DAOs against a real database after TestDatabase.Connect.
 * They cover vouchers and their ledger rows, the trial balance, voucher numbering, cash-up,
 * cheques, bank reconciliation, depreciation, next-number queries, party counts and voucher screen
 * lists. Helpers create accounts, voucher properties and balanced two-line entry vouchers. Random
 * codes and Guid fragments keep each test's records from matching data already in the shared
 * database. Most tests call RepositoryBase.SessionClear after persisting so the following reads
 * load rows from the database instead of the objects still held by the session.
 */
using Data;
using Data.DAO;
using Data.DAO.Accounts;
using Data.DAO.BankReconciliation;
using Data.DAO.Commons;
using Data.DAO.FixedAsset;
using Data.DAO.RealEstate;
using Data.VO.Accounts;
using Data.VO.BankReconciliation;
using Data.VO.Commons;
using Data.VO.FixedAsset;
using Data.VO.RealEstate;
using System.Collections;

namespace Tests.Data;

/// <summary>Vouchers, their ledger rows and the trial balance, through the accounts DAOs.</summary>
public class AccountsTests
{
    /// <summary>
    /// One shared generator supplies the random account codes and property id numbers used by every
    /// helper and test here.
    /// </summary>
    private static readonly Random random = new();

    /// <summary>
    /// Persists the account at once so it has an Id before any voucher line or group refers to it.
    /// </summary>
    private static async Task<AccountVO> NewAccount(AccountVO.AccountTypes type)
    {
        // Codes are drawn from at least 1,000,000,000 up to long.MaxValue, which makes a clash
        // with an existing account code unlikely; every account is made at level 2.
        var account = new AccountVO { Code = random.NextInt64(1_000_000_000, long.MaxValue), AccountType = type, AccountLevel = 2 };
        account.LocalName = account.EnglishName = "Account " + account.Code;
        await new AccountDAO().PersistAsync(account);
        return account;
    }

    /// <summary>
    /// Creates an entry-voucher property; specialNumber defaults to 0, and the numbering test
    /// passes 500, which GetLastCode then returns before any voucher exists.
    /// </summary>
    private static async Task<VoucherPropertiesVO> NewVoucherProperty(int specialNumber = 0)
    {
        // IdNumber is random in 1000 up to int.MaxValue so each call gets its own property.
        var property = new VoucherPropertiesVO { VoucherKind = VoucherVO.VoucherKinds.EntryVoucher, SpecialNumber = specialNumber, IdNumber = random.Next(1000, int.MaxValue) };
        property.LocalName = property.EnglishName = "Entry " + Guid.NewGuid().ToString("N")[..8];
        await new VoucherPropertiesDAO().PersistAsync(property);
        return property;
    }

    /// <summary>An entry voucher moving an amount from one account to another, its lines posted to the ledger as posting does.</summary>
    private static VoucherVO NewEntryVoucher(VoucherPropertiesVO property, int code, AccountVO debit, AccountVO credit, decimal amount, DateTime date)
    {
        // IsPost is true so the ledger rows count as posted for the trial balance and cash-up
        // queries; LocalTotal carries the full amount.
        var voucher = new VoucherVO
        {
            VoucherKind = VoucherVO.VoucherKinds.EntryVoucher, VoucherProperty = property, Code = code, Number = code,
            VoucherDate = date, MovementType = MovementTypes.EntryVoucher, IsPost = true, LocalTotal = amount
        };
        // The debit line has input and main debit both set to the amount, plus an empty ledger row
        // that SetDebit fills next.
        var debitLine = new VoucherItemVO { VoucherMain = voucher, Account = debit, InputDebit = amount, MainDebit = amount, ItemOrder = 1, TeacherDebit = new TeacherVO() };
        // The ledger row takes the same account, amount, voucher, code and order 1 as its line, so
        // reading TeacherDebit back gives the line's own figures.
        debitLine.TeacherDebit.SetDebit(debit, amount, amount, 0, null, null, MovementTypes.EntryVoucher, voucher, null, code, null, null, 1);
        // The credit line mirrors the debit line with order 2, making the voucher balance at the
        // amount on each side.
        var creditLine = new VoucherItemVO { VoucherMain = voucher, Account = credit, InputCredit = amount, MainCredit = amount, ItemOrder = 2, TeacherCredit = new TeacherVO() };
        creditLine.TeacherCredit.SetCredit(credit, amount, amount, 0, null, null, MovementTypes.EntryVoucher, voucher, null, code, null, null, 2);
        // Debit is added before credit; tests rely on VoucherItems[0] being the debit and
        // VoucherItems[1] the credit.
        voucher.VoucherItems.Add(debitLine);
        voucher.VoucherItems.Add(creditLine);
        return voucher;
    }

    [Fact]
    public async Task A_voucher_saved_with_its_lines_reads_back_balanced_with_its_ledger_rows()
    {
        TestDatabase.Connect();
        var cash = await NewAccount(AccountVO.AccountTypes.Bank);
        var income = await NewAccount(AccountVO.AccountTypes.Income);
        var voucher = NewEntryVoucher(await NewVoucherProperty(), 1, cash, income, 250.75m, DateTime.Today);
        var dao = new VoucherDAO();
        await dao.PersistAsync(voucher);
        // Clearing the session makes getById load from the database, so the checks cover what was
        // stored and not the objects built above.
        RepositoryBase.SessionClear();

        var read = await dao.getById(voucher.Id);
        Assert.Equal(2, read.VoucherItems.Count);
        // LocalDebit was never set directly on the lines, yet the test expects it back as 250.75.
        Assert.Equal(250.75m, read.VoucherItems.Sum(i => i.LocalDebit));
        Assert.Equal(read.VoucherItems.Sum(i => i.LocalDebit), read.VoucherItems.Sum(i => i.LocalCredit));
        // The first item read back must still be the debit line, whose ledger row points at the
        // cash account.
        Assert.Equal(cash.Id, read.VoucherItems[0].TeacherDebit.Account.Id);
        Assert.Equal(250.75m, read.VoucherItems[1].TeacherCredit.LocalCredit);
        Assert.Equal(voucher.Id, read.VoucherItems[1].TeacherCredit.Voucher.Id);
    }

    [Fact]
    public async Task The_general_trial_balance_totals_the_posted_ledger_rows_of_each_account()
    {
        TestDatabase.Connect();
        var cash = await NewAccount(AccountVO.AccountTypes.Bank);
        var income = await NewAccount(AccountVO.AccountTypes.Income);
        var property = await NewVoucherProperty();
        // A fixed day in a far year keeps vouchers dated today by other tests out of the reporting
        // period.
        var day = new DateTime(2031, 3, 15);
        var dao = new VoucherDAO();
        await dao.PersistAsync(NewEntryVoucher(property, 1, cash, income, 100m, day));
        await dao.PersistAsync(NewEntryVoucher(property, 2, cash, income, 40m, day.AddDays(1)));
        // Voucher 3 reverses the direction: income is debited and cash credited 15.
        await dao.PersistAsync(NewEntryVoucher(property, 3, income, cash, 15m, day.AddDays(2)));
        // Before the period: the bank account's opening balance only.
        await dao.PersistAsync(NewEntryVoucher(property, 4, cash, income, 7m, day.AddMonths(-1)));
        RepositoryBase.SessionClear();

        // Local-currency figures for the period running from the fixed day to five days later.
        var rows = await new TrialBalanceDAO().GetGeneralTrialBalance(false, new CurrencyVO { Type = CurrencyVO.Types.Local }, null, day, day.AddDays(5));
        var cashRow = rows.Single(r => r.Id == cash.Id);
        var incomeRow = rows.Single(r => r.Id == income.Id);
        // Cash is debited 100 + 40 = 140 and credited 15 inside the period, leaving a debit
        // balance of 140 − 15 = 125; income shows the mirror image.
        Assert.Equal((140m, 15m, 125m), (cashRow.Debit, cashRow.Credit, cashRow.BalanceDebit));
        Assert.Equal((15m, 140m, 125m), (incomeRow.Debit, incomeRow.Credit, incomeRow.BalanceCredit));
        // Voucher 4, a month before the period, becomes the cash account's opening debit of 7.
        Assert.Equal(7m, cashRow.OpeningBalanceDebit);
        // Adding the opening 7 to the period's 125 gives a general debit balance of 132.
        Assert.Equal(132m, cashRow.BalanceDebitGeneral);
        Assert.Equal(125m, incomeRow.BalanceCreditGeneral);
    }

    [Fact]
    public async Task A_voucher_type_numbers_from_its_special_number_then_from_its_highest_code_and_refuses_a_taken_code()
    {
        TestDatabase.Connect();
        var cash = await NewAccount(AccountVO.AccountTypes.Bank);
        var income = await NewAccount(AccountVO.AccountTypes.Income);
        var property = await NewVoucherProperty(500);
        var dao = new VoucherDAO();
        // With no voucher yet for this property, the next code is the property's special number,
        // 500.
        Assert.Equal(500, await dao.GetLastCode(VoucherVO.VoucherKinds.EntryVoucher, property));

        var voucher = NewEntryVoucher(property, 500, cash, income, 1m, DateTime.Today);
        await dao.PersistAsync(voucher);
        // Once code 500 is stored, the next code is the highest code plus one: 501.
        Assert.Equal(501, await dao.GetLastCode(VoucherVO.VoucherKinds.EntryVoucher, property));
        // The Receipt kind has no voucher under this property, so it still starts from the special
        // number 500.
        Assert.Equal(500, await dao.GetLastCode(VoucherVO.VoucherKinds.Receipt, property));
        // The stored voucher's own code is not reported as taken, so re-saving it passes; a new
        // voucher with code 500 is.
        Assert.False(await dao.isCodeExist(voucher));
        Assert.True(await dao.isCodeExist(NewEntryVoucher(property, 500, cash, income, 1m, DateTime.Today)));
    }

    [Fact]
    public async Task A_cash_up_takes_the_cashiers_posted_vouchers_not_yet_cashed_up()
    {
        TestDatabase.Connect();
        var cash = await NewAccount(AccountVO.AccountTypes.Bank);
        var income = await NewAccount(AccountVO.AccountTypes.Income);
        var property = await NewVoucherProperty();
        var users = new UserDAO();
        var cashier = await users.GetNewUser();
        cashier.LocalName = cashier.EnglishName = cashier.UserName = "Cashier " + Guid.NewGuid().ToString("N")[..8];
        await users.PersistAsync(cashier);
        var dao = new VoucherDAO();
        // Builds a voucher with amount 10 × code, then overrides its kind, posted and cashed-up
        // flags, and sets the cashier as UserEdited.
        VoucherVO Voucher(int code, VoucherVO.VoucherKinds kind, bool isPost, bool isCashedUp)
        {
            var voucher = NewEntryVoucher(property, code, cash, income, 10m * code, DateTime.Today);
            (voucher.VoucherKind, voucher.IsPost, voucher.IsCashedUp, voucher.UserEdited) = (kind, isPost, isCashedUp, cashier);
            return voucher;
        }
        // Five cases: 1 posted receipt, 2 posted payment, 3 unposted receipt, 4 receipt already
        // cashed up, 5 entry voucher.
        foreach (var voucher in new[] { Voucher(1, VoucherVO.VoucherKinds.Receipt, true, false), Voucher(2, VoucherVO.VoucherKinds.Payment, true, false),
            Voucher(3, VoucherVO.VoucherKinds.Receipt, false, false), Voucher(4, VoucherVO.VoucherKinds.Receipt, true, true), Voucher(5, VoucherVO.VoucherKinds.EntryVoucher, true, false) })
            await dao.PersistAsync(voucher);

        // Only 1 and 2 are expected: 3 is unposted, 4 is cashed up and 5 is an entry voucher.
        var both = await dao.GetVouchersByCashier(cashier, false, true, true, false, DateTime.Now, null, null);
        Assert.Equal(new[] { 1, 2 }, both.Select(v => v.Code));
        // Voucher 1 carries 10 × 1 = 10.
        Assert.Equal(10m, both[0].LocalTotal);
        // Turning the second flag from true to false drops the payment and leaves receipt 1.
        var receipts = await dao.GetVouchersByCashier(cashier, false, false, true, false, DateTime.Now, null, null);
        Assert.Equal(new[] { 1 }, receipts.Select(v => v.Code));
        // With the last flag set and a date of yesterday, no voucher of the cashier is expected.
        Assert.Empty(await dao.GetVouchersByCashier(cashier, false, true, true, true, DateTime.Now.AddDays(-1), null, null));
    }

    [Fact]
    public async Task A_cheque_is_found_by_its_status_and_by_the_date_a_later_voucher_collected_it()
    {
        TestDatabase.Connect();
        var cash = await NewAccount(AccountVO.AccountTypes.Bank);
        var income = await NewAccount(AccountVO.AccountTypes.Income);
        var property = await NewVoucherProperty();
        var receipt = NewEntryVoucher(property, 1, cash, income, 300m, new DateTime(2032, 5, 1));
        (receipt.VoucherKind, receipt.VoucherType) = (VoucherVO.VoucherKinds.Receipt, VoucherVO.VoucherTypes.PDC);
        // The random cheque number is passed to every search below, so only this test's cheque can
        // match.
        var chequeNumber = Guid.NewGuid().ToString("N")[..10];
        var cheque = new VoucherChequeVO { VoucherMain = receipt, ChequeNumber = chequeNumber, ChequeDate = new DateTime(2032, 6, 1), LocalAmount = 300m, chequeStatus = VoucherChequeVO.ChequeStatuses.Collected };
        receipt.VoucherCheques.Add(cheque);
        var dao = new VoucherDAO();
        await dao.PersistAsync(receipt);
        // A later voucher pointing at the cheque; its date is expected back as the cheque's
        // LastVoucherDate.
        var collecting = NewEntryVoucher(property, 2, income, cash, 300m, new DateTime(2032, 6, 10));
        collecting.Cheque = cheque;
        await dao.PersistAsync(collecting);
        RepositoryBase.SessionClear();

        var cheques = new VoucherChequeDAO();
        // Fixes every filter except status, kind of date and date range.
        Task<IList<VoucherChequeVO>> Find(VoucherChequeVO.ChequeStatuses status, VoucherChequeVO.DateSearch search, DateTime from, DateTime to) =>
            cheques.GetCheques(from, to, null, null, 0, 0, null, null, null, status, chequeNumber, search, null, null, null);
        // The cheque date lies inside the window; AmountLeft is expected at 0 because the
        // collecting voucher covers the whole 300.
        var found = Assert.Single(await Find(VoucherChequeVO.ChequeStatuses.Collected, VoucherChequeVO.DateSearch.ChequeDate, new DateTime(2032, 5, 30), new DateTime(2032, 6, 2)));
        Assert.Equal((receipt.Id, 0m, new DateTime(2032, 6, 10)), (found.VoucherMain.Id, found.AmountLeft, found.LastVoucherDate.Value));
        // The cheque is Collected, so a search for Ready must not return it.
        Assert.Empty(await Find(VoucherChequeVO.ChequeStatuses.Ready, VoucherChequeVO.DateSearch.ChequeDate, new DateTime(2032, 5, 30), new DateTime(2032, 6, 2)));
        // A collection-date search finds the cheque by the collecting voucher's date instead of
        // its own cheque date.
        Assert.Single(await Find(VoucherChequeVO.ChequeStatuses.Collected, VoucherChequeVO.DateSearch.CollectionDate, new DateTime(2032, 6, 9), new DateTime(2032, 6, 11)));
        // The window around the cheque date holds no collection, so a collection-date search there
        // finds nothing.
        Assert.Empty(await Find(VoucherChequeVO.ChequeStatuses.Collected, VoucherChequeVO.DateSearch.CollectionDate, new DateTime(2032, 5, 30), new DateTime(2032, 6, 2)));
    }

    [Fact]
    public async Task A_bank_reconciliation_offers_the_accounts_ledger_rows_until_they_are_reconciled()
    {
        TestDatabase.Connect();
        var bank = await NewAccount(AccountVO.AccountTypes.Bank);
        var income = await NewAccount(AccountVO.AccountTypes.Income);
        var property = await NewVoucherProperty();
        var dao = new VoucherDAO();
        var first = NewEntryVoucher(property, 1, bank, income, 80m, DateTime.Today);
        await dao.PersistAsync(first);
        await dao.PersistAsync(NewEntryVoucher(property, 2, income, bank, 30m, DateTime.Today));
        var reconciliations = new ReconciliationDAO();
        // Lists the bank account's ledger rows dated from yesterday to tomorrow; both vouchers'
        // rows appear, debit 80 and credit 30.
        Task<IList<TeacherVO>> Open() => reconciliations.GetReconciliationTeacherBy("", [bank.Id], [], [], DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1), null, null);
        Assert.Equal(new[] { (80m, 0m), (0m, 30m) }, (await Open()).Select(t => (t.LocalDebit, t.LocalCredit)));

        var reconciliation = new ReconciliationVO { Account = bank, Number = 1, EndingBalance = 80m };
        // Marks the first voucher's debit ledger row as reconciled.
        reconciliation.ReconciliationTeachers.Add(new ReconciliationTeacherVO { Reconciliation = reconciliation, Teacher = first.VoucherItems[0].TeacherDebit, IsReconciled = true });
        await reconciliations.PersistAsync(reconciliation);
        // Once the reconciliation is stored, only the unreconciled 30 credit row is offered.
        Assert.Equal(30m, Assert.Single(await Open()).LocalCredit);
        // The ending balance of 80 stored on the reconciliation is what GetLastEndingBalance
        // returns.
        Assert.Equal(80m, await reconciliations.GetLastEndingBalance(reconciliation));
    }

    [Fact]
    public async Task A_reconciliation_read_back_lists_each_line_once_though_its_voucher_has_several_cheques()
    {
        TestDatabase.Connect();
        var bank = await NewAccount(AccountVO.AccountTypes.Bank);
        var receipt = NewEntryVoucher(await NewVoucherProperty(), 1, bank, await NewAccount(AccountVO.AccountTypes.Income), 300m, DateTime.Today);
        // Two cheques of 100 and 200 on the same voucher; the reconciliation line must still come
        // back once, not once per cheque.
        foreach (var amount in new[] { 100m, 200m })
            receipt.VoucherCheques.Add(new VoucherChequeVO { VoucherMain = receipt, ChequeNumber = Guid.NewGuid().ToString("N")[..10], ChequeDate = DateTime.Today, LocalAmount = amount });
        await new VoucherDAO().PersistAsync(receipt);
        var reconciliations = new ReconciliationDAO();
        var reconciliation = new ReconciliationVO { Account = bank, Number = 1, EndingBalance = 300m };
        reconciliation.ReconciliationTeachers.Add(new ReconciliationTeacherVO { Reconciliation = reconciliation, Teacher = receipt.VoucherItems[0].TeacherDebit, IsReconciled = true });
        await reconciliations.PersistAsync(reconciliation);
        RepositoryBase.SessionClear();

        Assert.Equal(300m, Assert.Single((await reconciliations.GetReconciliationBy(reconciliation.Id)).ReconciliationTeachers).Teacher.LocalDebit);
    }

    [Fact]
    public async Task The_reconciliation_search_keeps_to_the_number_range_and_the_users_given()
    {
        TestDatabase.Connect();
        var bank = await NewAccount(AccountVO.AccountTypes.Bank);
        var users = new UserDAO();
        var reconciliations = new ReconciliationDAO();
        // The last number is the base for the two reconciliations below, numbered number and
        // number + 1.
        var number = await reconciliations.getLastNumber();
        var reconcilers = new List<Guid>();
        foreach (var i in new[] { 0, 1 })
        {
            var user = await users.GetNewUser();
            user.LocalName = user.EnglishName = user.UserName = "Reconciler " + Guid.NewGuid().ToString("N")[..8];
            await users.PersistAsync(user);
            reconcilers.Add(user.Id);
            // Each reconciliation is edited by its own new user so the user filter can tell them
            // apart.
            await reconciliations.PersistAsync(new ReconciliationVO { Account = bank, Number = number + i, Code = (number + i).ToString(), UserEdited = user });
        }
        Task<IList<ReconciliationVO>> Search(int fromCode, int toCode, List<Guid> userIds) =>
            reconciliations.GetReconciliationBy(DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1), fromCode, toCode, bank.Id, null, [], userIds, "");
        // A zero code range and an empty user list are expected to act as no filter, returning
        // both.
        Assert.Equal(2, (await Search(0, 0, [])).Count);
        // The range number to number keeps only the first reconciliation.
        Assert.Equal(number.ToString(), Assert.Single(await Search(number, number, [])).Code);
        // Filtering by the second user keeps only the reconciliation that user edited.
        Assert.Equal((number + 1).ToString(), Assert.Single(await Search(0, 0, [reconcilers[1]])).Code);
    }

    [Fact]
    public async Task The_depreciation_report_lists_an_assets_depreciations_of_the_period_by_its_sold_status()
    {
        TestDatabase.Connect();
        // Depreciations of 100 in months 1, 2 and 7 leave net amounts of 1200 − 100 × month: 1100,
        // 1000 and 500.
        var asset = new FixedAssetVO { Code = Guid.NewGuid().ToString("N")[..12], NodeType = FixedAssetVO.NodeTypes.Sub, Amount = 1200m, PurchaseDate = new DateTime(2033, 1, 1) };
        asset.LocalName = asset.EnglishName = "Asset " + asset.Code;
        foreach (var month in new[] { 1, 2, 7 })
            asset.Depreciations.Add(new DepreciationVO { FixedAsset = asset, DepreciationDate = new DateTime(2033, month, 28), DepreciationAmount = 100m, AssetNetAmount = 1200m - 100m * month });
        await new FixedAssetDAO().PersistAsync(asset);

        var dao = new DepreciationDAO();
        // The period covers the first quarter only, so the month-7 depreciation falls outside it.
        Task<IList> Report(AssetStatuses status) => dao.GetDepreciationReport(new DateTime(2033, 1, 1), new DateTime(2033, 3, 31), DateSearch.DepreciationDate,
            ObjectKinds.FixedAssest, Guid.Empty, status, null, Guid.Empty, Guid.Empty, null, []);
        // Report rows are object arrays; the test reads the asset code from index 5 and the net
        // amount from index 3.
        var rows = (await Report(AssetStatuses.ExcludeIsSold)).Cast<object[]>().Where(r => (string)r[5] == asset.Code).ToList();
        // Sorted in descending order, the two depreciations inside the period give 1100 then 1000.
        Assert.Equal(new[] { 1100m, 1000m }, rows.Select(r => (decimal)r[3]).Order().Reverse());
        // The asset is never marked sold, so the sold-only report leaves it out.
        Assert.DoesNotContain((await Report(AssetStatuses.IsSold)).Cast<object[]>(), r => (string)r[5] == asset.Code);
    }

    [Fact]
    public async Task Asking_for_the_next_number_leaves_the_highest_record_as_it_was_when_the_session_saves_later()
    {
        TestDatabase.Connect();
        // The record is made the highest of its table, the next number is asked for, and a new record is saved (which flushes the session).
        async Task Check<T>(T highest, T added, Func<Task<string>> next) where T : AppBaseEntity
        {
            // The current highest Number in the table; an empty table yields null, taken as 0.
            var max = await RepositoryBase.Session.CreateQuery($"SELECT MAX(e.Number) FROM {typeof(T).Name} e").UniqueResultAsync<int?>() ?? 0;
            ((dynamic)highest).Number = max + 1;
            await new RepositoryBase().PersistAsync(highest);
            RepositoryBase.SessionClear();
            // With max + 1 stored, the next number or code must be max + 2.
            Assert.Equal((max + 2).ToString(), await next());
            ((dynamic)added).Number = max + 2;
            // Persisting the second record flushes the session after the next-number query has
            // run.
            await new RepositoryBase().PersistAsync(added);
            RepositoryBase.SessionClear();
            // Reloaded, the highest record must still hold max + 1, so the query did not change it
            // before the flush.
            Assert.Equal(max + 1, ((dynamic)await RepositoryBase.Session.GetAsync<T>(highest.Id)).Number);
        }
        CurrencyVO Currency() => new() { Code = Guid.NewGuid().ToString("N")[..8], LocalName = "Currency", Type = CurrencyVO.Types.Other, Price = 1 };
        // The same check runs for the code and the number queries of currencies, suppliers,
        // voucher properties, templates and real-estate templates.
        await Check(Currency(), Currency(), () => new CurrencyDAO().GetLastCode());
        await Check(Currency(), Currency(), async () => (await new CurrencyDAO().getLastNumber()).ToString());
        CustomerSupplierVO Supplier() => new() { Code = Guid.NewGuid().ToString("N")[..8], LocalName = "Supplier", Kind = CustomerSupplierVO.Kinds.Supplier };
        await Check(Supplier(), Supplier(), () => new CustomerSupplierDAO().GetLastCode(CustomerSupplierVO.Kinds.Supplier));
        VoucherPropertiesVO Property() => new() { VoucherKind = VoucherVO.VoucherKinds.EntryVoucher, IdNumber = random.Next(1000, int.MaxValue), LocalName = "Entry" };
        await Check(Property(), Property(), async () => (await new VoucherPropertiesDAO().getLastNumber()).ToString());
        TemplateVO Template() => new() { Code = Guid.NewGuid().ToString("N")[..8], LocalName = "Template" };
        await Check(Template(), Template(), () => new TemplateDAO().GetNewCode());
        RealEstateTemplateVO RealEstateTemplate() => new() { Code = Guid.NewGuid().ToString("N")[..8], LocalName = "Template" };
        await Check(RealEstateTemplate(), RealEstateTemplate(), () => new RealEstateTemplateDAO().GetNewCode());
        await Check(RealEstateTemplate(), RealEstateTemplate(), async () => (await new RealEstateTemplateDAO().GetLastNumber()).ToString());
    }

    [Fact]
    public async Task The_parties_of_an_account_are_counted_by_the_leaves_of_the_groups_linked_to_it()
    {
        TestDatabase.Connect();
        var dao = new CustomerSupplierDAO();
        CustomerSupplierVO Party(CustomerSupplierVO.NodeTypes nodeType, CustomerSupplierVO? parent) =>
            new() { Code = Guid.NewGuid().ToString("N")[..8], LocalName = "Customer", Kind = CustomerSupplierVO.Kinds.Customer, NodeType = nodeType, Parent = parent };
        // The top group is a Main node linked to a receivables account; its children are two Sub
        // nodes and one Main node.
        var group = Party(CustomerSupplierVO.NodeTypes.Main, null);
        group.Account = await NewAccount(AccountVO.AccountTypes.AccountsReceivable);
        await dao.PersistAsync(group);
        foreach (var nodeType in new[] { CustomerSupplierVO.NodeTypes.Sub, CustomerSupplierVO.NodeTypes.Sub, CustomerSupplierVO.NodeTypes.Main })
            await dao.PersistAsync(Party(nodeType, group));

        // Only the two Sub leaves are counted; the child Main node is not.
        Assert.Equal(2, await dao.GetNumberofAccounts(group.Account.Id));
    }

    [Fact]
    public async Task The_voucher_screen_lists_take_the_default_property_of_the_kind_when_no_property_is_given()
    {
        TestDatabase.Connect();
        var properties = new VoucherPropertiesDAO();
        var kind = VoucherVO.VoucherKinds.TeacherGroupMonthly;
        // Ensures a default property exists for the kind, creating one with IsDefault set to 1
        // when none is found.
        if (await properties.GetVoucherPropertyDefault(kind) == null)
        {
            var entry = await NewVoucherProperty();
            (entry.VoucherKind, entry.IsDefault) = (kind, 1);
            await properties.PersistAsync(entry);
        }
        // No property is passed, so the lists are built from the kind's default property.
        var lists = await new VoucherDAO().GetObjectsList(null, kind, CostCenterVO.ObjectKinds.CostCenter);
        Assert.Equal(4, lists.Count);
        // The third list is expected to end with the kind's default property.
        Assert.Equal((await properties.GetVoucherPropertyDefault(kind)).Id, ((IList)lists[2]).Cast<VoucherPropertiesVO>().Last().Id);
    }
}
