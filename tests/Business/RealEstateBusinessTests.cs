using Business.RealEstate;
using Data.DAO;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.RealEstate;
using static Tests.Business.BusinessSession;

namespace Tests.Business;

[Collection("Database")]
public class RealEstateBusinessTests
{
    [Fact]
    public async Task A_lease_saved_with_its_installments_numbers_and_names_them()
    {
        LogIn(await NewUser());
        var dao = new RepositoryBase();
        var realEstate = new RealEstateVO { Code = Unique("RE"), LocalName = Unique("Building ") };
        var unit = new RealEstateUnitVO { Code = Unique("U"), LocalName = Unique("Flat "), RealEstate = realEstate, Status = RealEstateUnitVO.Statuses.Available };
        var tenant = new CustomerSupplierVO { Code = Unique("C"), LocalName = Unique("Tenant "), Kind = CustomerSupplierVO.Kinds.Customer };
        foreach (var entity in new object[] { realEstate, unit, tenant })
            await dao.PersistAsync(entity);
        // The single row of real estate settings that the settings page saves.
        if (await new global::Data.DAO.Settings.RealEstateSettingDAO().GetRealEstateSetting() == null)
            await dao.PersistAsync(new global::Data.VO.Settings.RealEstateSettingVO());
        RepositoryBase.SessionClear();

        var be = new LeaseBE();
        var lease = await be.GetNewLease();
        (lease.RealEstateUnit, lease.Tenant, lease.StartDate, lease.EndDate, lease.RentalValue) = (unit, tenant, new DateTime(2033, 1, 1), new DateTime(2033, 12, 31), 12000);
        lease.LeaseUnits = new List<LeaseUnitVO>();
        lease.InstallmentList = new List<InstallmentVO>
        {
            new() { Lease = lease, Date = new DateTime(2033, 1, 1), Amount = 6000 },
            new() { Lease = lease, Date = new DateTime(2033, 7, 1), Amount = 6000 },
            new() { Lease = lease, Date = new DateTime(2033, 9, 1), Amount = 0 },
        };
        await be.Persist(lease);
        RepositoryBase.SessionClear();

        // LeaseBE.GetLeaseBy reads the entry voucher three joins deep, more columns than PostgreSQL
        // allows in one query (1664), so the lease is read back through its DAO.
        var read = await new global::Data.DAO.RealEstate.LeaseDAO().GetLeaseBy(lease.Id);
        var installments = read.InstallmentList.OrderBy(o => o.ItemSequence).ToList();
        // The empty installment is dropped; the others are numbered on from the first one's number.
        Assert.Equal(new[] { 1, 2 }, installments.Select(o => o.ItemSequence));
        Assert.Equal(installments[0].Number + 1, installments[1].Number);
        Assert.StartsWith("2nd Installment: Amount 6000", installments[1].LocalName);
    }
}
