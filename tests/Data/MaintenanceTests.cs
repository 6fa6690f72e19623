/*
 * Checks the maintenance-job data layer and the default-stage lookup against the test database.
 * SaveJob builds a whole job from new, uniquely coded parts: a property, customer, kind and two
 * stages, saved before the job that references them, then one detail per stage with one priced
 * item. It clears the session so tests read stored rows. Because each job gets a property of its
 * own, per-property numbering starts afresh in every test.
 */
using Data.DAO;
using Data.DAO.Maintenance;
using Data.VO.Accounts;
using Data.VO.Maintenance;

namespace Tests.Data;

public class MaintenanceTests
{
    private static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N")[..8];
    private static int UniqueNumber() => Random.Shared.Next(1_000_000, int.MaxValue);

    /// <summary>A job of a new job property with two detail lines, each at its own stage with one stage item.</summary>
    private static async Task<MaintenanceJobVO> SaveJob(MaintenanceJobDAO dao)
    {
        var property = new MaintenanceJobPropertyVO { Code = Unique("P"), Number = UniqueNumber(), IdNumber = UniqueNumber(), LocalName = Unique("Workshop ") };
        var customer = new CustomerSupplierVO { LocalName = Unique("Customer "), Kind = CustomerSupplierVO.Kinds.Customer };
        var kind = new MaintenanceModuleVO { Code = Unique("K"), Number = UniqueNumber(), LocalName = "Engine", ModuleType = MaintenanceModuleVO.ModuleTypes.MaintenanceKind };
        var received = new MaintenanceStageVO { Code = Unique("S"), Number = UniqueNumber(), LocalName = "Received" };
        var repaired = new MaintenanceStageVO { Code = Unique("S"), Number = UniqueNumber(), LocalName = "Repaired" };
        foreach (var entity in new object[] { property, customer, kind, received, repaired })
            await dao.PersistAsync(entity);

        // The job's number follows the property's last one; on a new property this is the first,
        // which the numbering test checks as 1.
        var job = new MaintenanceJobVO { MaintenanceJobProperty = property, Customer = customer, Number = await dao.GetLastNumber(property.Id) + 1, Code = Unique("J") };
        foreach (var (stage, price) in new[] { (received, 10m), (repaired, 90m) })
        {
            var jobStage = new MaintenanceJobStageVO { MaintenanceStage = stage };
            jobStage.MaintenanceStageItems.Add(new MaintenanceStageItemVO { MaintenanceJobStage = jobStage, ItemSequence = 1, Quantity = 1, ItemPrice = price, TotalNet = price, ToBeInvoiced = true });
            job.MaintenanceJobDetails.Add(new MaintenanceJobDetailsVO { MaintenanceJob = job, MaintenanceKind = kind, Quantity = 1, MaintenanceJobStage = jobStage });
        }
        // Merged as one graph: the details, job stages and stage items are reached only through
        // the job.
        await dao.MergeAsync(job);
        RepositoryBase.SessionClear();
        return job;
    }

    [Fact]
    public async Task A_maintenance_job_reads_back_with_each_line_at_its_stage_and_the_stage_items()
    {
        TestDatabase.Connect();
        var dao = new MaintenanceJobDAO();
        var job = await SaveJob(dao);

        var read = await dao.GetMaintenanceJobById(job.Id);
        RepositoryBase.SessionClear();
        Assert.Equal(job.Code, read.Code);
        Assert.Equal(new[] { "Received", "Repaired" }, read.MaintenanceJobDetails.Select(d => d.MaintenanceJobStage.MaintenanceStage.LocalName).OrderBy(n => n));
        // The two items are priced 10 and 90, so their net totals sum to 100.
        Assert.Equal(100m, read.MaintenanceJobDetails.SelectMany(d => d.MaintenanceJobStage.MaintenanceStageItems).Sum(i => i.TotalNet));
        Assert.All(read.MaintenanceJobDetails.SelectMany(d => d.MaintenanceJobStage.MaintenanceStageItems), i => Assert.True(i.ToBeInvoiced && !i.IsInvoiced));
    }

    [Fact]
    public async Task Jobs_are_numbered_per_property_and_a_code_or_number_is_taken_only_by_another_job()
    {
        TestDatabase.Connect();
        var dao = new MaintenanceJobDAO();
        var job = await SaveJob(dao);

        Assert.Equal(1, await dao.GetLastNumber(job.MaintenanceJobProperty.Id));
        Assert.Equal(job.Code, await dao.GetMaintenanceJobCode(job.MaintenanceJobProperty.Id));
        Assert.Equal(job.Id, (await dao.getLast(job.MaintenanceJobProperty.Id)).Id);
        // The only job of its property has no next one.
        Assert.Null(await dao.getNext(job.Number, job.MaintenanceJobProperty.Id));
        // The job is not a duplicate of itself; a new job with its code, or with its number on the
        // same property, is.
        Assert.False(await dao.isCodeExist(job));
        Assert.False(await dao.isNumberExist(job));
        Assert.True(await dao.isCodeExist(new MaintenanceJobVO { Code = job.Code }));
        Assert.True(await dao.isNumberExist(new MaintenanceJobVO { Number = job.Number, MaintenanceJobProperty = job.MaintenanceJobProperty }));
    }

    [Fact]
    public async Task The_default_stage_is_the_one_of_the_lowest_number_among_several()
    {
        TestDatabase.Connect();
        var dao = new MaintenanceStageDAO();
        // Saves two stages with random numbers so several exist; the default must then have the
        // number GetFirstNumber gives, whatever other stages are stored.
        foreach (var name in new[] { "Received", "Repaired" })
            await dao.PersistAsync(new MaintenanceStageVO { Code = Unique("S"), Number = UniqueNumber(), LocalName = name });

        var stage = await new global::Business.Maintenance.MaintenanceStageBE().GetMaintenanceJobDefault();
        Assert.Equal(await dao.GetFirstNumber(), stage!.Number);
    }
}
