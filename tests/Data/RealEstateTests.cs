/*
 * Tests the lease and unit DAOs against the database on a lease that SaveLease builds anew for
 * each test. The tests cover reading the lease back with its relations, duplicate code and number
 * checks, the unit report, and payment totals drawn from vouchers. Each test connects first, and
 * SaveLease clears the session so that later reads hit the database.
 */
using Data.DAO;
using Data.DAO.RealEstate;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.RealEstate;

namespace Tests.Data;

public class RealEstateTests
{
    /// <summary>
    /// The prefix followed by the first 8 hex digits of a new Guid.
    /// </summary>
    private static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N")[..8];

    /// <summary>A running lease of a unit (and a second unit) for a new tenant, with two installments, saved.</summary>
    private static async Task<LeaseVO> SaveLease(LeaseDAO dao)
    {
        var realEstate = new RealEstateVO { Code = Unique("RE"), LocalName = Unique("Building ") };
        var unit = new RealEstateUnitVO { Code = Unique("U"), LocalName = Unique("Flat "), RealEstate = realEstate, Status = RealEstateUnitVO.Statuses.Occupied };
        var second = new RealEstateUnitVO { Code = Unique("U"), LocalName = Unique("Flat "), RealEstate = realEstate, Status = RealEstateUnitVO.Statuses.Occupied };
        var tenant = new CustomerSupplierVO { LocalName = Unique("Tenant "), Kind = CustomerSupplierVO.Kinds.Customer };
        // Saved in dependency order: the building before its units, and the units and tenant
        // before the lease.
        foreach (var entity in new object[] { realEstate, unit, second, tenant })
            await dao.PersistAsync(entity);
        var lease = new LeaseVO
        {
            Code = Unique("L"), Number = await dao.GetLastNumber(), RealEstateUnit = unit, Tenant = tenant, Status = LeaseVO.Statuses.Running,
            StartDate = new DateTime(2024, 1, 1), EndDate = new DateTime(2024, 12, 31), ContractDate = new DateTime(2023, 12, 20), RentalValue = 12000,
            LeaseUnits = new List<LeaseUnitVO>(), InstallmentList = new List<InstallmentVO>()
        };
        // The second unit joins the lease through LeaseUnits and is not its main unit.
        lease.LeaseUnits.Add(new LeaseUnitVO { LeaseParent = lease, Unit = second });
        // The two installments of 6000 add up to the rental value of 12000.
        lease.InstallmentList.Add(new InstallmentVO { Lease = lease, ItemSequence = 1, Date = lease.StartDate, Amount = 6000 });
        lease.InstallmentList.Add(new InstallmentVO { Lease = lease, ItemSequence = 2, Date = new DateTime(2024, 7, 1), Amount = 6000 });
        await dao.PersistAsync(lease);
        // Clears the shared session so that callers read the lease from the database.
        RepositoryBase.SessionClear();
        return lease;
    }

    [Fact]
    public async Task A_lease_of_a_unit_reads_back_with_its_tenant_units_and_installments()
    {
        TestDatabase.Connect();
        var dao = new LeaseDAO();
        var lease = await SaveLease(dao);

        var read = await dao.GetLeaseBy(lease.Id);
        RepositoryBase.SessionClear();
        Assert.Equal(lease.Code, read.Code);
        Assert.Equal(lease.RealEstateUnit.Code, read.RealEstateUnit.Code);
        Assert.Equal(lease.Tenant.LocalName, read.Tenant.LocalName);
        // The second unit comes back as the lease's only extra unit.
        Assert.Equal(lease.LeaseUnits[0].Unit.Id, Assert.Single(read.LeaseUnits).Unit.Id);
        // 6000 + 6000 = 12000, matching the rental value.
        Assert.Equal(12000m, read.InstallmentList.Sum(i => i.Amount));
        Assert.Equal(LeaseVO.Statuses.Running, await dao.GetleaseStatus(lease.Id));
        // GetRealEstateUnit answers the id of the lease's main unit.
        Assert.Equal(lease.RealEstateUnit.Id, await dao.GetRealEstateUnit(lease));
    }

    [Fact]
    public async Task Lease_codes_and_numbers_are_duplicates_only_on_another_lease()
    {
        TestDatabase.Connect();
        var dao = new LeaseDAO();
        var lease = await SaveLease(dao);

        // The saved lease is not counted as a duplicate of itself.
        Assert.False(await dao.isCodeExist(lease));
        Assert.False(await dao.isNumberExist(lease));
        // A new lease with no id but the same code and number counts as a duplicate of the saved
        // one.
        var other = new LeaseVO { Code = lease.Code, Number = lease.Number };
        Assert.True(await dao.isCodeExist(other));
        Assert.True(await dao.isNumberExist(other));
        // Once a lease is saved, GetLastNumber answers a number above it.
        Assert.True(await dao.GetLastNumber() > lease.Number);
    }

    [Fact]
    public async Task The_unit_report_shows_the_running_lease_of_each_unit()
    {
        TestDatabase.Connect();
        var dao = new LeaseDAO();
        var lease = await SaveLease(dao);

        // Only the unit id and IsReport narrow the search; the other arguments are passed empty,
        // null or zero.
        var rows = await new RealEstateUnitDAO().GetRealEstateUnitListBy(Guid.Empty, null, 0, 0, null, null,
            realEstateIds: new List<Guid>(), realEstateUnitId: lease.RealEstateUnit.Id, IsReport: true);
        var unit = Assert.Single(rows);
        // The report row of the unit carries its running lease and that lease's tenant.
        Assert.Equal(lease.Code, unit.Lease.Code);
        Assert.Equal(lease.Tenant.LocalName, unit.Lease.Tenant.LocalName);
    }

    [Fact]
    public async Task A_lease_s_payments_add_up_by_kind_with_returned_cheques_apart()
    {
        TestDatabase.Connect();
        var dao = new LeaseDAO();
        var lease = await SaveLease(dao);
        var cash = new VoucherVO { Lease = lease, VoucherType = VoucherVO.VoucherTypes.Cash, LocalTotal = 500 };
        var pdc = new VoucherVO { Lease = lease, VoucherType = VoucherVO.VoucherTypes.PDC, LocalTotal = 700 };
        pdc.VoucherCheques.Add(new VoucherChequeVO { VoucherMain = pdc, LocalAmount = 400, AmountPaid = 100 });
        // This 300 cheque is marked returned, so it is counted apart from the 400 one.
        pdc.VoucherCheques.Add(new VoucherChequeVO { VoucherMain = pdc, LocalAmount = 300, chequeStatus = VoucherChequeVO.ChequeStatuses.Returned });
        await dao.PersistAsync(cash);
        await dao.PersistAsync(pdc);
        RepositoryBase.SessionClear();

        // The single row is an object array whose first element is the lease id.
        var row = (object[])Assert.Single(await dao.getLeasePayments(new List<Guid> { lease.Id }));
        // id, cash count and total, cheques, returned cheques, PDCs with the amount left, collected cheques.
        Assert.Equal(new decimal[] { 1, 500, 1, 400, 1, 300, 1, 300, 1, 100 }, row.Skip(1).Select(Convert.ToDecimal));
    }
}
