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
}
