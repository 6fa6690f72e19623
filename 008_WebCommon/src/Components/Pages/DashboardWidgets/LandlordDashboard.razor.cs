/*
 * Renders a landlord dashboard with four cards: a pie chart of occupied units per property, a bar
 * chart of lease income collected per month over the last six months, a filterable grid of tenants
 * on running leases, and quick-action buttons that navigate to other pages. The render tree is
 * built by hand, and the chart series and grid columns are supplied as RenderFragment callbacks.
 * The three data lists start empty and are filled only when the host calls LoadData. Each loader
 * resolves the current user's landlord and real estates through RepresentativeFDM, and any failure
 * is reported through PageBase.ShowException.
 */
using Data.VO;
using Data.VO.Accounts;
using Data.VO.Online;
using Data.VO.RealEstate;
using DevExpress.Blazor;
using FDM;
using FDM.Accounts.Representative;
using FDM.RealEstate;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq.Expressions;
using WebCommon.Base;

namespace WebCommon.Components.Pages.DashboardWidgets
{
    /// <summary>
    /// The UI is built in BuildRenderTree rather than markup. The host passes itself in as
    /// PageBase, which supplies the current user, error display and navigation.
    /// </summary>
    public class LandlordDashboard : ComponentBase
    {
        /// <summary>
        /// Must be set before LoadData runs, because every loader and the catch block dereference
        /// it.
        /// </summary>
        [Parameter]
        public PageBase PageBase { get; set; }

        // ─── Raw data holders ────────────────────────────────────────────
        public IList<PropertyRow> LandlordProperties { get; set; } = new List<PropertyRow>();
        /// <summary>
        /// The loaders replace these lists with new ones rather than adding to them, so a repeated
        /// LoadData never accumulates duplicate rows.
        /// </summary>
        public IList<IncomeRow> LandlordIncomeSummary { get; set; } = new List<IncomeRow>();
        public IList<LandlordTenantRow> LandlordTenants { get; set; } = new List<LandlordTenantRow>();


        /// <summary>
        /// These are recomputed on every access, so each render sums the property rows again; with
        /// no rows both are 0.
        /// </summary>
        private int TotalUnits => LandlordProperties.Sum(p => p.TotalUnits);
        private int OccupiedUnits => LandlordProperties.Sum(p => p.OccupiedUnits);
        /// <summary>
        /// The guard avoids dividing by zero when no units exist. For example, 7 occupied of 9
        /// total gives 7/9*100 = 77.77…, which formats as "77.8".
        /// </summary>
        private string OccupancyPercent => TotalUnits > 0
            ? ((double)OccupiedUnits / TotalUnits * 100).ToString("0.0")
            : "0.0";

        // ─── Rendering ───────────────────────────────────────────────────

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are constant literals so Blazor's diff can match frames between
            // renders. Nested fragments and regions restart their own numbering at 0.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dashboard-grid");

            // Properties occupancy card
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "dashboard-card dashboard-card-wide");
            builder.AddMarkupContent(4, "<h3><i class=\"fas fa-building\"></i> Properties Occupancy</h3>\r\n        ");
            // The pie chart reads LandlordProperties and gets its series, label and legend from
            // RenderOccupancySeries.
            builder.OpenComponent<DxPieChart<PropertyRow>>(5);
            builder.AddComponentParameter(6, "Data", LandlordProperties);
            builder.AddComponentParameter(7, "Height", "300px");
            builder.AddComponentParameter(8, "ChildContent", (RenderFragment)RenderOccupancySeries);
            builder.CloseComponent();
            builder.AddMarkupContent(9, "\r\n        ");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "chart-summary mt-2");
            builder.OpenElement(12, "p");
            builder.AddMarkupContent(13, "<strong>Total Units:</strong> ");
            builder.AddContent(14, TotalUnits);
            builder.CloseElement();
            builder.AddMarkupContent(15, "\r\n            ");
            builder.OpenElement(16, "p");
            builder.AddMarkupContent(17, "<strong>Occupied:</strong> ");
            builder.AddContent(18, OccupiedUnits);
            builder.AddContent(19, " (");
            builder.OpenElement(20, "strong");
            builder.AddContent(21, OccupancyPercent);
            builder.AddContent(22, "%");
            builder.CloseElement();
            builder.AddContent(23, ")");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(24, "\r\n\r\n    \r\n    ");

            // Income summary card
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "dashboard-card dashboard-card-wide");
            builder.AddMarkupContent(27, "<h3><i class=\"fas fa-coins\"></i> Income Summary</h3>\r\n        ");
            builder.OpenComponent<DxChart<IncomeRow>>(28);
            builder.AddComponentParameter(29, "Data", LandlordIncomeSummary);
            builder.AddComponentParameter(30, "Height", "300px");
            builder.AddComponentParameter(31, "ChildContent", (RenderFragment)RenderIncomeSeries);
            builder.CloseComponent();
            builder.AddMarkupContent(32, "\r\n        ");
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "chart-summary mt-2");
            builder.OpenElement(35, "p");
            builder.AddMarkupContent(36, "<strong>Total Collected (Last 6 Months):</strong> ");
            // Formatted as currency in the current culture; an empty list sums to zero.
            builder.AddContent(37, LandlordIncomeSummary.Sum(i => i.Amount).ToString("c"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(38, "\r\n\r\n    \r\n    ");

            // Tenants card
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "dashboard-card dashboard-card-wide");
            builder.AddMarkupContent(41, "<h3><i class=\"fas fa-user-friends\"></i> My Tenants</h3>\r\n        ");
            // The grid binds columns by field-name strings (see RenderTenantColumns), so those
            // strings must match LandlordTenantRow property names.
            builder.OpenComponent<DxGrid>(42);
            builder.AddComponentParameter(43, "Data", LandlordTenants);
            builder.AddComponentParameter(44, "ShowFilterRow", true);
            builder.AddComponentParameter(45, "Columns", (RenderFragment)RenderTenantColumns);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(46, "\r\n\r\n    \r\n    ");

            // Quick actions card
            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", "dashboard-card");
            builder.AddMarkupContent(49, "<h3><i class=\"fas fa-bolt\"></i> Quick Actions</h3>\r\n        ");
            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "quick-actions");
            // Each call gets its own outer sequence number, and AddQuickAction opens a region so
            // its inner numbers never collide with these.
            AddQuickAction(builder, 52, "My Properties", WebMenuVO.PageRoutes.RealEstate, "fas fa-building");
            builder.AddMarkupContent(53, "\r\n            ");
            AddQuickAction(builder, 54, "Add Tenant", WebMenuVO.PageRoutes.CustomerSupplier, "fas fa-user-plus");
            builder.AddMarkupContent(55, "\r\n            ");
            AddQuickAction(builder, 56, "View Leases", WebMenuVO.PageRoutes.Lease, "fas fa-file-signature");
            builder.AddMarkupContent(57, "\r\n            ");
            AddQuickAction(builder, 58, "Reports", WebMenuVO.PageRoutes.LeaseReport, "fas fa-chart-bar");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Slices are sized by OccupiedUnits and labelled by PropertyName. Vacant units do not
        /// appear in the pie, and a property with zero occupied units gets a zero-sized slice;
        /// totals are shown in the summary text instead.
        /// </summary>
        private void RenderOccupancySeries(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DxPieChartSeries<PropertyRow, string, int>>(0);
            builder.AddComponentParameter(1, "Name", "Occupancy");
            builder.AddComponentParameter(2, "ArgumentField", (Expression<Func<PropertyRow, string>>)(p => p.PropertyName));
            builder.AddComponentParameter(3, "ValueField", (Expression<Func<PropertyRow, int>>)(p => p.OccupiedUnits));
            builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(labelBuilder =>
            {
                labelBuilder.OpenElement(0, "DxPieChartLabel");
                labelBuilder.AddAttribute(1, "Visible", "true");
                labelBuilder.AddAttribute(2, "Format", "{A}: {V} units");
                labelBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(5, "\r\n            ");
            builder.OpenElement(6, "DxPieChartLegend");
            builder.AddAttribute(7, "Position", "PieChartResolvedPositionType.Outside");
            builder.CloseElement();
        }

        private void RenderIncomeSeries(RenderTreeBuilder builder)
        {
            // One bar series sits inside a common-series wrapper, giving one bar per IncomeRow.
            // Bars appear in list order, which LoadIncomeSummary sorts chronologically.
            builder.OpenComponent<DxChartCommonSeries<IncomeRow, object, decimal, string>>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(seriesBuilder =>
            {
                seriesBuilder.OpenComponent<DxChartBarSeries<IncomeRow, string, decimal>>(0);
                seriesBuilder.AddComponentParameter(1, "Name", "Collected");
                seriesBuilder.AddComponentParameter(2, "ArgumentField", (Expression<Func<IncomeRow, string>>)(i => i.Month));
                seriesBuilder.AddComponentParameter(3, "ValueField", (Expression<Func<IncomeRow, decimal>>)(i => i.Amount));
                seriesBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderTenantColumns(RenderTreeBuilder builder)
        {
            // "d" renders short dates and "c" renders currency. The field names are property names
            // of LandlordTenantRow.
            AddGridColumn(builder, 0, "TenantName", "Tenant");
            builder.AddMarkupContent(1, "\r\n                ");
            AddGridColumn(builder, 2, "UnitName", "Unit");
            builder.AddMarkupContent(3, "\r\n                ");
            AddGridColumn(builder, 4, "LeaseStart", "Lease Start", "d");
            builder.AddMarkupContent(5, "\r\n                ");
            AddGridColumn(builder, 6, "LeaseEnd", "Lease End", "d");
            builder.AddMarkupContent(7, "\r\n                ");
            AddGridColumn(builder, 8, "MonthlyRent", "Rent", "c");
            builder.AddMarkupContent(9, "\r\n                ");
            AddGridColumn(builder, 10, "Status", "Status");
        }

        /// <summary>
        /// Static because it touches no component state. The region scopes sequences 0–3 so each
        /// column can use the same inner numbers.
        /// </summary>
        private static void AddGridColumn(RenderTreeBuilder builder, int sequence, string fieldName, string caption, string displayFormat = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<DxGridDataColumn>(0);
            builder.AddComponentParameter(1, "FieldName", fieldName);
            builder.AddComponentParameter(2, "Caption", caption);
            // When no format is given, the parameter is not added at all, leaving the grid's
            // default formatting in place.
            if (displayFormat != null)
                builder.AddComponentParameter(3, "DisplayFormat", displayFormat);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private void AddQuickAction(RenderTreeBuilder builder, int sequence, string text, WebMenuVO.PageRoutes pageRoute, string iconCssClass)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<DxButton>(0);
            builder.AddComponentParameter(1, "Text", text);
            // The lambda captures this call's pageRoute, so each button navigates to its own
            // route.
            builder.AddComponentParameter(2, "OnClick", new Action(() => NavigateTo(pageRoute)));
            builder.AddComponentParameter(3, "IconCssClass", iconCssClass);
            builder.AddComponentParameter(4, "CssClass", "mb-2");
            builder.CloseComponent();
            builder.CloseRegion();
        }

        // ─── Initialization ──────────────────────────────────────────────

        /// <summary>
        /// Loads all landlord-specific data: properties, units, income, and tenants.
        /// </summary>
        public async Task LoadData()
        {
            // Loaders run one after another in this order. An exception stops the remaining
            // loaders, while lists already assigned keep their new values.
            try
            {
                await LoadProperties();
                await LoadIncomeSummary();
                await LoadTenants();

            }
            catch (Exception exc)
            {
                PageBase.ShowException(exc, "Error");
            }
        }

        /// <summary>
        /// Both LoadIncomeSummary and LoadTenants call this independently, so one LoadData fetches
        /// the landlord's real-estate list three times, counting LoadProperties. Links whose
        /// RealEstate is null are skipped.
        /// </summary>
        private async Task<List<Guid>> GetLandlordRealEstateIds()
        {

            var landlord = PageBase.CurrentOnlineUser?.Landlord;
            // Without a landlord on the current user, an empty list is returned; callers treat
            // that as "nothing to load".
            if (landlord == null) return [];

            var representativeFdm = new RepresentativeFDM();
            var realEstates = await representativeFdm.GetLandlordRealEsateList(landlord);
            return realEstates
                .Where(lre => lre.RealEstate != null)
                .Select(lre => lre.RealEstate.Id)
                .ToList();
        }


        private async Task LoadProperties()
        {

            var landlord = PageBase.CurrentOnlineUser?.Landlord;
            // Without a landlord, LandlordProperties keeps whatever it held before, which is the
            // empty default on first load.
            if (landlord == null) return;

            var representativeFdm = new RepresentativeFDM();
            var landlordRealEsates = await representativeFdm.GetLandlordRealEsateList(landlord);

            // A null unit list counts as 0 total and 0 occupied. Only units whose Status equals
            // Occupied count as occupied.
            LandlordProperties = landlordRealEsates
                .Where(lre => lre.RealEstate != null)
                .Select(lre => new PropertyRow
                {
                    PropertyName = lre.RealEstate.Name,
                    TotalUnits = lre.RealEstate.RealEstateUnitList?.Count ?? 0,
                    OccupiedUnits = lre.RealEstate.RealEstateUnitList?
                        .Count(u => u.Status == RealEstateUnitVO.Statuses.Occupied) ?? 0
                })
                .ToList();
        }

        private async Task LoadIncomeSummary()
        {
            var realEstateIds = await GetLandlordRealEstateIds();
            // An empty id list returns early, leaving the previous summary in place and skipping a
            // search scoped to no properties.
            if (realEstateIds.Count == 0) return;

            var leaseFDM = new LeaseFDM();
            // The window runs from six months before now up to now, both taken from the local
            // clock.
            var leaseReports = await leaseFDM.GetChartLeasesCollectionData(
                new LeaseFDM.Search
                {
                    RealEstateIds = realEstateIds,
                    From = DateTime.Now.AddMonths(-6),
                    To = DateTime.Now
                });

            // The key year*100+month sorts chronologically across year boundaries. For example,
            // month 12 of year Y gives 100Y+12, which is below 100(Y+1)+1. Months with no records
            // produce no row and are not filled with zeros.
            LandlordIncomeSummary = leaseReports
                .GroupBy(d => d.StartDate.Year * 100 + d.StartDate.Month)
                .OrderBy(g => g.Key)
                .Select(g => new IncomeRow
                {
                    Month = g.First().StartDate.ToString("MMM yyyy"),
                    Amount = g.Sum(d => d.CollectedTotal)
                })
                .ToList();
        }

        private async Task LoadTenants()
        {
            var realEstateIds = await GetLandlordRealEstateIds();
            if (realEstateIds.Count == 0) return;

            var leaseFDM = new LeaseFDM();
            // Only leases with Running status are fetched, so ended or pending leases never appear
            // in the grid.
            var leases = await leaseFDM.GetMainLeaseReportBy(new LeaseFDM.Search
            {
                RealEstateIds = realEstateIds,
                Status = LeaseVO.Statuses.Running
            });

            // A missing tenant or unit shows as "N/A" instead of failing the projection.
            LandlordTenants = leases.Select(l => new LandlordTenantRow
            {
                TenantName = l.Tenant?.Name ?? "N/A",
                UnitName = l.RealEstateUnit?.Name ?? "N/A",
                LeaseStart = l.StartDate,
                LeaseEnd = l.EndDate,
                MonthlyRent = l.RentalValue,
                Status = l.StatusDescription,
            }).ToList();
        }


        private void NavigateTo(WebMenuVO.PageRoutes pageRoute)
        {
            // Navigation is delegated to the host page, using fixed extra arguments for every
            // quick action.
            PageBase.NavigateTo(pageRoute, null, false);
        }

        // ─── Nested row types ────────────────────────────────────────────

        /// <summary>A single real estate with unit-occupancy counts.</summary>
        public class PropertyRow
        {
            public string PropertyName { get; set; } = string.Empty;
            /// <summary>
            /// These two counts feed TotalUnits, OccupiedUnits and the occupancy percentage.
            /// </summary>
            public int TotalUnits { get; set; }
            public int OccupiedUnits { get; set; }
        }


        /// <summary>Lease income collected in a single month.</summary>
        public class IncomeRow
        {
            /// <summary>
            /// Serves as both the chart's argument label and the grouping label, so two different
            /// months must produce different strings.
            /// </summary>
            public string Month { get; set; } = string.Empty;
            public decimal Amount { get; set; }
        }


        /// <summary>A tenant whose main lease belongs to one of the landlord's properties.</summary>
        public class LandlordTenantRow
        {
            public string TenantName { get; set; } = string.Empty;
            public string UnitName { get; set; } = string.Empty;
            /// <summary>
            /// These are shown through the "d" display format set in RenderTenantColumns.
            /// </summary>
            public DateTime LeaseStart { get; set; }
            public DateTime LeaseEnd { get; set; }
            /// <summary>
            /// Copied from the lease's RentalValue and shown with currency formatting.
            /// </summary>
            public decimal MonthlyRent { get; set; }
            public string Status { get; set; } = string.Empty;
        }
    }
}
