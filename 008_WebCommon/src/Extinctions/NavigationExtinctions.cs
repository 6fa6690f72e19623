using Data.VO.Accounts;
using Data.VO.HR;
using Data.VO.HR.HRCommon;
using Microsoft.AspNetCore.Components;
using WebControls.Base;
using static Data.VO.Online.WebMenuVO;

namespace WebCommon.Extinctions;

public static class NavigationExtinctions
{
    /// <summary>Opens a new document of the employee (the document page returns to the employee).</summary>
    public static void NavigateToNewDocument(this NavigationManager navigation, EmployeeVO employee) =>
        navigation.NavigateTo(RouteManager.GetRouteNewWithQuery(PageRoutes.Document, new Dictionary<string, string>
        {
            ["Kind"] = nameof(DocumentVO.Kinds.Employee),
            ["KindId"] = employee.Id.ToString()
        }));

    /// <summary>Back to the lease (from a voucher made for it); no lease, no move.</summary>
    public static void NavigateToLease(this NavigationManager navigation, Guid? leaseId, VoucherVO voucher)
    {
        if (leaseId is Guid id) navigation.NavigateTo(RouteManager.GetRoute(PageRoutes.Lease, id));
    }

    /// <summary>Opens the ledger between the dates, of the account and branch when given.</summary>
    public static void NavigateToLedger(this NavigationManager navigation, DateTime from, DateTime to, Guid? accountId = null, Guid? branchId = null)
    {
        var query = new Dictionary<string, string> { ["From"] = from.ToString("yyyy-MM-dd"), ["To"] = to.ToString("yyyy-MM-dd") };
        if (accountId != null) query["Account"] = accountId.ToString();
        if (branchId != null) query["Branch"] = branchId.ToString();
        navigation.NavigateTo(RouteManager.GetRouteWithQuery(PageRoutes.Ledger, query));
    }
}
