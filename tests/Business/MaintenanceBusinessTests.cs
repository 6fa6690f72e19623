/*
 * Exercises the maintenance business classes against the shared database: jobs moving between
 * stages, requests drawing quantities from contract kinds, the check of paid amounts on stage
 * items, contract types that spread revenue, and deleting contract cancellations. Each test logs
 * in a fresh user and builds its records through static helpers. The helpers persist reference
 * rows with unique codes and numbers, then clear the repository session so the business classes
 * get detached objects, as a screen would hand them over. Results are read back after another
 * session clear, so the asserts see what was stored and not what the session still holds.
 */
using Business;
using Business.Maintenance;
using Data.DAO;
using Data.DAO.Maintenance;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.FixedAsset;
using Data.VO.Maintenance;
using static Tests.Business.BusinessSession;

namespace Tests.Business;

/// <summary>
/// xUnit runs the tests of one collection one after another, so the classes in the Database
/// collection do not write to the shared database at the same time.
/// </summary>
[Collection("Database")]
public class MaintenanceBusinessTests
{
    /// <summary>
    /// Next has an exclusive upper bound, so this gives 1,000,000 to int.MaxValue - 1, which makes
    /// a number already stored by an earlier run unlikely to come up again.
    /// </summary>
    static int UniqueNumber() => Random.Shared.Next(1_000_000, int.MaxValue);

    /// <summary>
    /// The module type decides which list the module belongs to (element, model, kind, part or
    /// defect); the code comes from Unique and the number from UniqueNumber.
    /// </summary>
    static MaintenanceModuleVO Module(MaintenanceModuleVO.ModuleTypes type, string name) =>
        new() { Code = Unique("M"), Number = UniqueNumber(), LocalName = name, ModuleType = type };

    /// <summary>
    /// A new job of a workshop (that hides defects and parts) for a customer, with one engine line
    /// at the stage given, whose stage item of 100 is paid by the customer with the amount given.
    /// </summary>
    static async Task<(MaintenanceJobVO Job, MaintenanceStageVO Repaired)> NewJob(decimal customerAmount)
    {
        // NewGoods clears the session before it returns, so the item and store are detached like
        // everything else the job refers to.
        var goods = await StoreBusinessTests.NewGoods();
        var property = new MaintenanceJobPropertyVO { Code = Unique("P"), Number = UniqueNumber(), IdNumber = UniqueNumber(), LocalName = Unique("Workshop "),
            HideMaintenanceDefective = true, HideMaintenancePart = true };
        var customer = new CustomerSupplierVO { Code = Unique("C"), LocalName = Unique("Customer "), Kind = CustomerSupplierVO.Kinds.Customer };
        var (element, model, kind) = (Module(MaintenanceModuleVO.ModuleTypes.MaintenanceElement, "Car"),
            Module(MaintenanceModuleVO.ModuleTypes.MaintenanceModel, "Sedan"), Module(MaintenanceModuleVO.ModuleTypes.MaintenanceKind, "Engine"));
        var received = new MaintenanceStageVO { Code = Unique("S"), Number = UniqueNumber(), LocalName = "Received" };
        var repaired = new MaintenanceStageVO { Code = Unique("S"), Number = UniqueNumber(), LocalName = "Repaired" };
        // Every record the job will point at is stored first, one call each, so the job's save
        // only has to link to existing rows.
        foreach (var entity in new object[] { property, customer, element, model, kind, received, repaired })
            await new RepositoryBase().PersistAsync(entity);
        // After this the job refers to detached instances, the way a screen hands over records it
        // read in an earlier request.
        RepositoryBase.SessionClear();

        // The code relies on the new job already having a first detail row, because index 0 is
        // replaced below and not added.
        var job = await new MaintenanceJobBE().GetNew(property);
        (job.MaintenanceElement, job.MaintenanceModel, job.Customer) = (element, model, customer);
        // Only the Received stage is attached here; Repaired is handed back so a test can move the
        // line to it later.
        var stage = new MaintenanceJobStageVO { MaintenanceStage = received };
        // TotalNet 100 is quantity 1 times price 100. The customer amount is compared with this
        // total, so 100 passes while 120 or 80 are refused in the payment test.
        stage.MaintenanceStageItems.Add(new MaintenanceStageItemVO { Item = goods.Item, Store = goods.Store, Quantity = 1, ItemPrice = 100, TotalNet = 100,
            PaymentKind = MaintenanceStageItemVO.PaymentKinds.Customer, CustomerAmount = customerAmount });
        job.MaintenanceJobDetails[0] = new MaintenanceJobDetailsVO { MaintenanceKind = kind, Quantity = 1, MaintenanceJobStage = stage };
        return (job, repaired);
    }

    [Fact]
    public async Task A_maintenance_job_is_saved_at_its_first_stage_and_moved_to_the_next()
    {
        LogIn(await NewUser());
        var (job, repaired) = await NewJob(100);
        var be = new MaintenanceJobBE();
        // The first Persist stores the new job with its one engine line at the Received stage.
        await be.Persist(job);
        RepositoryBase.SessionClear();

        var read = await be.GetMaintenanceJobById(job.Id);
        // Only the engine line has a kind; any other row the read job carries is skipped by the
        // filter.
        var line = read.MaintenanceJobDetails.Single(o => o.MaintenanceKind != null);
        Assert.Equal("Received", line.MaintenanceJobStage.MaintenanceStage.LocalName);
        // Rows without an item are left out, so the sum is the single stage item's 100.
        Assert.Equal(100m, line.MaintenanceJobStage.MaintenanceStageItems.Where(o => o.Item != null).Sum(o => o.TotalNet));

        // The screen saves the job it read.
        line.MaintenanceJobStage.MaintenanceStage = repaired;
        // The object read back is saved again, not the one first built, so this save is an update
        // of the stored job.
        await be.Persist(read);
        RepositoryBase.SessionClear();
        // The job is read once more after the clear, so the new stage name comes from the
        // database.
        Assert.Equal("Repaired", (await be.GetMaintenanceJobById(job.Id)).MaintenanceJobDetails.Single(o => o.MaintenanceKind != null).MaintenanceJobStage.MaintenanceStage.LocalName);
    }

    /// <summary>
    /// A contract with a kind of work for each (quantity, delivered) given, and a new request made
    /// on it (not yet approved) that asks 2 of each kind.
    /// </summary>
    static async Task<(MaintenanceRequestVO Request, Guid ContractId)> NewContractRequest(params (decimal Quantity, decimal Delivered)[] kinds)
    {
        var dao = new RepositoryBase();
        var customer = new CustomerSupplierVO { Code = Unique("C"), LocalName = Unique("Customer "), Kind = CustomerSupplierVO.Kinds.Customer };
        var (element, model, part, defect) = (Module(MaintenanceModuleVO.ModuleTypes.MaintenanceElement, "Car"), Module(MaintenanceModuleVO.ModuleTypes.MaintenanceModel, "Sedan"),
            Module(MaintenanceModuleVO.ModuleTypes.MaintenancePart, "Pipe"), Module(MaintenanceModuleVO.ModuleTypes.MaintenanceDefective, "Cracked"));
        var property = new MaintenanceRequestPropertyVO { Code = Unique("R"), Number = UniqueNumber(), IdNumber = UniqueNumber(), LocalName = Unique("Requests ") };
        var contract = new MaintenanceContractVO { Code = Unique("K"), Number = UniqueNumber(), Customer = customer };
        foreach (var entity in new object[] { customer, element, model, part, defect, property, contract })
            await dao.PersistAsync(entity);
        // works is filled in the same order as kinds, so works[i] lines up with
        // request.RequestKinds[i] below.
        var works = new List<MaintenanceModuleVO>();
        foreach (var (quantity, delivered) in kinds)
        {
            works.Add(Module(MaintenanceModuleVO.ModuleTypes.MaintenanceKind, "Service"));
            await dao.PersistAsync(works[^1]);
            // What a kind has left is Quantity minus QuantityDelivered: (3, 2) leaves 1, (5, 0)
            // leaves 5.
            await dao.PersistAsync(new MaintenanceContractKindVO { MaintenanceContract = contract, MaintenanceKind = works[^1], Quantity = quantity, QuantityDelivered = delivered });
        }
        RepositoryBase.SessionClear();

        // The loop below writes into RequestKinds[i] without adding rows, so the new request must
        // already have a row for each kind given.
        var request = await new MaintenanceRequestBE().GetNew(property);
        (request.Customer, request.MaintenanceElement, request.MaintenanceModel) = (customer, element, model);
        // The contract is read through its DAO, so the request carries it with its contract kinds
        // as stored.
        request.MaintenanceContract = await new MaintenanceContractDAO().GetMaintenanceContractById(contract.Id);
        for (var i = 0; i < works.Count; i++)
            (request.RequestKinds[i].MaintenanceKind, request.RequestKinds[i].MaintenancePart, request.RequestKinds[i].MaintenanceDefective, request.RequestKinds[i].Quantity) = (works[i], part, defect, 2);
        return (request, contract.Id);
    }

    /// <summary>The delivered quantity of each kind of the stored contract, by the kind's quantity.</summary>
    static async Task<decimal[]> Delivered(Guid contractId)
    {
        RepositoryBase.SessionClear();
        // Sorting by Quantity returns the kinds in the order they were given, as long as the tests
        // give each kind a different quantity.
        return (await new MaintenanceContractDAO().GetMaintenanceContractById(contractId)).ContractKinds.OrderBy(o => o.Quantity).Select(o => o.QuantityDelivered).ToArray();
    }

    [Fact]
    public async Task An_approved_request_is_charged_to_each_contract_kind_with_enough_quantity_left_also_after_one_used_up()
    {
        LogIn(await NewUser());
        // The 2 asked of the middle kind are more than the 1 it has left.
        var (request, contractId) = await NewContractRequest((1, 1), (3, 2), (5, 0));
        // An Active status is what makes the request approved, so this Persist charges its 2 per
        // kind to the contract.
        request.Status = MaintenanceContractVO.Statuses.Active;

        await new MaintenanceRequestBE().Persist(request);
        // (1, 1) has 0 left and (3, 2) has 1 left, so both stay as they were; (5, 0) has 5 left
        // and goes from 0 to 2 delivered.
        Assert.Equal(new[] { 1m, 2m, 2m }, await Delivered(contractId));
    }

    [Fact]
    public async Task Cancelling_a_request_that_was_never_approved_gives_nothing_back_to_its_contract()
    {
        LogIn(await NewUser());
        var (request, contractId) = await NewContractRequest((5, 0));
        var be = new MaintenanceRequestBE();
        // The request is saved with its default status, not Active, so it was never approved.
        await be.Persist(request);

        request.DeletedReason = "Entered twice";
        await be.Delete(request);
        // The only kind still shows 0 delivered: the delete gave nothing back because nothing had
        // been charged.
        Assert.Equal(new[] { 0m }, await Delivered(contractId));
    }

    [Fact]
    public async Task A_stage_item_whose_paid_amounts_are_above_or_below_its_total_is_refused()
    {
        LogIn(await NewUser());
        // Paid by the customer (120, 80), or shared by the customer and the insurance (50 + 30).
        foreach (var (kind, customerAmount, insuranceAmount) in new[] { (MaintenanceStageItemVO.PaymentKinds.Customer, 120m, 0m),
            (MaintenanceStageItemVO.PaymentKinds.Customer, 80m, 0m), (MaintenanceStageItemVO.PaymentKinds.Maintenance, 50m, 30m) })
        {
            // Each case builds a fresh job, so a refused save leaves nothing behind for the next
            // case.
            var (job, _) = await NewJob(customerAmount);
            var item = job.MaintenanceJobDetails[0].MaintenanceJobStage.MaintenanceStageItems[0];
            (item.PaymentKind, item.InsuranceAmount) = (kind, insuranceAmount);

            var error = await Assert.ThrowsAsync<BEException>(() => new MaintenanceJobBE().Persist(job));
            // All three cases miss the total of 100: 120 is above it, 80 is below it, and 50 + 30
            // = 80 is below it as well.
            Assert.Equal((int)BEException.MessageNumber.AmountMustBeEqualTo, error.HResult);
        }
    }

    [Fact]
    public async Task A_contract_type_that_spreads_revenue_gets_a_main_amortization_for_its_contracts_to_hang_under()
    {
        LogIn(await NewUser());
        var be = new MaintenanceContractPropertyBE();
        // Setting EnableExpenseAndRevenueAllocation to Yes is what the test expects to make
        // Persist create the amortization node.
        var property = await be.GetNew();
        (property.LocalName, property.EnableExpenseAndRevenueAllocation) = (Unique("Contracts "), CommonVO.ToggleOption.Yes);
        await be.Persist(property);
        RepositoryBase.SessionClear();

        // The amortization is read through the DAO after a clear, so its name and node type are
        // the stored ones.
        var amortization = (await new MaintenanceContractPropertyDAO().GetMaintenanceContractById(property.Id)).Amortization;
        Assert.Equal((property.LocalName, AmortizationVO.NodeTypes.Main), (amortization.LocalName, amortization.NodeType));
    }

    [Fact]
    public async Task A_contract_cancellation_is_deleted_unless_its_contract_has_a_request()
    {
        LogIn(await NewUser());
        var be = new ContractCancelBE();
        // The helper saves a cancellation for the contract given and clears the session, so
        // DeleteById then works on the stored row.
        async Task<ContractCancelVO> Cancel(MaintenanceContractVO contract)
        {
            var cancel = new ContractCancelVO { Code = Unique("X"), Number = UniqueNumber(), CanceledDate = DateTime.Today, MaintenanceContract = contract };
            await be.Persist(cancel);
            RepositoryBase.SessionClear();
            return cancel;
        }

        // NewContractRequest builds the request without saving it, so this contract has no request
        // and its cancellation can be deleted.
        var cancel = await Cancel((await NewContractRequest((5, 0))).Request.MaintenanceContract);
        await be.DeleteById(cancel.Id);
        Assert.Null(await new ContractCancelDAO().GetContractCancelById(cancel.Id));

        var (request, _) = await NewContractRequest((5, 0));
        // This time the request is saved, which gives the second contract a dependency that blocks
        // deleting its cancellation.
        await new MaintenanceRequestBE().Persist(request);
        cancel = await Cancel(request.MaintenanceContract);
        var error = await Assert.ThrowsAsync<BEException>(() => be.DeleteById(cancel.Id));
        Assert.Equal((int)BEException.MessageNumber.CanNOTDeleteHaveDependencies, error.HResult);
    }
}
