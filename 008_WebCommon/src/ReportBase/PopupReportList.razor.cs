/*
 * Shows a popup that lists the reports stored for one form ID and mode, plus a tab of online
 * reports that loads only when first needed. ShowPopUp(ReportArgs) sets FormID and Mode, keeps the
 * data source and opens the popup. When the popup has opened, Handle_Shown loads ReportList
 * through dgSearch and then runs the default print. Grid edit events change ReportList in memory
 * until Save sends the whole list to _fdm. Toolstrip buttons go through ToolStrip_ButtonClick.
 * Online reports can be previewed or downloaded, and both actions drive the shared busy panel and
 * progress fields.
 */
using Data;
using Data.VO.Commons;
using DevExpress.Blazor;
using FDM.Commons;
using Microsoft.AspNetCore.Components;
using System.Drawing.Printing;
using WebCommon.Services;
using WebCommon.Services.Components;
using WebControls.Controls.ToolStrip;
using WebControls.Extinctions;
using WebControls.Services;


namespace WebCommon.ReportBase
{
    public partial class PopupReportList
    {
        [Inject] private SessionService SessionService { get; set; } = null!;
        [Inject] private CommonUIComponentsService CommonUIComponentsService { get; set; } = null!;
        /// <summary>
        /// One data-access object per component, used for every load, save, delete, preview and
        /// download.
        /// </summary>
        private FDM.Commons.ReportFDM _fdm = new();
        [Parameter] public string FormID { get; set; } = string.Empty;
        /// <summary>
        /// Rows of the stored-reports grid. dgSearch replaces the whole list, grid saves and local
        /// deletes change it in place, and Persist sends it whole.
        /// </summary>
        IList<ReportVO> ReportList = new List<ReportVO>();
        public WebControls.Controls.WebDxMessageBox MessageBox { get { return CommonUIComponentsService?.MessageBox; } }
        /// <summary>
        /// Not read here; it is passed on unchanged to the designer, the viewer and
        /// PrintDefaultReport.
        /// </summary>
        public dynamic DataSource { get; set; } = null!;
        [Parameter] public string Title { get; set; } = null!;
        [Parameter] public string Mode { get; set; } = null!;
        /// <summary>
        /// Cleared when the popup opens for a different form, so rows loaded for the previous form
        /// are not shown.
        /// </summary>
        IList<OnlineReportVO> OnlineReportList = new List<OnlineReportVO>();

        WebToolStripItem _toolStripCard = null!;
        /// <summary>
        /// The setter calls InitializeToolStrip on every assignment, so the toolbar is adjusted as
        /// soon as the reference is bound.
        /// </summary>
        WebToolStripItem ToolStripCard
        {
            get => _toolStripCard;
            set
            {
                _toolStripCard = value;
                InitializeToolStrip();
            }
        }
        DxTabs Tabs { get; set; } = null!;
        IGrid Grid { get; set; } = null!;
        IGrid GridOnlineReports { get; set; } = null!;

        PopupReportDesign ReportDesign { get; set; } = null!;
        PopupReportViewer ReportViewer { get; set; } = null!;
        bool PopupVisible { get; set; } = false;


        bool PanelVisible { get; set; } = false;
        bool IsProgressVisible { get; set; } = false;
        double ProgressValue { get; set; } = 0;
        string ProgressMessage { get; set; } = "";

        /// <summary>
        /// True means the online tab must fetch on its next click. It is set when the form changes
        /// or a load fails, and cleared just before a fetch starts.
        /// </summary>
        bool loadOnlineReport = true;

        /// <summary>
        /// The old FormID is compared before it is overwritten. For example, going from "A" to "B"
        /// sets the reload flag and clears the online list, while reopening "A" keeps the cached
        /// online rows.
        /// </summary>
        public void ShowPopUp(ReportArgs args)
        {
            if (!FormID.Equals(args.FormId))
            {
                loadOnlineReport = true;
                OnlineReportList?.Clear();
            }
            FormID = args.FormId;
            Mode = args.Mode;
            ShowPopUp(args.DataSource);
        }
        /// <summary>
        /// Throws if no FormID has been set. The report list is not loaded here; Handle_Shown loads
        /// it after the popup is displayed.
        /// </summary>
        private void ShowPopUp(object dataSource)
        {
            if (string.IsNullOrEmpty(FormID))
            {
                throw new Exception("FormID is required.");
            }
            DataSource = dataSource;
            PopupVisible = true;
            StateHasChanged();
        }

        /// <summary>
        /// Admins get an Edit button inserted at position 2, so ItemList must already hold at least
        /// two items. Other users keep Save and Delete but lose permission to use them.
        /// </summary>
        private void InitializeToolStrip()
        {
            if (SessionService.IsAdmin)
            {
                ToolStripCard.ItemList.Insert(2, new WebControls.Controls.ToolStrip.ToolStripItem()
                {
                    Type = WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Edit
                });
            }
            else
            {
                ToolStripCard[ToolStrip.ToolStripButtonType.Save].HasPermission = false;
                ToolStripCard[ToolStrip.ToolStripButtonType.Delete].HasPermission = false;
            }
            StateHasChanged();
        }
        /// <summary>
        /// dgSearch must finish first, because the default print reads the freshly loaded
        /// ReportList. Only reports with SaveReportServer set are offered to it.
        /// </summary>
        async Task Handle_Shown(PopupShownEventArgs args)
        {
            try
            {
                await dgSearch();
                ReportHelper.PrintDefaultReport(ReportList.Where(x => x.SaveReportServer).ToList(), DataSource, ReportViewer);
            }
            catch (Exception ex)
            {
                MessageBox.ShowException(ex, "Error");
            }
        }
        void Handle_Cancel()
        {
            ClosePopUp();
        }
        void ClosePopUp()
        {
            PopupVisible = false;
        }
        /// <summary>
        /// Opens the designer for the focused row and returns without doing anything when no row is
        /// focused.
        /// </summary>
        void Design_click()
        {
            try
            {
                var printers = ReportHelper.InstalledPrinters();
                if (Grid.GetFocusedRowIndex() < 0)
                {
                    return;
                }
                if (ReportDesign == null)
                {
                    throw new InvalidOperationException("Report design component is not initialized. Please ensure the PopupReportDesign component is properly referenced in the PopupReportList.razor file.");
                }
                var selectedRow = Grid.GetDataItem(Grid.GetFocusedRowIndex());
                var selectedReport = selectedRow as ReportVO;
                ReportDesign.ShowPopUp(selectedReport, DataSource);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Close and PrintReport set e.Cancel; the other buttons leave it unchanged. Any exception
        /// from a handler is shown in the message box.
        /// </summary>
        async Task ToolStrip_ButtonClick(ToolStripButtonClickEventArgs e)
        {
            try
            {
                switch (e.ButtonType)
                {
                    case ToolStrip.ToolStripButtonType.Close:
                        PopupVisible = false;
                        e.Cancel = true;
                        break;
                    case ToolStrip.ToolStripButtonType.Save:
                        await Persist();
                        break;
                    case ToolStrip.ToolStripButtonType.Edit:
                        await Edit();
                        break;
                    case ToolStrip.ToolStripButtonType.PrintReport:
                        e.Cancel = true;
                        PrintReport();
                        break;
                    case ToolStrip.ToolStripButtonType.Delete:
                        await DeleteReport();
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.ShowException(ex, "Error");
            }
        }

        /// <summary>
        /// A row with an empty Id exists only in ReportList, because it was added in the grid and
        /// never saved. It is removed locally without a server call. Any other row is deleted
        /// through _fdm and the list is reloaded, so the grid matches the server.
        /// </summary>
        async Task DeleteReport()
        {
            if (Grid.GetFocusedRowIndex() < 0)
            {
                return;
            }
            var selectedRow = Grid.GetDataItem(Grid.GetFocusedRowIndex());
            var selectedReport = selectedRow as ReportVO;
            if (selectedReport == null)
            {
                return;
            }
            if (selectedReport.Id.Equals(Guid.Empty))
            {
                ReportList.Remove(selectedReport);
                return;
            }
            string result = await _fdm.Delete(selectedReport);
            await dgSearch();
        }

        /// <summary>
        /// Sends every row to _fdm, new and edited ones alike, then refits the grid columns. It
        /// does not reload the list afterwards.
        /// </summary>
        async Task Persist()
        {
            var result = await _fdm.Persist(ReportList);
            await Grid.AutoFitColumnWithRefresh(() => StateHasChanged());
        }

        /// <summary>
        /// Only starts inline editing. Grid_CustomizeEditModel supplies the edit model and
        /// Grid_EditModelSaving writes the changes back.
        /// </summary>
        async Task Edit()
        {
            if (Grid.GetFocusedRowIndex() < 0)
            {
                return;
            }
            var selectedRow = Grid.GetDataItem(Grid.GetFocusedRowIndex());
            var selectedReport = selectedRow as ReportVO;
            if (selectedReport == null)
            {
                return;
            }
            await Grid.StartEditRowAsync(Grid.GetFocusedRowIndex(), null);
        }

        /// <summary>
        /// The viewer gets the selected report and the same data source that was passed to
        /// ShowPopUp.
        /// </summary>
        void PrintReport()
        {
            try
            {
                if (Grid.GetFocusedRowIndex() < 0)
                {
                    return;
                }
                if (ReportViewer == null)
                {
                    throw new InvalidOperationException("Report viewer component is not initialized. Please ensure the PopupReportViewer component is properly referenced in the PopupReportList.razor file.");
                }
                var selectedRow = Grid.GetDataItem(Grid.GetFocusedRowIndex());
                var selectedReport = selectedRow as ReportVO;
                ReportViewer.ShowPopUp(selectedReport, DataSource);
            }
            catch (Exception ex)
            {
                MessageBox.ShowException(ex, "Error");
            }
        }

        private void Grid_RowDoubleClick(GridRowClickEventArgs args)
        {
            // no-op
        }
        /// <summary>
        /// Shows the loading panel and replaces ReportList. Columns are refitted only when tab 0 is
        /// active. The finally block hides the panel even after a failure.
        /// </summary>
        async Task dgSearch()
        {
            try
            {
                PanelVisible = true;
                StateHasChanged();
                ReportList = await this._fdm.GetReportsBy(FormID, Mode);
                if (Tabs.ActiveTabIndex == 0)
                {
                    await Grid.AutoFitColumnWithRefresh(() => StateHasChanged());
                }
            }
            catch (Exception ex)
            {
                MessageBox.ShowException(ex, "Error");
            }
            finally
            {
                PanelVisible = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// A new row gets an empty ReportPath, the current FormID and SaveReportServer set to true.
        /// For an existing row, the edit model is the grid's own ReportVO instance, so edits land
        /// directly on the object held in ReportList.
        /// </summary>
        private void Grid_CustomizeEditModel(GridCustomizeEditModelEventArgs e)
        {
            if (e.IsNew)
            {
                var newEditableObject = e.EditModel as ReportVO;
                if (newEditableObject == null || e.EditModel == null)
                {
                    e.EditModel = new ReportVO();
                }
                newEditableObject!.ReportPath = string.Empty;
                newEditableObject.FormID = FormID;
                newEditableObject.SaveReportServer = true;
            }
            else
            {
                e.EditModel = (ReportVO)e.DataItem;
            }
        }

        /// <summary>
        /// A new row is appended to ReportList and opened in the designer straight away. An
        /// existing row is found by Id, or by the focused row index when its Id is empty. For
        /// example, an unsaved row focused at index 3 updates ReportList[3] only if Count is
        /// greater than 3.
        /// </summary>
        async Task Grid_EditModelSaving(GridEditModelSavingEventArgs e)
        {
            var editableModel = (ReportVO)e.EditModel;

            if (e.IsNew)
            {
                ReportList.Add(editableModel);
                ReportDesign.ShowPopUp(editableModel, DataSource);
            }
            else
            {
                var index = -1;
                if (!editableModel.Id.Equals(Guid.Empty))
                {
                    index = ReportList.ToList().FindIndex(p => p.Id == editableModel.Id);
                }
                if (index < 0)
                {
                    index = Grid.GetFocusedRowIndex();
                }
                if (index >= 0 && index < ReportList.Count)
                {
                    var targetReport = ReportList[index];
                    // Only these five fields are copied back; any other edited field is not
                    // written to the list row.
                    targetReport.LocalName = editableModel.LocalName;
                    targetReport.IsDefault = editableModel.IsDefault;
                    targetReport.PrinterName = editableModel.PrinterName;
                    targetReport.CopiesNumber = editableModel.CopiesNumber;
                    targetReport.ShowDialog = editableModel.ShowDialog;
                }
            }
            // Asks the grid to reload so it shows the changed ReportList.
            e.Reload = true;
        }

        private void Grid_DataItemDeleting(GridDataItemDeletingEventArgs args)
        {
            // no-op
        }

        /// <summary>
        /// Loads when the flag is set or when the online grid has not been created yet. The flag is
        /// cleared first, so repeated clicks do not start a second fetch.
        /// </summary>
        private void OnlineTab_Click(TabClickEventArgs e)
        {
            if (GridOnlineReports == null || loadOnlineReport)
            {
                loadOnlineReport = false;
                LoadOnlineReports();
            }
        }

        /// <summary>
        /// An async void method, so the exception handling inside it is the only handling. The
        /// fetch runs on Task.Run, away from the render thread.
        /// </summary>
        async void LoadOnlineReports()
        {
            try
            {
                PanelVisible = true;
                StateHasChanged();
                OnlineReportList = await Task.Run(() => _fdm.GetOnlineReportBy(FormID, Mode));
                StateHasChanged();
                PanelVisible = false;
                StateHasChanged();
            }
            catch (Exception ex)
            {
                // Resets the flag so the next tab click tries the load again.
                loadOnlineReport = true;
                PanelVisible = false;
                StateHasChanged();
                MessageBox.ShowException(ex, "Error");
            }
        }

        /// <summary>
        /// Clears the panel and progress fields in the finally block, including the early returns
        /// when no row is selected.
        /// </summary>
        async Task OnlineReport_Preview()
        {
            try
            {
                PanelVisible = true;
                IsProgressVisible = true;
                ProgressValue = 0;
                ProgressMessage = "Loading preview...";
                StateHasChanged();

                if (GridOnlineReports?.GetFocusedRowIndex() < 0)
                {
                    return;
                }

                var selectedRow = GridOnlineReports.GetDataItem(GridOnlineReports.GetFocusedRowIndex());
                var onlineReport = selectedRow as OnlineReportVO;
                if (onlineReport == null)
                {
                    return;
                }

                // The progress callback runs on the Task.Run thread, so rendering is requested
                // through InvokeAsync. F0 rounds the value to a whole number, so 42.7 is shown as
                // 43%.
                var memoryStream = await Task.Run(() => _fdm.GetReportPreview(onlineReport, (progress) =>
                {
                    ProgressValue = progress;
                    ProgressMessage = $"Loading preview... {progress:F0}%";
                    InvokeAsync(() => StateHasChanged());
                }));
                if (memoryStream != null)
                {
                    ReportViewer!.ShowPopUp(memoryStream, DataSource);
                }
            }
            catch (Exception ex)
            {
                MessageBox.ShowException(ex, "Error");
                ProgressMessage = "Error: " + ex.Message;
                // Keeps the error text in the progress message for two seconds before the finally
                // block clears it.
                await Task.Delay(2000);
            }
            finally
            {
                IsProgressVisible = false;
                ProgressValue = 0;
                ProgressMessage = "";
                PanelVisible = false;
                StateHasChanged();
            }
        }

        async Task OnlineReport_Download()
        {
            try
            {
                PanelVisible = true;
                IsProgressVisible = true;
                ProgressValue = 0;
                ProgressMessage = "Downloading report...";
                StateHasChanged();

                if (GridOnlineReports?.GetFocusedRowIndex() < 0)
                {
                    return;
                }

                var selectedRow = GridOnlineReports.GetDataItem(GridOnlineReports.GetFocusedRowIndex());
                var onlineReport = selectedRow as OnlineReportVO;
                if (onlineReport == null)
                {
                    return;
                }

                // Passes ReportList, Mode and true to the download call, and progress is reported
                // the same way as in the preview.
                string result = await Task.Run(() => _fdm.DownloadOnlineReport(onlineReport, ReportList, Mode, (progress) =>
                {
                    ProgressValue = progress;
                    ProgressMessage = $"Downloading report... {progress:F0}%";
                    InvokeAsync(() => StateHasChanged());
                }, true));
                MessageBox.ShowMessage(result, "Confirmation");
                // Reloads the stored list so that any report added by the download appears.
                // dgSearch hides the panel in its own finally block before this method's finally
                // block runs.
                await dgSearch();
                StateHasChanged();
            }
            catch (Exception ex)
            {
                MessageBox.ShowException(ex, "Error");
                ProgressMessage = "Error: " + ex.Message;
                await Task.Delay(2000);
            }
            finally
            {
                PanelVisible = false;
                IsProgressVisible = false;
                ProgressValue = 0;
                ProgressMessage = "";
                StateHasChanged();
            }
        }
    }
}
