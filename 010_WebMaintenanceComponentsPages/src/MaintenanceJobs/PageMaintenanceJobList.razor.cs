/*
 * Lists maintenance jobs on a Blazor page whose whole UI is built in C# render-tree code. On
 * initialization it sets a default date window and loads jobs through MaintenanceJobFDM into
 * MaintenanceJobList, which the grid, the card view and the footer totals all read. Extra-small
 * screens get a card view; other screens get a DevExpress grid with a filter row and summed
 * footers. Toolstrip buttons go through ToolStrip_ButtonClick to new, edit, delete and search, and
 * grid double-clicks and card detail clicks are forwarded to the toolstrip's Edit button, so every
 * edit takes the same path. Component references are captured only while rendering, so the
 * toolstrip is tied to the grid after the first render.
 */
using Data;
using Data.CommonMethods;
using Data.Localization;
using Data.VO.Accounts;
using Data.VO.Accounts.Representative;
using Data.VO.Commons;
using Data.VO.Maintenance;
using static Data.VO.Online.WebMenuVO;
using Data.VO.RealEstate;
using DevExpress.Blazor;
using FDM.Maintenance;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using WebCommon.Base;
using WebCommon.Controls;
using WebCommon.Extinctions;
using WebCommon.Services.Page;
using WebControls.Controls;
using WebControls.Controls.Card;
using WebControls.Controls.Grid;
using WebControls.Controls.ToolStrip;
using WebControls.Services;

namespace WebMaintenance.Components.Pages.MaintenanceJobs
{
    /// <summary>
    /// The render mode comes from the nested ServerRenderModeAttribute at the end of the class, not
    /// from a built-in attribute.
    /// </summary>
    [PageInfo(PageRoutes.MaintenanceJob)]
    [Route("/Maintenance/Jobs/MaintenanceJob")]
    [PageMaintenanceJobList.ServerRenderMode]
    public class PageMaintenanceJobList : PageBase
    {
        /// <summary>
        /// Assigned by the reference capture in BuildRenderTree, and only when the grid branch
        /// renders, so it is null before the first render.
        /// </summary>
        DxGrid Grid;
        /// <summary>
        /// Shared source for the grid, the card view and the footer sums. Each search replaces the
        /// whole list rather than changing it in place, and the empty starting list makes the first
        /// render show no rows and zero totals.
        /// </summary>
        IList<MaintenanceJobVO> MaintenanceJobList = new List<MaintenanceJobVO>();
        /// <summary>
        /// Filter values that the search inputs change through two-way binding; the query sends
        /// whatever it holds when the search runs.
        /// </summary>
        MaintenanceJobFDM.Search Search = new MaintenanceJobFDM.Search();
        /// <summary>
        /// Data access used to load jobs, delete a job and get the default property id for new
        /// jobs.
        /// </summary>
        MaintenanceJobFDM _fdm = new MaintenanceJobFDM();
        public PageMaintenanceJobList()
        {
            FormID = "frmMaintenanceJobs";
        }
        /// <summary>
        /// Defaults must be set before the first search so that the initial query uses the
        /// three-month window. Any exception is shown to the user and not rethrown, so the page
        /// still renders.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                await InitializeSearch();

                await dgSearch();
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }
        /// <summary>
        /// ToolStripFilters and Grid only get values once the render tree has been built, so the
        /// toolstrip is bound on the first render and not during initialization. On extra-small
        /// screens the grid is not rendered, so this passes whatever Grid holds.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                ToolStripFilters.SetDataView(this, Grid);
            }
        }
        /// <summary>
        /// From is midnight three calendar months before today; AddMonths clamps the day, so on the
        /// 31st it becomes the 30th when that earlier month has only 30 days. To is the end of
        /// today through ToEndOfDay. Status and Priority are cleared to null. The method awaits
        /// nothing and finishes synchronously.
        /// </summary>
        async Task InitializeSearch()
        {
            Search.From = DateTime.Now.Date.AddMonths(-3);
            Search.To = DateTime.Now.ToEndOfDay();
            Search.Status = null;
            Search.Priority = null;
        }
        /// <summary>
        /// The list is replaced only if the query completes. If it throws, the assignment never
        /// happens, the old rows stay, and the error is shown. Columns are auto-fitted after new
        /// data arrives.
        /// </summary>
        async Task dgSearch()
        {
            try
            {
                MaintenanceJobList =
                    await _fdm.GetMaintenanceJobsBy(Search)
                    .ShowProcessing(this);

                Grid.AutoFitColumnWithRefresh(this);
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }
        /// <summary>
        /// Button types not listed here do nothing. Search reruns the query with the current filter
        /// values bound from the toolstrip and the extra search fields.
        /// </summary>
        async Task ToolStrip_ButtonClick(ToolStripButtonClickEventArgs e)
        {
            try
            {
                switch (e.ButtonType)
                {

                    case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.New:
                        {
                            // A new job needs a property, so the default property id is fetched
                            // first and passed to the new-item route.
                            var id = await _fdm.GetDefaultPropertyId();
                            NavigateToNew(PageRoutes.MaintenanceJob, id);
                        }
                        break;

                    case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Edit:
                        await Edit();
                        break;

                    case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Delete:
                        await Delete();
                        break;

                    case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Search:
                        await dgSearch();
                        break;

                }
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }
        /// <summary>
        /// A double-click is turned into a click on the toolstrip's Edit button, so it follows the
        /// same ToolStrip_ButtonClick to Edit path as the button itself.
        /// </summary>
        async Task Grid_RowDoubleClick(GridRowClickEventArgs e)
        {
            await ToolStripFilters[WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Edit]?.PerformClick();
        }
        /// <summary>
        /// The card's details click goes through the toolstrip's Edit button as well; Edit then
        /// reads the clicked card on extra-small screens.
        /// </summary>
        async Task CardView_DetailsClick(MaintenanceJobVO maintenanceJob)
        {
            await ToolStripFilters[WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Edit]?.CardClick();
        }
        /// <summary>
        /// The job is chosen by layout. Extra-small screens use the last clicked card; other
        /// screens use the grid's focused row, where a negative index means no row is focused.
        /// Navigation passes both the job id and its property id.
        /// </summary>
        async Task Edit()
        {
            MaintenanceJobVO maintenanceJob = null;

            if (IsXSmallScreen)
            {
                maintenanceJob = CardView.GetClickedItem();
            }
            else
            {
                if (Grid.GetFocusedRowIndex() < 0) return;

                maintenanceJob = (Grid.GetDataItem(Grid.GetFocusedRowIndex()) as MaintenanceJobVO);
            }

            if (maintenanceJob == null) return;

            NavigateTo(PageRoutes.MaintenanceJob, maintenanceJob.Id, maintenanceJob.MaintenanceJobProperty.Id);
        }
        /// <summary>
        /// Works only from the grid's focused row, with no card-view branch. The message box shows
        /// the string returned by the delete call. The list is not reloaded here, so the rows stay
        /// as they are until the next search.
        /// </summary>
        async Task Delete()
        {
            if (Grid == null || Grid.GetFocusedRowIndex() < 0) return;

            var MaintenanceJob = (Grid.GetDataItem(Grid.GetFocusedRowIndex()) as MaintenanceJobVO);

            if (MaintenanceJob == null) return;

            string result =
                   await
                   _fdm.Delete(MaintenanceJob)
                   .ShowLoading(JS);

            ShowMessage(result, "Confirmation");
        }
        /// <summary>
        /// Sequence numbers are fixed literals so the diff stays stable between renders. The gaps
        /// after 8, 10 and 12 are there because each AddBoundParameter call uses two numbers, the
        /// value and its Changed callback.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, Resources.MaintenanceJobList)));
            builder.CloseComponent();

            builder.OpenElement(2, "h3");
            builder.AddContent(3, Resources.MaintenanceJobList);
            builder.CloseElement();

            builder.OpenComponent<WebToolStripFilters>(4);
            builder.AddComponentParameter(5, "ToolStripMode", WebToolStripFilters.ToolStripModes.Search);
            builder.AddComponentParameter(6, "Mode", WebToolStripFilters.SearchCardMode.Full);
            builder.AddComponentParameter(7, "OnButtonClick", EventCallback.Factory.Create<ToolStripButtonClickEventArgs>(this, ToolStrip_ButtonClick));
            // Each bound pair does the same job as @bind-SearchText and its siblings: the value is
            // sent down, and the Changed callback writes edits back into Search.
            AddBoundParameter(builder, 8, "SearchText", Search.Code, value => Search.Code = value);
            AddBoundParameter(builder, 10, "FromDate", Search.From, value => Search.From = value);
            AddBoundParameter(builder, 12, "ToDate", Search.To, value => Search.To = value);
            // The extra search fields render inside the toolstrip's search card through this
            // fragment.
            builder.AddAttribute(14, "ExtraComponents", (RenderFragment)BuildSearchLayout);
            builder.AddComponentReferenceCapture(15, value => ToolStripFilters = (WebToolStripFilters)value);
            builder.CloseComponent();

            if (IsXSmallScreen)
            {
                builder.OpenComponent<WebCardView<MaintenanceJobVO>>(16);
                builder.AddComponentParameter(17, "Data", MaintenanceJobList);
                builder.AddComponentParameter(18, "OnDetailsClick", EventCallback.Factory.Create<MaintenanceJobVO>(this, CardView_DetailsClick));
                // Each card template has its own builder, so its sequence numbers start again at
                // 0. Customer, unit and element are read with null-conditionals, so a missing
                // relation shows an empty value, while Code is read directly.
                builder.AddAttribute(19, "DataRowTemplate", (RenderFragment<WebCardViewContext>)(context => card =>
                {
                    var maintenanceJob = context.DataItem as MaintenanceJobVO;
                    AddDataRow(card, 0, "Code", maintenanceJob.Code, "fa-solid fa-code");
                    AddDataRow(card, 10, "Customer", maintenanceJob.Customer?.Name, "fa-regular fa-user");
                    AddDataRow(card, 20, "UnitName", maintenanceJob.RealEstateUnit?.Name, "fa-regular fa-calendar");
                    AddDataRow(card, 30, "Amount", maintenanceJob.MaintenanceElement?.Name, "fa-solid fa-money-check-dollar");
                }));
                // Two Status badges sit at the bottom of each card, one for the status text and
                // one for the priority text.
                builder.AddAttribute(20, "BottomRowTemplate", (RenderFragment<WebCardViewContext>)(context => card =>
                {
                    var maintenanceJob = context.DataItem as MaintenanceJobVO;

                    card.OpenComponent<Status>(0);
                    card.AddComponentParameter(1, "Caption", maintenanceJob?.StatusDescription);
                    card.CloseComponent();

                    card.OpenComponent<Status>(2);
                    card.AddComponentParameter(3, "Caption", maintenanceJob?.PriorityDescription);
                    card.CloseComponent();
                }));
                builder.AddComponentReferenceCapture(21, value => CardView = (IWebCardView)value);
                builder.CloseComponent();
            }
            else
            {
                // The focused row is what Edit and Delete read, so FocusedRowEnabled must stay on
                // for those buttons to find a job.
                builder.OpenComponent<DxGrid>(22);
                builder.AddComponentParameter(23, "Data", MaintenanceJobList);
                builder.AddComponentParameter(24, "CssClass", "w-100");
                builder.AddComponentParameter(25, "ColumnResizeMode", GridColumnResizeMode.ColumnsContainer);
                builder.AddComponentParameter(26, "ShowFilterRow", true);
                builder.AddComponentParameter(27, "AllowSelectRowByClick", true);
                builder.AddComponentParameter(28, "FocusedRowEnabled", true);
                builder.AddComponentParameter(29, "RowDoubleClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, Grid_RowDoubleClick));
                builder.AddAttribute(30, "Columns", (RenderFragment)BuildColumns);
                builder.AddComponentReferenceCapture(31, value => Grid = (DxGrid)value);
                builder.CloseComponent();
            }
        }
        /// <summary>
        /// Wraps the search fields in a form layout so their ColSpanMd values decide the column
        /// widths.
        /// </summary>
        void BuildSearchLayout(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DxFormLayout>(0);
            builder.AddComponentParameter(1, "CssClass", "w-100");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)BuildSearchFields);
            builder.CloseComponent();
        }
        /// <summary>
        /// Sequences go up in steps of 10 because each helper uses several numbers after its base,
        /// up to base plus 6 for a combo box. The number range fields span 3 columns and the rest
        /// span 6. The priority choices come from MaintenanceRequestVO.Priorities, while status
        /// uses MaintenanceJobVO.Statuses.
        /// </summary>
        void BuildSearchFields(RenderTreeBuilder builder)
        {
            AddTextBox(builder, 0, "FromNumber", 3, Search.FromCode, value => Search.FromCode = value);
            AddTextBox(builder, 10, "ToNumber", 3, Search.ToCode, value => Search.ToCode = value);

            AddButtonSelect(builder, 20, "Customer", SearchKinds.CustomerSupplier, Search.Customer, value => Search.Customer = value);
            AddButtonSelect(builder, 30, "RealEstateUnit", SearchKinds.RealEstateUnitSub, Search.RealEstateUnit, value => Search.RealEstateUnit = value);
            AddButtonSelect(builder, 40, "Branch", SearchKinds.branch, Search.Branch, value => Search.Branch = value);
            AddButtonSelect(builder, 50, "Representative", SearchKinds.Representative, Search.Representative, value => Search.Representative = value);

            AddComboBox(builder, 60, "Status", CommonMethod.GetEnumClassList<MaintenanceJobVO.Statuses>(), Search.Status, value => Search.Status = value);
            AddComboBox(builder, 70, "Priority", CommonMethod.GetEnumClassList<MaintenanceRequestVO.Priorities>(), Search.Priority, value => Search.Priority = value);

            AddTextBox(builder, 80, "Note", 6, Search.Note, value => Search.Note = value);
        }
        /// <summary>
        /// The unnamed ViewColumn comes first. Data columns step by 10 because AddColumn can use
        /// its base plus up to 5. The Code footer shows the row count of the whole loaded list.
        /// </summary>
        void BuildColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ViewColumn>(0);
            builder.CloseComponent();

            AddColumn(builder, 10, "Code", "Code", footer: context => footer =>
            {
                footer.AddContent(0, ColumnCaption("Count"));
                footer.AddContent(1, ": ");
                footer.AddContent(2, MaintenanceJobList.Count);
            });
            AddColumn(builder, 20, "Number", "Number");
            AddColumn(builder, 30, "PriorityDescription", "Priority");
            AddColumn(builder, 40, "StatusDescription", "Status");
            AddColumn(builder, 50, "Customer.Name", "Customer");
            AddColumn(builder, 60, "Customer.CellPhone", "CellPhone", visible: false);
            AddColumn(builder, 70, "RealEstateUnit.Name", "UnitName");
            AddColumn(builder, 80, "MaintenanceElement.Name", "MaintenanceElement");
            AddColumn(builder, 90, "MaintenanceModel.Name", "Model");
            AddColumn(builder, 100, "ReceivedDate", "ReceivedDate", WebHelper.FormatDate);
            AddColumn(builder, 110, "SpecialNumber", "SpecialNumber");
            AddColumn(builder, 120, "ItemColor.Name", "ItemColorName");
            AddColumn(builder, 130, "ItemSize.Name", "ItemSizeName");
            AddColumn(builder, 140, "SerialNumber", "SerialNumber");
            AddColumn(builder, 150, "TotalNet", "TotalNetCaption", WebHelper.FractionDigitHideZeroShowNegative, footer: TotalFooter(x => x.TotalNet));
            AddColumn(builder, 160, "TotalNetInvoiced", "TotalNetInvoiced", WebHelper.FractionDigitHideZeroShowNegative, footer: TotalFooter(x => x.TotalNetInvoiced));
            AddColumn(builder, 170, "TotalNetNotInvoiced", "TotalNetNotInvoiced", WebHelper.FractionDigitHideZeroShowNegative, footer: TotalFooter(x => x.TotalNetNotInvoiced));
            AddColumn(builder, 180, "TotalReceipt", "AmountPaidCaption", WebHelper.FractionDigitHideZeroShowNegative, footer: TotalFooter(x => x.TotalReceipt));
            AddColumn(builder, 190, "TotalBalance", "BalanceCaption", WebHelper.FractionDigitHideZeroShowNegative, footer: TotalFooter(x => x.TotalBalance));
            AddColumn(builder, 200, "TotalInvoiceBalance", "TotalInvoiceBalance", WebHelper.FractionDigitHideZeroShowNegative, footer: TotalFooter(x => x.TotalInvoiceBalance));
            AddColumn(builder, 210, "DeletedReason", "DeletedReason");
            AddColumn(builder, 220, "Note", "Note");
            AddColumn(builder, 230, "CheckingNote", "CheckingNote");
            AddColumn(builder, 240, "DeliveryNote", "DeliveryNote");
            AddColumn(builder, 250, "DeliveryDate", "DeliveryDate", WebHelper.FormatDate, visible: false);
        }
        /// <summary>
        /// Grid captions are looked up with WebHelper.TranslationGridColumn in front of the key,
        /// unlike the form captions, which use the bare key.
        /// </summary>
        string ColumnCaption(string key) => LabelCollection[WebHelper.TranslationGridColumn + key];
        /// <summary>
        /// Uses sequence and sequence + 1, so callers must leave a gap of two. The setter is
        /// wrapped in an EventCallback bound to this component, so calling it also re-renders the
        /// page.
        /// </summary>
        void AddBoundParameter<T>(RenderTreeBuilder builder, int sequence, string name, T value, Action<T> setter)
        {
            builder.AddComponentParameter(sequence, name, value);
            builder.AddComponentParameter(sequence + 1, name + "Changed", EventCallback.Factory.Create<T>(this, setter));
        }
        /// <summary>
        /// Uses the numbers from its base up to base + 4, with the caption looked up from the bare
        /// key.
        /// </summary>
        void AddTextBox<T>(RenderTreeBuilder builder, int sequence, string captionKey, int colSpan, T value, Action<T> setter)
        {
            builder.OpenComponent<WebDxTextBox<T>>(sequence);
            builder.AddComponentParameter(sequence + 1, "Caption", LabelCollection[captionKey]);
            builder.AddComponentParameter(sequence + 2, "ColSpanMd", colSpan);
            AddBoundParameter(builder, sequence + 3, "Value", value, setter);
            builder.CloseComponent();
        }
        /// <summary>
        /// Restricted to AppBaseEntity types with a parameterless constructor. It uses its base up
        /// to base + 5, and the SearchKind decides which lookup the button opens.
        /// </summary>
        void AddButtonSelect<T>(RenderTreeBuilder builder, int sequence, string captionKey, SearchKinds searchKind, T value, Action<T> setter) where T : AppBaseEntity, new()
        {
            builder.OpenComponent<WebDxButtonSelect<T>>(sequence);
            builder.AddComponentParameter(sequence + 1, "LabelText", LabelCollection[captionKey]);
            builder.AddComponentParameter(sequence + 2, "SearchKind", searchKind);
            builder.AddComponentParameter(sequence + 3, "ColSpanMd", 6);
            AddBoundParameter(builder, sequence + 4, "Model", value, setter);
            builder.CloseComponent();
        }
        /// <summary>
        /// The data is shown through its Value property via TextFieldName. This helper uses its
        /// base up to base + 6, which is the most of any helper here.
        /// </summary>
        void AddComboBox<T>(RenderTreeBuilder builder, int sequence, string captionKey, object data, T value, Action<T> setter)
        {
            builder.OpenComponent<WebDxComboBox<T>>(sequence);
            builder.AddComponentParameter(sequence + 1, "Caption", LabelCollection[captionKey]);
            builder.AddComponentParameter(sequence + 2, "TextFieldName", "Value");
            builder.AddComponentParameter(sequence + 3, "Data", data);
            builder.AddComponentParameter(sequence + 4, "ColSpanMd", 6);
            AddBoundParameter(builder, sequence + 5, "Value", value, setter);
            builder.CloseComponent();
        }
        /// <summary>
        /// A caption, value and icon row on a card; the caption uses the grid-column key prefix.
        /// </summary>
        void AddDataRow(RenderTreeBuilder builder, int sequence, string captionKey, string value, string icon)
        {
            builder.OpenComponent<DataRow>(sequence);
            builder.AddComponentParameter(sequence + 1, "Caption", ColumnCaption(captionKey));
            builder.AddComponentParameter(sequence + 2, "Value", value);
            builder.AddComponentParameter(sequence + 3, "Icon", icon);
            builder.CloseComponent();
        }
        /// <summary>
        /// Optional parameters are only emitted when they are set. Skipped sequence numbers are
        /// fine because each one stays tied to the same source position on every render.
        /// </summary>
        void AddColumn(RenderTreeBuilder builder, int sequence, string fieldName, string captionKey,
            string displayFormat = null, bool visible = true, RenderFragment<GridColumnFooterTemplateContext> footer = null)
        {
            builder.OpenComponent<DxGridDataColumn>(sequence);
            builder.AddComponentParameter(sequence + 1, "FieldName", fieldName);
            builder.AddComponentParameter(sequence + 2, "Caption", ColumnCaption(captionKey));
            if (displayFormat != null)
                builder.AddComponentParameter(sequence + 3, "DisplayFormat", displayFormat);
            if (!visible)
                builder.AddComponentParameter(sequence + 4, "Visible", false);
            if (footer != null)
                builder.AddAttribute(sequence + 5, "FooterTemplate", footer);
            builder.CloseComponent();
        }
        /// <summary>
        /// Sums the whole loaded list on each render, not just the rows left by the grid's filter
        /// row. For example, TotalNet values 10, 20.5 and -5 give 25.5, and an empty list gives 0.
        /// Zero is still shown here, unlike the cell format.
        /// </summary>
        RenderFragment<GridColumnFooterTemplateContext> TotalFooter(Func<MaintenanceJobVO, decimal> selector)
        {
            return context => footer =>
                footer.AddContent(0, MaintenanceJobList.Sum(selector).ToString(WebHelper.FractionDigitShowZeroShowNegative));
        }
        /// <summary>
        /// Passing false turns off prerendering, so the page runs only as interactive server
        /// rendering and initialization does not run a second time during a prerender pass.
        /// </summary>
        sealed class ServerRenderModeAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
        }
    }
}
