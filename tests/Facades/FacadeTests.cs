/*
 * Drives the form facades end to end against the database that TestDatabase.Connect or the
 * business session opens. Each test saves records with codes and numbers made unique per run, so
 * rows left by earlier runs do not clash. It then calls RepositoryBase.SessionClear so the
 * following reads go back to the database instead of objects already held in the shared session.
 * Finally it checks lookups, refusals raised as BEException, paging order, on-hold flags,
 * repeatable first-start setup and a registration call to a local authority endpoint.
 */
using System.Text;
using Business;
using Business.Accounts;
using Business.Commons;
using Data;
using Data.DAO;
using Data.DAO.Accounts;
using Data.DAO.Maintenance;
using Data.DAO.Store;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Maintenance;
using Data.VO.Store;
using FDM.Commons;
using FDM.Maintenance;
using FDM.Store;
using NHibernate.Linq;
using Tests.Data;
using Tests.Zatca;

namespace Tests.Facades;

/// <summary>The form facades the web pages call, through the business and data layers on PostgreSQL.</summary>
public class FacadeTests
{
    /// <summary>
    /// Adds the first eight hex digits of a new GUID to the prefix, e.g. "B" becomes something like
    /// "B3f9a0c12".
    /// </summary>
    private static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N")[..8];
    /// <summary>
    /// Next excludes its upper bound, so the result lies from 1,000,000 to int.MaxValue - 1.
    /// </summary>
    private static int UniqueNumber() => Random.Shared.Next(1_000_000, int.MaxValue);

    [Fact]
    public async Task A_branch_is_saved_found_and_deleted_and_its_code_and_the_company_stay_single()
    {
        TestDatabase.Connect();
        var fdm = new BranchFDM();
        var branch = await fdm.GetNew();
        branch.Code = Unique("B");
        branch.LocalName = branch.EnglishName = Unique("Branch ");
        await fdm.Persist(branch);
        // Clearing here makes GetByAll read the saved row rather than the branch object still held
        // in the session.
        RepositoryBase.SessionClear();

        Assert.Equal(branch.LocalName, Assert.Single(await fdm.GetByAll(branch.Code)).LocalName);
        // Same code with a different name must be refused.
        await Assert.ThrowsAsync<BEException>(() => fdm.Persist(new BranchVO { Code = branch.Code, LocalName = Unique("Other ") }));
        // Makes sure a company-type branch exists, so the next save of a second company branch is
        // refused even on an empty database.
        await new BranchBE().CreateMainBranch();
        await Assert.ThrowsAsync<BEException>(() => fdm.Persist(new BranchVO { Code = Unique("C"), Type = BranchVO.Types.Company }));

        await fdm.Delete(branch.Id);
        RepositoryBase.SessionClear();
        Assert.Null(await fdm.GetById(branch.Id));
    }

    [Fact]
    public async Task A_classification_is_listed_by_its_type_and_a_code_taken_in_the_type_is_refused()
    {
        TestDatabase.Connect();
        var fdm = new ClassificationFDM();
        var classification = await fdm.GetNew(ClassificationVO.ClassificationTypes.Health);
        classification.Code = Unique("H");
        classification.LocalName = Unique("Health ");
        await fdm.Persist(classification);
        RepositoryBase.SessionClear();

        // The search gets the local name in its Code field and still expects exactly this
        // classification. Changing only the type to City must then empty the result, which shows
        // the type filters the list.
        var search = new ClassificationFDM.Search { Code = classification.LocalName, ClassificationType = ClassificationVO.ClassificationTypes.Health };
        Assert.Equal(classification.Id, Assert.Single(await fdm.GetAllBy(search)).Id);
        search.ClassificationType = ClassificationVO.ClassificationTypes.City;
        Assert.Empty(await fdm.GetAllBy(search));
        await Assert.ThrowsAsync<BEException>(() => fdm.Persist(new ClassificationVO { Code = classification.Code, ClassificationType = ClassificationVO.ClassificationTypes.Health }));
    }

    [Fact]
    public async Task The_job_list_keeps_the_jobs_of_the_property_status_and_number_range_asked_for()
    {
        TestDatabase.Connect();
        var dao = new MaintenanceJobDAO();
        var property = new MaintenanceJobPropertyVO { Code = Unique("P"), Number = UniqueNumber(), IdNumber = UniqueNumber(), LocalName = Unique("Workshop ") };
        await dao.PersistAsync(property);
        // Saves three jobs of one property: number 1 New, number 2 Finished, number 3 Finished.
        foreach (var (number, status) in new[] { (1, MaintenanceJobVO.Statuses.New), (2, MaintenanceJobVO.Statuses.Finished), (3, MaintenanceJobVO.Statuses.Finished) })
            await dao.PersistAsync(new MaintenanceJobVO { MaintenanceJobProperty = property, Number = number, Code = Unique("J"), Status = status });
        RepositoryBase.SessionClear();

        // The search runs with an empty UserVO as the current static user. The previous user is
        // put back in finally, so other tests see it even if an assert fails.
        var user = AppBaseEntity.Instance.UserCurrentStatic;
        AppBaseEntity.Instance.UserCurrentStatic = new UserVO();
        try
        {
            var fdm = new MaintenanceJobFDM();
            var search = new MaintenanceJobFDM.Search { MaintenanceJobProperty = property };
            Assert.Equal(new[] { 1, 2, 3 }, (await fdm.GetMaintenanceJobsBy(search)).Select(job => job.Number));
            search.Status = MaintenanceJobVO.Statuses.Finished;
            // Finished leaves jobs 2 and 3, and ToCode 2 then drops job 3, leaving only job 2.
            search.ToCode = 2;
            Assert.Equal(2, Assert.Single(await fdm.GetMaintenanceJobsBy(search)).Number);
        }
        finally
        {
            AppBaseEntity.Instance.UserCurrentStatic = user;
        }
    }

    /// <summary>Orders numbered 1, 2 and 5 of a new order property.</summary>
    private static async Task<(OrderPropertiesVO Property, OrderVO[] Orders)> SaveOrders()
    {
        var dao = new OrderDAO();
        var property = new OrderPropertiesVO { IdNumber = UniqueNumber(), LocalName = Unique("Orders ") };
        await dao.PersistAsync(property);
        // Numbers 3 and 4 are left out so paging has a gap to step over.
        var orders = new[] { 1, 2, 5 }.Select(number => new OrderVO { OrderProperty = property, Number = number, Code = Unique("O") }).ToArray();
        foreach (var order in orders)
            await dao.PersistAsync(order);
        RepositoryBase.SessionClear();
        return (property, orders);
    }

    [Fact]
    public async Task Orders_page_first_next_previous_and_last_within_their_property()
    {
        TestDatabase.Connect();
        var (property, orders) = await SaveOrders();
        var fdm = new OrderFDM();

        // Traced: first is 1, next of 1 is 2, next of 2 is 5, and 5 has no next. Previous of 5 is
        // 2, 1 has no previous, and last is 5.
        var first = await fdm.GetFirstOrder(property);
        Assert.Equal(orders[0].Id, first.Id);
        var next = await fdm.GetNextOrder(first);
        Assert.Equal(orders[1].Id, next.Id);
        Assert.Equal(orders[2].Id, (await fdm.GetNextOrder(next)).Id);
        Assert.Null(await fdm.GetNextOrder(orders[2]));
        Assert.Equal(orders[1].Id, (await fdm.GetPreviousOrder(orders[2])).Id);
        Assert.Null(await fdm.GetPreviousOrder(first));
        Assert.Equal(orders[2].Id, (await fdm.GetLastOrder(property)).Id);
    }

    [Fact]
    public async Task A_held_order_is_marked_on_hold_until_it_is_released()
    {
        TestDatabase.Connect();
        var order = (await SaveOrders()).Orders[0];
        var fdm = new OrderFDM();

        await fdm.SetObjectOnHold(order);
        // Clearing before each read makes GetOrderById return the stored flag, not the in-memory
        // order.
        RepositoryBase.SessionClear();
        Assert.True((await new OrderDAO().GetOrderById(order.Id)).IsOnHold);
        await fdm.SetObjectRelease(order);
        RepositoryBase.SessionClear();
        Assert.False((await new OrderDAO().GetOrderById(order.Id)).IsOnHold);
    }

    /// <summary>The setup the web program's first start makes, run on the shared database (filled by the other
    /// tests and earlier runs) and again: one default voucher type of each kind and the default accounts the
    /// reports and parties read are there, with a unit type, maintenance stages and modules and the once-off
    /// equations, the second run adds no row, and the trial balance runs.</summary>
    [Fact]
    public async Task The_first_start_setup_makes_the_voucher_types_and_default_accounts_once_and_the_trial_balance_runs()
    {
        // Signs in a freshly created user through the business session before running the setup.
        Tests.Business.BusinessSession.LogIn(await Tests.Business.BusinessSession.NewUser());
        // Counts rows in ten tables within one session that the using disposes. Index 7 holds the
        // maintenance stages.
        async Task<int[]> Rows()
        {
            using var session = await RepositoryBase.GetSessionForAsyncOperation();
            return [await session.Query<VoucherPropertiesVO>().CountAsync(), await session.Query<AccountVO>().CountAsync(), await session.Query<AccountDefaultVO>().CountAsync(),
                await session.Query<CustomerSupplierVO>().CountAsync(), await session.Query<TaxVO>().CountAsync(), await session.Query<InvoicePropertiesVO>().CountAsync(),
                await session.Query<global::Data.VO.RealEstate.RealEstateTemplateVO>().CountAsync(), await session.Query<MaintenanceStageVO>().CountAsync(),
                await session.Query<MaintenanceModuleVO>().CountAsync(), await session.Query<global::Data.VO.HR.HRCommon.OnceOffCalculationSettingVO>().CountAsync()];
        }
        // The first run may add rows because the shared database can be partly filled. The counts
        // after it must equal the counts after a second run, so the second run adds nothing.
        await new SetupFDM().DefaultsPersist();
        RepositoryBase.SessionClear();
        var rows = await Rows();
        await new SetupFDM().DefaultsPersist();
        RepositoryBase.SessionClear();
        Assert.Equal(rows, await Rows());

        foreach (var kind in new[] { VoucherVO.VoucherKinds.EntryVoucher, VoucherVO.VoucherKinds.Receipt, VoucherVO.VoucherKinds.Payment, VoucherVO.VoucherKinds.InvoiceVoucher })
            Assert.NotNull(await new VoucherPropertiesDAO().GetVoucherPropertyDefault(kind));
        foreach (var type in new[] { AccountDefaultVO.DefaultAccountsTypes.Customers, AccountDefaultVO.DefaultAccountsTypes.Suppliers, AccountDefaultVO.DefaultAccountsTypes.NetProfit,
            AccountDefaultVO.DefaultAccountsTypes.NetLose, AccountDefaultVO.DefaultAccountsTypes.ProfitAndLoss, AccountDefaultVO.DefaultAccountsTypes.PeriodProfit, AccountDefaultVO.DefaultAccountsTypes.PeriodLoss })
            Assert.NotNull(await new AccountDefaultDAO().GetAccountByDefaultTypes(type));
        // A unit type, two maintenance stages, a maintenance module of each type, and the once-off and end of service equations.
        Assert.NotEmpty(await new global::Data.DAO.RealEstate.RealEstateTemplateDAO().GetBy("", global::Data.VO.RealEstate.RealEstateTemplateVO.Kinds.PropertyType));
        // rows[^3] is index 7 of the ten counts, the MaintenanceStageVO rows.
        Assert.True(rows[^3] >= 2);
        foreach (var type in Enum.GetValues<MaintenanceModuleVO.ModuleTypes>())
            Assert.NotEmpty(await new MaintenancekindFDM().GetBy("", type));
        foreach (var type in new[] { global::Data.VO.HR.HRCommon.OnceOffCalculationSettingVO.Types.vacation_allowance, global::Data.VO.HR.HRCommon.OnceOffCalculationSettingVO.Types.EndOfService })
            Assert.NotEmpty(await new global::Data.DAO.HR.HRCommon.OnceOffCalculationSettingDAO().GetOnceOffCalculationBy(type));
        // Runs over yesterday to tomorrow in the local currency and requires only a non-empty
        // result.
        Assert.NotEmpty(await new TrialBalanceBE().GetGeneralTrialBalance(true, true, await new CurrencyDAO().GetCurrencyBy(CurrencyVO.Types.Local), null, 100, DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1), null));
    }

    [Fact]
    public void Registering_a_branch_with_the_authority_sends_a_certificate_request_and_keeps_the_answer()
    {
        // The token is Base64 of plain text, and registration is expected to store the decoded
        // text in CertificateContent.
        var certificate = Convert.ToBase64String(Encoding.UTF8.GetBytes("MIIBcertificate"));
        // The double-dollar raw string keeps single braces literal for the JSON and interpolates
        // only {{certificate}}. The authority object answers with this body and records the
        // request it received.
        using var authority = new AuthorityStandIn($$"""{"binarySecurityToken":"{{certificate}}","secret":"s3cret","dispositionMessage":"ISSUED"}""");
        var branch = new BranchVO { Code = "1", EnglishName = "Company", VatRegNo = "300000000000003", Otp = "123456", ZatcaLink = authority.Url };

        Assert.Equal("ISSUED", new BranchFDM().ZatcaRegister(ref branch));
        // The csr field sent is Base64 of text that contains the PEM label CERTIFICATE REQUEST.
        Assert.Contains("CERTIFICATE REQUEST", Encoding.UTF8.GetString(Convert.FromBase64String(authority.Received.GetProperty("csr").GetString())));
        Assert.Equal("MIIBcertificate", branch.CertificateContent);
        Assert.Equal("s3cret", branch.Secret);
        Assert.NotEmpty(branch.PrivateKey);

        // Without an OTP the same registration must be refused with BEException.
        branch.Otp = null;
        Assert.Throws<BEException>(() => new BranchFDM().ZatcaRegister(ref branch));
    }
}
