/*
 * Runs the accounting business classes directly against the database. The tests cover vouchers and
 * the trial balance, customer statements, cash flow, customer groups and opening balances,
 * cost-center numbering, allocations, receipts against credit sales, cheques and cash-ups. Every
 * test logs in a new user and builds its own accounts and properties with unique codes. Many tests
 * then clear the shared session so their asserts read back what was stored. NewVoucher turns
 * signed amounts into debit and credit rows. CashUpFor saves a cash-up setting and gathers a new
 * cash-up for a cashier on it.
 */
using Business;
using Business.Accounts;
using Business.Accounts.Allocation;
using Business.Accounts.Cashup;
using Data.VO.Accounts.Allocation;
using Data.VO.Accounts.Cashup;
using Data.VO.Store;
using Data.DAO.Accounts;
using Data.VO.Accounts;
using NHibernate.Linq;
using static Tests.Business.BusinessSession;

namespace Tests.Business;

[Collection("Database")]
public class AccountsBusinessTests
{
    /// <summary>A voucher property of its own that posts, in the local currency.</summary>
    internal static async Task<VoucherPropertiesVO> NewVoucherProperty(VoucherVO.VoucherKinds kind)
    {
        // IdNumber is random between 1000 and int.MaxValue - 1. The property is in the local
        // currency and has IsPost set.
        var property = new VoucherPropertiesVO { Code = Unique("V"), LocalName = Unique("Vouchers "), EnglishName = Unique("Vouchers "), VoucherKind = kind, IsPost = true,
            IdNumber = Random.Shared.Next(1000, int.MaxValue), Currency = await new CurrencyDAO().GetCurrencyBy(CurrencyVO.Types.Local) };
        await new VoucherPropertiesDAO().PersistAsync(property);
        return property;
    }

    /// <summary>Makes a default voucher property of the kind, as the settings define one, where none is.</summary>
    static async Task EnsureDefaultVoucherProperty(VoucherVO.VoucherKinds kind)
    {
        // A default of this kind is made only where the settings lack one; an existing default is
        // left as it is, so the first one saved serves every later call.
        if (await new VoucherPropertiesDAO().GetVoucherPropertyDefault(kind) == null)
        {
            var entry = await NewVoucherProperty(kind);
            // The property is saved once by NewVoucherProperty and again here after IsDefault is
            // set to 1.
            entry.IsDefault = 1;
            await new VoucherPropertiesDAO().PersistAsync(entry);
        }
    }

    /// <summary>Saves the cash-up setting, with the default properties of the cash-up's entry voucher as the
    /// settings define them, and gathers a new cash-up of the cashier on it.</summary>
    static async Task<(CashUpBE, CashUpVO)> CashUpFor(global::Data.UserVO cashier, CashUpPropertyVO property)
    {
        // The setting and the default entry-voucher property are both saved before the session is
        // cleared, so the cash-up calls below work from stored data rather than from objects
        // already held.
        await new global::Data.DAO.Accounts.Cashup.CashUpPropertyDAO().PersistAsync(property);
        await EnsureDefaultVoucherProperty(VoucherVO.VoucherKinds.EntryVoucherCashUp);
        global::Data.DAO.RepositoryBase.SessionClear();

        var be = new CashUpBE();
        // GetNewCashUp starts a cash-up on the setting. The cashier has to be set before
        // CashUpFor, which takes in that cashier's documents; the cash-up test checks which ones.
        var cashUp = await be.GetNewCashUp(property);
        cashUp.Cashier = cashier;
        await be.CashUpFor(cashUp);
        return (be, cashUp);
    }

    /// <summary>A new voucher of the kind with its lines: positive amounts debit, negative ones credit.</summary>
    internal static async Task<VoucherVO> NewVoucher(VoucherVO.VoucherKinds kind, params (AccountVO Account, decimal Amount)[] lines)
    {
        var voucher = await new VoucherBE().GetNewVoucher(kind, await NewVoucherProperty(kind));
        voucher.VoucherDate = DateTime.Today;
        // Each pair becomes one row. A positive amount goes to InputDebit and any other amount,
        // negated, to InputCredit, so (bank, -250) gives a 250 credit and a zero amount gives a
        // zero credit.
        foreach (var (account, amount) in lines)
            voucher.VoucherItems.Add(amount > 0 ? new VoucherItemVO { Account = account, InputDebit = amount } : new VoucherItemVO { Account = account, InputCredit = -amount });
        return voucher;
    }

    [Fact]
    public async Task A_posted_voucher_shows_in_the_trial_balance()
    {
        LogIn(await NewUser());
        var (expenses, bank) = (await NewAccount("Expenses"), await NewAccount("Bank"));
        var project = new global::Data.VO.Construction.ProjectVO { Code = Unique("PR"), LocalName = Unique("Project "), NodeType = global::Data.VO.Construction.ProjectVO.NodeTypes.Sub,
            StartDate = new DateTime(2030, 1, 1), ExpectedEndDate = new DateTime(2030, 12, 31) };
        await new global::Data.DAO.Construction.ProjectDAO().PersistAsync(project);
        var voucher = await NewVoucher(VoucherVO.VoucherKinds.EntryVoucher, (expenses, 250), (bank, -250));
        // The expenses row charged to a project read on the session, as a saved voucher's rows are.
        voucher.VoucherItems.First(o => o.Account == expenses).Project = await new global::Data.DAO.Construction.ProjectDAO().GetById(project.Id);
        await new VoucherBE().PersistVoucher(voucher);
        // The session is cleared so the project is reread from the database. Its 2030 dates must
        // be unchanged by saving a voucher row that points at it.
        global::Data.DAO.RepositoryBase.SessionClear();
        var stored = await new global::Data.DAO.Construction.ProjectDAO().GetById(project.Id);
        Assert.Equal((new DateTime(2030, 1, 1), new DateTime(2030, 12, 31)), (stored.StartDate, stored.ExpectedEndDate));

        // The balance covers yesterday to tomorrow in the local currency.
        var balance = await new TrialBalanceBE().GetGeneralTrialBalance(false, false, await new CurrencyDAO().GetCurrencyBy(CurrencyVO.Types.Local), null, 100, DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1), null);
        // Rows are keyed by account code; ToDictionary throws if either account appears in two
        // rows.
        var rows = balance.Where(o => o.AccountCode == expenses.Code || o.AccountCode == bank.Code).ToDictionary(o => o.AccountCode);
        // The 250 voucher leaves expenses with a 250 debit balance and the bank with a 250 credit
        // balance.
        Assert.Equal((250m, 0m), (rows[expenses.Code].BalanceDebit, rows[expenses.Code].BalanceCredit));
        Assert.Equal((0m, 250m), (rows[bank.Code].BalanceDebit, rows[bank.Code].BalanceCredit));
    }

    [Fact]
    public async Task A_statement_of_several_customers_runs_each_balance_from_its_own_opening()
    {
        LogIn(await NewUser());
        var (sales, prefix) = (await NewAccount("Sales"), Unique("S"));
        var customers = new List<CustomerSupplierVO>();
        // Each customer gets a voucher for its opening amount dated ten days back, before the
        // report's range, and two vouchers of its sale amount today. For A that is 100, then 10
        // and 10.
        foreach (var (code, opening, sale) in new[] { ("A", 100m, 10m), ("B", 200m, 20m), ("C", 300m, 30m) })
        {
            var customer = new CustomerSupplierVO { Code = prefix + code, LocalName = Unique("Client "), Kind = CustomerSupplierVO.Kinds.Customer, Account = await NewAccount("Client") };
            customer.Account.AccountType = AccountVO.AccountTypes.AccountsReceivable;
            // The customer's account and the customer are saved in one list, account first.
            await new CustomerSupplierDAO().PersistList(new global::Data.EntityBase[] { customer.Account, customer });
            foreach (var (amount, date) in new[] { (opening, DateTime.Today.AddDays(-10)), (sale, DateTime.Today), (sale, DateTime.Today) })
            {
                var voucher = await NewVoucher(VoucherVO.VoucherKinds.EntryVoucher, (customer.Account, amount), (sales, -amount));
                (voucher.VoucherDate, voucher.VoucherItems.First(o => o.Account == customer.Account).CustomerSupplier) = (date, customer);
                await new VoucherBE().PersistVoucher(voucher);
            }
            customers.Add(customer);
        }
        global::Data.DAO.RepositoryBase.SessionClear();

        // The customer ids are passed in reverse order, C, B, A.
        var rows = await new TeacherBE().GetTeacherBy("", new List<Guid>(), customers.Select(o => o.Id).Reverse().ToList(), new List<Guid>(), DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1),
            await new CurrencyDAO().GetCurrencyBy(CurrencyVO.Types.Local), 0, 0, null, null, true, CostCenterVO.RangeKinds.All, false, false, false, "", "", false, "", false, false, false, 0, 0, global::Data.VO.Commons.CommonVO.ToggleOption.OFF);
        // Each customer gives four rows: the balance carried from the earlier voucher, then each
        // sale added, then a fourth row repeating the last balance. A runs 100, 110, 120, 120, and
        // B starts again at 200, not at A's 120. The rows come out A, B, C although the ids were
        // passed reversed.
        Assert.Equal(new[] { 100m, 110m, 120m, 120m, 200m, 220m, 240m, 240m, 300m, 330m, 360m, 360m }, rows.Select(o => o.Balance));
    }

    [Fact]
    public async Task The_cash_flow_statement_runs_where_no_retained_earnings_account_is_set()
    {
        var user = await NewUser();
        LogIn(user);
        var (capital, bank) = (await NewAccount("Capital"), await NewAccount("Bank"));
        (capital.AccountType, bank.AccountType) = (AccountVO.AccountTypes.Equity, AccountVO.AccountTypes.Bank);
        await new global::Data.DAO.Commons.MessageDAO().PersistList(new global::Data.EntityBase[] { capital, bank });
        var voucher = await NewVoucher(VoucherVO.VoucherKinds.EntryVoucher, (bank, 500), (capital, -500));
        // A 2045 date, with a range from the day before to the day after, keeps the vouchers other
        // tests date today out of the report.
        voucher.VoucherDate = new DateTime(2045, 3, 10);
        await new VoucherBE().PersistVoucher(voucher);
        global::Data.DAO.RepositoryBase.SessionClear();

        var rows = await new CashFlowBE().GetCashFlowAsync("", new DateTime(2045, 3, 9), new DateTime(2045, 3, 11), null, await new CurrencyDAO().GetCurrencyBy(CurrencyVO.Types.Local), user, false, false);
        // Single fails unless capital appears in exactly one row. Its credit for the period is the
        // voucher's 500.
        Assert.Equal(500m, rows.Single(o => o.Account.Id == capital.Id).PeriodCredit);
    }

    [Fact]
    public async Task A_new_main_group_of_customers_gets_its_account_under_the_default_customers_account()
    {
        LogIn(await NewUser());
        // The default customers account the first start sets.
        await new FDM.Commons.SetupFDM().DefaultsPersist();
        // GetNewCustSupp with no parent gives a new customer record. It is made a main group with
        // its own code and name and saved through the business class, which gives it an account.
        var group = await new CustomerSupplierBE().GetNewCustSupp(null, CustomerSupplierVO.Kinds.Customer);
        (group.Code, group.LocalName, group.NodeType) = (Unique("G"), Unique("Group "), CustomerSupplierVO.NodeTypes.Main);
        await new CustomerSupplierBE().Persist(group, false, true);
        global::Data.DAO.RepositoryBase.SessionClear();

        // The chain runs from the group's account to its parent and then to that parent's parent.
        // That last account must be the default customers account, so the group's account sits two
        // levels below it.
        var account = await new AccountDAO().GetBy(group.Account.Id);
        var groupAccount = await new AccountDAO().GetBy(account.Parent.Id);
        Assert.Equal((await new AccountDefaultDAO().GetAccountByDefaultTypes(AccountDefaultVO.DefaultAccountsTypes.Customers)).Id, groupAccount.Parent.Id);
    }

    [Fact]
    public async Task A_customers_opening_balance_is_written_to_one_side_of_its_account()
    {
        LogIn(await NewUser());
        var customer = new CustomerSupplierVO { Code = Unique("C"), LocalName = Unique("Client "), Kind = CustomerSupplierVO.Kinds.Customer, Account = await NewAccount("Client") };
        await new CustomerSupplierDAO().PersistList(new global::Data.EntityBase[] { customer.Account, customer });
        // The opening balance is set only after the customer and its account are saved;
        // UpdateOpeningBalance then writes it to the account.
        customer.OpeningBalance = 250;

        await new CustomerSupplierBE().UpdateOpeningBalance(customer);
        global::Data.DAO.RepositoryBase.SessionClear();
        var account = await new AccountDAO().GetBy(customer.Account.Id);
        // A positive 250 lands wholly on the debit side and leaves the opening credit at zero.
        Assert.Equal((250m, 0m), (account.OpeningDebit, account.OpeningCredit));
    }

    [Fact]
    public async Task A_new_cost_center_under_a_parent_takes_the_code_after_its_last_child()
    {
        LogIn(await NewUser());
        // The upper bound is exclusive, so number is at most int.MaxValue - 2 and number + 1
        // cannot overflow.
        var number = Random.Shared.Next(1_000_000, int.MaxValue - 1);
        // A center of another parent with the same number as the parent's last child, saved first.
        var other = new CostCenterVO { Code = Unique("Z") + "-3", LocalName = Unique("Site "), Number = number, ObjectKind = CostCenterVO.ObjectKinds.CostCenter };
        // The parent's number is one below number. Its only child holds number itself, with the
        // code suffix -7.
        var parent = new CostCenterVO { Code = Unique("P"), LocalName = Unique("Site "), Number = number - 1, ObjectKind = CostCenterVO.ObjectKinds.CostCenter };
        var child = new CostCenterVO { Code = parent.Code + "-7", LocalName = Unique("Site "), Number = number, ObjectKind = CostCenterVO.ObjectKinds.CostCenter, Parent = parent };
        foreach (var center in new[] { other, parent, child })
            await new CostCenterDAO().PersistAsync(center);

        var next = await new CostCenterBE().GetNew(parent, CostCenterVO.ObjectKinds.CostCenter);
        // The new center takes number + 1 and the parent's code with -8, one past the child's -7.
        // The other center's -3 and its equal number must not change either value.
        Assert.Equal((number + 1, parent.Code + "-8"), (next.Number, next.Code));
    }

    [Fact]
    public async Task A_voucher_whose_debits_and_credits_differ_is_refused()
    {
        LogIn(await NewUser());
        // 250 debited against 200 credited leaves a difference of 50.
        var voucher = await NewVoucher(VoucherVO.VoucherKinds.EntryVoucher, (await NewAccount("Expenses"), 250), (await NewAccount("Bank"), -200));

        // PersistVoucher must throw BEException, and its HResult carries the message number for
        // unequal debits and credits.
        var error = await Assert.ThrowsAsync<BEException>(() => new VoucherBE().PersistVoucher(voucher));
        Assert.Equal((int)BEException.MessageNumber.DebitCreditNotEqual, error.HResult);
    }

    [Fact]
    public async Task An_allocation_is_saved_with_its_voucher_and_one_that_does_not_balance_without_an_allocator_line_is_refused()
    {
        LogIn(await NewUser());
        // The default properties of the allocation's entry voucher, as the settings define them.
        await EnsureDefaultVoucherProperty(VoucherVO.VoucherKinds.EntryVoucher);
        var (rent, siteA, siteB) = (await NewAccount("Rent"), await NewAccount("Site A"), await NewAccount("Site B"));
        var be = new AccountAllocationBE();
        // Each call builds a fresh allocation dated today, with rent credited 300 and the two
        // sites debited the given amounts.
        async Task<AccountAllocationVO> Allocation(decimal first, decimal second)
        {
            var allocation = await be.getNewAccountAllocation();
            allocation.AllocationDate = DateTime.Today;
            allocation.AccountAllocationItems = new List<AccountAllocationItemVO> { new() { Account = rent, Credit = 300 },
                new() { Account = siteA, Debit = first }, new() { Account = siteB, Debit = second } };
            return allocation;
        }
        // 100 + 200 matches the 300 credit, so this allocation saves.
        var balanced = await Allocation(100, 200);
        await be.Persist(balanced);
        global::Data.DAO.RepositoryBase.SessionClear();
        var saved = await new global::Data.DAO.Accounts.Allocation.AccountAllocationDAO().GetById(balanced.Id);
        // The voucher saved with the allocation is read back after a cleared session, and its
        // local debits must total 300.
        Assert.Equal(300m, (await new VoucherDAO().getById(saved.Voucher.Id)).VoucherItems.Sum(o => o.LocalDebit));

        // 100 + 150 = 250 against the 300 credit is refused, with the same message number as an
        // unequal voucher.
        var error = await Assert.ThrowsAsync<BEException>(async () => await be.Persist(await Allocation(100, 150)));
        Assert.Equal((int)BEException.MessageNumber.DebitCreditNotEqual, error.HResult);
    }

    [Fact]
    public async Task A_receipt_paying_part_of_a_credit_sale_the_session_holds_is_saved_with_its_link_and_the_invoice_partly_paid()
    {
        LogIn(await NewUser());
        var goods = await StoreBusinessTests.NewGoods();
        await StoreBusinessTests.Save(InvoiceVO.Kinds.Purchase, goods, 10, 4);
        var customer = new CustomerSupplierVO { Code = Unique("C"), LocalName = Unique("Client "), Kind = CustomerSupplierVO.Kinds.Customer, Account = await NewAccount("Client") };
        customer.Account.AccountType = AccountVO.AccountTypes.AccountsReceivable;
        await new CustomerSupplierDAO().PersistList(new global::Data.EntityBase[] { customer.Account, customer });
        var sale = await StoreBusinessTests.NewInvoice(InvoiceVO.Kinds.Sale, goods);
        (sale.Type, sale.CustomerSupplier, sale.AccountDebit) = (InvoiceVO.InvoiceTypes.Credit, customer, customer.Account);
        StoreBusinessTests.Row(sale, goods, 4, 6);
        (sale.CashPaid, sale.CustomerCashTaken) = (0, 0);
        await new global::Business.Store.InvoiceBE().Persist(sale);
        global::Data.DAO.RepositoryBase.SessionClear();

        // As the voucher page does: the customer's row, its invoices read on the shared session, part of the sale paid.
        var receipt = await NewVoucher(VoucherVO.VoucherKinds.Receipt, (customer.Account, -20));
        (receipt.VoucherItems.Last().CustomerSupplier, receipt.OppositeAccount, receipt.DiscountAccount) = (customer, goods.Cash, await NewAccount("Discount"));
        var fdm = new FDM.Accounts.VoucherFDM();
        // GetInvoiceVouchersBy gathers the customer's invoice links for the receipt. Single
        // demands exactly one, the credit sale, and 20 of it is then marked paid.
        receipt.InvoiceVouchers = await fdm.GetInvoiceVouchersBy(receipt.Id, customer.Account, customer, VoucherVO.VoucherKinds.Receipt, null);
        receipt.InvoiceVouchers.Single().AmountPaid = 20;
        // The receipt is saved through VoucherFDM, not VoucherBE.
        await fdm.Persist(receipt);

        // A separate session reads the stored link; SingleAsync requires exactly one link for the
        // sale.
        using var session = await global::Data.DAO.RepositoryBase.GetSessionForAsyncOperation();
        var link = await session.Query<InvoiceVoucherVO>().SingleAsync(o => o.Invoice.Id == sale.Id);
        // 20 paid and 7.6 left means a sale total of 27.6, so the invoice must be marked partly
        // paid.
        Assert.Equal((receipt.Id, 20m, 7.6m, InvoiceVO.PaymentStatuses.Partially), (link.Voucher.Id, link.AmountPaid, link.AmountLeft, link.Invoice.PaymentStatus));
    }

    [Fact]
    public async Task A_cheque_collected_in_full_by_its_cheque_voucher_is_marked_collected()
    {
        LogIn(await NewUser());
        var (customer, chequesDue, bank) = (await NewAccount("Customer"), await NewAccount("Cheques due"), await NewAccount("Bank"));
        // The receipt debits cheques due 300 and credits the customer 300. Cheques due is also set
        // as its opposite account.
        var receipt = await NewVoucher(VoucherVO.VoucherKinds.Receipt, (chequesDue, 300), (customer, -300));
        (receipt.OppositeAccount, receipt.DiscountAccount) = (chequesDue, await NewAccount("Discount"));
        await new VoucherBE().PersistVoucher(receipt);
        // The 300 cheque belongs to the receipt, has a new bank whose account is the bank account,
        // and starts with an empty list of collecting vouchers.
        var cheque = new VoucherChequeVO { ChequeNumber = Unique("C"), LocalAmount = 300, VoucherMain = receipt, ChequeDate = DateTime.Today,
            Bank = new BankVO { Code = Unique("B"), LocalName = Unique("Bank "), Account = bank }, Vouchers = new List<VoucherVO>() };
        await new BankDAO().PersistAsync(cheque.Bank);

        var be = new VoucherChequeBE();
        // GetNewVoucherCheque builds a collecting voucher with at least two rows. The first row is
        // credited and the second debited the cheque's full 300.
        var collection = await be.GetNewVoucherCheque(cheque);
        collection.VoucherDate = DateTime.Today;
        collection.VoucherItems[0].InputCredit = 300;
        collection.VoucherItems[1].InputDebit = 300;
        cheque.Vouchers.Add(collection);
        // The asserts read status and amount left from this same cheque object, not from a reload.
        await be.Persist(cheque, collection);

        // Collected in full: the status is Collected and nothing of the 300 is left.
        Assert.Equal(VoucherChequeVO.ChequeStatuses.Collected, cheque.chequeStatus);
        Assert.Equal(0m, cheque.AmountLeft);
    }

    [Fact]
    public async Task A_returned_cheque_with_nothing_collected_stays_returned_when_saved()
    {
        LogIn(await NewUser());
        var (customer, chequesDue) = (await NewAccount("Customer"), await NewAccount("Cheques due"));
        var receipt = await NewVoucher(VoucherVO.VoucherKinds.Receipt, (chequesDue, 300), (customer, -300));
        (receipt.OppositeAccount, receipt.DiscountAccount) = (chequesDue, await NewAccount("Discount"));
        await new VoucherBE().PersistVoucher(receipt);
        // This cheque starts as Returned, with no collecting vouchers at all.
        var cheque = new VoucherChequeVO { ChequeNumber = Unique("C"), LocalAmount = 300, VoucherMain = receipt, ChequeDate = DateTime.Today,
            chequeStatus = VoucherChequeVO.ChequeStatuses.Returned, Vouchers = new List<VoucherVO>() };

        // Persist gets only the cheque, with a null voucher.
        await new VoucherChequeBE().Persist(cheque, null);

        // With nothing collected, the status must still be Returned after saving.
        Assert.Equal(VoucherChequeVO.ChequeStatuses.Returned, cheque.chequeStatus);
    }

    [Fact]
    public async Task A_cash_up_takes_the_cashiers_cash_sales_sale_returns_and_receipts_posts_its_entry_and_lets_them_go_when_deleted()
    {
        // The cashier is also the logged-in user who makes every document below: a purchase, a
        // point-of-sale sale, a sale return, and a receipt of 50 into the goods' cash account.
        var cashier = await NewUser();
        LogIn(cashier);
        var goods = await StoreBusinessTests.NewGoods();
        await StoreBusinessTests.Save(InvoiceVO.Kinds.Purchase, goods, 10, 4);
        var sale = await StoreBusinessTests.Save(InvoiceVO.Kinds.Sale, goods, 4, 6, pointOfSale: true);
        var saleReturn = await StoreBusinessTests.Save(InvoiceVO.Kinds.ReturnSale, goods, 1, 6);
        var receipt = await NewVoucher(VoucherVO.VoucherKinds.Receipt, (goods.Cash, 50), (await NewAccount("Customer"), -50));
        (receipt.OppositeAccount, receipt.DiscountAccount) = (goods.Cash, await NewAccount("Discount"));
        await new VoucherBE().PersistVoucher(receipt);
        // The cashier's till account, which the cash sales debited, and shortage account.
        (cashier.CashSale, cashier.CashShortage) = (goods.Cash, await NewAccount("Shortage"));
        // The user, with its till and shortage accounts set, is saved through a
        // VoucherPropertiesDAO.
        await new VoucherPropertiesDAO().PersistAsync(cashier);
        // ShowSaleReturn and ShowReceiptVouchers are set, and the return and the receipt are
        // expected in the cash-up along with the sale.
        var property = new CashUpPropertyVO { Code = Unique("CU"), LocalName = Unique("Cash-up "), IdNumber = Random.Shared.Next(1000, int.MaxValue),
            AccountCash = await NewAccount("Drawer"), AccountShortage = await NewAccount("Shortage"), AccountSurplus = await NewAccount("Surplus"), ShowSaleReturn = true,
            ShowReceiptVouchers = true, AccountReceiptCashBox = await NewAccount("Receipts") };
        var (be, cashUp) = await CashUpFor(cashier, property);
        // Each list must hold exactly the one document made here; the purchase is in none of them.
        Assert.Equal(new[] { sale.Id }, cashUp.Invoices.Select(o => o.Id));
        Assert.Equal(new[] { saleReturn.Id }, cashUp.ReturnSaleInvoices.Select(o => o.Id));
        Assert.Equal(new[] { receipt.Id }, cashUp.Vouchers.Select(o => o.Id));
        Assert.Equal(27.6m, cashUp.CashTotal);
        // 77 received against the entry's 77.6 of debits gives the 0.6 shortage asserted below.
        cashUp.AmountReceived = 77m;
        await be.Persist(cashUp, false);

        Assert.Equal(0.6m, cashUp.AmountShortage);
        Assert.True(cashUp.Voucher.IsPost);
        // The posted entry's debits are the 77 received plus the 0.6 shortage.
        Assert.Equal(77.6m, cashUp.Voucher.VoucherItems.Sum(o => o.LocalDebit));
        // Saving marks the sale as cashed up.
        Assert.True((await new global::Data.DAO.Store.InvoiceDAO().GetInvoiceById(sale.Id)).IsCashedUp);
        // The return is the cash-up's return, not one of its sales.
        Assert.Equal(new[] { sale.Id }, (await new global::Data.DAO.Store.InvoiceDAO().GetInvoicesBy(cashUp, true)).Select(o => o.Id));
        Assert.Equal(cashUp.Id, (await new global::Data.DAO.Store.InvoiceDAO().GetInvoiceById(saleReturn.Id)).ReturnSaleCashUp.Id);
        Assert.Equal(cashUp.Id, (await new VoucherDAO().getById(receipt.Id)).VoucherCashUp.Id);

        // Deleted, it lets go of the documents it took in, and its entry goes to the recycle bin.
        var entryVoucher = (await new global::Data.DAO.Accounts.Cashup.CashUpDAO().GetCashupBy(cashUp.Id)).Voucher.Id;
        await be.Delete(cashUp);
        global::Data.DAO.RepositoryBase.SessionClear();
        // After the delete and a cleared session, the cash-up is gone and the sale is no longer
        // cashed up.
        Assert.Null(await new global::Data.DAO.Accounts.Cashup.CashUpDAO().GetCashupBy(cashUp.Id));
        Assert.False((await new global::Data.DAO.Store.InvoiceDAO().GetInvoiceById(sale.Id)).IsCashedUp);
        // The return and the receipt are unlinked, and the entry voucher can still be read but is
        // flagged deleted.
        Assert.Null((await new global::Data.DAO.Store.InvoiceDAO().GetInvoiceById(saleReturn.Id)).ReturnSaleCashUp);
        var released = await new VoucherDAO().getById(receipt.Id);
        Assert.False(released.IsCashedUp);
        Assert.Null(released.VoucherCashUp);
        Assert.True((await new VoucherDAO().getById(entryVoucher)).IsDeleted);
    }

    [Fact]
    public async Task A_cash_up_whose_manufacturing_invoice_cannot_be_saved_is_removed_and_its_error_reported()
    {
        var cashier = await NewUser();
        LogIn(cashier);
        var (goods, raw) = (await StoreBusinessTests.NewGoods(), await StoreBusinessTests.NewGoods());
        await StoreBusinessTests.Save(InvoiceVO.Kinds.Purchase, goods, 1, 4);
        var sale = await StoreBusinessTests.Save(InvoiceVO.Kinds.Sale, goods, 1, 10, pointOfSale: true);
        // The item sold is made on cash-up from one raw item, which may not be sold below zero and has no stock.
        var dao = new global::Data.DAO.RepositoryBase();
        // UpdateAsync sets one property by name: auto-manufacturing on the goods' item class and
        // no-sale-below-zero on the raw item.
        await dao.UpdateAsync(goods.Item.ItemClass, "AutoManufacturing", global::Data.VO.Commons.CommonVO.ToggleOption.YES);
        await dao.UpdateAsync(raw.Item, "NoSaleZeroBalance", true);
        // The recipe makes one unit of the goods from one unit of the raw item, priced 2.
        await dao.PersistAsync(new global::Data.VO.Store.Manufacturing.ItemRawVO { ItemParent = goods.Item, Item = raw.Item, Unit = raw.Unit, Quantity = 1, ItemPrice = 2 });
        // A default manufacturing property is made only where none exists. It takes the purchase
        // and sale invoice properties of two new invoices built for the raw goods.
        if (await new global::Data.DAO.Store.Manufacturing.ManufacturingPropertyDAO().GetDefaultManufacturingPropertyBy() == null)
            await dao.PersistAsync(new global::Data.VO.Store.Manufacturing.ManufacturingPropertyVO { Code = Unique("M"), LocalName = Unique("Manufacturing "), IsDefault = true,
                InvoicePurchaseProperty = (await StoreBusinessTests.NewInvoice(InvoiceVO.Kinds.Purchase, raw)).InvoiceProperty,
                InvoiceSaleProperty = (await StoreBusinessTests.NewInvoice(InvoiceVO.Kinds.Sale, raw)).InvoiceProperty });
        (cashier.CashSale, cashier.CashShortage) = (goods.Cash, await NewAccount("Shortage"));
        await new VoucherPropertiesDAO().PersistAsync(cashier);
        var property = new CashUpPropertyVO { Code = Unique("CU"), LocalName = Unique("Cash-up "), IdNumber = Random.Shared.Next(1000, int.MaxValue),
            AccountCash = await NewAccount("Drawer"), AutoManufacturing = global::Data.VO.Commons.CommonVO.ToggleOption.YES };
        var (be, cashUp) = await CashUpFor(cashier, property);
        // The amount received is set to the cash-up's own net total.
        cashUp.AmountReceived = cashUp.CashNetTotal;
        var error = await Assert.ThrowsAsync<BEException>(() => be.Persist(cashUp, false));

        // The save must fail with the no-quantity-in-stock message number.
        Assert.Equal((int)BEException.MessageNumber.NoQuantityInStock, error.HResult);
        global::Data.DAO.RepositoryBase.SessionClear();
        // Reread after a cleared session, the cash-up is gone and the sale is not left cashed up,
        // so the failed save leaves neither behind.
        Assert.Null(await new global::Data.DAO.Accounts.Cashup.CashUpDAO().GetCashupBy(cashUp.Id));
        Assert.False((await new global::Data.DAO.Store.InvoiceDAO().GetInvoiceById(sale.Id)).IsCashedUp);
    }
}
