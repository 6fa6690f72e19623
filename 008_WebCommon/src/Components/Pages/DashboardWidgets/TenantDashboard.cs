/*
 * Renders a tenant's dashboard by building the Blazor render tree by hand, with a lease card, a
 * payment history grid, a maintenance request grid and a panel of quick-action buttons. What it
 * shows comes from three public properties, which LoadData fills one after another for the tenant
 * of the current online user held by PageBase. Rendering reads those properties as they stand, so
 * before they are loaded the lease card shows blank values and both grids are empty. Every button
 * goes through NavigateTo, which hands PageBase a record id only when one is present. PageBase
 * must be set before LoadData runs or a button is clicked, since both use it.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Data.VO.Accounts;
using Data.VO.Online;
using Data.VO.RealEstate;
using Data.VO.Maintenance;
using FDM.RealEstate;
using FDM.Accounts;
using FDM.Maintenance;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using PageRoutes = Data.VO.Online.WebMenuVO.PageRoutes;

namespace WebCommon.Components.Pages.DashboardWidgets
{
    public class TenantDashboard : ComponentBase
    {
        /// <summary>
        /// Host page that supplies the current online user, exception display and navigation; the
        /// default! only silences the nullable warning, so it must be passed in.
        /// </summary>
        [Parameter] public WebCommon.Base.PageBase PageBase { get; set; } = default!;
        /// <summary>
        /// Stays null when there is no tenant or no running lease, and every lease field then
        /// renders empty.
        /// </summary>
        public LeaseVO? TenantLeaseInfo { get; set; }
        /// <summary>
        /// Starts as an empty list so the grid can bind before any data is loaded;
        /// LoadPaymentHistory replaces the whole list instead of adding to it.
        /// </summary>
        public IList<PaymentRow> TenantPaymentHistory { get; set; } = new List<PaymentRow>();
        public IList<RequestRow> MaintenanceRequests { get; set; } = new List<RequestRow>();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed constants, as the render-tree diff needs; each card
            // starts at its own round number so the blocks do not overlap.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dashboard-grid");

            // My Lease
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "dashboard-card");
            builder.AddMarkupContent(4, "<h3><i class=\"fas fa-file-signature\"></i> My Lease</h3>");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "lease-info");
            // Each null-conditional chain yields null when the lease or its unit is missing, and a
            // null value renders an empty span.
            AddLeaseDetail(builder, 7, "Unit:", "value", TenantLeaseInfo?.RealEstateUnit?.Name);
            AddLeaseDetail(builder, 8, "Property:", "value", TenantLeaseInfo?.RealEstateUnit?.RealEstate?.Name);
            // The "c" format uses the current culture's currency, so the symbol and separators
            // depend on the thread culture.
            AddLeaseDetail(builder, 9, "Rent Amount:", "value", TenantLeaseInfo?.RentalValue.ToString("c"));
            AddLeaseDetail(builder, 10, "Lease Start:", "value", TenantLeaseInfo?.StartDate.ToShortDateString());
            AddLeaseDetail(builder, 11, "Lease End:", "value", TenantLeaseInfo?.EndDate.ToShortDateString());
            // The status is appended as a lower-case CSS modifier, for example a Running status
            // gives the class "value status-running"; with no lease the class is just "value
            // status-".
            AddLeaseDetail(builder, 12, "Status:", "value status-" + TenantLeaseInfo?.Status.ToString()?.ToLower(), TenantLeaseInfo?.StatusDescription);
            builder.CloseElement();
            builder.CloseElement();

            // Payment History
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "dashboard-card dashboard-card-wide");
            builder.AddMarkupContent(22, "<h3><i class=\"fas fa-credit-card\"></i> Payment History</h3>");
            builder.OpenComponent<DxGrid>(23);
            // The grid columns below name their fields as strings, so they must match PaymentRow's
            // property names.
            builder.AddAttribute(24, "Data", TenantPaymentHistory);
            builder.AddAttribute(25, "Columns", (RenderFragment)(columns =>
            {
                AddColumn(columns, 0, "Date", "Date", "d");
                AddColumn(columns, 1, "VoucherCode", "Receipt #");
                AddColumn(columns, 2, "Amount", "Amount", "c");
                AddColumn(columns, 3, "PaymentMethod", "Method");
                AddColumn(columns, 4, "Status", "Status");
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // Maintenance Requests
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "dashboard-card dashboard-card-wide");
            builder.AddMarkupContent(32, "<h3><i class=\"fas fa-tools\"></i> Maintenance Requests</h3>");
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "mb-2");
            // A new request needs no existing id, so the route is opened without one.
            AddButton(builder, 35, "New Request", () => NavigateTo(PageRoutes.MaintenanceRequest), "fas fa-plus", "btn-add");
            builder.CloseElement();
            builder.OpenComponent<DxGrid>(36);
            builder.AddAttribute(37, "Data", MaintenanceRequests);
            builder.AddAttribute(38, "Columns", (RenderFragment)(columns =>
            {
                AddColumn(columns, 0, "Code", "Request #");
                AddColumn(columns, 1, "RequestDate", "Date", "d");
                AddColumn(columns, 2, "Description", "Issue");
                AddColumn(columns, 3, "Status", "Status");
                AddColumn(columns, 4, "Priority", "Priority");
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // Quick Actions
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "dashboard-card");
            builder.AddMarkupContent(42, "<h3><i class=\"fas fa-bolt\"></i> Quick Actions</h3>");
            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "quick-actions");
            // When no lease is loaded the id is null and NavigateTo opens the lease route without
            // an id.
            AddButton(builder, 45, "View Lease", () => NavigateTo(PageRoutes.Lease, TenantLeaseInfo?.Id), "fas fa-file-signature", "mb-2");
            AddButton(builder, 46, "Make Payment", () => NavigateTo(PageRoutes.Voucher), "fas fa-money-bill", "mb-2");
            AddButton(builder, 47, "Documents", () => NavigateTo(PageRoutes.Document), "fas fa-folder-open", "mb-2");
            AddButton(builder, 48, "Maintenance", () => NavigateTo(PageRoutes.MaintenanceRequest), "fas fa-tools", "mb-2");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// OpenRegion gives the block its own sequence space, so the inner numbers 0 to 7 can
        /// repeat on every call without clashing with the caller's numbers.
        /// </summary>
        private static void AddLeaseDetail(RenderTreeBuilder builder, int sequence, string label, string valueClass, string? value)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "lease-detail");
            builder.OpenElement(2, "span");
            builder.AddAttribute(3, "class", "label");
            builder.AddContent(4, label);
            builder.CloseElement();
            builder.OpenElement(5, "span");
            builder.AddAttribute(6, "class", valueClass);
            builder.AddContent(7, value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// DisplayFormat is only set when one is passed, so text columns keep the grid's default
        /// formatting.
        /// </summary>
        private static void AddColumn(RenderTreeBuilder builder, int sequence, string fieldName, string caption, string? displayFormat = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<DxGridDataColumn>(0);
            builder.AddAttribute(1, "FieldName", fieldName);
            builder.AddAttribute(2, "Caption", caption);
            if (displayFormat != null)
                builder.AddAttribute(3, "DisplayFormat", displayFormat);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Not static because the click callback is created with this component as receiver, which
        /// makes the component re-render after the handler runs.
        /// </summary>
        private void AddButton(RenderTreeBuilder builder, int sequence, string text, Action onClick, string iconCssClass, string cssClass)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<DxButton>(0);
            builder.AddAttribute(1, "Text", text);
            builder.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddAttribute(3, "IconCssClass", iconCssClass);
            builder.AddAttribute(4, "CssClass", cssClass);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The three loads run in order, so an exception stops the remaining ones while results
        /// already assigned remain; the error goes to the page instead of propagating.
        /// </summary>
        public async Task LoadData()
        {
            try
            {
                await LoadLeaseInfo();
                await LoadPaymentHistory();
                await LoadMaintenanceRequests();
            }
            catch (Exception ex)
            {
                PageBase.ShowException(ex, "Error");
            }
        }

        private async Task LoadLeaseInfo()
        {
            // Without a tenant the method returns early and TenantLeaseInfo keeps its current
            // value.
            var tenant = PageBase.CurrentOnlineUser?.Tenant;
            if (tenant == null) return;

            var leaseFdm = new LeaseFDM();
            // Only leases in the Running status are requested; if several match, the first one in
            // the returned order is shown.
            var leaseReports = await leaseFdm.GetMainLeaseReportBy(new LeaseFDM.Search
            {
                Tenant = tenant,
                Status = LeaseVO.Statuses.Running
            });

            TenantLeaseInfo = leaseReports.FirstOrDefault();
        }

        private async Task LoadPaymentHistory()
        {
            var tenant = PageBase.CurrentOnlineUser?.Tenant;
            if (tenant == null) return;

            // The search below covers receipts dated from one year before now up to now.
            var voucherFdm = new VoucherFDM();
            // The vouchers filter by their customer only together with a beneficiary name: the
            // tenant's vouchers, or those named after the tenant.
            var vouchers = await voucherFdm.GetVoucherListBy(new VoucherFDM.Search
            {
                CustomerSupplier = tenant,
                BeneficiaryName = tenant.Name,
                From = DateTime.Now.AddYears(-1),
                To = DateTime.Now,
                VoucherKind = VoucherVO.VoucherKinds.Receipt
            });

            // Newest receipts come first, and the voucher number is turned into text for the
            // receipt column.
            TenantPaymentHistory = vouchers
                .OrderByDescending(v => v.VoucherDate)
                .Select(v => new PaymentRow
                {
                    Date = v.VoucherDate,
                    VoucherCode = v.Number.ToString(),
                    Amount = v.LocalTotal,
                    PaymentMethod = v.VoucherTypeDescription,
                    Status = v.VoucherStatusDescription
                })
                .ToList();
        }

        private async Task LoadMaintenanceRequests()
        {
            var tenant = PageBase.CurrentOnlineUser?.Tenant;
            if (tenant == null) return;

            var fdm = new MaintenanceRequestFDM();
            var requests = await fdm.GetMaintenanceRequestsBy(new MaintenanceRequestFDM.Search
            {
                Customer = tenant
            });

            // After sorting newest first, only the ten most recent requests are kept; the
            // request's note becomes the issue text.
            MaintenanceRequests = requests
                .OrderByDescending(r => r.RequestDate)
                .Take(10)
                .Select(r => new RequestRow
                {
                    Code = r.Code,
                    RequestDate = r.RequestDate,
                    Description = r.Note,
                    Status = r.StatusDescription,
                    Priority = r.PriorityDescription
                })
                .ToList();
        }

        private void NavigateTo(PageRoutes pageRoute, Guid? id = null)
        {
            // Guid.Empty counts as no id, so a lease whose Id is empty still opens the route
            // without a parameter.
            if (id != null && id != Guid.Empty)
                PageBase.NavigateTo(pageRoute, id.Value);
            else
                PageBase.NavigateTo(pageRoute);
        }

        /// <summary>
        /// Flat row shape for the payment grid; its property names are the FieldName strings used
        /// by the columns, so renaming one breaks that column.
        /// </summary>
        public class PaymentRow
        {
            public DateTime Date { get; set; }
            public string VoucherCode { get; set; } = string.Empty;
            public decimal Amount { get; set; }
            public string PaymentMethod { get; set; } = string.Empty;
            public string Status { get; set; } = string.Empty;
        }

        /// <summary>
        /// Row shape for the maintenance grid, bound by property name just like PaymentRow.
        /// </summary>
        public class RequestRow
        {
            public DateTime RequestDate { get; set; }
            public string Code { get; set; } = string.Empty;
            public string Description { get; set; } = string.Empty;
            public string Status { get; set; } = string.Empty;
            public string Priority { get; set; } = string.Empty;
        }
    }
}
