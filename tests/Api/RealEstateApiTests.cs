/*
 * Saves a building, an occupied unit, a tenant and a running lease for 2024, then checks them
 * through the API host. The building and unit lists must find them by code, and the lease must
 * appear in the general and running lists but not the finished one. Lease/Payments must answer one
 * entry for the lease code and 500 for an unknown code.
 */
using Data.DAO.RealEstate;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.RealEstate;
using static Tests.Api.ApiHost;

namespace Tests.Api;

[Collection("Database")]
public class RealEstateApiTests
{
    [Fact]
    public async Task Real_estates_units_and_a_running_lease_are_listed_with_the_lease_payments()
    {
        var realEstate = new RealEstateVO { Code = Unique("RE"), LocalName = Unique("Building ") };
        var unit = new RealEstateUnitVO { Code = Unique("U"), LocalName = Unique("Flat "), RealEstate = realEstate, Status = RealEstateUnitVO.Statuses.Occupied };
        var tenant = new CustomerSupplierVO { LocalName = Unique("Tenant "), Kind = CustomerSupplierVO.Kinds.Customer };
        await Persist(realEstate, unit, tenant);
        // The lease is saved after the unit and tenant it refers to.
        var lease = new LeaseVO
        {
            Code = Unique("L"), Number = await new LeaseDAO().GetLastNumber(), RealEstateUnit = unit, Tenant = tenant, Status = LeaseVO.Statuses.Running,
            StartDate = new DateTime(2024, 1, 1), EndDate = new DateTime(2024, 12, 31), ContractDate = new DateTime(2023, 12, 20), RentalValue = 12000,
            LeaseUnits = new List<LeaseUnitVO>(), InstallmentList = new List<InstallmentVO>()
        };
        await Persist(lease);

        // The filter text is the building's unique code, so exactly one entry is expected.
        var (status, body) = await Post("RealEstate/List", new { Text = realEstate.Code });
        Assert.True(status == 200, body.ToString());
        Assert.Equal(realEstate.Code, Assert.Single(body.GetProperty("list").EnumerateArray()).GetProperty("code").GetString());
        (status, body) = await Post("RealEstateUnit/List", new { Text = unit.Code });
        Assert.True(status == 200, body.ToString());
        Assert.Equal(unit.Code, Assert.Single(body.GetProperty("list").EnumerateArray()).GetProperty("code").GetString());

        // The window from 2023 to 2025 covers the contract date and the whole lease term.
        var search = new { Text = lease.Code, FromDate = new DateTime(2023, 1, 1), ToDate = new DateTime(2025, 12, 31) };
        foreach (var (route, found) in new[] { ("Lease/List", 1), ("Lease/Running/List", 1), ("Lease/Finished/List", 0) })
        {
            (status, body) = await Post(route, search);
            Assert.True(status == 200, route + body);
            // A route with nothing to list may answer without a list array, which counts as zero;
            // the finished route must give zero for a running lease.
            Assert.Equal(found, body.TryGetProperty("list", out var list) && list.ValueKind == System.Text.Json.JsonValueKind.Array ? list.GetArrayLength() : 0);
        }
        (status, body) = await Post("Lease/Payments", new[] { lease.Code });
        Assert.True(status == 200, body.ToString());
        Assert.Equal(lease.Code, Assert.Single(body.EnumerateArray()).GetProperty("code").GetString());
        // A code that no lease has makes the route answer 500.
        Assert.Equal(500, (await Post("Lease/Payments", new[] { Unique("none") })).Status);
    }
}
