/*
 * A Blazor component that builds its markup in code as four dashboard cards: a monthly
 * receipts-versus-payments bar chart, a tenant and landlord grid, quick navigation buttons and a
 * grid of recent vouchers. The three public lists feed the chart and grids, and LoadData refills
 * them from the voucher, customer and representative data classes. Nothing in this class calls
 * LoadData or StateHasChanged, so the owner decides when data loads and when the new lists are
 * rendered. PageBase is used both for showing load errors and for navigation.
 */
using DevExpress.Blazor;
using WebCommon.Components.Pages.DashboardWidgets;
using FDM;
using FDM.Accounts;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Linq.Expressions;
using WebCommon.Base;

namespace WebCommon.Components.Pages.DashboardWidgets;
public class ManagementDashboard : ComponentBase
{
    /// <summary>
    /// Host page used for error display and route navigation; it is dereferenced without a null
    /// check.
    /// </summary>
    [Parameter]
    public PageBase PageBase { get; set; }

    /// <summary>
    /// Each list starts empty so the first render shows empty widgets, and loading swaps in a new
    /// list rather than changing the old one.
    /// </summary>
    public IList<FinancialSummaryVO> FinancialSummary { get; set; } = new List<FinancialSummaryVO>();
    public IList<TenantLandlordRow> TenantLandlordList { get; set; } = new List<TenantLandlordRow>();
    public IList<VoucherRow> RecentVouchers { get; set; } = new List<VoucherRow>();

    /// <summary>
    /// Top-level sequence numbers rise by card (0–8, 10–16, 20–24, 30–64, 70–75) so the diff
    /// algorithm sees a stable order. Each quick action takes five numbers from its base, so the
    /// bases sit ten apart.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "dashboard-grid");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "dashboard-card dashboard-card-wide");
        builder.AddMarkupContent(4, "<h3><i class=\"fas fa-chart-line\"></i> Financial Summary</h3>");
        builder.OpenComponent<DxChart<FinancialSummaryVO>>(5);
        builder.AddComponentParameter(6, "Data", FinancialSummary);
        builder.AddComponentParameter(7, "Height", "300px");
        // The legend and both bar series share Month as the argument, so Revenue and Expenses bars
        // are grouped side by side per month. The fragment gets its own builder, so its sequence
        // numbers start again at 0.
        builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(chart =>
        {
            chart.OpenComponent<DxChartLegend>(0);
            chart.AddComponentParameter(1, "Position", RelativePosition.Outside);
            chart.CloseComponent();
            chart.OpenComponent<DxChartBarSeries<FinancialSummaryVO, string, decimal>>(10);
            chart.AddComponentParameter(11, "Name", "Revenue");
            chart.AddComponentParameter(12, "ArgumentField", (Expression<Func<FinancialSummaryVO, string>>)(s => s.Month));
            chart.AddComponentParameter(13, "ValueField", (Expression<Func<FinancialSummaryVO, decimal>>)(s => s.Revenue));
            chart.CloseComponent();
            chart.OpenComponent<DxChartBarSeries<FinancialSummaryVO, string, decimal>>(20);
            chart.AddComponentParameter(21, "Name", "Expenses");
            chart.AddComponentParameter(22, "ArgumentField", (Expression<Func<FinancialSummaryVO, string>>)(s => s.Month));
            chart.AddComponentParameter(23, "ValueField", (Expression<Func<FinancialSummaryVO, decimal>>)(s => s.Expenses));
            chart.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "dashboard-card");
        builder.AddMarkupContent(12, "<h3><i class=\"fas fa-users\"></i> Tenants & Landlords</h3>");
        builder.OpenComponent<DxGrid>(13);
        builder.AddComponentParameter(14, "Data", TenantLandlordList);
        builder.AddComponentParameter(15, "ShowFilterRow", true);
        // Field names passed to AddColumn must match TenantLandlordRow property names, because the
        // grid binds columns by name.
        builder.AddComponentParameter(16, "Columns", (RenderFragment)(columns =>
        {
            AddColumn(columns, 0, "Name", "Name");
            AddColumn(columns, 10, "Type", "Type");
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "dashboard-card");
        builder.AddMarkupContent(22, "<h3><i class=\"fas fa-bolt\"></i> Quick Actions</h3>");
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "quick-actions");
        AddQuickAction(builder, 30, "Users", "fas fa-user", Data.VO.Online.WebMenuVO.PageRoutes.User);
        AddQuickAction(builder, 40, "Settings", "fas fa-cog", Data.VO.Online.WebMenuVO.PageRoutes.Settings);
        AddQuickAction(builder, 50, "Vouchers", "fas fa-file-invoice", Data.VO.Online.WebMenuVO.PageRoutes.Voucher);
        AddQuickAction(builder, 60, "Trial Balance", "fas fa-balance-scale", Data.VO.Online.WebMenuVO.PageRoutes.TrialBalance);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(70, "div");
        builder.AddAttribute(71, "class", "dashboard-card dashboard-card-wide");
        builder.AddMarkupContent(72, "<h3><i class=\"fas fa-receipt\"></i> Recent Vouchers</h3>");
        builder.OpenComponent<DxGrid>(73);
        builder.AddComponentParameter(74, "Data", RecentVouchers);
        // "d" and "c" are standard .NET short-date and currency formats, applied with the current
        // culture.
        builder.AddComponentParameter(75, "Columns", (RenderFragment)(columns =>
        {
            AddColumn(columns, 0, "Code", "Voucher #");
            AddColumn(columns, 10, "Date", "Date", "d");
            AddColumn(columns, 20, "Type", "Type");
            AddColumn(columns, 30, "Amount", "Amount", "c");
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// A column uses up to four sequence numbers from its base (sequence to sequence+3), so callers
    /// space columns ten apart.
    /// </summary>
    private static void AddColumn(RenderTreeBuilder builder, int sequence, string fieldName, string caption, string displayFormat = null)
    {
        builder.OpenComponent<DxGridDataColumn>(sequence);
        builder.AddComponentParameter(sequence + 1, "FieldName", fieldName);
        builder.AddComponentParameter(sequence + 2, "Caption", caption);
        // With no format, sequence+3 is simply skipped, and the grid's default formatting applies.
        if (displayFormat != null)
            builder.AddComponentParameter(sequence + 3, "DisplayFormat", displayFormat);
        builder.CloseComponent();
    }

    private void AddQuickAction(RenderTreeBuilder builder, int sequence, string text, string iconCssClass, Data.VO.Online.WebMenuVO.PageRoutes pageRoute)
    {
        builder.OpenComponent<DxButton>(sequence);
        builder.AddComponentParameter(sequence + 1, "Text", text);
        // Passing this as the receiver makes the component re-render after the click. The lambda
        // captures this button's own pageRoute.
        builder.AddComponentParameter(sequence + 2, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateTo(pageRoute)));
        builder.AddComponentParameter(sequence + 3, "IconCssClass", iconCssClass);
        builder.AddComponentParameter(sequence + 4, "CssClass", "mb-2");
        builder.CloseComponent();
    }

    public async Task LoadData()
    {
        // The loads run one after another, so a failure stops the later ones. Lists already loaded
        // keep their new data, and the rest keep their previous contents.
        try
        {
            await LoadFinancialSummary();
            await LoadTenantLandlordList();
            await LoadRecentVouchers();
        }
        catch (Exception exc)
        {
            PageBase.ShowException(exc, "Error");
        }
    }

    private async Task LoadFinancialSummary()
    {
        var voucherFDM = new VoucherFDM();
        // If today falls in month M, this is day 1 of month M-5, which covers six calendar months
        // including the current partial one. AddMonths carries the change across a year boundary.
        var fromDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-5);
        var vouchers = await voucherFDM.GetVoucherListBy(new VoucherFDM.Search
        {
            From = fromDate,
            To = DateTime.Now
        });

        // Grouping by year and month, then sorting by both, keeps a span like Nov–Apr in order,
        // even though the "MMM" label drops the year. Months with no vouchers get no bar at all.
        // Only Receipt vouchers count as revenue and only Payment vouchers as expenses; other
        // kinds are left out.
        FinancialSummary = vouchers
            .GroupBy(v => new { v.VoucherDate.Year, v.VoucherDate.Month })
            .OrderBy(g => g.Key.Year).ThenBy(g => g.Key.Month)
            .Select(g => new FinancialSummaryVO
            {
                Month = new DateTime(g.Key.Year, g.Key.Month, 1).ToString("MMM"),
                Revenue = g.Where(v => v.VoucherKind == Data.VO.Accounts.VoucherVO.VoucherKinds.Receipt).Sum(v => v.LocalTotal),
                Expenses = g.Where(v => v.VoucherKind == Data.VO.Accounts.VoucherVO.VoucherKinds.Payment).Sum(v => v.LocalTotal)
            }).ToList();
    }

    private async Task LoadTenantLandlordList()
    {
        var customerFDM = new CustomerSupplierFDM();
        var repFDM = new FDM.Accounts.Representative.RepresentativeFDM();

        // Tenants are Sub-type customers, and landlords are Sub-type representatives of the Owner
        // kind.
        var tenants = await customerFDM.GetAll(Data.VO.Accounts.CustomerSupplierVO.Kinds.Customer, Data.VO.Accounts.CustomerSupplierVO.NodeTypes.Sub);
        var landlords = await repFDM.GetAll(Data.VO.Accounts.AccountVO.NodeTypes.Sub, Data.VO.Accounts.Representative.RepresentativeVO.Kinds.Owner);

        // All tenants come first, then all landlords. A name found in both sources appears twice,
        // once with each Type.
        TenantLandlordList = tenants.Select(t => new TenantLandlordRow { Name = t.Name, Type = "Tenant" })
            .Concat(landlords.Select(l => new TenantLandlordRow { Name = l.Name, Type = "Landlord" }))
            .ToList();
    }

    /// <summary>
    /// Takes vouchers from the last 30 days counted from now, newest first, and keeps at most ten.
    /// OrderByDescending is stable, so vouchers with the same date keep their source order.
    /// </summary>
    private async Task LoadRecentVouchers()
    {
        var voucherFDM = new VoucherFDM();
        var vouchers = await voucherFDM.GetVoucherListBy(new VoucherFDM.Search
        {
            From = DateTime.Now.AddDays(-30),
            To = DateTime.Now
        });

        RecentVouchers = vouchers.OrderByDescending(v => v.VoucherDate).Take(10).Select(v => new VoucherRow
        {
            Code = v.Code.ToString(),
            Date = v.VoucherDate,
            Type = v.VoucherKindDescription,
            Amount = v.LocalTotal
        }).ToList();
    }

    /// <summary>
    /// Uses the host page's router; the extra arguments are passed through unchanged.
    /// </summary>
    private void NavigateTo(Data.VO.Online.WebMenuVO.PageRoutes pageRoute)
    {
        PageBase.NavigateTo(pageRoute, null, false);
    }

    /// <summary>
    /// Chart point for one month. Month is the three-letter label used as the chart argument.
    /// </summary>
    public class FinancialSummaryVO
    {
        public string Month { get; set; } = string.Empty;
        public decimal Revenue { get; set; }
        public decimal Expenses { get; set; }
    }

    /// <summary>
    /// Grid row merging tenants and landlords. Type holds the literal "Tenant" or "Landlord".
    /// </summary>
    public class TenantLandlordRow
    {
        public string Name { get; set; } = string.Empty;
        public string Type { get; set; } = string.Empty;
    }

    /// <summary>
    /// Flattened voucher for the recent-vouchers grid. Code is stored as text, and Amount is the
    /// voucher's LocalTotal.
    /// </summary>
    public class VoucherRow
    {
        public string Code { get; set; } = string.Empty;
        public DateTime Date { get; set; }
        public string Type { get; set; } = string.Empty;
        public decimal Amount { get; set; }
    }
}
