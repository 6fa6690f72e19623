/*
 * Renders the administrator page for website settings as a server-interactive Blazor component
 * whose markup is built in code. On initialization it turns visitors away unless they are a
 * private system administrator, then loads the nav menu, the stored settings, the geo-IP server
 * location and the assembly file dates. The page-configuration tab pairs a page route with a page
 * mode for each of five user kinds. Changing either one writes into the shared WebsiteSettings
 * object, saves it through the FDM and reloads it. Other tabs run database, menu and cache
 * maintenance, and an application update whose progress callbacks re-render the page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using WebCommon.Base;
using WebCommon.Services.Page;
using DevExpress.Blazor;
using Data.VO.Online;
using Data;
using Data.CommonMethods;
using WebControls.Base;
using WebControls.Controls;
using WebControls.Extinctions;
using Data.DAO;
using WebCommon.Extinctions;
using FDM.Commons;
using Data.VO.IIS;
using System.Net.Http;
using System.Net.Http.Json;
using static Data.VO.Online.WebMenuVO;

namespace WebCommon.Components.Pages
{
    [PageInfo(PageRoutes.WebsiteSettings, true)]
    [Route("/WebsiteSettings")]
    [ServerRenderMode]
    public class PageWebsiteSettings : PageBase
    {
        /// <summary>
        /// One FDM instance per page does the loading, saving and lookups for every handler below,
        /// so all of them work against the same helper.
        /// </summary>
        private FDM.Online.WebsiteFDM _fdm = new FDM.Online.WebsiteFDM();

        /// <summary>
        /// Working copy of the stored settings. Every save replaces it with a fresh copy from _fdm
        /// in PersistWebsiteSettings, so it is not the same object from one change to the next.
        /// </summary>
        private WebsiteSettingsVO WebsiteSettings;
        /// <summary>
        /// True when LoadNavMenu returned null or an empty list. It only decides whether the "Show
        /// Hidden Menues" button is visible.
        /// </summary>
        private bool HasHiidenMenue;

        /// <summary>
        /// Shared fallback value field for the mode combo boxes. Each PageRoute_Changed call
        /// overwrites it, so it holds whatever the last loaded route's mode type set.
        /// </summary>
        private string PageModeValueFieldName { get; set; }

        /// <summary>
        /// Route choices for the Management combo box, filled once in LoadPageConfiguration. The
        /// Employee, Landlord, Tenant and Public lists below follow the same pattern.
        /// </summary>
        private IList<Data.CommonMethods.EnumClass<PageRoutes>> ManagementPageRouteList { get; set; }
        /// <summary>
        /// Mode items for the currently selected Management route: enum items or property-list
        /// items, or null when the route has no mode type.
        /// </summary>
        private IEnumerable ManagementPageModeList { get; set; }
        private object _managementPageMode;
        /// <summary>
        /// The getter looks up the item in ManagementPageModeList that matches the stored
        /// WebsiteSettings.ManagementPageMode and caches it in the field. Because every read
        /// recomputes it, a value set through the setter lasts only until the next read; the combo
        /// box always shows what the settings object holds.
        /// </summary>
        private object ManagementPageMode
        {
            get
            {
                _managementPageMode = _fdm.GetPageModeBy(ManagementPageModeList, WebsiteSettings.ManagementPageMode);
                return _managementPageMode;
            }
            set
            {
                _managementPageMode = value;
            }
        }

        private IList<Data.CommonMethods.EnumClass<PageRoutes>> EmployeePageRouteList { get; set; }
        private IEnumerable EmployeePageModeList { get; set; }
        private object _employeePageMode;
        /// <summary>
        /// Same lookup as ManagementPageMode, driven by EmployeePageModeList and
        /// WebsiteSettings.EmployeePageMode.
        /// </summary>
        private object EmployeePageMode
        {
            get
            {
                _employeePageMode = _fdm.GetPageModeBy(EmployeePageModeList, WebsiteSettings.EmployeePageMode);
                return _employeePageMode;
            }
            set
            {
                _employeePageMode = value;
            }
        }

        private IList<Data.CommonMethods.EnumClass<PageRoutes>> LandlordPageRouteList { get; set; }
        private IEnumerable LandlordPageModeList { get; set; }
        private object _landlordPageMode;
        /// <summary>
        /// Same lookup as ManagementPageMode, driven by LandlordPageModeList and
        /// WebsiteSettings.LandlordPageMode.
        /// </summary>
        private object LandlordPageMode
        {
            get
            {
                _landlordPageMode = _fdm.GetPageModeBy(LandlordPageModeList, WebsiteSettings.LandlordPageMode);
                return _landlordPageMode;
            }
            set
            {
                _landlordPageMode = value;
            }
        }

        private IList<Data.CommonMethods.EnumClass<PageRoutes>> TenantPageRouteList { get; set; }
        private IEnumerable TenantPageModeList { get; set; }
        private object _tenantPageMode;
        /// <summary>
        /// Same lookup as ManagementPageMode, driven by TenantPageModeList and
        /// WebsiteSettings.TenantPageMode.
        /// </summary>
        private object TenantPageMode
        {
            get
            {
                _tenantPageMode = _fdm.GetPageModeBy(TenantPageModeList, WebsiteSettings.TenantPageMode);
                return _tenantPageMode;
            }
            set
            {
                _tenantPageMode = value;
            }
        }

        private IList<Data.CommonMethods.EnumClass<PageRoutes>> PublicPageRouteList { get; set; }
        private IEnumerable PublicPageModeList { get; set; }
        private object _publicPageMode;
        /// <summary>
        /// Same lookup, except the stored value lives in WebsiteSettings.PagePublicMode, not a
        /// property named after the route.
        /// </summary>
        private object PublicPageMode
        {
            get
            {
                _publicPageMode = _fdm.GetPageModeBy(PublicPageModeList, WebsiteSettings.PagePublicMode);
                return _publicPageMode;
            }
            set
            {
                _publicPageMode = value;
            }
        }

        /// <summary>
        /// Used for the full-page reloads after menu changes and for the redirect to the home route
        /// during initialization.
        /// </summary>
        [Inject]
        private NavigationManager NavigationManager { get; set; }

        #region Async Methods

        /// <summary>
        /// Loads website settings asynchronously.
        /// </summary>
        private async Task LoadPageConfiguration()
        {
            // The settings must be loaded first, because each mode list below is built from the
            // route already stored in them. A null result would throw on the next access.
            WebsiteSettings = _fdm.GetWebsiteSettings();

            // For each user kind the route list comes from _fdm. The mode list is then built for
            // the stored route through PageRoute_Changed, which also updates
            // PageModeValueFieldName as a side effect.
            ManagementPageRouteList = _fdm.GetPageRouteListBy(OnlineUserVO.OnlineUserKind.Management);
            ManagementPageModeList = await PageRoute_Changed(WebsiteSettings.ManagementPage);

            EmployeePageRouteList = _fdm.GetPageRouteListBy(OnlineUserVO.OnlineUserKind.Employee);
            EmployeePageModeList = await PageRoute_Changed(WebsiteSettings.EmployeePage);

            LandlordPageRouteList = _fdm.GetPageRouteListBy(OnlineUserVO.OnlineUserKind.Landlord);
            LandlordPageModeList = await PageRoute_Changed(WebsiteSettings.LandlordPage);

            TenantPageRouteList = _fdm.GetPageRouteListBy(OnlineUserVO.OnlineUserKind.Tenant);
            TenantPageModeList = await PageRoute_Changed(WebsiteSettings.TenantPage);

            PublicPageRouteList = _fdm.GetPageRouteListBy(OnlineUserVO.OnlineUserKind.Public);
            // The Public group is loaded last. Its mode type is therefore the last to set
            // PageModeValueFieldName.
            PublicPageModeList = await PageRoute_Changed(WebsiteSettings.PublicPage);
        }

        #region PageRoute_Changed
        /// <summary>
        /// Handles ManagementPageRoute_Changed asynchronously.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        private async Task ManagementPageRoute_Changed(PageRoutes pageRoute)
        {
            // Order matters here: store the new route, rebuild the mode list for it, then reset
            // the stored mode to the first item of that list. The old mode may belong to the
            // previous route's mode type. For example, switching from a route with enum modes to
            // one with property-list modes would otherwise leave an enum value paired with the new
            // route.
            try
            {
                WebsiteSettings.ManagementPage = pageRoute;
                ManagementPageModeList = await PageRoute_Changed(pageRoute);
                WebsiteSettings.ManagementPageMode = _fdm.GetFirstPageModeBy(ManagementPageModeList);
                // PersistWebsiteSettings catches its own exceptions, so this catch only sees
                // failures from the steps before the save.
                await PersistWebsiteSettings();
                StateHasChanged();
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        /// <summary>
        /// Handles EmployeePageRoute_Changed asynchronously.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        private async Task EmployeePageRoute_Changed(PageRoutes pageRoute)
        {
            // Same sequence as ManagementPageRoute_Changed, applied to the Employee fields.
            try
            {
                WebsiteSettings.EmployeePage = pageRoute;
                EmployeePageModeList = await PageRoute_Changed(pageRoute);
                WebsiteSettings.EmployeePageMode = _fdm.GetFirstPageModeBy(EmployeePageModeList);
                await PersistWebsiteSettings();
                StateHasChanged();
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        /// <summary>
        /// Handles LandlordPageRoute_Changed asynchronously.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        private async Task LandlordPageRoute_Changed(PageRoutes pageRoute)
        {
            // Same sequence as ManagementPageRoute_Changed, applied to the Landlord fields.
            try
            {
                WebsiteSettings.LandlordPage = pageRoute;
                LandlordPageModeList = await PageRoute_Changed(pageRoute);
                WebsiteSettings.LandlordPageMode = _fdm.GetFirstPageModeBy(LandlordPageModeList);
                await PersistWebsiteSettings();
                StateHasChanged();
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        /// <summary>
        /// Handles TenantPageRoute_Changed asynchronously.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        private async Task TenantPageRoute_Changed(PageRoutes pageRoute)
        {
            // Same sequence as ManagementPageRoute_Changed, applied to the Tenant fields.
            try
            {
                WebsiteSettings.TenantPage = pageRoute;
                TenantPageModeList = await PageRoute_Changed(pageRoute);
                WebsiteSettings.TenantPageMode = _fdm.GetFirstPageModeBy(TenantPageModeList);
                await PersistWebsiteSettings();
                StateHasChanged();
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        /// <summary>
        /// Handles PublicPageRoute_Changed asynchronously.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        private async Task PublicPageRoute_Changed(PageRoutes pageRoute)
        {
            // Same sequence as ManagementPageRoute_Changed. The stored mode goes into
            // PagePublicMode.
            try
            {
                WebsiteSettings.PublicPage = pageRoute;
                PublicPageModeList = await PageRoute_Changed(pageRoute);
                WebsiteSettings.PagePublicMode = _fdm.GetFirstPageModeBy(PublicPageModeList);
                await PersistWebsiteSettings();
                StateHasChanged();
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }
        #endregion

        #region PageMode_Changed
        /// <summary>
        /// Handles ManagementPageMode_Changed asynchronously.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        private async Task ManagementPageMode_Changed(dynamic pageMode)
        {
            // The combo box hands over the selected list item. GetPageMode converts it into the
            // value kept in WebsiteSettings, and the result is then saved.
            try
            {
                WebsiteSettings.ManagementPageMode = _fdm.GetPageMode(pageMode);
                await PersistWebsiteSettings();
                StateHasChanged();
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        /// <summary>
        /// Handles EmployeePageMode_Changed asynchronously.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        private async Task EmployeePageMode_Changed(dynamic pageMode)
        {
            try
            {
                // The assignment passes through the setter. The next read of EmployeePageMode
                // recomputes its value from WebsiteSettings after the save.
                EmployeePageMode = pageMode;

                WebsiteSettings.EmployeePageMode = _fdm.GetPageMode(pageMode);
                await PersistWebsiteSettings();
                StateHasChanged();
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        /// <summary>
        /// Handles LandlordPageMode_Changed asynchronously.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        private async Task LandlordPageMode_Changed(dynamic pageMode)
        {
            try
            {
                // Converts and saves the Landlord mode in the same way as
                // ManagementPageMode_Changed.
                WebsiteSettings.LandlordPageMode = _fdm.GetPageMode(pageMode);
                await PersistWebsiteSettings();
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        /// <summary>
        /// Handles TenantPageMode_Changed asynchronously.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        private async Task TenantPageMode_Changed(dynamic pageMode)
        {
            try
            {
                // Converts and saves the Tenant mode in the same way as
                // ManagementPageMode_Changed.
                WebsiteSettings.TenantPageMode = _fdm.GetPageMode(pageMode);
                await PersistWebsiteSettings();
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        /// <summary>
        /// Handles PublicPageMode_Changed asynchronously.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        private async Task PublicPageMode_Changed(dynamic pageMode)
        {
            try
            {
                // Converts and saves into PagePublicMode, the Public group's stored mode.
                WebsiteSettings.PagePublicMode = _fdm.GetPageMode(pageMode);
                await PersistWebsiteSettings();
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }
        #endregion

        /// <summary>
        /// This returns the selectable modes for a page route, or null when the route has no
        /// PageProject attribute or no ModeType. As a side effect it sets PageModeValueFieldName:
        /// "Value" for enum modes and "Id" for property-list modes. Each mode combo box takes its
        /// value field from its own selected page; this field is only the fallback.
        /// </summary>
        private async Task<IEnumerable> PageRoute_Changed(PageRoutes pageRoutes)
        {
            // First pass only decides whether the route has a page-project attribute with a mode
            // type. Without one the method falls through to return null.
            bool hasPageMode = false;
            PageProjectAttribute pageProject = WebMenuVO.GetPageProject(pageRoutes);
            if (pageProject != null && pageProject.ModeType != null)
            {
                hasPageMode = true;
            }
            if (hasPageMode == true)
            {
                pageProject = WebMenuVO.GetPageProject(pageRoutes);
                if (pageProject != null && pageProject.ModeType != null)
                {
                    // An enum mode type yields an enum item list bound by "Value". Any other type
                    // yields the property list from _fdm, bound by "Id", and is the only branch
                    // that awaits.
                    if (pageProject.ModeType.IsEnum == true)
                    {
                        PageModeValueFieldName = "Value";
                        return _fdm.GetPageModeEnumListBy(pageProject.ModeType);
                    }
                    else
                    {
                        PageModeValueFieldName = "Id";
                        return await (_fdm.GetPageModePropertyListBy(pageProject.ModeType));
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Picks the value field from the route's own mode type: "Value" for an enum and "Id"
        /// otherwise. Only a route without a mode type falls back to the shared
        /// PageModeValueFieldName. This keeps each group's combo box correct even when another
        /// group was loaded last.
        /// </summary>
        private string GetPageModeValueFieldName(PageRoutes pageRoute)
        {
            PageProjectAttribute pageProject = WebMenuVO.GetPageProject(pageRoute);
            if (pageProject == null || pageProject.ModeType == null)
            {
                return PageModeValueFieldName;
            }
            return pageProject.ModeType.IsEnum ? "Value" : "Id";
        }

        /// <summary>
        /// Shows the message returned by SaveWebsiteSettings on success, or the exception on
        /// failure. In both cases the finally block reloads the settings, so the page always shows
        /// what the store returns afterwards. After a failed save, the in-memory edits are replaced
        /// by the reloaded values.
        /// </summary>
        private async Task PersistWebsiteSettings()
        {
            try
            {
                string msg = _fdm.SaveWebsiteSettings(WebsiteSettings);
                ShowMessage(msg, "Confirmation");
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
            finally
            {
                WebsiteSettings = _fdm.GetWebsiteSettings();
            }
        }

        private async Task UpdateDataBase_click(MouseEventArgs args)
        {
            try
            {
                // ShowProcessing wraps the database update task for this page; errors reach the
                // catch below.
                await new FDM.Commons.DataBaseFDM().UpdateDataBase(Connection.CurrentConnection).ShowProcessing(this);
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        private async Task CreateMenu_click(MouseEventArgs args)
        {
            try
            {
                // After the menu is created, the message is shown and the code waits 3000 ms so
                // the user can read it. It then forces a full reload of the current URL, so the
                // rebuilt menu is fetched from the server.
                string msg = await new FDM.Online.WebMenuFDM().CreateWebMenu().ShowProcessing(this);
                ShowMessage(msg, "Confirmation");
                await Task.Delay(3000);
                NavigationManager.NavigateTo(NavigationManager.Uri, true);
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        private async Task UpdateMenu_click(MouseEventArgs args)
        {
            try
            {
                // Same message, 3000 ms wait and forced reload as CreateMenu_click, for the menu
                // update.
                string msg = await new FDM.Online.WebMenuFDM().UpdateWebMenu().ShowProcessing(this);
                ShowMessage(msg, "Confirmation");
                await Task.Delay(3000);
                NavigationManager.NavigateTo(NavigationManager.Uri, true);
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        private async Task ClearNHibernateCache_click(MouseEventArgs args)
        {
            try
            {
                // The session clear runs on a thread-pool thread, so the processing indicator can
                // render while it works.
                await Task.Run(() =>
                {
                    RepositoryBase.SessionClear();
                }).ShowProcessing(this);

                ShowMessage("NHibernate cache cleared successfully.", "Confirmation");
                // The reload and its 3000 ms delay are handed to a NavigationManager extension
                // instead of the inline Task.Delay used by the menu handlers.
                await NavigationManager.ReloadCurrentPageAfterDelay(3000);
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        private async Task MakeAllWebMenusVisible_CLick(MouseEventArgs args)
        {
            try
            {
                // Same message, 3000 ms wait and forced reload pattern as the menu handlers, for
                // making all web menus visible.
                string msg = await _fdm.MakeAllWebMenusVisible().ShowProcessing(this);
                ShowMessage(msg, "Confirmation");
                await Task.Delay(3000);
                NavigationManager.NavigateTo(NavigationManager.Uri, true);
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        /// <summary>
        /// Any exception during initialization is shown as an error. The page then renders with whatever
        /// fields were already set, so WebsiteSettings or the route lists may still be null when
        /// the configuration tab builds.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                // Three gates run in order. A visitor with no session at all is logged in as
                // public and sent to the home route with a full reload. A public-only user goes to
                // the login page. A private user who is not a system admin gets the error page.
                // Each gate returns before any data loads.
                if (SessionService.IsPrivateUser == false && SessionService.IsPublicUser == false)
                {
                    await SessionService.LoginAsPublicUser();
                    NavigationManager.NavigateTo(RouteManager.GetRoute(PageRoutes.Home), true);
                    return;
                }

                if (SessionService.IsPrivateUser == false)
                {
                    NavigateTo(PageRoutes.Login);
                    return;
                }

                if (IsUserAdmin == false)
                {
                    NavigateToErroPage("This section is available to administrators only. You do not have the required permissions to view or modify this content.");
                    return;
                }

                // Loading the nav menu only serves to set HasHiidenMenue. The page configuration
                // must load before the Page Configuration tab can render its groups.
                IList<WebMenuVO> webMenuList = await _fdm.LoadNavMenu();
                HasHiidenMenue = !(webMenuList != null && webMenuList.Count > 0);
                await LoadPageConfiguration();
                await InitializeServerInfo();
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        #endregion

        #region Update Server
        /// <summary>
        /// Shared holder for the latest update status and progress. The update callback writes it,
        /// and the Update tab reads it on each render.
        /// </summary>
        private readonly UpdateDownloadVO UpdateDownload = new UpdateDownloadVO();

        private bool IsWebRunAsAdministrator
        {
            get
            {
                // Re-evaluated on every render of the Update tab, since the property does not
                // cache its value.
                return CommonMethod.IsRunAsAdministrator();
            }
        }

        private string AppPoolId
        {
            get
            {
                // Null when the process has no APP_POOL_ID environment variable. It is passed as
                // is to the update routine and shown in the Update tab.
                return Environment.GetEnvironmentVariable("APP_POOL_ID");
            }
        }

        private bool IsUserAdmin
        {
            get
            {
                // All three conditions must hold: a private session, a Management online user and
                // a System_Admin user. The null-conditional reads make a missing online user or
                // missing user count as not admin.
                return SessionService.IsPrivateUser && OnlineUserSessionManager.CurrentOnlineUser?.UserKind == OnlineUserVO.OnlineUserKind.Management && UserSessionManager.CurrentUser?.UserType == UserVO.UserTypes.System_Admin;
            }
        }

        private bool ShowUpdateProgressBar
        {
            get
            {
                // The bar is shown only during downloading and ZIP extraction. Every other status
                // hides it.
                var status = UpdateDownload.Status;

                if (status == UpdateDownloadVO.UpdateStatus.DownloadProcessing || status == UpdateDownloadVO.UpdateStatus.ExtractingZIPFile)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Denominator of the step label. For example, a status whose underlying value is 3 shows
        /// "3 / 6".
        /// </summary>
        private const int UpdateTotalSteps = 6;

        private int UpdateStepIndex;
        /// <summary>
        /// Set at the start of StartUpdate_click and cleared in its finally block. It rejects
        /// repeated clicks and disables the Start Update button while set.
        /// </summary>
        private bool IsUpdateRunning;

        private string UpdateStepLabel
        {
            get
            {
                return $"{UpdateStepIndex} / {UpdateTotalSteps}";
            }
        }

        private async Task StartUpdate_click(MouseEventArgs args)
        {
            // A second click during a running update returns at once instead of starting a
            // parallel download.
            if (IsUpdateRunning == true)
            {
                return;
            }

            try
            {
                var updateFDM = new FDM.IIS.UpdateFDM();
                IsUpdateRunning = true;
                UpdateStepIndex = 0;

                // The update runs on a thread-pool thread. Its progress callback copies the status
                // and progress into UpdateDownload and takes the step index from the status's
                // underlying integer value. InvokeAsync marshals StateHasChanged back onto the
                // component's dispatcher, because the callback does not run there.
                await Task.Run(() => updateFDM.IISSiteUpdateDownload(AppPoolId, async update =>
                {
                    UpdateStepIndex = (int)update.Status;
                    UpdateDownload.Status = update.Status;
                    UpdateDownload.Progress = update.Progress;
                    await InvokeAsync(StateHasChanged);
                }));
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
            finally
            {
                // Runs after success or failure, so the button is always re-enabled. The last
                // re-render reflects the final status.
                IsUpdateRunning = false;
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Target for the geo-IP JSON. GetFromJsonAsync uses web defaults, so property names are
        /// matched without regard to case, for example "country" fills Country.
        /// </summary>
        public class ServerInfo
        {
            public string Country { get; set; }
            public string CountryCode { get; set; }
            public string City { get; set; }
            public string Timezone { get; set; }
            public string Query { get; set; }
        }

        /// <summary>
        /// Null until GetIpDataAsync finishes. The render code reads it through null-conditionals.
        /// </summary>
        private ServerInfo serverData;
        private DateTime lastModified;
        private DateTime createdDate;

        /// <summary>
        /// The dates come from the file-system creation and last-write times of the executing
        /// assembly's file, not from any value stamped inside it.
        /// </summary>
        private async Task InitializeServerInfo()
        {
            await GetIpDataAsync();
            Assembly assembly = Assembly.GetExecutingAssembly();
            FileInfo fileInfo = new FileInfo(assembly.Location);
            lastModified = fileInfo.LastWriteTime;
            createdDate = fileInfo.CreationTime;
        }

        /// <summary>
        /// Reads the first 2048 bytes of the assembly file. It takes the 32-bit value at offset 60
        /// as a header offset and reads the 32-bit value 8 bytes further on. That value is treated
        /// as seconds since 1970-01-01 UTC and converted to local time. A header offset that points
        /// past the buffer makes BitConverter throw; like any read error, that returns
        /// DateTime.MinValue.
        /// </summary>
        private DateTime GetAssemblyBuildDate(Assembly assembly)
        {
            try
            {
                byte[] buffer = new byte[2048];
                using (FileStream stream = new FileStream(assembly.Location, FileMode.Open, FileAccess.Read))
                {
                    stream.Read(buffer, 0, buffer.Length);
                    int peHeaderOffset = BitConverter.ToInt32(buffer, 60);
                    int timeDateStampOffset = peHeaderOffset + 8; // Offset to TimeDateStamp
                    int timeDateStamp = BitConverter.ToInt32(buffer, timeDateStampOffset);
                    DateTime buildDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    buildDate = buildDate.AddSeconds(timeDateStamp);
                    return buildDate.ToLocalTime();
                }
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// The server location comes from the geo-IP service at ServiceAddresses.IpInfoUrl, which
        /// reports the address the request comes from. Only an HttpRequestException is replaced with a placeholder.
        /// Other exceptions propagate to OnInitializedAsync, where they are shown as an error.
        /// </summary>
        public async Task GetIpDataAsync()
        {
            try
            {
                // Two requests go to the same address. The deserialized body of the second request
                // fills serverData. The status check and the body read apply to the first
                // response.
                var client = new HttpClient();
                var response = await client.GetAsync(Business.Commons.ServiceAddresses.IpInfoUrl);
                serverData = await client.GetFromJsonAsync<ServerInfo>(Business.Commons.ServiceAddresses.IpInfoUrl);
                response.EnsureSuccessStatusCode();
                string content = await response.Content.ReadAsStringAsync();
            }
            catch (HttpRequestException)
            {
                // The placeholder keeps the Country box filled. CountryCode "N/A" is not empty, so
                // the flag span is still rendered, with class "fi fi-n/a mr-2".
                serverData = new ServerInfo { Country = "Error Fetching", CountryCode = "N/A" };
            }
        }
        #endregion

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed constants per call site, whichever branch runs, so
            // Blazor's diff can match frames across renders.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Website Settings")));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "<h3>Website Settings</h3>");

            builder.OpenComponent<DxTabs>(4);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(tabs =>
            {
                tabs.OpenComponent<DxTabPage>(6);
                tabs.AddComponentParameter(7, "Text", "Settings");
                tabs.AddAttribute(8, "ChildContent", (RenderFragment)BuildSettingsTab);
                tabs.CloseComponent();

                tabs.OpenComponent<DxTabPage>(9);
                tabs.AddComponentParameter(10, "Text", "Page Configuration");
                // This tab is always emitted and only hidden through Visible. The Update tab below
                // is left out of the tree entirely when the user is not an admin.
                tabs.AddComponentParameter(11, "Visible", IsUserAdmin);
                tabs.AddAttribute(12, "ChildContent", (RenderFragment)BuildPageConfigurationTab);
                tabs.CloseComponent();

                if (IsUserAdmin)
                {
                    tabs.OpenComponent<DxTabPage>(13);
                    tabs.AddComponentParameter(14, "Text", "Update");
                    tabs.AddAttribute(15, "ChildContent", (RenderFragment)BuildUpdateTab);
                    tabs.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        private void BuildSettingsTab(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "margin-top:20px;");
            // The admin tools are rendered only for admins. The layout and geographic information
            // after the closing div render for every user who reaches this tab.
            if (IsUserAdmin)
            {
                builder.AddMarkupContent(2, "<h5 style=\"margin-top:30px;\">Admin Tools</h5>");
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "style", "display:flex; gap:10px; flex-wrap:wrap;");

                builder.OpenComponent<DxButton>(5);
                builder.AddComponentParameter(6, "Text", "Update Database");
                builder.AddComponentParameter(7, "IconCssClass", "fa-solid fa-database");
                builder.AddComponentParameter(8, "RenderStyle", ButtonRenderStyle.Warning);
                builder.AddComponentParameter(9, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, UpdateDataBase_click));
                builder.CloseComponent();

                builder.OpenComponent<DxButton>(10);
                builder.AddComponentParameter(11, "Text", "Create Menu");
                builder.AddComponentParameter(12, "IconCssClass", "fa-solid fa-bars");
                builder.AddComponentParameter(13, "RenderStyle", ButtonRenderStyle.Success);
                builder.AddComponentParameter(14, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CreateMenu_click));
                builder.CloseComponent();

                builder.OpenComponent<DxButton>(15);
                builder.AddComponentParameter(16, "Text", "Update Menu");
                builder.AddComponentParameter(17, "IconCssClass", "fa-solid fa-arrows-rotate");
                builder.AddComponentParameter(18, "RenderStyle", ButtonRenderStyle.Secondary);
                builder.AddComponentParameter(19, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, UpdateMenu_click));
                builder.CloseComponent();

                builder.OpenComponent<DxButton>(20);
                // Visible only when HasHiidenMenue is true, meaning the nav menu came back null or
                // empty.
                builder.AddComponentParameter(21, "Text", "Show Hidden Menues");
                builder.AddComponentParameter(22, "IconCssClass", "fa-solid fa-arrows-rotate");
                builder.AddComponentParameter(23, "RenderStyle", ButtonRenderStyle.Danger);
                builder.AddComponentParameter(24, "Visible", HasHiidenMenue);
                builder.AddComponentParameter(25, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, MakeAllWebMenusVisible_CLick));
                builder.CloseComponent();

                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenComponent<DxFormLayout>(26);
            builder.AddComponentParameter(27, "CaptionPosition", CaptionPosition.Horizontal);
            builder.AddComponentParameter(28, "CssClass", "w-100 p-3");
            builder.AddAttribute(29, "ChildContent", (RenderFragment)(layout =>
            {
                layout.OpenComponent<DxFormLayoutGroup>(30);
                layout.AddComponentParameter(31, "Caption", "Server Geographic Location");
                layout.AddComponentParameter(32, "ColSpanMd", 12);
                layout.AddComponentParameter(33, "IconCssClass", "dx-icon-globe");
                layout.AddAttribute(34, "ChildContent", (RenderFragment)(group =>
                {
                    group.OpenComponent<DxFormLayoutItem>(35);
                    group.AddComponentParameter(36, "Caption", "Country");
                    group.AddComponentParameter(37, "ColSpanMd", 6);
                    group.AddAttribute(38, "ChildContent", (RenderFragment<object>)(context => item =>
                    {
                        item.OpenElement(39, "div");
                        item.AddAttribute(40, "class", "d-flex align-items-center");
                        // The flag is built from the country code in lower case, for example "DE"
                        // becomes class "fi fi-de mr-2". An empty or missing code skips the span
                        // and leaves only the text box.
                        if (!string.IsNullOrEmpty(serverData?.CountryCode))
                        {
                            item.OpenElement(41, "span");
                            item.AddAttribute(42, "class", "fi fi-" + serverData.CountryCode.ToLower() + " mr-2");
                            item.CloseElement();
                        }
                        item.OpenComponent<DxTextBox>(43);
                        item.AddComponentParameter(44, "Text", serverData?.Country);
                        item.AddComponentParameter(45, "ReadOnly", true);
                        item.CloseComponent();
                        item.CloseElement();
                    }));
                    group.CloseComponent();

                    AddReadOnlyTextItem(group, 46, "Country Code", 6, () => serverData?.CountryCode);
                }));
                layout.CloseComponent();

                layout.OpenComponent<DxFormLayoutGroup>(47);
                layout.AddComponentParameter(48, "Caption", "Website Metadata");
                layout.AddComponentParameter(49, "ColSpanMd", 12);
                layout.AddComponentParameter(50, "IconCssClass", "dx-icon-info");
                layout.AddAttribute(51, "ChildContent", (RenderFragment)(group =>
                {
                    group.OpenComponent<WebDxDateEdit<DateTime>>(52);
                    group.AddComponentParameter(53, "LabelText", "Release Date (Build Time)");
                    // createdDate and lastModified are the file times read in
                    // InitializeServerInfo. Both are DateTime.MinValue until it has run.
                    group.AddComponentParameter(54, "Date", createdDate);
                    group.AddComponentParameter(55, "ColSpanMd", 6);
                    group.AddComponentParameter(56, "ReadOnly", true);
                    group.CloseComponent();

                    group.OpenComponent<WebDxDateEdit<DateTime>>(57);
                    group.AddComponentParameter(58, "LabelText", "Last Modified (Build Time)");
                    group.AddComponentParameter(59, "Date", lastModified);
                    group.AddComponentParameter(60, "ColSpanMd", 6);
                    group.AddComponentParameter(61, "ReadOnly", true);
                    group.CloseComponent();

                    AddReadOnlyTextItem(group, 62, "Server Timezone", 6, () => serverData?.Timezone);
                    // Evaluated at render time, so the displayed time changes only when the page
                    // re-renders.
                    AddReadOnlyTextItem(group, 63, "Current Server Time", 6, () => DateTime.Now.ToString("F"));
                }));
                layout.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildPageConfigurationTab(RenderTreeBuilder builder)
        {
            // WebsiteSettings stays null when initialization stopped early or failed. The tab then
            // renders nothing instead of throwing inside the group lambdas.
            if (WebsiteSettings == null)
            {
                return;
            }
            builder.OpenComponent<DxFormLayout>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(layout =>
            {
                // The groups use outer sequence numbers 2 to 6. AddPageConfigurationGroup wraps
                // each group in a region, so each call can reuse the same inner numbers. The
                // getters are passed as delegates so values are read when the group's content
                // renders, not when this tab is built.
                AddPageConfigurationGroup(layout, 2, "Management", () => ManagementPageRouteList, () => WebsiteSettings.ManagementPage, ManagementPageRoute_Changed, () => ManagementPageModeList, () => ManagementPageMode, ManagementPageMode_Changed);
                AddPageConfigurationGroup(layout, 3, "Employee", () => EmployeePageRouteList, () => WebsiteSettings.EmployeePage, EmployeePageRoute_Changed, () => EmployeePageModeList, () => EmployeePageMode, EmployeePageMode_Changed);
                AddPageConfigurationGroup(layout, 4, "Landlord", () => LandlordPageRouteList, () => WebsiteSettings.LandlordPage, LandlordPageRoute_Changed, () => LandlordPageModeList, () => LandlordPageMode, LandlordPageMode_Changed);
                AddPageConfigurationGroup(layout, 5, "Tenant", () => TenantPageRouteList, () => WebsiteSettings.TenantPage, TenantPageRoute_Changed, () => TenantPageModeList, () => TenantPageMode, TenantPageMode_Changed);
                AddPageConfigurationGroup(layout, 6, "Public", () => PublicPageRouteList, () => WebsiteSettings.PublicPage, PublicPageRoute_Changed, () => PublicPageModeList, () => PublicPageMode, PublicPageMode_Changed);
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds one user kind's pair of combo boxes. The route box is always bound by "Value".
        /// The mode box takes its value field from the selected route and is enabled only when
        /// _fdm.RequiresPageMode returns true for that route. A route change or mode change goes to
        /// the handler for that kind.
        /// </summary>
        private void AddPageConfigurationGroup(RenderTreeBuilder builder, int sequence, string caption,
            Func<IEnumerable> routeList, Func<PageRoutes> page, Func<PageRoutes, Task> pageChanged,
            Func<IEnumerable> modeList, Func<object> mode, Func<object, Task> modeChanged)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<DxFormLayoutGroup>(0);
            builder.AddComponentParameter(1, "Caption", caption);
            builder.AddComponentParameter(2, "ColSpanLg", 12);
            builder.AddComponentParameter(3, "ColSpanXl", 6);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(group =>
            {
                // Read once so the route combo box, the value-field choice and the enabled check
                // all see the same route within one render.
                PageRoutes selectedPage = page();

                group.OpenComponent<WebDxComboBox<PageRoutes>>(5);
                group.AddComponentParameter(6, "LabelText", "Page");
                group.AddComponentParameter(7, "ColSpanMd", 6);
                group.AddComponentParameter(8, "ValueFieldName", "Value");
                group.AddComponentParameter(9, "Data", routeList());
                group.AddComponentParameter(10, "Value", selectedPage);
                group.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.Create<PageRoutes>(this, pageChanged));
                group.CloseComponent();

                group.OpenComponent<WebDxComboBox<object>>(12);
                group.AddComponentParameter(13, "LabelText", "Mode");
                group.AddComponentParameter(14, "ColSpanMd", 6);
                group.AddComponentParameter(15, "ValueFieldName", GetPageModeValueFieldName(selectedPage));
                group.AddComponentParameter(16, "Data", modeList());
                group.AddComponentParameter(17, "Value", mode());
                group.AddComponentParameter(18, "Enabled", _fdm.RequiresPageMode(selectedPage));
                group.AddComponentParameter(19, "ValueChanged", EventCallback.Factory.Create<object>(this, modeChanged));
                group.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private void BuildUpdateTab(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DxFormLayout>(0);
            builder.AddComponentParameter(1, "CaptionPosition", CaptionPosition.Vertical);
            builder.AddComponentParameter(2, "CssClass", "w-100 p-3");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(layout =>
            {
                layout.OpenComponent<DxFormLayoutGroup>(4);
                layout.AddComponentParameter(5, "Caption", "Application Update");
                layout.AddComponentParameter(6, "ColSpanMd", 12);
                layout.AddComponentParameter(7, "IconCssClass", "dx-icon-refresh");
                layout.AddAttribute(8, "ChildContent", (RenderFragment)(group =>
                {
                    group.OpenComponent<DxFormLayoutItem>(9);
                    group.AddComponentParameter(10, "ColSpanMd", 12);
                    group.AddAttribute(11, "ChildContent", (RenderFragment<object>)(context => item =>
                    {
                        item.OpenComponent<DxButton>(12);
                        item.AddComponentParameter(13, "Text", "Start Update");
                        item.AddComponentParameter(14, "IconCssClass", "fa-solid fa-rocket");
                        item.AddComponentParameter(15, "RenderStyle", ButtonRenderStyle.Primary);
                        item.AddComponentParameter(16, "Enabled", !IsUpdateRunning);
                        item.AddComponentParameter(17, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, StartUpdate_click));
                        item.CloseComponent();
                    }));
                    group.CloseComponent();

                    group.OpenComponent<WebDxCheckBox>(18);
                    group.AddComponentParameter(19, "Checked", IsWebRunAsAdministrator);
                    group.AddComponentParameter(20, "ReadOnly", true);
                    group.AddComponentParameter(21, "Enabled", false);
                    group.AddComponentParameter(22, "ColSpanMd", 4);
                    group.AddComponentParameter(23, "CheckType", CheckType.Checkbox);
                    group.AddComponentParameter(24, "LabelText", "Running as Administrator");
                    group.CloseComponent();

                    group.OpenComponent<WebDxTextBox<string>>(25);
                    group.AddComponentParameter(26, "LabelText", "Application Pool ID");
                    group.AddComponentParameter(27, "Value", AppPoolId);
                    group.AddComponentParameter(28, "ReadOnly", true);
                    group.AddComponentParameter(29, "ColSpanMd", 8);
                    group.CloseComponent();

                    AddReadOnlyTextItem(group, 30, "Step", 4, () => UpdateStepLabel);
                    AddReadOnlyTextItem(group, 31, "Description", 8, () => UpdateDownload.StatusDescription);

                    if (ShowUpdateProgressBar)
                    {
                        group.OpenComponent<DxFormLayoutItem>(32);
                        group.AddComponentParameter(33, "Caption", "Progress");
                        group.AddComponentParameter(34, "ColSpanMd", 12);
                        group.AddAttribute(35, "ChildContent", (RenderFragment<object>)(context => item =>
                        {
                            // The label uses format "0.#": 57 shows "57%", 12.34 shows "12.3%".
                            // The bar's range is fixed at 0 to 100.
                            double progress = UpdateDownload.Progress;
                            item.OpenComponent<DxProgressBar>(36);
                            item.AddComponentParameter(37, "MinValue", 0d);
                            item.AddComponentParameter(38, "MaxValue", 100d);
                            item.AddComponentParameter(39, "Value", progress);
                            item.AddComponentParameter(40, "ShowLabel", true);
                            item.AddComponentParameter(41, "Label", $"{UpdateDownload.Progress:0.#}%");
                            item.CloseComponent();
                        }));
                        group.CloseComponent();
                    }
                }));
                layout.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The region lets each caller pass a single outer sequence number while the inner frames
        /// reuse 0 to 6. The text delegate runs inside the child content, so each render shows the
        /// current value.
        /// </summary>
        private static void AddReadOnlyTextItem(RenderTreeBuilder builder, int sequence, string caption, int colSpanMd, Func<string> text)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<DxFormLayoutItem>(0);
            builder.AddComponentParameter(1, "Caption", caption);
            builder.AddComponentParameter(2, "ColSpanMd", colSpanMd);
            builder.AddAttribute(3, "ChildContent", (RenderFragment<object>)(context => item =>
            {
                item.OpenComponent<DxTextBox>(4);
                item.AddComponentParameter(5, "Text", text());
                item.AddComponentParameter(6, "ReadOnly", true);
                item.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The false argument turns off prerendering, so the page renders only once the interactive
        /// server circuit is running, and initialization runs there.
        /// </summary>
        private sealed class ServerRenderModeAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
        }
    }
}
