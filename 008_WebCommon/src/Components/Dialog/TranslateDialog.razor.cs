/*
 * Shows a server-interactive popup where a user edits the translation rows for one page's labels
 * and then saves or deletes them. A caller runs ShowPopUp with a form id and label collection,
 * which stores both and opens the popup. When the popup raises Shown, beginEdit loads that form's
 * stored translations through the FDM, or builds one new row per label when none are stored. The
 * grid edits those row objects in place. The toolstrip's Save or Delete then passes the whole list
 * to the FDM, shows the returned message and reloads the page. Exceptions are reported through the
 * shared message box instead of being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Data;
using Data.Localization;
using Data.VO;
using DevExpress.Blazor;
using FDM;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using WebCommon.Services.Components;
using WebCommon.Services.Page;
using WebControls.Controls;
using WebControls.Controls.ToolStrip;
using WebControls.Services;

namespace WebCommon.Components.Dialog
{
    /// <summary>
    /// Uses the nested attribute at the bottom of the class, so the component runs interactively on
    /// the server and is not prerendered.
    /// </summary>
    [InteractiveServerNoPrerender]
    public class TranslateDialog : ComponentBase
    {
        #region Accesor
        /// <summary>
        /// Bound directly as the grid's Data, so cell edits change these objects. Each popup
        /// opening replaces it with the FDM result.
        /// </summary>
        IList<TranslationVO> TranslationList { get; set; } = new List<TranslationVO>();
        /// <summary>
        /// The one FDM instance used for loading, persisting and deleting.
        /// </summary>
        private FDM.TranslationFDM _fdm = new TranslationFDM();
        /// <summary>
        /// Set by ShowPopUp. It is the form id used both for loading rows and for stamping newly
        /// generated rows.
        /// </summary>
        private string PageName;
        PageLabelCollection LabelCollection;

        /// <summary>
        /// The popup header shows this value, or empty text when it is null.
        /// </summary>
        private string Title { get; set; }
        private string FormID { get; set; }
        private bool PopupVisible { get; set; }
        /// <summary>
        /// Filled by the reference captures in the popup body, so it stays null until that body has
        /// rendered.
        /// </summary>
        WebToolStripItem ToolStripCard { get; set; }
        IGrid Grid { get; set; }

        [Inject] NavigationManager NavigationManager { get; set; }
        [Inject] CommonUIComponentsService CommonUIComponentsService { get; set; }

        public WebDxMessageBox MessageBox => CommonUIComponentsService?.MessageBox;

        #endregion

        #region Private Methods

        /// <summary>
        /// Loading runs on Shown rather than in ShowPopUp, so the rows are fetched again every time
        /// the popup opens.
        /// </summary>
        private async Task Handle_Shown(PopupShownEventArgs args)
        {
            try
            {
                await beginEdit();
            }
            catch (Exception ex)
            {
                MessageBox.ShowException(ex, "Error");
            }
        }
        /// <summary>
        /// Generated rows are appended to the list the FDM returned, so that list must accept Add.
        /// </summary>
        private async Task beginEdit()
        {
            TranslationList = await _fdm.GetByFormID(PageName);
            if(TranslationList.Count==0)
            {
                GanarateTranslationList();
            }
        }

        /// <summary>
        /// Builds one row per label, all visible. If a key is a label name followed by the
        /// grid-column marker, LocalizationKey becomes just the label name and IsGridColumn is
        /// true, while ControlID keeps the full key.
        /// </summary>
        private void GanarateTranslationList()
        {
            var labels = LabelCollection.GetCollection();
            foreach (var label in labels)
            {
                var translation = new TranslationVO();
                translation.IsShow = true;
                // Replace strips every occurrence of the marker, not only a trailing one.
                translation.LocalizationKey =label.Key.Replace(WebHelper.TranslationGridColumn, "");
                translation.FormID = PageName;
                translation.ControlID = label.Key;
                translation.IsGridColumn = label.Key.Contains(WebHelper.TranslationGridColumn);
                TranslationList.Add(translation);
            }
        }
        /// <summary>
        /// Hides the popup and requests a re-render so the popup receives Visible as false.
        /// </summary>
        private async Task Handle_Cancel()
        {
            PopupVisible = false;
            StateHasChanged();
        }


        /// <summary>
        /// Only Cancel, Save and Delete are handled. Any other button type leaves the method
        /// without any action.
        /// </summary>
        async Task ToolStrip_ButtonClick(ToolStripButtonClickEventArgs e)
        {

            try
            {
                switch (e.ButtonType)
                {   case ToolStrip.ToolStripButtonType.Cancel:
                    {    
                        // Sets the event's Cancel flag and returns. The popup stays open and no
                        // data is sent.
                        e.Cancel = true;
                        return;
                    }
                        

                    case ToolStrip.ToolStripButtonType.Save:
                    {
                       // Sends the whole list, unchanged rows included, and shows the returned
                       // text as a confirmation.
                       var message = await _fdm.Persist(TranslationList);
                        MessageBox.ShowMessage(message, "Confirmation");
                        // Runs only after the FDM call succeeded. On failure, the catch shows the
                        // error and the popup stays open.
                        ClosePopupAndRefresh();
                        return;
                    }

                    case ToolStrip.ToolStripButtonType.Delete:
                    {
                        var message = await _fdm.Delete(TranslationList);
                        MessageBox.ShowMessage(message, "Confirmation");
                        ClosePopupAndRefresh();
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.ShowException(ex, "Error");
            }
        }
        void ClosePopupAndRefresh()
        {
            PopupVisible = false;
            // forceLoad makes the browser fully reload the current URI, so the page rebuilds from
            // the server with the saved translations.
            NavigationManager.NavigateTo(NavigationManager.Uri, forceLoad: true); // hard refresh

        }
        /// <summary>
        /// For existing rows, the edit model is the row object itself, so grid edits land directly
        /// on items in TranslationList. New rows keep the grid's default model.
        /// </summary>
        private void Grid_CustomizeEditModel(GridCustomizeEditModelEventArgs e)
        {
            if (!e.IsNew)
                e.EditModel = (TranslationVO)e.DataItem;
        }
        private void Grid_EditModelSaving(GridEditModelSavingEventArgs e)
        {
            // Copies the edited values into the data item. For existing rows, that item is the
            // same object as the edit model set above.
            e.CopyChangesToDataItem();
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// A null labelCollection throws on Count, and that exception is caught and shown like the
        /// argument errors.
        /// </summary>
        internal void ShowPopUp(string FormId,PageLabelCollection labelCollection)
        {
            try
            {
                if(string.IsNullOrEmpty(FormId))
                {
                    throw new ArgumentNullException(nameof(FormId), "This page is not recognized.");
                
                }
                if (labelCollection.Count == 0)
                {
                    throw new ArgumentException("Translation for this page is not yet implemented.", nameof(labelCollection));
                }
                // State is only stored after both checks pass. A rejected call leaves the previous
                // form and labels in place.
                PageName = FormId;
                LabelCollection = labelCollection;
                PopupVisible = true;
                StateHasChanged();
            }
            catch (Exception ex)
            {
                MessageBox.ShowException(ex, "Error");
            }
        }
        #endregion
        #region Layout
        /// <summary>
        /// Sequence numbers are fixed literals so that diffing matches the same frames across
        /// renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DxPopup>(0);
            builder.AddComponentParameter(1, "HeaderText", Title ?? "");
            builder.AddComponentParameter(2, "ShowFooter", false);
            builder.AddComponentParameter(3, "AllowResize", false);
            builder.AddComponentParameter(4, "AllowDrag", true);
            builder.AddComponentParameter(5, "Width", "850px");
            builder.AddComponentParameter(6, "CloseOnOutsideClick", false);
            builder.AddComponentParameter(7, "Shown", EventCallback.Factory.Create<PopupShownEventArgs>(this, Handle_Shown));
            builder.AddComponentParameter(8, "CloseButtonClick", EventCallback.Factory.Create(this, Handle_Cancel));
            builder.AddComponentParameter(9, "ShowCloseButton", true);
            builder.AddComponentParameter(10, "Visible", PopupVisible);
            // Keeps PopupVisible in step when the popup changes its own visibility.
            builder.AddComponentParameter(11, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => PopupVisible = value));
            // The body renders the toolstrip first, then the grid.
            builder.AddAttribute(12, "BodyContentTemplate", (RenderFragment<IPopupElementInfo>)(context => body =>
            {
                body.OpenComponent<WebToolStripItem>(13);
                body.AddComponentParameter(14, "ShowNavigation", false);
                // The toolstrip gets its own fixed form id, separate from PageName.
                body.AddComponentParameter(15, "FormID", "TranslateDialog");
                body.AddComponentParameter(16, "OnButtonClick", EventCallback.Factory.Create<ToolStripButtonClickEventArgs>(this, ToolStrip_ButtonClick));
                body.AddComponentReferenceCapture(17, value => ToolStripCard = (WebToolStripItem)value);
                body.CloseComponent();

                body.OpenComponent<DxGrid>(19);
                body.AddComponentParameter(20, "Data", TranslationList);
                body.AddComponentParameter(21, "FocusedRowEnabled", true);
                body.AddComponentParameter(22, "ValidationEnabled", false);
                // Cell editing fires CustomizeEditModel and EditModelSaving for each edited row.
                body.AddComponentParameter(23, "EditMode", GridEditMode.EditCell);
                body.AddComponentParameter(24, "CustomizeEditModel", EventCallback.Factory.Create<GridCustomizeEditModelEventArgs>(this, Grid_CustomizeEditModel));
                body.AddComponentParameter(25, "EditModelSaving", EventCallback.Factory.Create<GridEditModelSavingEventArgs>(this, Grid_EditModelSaving));
                body.AddComponentParameter(26, "TextWrapEnabled", false);
                body.AddComponentParameter(27, "HighlightRowOnHover", true);
                body.AddAttribute(28, "Columns", (RenderFragment)(columns =>
                {
                    columns.OpenComponent<DxGridDataColumn>(29);
                    columns.AddComponentParameter(30, "FieldName", "LocalName");
                    columns.AddComponentParameter(31, "Caption", Resources.LocalName);
                    columns.CloseComponent();

                    columns.OpenComponent<DxGridDataColumn>(33);
                    columns.AddComponentParameter(34, "FieldName", "EnglishName");
                    columns.AddComponentParameter(35, "Caption", Resources.EnglishName);
                    columns.CloseComponent();

                    columns.OpenComponent<DxGridDataColumn>(37);
                    columns.AddComponentParameter(38, "FieldName", "ControlID");
                    columns.AddComponentParameter(39, "Caption", "Control ID");
                    columns.AddComponentParameter(40, "DataRowEditorVisible", false);
                    // Displays the control id without the grid-column marker. The stored ControlID
                    // value is unchanged.
                    columns.AddAttribute(41, "CellDisplayTemplate", (RenderFragment<GridDataColumnCellDisplayTemplateContext>)(cellContext => cell =>
                    {
                        var item = cellContext.DataItem as TranslationVO;
                        cell.AddContent(42, item?.ControlID?.Replace(WebHelper.TranslationGridColumn, string.Empty) ?? "");
                    }));
                    columns.CloseComponent();

                    columns.OpenComponent<DxGridDataColumn>(44);
                    columns.AddComponentParameter(45, "FieldName", "IsGridColumn");
                    columns.AddComponentParameter(46, "Caption", "IsGridColumn");
                    columns.AddComponentParameter(47, "DataRowEditorVisible", false);
                    columns.CloseComponent();
                }));
                body.AddComponentReferenceCapture(48, value => Grid = (DxGrid)value);
                body.CloseComponent();
            }));
            builder.CloseComponent();
        }
        #endregion

        /// <summary>
        /// Passing prerender false means the popup renders only once the interactive server
        /// connection exists.
        /// </summary>
        private sealed class InteractiveServerNoPrerenderAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveServerRenderMode(prerender: false);
        }
    }
}
