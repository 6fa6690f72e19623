/*
 * Shows a searchable, filterable list of maintenance requests as a grid, or as cards on
 * extra-small screens, with toolbar actions to add, edit, delete, search and print. On
 * initialisation the search criteria get default values and the first query runs. The shared
 * Search object is written by the filter controls and read by every query. The grid and the tool
 * strip are captured as component references during rendering, so they can only be used once the
 * first render has finished. Toolbar clicks dispatch to navigation, deletion or a new query, and
 * each of these reads the focused grid row or the clicked card.
 */
using System.Threading.Tasks;
using System;
using Microsoft.AspNetCore.Components;
using WebCommon.Controls;
using Data.VO.Online;
using WebCommon.Base;
using Data.VO.Maintenance;
using FDM.Maintenance;
using Data.CommonMethods;
using Data.Localization;
using Microsoft.AspNetCore.Components.Web;
using Data.VO.Accounts;
using Data;
using DevExpress.Blazor;
using WebCommon.Extinctions;
using WebControls.Controls;
using WebControls.Controls.Card;
using WebControls.Controls.ToolStrip;
using WebControls.Controls.Grid;
using WebControls.Services;
using WebCommon.Services.Page;
using System.Collections.Generic;
using Data.VO.Accounts.Representative;
using Data.VO.RealEstate;
using WebCommon.Services;
using FDM;
using Data.VO.Commons;
using WebHelpers = WebControls.Services.WebHelper;
using WebMaintenance.Components.Pages;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.CSharp.RuntimeBinder;
using System.Runtime.CompilerServices;
using System.Collections;

namespace WebMaintenance.Components.Pages
{
    /// <summary>
    /// Registered under the maintenance-request menu route. The nested attribute below makes it
    /// render interactively on the server.
    /// </summary>
    [PageInfo(Data.VO.Online.WebMenuVO.PageRoutes.MaintenanceRequest)]
    [Route("/Maintenance/Requests/MaintenanceRequest")]
    [PageMaintenanceRequestList.ServerRenderMode]
    public class PageMaintenanceRequestList : PageBase
    {
        #region Properties
        /// <summary>
        /// Assigned only by the reference capture in BuildGrid. It stays null when the card view is
        /// rendered instead of the grid.
        /// </summary>
        DxGrid Grid { get; set; }
        /// <summary>
        /// Null until the first dgSearch succeeds. It is replaced on each search and feeds the
        /// grid, the card view and printing.
        /// </summary>
        IList<MaintenanceRequestVO> MaintenanceRequestList;
        /// <summary>
        /// Every data operation goes through this instance: searching, loading by id, deleting and
        /// fetching the default property id.
        /// </summary>
        MaintenanceRequestFDM _fdm = new MaintenanceRequestFDM();
        /// <summary>
        /// Holds the filter state shared with the tool strip and the search fields. Their change
        /// callbacks write into it, and dgSearch reads it.
        /// </summary>
        public MaintenanceRequestFDM.Search Search = new MaintenanceRequestFDM.Search();
        /// <summary>
        /// Code of the focused grid row. It is passed to the tool strip as its Code parameter and
        /// updated in Grid_FocusedRowChanged.
        /// </summary>
        string Code = "";
        #endregion

        #region Constructor
        public PageMaintenanceRequestList()
        {
            // FormID and PageName are set here, before the base class uses them during the
            // component lifecycle.
            this.FormID = "frmMaintenanceRequestList";
            this.PageName = nameof(PageMaintenanceRequestList);
        }
        #endregion

        #region Events
        protected override async Task OnInitializedAsync()
        {
            try
            {
                // The defaults must be set before the first query so that it runs with the date
                // window and customer restriction. If dgSearch ran first, it would query with an
                // empty Search.
                await beginEdit();
                await dgSearch();
                StateHasChanged();
            }
            catch (Exception ex)
            {
                // Waits 50 ms before showing an exception thrown by initialisation or the first
                // search.
                await Task.Delay(50);
                ShowException(ex);
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // ToolStripFilters is set by the reference capture in BuildRenderTree, so it is only
            // non-null after the first render. That is why the binding happens here and only once.
            // On an extra-small screen Grid is still null at this point, because only the card
            // view was rendered.
            if (firstRender)
            {
                ToolStripFilters.SetDataView(this, Grid);

                switch (CurrentOnlineUser.UserKind)
                {
                    case OnlineUserVO.OnlineUserKind.Customer:
                        // Customer users always get the Add button shown, whatever the tool strip
                        // would otherwise decide. The null-conditional call skips this if the
                        // strip has no Add button.
                        ToolStripFilters[ToolStrip.ToolStripButtonType.Add]?.ForceShow();
                        break;
                }
            }
        }

        private async Task beginEdit()
        {
            // The default window starts at midnight 13 months ago and ends at the end of today.
            // Both ends are computed from the local clock at page load.
            Search.From = DateTime.Now.Date.AddMonths(-13);
            Search.To = DateTime.Now.ToEndOfDay();
            switch (CurrentOnlineUser.UserKind)
            {
                case OnlineUserVO.OnlineUserKind.Customer:
                    // A customer user is locked to their own tenant, so their first search returns
                    // only their requests. The Customer selector still shows this value and can
                    // change it.
                    Search.Customer = CurrentOnlineUser.Tenant;
                    break;
            }
        }

        private void Grid_FocusedRowChanged(GridFocusedRowChangedEventArgs e)
        {
            try
            {
                // A negative index means no row is focused. In that case Code keeps its previous
                // value.
                if (Grid == null || Grid.GetFocusedRowIndex() < 0)
                    return;

                var model = Grid.GetDataItem(Grid.GetFocusedRowIndex()) as MaintenanceRequestVO;
                if (model == null)
                    return;

                // Any exception while reading the focused row is ignored, and Code then stays as
                // it was.
                Code = model.Code;
            }
            catch (Exception)
            {
            }
        }
        private void Grid_CustomizeElement(GridCustomizeElementEventArgs e)
        {
            // Only data rows are styled; headers, filter rows and other grid elements are left as
            // they are. A row whose item is flagged IsDeleted gets the deleted-row CSS class, so
            // deleted requests stay visible but marked.
            if (e.ElementType == GridElementType.DataRow)
            {
                var model = e.Grid.GetDataItem(e.VisibleIndex) as MaintenanceRequestVO;
                if (model != null && model.IsDeleted)
                {
                    e.CssClass = "deleted-gradient-row";
                }
            }
        }
        #endregion

        #region Methods

        private async Task dgSearch()
        {
            try
            {
                // ShowLoading wraps the query with a loading indicator through JS interop. If the
                // query fails, the previous list is kept and the exception is shown.
                MaintenanceRequestList = await _fdm.GetMaintenanceRequestsBy(Search).ShowLoading(JS);
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }
        private async Task Grid_RowDoubleClick(GridRowClickEventArgs e)
        {
            // A double click acts like pressing Edit. The click then comes back through
            // ToolStripButton_Click and reaches Edit().
            await ToolStripFilters[ToolStrip.ToolStripButtonType.Edit]?.PerformClick();
        }
        private async Task CardView_DetailsClick(MaintenanceRequestVO maintenanceRequest)
        {
            // On the card view, the card's details action is sent through the tool strip's Edit
            // button. Edit() then reads the clicked card with CardView.GetClickedItem.
            await ToolStripFilters[ToolStrip.ToolStripButtonType.Edit]?.CardClick();
        }
        private async Task ToolStripButton_Click(ToolStripButtonClickEventArgs e)
        {
            try
            {
                // Every toolbar action funnels through this switch. An exception in any branch is
                // shown to the user instead of escaping the event handler.
                switch (e.ButtonType)
                {
                    case ToolStrip.ToolStripButtonType.Add:
                        // A new request needs a starting property, so the default property id is
                        // fetched first and passed to the new-record route.
                        var propertyId = await _fdm.GetDefaultPropertyId();
                        NavigateToNew(Data.VO.Online.WebMenuVO.PageRoutes.MaintenanceRequest, propertyId);
                        break;
                    case ToolStrip.ToolStripButtonType.Edit:
                        await Edit();
                        break;
                    case ToolStrip.ToolStripButtonType.Delete:
                        await Delete();
                        break;
                    case ToolStrip.ToolStripButtonType.Search:
                        await dgSearch();
                        break;
                    case ToolStrip.ToolStripButtonType.Print:
                        // Print does not query again. It hands the tool strip the list already
                        // loaded, so the output matches the last search and not any filters
                        // changed since.
                        e.DataSource = MaintenanceRequestList;
                        break;
                }
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        private async Task Delete()
        {
            // Deletion works only from the grid's focused row. With no grid or no focused row
            // nothing happens.
            if (Grid == null || Grid.GetFocusedRowIndex() < 0)
                return;

            var maintenanceRequest = Grid.GetDataItem(Grid.GetFocusedRowIndex()) as MaintenanceRequestVO;
            if (maintenanceRequest == null)
                return;

            // Asks for confirmation and a reason, showing the request's code. A cancelled dialog
            // ends the method with nothing changed.
            var deleteResponse = await ShowDeleteResponse(maintenanceRequest.Code);
            if (!deleteResponse.IsConfirmed)
                return;

            // The full record is reloaded by id before deleting, instead of passing the grid's row
            // object. The reason entered in the dialog is then copied onto it.
            maintenanceRequest = await _fdm.GetMaintenanceRequestById(maintenanceRequest.Id);
            maintenanceRequest.DeletedReason = deleteResponse.Reason;
            var errorMsg = await _fdm.Delete(maintenanceRequest);
            // Shows the message returned by Delete, then searches again so the grid reflects the
            // change.
            ShowMessage(errorMsg, "Confirmation");

            await dgSearch();
        }

        private async Task Edit()
        {
            MaintenanceRequestVO? maintenanceRequest = null;

            // On extra-small screens the item comes from the last clicked card, otherwise from the
            // grid's focused row. If neither gives an item, nothing happens.
            if (IsXSmallScreen)
            {
                maintenanceRequest = CardView.GetClickedItem();
            }
            else if (Grid.GetFocusedRowIndex() >= 0)
                maintenanceRequest = Grid.GetDataItem(Grid.GetFocusedRowIndex()) as MaintenanceRequestVO;

            if (maintenanceRequest == null)
                return;

            // Opens the request's page with both the request id and its property id. This uses
            // MaintenanceRequestProperty, so that property must be set on the chosen item.
            NavigateTo(Data.VO.Online.WebMenuVO.PageRoutes.MaintenanceRequest, maintenanceRequest!.Id, maintenanceRequest.MaintenanceRequestProperty!.Id);
        }

        #endregion

        #region Layout

        /// <summary>
        /// Sequence numbers are fixed literals so the diff can match frames across renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, Resources.MaintenanceRequestList)));
            builder.CloseComponent();

            builder.OpenElement(3, "h3");
            builder.AddContent(4, Resources.MaintenanceRequestList);
            builder.CloseElement();

            // The tool strip carries the quick code search, the date range, the extra filters and
            // the toolbar buttons. Each value is bound two ways to Search through its Changed
            // callback. Edits only change Search; the list updates when the Search button runs
            // dgSearch.
            builder.OpenComponent<WebToolStripFilters>(5);
            builder.AddComponentParameter(6, "Mode", WebToolStripFilters.SearchCardMode.All);
            builder.AddComponentParameter(7, "ToolStripMode", WebToolStripFilters.ToolStripModes.Default);
            builder.AddComponentParameter(8, "OnButtonClick", EventCallback.Factory.Create<ToolStripButtonClickEventArgs>(this, ToolStripButton_Click));
            builder.AddComponentParameter(9, "Code", Code);
            builder.AddComponentParameter(10, "SearchText", Search.Code);
            builder.AddComponentParameter(11, "SearchTextChanged", EventCallback.Factory.Create<string>(this, value => Search.Code = value));
            builder.AddComponentParameter(12, "FromDate", Search.From);
            builder.AddComponentParameter(13, "FromDateChanged", EventCallback.Factory.Create<DateTime>(this, value => Search.From = value));
            builder.AddComponentParameter(14, "ToDate", Search.To);
            builder.AddComponentParameter(15, "ToDateChanged", EventCallback.Factory.Create<DateTime>(this, value => Search.To = value));
            builder.AddAttribute(16, "ExtraComponents", (RenderFragment)BuildSearchFilters);
            builder.AddComponentReferenceCapture(17, value => ToolStripFilters = (WebToolStripFilters)value);
            builder.CloseComponent();

            // Regions 18 and 19 give the card and grid subtrees their own sequence spaces.
            // Switching layout therefore replaces the subtree instead of mixing frames. The early
            // return means only one of the two is ever built.
            if (IsXSmallScreen)
            {
                builder.OpenRegion(18);
                BuildCardView(builder);
                builder.CloseRegion();
                return;
            }

            builder.OpenRegion(19);
            BuildGrid(builder);
            builder.CloseRegion();
        }

        /// <summary>
        /// Passed to the tool strip as its ExtraComponents fragment. It wraps the additional filter
        /// fields in a full-width form layout.
        /// </summary>
        private void BuildSearchFilters(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DxFormLayout>(0);
            builder.AddComponentParameter(1, "CssClass", "w-100");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)BuildSearchFields);
            builder.CloseComponent();
        }

        /// <summary>
        /// Each control shows one Search property and writes back through its ValueChanged or
        /// ModelChanged callback. The two combo boxes use nullable enums, so a null value leaves
        /// that criterion unset.
        /// </summary>
        private void BuildSearchFields(RenderTreeBuilder builder)
        {
            builder.OpenComponent<WebDxComboBox<MaintenanceContractVO.Statuses?>>(0);
            builder.AddComponentParameter(1, "LabelText", Resources.Status);
            builder.AddComponentParameter(2, "ColSpanMd", 3);
            builder.AddComponentParameter(3, "TextFieldName", "Name");
            builder.AddComponentParameter(4, "ValueFieldName", "Value");
            builder.AddComponentParameter(5, "Data", CommonMethod.GetEnumClassList<MaintenanceContractVO.Statuses>());
            builder.AddComponentParameter(6, "Value", Search.Status);
            builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<MaintenanceContractVO.Statuses?>(this, value => Search.Status = value));
            builder.CloseComponent();

            builder.OpenComponent<WebDxComboBox<MaintenanceRequestVO.Priorities?>>(8);
            builder.AddComponentParameter(9, "LabelText", Resources.Priority);
            builder.AddComponentParameter(10, "ColSpanMd", 3);
            builder.AddComponentParameter(11, "TextFieldName", "Name");
            builder.AddComponentParameter(12, "ValueFieldName", "Value");
            builder.AddComponentParameter(13, "Data", CommonMethod.GetEnumClassList<MaintenanceRequestVO.Priorities>());
            builder.AddComponentParameter(14, "Value", Search.Priority);
            builder.AddComponentParameter(15, "ValueChanged", EventCallback.Factory.Create<MaintenanceRequestVO.Priorities?>(this, value => Search.Priority = value));
            builder.CloseComponent();

            builder.OpenComponent<WebDxTextBox<int>>(16);
            builder.AddComponentParameter(17, "LabelText", Resources.FromCode);
            builder.AddComponentParameter(18, "ColSpanMd", 3);
            // FromCode and ToCode are plain ints, so an empty box binds as 0 and not as null.
            builder.AddComponentParameter(19, "Value", Search.FromCode);
            builder.AddComponentParameter(20, "ValueChanged", EventCallback.Factory.Create<int>(this, value => Search.FromCode = value));
            builder.CloseComponent();

            builder.OpenComponent<WebDxTextBox<int>>(21);
            builder.AddComponentParameter(22, "LabelText", Resources.ToCode);
            builder.AddComponentParameter(23, "ColSpanMd", 3);
            builder.AddComponentParameter(24, "Value", Search.ToCode);
            builder.AddComponentParameter(25, "ValueChanged", EventCallback.Factory.Create<int>(this, value => Search.ToCode = value));
            builder.CloseComponent();

            builder.OpenComponent<WebDxButtonSelect<CustomerSupplierVO>>(26);
            builder.AddComponentParameter(27, "LabelText", Resources.Customer);
            builder.AddComponentParameter(28, "SearchKind", SearchKinds.CustomerSupplier);
            builder.AddComponentParameter(29, "ColSpanMd", 4);
            builder.AddComponentParameter(30, "Model", Search.Customer);
            builder.AddComponentParameter(31, "ModelChanged", EventCallback.Factory.Create<CustomerSupplierVO>(this, value => Search.Customer = value));
            // Keeps a reference to the customer selector in TenantComponent, for use by code
            // outside this page.
            builder.AddComponentReferenceCapture(32, value => TenantComponent = (IWebDxButtonSelect)value);
            builder.CloseComponent();

            builder.OpenComponent<WebDxButtonSelect<RealEstateUnitVO>>(33);
            builder.AddComponentParameter(34, "LabelText", Resources.Unit);
            builder.AddComponentParameter(35, "SearchKind", SearchKinds.RealEstateUnitSub);
            builder.AddComponentParameter(36, "ColSpanMd", 4);
            builder.AddComponentParameter(37, "Model", Search.RealEstateUnit);
            builder.AddComponentParameter(38, "ModelChanged", EventCallback.Factory.Create<RealEstateUnitVO>(this, value => Search.RealEstateUnit = value));
            builder.CloseComponent();

            builder.OpenComponent<WebDxButtonSelect<CustomerSupplierVO>>(39);
            builder.AddComponentParameter(40, "LabelText", Resources.InsuranceCompany);
            builder.AddComponentParameter(41, "SearchKind", SearchKinds.CustomerSupplier);
            builder.AddComponentParameter(42, "ColSpanMd", 4);
            builder.AddComponentParameter(43, "Model", Search.InsuranceCompany);
            builder.AddComponentParameter(44, "ModelChanged", EventCallback.Factory.Create<CustomerSupplierVO>(this, value => Search.InsuranceCompany = value));
            builder.CloseComponent();

            builder.OpenComponent<WebDxButtonSelect<CustomerSupplierVO>>(45);
            builder.AddComponentParameter(46, "LabelText", Resources.MaintenanceCompany);
            builder.AddComponentParameter(47, "SearchKind", SearchKinds.CustomerSupplier);
            builder.AddComponentParameter(48, "ColSpanMd", 4);
            builder.AddComponentParameter(49, "Model", Search.MaintenanceCompany);
            builder.AddComponentParameter(50, "ModelChanged", EventCallback.Factory.Create<CustomerSupplierVO>(this, value => Search.MaintenanceCompany = value));
            builder.CloseComponent();

            builder.OpenComponent<WebDxButtonSelect<RepresentativeVO>>(51);
            builder.AddComponentParameter(52, "LabelText", Resources.Representative);
            builder.AddComponentParameter(53, "SearchKind", SearchKinds.Representative);
            builder.AddComponentParameter(54, "ColSpanMd", 4);
            builder.AddComponentParameter(55, "Model", Search.Representative);
            builder.AddComponentParameter(56, "ModelChanged", EventCallback.Factory.Create<RepresentativeVO>(this, value => Search.Representative = value));
            builder.CloseComponent();

            builder.OpenComponent<WebDxButtonSelect<MaintenanceModuleVO>>(57);
            builder.AddComponentParameter(58, "LabelText", Resources.MaintenanceElement);
            builder.AddComponentParameter(59, "SearchKind", SearchKinds.MaintenanceModule);
            builder.AddComponentParameter(60, "ColSpanMd", 4);
            builder.AddComponentParameter(61, "Model", Search.MaintenanceElement);
            builder.AddComponentParameter(62, "ModelChanged", EventCallback.Factory.Create<MaintenanceModuleVO>(this, value => Search.MaintenanceElement = value));
            builder.CloseComponent();

            builder.OpenComponent<WebDxButtonSelect<MaintenanceModuleVO>>(63);
            builder.AddComponentParameter(64, "LabelText", Resources.MaintenanceModel);
            builder.AddComponentParameter(65, "SearchKind", SearchKinds.MaintenanceModule);
            builder.AddComponentParameter(66, "ColSpanMd", 4);
            builder.AddComponentParameter(67, "Model", Search.MaintenanceModel);
            builder.AddComponentParameter(68, "ModelChanged", EventCallback.Factory.Create<MaintenanceModuleVO>(this, value => Search.MaintenanceModel = value));
            builder.CloseComponent();

            builder.OpenComponent<WebDxButtonSelect<MaintenanceRequestPropertyVO>>(69);
            builder.AddComponentParameter(70, "LabelText", Resources.Property);
            builder.AddComponentParameter(71, "SearchKind", SearchKinds.MaintenanceRequestProperty);
            builder.AddComponentParameter(72, "ColSpanMd", 4);
            builder.AddComponentParameter(73, "Model", Search.MaintenanceRequestProperty);
            builder.AddComponentParameter(74, "ModelChanged", EventCallback.Factory.Create<MaintenanceRequestPropertyVO>(this, value => Search.MaintenanceRequestProperty = value));
            builder.CloseComponent();
        }

        /// <summary>
        /// Used instead of the grid on extra-small screens. The captured CardView reference is what
        /// Edit reads the clicked item from.
        /// </summary>
        private void BuildCardView(RenderTreeBuilder builder)
        {
            builder.OpenComponent<WebCardView<MaintenanceRequestVO>>(0);
            builder.AddComponentParameter(1, "Data", MaintenanceRequestList);
            builder.AddComponentParameter(2, "OnDetailsClick", EventCallback.Factory.Create<MaintenanceRequestVO>(this, CardView_DetailsClick));
            builder.AddAttribute(3, "DataRowTemplate", (RenderFragment<WebCardViewContext>)CardDataRows);
            builder.AddAttribute(4, "BottomRowTemplate", (RenderFragment<WebCardViewContext>)CardBottomRow);
            builder.AddComponentReferenceCapture(5, value => CardView = (IWebCardView)value);
            builder.CloseComponent();
        }

        private RenderFragment CardDataRows(WebCardViewContext context) => builder =>
        {
            // The cast gives null for an item that is not a MaintenanceRequestVO. The
            // null-conditional accesses below then render empty values instead of throwing.
            var model = context.DataItem as MaintenanceRequestVO;

            builder.OpenComponent<DataRow>(0);
            builder.AddComponentParameter(1, "Caption", Resources.Code);
            builder.AddComponentParameter(2, "Value", model?.Code);
            builder.AddComponentParameter(3, "Icon", "fa-solid fa-code");
            builder.CloseComponent();

            builder.OpenComponent<DataRow>(4);
            builder.AddComponentParameter(5, "Caption", Resources.Customer);
            builder.AddComponentParameter(6, "Value", model?.Customer?.Name);
            builder.AddComponentParameter(7, "Icon", "fa-regular fa-user");
            builder.CloseComponent();

            builder.OpenComponent<DataRow>(8);
            builder.AddComponentParameter(9, "Caption", Resources.Unit);
            builder.AddComponentParameter(10, "Value", model?.RealEstateUnit?.Name);
            builder.AddComponentParameter(11, "Icon", "fa-regular fa-calendar");
            builder.CloseComponent();

            builder.OpenComponent<DataRow>(12);
            builder.AddComponentParameter(13, "Caption", Resources.MaintenanceElement);
            builder.AddComponentParameter(14, "Value", model?.MaintenanceElement?.Name);
            builder.AddComponentParameter(15, "Icon", "fa-solid fa-wrench");
            builder.CloseComponent();
        };

        /// <summary>
        /// Shows the status and priority descriptions as two status badges at the bottom of each
        /// card.
        /// </summary>
        private RenderFragment CardBottomRow(WebCardViewContext context) => builder =>
        {
            var model = context.DataItem as MaintenanceRequestVO;

            builder.OpenComponent<Status>(0);
            builder.AddComponentParameter(1, "Caption", model?.StatusDescription);
            builder.CloseComponent();

            builder.OpenComponent<Status>(2);
            builder.AddComponentParameter(3, "Caption", model?.PriorityDescription);
            builder.CloseComponent();
        };

        private void BuildGrid(RenderTreeBuilder builder)
        {
            // Focused rows must be enabled, because Edit, Delete and the Code field all depend on
            // the focused row index. Virtual scrolling renders only the visible rows of the full
            // list.
            builder.OpenComponent<DxGrid>(0);
            builder.AddComponentParameter(1, "Data", MaintenanceRequestList);
            builder.AddComponentParameter(2, "FocusedRowEnabled", true);
            builder.AddComponentParameter(3, "TextWrapEnabled", false);
            builder.AddComponentParameter(4, "VirtualScrollingEnabled", true);
            builder.AddComponentParameter(5, "ShowFilterRow", true);
            builder.AddComponentParameter(6, "HighlightRowOnHover", true);
            builder.AddComponentParameter(7, "ShowSearchBox", true);
            builder.AddComponentParameter(8, "ColumnResizeMode", GridColumnResizeMode.ColumnsContainer);
            builder.AddComponentParameter(9, "RowDoubleClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, Grid_RowDoubleClick));
            // CustomizeElement is passed as a plain Action, not an EventCallback, so styling a row
            // does not trigger a re-render of this page.
            builder.AddComponentParameter(10, "CustomizeElement", new Action<GridCustomizeElementEventArgs>(Grid_CustomizeElement));
            builder.AddComponentParameter(11, "FocusedRowChanged", EventCallback.Factory.Create<GridFocusedRowChangedEventArgs>(this, Grid_FocusedRowChanged));
            builder.AddAttribute(12, "Columns", (RenderFragment)BuildGridColumns);
            builder.AddComponentReferenceCapture(13, value => Grid = (DxGrid)value);
            builder.CloseComponent();
        }

        private void BuildGridColumns(RenderTreeBuilder builder)
        {
            // The ViewColumn comes first, so it sits before the data columns.
            builder.OpenComponent<ViewColumn>(0);
            builder.CloseComponent();

            AddGridColumn(builder, 1, "Code", Resources.Code);
            AddGridColumn(builder, 2, "RequestDate", Resources.RequestDate, WebHelper.FormatDate);
            // Dotted field names read nested objects, such as the customer's name and contact
            // details, straight from each request.
            AddGridColumn(builder, 3, "Customer.Name", Resources.Customer);
            AddGridColumn(builder, 4, "Customer.CellPhone", Resources.CellPhone);
            AddGridColumn(builder, 5, "Customer.Email", Resources.Email);
            AddGridColumn(builder, 6, "MaintenanceElement.Name", Resources.MaintenanceElement);
            AddGridColumn(builder, 7, "RealEstateUnit.Name", Resources.Unit);
            AddGridColumn(builder, 8, "StatusDescription", Resources.Status);
            AddGridColumn(builder, 9, "PriorityDescription", Resources.Priority);
            AddGridColumn(builder, 10, "MaintenanceModel.Name", Resources.Model);
        }

        private static void AddGridColumn(RenderTreeBuilder builder, int sequence, string fieldName, string caption, string? displayFormat = null)
        {
            // Wrapping each column in a region keyed by its sequence lets the inner numbering
            // restart at 0 for every column. The optional DisplayFormat frame at 3 can then appear
            // or not without shifting any other column's frames.
            builder.OpenRegion(sequence);
            builder.OpenComponent<DxGridDataColumn>(0);
            builder.AddComponentParameter(1, "FieldName", fieldName);
            builder.AddComponentParameter(2, "Caption", caption);
            if (displayFormat != null)
                builder.AddComponentParameter(3, "DisplayFormat", displayFormat);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private sealed class ServerRenderModeAttribute : RenderModeAttribute
        {
            /// <summary>
            /// The false argument turns off prerendering, so the page renders only once the
            /// interactive server circuit is running.
            /// </summary>
            public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
        }

        #endregion
    }
}
