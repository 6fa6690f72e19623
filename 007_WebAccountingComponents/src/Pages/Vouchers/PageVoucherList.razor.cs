/*
 * Lists accounting vouchers in a server-interactive Blazor page. A search object built from
 * toolbar and filter inputs feeds the query, and the rows show in a DevExpress grid, or in a card
 * view on extra small screens. Initialization sets a one-month date range, may preset a voucher
 * property taken from PageMode, and loads the user list before the first search runs. Toolbar
 * buttons, a grid double-click and the card details link lead to add, edit, delete, refresh and
 * export. After a delete or a refresh the list is queried again with the current filters.
 */
using Data;
using Data.CommonMethods;
using Data.VO.Accounts;
using Data.VO.Commons;
using DevExpress.Blazor;
using FDM.Accounts;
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

using static Data.VO.Online.WebMenuVO;
using static WebControls.Controls.ToolStrip.ToolStrip;

namespace WebAccounting.Components.Pages.Vouchers
{
    /// <summary>
    /// Combined with the nested ServerInteractiveAttribute, this page renders interactively on the
    /// server with prerendering turned off, so OnInitializedAsync and its database calls run once
    /// per circuit instead of once for the prerender and once more when interactive.
    /// </summary>
    [PageInfo(PageRoutes.Voucher)]
    [Route("/Accounting/Vouchers/Voucher")]
    [ServerInteractive]
    public class PageVoucherList : PageBase
    {

        /// <summary>
        /// Set only by the reference capture in the grid branch of BuildRenderTree. It stays null
        /// before the first render and for the whole life of the card view layout, which is why
        /// Edit and Delete check it for null.
        /// </summary>
        private DxGrid Grid;

        public PageVoucherList()
        {
            // Assigned in the constructor so the value is already in place before any lifecycle
            // method inherited from PageBase runs.
            FormID = "frmVoucherIndex";
        }

        /// <summary>
        /// Hides the base property with new so that it can carry [Parameter] while still storing
        /// the value in the base. InitializeSearch reads it as a possible voucher property id.
        /// </summary>
        [Parameter]
        public new string PageMode { get => base.PageMode; set => base.PageMode = value; }

        /// <summary>
        /// Starts as an empty list rather than null, so the first render before the search finishes
        /// works: the footers' Count and Sum give 0, and the grid or cards have an empty source.
        /// </summary>
        private IList<VoucherVO> VoucherList = new List<VoucherVO>();

        /// <summary>
        /// Holds every filter value. The ValueChanged callbacks in BuildRenderTree write into it,
        /// and dgSearch passes it to GetVoucherListBy. Editing a filter does not start a query;
        /// only Refresh or a later reload does.
        /// </summary>
        private VoucherFDM.Search Search = new VoucherFDM.Search();
        private VoucherFDM _fdm = new VoucherFDM();

        /// <summary>
        /// Null until InitializeSearch has loaded it. It is handed to the Users drop-down as its
        /// data.
        /// </summary>
        private IList<UserVO> UserList;

        /// <summary>
        /// Filled only when PageMode parses to a non-empty Guid. Otherwise it stays null and no
        /// property filter is preset.
        /// </summary>
        private VoucherPropertiesVO _voucherProperty;

        /// <summary>
        /// Filters must be ready before the first query, so InitializeSearch is awaited before
        /// dgSearch. A failure while loading the property or users is caught here and skips the
        /// first search. dgSearch catches its own errors.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                await InitializeSearch();
                await dgSearch();
            }
            catch (Exception exc)
            {
                ShowException(exc);
            }
        }

        /// <summary>
        /// On the first render the component references exist, so the toolbar, this page and the
        /// grid are linked once. In the card view layout Grid is still null at this point.
        /// </summary>
        protected async override Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            if (firstRender)
            {
                ComponentsExtensions.SetDataView(ToolStripFilters, this, Grid);
            }
        }

        /// <summary>
        /// Sets the default date window, presets the property filter from PageMode, and loads the
        /// users for the Users filter.
        /// </summary>
        private async Task InitializeSearch()
        {
            // Starts at midnight one calendar month back. AddMonths clamps the day, so on the 31st
            // of a month that follows a 30-day month, From falls on the 30th.
            Search.From = DateTime.Now.Date.AddMonths(-1);
            // Uses the end of today, not DateTime.Now, so vouchers entered later today still fall
            // inside the range.
            Search.To = DateTime.Now.ToEndOfDay();

            // A null, empty or non-Guid PageMode makes TryParse return false, and the page then
            // lists vouchers of every property.
            if (Guid.TryParse(PageMode, out Guid voucherPropertyId)) 
            {
                if (voucherPropertyId != Guid.Empty)
                {
                    // The loaded property goes both into the field and into Search. The query is
                    // filtered by it, and the Property selector shows it, because its Model is
                    // bound to Search.VoucherProperty.
                    _voucherProperty = await new VoucherPropertiesFDM().GetById(voucherPropertyId);
                    Search.VoucherProperty = _voucherProperty;
                }
            }

            UserList = await _fdm.GetAllUsersForSearch();
        }

        /// <summary>
        /// Runs the query on a thread-pool thread, wrapped by ShowProcessing, and then refits the
        /// grid columns to the new data. VoucherList is replaced only after the query completes. If
        /// it throws, the previous list stays and the error is shown instead.
        /// </summary>
        private async Task dgSearch()
        {
            try
            {
                VoucherList = await Task.Run(() => _fdm.GetVoucherListBy(Search)).ShowProcessing(this);

                await Grid.AutoFitColumnWithRefresh(this);
            }
            catch (Exception exc)
            {
                ShowException(exc);
            }
        }

        /// <summary>
        /// Central dispatcher for the toolbar. Any exception from a branch, including those thrown
        /// in Edit and Delete, ends up in the single catch below.
        /// </summary>
        private async Task ToolStrip_ButtonClick(ToolStripButtonClickEventArgs e)
        {
            try
            {
                switch (e.ButtonType)
                {
                    case ToolStripButtonType.Add:

                        // Add always opens a new voucher with the default property for the entry
                        // voucher kind. It ignores any property filter taken from PageMode.
                        var voucherPropertyDefaultId = await _fdm.GetVoucherPropertyDefaultId(VoucherVO.VoucherKinds.EntryVoucher);

                        // Opens the voucher page in new mode with the default property id fetched
                        // just above.
                        NavigateToNew(PageRoutes.Voucher, voucherPropertyDefaultId);

                        break;

                    // Edit and Delete both act on the grid's focused row.
                    case ToolStripButtonType.Edit:

                        await Edit();

                        break;

                    case ToolStripButtonType.Delete:

                        await Delete();

                        break;

                    // Re-runs the query with whatever filters are set in Search now.
                    case ToolStripButtonType.Refresh:

                        await dgSearch();

                        break;

                    case ToolStripButtonType.ExportToExcel:

                        // Returns the whole loaded list through the event args for the export, not
                        // the rows left after the grid's own filter row.
                        e.DataSource = VoucherList;

                        break;
                }
            }
            catch (Exception exc)
            {
                ShowException(exc);
            }
        }

        /// <summary>
        /// Opens the voucher behind the focused grid row. The route gets the voucher id plus its
        /// property id, so the voucher's VoucherProperty must not be null. A focused index below
        /// zero means no row is focused, and nothing happens.
        /// </summary>
        private async Task Edit()
        {
            if (Grid == null || Grid.GetFocusedRowIndex() < 0)
            {
                return;
            }

            // GetDataItem returns object. The as cast gives null for any item that is not a
            // VoucherVO, and the next check then stops the edit.
            var voucher = Grid.GetDataItem(Grid.GetFocusedRowIndex()) as VoucherVO;

            if (voucher == null) return;

            NavigateTo(PageRoutes.Voucher, voucher.Id, voucher.VoucherProperty.Id);
        }

        /// <summary>
        /// Deletes the focused voucher after the user confirms. It does nothing when there is no
        /// grid, no focused row or no VoucherVO item. The message that RemoveToRecycle returns is
        /// shown, and then the list is reloaded so the removed voucher drops out of the grid.
        /// </summary>
        private async Task Delete()
        {
            if (Grid == null || Grid.GetFocusedRowIndex() < 0)
            {
                return;
            }

            var voucher = Grid.GetDataItem(Grid.GetFocusedRowIndex()) as VoucherVO;

            if (voucher == null) return;

            // The prompt shows the voucher's Code so the user can confirm which voucher will be
            // removed.
            DeleteResponse response = await MessageBox.ShowDeleteResponseAsync(voucher.Code.ToString());

            if (!response.IsConfirmed) return;

            string strMessage = await _fdm.RemoveToRecycle(voucher);

            ShowMessage(strMessage,"Confirmation");

            // Reloads only after the removal call has returned. If RemoveToRecycle throws, no
            // reload happens and the exception reaches ToolStrip_ButtonClick.
            await dgSearch();
        }

        /// <summary>
        /// Goes through the toolbar's Edit item instead of calling Edit directly, so a double-click
        /// takes the same route as pressing the Edit button.
        /// </summary>
        private async Task Grid_RowDoubleClick(GridRowClickEventArgs e)
        {
            await ToolStripFilters[ToolStripButtonType.Edit]?.PerformClick();
        }

        /// <summary>
        /// Card view counterpart of the grid double-click. The card passes its voucher directly,
        /// and navigation happens only when the toolbar has an Edit item with HasPermission set.
        /// </summary>
        private void CardView_DetailsClick(VoucherVO? voucher)
        {
            if (voucher == null) return;

            ToolStripItem editButton = ToolStripFilters[ToolStripButtonType.Edit];

            if (editButton != null && editButton.HasPermission)
            {
                NavigateTo(PageRoutes.Voucher, voucher.Id, voucher.VoucherProperty.Id);
            }
        }

        /// <summary>
        /// Written by hand instead of Razor markup. Blazor's diffing matches frames by these
        /// sequence numbers, so each one must stay a fixed literal and keep increasing through the
        /// method. Gaps are harmless, but renumbering or reusing a number can make the renderer
        /// rebuild or mismatch components.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // PageTitle sets the browser tab title, and the h3 below repeats the same label inside
            // the page.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(2, LabelCollection["VoucherList"]);
            }));
            builder.CloseComponent();

            builder.OpenElement(4, "h3");
            builder.AddContent(5, LabelCollection["VoucherList"]);
            builder.CloseElement();

            // The toolbar carries the quick text, From and To filters and the button events. Each
            // Value/ValueChanged pair is a manual two-way binding that writes straight into
            // Search.
            builder.OpenComponent<WebToolStripFilters>(7);
            builder.AddComponentParameter(8, "ToolStripMode", WebToolStripFilters.ToolStripModes.Default);
            builder.AddComponentParameter(9, "Mode", WebToolStripFilters.SearchCardMode.Advanced);
            builder.AddComponentParameter(10, "OnButtonClick", EventCallback.Factory.Create<ToolStripButtonClickEventArgs>(this, ToolStrip_ButtonClick));
            builder.AddComponentParameter(11, "SearchText", Search.Note);
            builder.AddComponentParameter(12, "SearchTextChanged", EventCallback.Factory.Create<string>(this, value => Search.Note = value));
            builder.AddComponentParameter(13, "FromDate", Search.From);
            builder.AddComponentParameter(14, "FromDateChanged", EventCallback.Factory.Create<DateTime>(this, value => Search.From = value));
            builder.AddComponentParameter(15, "ToDate", Search.To);
            builder.AddComponentParameter(16, "ToDateChanged", EventCallback.Factory.Create<DateTime>(this, value => Search.To = value));
            // Extra filter controls, laid out in a full-width form layout, for the advanced search
            // mode set above.
            builder.AddAttribute(17, "ExtraComponents", (RenderFragment)(filters =>
            {
                filters.OpenComponent<DxFormLayout>(18);
                filters.AddComponentParameter(19, "CssClass", "w-100");
                filters.AddAttribute(20, "ChildContent", (RenderFragment)(layout =>
                {
                    // FromCode and ToCode give a numeric range on the voucher code. Both are plain
                    // ints, so an untouched box holds 0.
                    layout.OpenComponent<WebDxTextBox<int>>(21);
                    layout.AddComponentParameter(22, "LabelText", LabelCollection["FromNumber"]);
                    layout.AddComponentParameter(23, "ColSpanMd", 2);
                    layout.AddComponentParameter(24, "Value", Search.FromCode);
                    layout.AddComponentParameter(25, "ValueChanged", EventCallback.Factory.Create<int>(this, value => Search.FromCode = value));
                    layout.CloseComponent();

                    layout.OpenComponent<WebDxTextBox<int>>(27);
                    layout.AddComponentParameter(28, "LabelText", LabelCollection["ToNumber"]);
                    layout.AddComponentParameter(29, "ColSpanMd", 2);
                    layout.AddComponentParameter(30, "Value", Search.ToCode);
                    layout.AddComponentParameter(31, "ValueChanged", EventCallback.Factory.Create<int>(this, value => Search.ToCode = value));
                    layout.CloseComponent();

                    layout.OpenComponent<WebDxTextBox<string>>(33);
                    layout.AddComponentParameter(34, "LabelText", LabelCollection["BookNumber"]);
                    layout.AddComponentParameter(35, "ColSpanMd", 4);
                    layout.AddComponentParameter(36, "Value", Search.BookNumber);
                    layout.AddComponentParameter(37, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Search.BookNumber = value));
                    layout.CloseComponent();

                    layout.OpenComponent<WebDxTextBox<string>>(39);
                    layout.AddComponentParameter(40, "LabelText", LabelCollection["SpecialNumber"]);
                    layout.AddComponentParameter(41, "ColSpanMd", 4);
                    layout.AddComponentParameter(42, "Value", Search.SpecialNumber);
                    layout.AddComponentParameter(43, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Search.SpecialNumber = value));
                    layout.CloseComponent();

                    layout.OpenComponent<WebDxTextBox<string>>(45);
                    layout.AddComponentParameter(46, "LabelText", LabelCollection["Document"]);
                    layout.AddComponentParameter(47, "ColSpanMd", 4);
                    layout.AddComponentParameter(48, "Value", Search.Document);
                    layout.AddComponentParameter(49, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Search.Document = value));
                    layout.CloseComponent();

                    // The combo boxes use nullable value types so that no selection can be held as
                    // null. Their items come from GetEnumClassList, and ValueFieldName "Value" is
                    // the field each item contributes as the bound value.
                    layout.OpenComponent<WebDxComboBox<bool?>>(51);
                    layout.AddComponentParameter(52, "LabelText", LabelCollection["IsPosted"]);
                    layout.AddComponentParameter(53, "ValueFieldName", "Value");
                    layout.AddComponentParameter(54, "Data", CommonMethod.GetEnumClassList<SearchParameterVO.IsPosted>());
                    layout.AddComponentParameter(55, "ColSpanMd", 4);
                    layout.AddComponentParameter(56, "Value", Search.IsPosted);
                    layout.AddComponentParameter(57, "ValueChanged", EventCallback.Factory.Create<bool?>(this, value => Search.IsPosted = value));
                    layout.CloseComponent();

                    layout.OpenComponent<WebDxComboBox<VoucherVO.VoucherKinds?>>(59);
                    layout.AddComponentParameter(60, "LabelText", LabelCollection["VoucherKind"]);
                    layout.AddComponentParameter(61, "ValueFieldName", "Value");
                    layout.AddComponentParameter(62, "Data", CommonMethod.GetEnumClassList<VoucherVO.VoucherKinds>());
                    layout.AddComponentParameter(63, "ColSpanMd", 4);
                    layout.AddComponentParameter(64, "Value", Search.VoucherKind);
                    layout.AddComponentParameter(65, "ValueChanged", EventCallback.Factory.Create<VoucherVO.VoucherKinds?>(this, value => Search.VoucherKind = value));
                    layout.CloseComponent();

                    layout.OpenComponent<WebDxComboBox<VoucherVO.VoucherTypes?>>(67);
                    layout.AddComponentParameter(68, "LabelText", LabelCollection["VoucherType"]);
                    layout.AddComponentParameter(69, "ValueFieldName", "Value");
                    layout.AddComponentParameter(70, "Data", CommonMethod.GetEnumClassList<VoucherVO.VoucherTypes>());
                    layout.AddComponentParameter(71, "ColSpanMd", 4);
                    layout.AddComponentParameter(72, "Value", Search.VoucherType);
                    layout.AddComponentParameter(73, "ValueChanged", EventCallback.Factory.Create<VoucherVO.VoucherTypes?>(this, value => Search.VoucherType = value));
                    layout.CloseComponent();

                    // Button-select controls pick a whole object, not an id, and store it in
                    // Search through ModelChanged.
                    layout.OpenComponent<WebDxButtonSelect<CustomerSupplierVO>>(75);
                    layout.AddComponentParameter(76, "LabelText", LabelCollection["Beneficiary"]);
                    layout.AddComponentParameter(77, "SearchKind", SearchKinds.CustomerSupplier);
                    layout.AddComponentParameter(78, "ColSpanMd", 4);
                    layout.AddComponentParameter(79, "Model", Search.CustomerSupplier);
                    layout.AddComponentParameter(80, "ModelChanged", EventCallback.Factory.Create<CustomerSupplierVO>(this, value => Search.CustomerSupplier = value));
                    layout.CloseComponent();

                    layout.OpenComponent<WebDxButtonSelect<BranchVO>>(82);
                    layout.AddComponentParameter(83, "LabelText", LabelCollection["Branch"]);
                    layout.AddComponentParameter(84, "SearchKind", SearchKinds.branch);
                    layout.AddComponentParameter(85, "ColSpanMd", 4);
                    layout.AddComponentParameter(86, "Model", Search.Branch);
                    layout.AddComponentParameter(87, "ModelChanged", EventCallback.Factory.Create<BranchVO>(this, value => Search.Branch = value));
                    // Of all the filter controls, only the Branch selector's component instance is
                    // kept, in BranchComponent.
                    layout.AddComponentReferenceCapture(88, value => BranchComponent = (IWebDxButtonSelect)value);
                    layout.CloseComponent();

                    layout.OpenComponent<WebDxButtonSelect<VoucherPropertiesVO>>(90);
                    layout.AddComponentParameter(91, "LabelText", LabelCollection["Property"]);
                    layout.AddComponentParameter(92, "SearchKind", SearchKinds.VoucherProperty);
                    layout.AddComponentParameter(93, "ColSpanMd", 4);
                    // Bound to Search.VoucherProperty, so the property preset from PageMode in
                    // InitializeSearch appears here, and the user can change or clear it.
                    layout.AddComponentParameter(94, "Model", Search.VoucherProperty);
                    layout.AddComponentParameter(95, "ModelChanged", EventCallback.Factory.Create<VoucherPropertiesVO>(this, value => Search.VoucherProperty = value));
                    layout.CloseComponent();

                    layout.OpenComponent<WebDxDropDownListBox<UserVO>>(97);
                    layout.AddComponentParameter(98, "LabelText", LabelCollection["Users"]);
                    layout.AddComponentParameter(99, "Data", UserList);
                    layout.AddComponentParameter(100, "IdList", Search.UserIds);
                    layout.AddComponentParameter(101, "IdListChanged", EventCallback.Factory.Create<IList<Guid>>(this, (IList<Guid> ids) =>
                    {
                        // A null id list from the control becomes an empty list. ToList makes a
                        // new list, so Search never shares the control's own list instance.
                        Search.UserIds = ids?.ToList() ?? new List<Guid>();
                    }));
                    layout.AddComponentParameter(102, "ColSpanMd", 4);
                    layout.CloseComponent();
                }));
                filters.CloseComponent();
            }));
            // The captured toolbar is what OnAfterRenderAsync, Grid_RowDoubleClick and
            // CardView_DetailsClick reach through ToolStripFilters.
            builder.AddComponentReferenceCapture(103, value => ToolStripFilters = (WebToolStripFilters)value);
            builder.CloseComponent();

            // Exactly one of the two views is rendered. On extra small screens the grid is never
            // created, so Grid stays null and the toolbar's edit and delete paths return at once.
            if (IsXSmallScreen)
            {
                builder.OpenComponent<WebCardView<VoucherVO>>(104);
                builder.AddComponentParameter(105, "Data", VoucherList);
                builder.AddComponentParameter(106, "OnDetailsClick", EventCallback.Factory.Create<VoucherVO>(this, CardView_DetailsClick));
                // The same template renders each card. DataItem is cast with as, and every value
                // below uses ?. so a non-VoucherVO item gives empty values instead of an
                // exception.
                builder.AddAttribute(107, "DataRowTemplate", (RenderFragment<WebCardViewContext>)(context => row =>
                {
                    var voucher = context.DataItem as VoucherVO;

                    row.OpenComponent<DataRow>(108);
                    row.AddComponentParameter(109, "Caption", LabelCollection["Code"]);
                    row.AddComponentParameter(110, "Value", voucher?.Code.ToString());
                    row.AddComponentParameter(111, "Icon", "fa-solid fa-code");
                    row.CloseComponent();

                    row.OpenComponent<DataRow>(113);
                    row.AddComponentParameter(114, "Caption", LabelCollection["Beneficiary"]);
                    row.AddComponentParameter(115, "Value", voucher?.BeneficiaryName);
                    row.AddComponentParameter(116, "Icon", "fa-regular fa-user");
                    row.CloseComponent();

                    row.OpenComponent<DataRow>(118);
                    row.AddComponentParameter(119, "Caption", LabelCollection["Date"]);
                    // The card uses a fixed day/month/year pattern, while the grid column uses
                    // WebHelper.FormatDate.
                    row.AddComponentParameter(120, "Value", voucher?.VoucherDate.ToString("dd/MM/yyyy"));
                    row.AddComponentParameter(121, "Icon", "fa-regular fa-calendar");
                    row.CloseComponent();

                    row.OpenComponent<DataRow>(123);
                    row.AddComponentParameter(124, "Caption", LabelCollection["LocalTotal"]);
                    row.AddComponentParameter(125, "Value", voucher?.LocalTotal.ToString(WebHelper.FractionDigitShowZeroShowNegative));
                    row.AddComponentParameter(126, "Icon", "fa-solid fa-money-check-dollar");
                    row.CloseComponent();
                }));
                builder.AddAttribute(127, "BottomRowTemplate", (RenderFragment<WebCardViewContext>)(context => bottom =>
                {
                    var voucher = context.DataItem as VoucherVO;

                    bottom.OpenComponent<Status>(128);
                    bottom.AddComponentParameter(129, "Caption", voucher?.VoucherKindDescription);
                    bottom.CloseComponent();
                }));
                // The totals cover the whole VoucherList. With an empty list the count shows 0 and
                // the Sum is 0 formatted with the same fraction pattern.
                builder.AddAttribute(130, "FooterTemplate", (RenderFragment)(footer =>
                {
                    footer.OpenComponent<FooterItem>(131);
                    footer.AddComponentParameter(132, "Label", LabelCollection["Count"]);
                    footer.AddComponentParameter(133, "Value", VoucherList.Count);
                    footer.AddComponentParameter(134, "ShowInCollapse", true);
                    footer.CloseComponent();

                    footer.OpenComponent<FooterItem>(136);
                    footer.AddComponentParameter(137, "Label", LabelCollection["LocalTotal"]);
                    footer.AddComponentParameter(138, "Value", VoucherList.Sum(x => x.LocalTotal).ToString(WebHelper.FractionDigitShowZeroShowNegative));
                    footer.CloseComponent();
                }));
                builder.AddComponentReferenceCapture(139, value => CardView = (IWebCardView)value);
                builder.CloseComponent();
            }
            else
            {
                // FocusedRowEnabled is what gives Edit and Delete a row index from
                // GetFocusedRowIndex. Without it they would find no focused row and return early.
                builder.OpenComponent<DxGrid>(140);
                builder.AddComponentParameter(141, "Data", VoucherList);
                builder.AddComponentParameter(142, "ColumnResizeMode", GridColumnResizeMode.ColumnsContainer);
                builder.AddComponentParameter(143, "TextWrapEnabled", false);
                builder.AddComponentParameter(144, "ShowFilterRow", true);
                builder.AddComponentParameter(145, "AllowSelectRowByClick", true);
                builder.AddComponentParameter(146, "FocusedRowEnabled", true);
                builder.AddComponentParameter(147, "RowDoubleClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, Grid_RowDoubleClick));
                builder.AddAttribute(148, "Columns", (RenderFragment)(columns =>
                {
                    // ViewColumn is placed before the data columns, so it comes first in the
                    // column order.
                    columns.OpenComponent<ViewColumn>(149);
                    columns.CloseComponent();

                    columns.OpenComponent<DxGridDataColumn>(151);
                    columns.AddComponentParameter(152, "FieldName", "Code");
                    columns.AddComponentParameter(153, "Caption", LabelCollection[WebHelper.TranslationGridColumn + "Code"]);
                    columns.AddComponentParameter(154, "Width", "100px");
                    columns.AddComponentParameter(155, "DisplayFormat", WebHelper.FormatNumber);
                    // The count is taken from VoucherList, so it stays the total of loaded rows
                    // even when the filter row hides some of them.
                    columns.AddAttribute(156, "FooterTemplate", (RenderFragment<GridColumnFooterTemplateContext>)(context => footer =>
                    {
                        footer.AddContent(157, LabelCollection["Count"]);
                        footer.AddContent(158, ": ");
                        footer.AddContent(159, VoucherList.Count);
                    }));
                    columns.CloseComponent();

                    columns.OpenComponent<DxGridDataColumn>(161);
                    columns.AddComponentParameter(162, "FieldName", "LocalTotal");
                    columns.AddComponentParameter(163, "Caption", LabelCollection[WebHelper.TranslationGridColumn + "LocalTotal"]);
                    columns.AddComponentParameter(164, "Width", "120px");
                    columns.AddComponentParameter(165, "DisplayFormat", WebHelper.FractionDigitHideZeroShowNegative);
                    // The footer shows zero and negative values, while the cell DisplayFormat
                    // above hides zeros, so a total of 0 still appears in the footer.
                    columns.AddAttribute(166, "FooterTemplate", (RenderFragment<GridColumnFooterTemplateContext>)(context => footer =>
                    {
                        footer.AddContent(167, VoucherList.Sum(x => x.LocalTotal).ToString(WebHelper.FractionDigitShowZeroShowNegative));
                    }));
                    columns.CloseComponent();

                    columns.OpenComponent<DxGridDataColumn>(169);
                    columns.AddComponentParameter(170, "FieldName", "VoucherDate");
                    columns.AddComponentParameter(171, "Caption", LabelCollection[WebHelper.TranslationGridColumn + "Date"]);
                    columns.AddComponentParameter(172, "Width", "110px");
                    columns.AddComponentParameter(173, "DisplayFormat", WebHelper.FormatDate);
                    columns.CloseComponent();

                    columns.OpenComponent<DxGridDataColumn>(175);
                    columns.AddComponentParameter(176, "FieldName", "IsPost");
                    columns.AddComponentParameter(177, "Caption", LabelCollection[WebHelper.TranslationGridColumn + "IsPost"]);
                    columns.AddComponentParameter(178, "Width", "80px");
                    columns.CloseComponent();

                    columns.OpenComponent<DxGridDataColumn>(180);
                    // A dotted FieldName makes the grid read a nested property of each row, here
                    // the opposite account's name.
                    columns.AddComponentParameter(181, "FieldName", "OppositeAccount.Name");
                    columns.AddComponentParameter(182, "Caption", LabelCollection[WebHelper.TranslationGridColumn + "OppositeAccount"]);
                    columns.AddComponentParameter(183, "Width", "150px");
                    columns.CloseComponent();

                    columns.OpenComponent<DxGridDataColumn>(185);
                    columns.AddComponentParameter(186, "FieldName", "Account.Name");
                    columns.AddComponentParameter(187, "Caption", LabelCollection[WebHelper.TranslationGridColumn + "Account"]);
                    columns.AddComponentParameter(188, "Width", "150px");
                    // Hidden by default, like the Lease code column below. Both are still defined,
                    // so they exist as grid columns without being displayed.
                    columns.AddComponentParameter(189, "Visible", false);
                    columns.CloseComponent();

                    columns.OpenComponent<DxGridDataColumn>(191);
                    columns.AddComponentParameter(192, "FieldName", "Currency.Name");
                    columns.AddComponentParameter(193, "Caption", LabelCollection[WebHelper.TranslationGridColumn + "Currency"]);
                    columns.AddComponentParameter(194, "Width", "100px");
                    columns.CloseComponent();

                    columns.OpenComponent<DxGridDataColumn>(196);
                    columns.AddComponentParameter(197, "FieldName", "BookNumber");
                    columns.AddComponentParameter(198, "Caption", LabelCollection[WebHelper.TranslationGridColumn + "BookNumber"]);
                    columns.AddComponentParameter(199, "Width", "100px");
                    columns.CloseComponent();

                    columns.OpenComponent<DxGridDataColumn>(201);
                    columns.AddComponentParameter(202, "FieldName", "SpecialNumber");
                    columns.AddComponentParameter(203, "Caption", LabelCollection[WebHelper.TranslationGridColumn + "SpecialNumber"]);
                    columns.AddComponentParameter(204, "Width", "100px");
                    columns.CloseComponent();

                    columns.OpenComponent<DxGridDataColumn>(206);
                    columns.AddComponentParameter(207, "FieldName", "Document");
                    columns.AddComponentParameter(208, "Caption", LabelCollection[WebHelper.TranslationGridColumn + "Document"]);
                    columns.AddComponentParameter(209, "Width", "100px");
                    columns.CloseComponent();

                    columns.OpenComponent<DxGridDataColumn>(211);
                    columns.AddComponentParameter(212, "FieldName", "VoucherTypeDescription");
                    columns.AddComponentParameter(213, "Caption", LabelCollection[WebHelper.TranslationGridColumn + "VoucherType"]);
                    columns.AddComponentParameter(214, "Width", "120px");
                    columns.CloseComponent();

                    columns.OpenComponent<DxGridDataColumn>(216);
                    columns.AddComponentParameter(217, "FieldName", "Note");
                    columns.AddComponentParameter(218, "Caption", LabelCollection[WebHelper.TranslationGridColumn + "Note"]);
                    columns.AddComponentParameter(219, "Width", "150px");
                    columns.CloseComponent();

                    columns.OpenComponent<DxGridDataColumn>(221);
                    columns.AddComponentParameter(222, "FieldName", "VoucherKindDescription");
                    columns.AddComponentParameter(223, "Caption", LabelCollection[WebHelper.TranslationGridColumn + "VoucherKind"]);
                    columns.AddComponentParameter(224, "Width", "120px");
                    columns.CloseComponent();

                    columns.OpenComponent<DxGridDataColumn>(226);
                    columns.AddComponentParameter(227, "FieldName", "Branch.Name");
                    columns.AddComponentParameter(228, "Caption", LabelCollection[WebHelper.TranslationGridColumn + "Branch"]);
                    columns.AddComponentParameter(229, "Width", "120px");
                    columns.CloseComponent();

                    columns.OpenComponent<DxGridDataColumn>(231);
                    columns.AddComponentParameter(232, "FieldName", "UserEdited.Name");
                    columns.AddComponentParameter(233, "Caption", LabelCollection[WebHelper.TranslationGridColumn + "Username"]);
                    columns.AddComponentParameter(234, "Width", "120px");
                    columns.CloseComponent();

                    columns.OpenComponent<DxGridDataColumn>(236);
                    columns.AddComponentParameter(237, "FieldName", "BeneficiaryName");
                    columns.AddComponentParameter(238, "Caption", LabelCollection[WebHelper.TranslationGridColumn + "Beneficiary"]);
                    columns.AddComponentParameter(239, "Width", "150px");
                    columns.CloseComponent();

                    columns.OpenComponent<DxGridDataColumn>(241);
                    columns.AddComponentParameter(242, "FieldName", "VoucherProperty.Name");
                    columns.AddComponentParameter(243, "Caption", LabelCollection[WebHelper.TranslationGridColumn + "Property"]);
                    columns.AddComponentParameter(244, "Width", "120px");
                    columns.CloseComponent();

                    columns.OpenComponent<DxGridDataColumn>(246);
                    columns.AddComponentParameter(247, "FieldName", "Lease.Code");
                    columns.AddComponentParameter(248, "Caption", LabelCollection[WebHelper.TranslationGridColumn + "LeaseCode"]);
                    columns.AddComponentParameter(249, "Width", "100px");
                    columns.AddComponentParameter(250, "Visible", false);
                    columns.AddComponentParameter(251, "DisplayFormat", WebHelper.FormatNumber);
                    columns.CloseComponent();
                }));
                // The captured instance is the Grid used by Edit, Delete, dgSearch and
                // OnAfterRenderAsync.
                builder.AddComponentReferenceCapture(252, value => Grid = (DxGrid)value);
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Turns prerendering off for the server interactive render mode that the page attribute
        /// above requests. The Mode getter makes a new InteractiveServerRenderMode on each read.
        /// </summary>
        private sealed class ServerInteractiveAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveServerRenderMode(prerender: false);
        }

    }
}
