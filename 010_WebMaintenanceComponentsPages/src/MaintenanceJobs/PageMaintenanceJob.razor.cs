/*
 * Drives a Blazor server page for creating and editing one maintenance job under a maintenance job
 * property. The route's PageMode carries that property's GUID, and every data call goes through
 * one MaintenanceJobFDM instance. Startup loads the property, then the lookup lists, then the job:
 * an existing one when the base class supplies an entity id, or a new one otherwise. Toolbar
 * buttons save, delete and move through jobs of the same property. The job-items grid edits the
 * job's MaintenanceJobDetails list in memory, and on extra-small screens it switches between cell
 * editing and a popup form.
 */
using Data.VO.Maintenance;
using FDM.Maintenance;
using Microsoft.AspNetCore.Components;
using WebCommon.Base;
using WebCommon.Services.Page;
using Data.VO.Accounts;
using Data.VO.Store;
using Data.Localization;
using Data;
using Data.CommonMethods;
using WebCommon.Controls;
using WebCommon.Components.Reusable;
using SearchKinds = Data.VO.Commons.SearchKinds;
using WebControls.Services;
using WebControls.Controls;
using Microsoft.AspNetCore.Authorization;
using DevExpress.Blazor;
using WebControls.Controls.Grid;
using Data.VO.RealEstate;
using Microsoft.JSInterop;

namespace WebMaintenance.Components.Pages.MaintenanceJobs;

[PageInfo(Data.VO.Online.WebMenuVO.PageRoutes.MaintenanceJob)]
[RenderModeInteractiveServer(false)]
public partial class PageMaintenanceJob : PageBase
{
    #region Propertis
    /// <summary>
    /// Taken from PageMode. It scopes property loading, new-job creation and toolbar navigation.
    /// </summary>
    Guid propertyId;

    [Parameter]
    public string PageMode
    {
        get { return base.PageMode; }
        // A value that does not parse, or parses to the empty GUID, leaves propertyId unchanged
        // and sends the user to the error page.
        set
        {
            base.PageMode = value;
            if (Guid.TryParse(value, out var parsed) && parsed != Guid.Empty)
                propertyId = parsed;
            else
                base.NavigateToErroPage("Invalid PageMode: " + value);
        }
    }

    private IGrid? JobItemsGrid { get; set; }
    private IGrid? InvoicesGrid { get; set; }
    private IGrid? VouchersGrid { get; set; }

    /// <summary>
    /// Starts as an empty VO only to carry the loaded property until BeginEdit replaces it with a
    /// fetched or new job.
    /// </summary>
    private MaintenanceJobVO MaintenanceJob = new MaintenanceJobVO();

    MaintenanceJobFDM _fdm = new MaintenanceJobFDM();

    private MaintenanceStageVO MaintenanceStage;
    private IList<MaintenanceStageVO> MaintenanceStageList;
    private IList<MaintenanceModuleVO> MaintenanceKindList;
    private IList<MaintenanceModuleVO> MaintenancePartList;
    private IList<MaintenanceModuleVO> MaintenanceDefectiveList;

    private MaintenanceJobPropertyVO MaintenanceJobProperty => MaintenanceJob?.MaintenanceJobProperty;
    /// <summary>
    /// Only unsaved jobs (empty Id) count as editable.
    /// </summary>
    private bool CanEdit => MaintenanceJob.Id == Guid.Empty;
    /// <summary>
    /// Delivery needs a saved job whose status is still New.
    /// </summary>
    private bool CanDeliver => MaintenanceJob.Status == MaintenanceJobVO.Statuses.New && MaintenanceJob.Id != Guid.Empty;
    #endregion

    string txtMaintenanceStage = string.Empty;
    #region Constructor
    public PageMaintenanceJob()
    {
        FormID = "frmMaintenanceJob";
    }
    #endregion

    #region LifeCycles
    /// <summary>
    /// The order matters. BeginEdit's new-job path reads MaintenanceJob.MaintenanceJobProperty,
    /// which InitializedProperty sets first. If InitializedProperty throws, the later steps never
    /// run.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            await InitializedProperty();
            await InitializeComponents();
            await BeginEdit(true);
            StateHasChanged();
        }
        catch (Exception ex)
        {
            // Brief pause before showing the error, leaving time for the page to render first.
            await Task.Delay(50);
            ShowException(ex);
        }
    }
    #endregion

    #region Events
    /// <summary>
    /// Loads the stage list and the sub-level module lists for kind, part and defective. Each call
    /// passes an empty first argument.
    /// </summary>
    private async Task InitializeComponents()
    {
        MaintenanceStageList = await _fdm.GetMaintenanceStages("");
        MaintenanceKindList = await _fdm.GetMaintenanceModule("", MaintenanceModuleVO.ModuleTypes.MaintenanceKind, AccountVO.NodeTypes.Sub);
        MaintenancePartList = await _fdm.GetMaintenanceModule("", MaintenanceModuleVO.ModuleTypes.MaintenancePart, AccountVO.NodeTypes.Sub);
        MaintenanceDefectiveList = await _fdm.GetMaintenanceModule("", MaintenanceModuleVO.ModuleTypes.MaintenanceDefective, AccountVO.NodeTypes.Sub);
    }

    private async Task InitializedProperty()
    {
        // Attaches the property to the placeholder job. A null result means the page cannot go on.
        MaintenanceJob.MaintenanceJobProperty = await _fdm.GetMaintenanceJobPropertyBy(propertyId);

        if (MaintenanceJob.MaintenanceJobProperty == null)
        {
            string message = $"MaintenanceJob property not found for Id '{propertyId}'. The requested maintenance job configuration does not exist or is inaccessible.";

            NavigateToErroPage(message);

            // Throws after navigating so OnInitializedAsync stops before building a job for a
            // missing property.
            throw new InvalidOperationException(message);
        }
    }

    /// <summary>
    /// With the default false it does nothing, so callers that already set MaintenanceJob keep it
    /// as is.
    /// </summary>
    private async Task BeginEdit(bool FetchObject = false)
    {
        if (FetchObject)
        {
            Guid? id = GetEntityId();

            // An id from the base class loads that job. Without one, a new job is built from the
            // property already attached to the placeholder.
            if (id.HasValue && id.Value != Guid.Empty)
                MaintenanceJob = await _fdm.GetMaintenanceJobById(id.Value);            
            else
                MaintenanceJob = await _fdm.GetNew(MaintenanceJob.MaintenanceJobProperty);
        }
    }

    private async Task ToolStrip_ButtonClick(WebControls.Controls.ToolStrip.ToolStripButtonClickEventArgs e)
    {
        try
        {
            switch (e.ButtonType)
            {
                case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Save:                  
                    // Persists the job, shows the returned text, waits 3 seconds so the message
                    // can be read, then reloads the route without an id.
                    string saveResult = await _fdm.Persist(MaintenanceJob);
                    base.ShowMessage(saveResult, "Confirmation");
                    await Task.Delay(3000);
                    base.NavigateTo(Data.VO.Online.WebMenuVO.PageRoutes.MaintenanceJob);
                    break;

                case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Delete:
                    // Deleting an unsaved job (empty Id) is silently skipped.
                    if (MaintenanceJob is not null && MaintenanceJob.Id != Guid.Empty)
                    {
                        string delete = await _fdm.Delete(MaintenanceJob);
                        base.ShowMessage(delete, "Confirmation");
                        base.NavigateTo(Data.VO.Online.WebMenuVO.PageRoutes.MaintenanceJob);
                    }
                    break;

                case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.First:
                    // First and Last are looked up only by property id. Previous and Next also
                    // pass the current job's Number.
                    MaintenanceJobVO? first = await _fdm.getFirst(MaintenanceJob.MaintenanceJobProperty.Id);
                    await HandleNavigation(first);
                    break;

                case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Previous:
                    if (MaintenanceJob is not null)
                    {
                        MaintenanceJobVO? previous = await _fdm.getPrevious(MaintenanceJob.Number, MaintenanceJob.MaintenanceJobProperty.Id);
                        await HandleNavigation(previous);
                    }
                    break;

                case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Next:
                    if (MaintenanceJob is not null)
                    {
                        MaintenanceJobVO? next = await _fdm.getNext(MaintenanceJob.Number, MaintenanceJob.MaintenanceJobProperty.Id);
                        await HandleNavigation(next);
                    }
                    break;

                case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Last:
                    MaintenanceJobVO? last = await _fdm.getLast(MaintenanceJob.MaintenanceJobProperty.Id);
                    await HandleNavigation(last);
                    break;

                case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Undo:
                case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.PM:
                case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Logs:
                case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Preview:
                    break;

                case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Print:
                    // Printing hands the current job to the toolbar as its data source.
                    e.DataSource = MaintenanceJob;
                    break;
            }
        }
        catch (Exception ex)
        {
            ShowException(ex);
        }
    }

    /// <summary>
    /// A null or empty-Id result, as at either end of the sequence, leaves the current job and URL
    /// untouched.
    /// </summary>
    private async Task HandleNavigation(MaintenanceJobVO? job)
    {
        if (job is null || job.Id == Guid.Empty)            
            return;
        
        MaintenanceJob = job;
        // Writes the job id into the browser URL so a reload opens the same job.
        await UpdateBrowserUrl(Data.VO.Online.WebMenuVO.PageRoutes.MaintenanceJob, job.Id);
        await BeginEdit();
        StateHasChanged();
    }

    /// <summary>
    /// Invoicing needs a saved job. The returned VO replaces MaintenanceJob, so the page shows
    /// whatever the data layer changed.
    /// </summary>
    private async Task HandleCreateInvoice()
    {
        try
        {
            if (MaintenanceJob.Id == Guid.Empty)
                return;

            (MaintenanceJobVO jobVO, string message) = await _fdm.CreateMaintenanceJobInvoice(MaintenanceJob, "");

            MaintenanceJob = jobVO;

            base.ShowMessage(message, "Confirmation");

            StateHasChanged();            
        }
        catch (Exception ex)
        {
            ShowException(ex);
        }
    }

    #region Regular Code

    /// <summary>
    /// Puts the mobile grid back to cell editing after a popup edit started by EditJobItem.
    /// </summary>
    private async Task JobItemsGrid_EditModelSaving(GridEditModelSavingEventArgs e)
    {
        try
        {
            MobileJobItemsGridEditMode = GridEditMode.EditCell;

            var MaintenanceJobDetailsVO = (MaintenanceJobDetailsVO)e.EditModel;

            // New rows get a fresh Id and back reference here and are added to the job. Existing
            // rows need nothing more, because CustomizeEditModel handed the grid the row object
            // itself.
            if (e.IsNew)
            {
                MaintenanceJobDetailsVO.Id = Guid.NewGuid();
                MaintenanceJobDetailsVO.MaintenanceJob = MaintenanceJob;

                MaintenanceJob.MaintenanceJobDetails.Add(MaintenanceJobDetailsVO);
            }
           
            await Task.CompletedTask;
        }
        catch (Exception ex)
        {
            ShowException(ex);
        }
    }

    private async Task JobItemsGrid_DataItemDeleting(GridDataItemDeletingEventArgs e)
    {
        try
        {
            var MaintenanceJobDetailsVO = (MaintenanceJobDetailsVO)e.DataItem;
            // Removes the row from the job's list. Nothing is persisted until Save.
            MaintenanceJob.MaintenanceJobDetails.Remove(MaintenanceJobDetailsVO);

            await Task.CompletedTask;
        }
        catch (Exception ex)
        {
            ShowException(ex);
        }
    }

    private void JobItemsGrid_CustomizeEditModel(GridCustomizeEditModelEventArgs e)
    {
        try
        {
            if (e.IsNew)
            {
                var MaintenanceJobDetailsVO = GetNewMaintenanceJobDetail();
                
                e.EditModel = MaintenanceJobDetailsVO;
            }
            else
                e.EditModel = (MaintenanceJobDetailsVO)e.DataItem;
        }
        catch (Exception ex)
        {
            ShowException(ex);
        }
    }

    /// <summary>
    /// New detail rows start with Quantity 1 and a link to the current job. No Id is set here.
    /// </summary>
    MaintenanceJobDetailsVO GetNewMaintenanceJobDetail()
    {
        return new MaintenanceJobDetailsVO
        {
            MaintenanceJob = MaintenanceJob,
            Quantity = 1
        };
    }

    /// <summary>
    /// Adds a blank row straight to the job, skipping the grid's edit flow, so no Id is set. Reload
    /// makes the grid show the row.
    /// </summary>
    async Task JobItemsGridAddNewColumn()
    {
        try
        {
            MaintenanceJobDetailsVO MaintenanceJobDetailsVO = GetNewMaintenanceJobDetail();
            MaintenanceJob.MaintenanceJobDetails.Add(MaintenanceJobDetailsVO);
       

            JobItemsGrid.Reload();
            await InvokeAsync(StateHasChanged);            
        }
        catch (Exception ex)
        {
            ShowException(ex);
        }
    }

    private async void SelectPhoto(object dataItem, int photoNumber)
    {
        try
        {
            // Only 1, 2 and 3 map to Photo1, Photo2 and Photo3.
            if (photoNumber < 1 || photoNumber > 3)
                throw new ArgumentOutOfRangeException(nameof(photoNumber), "Value must be 1 , 2 or 3.");

            var vo = (MaintenanceJobDetailsVO)dataItem;

            switch (photoNumber)
            {
                case 1:
                    // The current photo is passed to the picker. A null result stores null,
                    // clearing that photo.
                    var result1 = await base.FileSelect.SelectPhoto("photo 1", vo.Photo1);
                    vo.Photo1 = result1?.File;
                    break;

                case 2:
                    var result2 = await base.FileSelect.SelectPhoto("photo 2", vo.Photo2);
                    vo.Photo2 = result2?.File;
                    break;

                case 3:
                    var result3 = await base.FileSelect.SelectPhoto("photo 3", vo.Photo3);
                    vo.Photo3 = result3?.File;
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(photoNumber), "Value must be 1 , 2 or 3.");
            }

            // Reloads the grid so the changed photo shows in its row.
            JobItemsGrid.Reload();
        }
        catch (Exception ex)
        {
            ShowException(ex);
        }
    }

    /// <summary>
    /// The request is always stored. Items are copied from it only for an unsaved job and a
    /// non-null request, by passing the job itself to the data layer.
    /// </summary>
    private async Task stbMaintenanceRequest_ModelChanged(MaintenanceRequestVO request)
    {
        MaintenanceJob.MaintenanceRequest = request;

        if(request != null && MaintenanceJob.Id == Guid.Empty)
        {
            await _fdm.GetMaintenanceJobItems_FromRequest(MaintenanceJob);

            StateHasChanged();
        }
    }
    #endregion

    #region Mobile
    private DevExpress.Blazor.GridEditMode MobileJobItemsGridEditMode = GridEditMode.EditCell;
    /// <summary>
    /// On extra-small screens the mode can switch to popup editing. On other screens it is always
    /// cell editing.
    /// </summary>
    private DevExpress.Blazor.GridEditMode GetJobItemsGridEditMode => IsXSmallScreen ? MobileJobItemsGridEditMode : GridEditMode.EditCell;

    private GridDetailRowDisplayMode GetJobItemsGridDetailRowDisplayMode()
        => IsXSmallScreen ? GridDetailRowDisplayMode.Always: GridDetailRowDisplayMode.Auto;

    async Task EditJobItem(GridDetailRowTemplateContext context)
    {
        try
        {
            // Switches to popup mode and re-renders before starting the edit, so the grid opens
            // the form rather than inline cells.
            MobileJobItemsGridEditMode = GridEditMode.PopupEditForm;
            
            StateHasChanged();
    
            await JobItemsGrid.StartEditRowAsync(context.MasterRowVisibleIndex);
        }
        catch (Exception ex)
        {
            this.ShowException(ex);
        }
    }

    private void AddMaintenanceStage(MaintenanceStageVO maintenanceStage)
    {
        try
        {
            if (maintenanceStage == null)
                return;

            // Clears the stage search text once a stage is chosen.
            txtMaintenanceStage = null;

            // Fills the first detail row that has no stage yet, so picked stages fill blank rows
            // in order.
            MaintenanceJobDetailsVO detail = MaintenanceJob.MaintenanceJobDetails.
                                             FirstOrDefault(x => x.MaintenanceJobStage == null);

            if (detail == null)
            {
                MaintenanceJobDetailsVO newDetail = GetNewMaintenanceJobDetail();
                MaintenanceJob.MaintenanceJobDetails.Add(newDetail);

                // When every row already has a stage, a new row is added and the method calls
                // itself to search again over the enlarged list.
                AddMaintenanceStage(maintenanceStage);
                return;
            }

            (detail.MaintenanceJobStage ??= new MaintenanceJobStageVO()).MaintenanceStage = maintenanceStage;

            StateHasChanged();
        }
        catch (Exception ex)
        {
            this.ShowException(ex);
        }
    }

    #endregion
    #endregion
}
