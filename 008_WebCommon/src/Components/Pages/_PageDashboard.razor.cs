/*
 * Renders a dashboard chosen by the signed-in user's kind: a title, a welcome line, a loading
 * panel, and one widget component for that kind. Initialization calls LoadDashboardData and then
 * clears IsLoading in all cases, which lets the next render emit the widget. During that render
 * the widget's reference is captured into its field. The first OnAfterRenderAsync calls
 * LoadDashboardData again, and now the captured widget loads its data. Errors go through
 * ShowException, and only an initialization error also sets the alert text.
 */
using DevExpress.Blazor;

using Data.VO.Online;
using static Data.VO.Online.WebMenuVO;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using WebCommon.Base;
using WebCommon.Services.Page;

namespace WebCommon.Components.Pages
{
    [PageInfo(PageRoutes.Dashboard)]
    [Route("/Dashboard")]
    [PageDashboard.ServerRenderMode]
    public class PageDashboard : PageBase
    {
        /// <summary>
        /// The widget of the signed-in user's kind, captured when it renders; the others stay null
        /// and their LoadData calls are skipped.
        /// </summary>
        private DashboardWidgets.ManagementDashboard? managementDashboard;
        private DashboardWidgets.TenantDashboard? tenantDashboard;
        private DashboardWidgets.LandlordDashboard? landlordDashboard;
        private DashboardWidgets.EmployeeDashboard? employeeDashboard;

        /// <summary>
        /// Starts true, so the loading panel is visible and no widget is emitted until
        /// initialization finishes.
        /// </summary>
        private bool IsLoading = true;
        private bool IsOnlineUserSignedIn => IsPrivateUser;
        /// <summary>
        /// Empty means no error alert is rendered; only a failure during initialization sets it.
        /// </summary>
        private string ErrorMessage = string.Empty;

        /// <summary>
        /// Null when there is no current online user, which skips loading and gives the generic
        /// title.
        /// </summary>
        private Data.VO.Online.OnlineUserVO.OnlineUserKind? CurrentUserKind =>
            CurrentOnlineUser?.UserKind;

        protected override async Task OnInitializedAsync()
        {
            try
            {
                // No widget has rendered yet, so every widget field is still null here and this
                // call loads nothing.
                await LoadDashboardData();
            }
            catch (Exception ex)
            {
                ErrorMessage = "Failed to load dashboard data.";
                ShowException(ex);
            }
            finally
            {
                // Cleared even after a failure, so the widget branch can still render and load its
                // data after the first render.
                IsLoading = false;
                StateHasChanged();
            }
        }

        /// <summary>The widget exists only once the page has rendered, so its data is loaded then.</summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // Loading happens only on the first render, so the StateHasChanged below and later
            // re-renders do not reload the widget.
            if (!firstRender) return;
            try { await LoadDashboardData(); }
            catch (Exception ex) { ShowException(ex); }
            StateHasChanged();
        }

        /// <summary>
        /// Sequence numbers 21–23 are shared by every widget type, because the switch in
        /// BuildRenderTree emits at most one widget per render. The page passes itself as the
        /// PageBase parameter. The widget's reference is cast to its type and stored through the
        /// capture callback.
        /// </summary>
        private void AddWidget<TWidget>(RenderTreeBuilder builder, Action<TWidget> capture) where TWidget : IComponent
        {
            builder.OpenComponent<TWidget>(21);
            builder.AddComponentParameter(22, "PageBase", this);
            builder.AddComponentReferenceCapture(23, widget => capture((TWidget)widget));
            builder.CloseComponent();
        }

        private async Task LoadDashboardData()
        {
            // With no user kind, neither loading nor the switch below runs.
            if (!CurrentUserKind.HasValue)
                return;

            // There is no default case, so any kind not listed loads nothing. A widget field that
            // is still null is skipped.
            switch (CurrentUserKind)
            {
                case Data.VO.Online.OnlineUserVO.OnlineUserKind.Management:
                    if (managementDashboard != null)
                        await managementDashboard.LoadData();
                    break;

                case Data.VO.Online.OnlineUserVO.OnlineUserKind.Tenant:
                    if (tenantDashboard != null)
                        await tenantDashboard.LoadData();
                    break;

                case Data.VO.Online.OnlineUserVO.OnlineUserKind.Landlord:
                    if (landlordDashboard != null)
                        await landlordDashboard.LoadData();
                    break;

                case Data.VO.Online.OnlineUserVO.OnlineUserKind.Employee:
                    if (employeeDashboard != null)
                        await employeeDashboard.LoadData();
                    break;
            }
        }

        private string GetDashboardTitle()
        {
            // A null or unlisted kind falls through to "Dashboard". For example, Tenant gives
            // "Tenant Portal".
            return CurrentUserKind switch
            {
                Data.VO.Online.OnlineUserVO.OnlineUserKind.Management => "Management Dashboard",
                Data.VO.Online.OnlineUserVO.OnlineUserKind.Employee => "Employee Dashboard",
                Data.VO.Online.OnlineUserVO.OnlineUserKind.Tenant => "Tenant Portal",
                Data.VO.Online.OnlineUserVO.OnlineUserKind.Landlord => "Landlord Dashboard",
                _ => "Dashboard"
            };
        }

        private string GetWelcomeMessage()
        {
            // Read from the static session manager rather than CurrentOnlineUser. If the user or
            // its Model or Name is null, the result is "Welcome back, User!".
            var userName = Data.CommonMethods.OnlineUserSessionManager.CurrentOnlineUser?.Model?.Name ?? "User";
            return $"Welcome back, {userName}!";
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dashboard-container");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "dashboard-header");
            builder.OpenElement(4, "h2");
            builder.AddContent(5, GetDashboardTitle());
            builder.CloseElement();
            builder.AddMarkupContent(6, "\r\n        ");
            builder.OpenElement(7, "p");
            builder.AddAttribute(8, "class", "subtitle");
            builder.AddContent(9, GetWelcomeMessage());
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(10, "\r\n\r\n    \r\n    ");
            // The panel overlays the .dashboard-container element and is shown while IsLoading is
            // true.
            builder.OpenComponent<DxLoadingPanel>(11);
            builder.AddComponentParameter(12, "Visible", IsLoading);
            builder.AddComponentParameter(13, "ApplyBackgroundShading", true);
            builder.AddComponentParameter(14, "PositionTarget", ".dashboard-container");
            builder.CloseComponent();

            if (!string.IsNullOrEmpty(ErrorMessage))
            {
                // Emitted as a plain div styled as an error alert, with the message as its text.
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "alert alert-danger");
                builder.AddContent(17, ErrorMessage);
                builder.CloseElement();
            }

            // While loading, and for a user who is not private, the log-in notice is shown instead
            // of a widget.
            if (!IsOnlineUserSignedIn || IsLoading)
            {
                builder.AddMarkupContent(18, "<div class=\"alert alert-info\">Please log in to view your dashboard.</div>");
            }
            else
            {
                // Exactly one widget is emitted for the four listed kinds. Its field is assigned
                // through the capture callback once the component exists.
                switch (CurrentUserKind)
                {
                    case Data.VO.Online.OnlineUserVO.OnlineUserKind.Management:
                        AddWidget<DashboardWidgets.ManagementDashboard>(builder, w => managementDashboard = w); break;
                    case Data.VO.Online.OnlineUserVO.OnlineUserKind.Tenant:
                        AddWidget<DashboardWidgets.TenantDashboard>(builder, w => tenantDashboard = w); break;
                    case Data.VO.Online.OnlineUserVO.OnlineUserKind.Landlord:
                        AddWidget<DashboardWidgets.LandlordDashboard>(builder, w => landlordDashboard = w); break;
                    case Data.VO.Online.OnlineUserVO.OnlineUserKind.Employee:
                        AddWidget<DashboardWidgets.EmployeeDashboard>(builder, w => employeeDashboard = w); break;
                }
            }

            // Closes the container opened at sequence 0, so the style block below sits outside it.
            builder.CloseElement();
            builder.AddMarkupContent(19, "\r\n\r\n");
            // The style rules are emitted as raw markup on every render. They cover the header,
            // the card grid, the cards, quick actions, lease details, status colours and
            // summaries. Below 768px width, the grid and quick actions collapse to one column.
            builder.AddMarkupContent(20, """
                <style>
                    .dashboard-container { padding: 24px; max-width: 1400px; margin: 0 auto; }
                    .dashboard-header { margin-bottom: 28px; text-align: center; }
                    .dashboard-header h2 { color: #2c3e50; font-weight: 700; margin-bottom: 6px; font-size: 1.9rem; }
                    .dashboard-header .subtitle { color: #7f8c8d; font-size: 1.05rem; margin: 0; }

                    ::deep .dashboard-grid { display: grid; grid-template-columns: repeat(auto-fill, minmax(360px, 1fr)); gap: 20px; }
                    ::deep .dashboard-card {
                        background: #ffffff; border-radius: 14px; box-shadow: 0 2px 12px rgba(0,0,0,0.08);
                        padding: 20px; transition: transform .2s ease, box-shadow .2s ease;
                        border-top: 4px solid #3498db; display: flex; flex-direction: column;
                    }
                    ::deep .dashboard-card:hover { transform: translateY(-4px); box-shadow: 0 8px 24px rgba(0,0,0,0.12); }
                    ::deep .dashboard-card-wide { grid-column: 1 / -1; }
                    ::deep .dashboard-card h3 {
                        color: #2c3e50; margin: 0 0 14px; padding-bottom: 10px; font-size: 1.05rem;
                        border-bottom: 1px solid #eef2f7; display: flex; align-items: center; gap: 8px;
                    }
                    ::deep .dashboard-card h3 i { color: #3498db; }

                    ::deep .quick-actions { display: grid; grid-template-columns: 1fr 1fr; gap: 10px; }
                    ::deep .quick-actions .dxbs-button { width: 100%; }

                    ::deep .lease-info { display: grid; gap: 6px; }
                    ::deep .lease-detail { display: flex; justify-content: space-between; padding: 7px 0; border-bottom: 1px solid #f5f7fa; }
                    ::deep .lease-detail .label { font-weight: 600; color: #6c757d; }
                    ::deep .lease-detail .value { color: #2c3e50; font-weight: 500; text-align: right; }

                    ::deep .status-running { color: #2ecc71; font-weight: 600; }
                    ::deep .status-finished { color: #e74c3c; font-weight: 600; }
                    ::deep .status-inprogress { color: #f39c12; font-weight: 600; }
                    ::deep .status-new { color: #f39c12; font-weight: 600; }

                    ::deep .gauge-container { display: flex; justify-content: center; align-items: center; }
                    ::deep .gauge-summary { text-align: center; padding: 12px; background: #f8fafc; border-radius: 10px; }
                    ::deep .chart-summary { padding: 12px; background: #f8fafc; border-radius: 10px; font-size: .9rem; }
                    ::deep .btn-add { background-color: #3498db; color: #fff; }
                    ::deep .mb-2 { margin-bottom: 10px; }
                    ::deep .mt-2 { margin-top: 10px; }

                    @media (max-width: 768px) {
                        ::deep .dashboard-grid { grid-template-columns: 1fr; }
                        ::deep .quick-actions { grid-template-columns: 1fr; }
                        ::deep .dashboard-card-wide { grid-column: auto; }
                    }
                </style>
                """);
        }

        /// <summary>
        /// Prerendering is disabled, so initialization and the first-render load run only in the
        /// interactive circuit.
        /// </summary>
        private sealed class ServerRenderModeAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
        }
    }
}
