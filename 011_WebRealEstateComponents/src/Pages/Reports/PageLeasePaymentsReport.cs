/*
 * Blazor page that loads lease payment vouchers through a voucher data manager and shows them in a
 * DevExpress pivot table above a filter tool strip. The shared `Search` object holds every filter:
 * its date range defaults to the past year, and tool strip fields and extra search controls write
 * back into it through two-way callbacks. `dgSearch` copies the selected real estate into
 * `Search.ParentId`, fetches `VoucherList` and re-renders, which the pivot picks up as its `Data`.
 * The markup is built by hand in `BuildRenderTree`. Helper methods wrap each control in its own
 * region so that their sequence numbers can repeat safely.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Data.Localization;
using Data.VO.Commons;
using DevExpress.Blazor.PivotTable;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using WebCommon.Controls;
using WebCommon.Extinctions;
using WebControls.Controls;
using WebControls.Controls.ToolStrip;

namespace WebRealEstate.Components.Pages.Reports
{
    /// <summary>
    /// The nested `ServerRenderMode` attribute makes this page interactive on the server without
    /// prerendering.
    /// </summary>
    [WebCommon.Services.Page.PageInfo(Data.VO.Online.WebMenuVO.PageRoutes.LeasePaymentsReport)]
    [Route("/RealEstate/Reports/LeasePaymentsReport")]
    [PageLeasePaymentsReport.ServerRenderMode]
    public class PageLeasePaymentsReport : WebCommon.Base.PageBase
    {
        /// <summary>
        /// Filter state shared by the tool strip, the extra search controls and `dgSearch`; the
        /// callbacks in the render methods change it in place.
        /// </summary>
        FDM.RealEstate.LeaseFDM.Search Search = new FDM.RealEstate.LeaseFDM.Search();
        FDM.Accounts.VoucherFDM _fdm = new FDM.Accounts.VoucherFDM();
        private IList<Data.VO.Accounts.VoucherVO> VoucherList { get; set; } = new List<Data.VO.Accounts.VoucherVO>();
        /// <summary>
        /// The chosen real estate is kept outside `Search`, and only its Id reaches the query, as
        /// `ParentId`, when `dgSearch` runs.
        /// </summary>
        private Data.VO.RealEstate.RealEstateVO RealEstate { get; set; }
        /// <summary>
        /// Two-way bound to the tool strip through `MainSearchCardVisible` and
        /// `MainSearchCardVisibleChanged`, so the card's open or closed state lasts across
        /// re-renders.
        /// </summary>
        private bool MainSearchCardVisible;

        /// <summary>
        /// Filled by reference capture in `BuildRenderTree`, so it is null until the first render
        /// has finished.
        /// </summary>
        DevExpress.Blazor.PivotTable.DxPivotTable Pivot { get; set; }

        public PageLeasePaymentsReport() : base()
        {
            FormID = "frmLeaseVoucherReport";
        }

        protected override async Task OnInitializedAsync()
        {
            try
            {
                // The default range must be set before the first query, or `dgSearch` would run
                // with the search's initial dates.
                await InitializeSearch();
                await dgSearch();
                StateHasChanged();
            }
            catch (Exception e)
            {
                // Errors are shown to the user instead of thrown, so a failed load still leaves
                // the page rendered. `dgSearch` catches its own errors, so this mainly covers
                // `InitializeSearch`.
                ShowException(e, "Error");
            }
        }

        private async Task InitializeSearch()
        {
            // Starts at midnight one year back from today. `To` goes through `ToEndOfDay` with the
            // current time, so vouchers dated later today can still be included.
            Search.From = DateTime.Now.Date.AddYears(-1);
            Search.To = Data.CommonMethods.TypeExtenions.ToEndOfDay(DateTime.Now);
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            // Both `Pivot` and `ToolStripFilters` are set by reference captures during rendering.
            // They can only be linked after the first render, and linking once is enough.
            if (firstRender)
            {
                ToolStripFilters.SetDataView(this, Pivot);
            }
        }

        private async Task dgSearch()
        {
            try
            {
                // With no real estate selected, `Guid.Empty` is sent as the parent filter rather
                // than null.
                Search.ParentId = RealEstate?.Id ?? Guid.Empty;
                // Replaces the whole list; the pivot receives the new instance as `Data` on the
                // re-render that follows.
                VoucherList = await _fdm.GetLeaseVouvherReportBy(Search).ShowLoading(JS);
                StateHasChanged();
            }
            catch (Exception e)
            {
                ShowException(e, "Error");
            }
        }

        protected async Task ToolStrip_ButtonClick(ToolStripButtonClickEventArgs e)
        {
            switch (e.ButtonType)
            {
                // Filtering re-runs the query with whatever is in `Search` at that moment,
                // including edits not yet applied.
                case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Filtering:
                    await dgSearch();
                    break;
                case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Excel:
                    // Excel export takes the list as last loaded, not a fresh query, so it matches
                    // the pivot on screen even if filters were edited since.
                    e.DataSource = VoucherList;
                    break;
                default:
                    break;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers here are fixed literals so Blazor's diffing can match frames
            // between renders. They must stay unique and in increasing order within this method.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, Resources.LeasePaymentsReport)));
            builder.CloseComponent();

            builder.OpenElement(3, "h3");
            builder.AddContent(4, Resources.LeasePaymentsReport);
            builder.CloseElement();

            builder.OpenComponent<WebToolStripFilters>(5);
            // Each value parameter is paired with its `Changed` callback. The callbacks use `this`
            // as receiver, so the page re-renders after the tool strip writes a new value into
            // `Search`.
            builder.AddComponentParameter(6, "Mode", WebToolStripFilters.SearchCardMode.WithCaption);
            builder.AddComponentParameter(7, "ToolStripMode", WebToolStripFilters.ToolStripModes.ExcelOnly);
            builder.AddComponentParameter(8, "OnButtonClick", EventCallback.Factory.Create<ToolStripButtonClickEventArgs>(this, ToolStrip_ButtonClick));
            builder.AddComponentParameter(9, "MainSearchCardVisible", MainSearchCardVisible);
            builder.AddComponentParameter(10, "MainSearchCardVisibleChanged", EventCallback.Factory.Create<bool>(this, value => MainSearchCardVisible = value));
            builder.AddComponentParameter(11, "SearchText", Search.Code);
            builder.AddComponentParameter(12, "SearchTextChanged", EventCallback.Factory.Create<string>(this, value => Search.Code = value));
            builder.AddComponentParameter(13, "FromDate", Search.From);
            builder.AddComponentParameter(14, "FromDateChanged", EventCallback.Factory.Create<DateTime>(this, value => Search.From = value));
            builder.AddComponentParameter(15, "ToDate", Search.To);
            builder.AddComponentParameter(16, "ToDateChanged", EventCallback.Factory.Create<DateTime>(this, value => Search.To = value));
            // Extra search controls are passed as a render fragment and drawn inside the tool
            // strip's search card.
            builder.AddAttribute(17, "ExtraComponents", (RenderFragment)BuildExtraComponents);
            builder.AddComponentReferenceCapture(18, value => ToolStripFilters = (WebToolStripFilters)value);
            builder.CloseComponent();

            builder.OpenComponent<DxPivotTable>(19);
            // The pivot re-reads `VoucherList` on every render, so assigning a new list in
            // `dgSearch` is enough to refresh it.
            builder.AddComponentParameter(20, "Data", VoucherList);
            builder.AddAttribute(21, "Fields", (RenderFragment)BuildPivotFields);
            builder.AddComponentReferenceCapture(22, value => Pivot = (DxPivotTable)value);
            builder.CloseComponent();
        }

        private void BuildExtraComponents(RenderTreeBuilder builder)
        {
            // Wraps the extra search controls in a full-width form layout; the column spans set by
            // the helpers apply within it.
            builder.OpenComponent<DevExpress.Blazor.DxFormLayout>(0);
            builder.AddComponentParameter(1, "CssClass", "w-100");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)BuildSearchLayout);
            builder.CloseComponent();
        }

        private void BuildSearchLayout(RenderTreeBuilder builder)
        {
            AddCodeTextBox(builder, 0, Resources.FromCode, Search.FromCode, value => Search.FromCode = value);
            AddCodeTextBox(builder, 1, Resources.ToCode, Search.ToCode, value => Search.ToCode = value);

            // Unlike the other selectors, this writes to the page's `RealEstate` property rather
            // than to `Search`; `dgSearch` later turns it into `ParentId`.
            AddButtonSelect(builder, 2, Resources.RealEstate, SearchKinds.RealEstateMainSub, RealEstate, value => RealEstate = value);
            AddButtonSelect(builder, 3, Resources.RealEstateUnit, SearchKinds.RealEstateUnitSub, Search.RealEstateUnit, value => Search.RealEstateUnit = value);

            // Built inline rather than through `AddButtonSelect` because it binds a Guid `Id` with
            // `IdChanged` instead of a `Model` object.
            builder.OpenRegion(4);
            builder.OpenComponent<WebDxButtonSelect<Data.VO.RealEstate.RealEstateTemplateVO>>(0);
            builder.AddComponentParameter(1, "LabelText", Resources.UnitType);
            builder.AddComponentParameter(2, "SearchKind", SearchKinds.RealEstateContractTemplate);
            builder.AddComponentParameter(3, "ColSpanMd", 6);
            builder.AddComponentParameter(4, "Id", Search.UnitTypeId);
            builder.AddComponentParameter(5, "IdChanged", EventCallback.Factory.Create<Guid>(this, value => Search.UnitTypeId = value));
            builder.CloseComponent();
            builder.CloseRegion();

            AddButtonSelect(builder, 5, Resources.CostCenter, SearchKinds.CostCentersAll, Search.CostCenter, value => Search.CostCenter = value);
            AddButtonSelect(builder, 6, Resources.Branch, SearchKinds.branch, Search.Branch, value => Search.Branch = value);

            // Options come from the enum list of lease statuses. Binding uses each item's `Value`
            // property, set as `ValueFieldName` in `AddComboBox`.
            AddComboBox(builder, 7, Resources.Status,
                        Data.CommonMethods.CommonMethod.GetEnumClassList<Data.VO.RealEstate.LeaseVO.Statuses>(),
                        Search.Status, value => Search.Status = value);

            AddComboBox(builder, 8, Resources.Kind,
                        Data.CommonMethods.CommonMethod.GetEnumClassList<Data.VO.RealEstate.LeaseVO.Kinds>(),
                        Search.Kind, value => Search.Kind = value);

            AddComboBox(builder, 9, Resources.DateSearch,
                        Data.CommonMethods.CommonMethod.GetEnumClassList<Data.VO.RealEstate.LeaseVO.LeaseDateSearch>(),
                        Search.LeaseDateSearch, value => Search.LeaseDateSearch = value);
        }

        private void AddCodeTextBox(RenderTreeBuilder builder, int sequence, string label, int value, Action<int> valueChanged)
        {
            // The region gives each call its own sequence space, so the inner numbers 0 to 4 can
            // repeat across calls while the caller's `sequence` keeps them apart.
            builder.OpenRegion(sequence);
            builder.OpenComponent<WebDxTextBox<int>>(0);
            builder.AddComponentParameter(1, "Label", label);
            builder.AddComponentParameter(2, "ColSpanMd", 3);
            builder.AddComponentParameter(3, "Value", value);
            builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<int>(this, valueChanged));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// `TModel` must be an `AppBaseEntity` with a parameterless constructor, matching the
        /// constraint the select component places on its model type.
        /// </summary>
        private void AddButtonSelect<TModel>(RenderTreeBuilder builder, int sequence, string label, SearchKinds searchKind, TModel model, Action<TModel> modelChanged) where TModel : Data.AppBaseEntity, new()
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<WebDxButtonSelect<TModel>>(0);
            builder.AddComponentParameter(1, "LabelText", label);
            builder.AddComponentParameter(2, "SearchKind", searchKind);
            builder.AddComponentParameter(3, "ColSpanMd", 6);
            builder.AddComponentParameter(4, "Model", model);
            builder.AddComponentParameter(5, "ModelChanged", EventCallback.Factory.Create<TModel>(this, modelChanged));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// `data` is typed as object and passed through unchanged; the combo box reads each item's
        /// `Value` property to bind to `TValue`.
        /// </summary>
        private void AddComboBox<TValue>(RenderTreeBuilder builder, int sequence, string label, object data, TValue value, Action<TValue> valueChanged)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<WebDxComboBox<TValue>>(0);
            builder.AddComponentParameter(1, "Label", label);
            builder.AddComponentParameter(2, "Data", data);
            builder.AddComponentParameter(3, "ValueFieldName", "Value");
            builder.AddComponentParameter(4, "ColSpanMd", 6);
            builder.AddComponentParameter(5, "Value", value);
            builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<TValue>(this, valueChanged));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private void BuildPivotFields(RenderTreeBuilder builder)
        {
            // Only this field sits in the Data area and is summed. Every other field takes the
            // default Row area, so the pivot groups vouchers by them and totals `LocalTotal`.
            AddPivotField(builder, 0, "LocalTotal", Resources.VoucherTotal, PivotTableArea.Data, summaryType: PivotTableSummaryType.Sum);

            // Field names are property paths into each voucher, such as
            // `Lease.RealEstateUnit.RealEstate.Name`. A renamed property there breaks the field
            // binding, which the compiler cannot detect.
            AddPivotField(builder, 1, "Lease.Number", Resources.LeaseNumber);
            AddPivotField(builder, 2, "Lease.Code", Resources.LeaseCode);
            AddPivotField(builder, 3, "Lease.RealEstateUnit.Name", Resources.UnitName);
            AddPivotField(builder, 4, "Lease.RealEstateUnit.RealEstate.Name", Resources.BuildingName);
            AddPivotField(builder, 5, "Lease.Tenant.Name", Resources.TenantName);
            AddPivotField(builder, 6, "Lease.StartDate", Resources.StartDate, valueFormat: WebControls.Services.WebHelper.FormatDate);
            AddPivotField(builder, 7, "Lease.EndDate", Resources.EndDate, valueFormat: WebControls.Services.WebHelper.FormatDate);
            // Registered but hidden, so the field still exists in the pivot's field list without
            // showing by default.
            AddPivotField(builder, 8, "Lease.Tenant.CellPhone", Resources.CellPhone, visible: false);
            AddPivotField(builder, 9, "Lease.RentalValue", Resources.RentalValue);
            AddPivotField(builder, 10, "Code", Resources.VoucherCode);
            AddPivotField(builder, 11, "VoucherDate", Resources.VoucherDate, valueFormat: WebControls.Services.WebHelper.FormatDate);
            AddPivotField(builder, 12, "VoucherTypeDescription", Resources.VoucherType);
            AddPivotField(builder, 13, "Cheque.ChequeNumber", Resources.ChequeNumber);
            AddPivotField(builder, 14, "Cheque.ChequeDate", Resources.ChequeDate, valueFormat: WebControls.Services.WebHelper.FormatDate);
            AddPivotField(builder, 15, "Cheque.LocalAmount", Resources.ChequeAmount);
            AddPivotField(builder, 16, "Cheque.AmountPaid", Resources.AmountPaid);
            AddPivotField(builder, 17, "Cheque.AmountLeft", Resources.ChequeAmountLeft);
            AddPivotField(builder, 18, "Cheque.ChequeStatusDescription", Resources.ChequeStatus);
            AddPivotField(builder, 19, "Cheque.Bank.Name", Resources.BankName);
            AddPivotField(builder, 20, "CommonNote", Resources.Note);
        }

        /// <summary>
        /// Optional settings are emitted only when given, so an unset field keeps the pivot field's
        /// own defaults for summary, format and visibility.
        /// </summary>
        private static void AddPivotField(RenderTreeBuilder builder, int sequence, string field, string caption,
                                          PivotTableArea area = PivotTableArea.Row,
                                          string valueFormat = null,
                                          PivotTableSummaryType? summaryType = null,
                                          bool visible = true)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<DxPivotTableField>(0);
            builder.AddComponentParameter(1, "Field", field);
            builder.AddComponentParameter(2, "Caption", caption);
            builder.AddComponentParameter(3, "Area", area);
            // Skipping sequence numbers 4 to 6 is allowed because Blazor needs sequence numbers
            // only to be fixed and increasing, not contiguous.
            if (summaryType.HasValue)
            {
                builder.AddComponentParameter(4, "SummaryType", summaryType.Value);
            }
            if (valueFormat != null)
            {
                builder.AddComponentParameter(5, "ValueFormat", valueFormat);
            }
            if (!visible)
            {
                builder.AddComponentParameter(6, "Visible", false);
            }
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private sealed class ServerRenderModeAttribute : RenderModeAttribute
        {
            /// <summary>
            /// `false` turns off prerendering, so the page's first render already runs
            /// interactively on the server.
            /// </summary>
            public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
        }
    }
}
