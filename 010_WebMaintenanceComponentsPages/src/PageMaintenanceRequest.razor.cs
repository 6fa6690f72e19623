/*
 * Shows and edits one maintenance request together with its grid of request kind lines, as a
 * Blazor server page whose markup is built by hand in BuildRenderTree. The route's PageMode
 * segment carries a property id and the Id segment the request itself; OnInitializedAsync loads
 * that property configuration first, then beginEdit loads or creates the request and preloads
 * three lookup lists. MaintenanceRequest is the shared state: every input reads from it and writes
 * back through ValueChanged callbacks, and the grid adds, updates and removes entries of its
 * RequestKinds collection in place. On extra small screens the grid switches to detail cards with
 * a popup edit form. The toolbar sends save, delete and print to the data object.
 */
using Business.Commons;
using Data;
using Data.CommonMethods;
using Data.Localization;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Maintenance;
using Data.VO.Online;
using Data.VO.RealEstate;
using DevExpress.Blazor;
using FDM.Maintenance;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using WebCommon.Base;
using WebCommon.Controls;
using WebCommon.Controls.Grid;
using WebCommon.Services.Page;
using WebControls.Base;
using WebControls.Controls;
using WebControls.Controls.Grid;
using WebControls.Controls.ToolStrip;
using WebControls.Services;

namespace WebMaintenance.Components.Pages;

[PageInfo(WebMenuVO.PageRoutes.MaintenanceRequest)]
[Route("/Maintenance/Requests/MaintenanceRequest/{PageMode}/{Id}")]
[RenderModeInteractiveServer(false)]
public partial class PageMaintenanceRequest : PageBase
{
    /// <summary>
    /// While true, RequestKinds returns the request's collection as it is; Persist sets it for the
    /// duration of a save and resets it in its finally block, so it is false at all other times.
    /// </summary>
    public bool IgnoreAddingEmptyRecords;
    /// <summary>
    /// Lookup source for the kind column's drop-down and the popup form's kind combo box; stays
    /// null until beginEdit has finished loading it.
    /// </summary>
    public IList<MaintenanceModuleVO> MaintenanceModuleList;
    /// <summary>
    /// Lookup source for the part column and combo box, loaded in beginEdit next to the kind list.
    /// </summary>
    public IList<MaintenanceModuleVO> MaintenancePartList;
    /// <summary>
    /// Lookup source for the defective column and combo box, loaded last in beginEdit.
    /// </summary>
    public IList<MaintenanceModuleVO> MaintenanceDefectiveList;
    /// <summary>
    /// Filled by the PageMode setter from the route and read by InitializedProperty; it stays
    /// Guid.Empty when the route value does not parse.
    /// </summary>
    private Guid propertyId;
    /// <summary>
    /// True only while Persist awaits the data object's save; it is set back to false right after
    /// that await returns.
    /// </summary>
    public bool IsProcessing = false;

    #region Properties
    /// <summary>
    /// Projected request kind list for the grid; optionally appends an empty instance for form display.
    /// Returns null if MaintenanceRequest not yet set.
    /// </summary>
    private IList<MaintenanceRequestKindVO>? RequestKinds
    {
        get
        {
            // By default the grid receives the collection run through AddEmptyIfAny with a
            // predicate matching rows whose MaintenanceKind is null; the null-conditional makes
            // the whole property null when MaintenanceRequest is null.
            if (IgnoreAddingEmptyRecords is false)
            {
                return MaintenanceRequest?.RequestKinds.AddEmptyIfAny(x => x.MaintenanceKind is null);
            }
            else
                return MaintenanceRequest?.RequestKinds;
        }
    }

    /// <summary>
    /// whether the request is in read-only mode
    /// </summary>
    public bool ReadOnly => MaintenanceRequest is null || MaintenanceRequest.IsDeleted || (MaintenanceRequest.Id != Guid.Empty && MaintenanceRequest.Status != MaintenanceContractVO.Statuses.InProgress);

    /// <summary>A request made from a lease keeps the lease's customer and unit.</summary>
    public bool ReadOnlyLease => LeaseId is not null;
    #endregion

    #region Parameter And Query
    /// <summary>
    /// Hides the base PageMode so the route segment can be read as a property id while the base
    /// still keeps the raw string.
    /// </summary>
    [Parameter]
    public new string? PageMode
    {
        get => base.PageMode;
        set
        {
            base.PageMode = value;
            // The value must parse as a Guid and must not be Guid.Empty; either failure sends the
            // user to the error page.
            if (Guid.TryParse(value, out Guid guid) && guid != Guid.Empty)
            {
                propertyId = guid;
            }
            else
            {
                // propertyId is not changed on this path, so it keeps its earlier value.
                NavigateToErroPage($"Invalid PageMode: {value}");
            }
        }
    }

    /// <summary>
    /// Set directly as a parameter or through the Lease query setter; when it has a value, the
    /// customer and unit inputs are locked and the Add button leads back to the lease.
    /// </summary>
    [Parameter]
    public Guid? LeaseId { get; set; }

    /// <summary>Lease the request is created from; a valid value is copied into LeaseId</summary>
    [SupplyParameterFromQuery]
    public string? Lease
    {
        // Write-only: the query value is only validated and copied into LeaseId, never read back.
        set
        {
            // A missing query string arrives as null and leaves LeaseId untouched rather than
            // counting as invalid.
            if (value is null)
            {
                return;
            }

            if (Guid.TryParse(value, out Guid guid) && guid != Guid.Empty)
            {
                LeaseId = guid;
            }
            else
            {
                NavigateToErroPage($"Invalid Lease: {value}");
            }
        }
    }

    /// <summary>
    /// Used only when a new request is created from a lease; together with Customer it preselects
    /// the request's unit.
    /// </summary>
    [SupplyParameterFromQuery]
    public Guid? Unit { get; set; }

    /// <summary>
    /// Read only when LeaseId is set; both Unit and Customer must be present, or beginEdit
    /// redirects to the lease page instead.
    /// </summary>
    [SupplyParameterFromQuery]
    public Guid? Customer { get; set; }
    #endregion

    #region Fields

    /// <summary>
    /// Starts as an empty instance so InitializedProperty has an object to hold the property;
    /// beginEdit then replaces it with the loaded or newly created request.
    /// </summary>
    private MaintenanceRequestVO MaintenanceRequest = new();

    /// <summary>
    /// Data object through which every load, save and delete on this page runs.
    /// </summary>
    private MaintenanceRequestFDM _fdm = new();

    /// <summary>
    /// Captured by reference in RenderKindGrid, so it stays null until the grid has rendered once;
    /// the grid handlers and GridAddNewColumn rely on that first render.
    /// </summary>
    private IGrid Grid { get; set; }

    #endregion

    #region GridField
    /// <summary>Edit mode the grid uses on extra small screens</summary>

    private DevExpress.Blazor.GridEditMode MobileGridEditMode = GridEditMode.EditCell;
    #endregion

    public PageMaintenanceRequest() : base()
    {
        // Identifier the base page uses for this form.
        FormID = "frmMaintenanceRequest";
    }

    #region Events
    /// <summary>
    /// The property must be loaded before beginEdit, because a new request is created from it via
    /// GetNew.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            // When the property is missing this call navigates away and throws, so beginEdit is
            // skipped and the catch block shows the error.
            await InitializedProperty();

            await beginEdit();
            // Forces a render with the loaded request, lookup lists and read-only state.
            StateHasChanged();
        }
        catch (Exception ex)
        {
            // Delay 50ms lets Blazor's first-render cycle complete before showing modal
            await Task.Delay(50);
            // Shown only after the short delay above so the first render can complete.
            base.ShowException(ex, "Error");
        }
    }

    private async Task InitializedProperty()
    {
        // Stored on the placeholder request so beginEdit can pass it to GetNew.
        MaintenanceRequest.MaintenanceRequestProperty = await _fdm.GetMaintenanceRequestPropertyBy(propertyId);
        if (MaintenanceRequest.MaintenanceRequestProperty is null)
        {
            string errorMessage = $"MaintenanceRequest property not found for Id '{propertyId}'. The requested maintenance request configuration does not exist or is inaccessible.";
            // Navigating alone would not stop OnInitializedAsync, so the exception that follows
            // ends the initialisation.
            NavigateToErroPage(errorMessage);
            throw new InvalidOperationException(errorMessage);
        }
    }

    /// <summary>
    /// Loads an existing request or creates a new blank — pre-fills unit/customer from navigation params if set
    /// </summary>
    private async Task beginEdit()
    {
        // A non-empty entity id from the route means an existing request; anything else, including
        // Guid.Empty, creates a new one.
        if (GetEntityId() is Guid guid && guid != Guid.Empty)
        {
            // Replaces the placeholder whole, so the property configuration seen afterwards, for
            // example by ShowWeightAndDimension, is whatever the loaded request carries.
            MaintenanceRequest = await _fdm.GetMaintenanceRequestById(guid);
        }
        else
        {
            // Reads the property from the placeholder before the field is overwritten, which is
            // why InitializedProperty must run first.
            MaintenanceRequest = await _fdm.GetNew(MaintenanceRequest.MaintenanceRequestProperty);
            if (LeaseId is not null)
            {
                // Both query values are needed to prefill the request from a lease; with either
                // missing the user is sent back to the lease page.
                if (Unit is not null && Customer is not null)
                {
                    MaintenanceRequest.Customer = await _fdm.GetCustomerSupplierBy((Guid)Customer);
                    MaintenanceRequest.RealEstateUnit = await _fdm.GetRealEstateUnit((Guid)Unit);
                }
                else
                {
                    // The navigation is requested but this method keeps running, so the lookup
                    // lists below are still loaded.
                    NavigationManager.NavigateTo(RouteManager.GetRoute(WebMenuVO.PageRoutes.Lease, LeaseId), false);
                }
            }
            else if (IsTenant)
            {
                // A tenant creating a request outside a lease gets their own tenant record as the
                // customer.
                MaintenanceRequest.Customer = CurrentOnlineUser.Tenant;
            }
        }

        MaintenanceRequest.RequestKinds.Modify((x, i) => x.ItemSequence = i + 1);

        // Preload lookup lists for grid dropdowns
        MaintenanceModuleList = await _fdm.GetMaintenanceModule("", MaintenanceModuleVO.ModuleTypes.MaintenanceKind, AccountVO.NodeTypes.Main);
        MaintenancePartList = await _fdm.GetMaintenanceModule("", MaintenanceModuleVO.ModuleTypes.MaintenancePart, AccountVO.NodeTypes.Main);
        MaintenanceDefectiveList = await _fdm.GetMaintenanceModule("", MaintenanceModuleVO.ModuleTypes.MaintenanceDefective, AccountVO.NodeTypes.Main);
    }
    #endregion

    #region DBEvents

    /// <summary>Main save action — temporarily enables IgnoreAddingEmptyRecords so no empty placeholder row is added</summary>
    private async Task Persist()
    {
        string message = string.Empty;
        try
        {
            // Renders that happen during the save then show the collection without the placeholder
            // row.
            IgnoreAddingEmptyRecords = true;
            IsProcessing = true;
            // The returned text is shown to the user as the confirmation message.
            message = await _fdm.Persist(MaintenanceRequest);
            IsProcessing = false;

            ShowMessage(message, "Confirmation");
            StateHasChanged();
        }
        catch (Exception ex)
        {
            ShowException(ex, "Error");
        }
        finally
        {
            // Runs on success and failure, so the grid gets its placeholder row back after any
            // save attempt.
            IgnoreAddingEmptyRecords = false;
        }
    }

    private async Task Delete()
    {
        try
        {
            // Deleting takes two dialogs: a yes/no confirmation on the request code, then a second
            // one asking for a reason.
            if (!await base.ShowDeleteConfirmation(MaintenanceRequest.Code, "code"))
            {
                return;
            }

            DeleteResponse response = await base.ShowDeleteResponse(MaintenanceRequest.Code);
            if (!response.IsConfirmed)
            {
                return;
            }

            // The reason is stored on the request before it is handed to Delete, so it travels
            // with the request.
            MaintenanceRequest.DeletedReason = response.Reason;
            string message = await _fdm.Delete(MaintenanceRequest);
            ShowMessage(message, "Confirmation");
            // Reached only when Delete did not throw; the user then leaves this page for the
            // request list.
            NavigationManager.NavigateTo("/MaintenanceRequestList", false);
        }
        catch (Exception ex)
        {
            ShowException(ex, "Error");
        }
    }
    #endregion

    #region GridEvents
    /// <summary>
    /// One click both opens a new row and saves it: StartEditNewRowAsync raises CustomizeEditModel,
    /// which fills in defaults, and SaveChangesAsync raises EditModelSaving, which appends the row
    /// and renumbers.
    /// </summary>
    public async void GridAddNewColumn()
    {
        await Grid.StartEditNewRowAsync();
        await Grid.SaveChangesAsync();
    }

    /// <summary>
    /// New rows get default values; existing rows are edited in place in cell mode and on a clone otherwise
    /// </summary>
    private async Task Grid_CustomizeEditModel(GridCustomizeEditModelEventArgs e)
    {
        // New rows and existing rows get their edit models in different ways.
        if (e.IsNew)
        {
            MaintenanceRequestKindVO? MaintenanceRequestKind = (MaintenanceRequestKindVO?)e.EditModel;

            // When the grid supplies no model, a fresh instance is created and handed back through
            // e.EditModel so the grid edits that object.
            if (MaintenanceRequestKind is null || e.EditModel is null)
            {
                MaintenanceRequestKind = new MaintenanceRequestKindVO();
                e.EditModel = MaintenanceRequestKind;
            }

            // Each new line starts with quantity 1 and a fixed note text.
            MaintenanceRequestKind.Quantity = 1;
            MaintenanceRequestKind.Note = $"new Model";
        }
        else
        {
            // Cell mode edits the row object itself; the popup form edits the object returned by
            // EntityClone, whose changes reach the row only through CopyChangesToDataItem on save.
            e.EditModel = MobileGridEditMode == GridEditMode.EditCell ? e.DataItem : e.DataItem.EntityClone();
        }
    }

    /// <summary>Persists edit model back to MaintenanceRequest.RequestKinds — new rows are added, existing rows are updated in place</summary>
    private async Task Grid_EditModelSaving(GridEditModelSavingEventArgs e)
    {
        try
        {
            // Every save returns the grid to cell mode, so a later popup edit must again be opened
            // through EditKindItem.
            MobileGridEditMode = GridEditMode.EditCell;
            StateHasChanged();

            MaintenanceRequestKindVO model = (MaintenanceRequestKindVO)e.EditModel;

            if (e.IsNew)
            {
                // New rows are appended to the end of the collection and receive the highest
                // number in the renumbering below.
                MaintenanceRequest.RequestKinds.Add(model);
            }
            else
            {
                // Copies the edited values from the edit model onto the original row.
                e.CopyChangesToDataItem();
            }

            MaintenanceRequest.RequestKinds.Modify((x, i) => x.ItemSequence = i + 1);
            // Asks the grid to reload its data so the renumbered keys and the new row appear.
            e.Reload = true;
        }
        catch (Exception)
        {
        }
    }

    /// <summary>Removes the deleted kind from the request's collection so it disappears from the unsaved form too</summary>
    private async Task Grid_DataItemDeleting(GridDataItemDeletingEventArgs e)
    {
        // The row is removed from the request's collection; the other lines keep their numbers
        // until the next save renumbers them.
        MaintenanceRequest.RequestKinds.Remove(e.DataItem as MaintenanceRequestKindVO);
    }
    #endregion

    #region Manual Events

    /// <summary>Opens file picker for photo N (1–3) and assigns the result to MaintenanceRequestKind.PhotoN; photo 3 also saves the grid changes</summary>
    public async void SelectPhoto(object DataItem, int photoNumber)
    {
        // Only photo slots 1 to 3 exist; any other number throws before the picker opens.
        if (photoNumber is < 1 or > 3)
        {
            throw new ArgumentOutOfRangeException(nameof(photoNumber), "Value must be 1 , 2 or 3.");
        }

        // The row object is edited directly, so the chosen picture goes straight onto the request
        // line.
        var obj = (MaintenanceRequestKindVO)DataItem;

        switch (photoNumber)
        {
            case 1:
                // The picker gets the current picture and a label; when it returns null, the ?.
                // leaves Photo1 null.
                obj.Photo1 = (await FileSelect.SelectPhoto("photo 1", obj.Photo1))?.File;
                break;
            case 2:
                obj.Photo2 = (await FileSelect.SelectPhoto("photo 2", obj.Photo2))?.File;
                break;
            case 3:
                obj.Photo3 = (await FileSelect.SelectPhoto("photo 3", obj.Photo3))?.File;
                // Only the third slot also commits the grid's pending changes.
                await Grid.SaveChangesAsync();
                break;
            default: throw new ArgumentOutOfRangeException(nameof(photoNumber), "Value must be 1 , 2 or 3.");
        }

        // Reloads the grid so the new thumbnail appears in the display template.
        Grid.Reload();
    }

    /// <summary>
    /// Toolbar handler.
    /// Add: when a lease is set, cancels the default action and navigates to the lease page.
    /// Delete/Save: deletes or persists the request. Print: supplies the request as data source.
    /// </summary>
    private async Task ToolStrip_ButtonClick(ToolStripButtonClickEventArgs e)
    {
        try
        {
            // Buttons not listed here get no extra handling from this method.
            switch (e.ButtonType)
            {
                case ToolStrip.ToolStripButtonType.Add:
                    if (LeaseId.HasValue)
                    {
                        // Cancel stops the toolbar's own Add action; for a lease request, adding
                        // means going back to the lease page.
                        e.Cancel = true;
                        NavigationManager.NavigateTo(RouteManager.GetRoute(WebMenuVO.PageRoutes.Lease, LeaseId.Value, null), false);
                    }
                    break;

                case ToolStrip.ToolStripButtonType.Delete:
                    await Delete();
                    break;

                case ToolStrip.ToolStripButtonType.Save:
                    await Persist();
                    break;

                case ToolStrip.ToolStripButtonType.Print:
                    // The print action receives the whole request, lines included, as its data
                    // source.
                    e.DataSource = MaintenanceRequest;
                    break;
            }
        }
        catch (Exception ex)
        {
            ShowException(ex, "Error");
        }
    }
    #endregion

    /// <summary>Cell editing on larger screens; on extra small screens the current mobile edit mode</summary>
    private GridEditMode GetGridEditMode
    {
        get
        {
            if (!IsXSmallScreen)
            {
                // Larger screens always use cell editing, whatever MobileGridEditMode currently
                // holds.
                return GridEditMode.EditCell;
            }

            // On extra small screens this is cell mode by default and popup mode only between
            // EditKindItem and the next save.
            return MobileGridEditMode;
        }
    }

    /// <summary>On extra small screens every row is shown as a detail card; otherwise detail rows are expandable</summary>
    private GridDetailRowDisplayMode GetGridDetailRowDisplayMode()
    {
        if (!IsXSmallScreen)
        {
            // Auto leaves expanding detail rows to the user.
            return GridDetailRowDisplayMode.Auto;
        }

        // Always shows a card for each row, which stands in for the columns that are hidden on
        // small screens.
        return GridDetailRowDisplayMode.Always;
    }

    /// <summary>True when the property is configured to track weight/dimension for each maintenance kind line item</summary>
    private bool ShowWeightAndDimension => MaintenanceRequest?.MaintenanceRequestProperty?.ShowWeightAndDimension == CommonVO.ToggleOption.Show;

    /// <summary>Opens the popup edit form for the row of a mobile card</summary>
    private async Task EditKindItem(GridDetailRowTemplateContext context)
    {
        try
        {
            // A read-only request never opens the popup form.
            if (ReadOnly)
            {
                return;
            }

            // Switching to popup mode and rendering before starting the edit makes the grid open
            // the row in the popup form, where CustomizeEditModel supplies a clone.
            MobileGridEditMode = GridEditMode.PopupEditForm;
            StateHasChanged();
            // The card's context gives the visible index of its master row, which picks the row to
            // edit.
            await Grid.StartEditRowAsync(context.MasterRowVisibleIndex);
        }
        catch (Exception ex)
        {
            ShowException(ex, "Error");
        }
    }

    #region Layout
    /// <summary>
    /// The page is built in code, so each Open and Add call carries a fixed sequence number that
    /// Blazor uses to match elements between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, Resources.MaintenanceRequest)));
        builder.CloseComponent();

        builder.OpenElement(3, "h3");
        builder.AddContent(4, Resources.MaintenanceRequest);
        builder.AddContent(5, " : ");
        // MaintenanceRequest is set from the constructor on, so the header normally shows the
        // request code.
        builder.AddContent(6, MaintenanceRequest is not null ? MaintenanceRequest.Code : Resources.New);
        builder.CloseElement();

        builder.OpenComponent<WebToolStripItem>(7);
        builder.AddComponentParameter(8, "Code", MaintenanceRequest.Code);
        builder.AddComponentParameter(9, "OnButtonClick", EventCallback.Factory.Create<ToolStripButtonClickEventArgs>(this, ToolStrip_ButtonClick));
        // Keeps a reference to the toolbar in the base page's ToolStripCard field.
        builder.AddComponentReferenceCapture(10, value => ToolStripCard = (WebToolStripItem)value);
        builder.CloseComponent();

        builder.OpenComponent<DxFormLayout>(11);
        builder.AddComponentParameter(12, "CssClass", "w-100");
        builder.AddAttribute(13, "ChildContent", (RenderFragment)(layout =>
        {
            layout.OpenComponent<DxFormLayoutGroup>(14);
            layout.AddComponentParameter(15, "Caption", Resources.MaintenanceRequestInformation);
            layout.AddComponentParameter(16, "ColSpanMd", 12);
            // Both groups span the full width; their contents come from RenderInformation and
            // RenderKindGrid.
            layout.AddAttribute(17, "ChildContent", (RenderFragment)RenderInformation);
            layout.CloseComponent();

            layout.OpenComponent<DxFormLayoutGroup>(18);
            layout.AddComponentParameter(19, "Caption", Resources.Kind);
            layout.AddComponentParameter(20, "ColSpanMd", 12);
            layout.AddAttribute(21, "ChildContent", (RenderFragment)RenderKindGrid);
            layout.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Each input reads a field of MaintenanceRequest and writes it back through its ValueChanged
    /// callback, with ReadOnly deciding whether editing is allowed.
    /// </summary>
    private void RenderInformation(RenderTreeBuilder builder)
    {
        builder.OpenComponent<WebDxTextBox<string>>(0);
        builder.AddComponentParameter(1, "LabelText", Resources.Code);
        builder.AddComponentParameter(2, "ColSpanMd", 6);
        builder.AddComponentParameter(3, "ReadOnly", ReadOnly);
        // The code is editable here while the request is not read-only.
        builder.AddComponentParameter(4, "Value", MaintenanceRequest.Code);
        builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, value => MaintenanceRequest.Code = value));
        builder.CloseComponent();

        builder.OpenComponent<WebDxTextBox<int>>(6);
        builder.AddComponentParameter(7, "LabelText", Resources.Number);
        builder.AddComponentParameter(8, "ColSpanMd", 6);
        builder.AddComponentParameter(9, "ReadOnly", ReadOnly);
        builder.AddComponentParameter(10, "Value", MaintenanceRequest.Number);
        builder.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.Create<int>(this, value => MaintenanceRequest.Number = value));
        builder.CloseComponent();

        builder.OpenComponent<WebDxDateEdit<DateTime>>(12);
        builder.AddComponentParameter(13, "LabelText", Resources.RequestDate);
        builder.AddComponentParameter(14, "ColSpanMd", 6);
        builder.AddComponentParameter(15, "ReadOnly", ReadOnly);
        // This editor changes the date of RequestDate; the time editor below edits the same value.
        builder.AddComponentParameter(16, "Date", MaintenanceRequest.RequestDate);
        builder.AddComponentParameter(17, "DateChanged", EventCallback.Factory.Create<DateTime>(this, value => MaintenanceRequest.RequestDate = value));
        builder.CloseComponent();

        builder.OpenComponent<WebDxDateEdit<DateTime?>>(18);
        builder.AddComponentParameter(19, "LabelText", Resources.RequestTime);
        builder.AddComponentParameter(20, "ColSpanMd", 6);
        builder.AddComponentParameter(21, "ReadOnly", ReadOnly);
        // Bound to the same RequestDate but masked to show only the time.
        builder.AddComponentParameter(22, "Date", MaintenanceRequest?.RequestDate);
        builder.AddComponentParameter(23, "Mask", DateTimeMask.ShortTime);
        builder.AddComponentParameter(82, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value =>
        {
            if (value is DateTime time)
            {
                // Keeps the date part and takes only the time of day, so 08:00 on a given day
                // becomes 14:30 on that same day when 14:30 is picked.
                MaintenanceRequest.RequestDate = MaintenanceRequest.RequestDate.Date + time.TimeOfDay;
            }
        }));
        builder.CloseComponent();

        builder.OpenComponent<WebDxButtonSelect<CustomerSupplierVO>>(24);
        builder.AddComponentParameter(25, "LabelText", Resources.Customer);
        builder.AddComponentParameter(26, "SearchKind", SearchKinds.CustomerSupplier);
        // A request made from a lease cannot change its customer, even while the request is
        // editable.
        builder.AddComponentParameter(27, "ReadOnly", ReadOnlyLease || ReadOnly);
        builder.AddComponentParameter(28, "ColSpanMd", 6);
        builder.AddComponentParameter(29, "Model", MaintenanceRequest.Customer);
        builder.AddComponentParameter(30, "ModelChanged", EventCallback.Factory.Create<CustomerSupplierVO>(this, value => MaintenanceRequest.Customer = value));
        // Keeps a reference to the customer picker in the base page's TenantComponent field.
        builder.AddComponentReferenceCapture(31, value => TenantComponent = (WebDxButtonSelect<CustomerSupplierVO>)value);
        builder.CloseComponent();

        builder.OpenComponent<WebDxTextBox<string>>(32);
        builder.AddComponentParameter(33, "LabelText", Resources.CellPhone);
        builder.AddComponentParameter(34, "ColSpanMd", 6);
        // Phone and email only display the selected customer's data and show nothing when no
        // customer is set.
        builder.AddComponentParameter(35, "ReadOnly", true);
        builder.AddComponentParameter(36, "Value", MaintenanceRequest?.Customer?.CellPhone);
        builder.CloseComponent();

        builder.OpenComponent<WebDxTextBox<string>>(37);
        builder.AddComponentParameter(38, "LabelText", Resources.Email);
        builder.AddComponentParameter(39, "ColSpanMd", 6);
        builder.AddComponentParameter(40, "ReadOnly", true);
        builder.AddComponentParameter(41, "Value", MaintenanceRequest?.Customer?.Email);
        builder.CloseComponent();

        builder.OpenComponent<WebDxComboBox<MaintenanceContractVO.Statuses>>(42);
        builder.AddComponentParameter(43, "LabelText", Resources.Status);
        // Unlike ReadOnly, this does not check whether the request is new. The status can be
        // changed only while it is InProgress.
        builder.AddComponentParameter(44, "ReadOnly", MaintenanceRequest is null || MaintenanceRequest.IsDeleted || MaintenanceRequest.Status != MaintenanceContractVO.Statuses.InProgress);
        builder.AddComponentParameter(45, "ColSpanMd", 6);
        builder.AddComponentParameter(46, "Value", MaintenanceRequest.Status);
        builder.AddComponentParameter(47, "ValueChanged", EventCallback.Factory.Create<MaintenanceContractVO.Statuses>(this, value => MaintenanceRequest.Status = value));
        builder.CloseComponent();

        // Unit selection follows the same lease lock as the customer.
        builder.OpenComponent<WebDxButtonSelect<RealEstateUnitVO>>(48);
        builder.AddComponentParameter(49, "LabelText", Resources.Unit);
        builder.AddComponentParameter(50, "SearchKind", SearchKinds.RealEstateUnitSub);
        builder.AddComponentParameter(51, "ReadOnly", ReadOnlyLease || ReadOnly);
        builder.AddComponentParameter(52, "ColSpanMd", 6);
        builder.AddComponentParameter(53, "Model", MaintenanceRequest.RealEstateUnit);
        builder.AddComponentParameter(54, "ModelChanged", EventCallback.Factory.Create<RealEstateUnitVO>(this, value => MaintenanceRequest.RealEstateUnit = value));
        builder.CloseComponent();

        builder.OpenComponent<WebDxButtonSelect<MaintenanceModuleVO>>(55);
        builder.AddComponentParameter(56, "LabelText", Resources.MaintenanceElement);
        builder.AddComponentParameter(57, "SearchKind", SearchKinds.MaintenanceModule);
        builder.AddComponentParameter(58, "ReadOnly", ReadOnly);
        builder.AddComponentParameter(59, "ColSpanMd", 6);
        // Picking an element also copies that element's MaintenanceModel into the request's model
        // field.
        builder.AddComponentParameter(60, "SelectedModelChanged", EventCallback.Factory.Create<MaintenanceModuleVO>(this, selectedModel =>
        {
            if (MaintenanceRequest is not null)
            {
                // Reads the element from the request, not from the selected item passed to this
                // callback.
                MaintenanceRequest.MaintenanceModel = MaintenanceRequest.MaintenanceElement?.MaintenanceModel;
            }
        }));
        builder.AddComponentParameter(61, "Model", MaintenanceRequest.MaintenanceElement);
        builder.AddComponentParameter(62, "ModelChanged", EventCallback.Factory.Create<MaintenanceModuleVO>(this, value => MaintenanceRequest.MaintenanceElement = value));
        builder.CloseComponent();

        builder.OpenComponent<WebDxButtonSelect<MaintenanceModuleVO>>(63);
        builder.AddComponentParameter(64, "LabelText", Resources.Model);
        builder.AddComponentParameter(65, "SearchKind", SearchKinds.MaintenanceModule);
        builder.AddComponentParameter(66, "ReadOnly", ReadOnly);
        builder.AddComponentParameter(67, "Model", MaintenanceRequest?.MaintenanceModel);
        builder.AddComponentParameter(68, "ColSpanMd", 6);
        builder.AddComponentParameter(69, "SelectedModelChanged", EventCallback.Factory.Create<MaintenanceModuleVO>(this, selectedModel =>
        {
            if (MaintenanceRequest is not null)
            {
                // The model picker has no ModelChanged binding; its selection is stored only
                // through this callback.
                MaintenanceRequest.MaintenanceModel = selectedModel;
            }
        }));
        builder.CloseComponent();

        builder.OpenComponent<WebDxTextBox<string>>(70);
        builder.AddComponentParameter(71, "LabelText", Resources.Priority);
        builder.AddComponentParameter(72, "ColSpanMd", 6);
        builder.AddComponentParameter(73, "ReadOnly", ReadOnly);
        // No ValueChanged is passed, so this box shows Priority as text and writes nothing back.
        builder.AddComponentParameter(74, "Value", MaintenanceRequest?.Priority.ToString());
        builder.CloseComponent();

        builder.OpenComponent<WebDxMemo>(75);
        builder.AddComponentParameter(76, "InputId", "tbNote");
        builder.AddComponentParameter(77, "LabelText", Resources.Note);
        builder.AddComponentParameter(78, "ColSpanMd", 12);
        builder.AddComponentParameter(79, "ReadOnly", ReadOnly);
        // The note memo binds through Text and TextChanged instead of Value.
        builder.AddComponentParameter(80, "Text", MaintenanceRequest.Note);
        builder.AddComponentParameter(81, "TextChanged", EventCallback.Factory.Create<string>(this, value => MaintenanceRequest.Note = value));
        builder.CloseComponent();
    }

    /// <summary>
    /// The grid shows the request's lines and raises the save, delete and edit model events handled
    /// above.
    /// </summary>
    private void RenderKindGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DxGrid>(0);
        builder.AddComponentParameter(1, "PageSize", 12);
        // Bound to the RequestKinds property, so whether an added placeholder row appears depends
        // on IgnoreAddingEmptyRecords.
        builder.AddComponentParameter(2, "Data", RequestKinds);
        // Rows are matched by ItemSequence, which is why every add and save renumbers the lines.
        builder.AddComponentParameter(3, "KeyFieldName", "ItemSequence");
        // Grid validation is turned off; values reach the row without validation checks.
        builder.AddComponentParameter(4, "ValidationEnabled", false);
        // Recomputed on each render, so a change to MobileGridEditMode followed by StateHasChanged
        // switches the edit mode.
        builder.AddComponentParameter(5, "EditMode", GetGridEditMode);
        builder.AddComponentParameter(6, "EditOnKeyPress", true);
        builder.AddComponentParameter(7, "EnterKeyDirection", GridEnterKeyDirection.Column);
        builder.AddComponentParameter(8, "DetailRowDisplayMode", GetGridDetailRowDisplayMode());
        builder.AddComponentParameter(9, "EditModelSaving", EventCallback.Factory.Create<GridEditModelSavingEventArgs>(this, Grid_EditModelSaving));
        builder.AddComponentParameter(10, "DataItemDeleting", EventCallback.Factory.Create<GridDataItemDeletingEventArgs>(this, Grid_DataItemDeleting));
        builder.AddComponentParameter(11, "CustomizeEditModel", EventCallback.Factory.Create<GridCustomizeEditModelEventArgs>(this, Grid_CustomizeEditModel));
        builder.AddComponentParameter(12, "ColumnResizeMode", GridColumnResizeMode.NextColumn);
        builder.AddComponentParameter(13, "TextWrapEnabled", false);
        // Rows being added appear at the top while editing, even though the save appends them at
        // the end of the collection.
        builder.AddComponentParameter(14, "EditNewRowPosition", GridEditNewRowPosition.Top);
        builder.AddComponentParameter(15, "HighlightRowOnHover", true);
        builder.AddAttribute(16, "Columns", (RenderFragment)RenderKindColumns);
        // The detail row template is the mobile card and the edit form template is the popup form.
        builder.AddAttribute(17, "DetailRowTemplate", (RenderFragment<GridDetailRowTemplateContext>)RenderKindCard);
        builder.AddAttribute(18, "EditFormTemplate", (RenderFragment<GridEditFormTemplateContext>)RenderKindEditForm);
        // Fills the Grid property that the handlers and the add button rely on.
        builder.AddComponentReferenceCapture(19, value => Grid = (DxGrid)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Most columns hide on extra small screens, where the detail card shows the same data, and
    /// every editor is hidden while the request is read-only.
    /// </summary>
    private void RenderKindColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DxGridDataColumn>(0);
        builder.AddComponentParameter(1, "FieldName", "MaintenanceKind.Code");
        builder.AddComponentParameter(2, "Caption", Resources.Code);
        builder.AddComponentParameter(3, "Visible", !IsXSmallScreen);
        builder.AddComponentParameter(4, "DataRowEditorVisible", !ReadOnly);
        builder.CloseComponent();

        builder.OpenComponent<DxGridDataColumn>(5);
        builder.AddComponentParameter(6, "FieldName", "MaintenanceKind.Name");
        builder.AddComponentParameter(7, "Caption", Resources.MaintenanceKind);
        builder.AddComponentParameter(8, "Visible", !IsXSmallScreen);
        builder.AddComponentParameter(9, "DataRowEditorVisible", !ReadOnly);
        // The drop-down shows the kind list and writes the chosen item straight into the row's
        // MaintenanceKind.
        builder.AddAttribute(10, "CellEditTemplate", (RenderFragment<GridDataColumnCellEditTemplateContext>)(context => cell =>
        {
            var rowModel = (MaintenanceRequestKindVO)context.DataItem;
            cell.OpenComponent<CellDropDownBox>(0);
            cell.AddComponentParameter(1, "Value", rowModel.MaintenanceKind);
            cell.AddComponentParameter(2, "Data", MaintenanceModuleList);
            cell.AddComponentParameter(3, "Grid", context.Grid);
            cell.AddComponentParameter(4, "SelectedDataItemChanged", EventCallback.Factory.Create<object>(this, item => rowModel.MaintenanceKind = (MaintenanceModuleVO)item));
            cell.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<DxGridDataColumn>(11);
        builder.AddComponentParameter(12, "FieldName", "MaintenancePart.Name");
        builder.AddComponentParameter(13, "Caption", Resources.PartName);
        builder.AddComponentParameter(14, "Visible", !IsXSmallScreen);
        builder.AddComponentParameter(15, "DataRowEditorVisible", !ReadOnly);
        // The part column uses the same drop-down pattern with the part list.
        builder.AddAttribute(16, "CellEditTemplate", (RenderFragment<GridDataColumnCellEditTemplateContext>)(context => cell =>
        {
            var rowModel = (MaintenanceRequestKindVO)context.DataItem;
            cell.OpenComponent<CellDropDownBox>(0);
            cell.AddComponentParameter(1, "Value", rowModel.MaintenancePart);
            cell.AddComponentParameter(2, "Data", MaintenancePartList);
            cell.AddComponentParameter(3, "Grid", context.Grid);
            cell.AddComponentParameter(4, "SelectedDataItemChanged", EventCallback.Factory.Create<object>(this, item => rowModel.MaintenancePart = (MaintenanceModuleVO)item));
            cell.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<DxGridDataColumn>(17);
        builder.AddComponentParameter(18, "FieldName", "MaintenanceDefective.Name");
        builder.AddComponentParameter(19, "Caption", Resources.MaintenanceDefective);
        builder.AddComponentParameter(20, "Visible", !IsXSmallScreen);
        builder.AddComponentParameter(21, "DataRowEditorVisible", !ReadOnly);
        // The defective column uses the same pattern with the defective list.
        builder.AddAttribute(22, "CellEditTemplate", (RenderFragment<GridDataColumnCellEditTemplateContext>)(context => cell =>
        {
            var rowModel = (MaintenanceRequestKindVO)context.DataItem;
            cell.OpenComponent<CellDropDownBox>(0);
            cell.AddComponentParameter(1, "Value", rowModel.MaintenanceDefective);
            cell.AddComponentParameter(2, "Data", MaintenanceDefectiveList);
            cell.AddComponentParameter(3, "Grid", context.Grid);
            cell.AddComponentParameter(4, "SelectedDataItemChanged", EventCallback.Factory.Create<object>(this, item => rowModel.MaintenanceDefective = (MaintenanceModuleVO)item));
            cell.CloseComponent();
        }));
        builder.CloseComponent();

        // Quantity stays visible on every screen size, as do Price and Total.
        builder.OpenComponent<DxGridDataColumn>(23);
        builder.AddComponentParameter(24, "FieldName", "Quantity");
        builder.AddComponentParameter(25, "Caption", Resources.Quantity);
        // Numbers use a shared display format from WebHelper.
        builder.AddComponentParameter(26, "DisplayFormat", WebHelper.FractionDigitHideZeroShowNegative);
        builder.AddComponentParameter(27, "DataRowEditorVisible", !ReadOnly);
        builder.AddAttribute(28, "CellEditTemplate", (RenderFragment<GridDataColumnCellEditTemplateContext>)(context => cell =>
        {
            var rowModel = context.DataItem as MaintenanceRequestKindVO;
            cell.OpenComponent<WebDxTextBox<decimal>>(0);
            cell.AddComponentParameter(1, "ShowLabel", IsXSmallScreen);
            // The quantity box is always editable once the cell editor is shown; the column's
            // editor flag decides that.
            cell.AddComponentParameter(2, "ReadOnly", false);
            cell.AddComponentParameter(3, "Value", rowModel.Quantity);
            cell.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => rowModel.Quantity = value));
            cell.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<DxGridDataColumn>(29);
        builder.AddComponentParameter(30, "FieldName", "Price");
        builder.AddComponentParameter(31, "Caption", Resources.Price);
        builder.AddComponentParameter(32, "DisplayFormat", WebHelper.FractionDigitHideZeroShowNegative);
        builder.AddComponentParameter(33, "DataRowEditorVisible", !ReadOnly);
        builder.CloseComponent();

        builder.OpenComponent<DxGridDataColumn>(34);
        builder.AddComponentParameter(35, "FieldName", "Total");
        builder.AddComponentParameter(36, "Caption", Resources.Total);
        builder.AddComponentParameter(37, "DisplayFormat", WebHelper.FractionDigitHideZeroShowNegative);
        builder.AddComponentParameter(38, "DataRowEditorVisible", !ReadOnly);
        builder.CloseComponent();

        builder.OpenComponent<DxGridDataColumn>(39);
        builder.AddComponentParameter(40, "FieldName", "Note");
        builder.AddComponentParameter(41, "Caption", Resources.Note);
        builder.AddComponentParameter(42, "Visible", !IsXSmallScreen);
        builder.AddComponentParameter(43, "DataRowEditorVisible", !ReadOnly);
        builder.CloseComponent();

        builder.OpenComponent<DxGridDataColumn>(44);
        builder.AddComponentParameter(45, "FieldName", "Description");
        builder.AddComponentParameter(46, "Caption", Resources.Description);
        builder.AddComponentParameter(47, "Visible", !IsXSmallScreen);
        builder.AddComponentParameter(48, "DataRowEditorVisible", !ReadOnly);
        builder.CloseComponent();

        builder.OpenComponent<DxGridDataColumn>(49);
        builder.AddComponentParameter(50, "FieldName", "Weight");
        builder.AddComponentParameter(51, "Caption", Resources.Weight);
        builder.AddComponentParameter(52, "DisplayFormat", WebHelper.FractionDigitHideZeroShowNegative);
        // Weight and Dimension appear only when the property configuration shows them and the
        // screen is not extra small.
        builder.AddComponentParameter(53, "Visible", ShowWeightAndDimension && !IsXSmallScreen);
        builder.AddComponentParameter(54, "DataRowEditorVisible", !ReadOnly);
        builder.CloseComponent();

        builder.OpenComponent<DxGridDataColumn>(55);
        builder.AddComponentParameter(56, "FieldName", "Dimension");
        builder.AddComponentParameter(57, "Caption", Resources.Dimension);
        builder.AddComponentParameter(58, "Visible", ShowWeightAndDimension && !IsXSmallScreen);
        builder.AddComponentParameter(59, "DataRowEditorVisible", !ReadOnly);
        builder.CloseComponent();

        builder.OpenComponent<DxGridDataColumn>(60);
        builder.AddComponentParameter(61, "FieldName", "Photo1");
        builder.AddComponentParameter(62, "Caption", Resources.Photo1);
        builder.AddComponentParameter(63, "Visible", !IsXSmallScreen);
        builder.AddComponentParameter(64, "DataRowEditorVisible", !ReadOnly);
        // Rendering the photo cell's editor calls SelectPhoto for slot 1 right away, opening the
        // picker as soon as the cell enters edit mode.
        builder.AddAttribute(65, "CellEditTemplate", (RenderFragment<GridDataColumnCellEditTemplateContext>)(context => cell => SelectPhoto(context.DataItem, 1)));
        builder.AddAttribute(66, "CellDisplayTemplate", (RenderFragment<GridDataColumnCellDisplayTemplateContext>)(context => cell =>
        {
            cell.OpenComponent<CellImageDisplay>(0);
            // The cell value is cast to a byte array and drawn by CellImageDisplay.
            cell.AddComponentParameter(1, "Photo", (byte[])context.Value);
            cell.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<DxGridDataColumn>(67);
        builder.AddComponentParameter(68, "FieldName", "Photo2");
        builder.AddComponentParameter(69, "Caption", Resources.Photo2);
        builder.AddComponentParameter(70, "Visible", !IsXSmallScreen);
        builder.AddComponentParameter(71, "DataRowEditorVisible", !ReadOnly);
        // Same pattern for the second photo slot.
        builder.AddAttribute(72, "CellEditTemplate", (RenderFragment<GridDataColumnCellEditTemplateContext>)(context => cell => SelectPhoto(context.DataItem, 2)));
        builder.AddAttribute(73, "CellDisplayTemplate", (RenderFragment<GridDataColumnCellDisplayTemplateContext>)(context => cell =>
        {
            cell.OpenComponent<CellImageDisplay>(0);
            cell.AddComponentParameter(1, "Photo", (byte[])context.Value);
            cell.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<DxGridDataColumn>(74);
        builder.AddComponentParameter(75, "FieldName", "Photo3");
        builder.AddComponentParameter(76, "Caption", Resources.Photo3);
        builder.AddComponentParameter(77, "Visible", !IsXSmallScreen);
        builder.AddComponentParameter(78, "DataRowEditorVisible", !ReadOnly);
        // Same pattern for slot 3, whose SelectPhoto call also saves the grid changes.
        builder.AddAttribute(79, "CellEditTemplate", (RenderFragment<GridDataColumnCellEditTemplateContext>)(context => cell => SelectPhoto(context.DataItem, 3)));
        builder.AddAttribute(80, "CellDisplayTemplate", (RenderFragment<GridDataColumnCellDisplayTemplateContext>)(context => cell =>
        {
            cell.OpenComponent<CellImageDisplay>(0);
            cell.AddComponentParameter(1, "Photo", (byte[])context.Value);
            cell.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<DxGridDataColumn>(81);
        // Repeated is shown as a column here and edited as a check box in the popup form.
        builder.AddComponentParameter(82, "FieldName", "Repeated");
        builder.AddComponentParameter(83, "Caption", Resources.Repeated);
        builder.AddComponentParameter(84, "Visible", !IsXSmallScreen);
        builder.AddComponentParameter(85, "DataRowEditorVisible", !ReadOnly);
        builder.CloseComponent();

        builder.OpenComponent<DxGridCommandColumn>(86);
        builder.AddComponentParameter(87, "Width", "30px");
        // The add and delete commands disappear when the request is read-only.
        builder.AddComponentParameter(88, "Visible", !ReadOnly);
        builder.AddAttribute(89, "HeaderTemplate", (RenderFragment<GridCommandColumnHeaderTemplateContext>)(context => header =>
        {
            header.OpenComponent<DxButton>(0);
            header.AddComponentParameter(1, "IconCssClass", "fa-solid fa-circle-plus");
            header.AddComponentParameter(2, "style", "color: #33f036;");
            header.AddComponentParameter(3, "RenderStyle", ButtonRenderStyle.Link);
            header.AddComponentParameter(4, "aria-label", "Add");
            // The header button adds and saves a new row through GridAddNewColumn.
            header.AddComponentParameter(5, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => GridAddNewColumn()));
            header.CloseComponent();
        }));
        builder.AddAttribute(90, "CellDisplayTemplate", (RenderFragment<GridCommandColumnCellDisplayTemplateContext>)(context => cell =>
        {
            cell.OpenElement(0, "div");
            cell.AddAttribute(1, "class", "grid-cell-align-center");
            cell.OpenComponent<DxButton>(2);
            cell.AddComponentParameter(3, "IconCssClass", "fa-solid fa-trash-can");
            cell.AddComponentParameter(4, "style", "color: #f20707;");
            cell.AddComponentParameter(5, "CssClass", "grid-delete-btn");
            cell.AddComponentParameter(6, "RenderStyle", ButtonRenderStyle.Link);
            cell.AddComponentParameter(7, "aria-label", "Delete");
            cell.AddComponentParameter(8, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                var item = (MaintenanceRequestKindVO)context.DataItem;
                // A line that was never saved has an empty Id and is removed at once, without
                // confirmation.
                if (item.Id == Guid.Empty)
                {
                    MaintenanceRequest.RequestKinds.Remove(item);
                    Grid.Reload();
                    StateHasChanged();
                    return;
                }

                // Saved lines go through the grid's delete confirmation, which raises
                // DataItemDeleting when confirmed.
                Grid.ShowRowDeleteConfirmation(context.VisibleIndex);
            }));
            cell.CloseComponent();
            cell.CloseElement();
        }));
        // While a row is being edited its delete button is shown disabled.
        builder.AddAttribute(91, "CellEditTemplate", (RenderFragment<GridCommandColumnCellEditTemplateContext>)(context => cell =>
        {
            cell.OpenElement(0, "div");
            cell.AddAttribute(1, "class", "grid-cell-align-center");
            cell.OpenComponent<DxButton>(2);
            cell.AddComponentParameter(3, "Enabled", false);
            cell.AddComponentParameter(4, "CssClass", "grid-disabled-button");
            cell.AddComponentParameter(5, "IconCssClass", "grid-icon grid-icon-delete");
            cell.AddComponentParameter(6, "aria-label", "Delete");
            cell.AddComponentParameter(7, "RenderStyle", ButtonRenderStyle.Link);
            cell.CloseComponent();
            cell.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Card for one row on small screens; its edit button opens the popup form through
    /// EditKindItem.
    /// </summary>
    private RenderFragment RenderKindCard(GridDetailRowTemplateContext context) => builder =>
    {
        var rowModel = (MaintenanceRequestKindVO)context.DataItem;
        builder.OpenComponent<GridMobileCard>(0);
        builder.AddComponentParameter(1, "OnEdit", EventCallback.Factory.Create(this, () => EditKindItem(context)));
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<Row>(0);
            card.AddComponentParameter(1, "Label", Resources.Kind);
            // Missing kind, part or defective values are shown as a dash.
            card.AddComponentParameter(2, "Value", rowModel.MaintenanceKind?.Name ?? "—");
            card.AddComponentParameter(3, "CssClass", "name");
            card.CloseComponent();

            card.OpenComponent<Row>(4);
            card.AddComponentParameter(5, "Label", Resources.Part);
            card.AddComponentParameter(6, "Value", rowModel.MaintenancePart?.Name ?? "—");
            card.CloseComponent();

            card.OpenComponent<Row>(7);
            card.AddComponentParameter(8, "Label", Resources.Defective);
            card.AddComponentParameter(9, "Value", rowModel.MaintenanceDefective?.Name ?? "—");
            card.CloseComponent();

            // The note row is added only when the note has text.
            if (!string.IsNullOrEmpty(rowModel.Note))
            {
                card.OpenComponent<Row>(10);
                card.AddComponentParameter(11, "Label", Resources.Note);
                card.AddComponentParameter(12, "Value", rowModel.Note);
                card.CloseComponent();
            }
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// Binds to the grid's edit model, which is the row clone made in CustomizeEditModel, so
    /// changes apply only when the grid saves.
    /// </summary>
    private RenderFragment RenderKindEditForm(GridEditFormTemplateContext context) => builder =>
    {
        var rowModel = (MaintenanceRequestKindVO)context.EditModel;
        builder.OpenComponent<DxFormLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(form =>
        {
            form.OpenComponent<WebDxComboBox<MaintenanceModuleVO>>(0);
            form.AddComponentParameter(1, "LabelText", Resources.MaintenanceKind);
            // The three combo boxes use the same lookup lists as the cell drop-downs.
            form.AddComponentParameter(2, "Data", MaintenanceModuleList);
            form.AddComponentParameter(3, "ClearButtonDisplayMode", false);
            form.AddComponentParameter(4, "ColSpanMd", 12);
            form.AddComponentParameter(5, "Value", rowModel.MaintenanceKind);
            form.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<MaintenanceModuleVO>(this, value => rowModel.MaintenanceKind = value));
            form.CloseComponent();

            form.OpenComponent<WebDxComboBox<MaintenanceModuleVO>>(7);
            form.AddComponentParameter(8, "LabelText", Resources.PartName);
            form.AddComponentParameter(9, "Data", MaintenancePartList);
            form.AddComponentParameter(10, "ClearButtonDisplayMode", false);
            form.AddComponentParameter(11, "ColSpanMd", 12);
            form.AddComponentParameter(12, "Value", rowModel.MaintenancePart);
            form.AddComponentParameter(13, "ValueChanged", EventCallback.Factory.Create<MaintenanceModuleVO>(this, value => rowModel.MaintenancePart = value));
            form.CloseComponent();

            form.OpenComponent<WebDxComboBox<MaintenanceModuleVO>>(14);
            form.AddComponentParameter(15, "LabelText", Resources.MaintenanceDefective);
            form.AddComponentParameter(16, "Data", MaintenanceDefectiveList);
            form.AddComponentParameter(17, "ClearButtonDisplayMode", false);
            form.AddComponentParameter(18, "ColSpanMd", 12);
            form.AddComponentParameter(19, "Value", rowModel.MaintenanceDefective);
            form.AddComponentParameter(20, "ValueChanged", EventCallback.Factory.Create<MaintenanceModuleVO>(this, value => rowModel.MaintenanceDefective = value));
            form.CloseComponent();

            form.OpenComponent<WebDxTextBox<decimal>>(21);
            form.AddComponentParameter(22, "LabelText", Resources.Quantity);
            form.AddComponentParameter(23, "ColSpanMd", 6);
            form.AddComponentParameter(24, "Value", rowModel.Quantity);
            form.AddComponentParameter(25, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => rowModel.Quantity = value));
            form.CloseComponent();

            form.OpenComponent<WebDxTextBox<decimal>>(26);
            form.AddComponentParameter(27, "LabelText", Resources.Price);
            form.AddComponentParameter(28, "ColSpanMd", 6);
            form.AddComponentParameter(29, "Value", rowModel.Price);
            form.AddComponentParameter(30, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => rowModel.Price = value));
            form.CloseComponent();

            form.OpenComponent<WebDxTextBox<string>>(31);
            form.AddComponentParameter(32, "LabelText", Resources.Note);
            form.AddComponentParameter(33, "ColSpanMd", 12);
            form.AddComponentParameter(34, "Text", rowModel.Note);
            form.AddComponentParameter(35, "TextChanged", EventCallback.Factory.Create<string>(this, value => rowModel.Note = value));
            form.CloseComponent();

            form.OpenComponent<WebDxTextBox<string>>(36);
            form.AddComponentParameter(37, "LabelText", Resources.Description);
            form.AddComponentParameter(38, "ColSpanMd", 12);
            form.AddComponentParameter(39, "Text", rowModel.Description);
            form.AddComponentParameter(40, "TextChanged", EventCallback.Factory.Create<string>(this, value => rowModel.Description = value));
            form.CloseComponent();

            // Weight and dimension inputs are rendered only when the property configuration shows
            // them, matching the grid columns.
            if (ShowWeightAndDimension)
            {
                form.OpenComponent<WebDxTextBox<decimal>>(41);
                form.AddComponentParameter(42, "LabelText", Resources.Weight);
                form.AddComponentParameter(43, "ColSpanMd", 6);
                form.AddComponentParameter(44, "Value", rowModel.Weight);
                form.AddComponentParameter(45, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => rowModel.Weight = value));
                form.CloseComponent();

                form.OpenComponent<WebDxTextBox<string>>(46);
                form.AddComponentParameter(47, "LabelText", Resources.Dimension);
                form.AddComponentParameter(48, "ColSpanMd", 6);
                form.AddComponentParameter(49, "Text", rowModel.Dimension);
                form.AddComponentParameter(50, "TextChanged", EventCallback.Factory.Create<string>(this, value => rowModel.Dimension = value));
                form.CloseComponent();
            }

            form.OpenComponent<WebDxCheckBox>(51);
            form.AddComponentParameter(52, "LabelText", Resources.Repeated);
            form.AddComponentParameter(53, "ColSpanMd", 12);
            form.AddComponentParameter(54, "Checked", rowModel.Repeated);
            form.AddComponentParameter(55, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => rowModel.Repeated = value));
            form.CloseComponent();

            // The three photo pickers sit side by side in one row, each writing back to its own
            // Photo slot.
            form.OpenElement(56, "div");
            form.AddAttribute(57, "class", "row g-2");

            form.OpenElement(58, "div");
            form.AddAttribute(59, "class", "col");
            form.OpenComponent<WebPicture>(60);
            form.AddComponentParameter(61, "IsForm", false);
            form.AddComponentParameter(62, "Photo", rowModel.Photo1);
            form.AddComponentParameter(63, "PhotoChanged", EventCallback.Factory.Create<byte[]>(this, value => rowModel.Photo1 = value));
            form.CloseComponent();
            form.CloseElement();

            form.OpenElement(64, "div");
            form.AddAttribute(65, "class", "col");
            form.OpenComponent<WebPicture>(66);
            form.AddComponentParameter(67, "IsForm", false);
            form.AddComponentParameter(68, "Photo", rowModel.Photo2);
            form.AddComponentParameter(69, "PhotoChanged", EventCallback.Factory.Create<byte[]>(this, value => rowModel.Photo2 = value));
            form.CloseComponent();
            form.CloseElement();

            form.OpenElement(70, "div");
            form.AddAttribute(71, "class", "col");
            form.OpenComponent<WebPicture>(72);
            form.AddComponentParameter(73, "IsForm", false);
            form.AddComponentParameter(74, "Photo", rowModel.Photo3);
            form.AddComponentParameter(75, "PhotoChanged", EventCallback.Factory.Create<byte[]>(this, value => rowModel.Photo3 = value));
            form.CloseComponent();
            form.CloseElement();

            form.CloseElement();
        }));
        builder.CloseComponent();
    };
    #endregion
}
