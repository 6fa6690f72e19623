using Data.CommonMethods;
using Data.DAO;
using Data.VO.Online;
using FDM;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using System.Globalization;
using WebCommon.Components.Dialog;
using WebCommon.Controls;
using WebCommon.Extinctions;
using WebCommon.ReportBase;
using WebCommon.Services;
using WebCommon.Services.Components;
using WebCommon.Services.Page;
using WebControls;
using WebControls.Base;
using WebControls.Controls;
using WebControls.Controls.Card;
using WebControls.Controls.ToolStrip;
using WebControls.Extinctions;
using WebControls.Services;
using WebControls.Services.Page;

namespace WebCommon.Base
{
    public class PageBase : ComponentBase, IDisposable, IAsyncDisposable
    {
        /// <summary>
        /// Represents the underlying session service instance.
        /// </summary>
        protected SessionService _sessionService;

        /// <summary>
        /// Represents the underlying shared UI orchestration service.
        /// </summary>
        private CommonUIComponentsService? _commonUIComponentsService;

        /// <summary>
        /// Holds the working <see cref="WebToolStripFilters"/> instance.
        /// </summary>
        private WebToolStripFilters? _toolStripFilters;

        /// <summary>
        /// Stores the active <see cref="IWebCardView"/> instance.
        /// </summary>
        private IWebCardView? _cardView;

        /// <summary>
        /// Backing field for the employee selector component.
        /// </summary>
        private IWebDxButtonSelect? _employee;

        /// <summary>
        /// Backing field for the tenant selector component.
        /// </summary>
        private IWebDxButtonSelect? _tenant;

        /// <summary>
        /// Backing field storing the branch selector component reference.
        /// </summary>
        public IWebDxButtonSelect? _branchComponent;

        private DotNetObjectReference<PageBase>? _globalJsInteropRef;
        private bool _globalJsHandlersRegistered;

        #region Injected Services
        /// <summary>
        /// Gets or sets the session service responsible for managing user session context.
        /// Automatically triggers session key initialization via <see cref="SessionService.SendOnlineUserKeyToBackEnd"/>.
        /// </summary>
        [Inject]
        protected SessionService SessionService
        {
            get => _sessionService;
            // Runs when Blazor injects the service, before OnInitializedAsync and before any
            // parameters are set. At that point FormID is usually still null, so the translation
            // lookup is keyed on that value unless a subclass field initializer has set FormID
            // earlier.
            set
            {
                _sessionService = value;
                value.SendOnlineUserKeyToBackEnd();
                // Fire-and-forget call: GetTranslation is async void, so this setter returns
                // before the lookup completes. Any exception thrown after its first await is not
                // caught here.
                GetTranslation();
            }
        }

        /// <summary>
        /// Gets or sets the navigation manager used for page navigation and route construction.
        /// </summary>
        [Inject]
        public NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Gets or sets the JS runtime for browser-side function invocation.
        /// </summary>
        [Inject]
        public IJSRuntime JS { get; set; }

        /// <summary>
        /// Gets or sets the service responsible for coordinating shared UI components
        /// such as message boxes, file selectors, selection dialogs, and translation dialogs.
        /// </summary>
        [Inject]
        private CommonUIComponentsService CommonUIComponentsService
        {
            get => _commonUIComponentsService;
            // Every page instance subscribes to the shared service and replaces its two delegates.
            // The most recently injected page therefore owns OpenTranslateDialog and
            // CheckTranslateList. The event subscription is removed only in DisposeAsync.
            set
            {
                _commonUIComponentsService = value;
                // The handler keeps this page reachable from the service until it is detached in
                // DisposeAsync.
                _commonUIComponentsService.OnScreenSizeChange += CommonUIComponentsService_OnScreenSizeChange;
                _commonUIComponentsService.OpenTranslateDialog = () => ShowTranslateDialog();
                // Reports whether labels exist on this page's collection. It is evaluated lazily
                // each time the service calls it, not when the delegate is assigned.
                _commonUIComponentsService.CheckTranslateList = () => LabelCollection.Count > 0;
            }
        }

        [Inject]
        private PermissionService PermissionService { get; set; }

        [Inject]
        public LoadingService LoadingService { get; set; }
        #endregion

        #region Shared UI Component Accessors
        /// <summary>
        /// Gets the message box component hosted by the shared UI service.
        /// </summary>
        public WebDxMessageBox? MessageBox => CommonUIComponentsService?.MessageBox;

        /// <summary>
        /// Gets the file select component hosted by the shared UI service.
        /// </summary>
        public WebFileSelect? FileSelect => CommonUIComponentsService.FileSelect;

        /// <summary>
        /// Gets the report dialog component hosted by the shared UI service.
        /// </summary>
        private PopupReportList? ReportDialog => CommonUIComponentsService.ReportDialog;

        /// <summary>
        /// Gets the translation dialog component hosted by the shared UI service.
        /// </summary>
        private TranslateDialog? TranslateDialog => CommonUIComponentsService.TranslateDialog;

        /// <summary>
        /// Gets the selection dialog component hosted by the shared UI service.
        /// </summary>
        public SelectionDialog? SelectionDialog => CommonUIComponentsService.SelectionDialog;

        /// <summary>
        /// Gets a value indicating whether the current screen is small (x-small size).
        /// </summary>
        public bool IsXSmallScreen => CommonUIComponentsService?.IsXSmallScreen ?? false;
        #endregion

        #region ToolStripFilters
        /// <summary>
        /// Gets or sets the working <see cref="WebToolStripFilters"/> instance.
        /// When set, assigns the form identifier and applies the toolbar permissions
        /// of the current page.
        /// </summary>
        public WebToolStripFilters? ToolStripFilters
        {
            get => _toolStripFilters;
            // Assigning a strip copies FormID at that moment. FormID must therefore be set before
            // the strip reference is assigned, or the strip keeps the older value.
            set
            {
                _toolStripFilters = value;
                if (_toolStripFilters != null)
                {
                    _toolStripFilters.FormID = this.FormID;
                    // Discarded task: permissions are applied asynchronously, the setter does not
                    // wait for them, and any failure in that task is unobserved.
                    _ = PermissionService.ApplyToolStripPermissionsAsync(this, _toolStripFilters);
                }
            }
        }
        #endregion

        #region ToolStripCard
        /// <summary>
        /// Holds the working card <see cref="WebToolStripItem"/> instance.
        /// </summary>
        private WebToolStripItem? _toolStripCard { get; set; }

        /// <summary>
        /// Gets or sets the card tool strip.
        /// When set, assigns the form identifier and applies the toolbar permissions
        /// of the current page.
        /// </summary>
        public WebToolStripItem? ToolStripCard
        {
            get => _toolStripCard;
            set
            {
                _toolStripCard = value;
                if (_toolStripCard != null)
                {
                    _toolStripCard.FormID = this.FormID;
                    // Same rule as ToolStripFilters. FormID is copied at assignment time, and
                    // permission application is not awaited.
                    _ = PermissionService.ApplyToolStripPermissionsAsync(this, _toolStripCard);
                }
            }
        }

        #endregion

        #region CardView
        /// <summary>
        /// Gets or sets the current <see cref="IWebCardView"/>.
        /// When set, automatically propagates the view instance to the
        /// <see cref="WebToolStripFilters.CardView"/> if not already assigned.
        /// </summary>
        public IWebCardView? CardView
        {
            get => _cardView;
            // The view is pushed to the filters only when the filters already exist and have no
            // view. Assigning CardView before ToolStripFilters therefore does not link them later.
            set
            {
                _cardView = value;
                if (ToolStripFilters is not null && ToolStripFilters.CardView is null && CardView is not null)
                {
                    ToolStripFilters.CardView = CardView;
                }
            }
        }
        #endregion

        #region Component
        /// <summary>
        /// Gets or sets the employee selector component.
        /// When set, it will be initialized using the current user's context via
        /// <see cref="ConfigureOnlineUserComponent(IWebDxButtonSelect, OnlineUserVO.OnlineUserKind)"/>
        /// with <see cref="OnlineUserVO.OnlineUserKind.Employee"/>.
        /// </summary>
        public IWebDxButtonSelect? EmployeeComponent
        {
            get => _employee;
            // ConfigureOnlineUserComponent is called even when the value is null. For a matching
            // user kind, SetCurrentUserAsValue then dereferences null, and the resulting exception
            // is routed to the error page.
            set
            {
                _employee = value;
                ConfigureOnlineUserComponent(_employee, OnlineUserVO.OnlineUserKind.Employee);
            }
        }

        /// <summary>
        /// Gets or sets the tenant selector component.
        /// When set, it will be initialized using the current user's context via
        /// <see cref="ConfigureOnlineUserComponent(IWebDxButtonSelect, OnlineUserVO.OnlineUserKind)"/>
        /// with <see cref="OnlineUserVO.OnlineUserKind.Tenant"/>.
        /// </summary>
        public IWebDxButtonSelect? TenantComponent
        {
            get => _tenant;
            set
            {
                _tenant = value;
                ConfigureOnlineUserComponent(_tenant, OnlineUserVO.OnlineUserKind.Tenant);
            }
        }

        /// <summary>
        /// Gets or sets the branch selector component.
        /// When set, automatically applies the current user's branch as the component's value
        /// using <see cref="PageExtensions.ApplyCurrentUserBranchToComponent(PageBase)"/>.
        /// This property is intentionally public so consuming pages can assign the branch
        /// selector instance after its child component initialization completes.
        /// </summary>
        public IWebDxButtonSelect? BranchComponent
        {
            get => _branchComponent;
            // The branch value is applied on every assignment, including a null one; what happens
            // with null depends on the extension method.
            set
            {
                _branchComponent = value;
                this.ApplyCurrentUserBranchToComponent();
            }
        }
        #endregion

        #region ID Logic
        /// <summary>
        /// Gets or sets the route parameter that identifies the entity being edited.
        /// Typically populated from the route segment `/{Id}` (for example: `/suppliers/{id}` or `/suppliers/new`).
        /// Use <see cref="GetEntityId"/> to parse it into a GUID.
        /// </summary>
        [Parameter]
        public string? Id { get; set; }

        /// <summary>
        /// Gets a value indicating whether the page is in "New" mode (the id route parameter equals "New").
        /// </summary>
        public bool IsNew => Id != null && string.Equals(Id, "New", StringComparison.OrdinalIgnoreCase);

        #endregion

        #region User Kind Properties
        /// <summary>
        /// Gets the current online user context for the session.
        /// </summary>
        public OnlineUserVO? CurrentOnlineUser => OnlineUserSessionManager.CurrentOnlineUser;

        /// <summary>
        /// Gets a value indicating whether the session is a public user session.
        /// </summary>
        public bool IsPublicUser => SessionService.IsPublicUser;

        /// <summary>
        /// Gets a value indicating whether the session is a private (authenticated) user session.
        /// </summary>
        public bool IsPrivateUser => SessionService.IsPrivateUser;

        /// <summary>
        /// Gets a value indicating whether the session is a management session.
        /// </summary>
        public bool IsManagement => SessionService.IsManagement;

        /// <summary>
        /// Gets a value indicating whether the session is an employee session.
        /// </summary>
        public bool IsEmployee => SessionService.IsEmployee;

        /// <summary>
        /// Gets a value indicating whether the session is a landlord session.
        /// </summary>
        public bool IsLandlord => SessionService.IsLandlord;

        /// <summary>
        /// Gets a value indicating whether the session is a tenant session.
        /// </summary>
        public bool IsTenant => SessionService.IsTenant;

        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the title of the current page.
        /// </summary>
        public string? PageName { get; set; }

        /// <summary>
        /// Gets or sets the unique identifier for the current form.
        /// </summary>
        public string? FormID { get; set; }

        /// <summary>
        /// Gets a value indicating whether the current culture is right-to-left (RTL).
        /// </summary>
        public bool IsRightToLeft => CultureInfo.CurrentCulture.TextInfo.IsRightToLeft;
        #endregion

        /// <summary>
        /// Gets the mutable collection of labels intended for UI rendering on this page.
        /// Populated by translation fetch (GetTranslation) and can be extended at runtime.
        /// </summary>
        public WebCommon.Services.Page.PageLabelCollection LabelCollection { get; set; } = new WebCommon.Services.Page.PageLabelCollection();

        #region Page Mode
        /// <summary>
        /// Gets or sets the current page mode.
        /// </summary>
        public string? PageMode { get; set; }
        #endregion
        #region Lifecycle Methods

        /// <summary>
        /// Performs page initialization and redirects to the login or error page on failure.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // base.OnInitializedAsync in ComponentBase does no work of its own. These handlers
            // only matter when a subclass's code runs through this call chain.
            try
            {
                await base.OnInitializedAsync();
            }
            catch (UnauthorizedAccessException)
            {
                // Redirect to login page
                NavigationManager.NavigateTo("/login", false, false);
                // After starting navigation to the login page, the exception is rethrown. Blazor
                // treats an unhandled lifecycle exception as fatal to the component. Other
                // exceptions are swallowed after the redirect to the error page.
                throw;
            }
            catch (Exception)
            {
                // Handle other exceptions (e.g., database errors)
                NavigationManager.NavigateTo("/error", false, false);
            }
            finally
            {
                // Runs on every path, including the rethrow, so a render is queued even while
                // navigation is pending.
                StateHasChanged();
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            // Registration happens only on the first render. A page that turns
            // EnableGlobalJsHandlers on later must call RegisterGlobalJsHandlersAsync itself.
            if (firstRender && EnableGlobalJsHandlers)
            {
                await RegisterGlobalJsHandlersAsync();
            }
        }

        /// <summary>
        /// Forces the Blazor component to re-render its UI.
        /// Call this method when you need to manually trigger a UI update outside
        /// of the normal event handling flow.
        /// </summary>
        public void PageStateHasChanged()
        {
            StateHasChanged();
        }
        #endregion

        /// <summary>
        /// Parses the <see cref="Id"/> route parameter into a nullable <see cref="Guid"/>.
        /// Returns <c>null</c> when the route indicates "New".
        /// Navigates to the error page and throws an <see cref="ArgumentException"/> for invalid GUID strings.
        /// </summary>
        protected Guid? GetEntityId()
        {
            // The comparison ignores case, so "new", "New" and "NEW" all mean create mode. A null
            // Id does not match and falls through to the parse.
            if (string.Equals(Id, "New", StringComparison.OrdinalIgnoreCase))
                return null;

            // Guid.Empty is rejected as well. For example, "00000000-0000-0000-0000-000000000000"
            // parses but goes to the error page like an unparseable string.
            if (Guid.TryParse(Id, out var parsed) && parsed != Guid.Empty)
                return parsed;

            // Navigation is started first, and then the method throws so callers never continue
            // with a missing id.
            NavigateToErroPage($"Invalid route parameter '{Id}'. Must be a GUID or 'new'.");
            throw new ArgumentException($"The route parameter '{Id}' is invalid. It must be a GUID or 'New'.");
        }

        #region Show Messages
        /// <summary>
        /// Displays an informational message in the shared message box.
        /// </summary>
        /// <param name="text">The message text to display.</param>
        /// <param name="title">The dialog title (default: "Confirmation").</param>
        public void ShowMessage(string text, string title = "Confirmation")
        {
            MessageBox?.ShowMessage(text, title);
        }

        /// <summary>
        /// Displays an exception message in the shared message box.
        /// </summary>
        /// <param name="ex">The exception whose message will be displayed.</param>
        /// <param name="title">The dialog title (default: "Error").</param>
        public void ShowException(Exception ex, string title = "Error")
        {
            MessageBox?.ShowException(ex, title);
        }

        /// <summary>
        /// Displays a warning message in the shared message box.
        /// </summary>
        /// <param name="text">The warning text to display.</param>
        /// <param name="title">The dialog title (default: "Warning").</param>
        public void ShowWarning(string text, string title = "Warning")
        {
            MessageBox?.ShowWarning(text, title);
        }

        /// <summary>
        /// Shows a delete confirmation dialog.
        /// </summary>
        public async Task<bool> ShowDeleteConfirmation(string fieldValue = "", string fieldName = "code")
        {
            // If MessageBox is null, the null-conditional yields a null Task, and awaiting it
            // throws NullReferenceException instead of returning false.
            var Response = await MessageBox?.OpenConfirmDeleteDialogAsync(fieldValue, fieldName);
            return Response;
        }

        /// <summary>
        /// Shows a delete response
        /// </summary>
        public async Task<DeleteResponse?> ShowDeleteResponse(string code)
        {
            // The same null-Task behaviour applies when MessageBox is absent.
            var Response = await MessageBox?.ShowDeleteResponseAsync(code);
            return Response;
        }

        /// <summary>
        /// Shows a warning confirmation dialog with Yes/No options.
        /// </summary>
        public async Task<bool> ShowWarningConfirmationAsync(string text, string title = "Confirm")
        {
            // The button captions are fixed English strings and are not taken from
            // LabelCollection.
            return await MessageBox?.ShowWarningConfirmationAsync(text, title, "Yes", "No");
        }
        #endregion

        #region Custom Methods        
        /// <summary>
        /// Opens a URL in a new tab.
        /// </summary>
        /// <param name="url">The URL to open.</param>
        public async Task OpenURLNewTab(string url)
        {
            await JS.InvokeVoidAsync("window.open", url, "_blank");
        }

        /// <summary>
        /// Updates the browser URL with the new ID and page mode using RouteManager
        /// and updates <see cref="Id"/> accordingly, without a page reload.
        /// </summary>
        /// <param name="pageRoute">The page route enum to update</param>
        /// <param name="id">Entity ID to navigate to</param>
        /// <param name="pageMode">Page mode (Create, Edit, View) - optional</param>
        public async Task UpdateBrowserUrl(WebMenuVO.PageRoutes pageRoute, Guid? id = null, dynamic? pageMode = null)
        {
            // Updating the URL does not reload the page or rerun lifecycle methods. Id is changed
            // in memory only after the browser call succeeds.
            if (id != null)
            {
                string encodedId = RouteManager.GetRoute(pageRoute, id.Value, pageMode);
                // This depends on a global "updateUrl" function being defined in the host page's
                // JavaScript.
                await JS.InvokeVoidAsync("updateUrl", encodedId);
                this.Id = id.Value.ToString();
            }
            else
            {
                string encodedId = RouteManager.GetRouteNew(pageRoute, pageMode);
                await JS.InvokeVoidAsync("updateUrl", encodedId);
                // After this, IsNew is true and GetEntityId returns null.
                this.Id = "New";
            }
        }

        #region Navigation

        /// <summary>
        /// Navigates to a specific page route without additional parameters.
        /// </summary>
        /// <param name="pageRoute">The page route to navigate to.</param>
        public void NavigateTo(WebMenuVO.PageRoutes pageRoute, dynamic? PageMode = null, bool forceLoad = false)
        {
            // PageMode is dynamic, so overload resolution on RouteManager happens at run time.
            NavigationManager.NavigateTo(RouteManager.GetRoute(pageRoute, PageMode), forceLoad);
        }

        /// <summary>
        /// Navigates to a page route with query string parameters.
        /// </summary>
        /// <param name="pageRoute">The page route to navigate to.</param>
        /// <param name="queryString">Dictionary of query string parameter name-value pairs.</param>
        public void NavigateToWithQuery(WebMenuVO.PageRoutes pageRoute, IDictionary<string, string> queryString, dynamic? PageMode = null)
        {
            // No forceLoad option is offered here, so this always uses client-side navigation.
            NavigationManager.NavigateTo(RouteManager.GetRouteWithQuery(pageRoute, queryString, PageMode));
        }

        /// <summary>
        /// Navigates to a specific page with the provided entity identifier.
        /// </summary>
        public void NavigateTo(WebMenuVO.PageRoutes pageRoute, Guid id, dynamic? PageMode = null, bool forceLoad = false)
        {
            NavigationManager.NavigateTo(RouteManager.GetRoute(pageRoute, id, PageMode), forceLoad);
        }

        /// <summary>
        /// Navigates to a page in "New" mode (no ID parameter).
        /// Used for create pages where no entity ID is needed.
        /// </summary>
        /// <param name="pageRoute">The page route to navigate to.</param>
        public void NavigateToNew(WebMenuVO.PageRoutes pageRoute, dynamic? PageMode = null, bool forceLoad = false)
        {
            NavigationManager.NavigateTo(RouteManager.GetRouteNew(pageRoute, PageMode), forceLoad);
        }

        /// <summary>
        /// Navigates to a page in "New" mode with query string parameters.
        /// </summary>
        /// <param name="pageRoute">The page route to navigate to.</param>
        /// <param name="queryString">Dictionary of query string parameter name-value pairs.</param>
        public void NavigateToNewWithQuery(WebMenuVO.PageRoutes pageRoute, IDictionary<string, string> queryString, dynamic? PageMode = null)
        {
            NavigationManager.NavigateTo(RouteManager.GetRouteNewWithQuery(pageRoute, queryString, PageMode));
        }

        /// <summary>
        /// Navigates to an error page with the specified error message.
        /// </summary>
        /// <param name="errorMessage">Error message to pass to the error page.</param>
        public void NavigateToErroPage(string errorMessage)
        {
            NavigationManager.NavigateToErroPage(errorMessage);
        }
        #endregion
        #endregion
        #region Translation

        /// <summary>
        /// Loads translation labels for the current form.
        /// </summary>
        private async void GetTranslation()
        {
            // The lookup runs with whatever FormID holds at injection time. An empty or null
            // result leaves the existing TranslationList untouched.
            var Response = await new TranslationDAO().GetByFormID(FormID);

            if (Response != null && Response.Count > 0)
            {
                LabelCollection.TranslationList = Response;
                // May run after the page has been disposed, because nothing cancels the pending
                // lookup.
                StateHasChanged();
            }
        }

        /// <summary>
        /// Displays the translation dialog.
        /// </summary>
        public void ShowTranslateDialog()
        {
            TranslateDialog?.ShowPopUp(FormID, LabelCollection);
        }
        #endregion

        #region Report Dialog

        /// <summary>
        /// Show report dialog popup
        /// </summary>
        public void ShowReportPopUp(ReportArgs args)
        {
            ReportDialog?.ShowPopUp(args);
        }
        #endregion

        #region Global JS Handler Registration

        /// <summary>
        /// Gets a value indicating whether this page should register global JS handlers
        /// (resize + heartbeat) via the shared <c>globalHandlers</c> module.
        /// <para>Override and return <c>true</c> to opt-in.</para>
        /// <para>
        /// Any page overriding this property to return <c>true</c> should also override
        /// <see cref="OnGlobalResizeAsync"/> and/or <see cref="OnGlobalHeartbeatAsync"/>
        /// to define its own resize / heartbeat behaviour.
        /// </para>
        /// </summary>
        protected virtual bool EnableGlobalJsHandlers => false;

        /// <summary>
        /// Gets the JS namespace name for the global handler module.
        /// Default is <c>"globalHandlers"</c>.
        /// </summary>
        protected virtual string GlobalJsHandlerName => "globalHandlers";

        /// <summary>
        /// Registers the shared global JS handlers (resize + heartbeat) via
        /// the <c>globalHandlers.registerHandlers</c> module.
        /// <para>
        /// Only performed once per page instance. Must be triggered from
        /// <see cref="OnAfterRenderAsync(bool)"/> after the first successful render.
        /// </para>
        /// </summary>
        protected async Task RegisterGlobalJsHandlersAsync(string? handlerName = null)
        {
            // Calling this repeatedly is harmless. Registration is also skipped when the page has
            // not opted in, even if it calls the method directly.
            if (_globalJsHandlersRegistered || !EnableGlobalJsHandlers)
                return;

            handlerName ??= GlobalJsHandlerName;

            try
            {
                // The reference is created before the JS call. If the call fails, the reference is
                // kept but the flag stays false, so UnregisterGlobalJsHandlersAsync still disposes
                // it.
                _globalJsInteropRef = DotNetObjectReference.Create(this);
                await JS.InvokeVoidAsync($"{handlerName}.registerHandlers", _globalJsInteropRef);
                // The flag is set only after JavaScript accepted the handlers. A failed attempt
                // can be retried by calling this method again.
                _globalJsHandlersRegistered = true;
            }
            catch (JSDisconnectedException) { }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Failed to register JS handlers: {ex.Message}");
            }
        }

        /// <summary>
        /// Unregisters the global JS resize/heartbeat event listeners and releases
        /// the <see cref="DotNetObjectReference{T}"/>.
        /// </summary>
        protected async Task UnregisterGlobalJsHandlersAsync()
        {
            // When nothing was registered, JavaScript is not called; only the .NET reference is
            // released.
            if (!_globalJsHandlersRegistered)
            {
                DisposeGlobalInteropReference();
                return;
            }

            try
            {
                // This always uses GlobalJsHandlerName, even if registration used a different
                // handlerName argument.
                await JS.InvokeVoidAsync($"{GlobalJsHandlerName}.unregisterHandlers");
            }
            catch (JSDisconnectedException) { }
            finally
            {
                // The flag is reset and the reference disposed even if the JS call threw.
                // Exceptions other than disconnection still propagate after this cleanup.
                _globalJsHandlersRegistered = false;
                DisposeGlobalInteropReference();
            }
        }

        /// <summary>
        /// Disposes the <see cref="DotNetObjectReference{T}"/> used for global JS handlers.
        /// </summary>
        private void DisposeGlobalInteropReference()
        {
            _globalJsInteropRef?.Dispose();
            _globalJsInteropRef = null;
        }

        #endregion

        #region Global JS Interop Methods

        /// <summary>
        /// Called from JavaScript (when <see cref="EnableGlobalJsHandlers"/> is <c>true</c>)
        /// when the browser window is resized using the shared <c>globalHandlers</c> module.
        /// <para>Pages that opt-in must <b>override</b> this method to define resize behaviour.</para>
        /// </summary>
        protected virtual Task OnGlobalResizeAsync(int width, int height)
        {
            // JavaScript reaches this protected method through the public JSInvokable entry point
            // on the object passed to registerHandlers.
            return Task.CompletedTask;
        }

        [JSInvokable("OnGlobalResizeAsync")]
        public Task InvokeGlobalResizeAsync(int width, int height) => OnGlobalResizeAsync(width, height);

        /// <summary>
        /// Called from JavaScript (when <see cref="EnableGlobalJsHandlers"/> is <c>true</c>)
        /// on every heartbeat tick using the shared <c>globalHandlers</c> module.
        /// <para>Pages that opt-in must <b>override</b> this method to define heartbeat behaviour.</para>
        /// </summary>
        protected virtual Task OnGlobalHeartbeatAsync()
        {
            return Task.CompletedTask;
        }

        [JSInvokable("OnGlobalHeartbeatAsync")]
        public Task InvokeGlobalHeartbeatAsync() => OnGlobalHeartbeatAsync();

        #endregion

        #region DisposeAsync

        public async ValueTask DisposeAsync()
        {
            // Dereferences the service without a null check, and runs on every dispose. If
            // DisposeAsync runs a second time, the unsubscribe does nothing, and
            // UnregisterGlobalJsHandlersAsync only calls DisposeGlobalInteropReference again,
            // which is a no-op once the reference is null.
            CommonUIComponentsService.OnScreenSizeChange -= CommonUIComponentsService_OnScreenSizeChange;
            await DisposeAsyncCore();
            GC.SuppressFinalize(this);
        }

        protected virtual async ValueTask DisposeAsyncCore()
        {
            await UnregisterGlobalJsHandlersAsync();
        }

        public void Dispose()
        {
            // Blocks synchronously on the async dispose path. When a circuit is already gone, the
            // JS call ends in JSDisconnectedException, which is swallowed.
            DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        #endregion

        /// <summary>
        /// async void with a catch-all, so exceptions from a render on a disposed component do not
        /// escape the event invocation.
        /// </summary>
        private async void CommonUIComponentsService_OnScreenSizeChange()
        {
            try
            {
                // 🔥 Non-blocking UI update
                await InvokeAsync(StateHasChanged);
            }
            catch (Exception)
            {
            }
        }
        #region Safe Event Handler Wrappers - Prevents Blazor Circuit Corruption

        /// <summary>
        /// Safely executes an async event handler with parameter mismatch protection.
        /// Logs and reports a TargetParameterCountException before rethrowing it.
        /// Usage: <Button OnClick="@(async (e) => await SafeOnClickAsync(e, YourAsyncMethod))" />
        /// </summary>
        protected async Task SafeOnClickAsync(MouseEventArgs e, Func<MouseEventArgs, Task> handler)
        {
            // A null handler is a silent no-op. Every exception is rethrown after logging, so
            // these wrappers log but do not stop failures from reaching Blazor.
            try
            {
                // TargetParameterCountException normally comes from reflection invocation, and a
                // direct delegate call like this one raises it only if the handler itself throws
                // it.
                if (handler != null)
                    await handler(e);
            }
            catch (System.Reflection.TargetParameterCountException tpcEx)
            {
                // Log parameter mismatch
                LogParameterMismatchError(nameof(SafeOnClickAsync), tpcEx);

                // Show user-friendly error message
                ShowException(tpcEx, "Event Handler Error - Parameter Mismatch");

                // Re-throw to maintain error visibility in logs
                throw;
            }
            catch (Exception ex)
            {
                LogUnexpectedError(nameof(SafeOnClickAsync), ex);
                throw;
            }
        }

        /// <summary>
        /// Safely executes an async onClick event handler without event args.
        /// Usage: <Button OnClick="@(async () => await SafeOnClickAsync(YourAsyncMethod))" />
        /// </summary>
        protected async Task SafeOnClickAsync(Func<Task> handler)
        {
            try
            {
                if (handler != null)
                    await handler();
            }
            catch (System.Reflection.TargetParameterCountException tpcEx)
            {
                LogParameterMismatchError(nameof(SafeOnClickAsync), tpcEx);
                ShowException(tpcEx, "Event Handler Error - Parameter Mismatch");
                throw;
            }
            catch (Exception ex)
            {
                LogUnexpectedError(nameof(SafeOnClickAsync), ex);
                throw;
            }
        }

        /// <summary>
        /// Safely executes a synchronous event handler with parameter mismatch protection.
        /// Usage: <Button OnClick="@(e => SafeOnClick(e, YourMethod))" />
        /// </summary>
        protected void SafeOnClick(MouseEventArgs e, Action<MouseEventArgs> handler)
        {
            try
            {
                if (handler != null)
                    handler(e);
            }
            catch (System.Reflection.TargetParameterCountException tpcEx)
            {
                LogParameterMismatchError(nameof(SafeOnClick), tpcEx);
                ShowException(tpcEx, "Event Handler Error - Parameter Mismatch");
                throw;
            }
            catch (Exception ex)
            {
                LogUnexpectedError(nameof(SafeOnClick), ex);
                throw;
            }
        }

        /// <summary>
        /// Safely executes an async change event handler with parameter mismatch protection.
        /// Usage: <Select OnChange="@(async (e) => await SafeOnChangeAsync(e, YourAsyncMethod))" />
        /// </summary>
        protected async Task SafeOnChangeAsync(ChangeEventArgs e, Func<ChangeEventArgs, Task> handler)
        {
            try
            {
                if (handler != null)
                    await handler(e);
            }
            catch (System.Reflection.TargetParameterCountException tpcEx)
            {
                LogParameterMismatchError(nameof(SafeOnChangeAsync), tpcEx);
                ShowException(tpcEx, "Event Handler Error - Parameter Mismatch");
                throw;
            }
            catch (Exception ex)
            {
                LogUnexpectedError(nameof(SafeOnChangeAsync), ex);
                throw;
            }
        }

        /// <summary>
        /// Safely executes an async keydown event handler with parameter mismatch protection.
        /// Usage: <Input OnKeyDown="@(async (e) => await SafeOnKeyDownAsync(e, YourAsyncMethod))" />
        /// </summary>
        protected async Task SafeOnKeyDownAsync(KeyboardEventArgs e, Func<KeyboardEventArgs, Task> handler)
        {
            try
            {
                if (handler != null)
                    await handler(e);
            }
            catch (System.Reflection.TargetParameterCountException tpcEx)
            {
                LogParameterMismatchError(nameof(SafeOnKeyDownAsync), tpcEx);
                ShowException(tpcEx, "Event Handler Error - Parameter Mismatch");
                throw;
            }
            catch (Exception ex)
            {
                LogUnexpectedError(nameof(SafeOnKeyDownAsync), ex);
                throw;
            }
        }

        private void LogParameterMismatchError(string handlerName, Exception ex)
        {
            var message = $"🚨 EVENT HANDLER PARAMETER MISMATCH in {handlerName}: " +
                         $"Handler signature doesn't match event signature. " +
                         $"Check your @onclick, @onchange, @onkeydown, etc. bindings in {this.GetType().Name}.razor. " +
                         $"This error will break the Blazor circuit if not caught. " +
                         $"Ensure handlers use proper parameter types (MouseEventArgs, ChangeEventArgs, KeyboardEventArgs, etc.)";
            Console.WriteLine(message);
        }

        private void LogUnexpectedError(string handlerName, Exception ex)
        {
            var message = $"❌ Unexpected error in event handler {handlerName}: {ex.Message}";
            Console.WriteLine(message);
        }
        #endregion

        #region User Configuration Methods

        /// <summary>
        /// Configures the given UI component when the current user's kind equals <paramref name="UserKind"/>.
        /// When the current user's kind is authorized (Management, Employee, Landlord, Tenant),
        /// it delegates to the corresponding configuration helper. Otherwise it navigates to the
        /// error page and displays an explanatory message.
        /// </summary>
        /// <param name="UserKind">The user kind context to apply to the current component.</param>
        public void ConfigureOnlineUserComponent(IWebDxButtonSelect buttonSelect, OnlineUserVO.OnlineUserKind UserKind)
        {
            try
            {
                // CurrentOnlineUser is not null-checked. With no user, this throws
                // NullReferenceException, which is caught below and sends the user to the error
                // page.
                if (OnlineUserSessionManager.CurrentOnlineUser.UserKind != UserKind)
                {
                    // A mismatched kind is a silent no-op. For example, a Tenant session leaves
                    // the Employee selector untouched and enabled.
                    return;
                }

                switch (OnlineUserSessionManager.CurrentOnlineUser.UserKind)
                {
                    case OnlineUserVO.OnlineUserKind.Employee:
                        SetCurrentUserAsValue(buttonSelect);
                        break;
                    case OnlineUserVO.OnlineUserKind.Management:
                        SetCurrentUserAsValue(buttonSelect);
                        break;
                    case OnlineUserVO.OnlineUserKind.Tenant:
                        SetCurrentUserAsValue(buttonSelect);
                        break;
                    case OnlineUserVO.OnlineUserKind.Landlord:
                        SetCurrentUserAsValue(buttonSelect);
                        break;
                    // The only kinds that reach here equal UserKind and are none of the four
                    // listed ones, such as a public user.
                    default:
                        // Unauthorized or unknown user kind — redirect to error page and show message.
                        throw new UnauthorizedAccessException(
                            $"User kind '{OnlineUserSessionManager.CurrentOnlineUser.UserKind}' is not authorized to access this page.");
                }
            }
            catch (Exception ex)
            {
                // Navigation is started first, and then the message box is shown on the current
                // page, which may be replaced before the user sees it.
                NavigateToErroPage(ex.Message);
                ShowException(ex, "Error");
            }
        }

        /// <summary>
        /// Sets the selector value to the current user's record when the page is in "New" mode
        /// (or has no id and no value yet), and disables the selector.
        /// </summary>
        public void SetCurrentUserAsValue(IWebDxButtonSelect buttonSelect)
        {
            // Prefilled when the page is new, or when there is no id and the selector is empty. An
            // existing record keeps its stored value.
            if (string.Equals(Id, "New", StringComparison.OrdinalIgnoreCase) || (string.IsNullOrEmpty(Id) && buttonSelect.Value == null))
            {
                buttonSelect.Value = OnlineUserSessionManager.CurrentOnlineUser.Model;
            }
            // The selector is disabled whether or not the value was changed, so a user of a
            // matching kind can never pick another record.
            buttonSelect.Enabled = false;
        }
        #endregion
    }
}
