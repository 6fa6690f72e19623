/*
 * Renders a DevExpress popup, built by hand in the render tree rather than from markup, in which
 * the user searches a list and picks one or several items. Results show either as a flat grid or
 * as a parent/child tree list. A host calls OpenSelection to make the popup visible, and the
 * popup's Shown event then sets up the kind combo box, optionally loads a side tree of parents,
 * and runs dgSearch. dgSearch copies the typed text and any chosen parent ids into the Search
 * object and replaces Data with the awaited _fdm.SearchBy result. Confirming (Select button, Enter
 * or double-click) and cancelling both end in CloseModal, which hides the popup, raises
 * IsVisibleChanged and then hands the host either the chosen items, passed through _fdm, or an
 * empty list or null. Search, ParentIdList, isSearching and the captured Grid/TreeList references
 * are the state these steps share.
 */
using System.Collections;
using Data.Search;
using Data.VO.Commons;
using DevExpress.Blazor;
using FDM;
using FDM.Commons;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using WebCommon.Services;
using WebCommon.Services.Components;
using WebControls.Services;
using WebControls.Controls;
using WebControls.Extinctions;
using Data;
using Microsoft.Extensions.Options;
using Microsoft.AspNetCore.Components.Forms;
using Task = System.Threading.Tasks.Task;
using Data.Localization;

namespace WebCommon.Components.Dialog
{

    /// <summary>
    /// Overrides BuildRenderTree directly, so every sequence number passed to the builder is a
    /// fixed literal per call site; Blazor diffs frames by these numbers, so they must stay
    /// constant for a given location and unique within each builder method when editing.
    /// </summary>
    public class SelectionDialog : ComponentBase
    {
        /// <summary>
        /// One data-access object per dialog instance; searches, the parent tree list and the
        /// mapping of chosen rows into the values given to the host all go through it.
        /// </summary>
        private ServerSelectFDM _fdm = new();

        /// <summary>
        /// Written as raw markup at the start of every render. The .treelist rule matches the
        /// CssClass given to the DxTreeList in BuildResults and lets it grow to 60% of the viewport
        /// height with a 200px floor.
        /// </summary>
        private const string DialogStyles = @"<style>
    /* DevExpress wait indicator / large button tweaks */
    .dxbl-wait-indicator {
        --dxbl-wait-indicator-color: white;
    }

    .dxbl-btn.dxbl-lg {
        --dxbl-btn-line-height: 1.5rem;
    }

    /* Grid/treelist area responsiveness */
    .treelist {
        /* allow the tree to grow but not exceed viewport */
        height: auto;
        max-height: 60vh;
        min-height: 200px;
    }
</style>";

        /// <summary>
        /// Filled by reference capture in BuildResults, so both are null until the matching control
        /// has rendered once; IsSelectionAvailable and dgSearch use null-conditional access for
        /// that reason.
        /// </summary>
        private DxGrid Grid;
        private DxTreeList TreeList;
        /// <summary>
        /// Driven by the DxLayoutBreakpoint's IsActiveChanged. When true, the footer is hidden,
        /// Cancel and Select move next to the search box, and the parent side tree is not shown.
        /// </summary>
        private bool IsXSmallScreen { get; set; } = false;

        [Inject] IJSRuntime JS { get; set; }
        [Inject] NavigationManager NavigationManager { get; set; }
        [Inject] private SessionService SessionService { get; set; }
        [Inject] private CommonUIComponentsService CommonUIComponentsService { get; set; }
        /// <summary>
        /// Message box taken from the shared UI service on each access; every catch block here
        /// reports its exception through it.
        /// </summary>
        private WebDxMessageBox MessageBox => CommonUIComponentsService?.MessageBox;
        /// <summary>
        /// Captured only when ShowParent renders the side tree; OnTreeSelectionChanged reads it to
        /// turn the picked node into an id list.
        /// </summary>
        private DxTreeView ParentTreeView { get; set; }

        /// <summary>
        /// Value of the type combo box. It is the kind without the leads variant: DxPopup_Shown
        /// derives it from SearchKind, and OnSelectionKindChanged maps it back into Search.Kind.
        /// </summary>
        private SelectionKinds SelectionKind { get; set; }
        /// <summary>
        /// Remembers whether the starting kind was a WithLeads variant, so switching the combo
        /// between Chain and Hotel keeps that variant. DxPopup_Shown sets it either way for
        /// Chain/Hotel kinds; ShowingDeopDown sets it to true for the WithLeads kinds.
        /// </summary>
        private bool _includeLeads;
        private string btnSearchText => isSearching ? Resources.Searching : Resources.Search;

        /// <summary>
        /// True for the duration of dgSearch; it shows the loading panel over the results, disables
        /// the search button, shows its wait indicator and swaps its label.
        /// </summary>
        private bool isSearching;


        /// <summary>
        /// Raised by CloseModal with false before any selection callback runs.
        /// </summary>
        [Parameter]
        public EventCallback<bool> IsVisibleChanged { get; set; }
        /// <summary>
        /// Chooses the grid and tree list selection modes, adds the checkbox column, decides
        /// whether CloseModal reports through OnMultipleSelection, and turns off the automatic
        /// selection of the first row after a search.
        /// </summary>
        [Parameter]
        public bool IsMultiSelect { get; set; } = false;

        /// <summary>
        /// Appended after the Code and Name columns in whichever control is rendered, so its
        /// content must be column components that suit the current DisplayMode.
        /// </summary>
        [Parameter]
        public RenderFragment ExtraColumn { get; set; }

        /// <summary>
        /// Private, so hosts open the dialog through OpenSelection; CloseModal and the popup's
        /// VisibleChanged set it back to false.
        /// </summary>
        private bool IsVisible { get; set; } = false;


        /// <summary>
        /// Reads the selection of the control for the current DisplayMode. While that control is
        /// still null the lifted comparison null &gt; 0 yields false, so Select and Edit stay
        /// disabled until rows are selected.
        /// </summary>
        private bool IsSelectionAvailable
        {
            get
            {
                if (DisplayMode == SelectionDialog.DisplayModes.Tree)
                {
                    return TreeList?.SelectedDataItems.Count > 0;
                }
                else
                {
                    return Grid?.SelectedDataItems.Count > 0;
                }
            }
        }

        /// <summary>
        /// When the side tree takes col-3, the results take col-9; otherwise no column class is set
        /// and the results use the full row.
        /// </summary>
        private string ContentClassCss => !ShowParent ? "" : "col-9 col-md-9";
        /// <summary>
        /// The side tree appears only for the EmployeeTree kind and not on extra-small screens.
        /// </summary>
        private bool ShowParent => !IsXSmallScreen && SearchKind == SearchKinds.EmployeeTree;


        /// <summary>
        /// Both result controls bind to this. A host may pass initial items, but each dgSearch
        /// overwrites it with the search result.
        /// </summary>
        [Parameter]
        public IEnumerable Data { get; set; }

        /// <summary>
        /// Single mode receives the item after _fdm.SelectedModel, or null on cancel.
        /// OnMultipleSelection, used when IsMultiSelect is set, receives the mapped list on confirm
        /// and an empty List&lt;object&gt; on cancel.
        /// </summary>
        [Parameter] public EventCallback<object> OnSingleSelection { get; set; }
        /// <summary>
        /// if multiple delegate fire when the ok button is clicked else single
        /// </summary>
        [Parameter] public EventCallback<IEnumerable> OnMultipleSelection { get; set; }
        /// <summary>
        /// Has no backing field and reads and writes Search.Kind, so the parameter,
        /// OnSelectionKindChanged and the next search all act on the same value.
        /// </summary>
        [Parameter] public SearchKinds SearchKind
        {
            get => Search.Kind;
            set => Search.Kind = value;
        }

        /// <summary>
        /// Every selection read in this component branches on this value. Grid gives a flat paged
        /// DxGrid; Tree gives a DxTreeList that nests rows by Id and Parent.Id.
        /// </summary>
        [Parameter] public DisplayModes DisplayMode { get; set; } = DisplayModes.Grid;
        public enum DisplayModes
        {
            Grid,
            Tree
        }

        /// <summary>
        /// Shown in the header after Resources.SelectTitle and a space.
        /// </summary>
        [Parameter] public string Title { get; set; } = "Select";


        /// <summary>
        /// The one search holder. Text follows the search box, Kind is exposed as SearchKind, and
        /// dgSearch fills SearchText and IdList just before each query.
        /// </summary>
        private ServerSelectSH Search { get; set; } = new();
        /// <summary>
        /// Derived from IsMultiSelect; the grid and tree list column builders both test this grid
        /// value to decide on a checkbox column.
        /// </summary>
        private GridSelectionMode SelectionMode => IsMultiSelect ? GridSelectionMode.Multiple : GridSelectionMode.Single;
        private TreeListSelectionMode TreeListSelectionMode => IsMultiSelect ? TreeListSelectionMode.Multiple : TreeListSelectionMode.Single;

        /// <summary>
        /// Emits the styles, a breakpoint listener and the popup. Body and footer are passed as
        /// templates that ignore the popup context and call BuildBody and BuildFooter, so both are
        /// rebuilt whenever the popup content renders. The callbacks are created with this
        /// component as receiver, so Blazor re-renders it after each one runs; that is what makes
        /// writes like IsXSmallScreen = value show up.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, DialogStyles);

            builder.OpenComponent<DxLayoutBreakpoint>(1);
            builder.AddComponentParameter(2, "DeviceSize", DeviceSize.XSmall);
            builder.AddComponentParameter(3, "IsActive", IsXSmallScreen);
            builder.AddComponentParameter(4, "IsActiveChanged", EventCallback.Factory.Create<bool>(this, value => { IsXSmallScreen = value; }));
            builder.CloseComponent();

            builder.OpenComponent<DxPopup>(5);
            builder.AddComponentParameter(6, "CssClass", "responsive-popup");
            builder.AddComponentParameter(7, "HeaderText", Resources.SelectTitle + " " + Title);
            // On extra-small screens the footer is dropped because BuildBody renders Cancel and
            // Select next to the search box.
            builder.AddComponentParameter(8, "ShowFooter", !IsXSmallScreen);
            builder.AddComponentParameter(9, "AllowResize", true);
            builder.AddComponentParameter(10, "AllowDrag", true);
            // Clicks outside do not close the popup, so closing goes through the close button or
            // the Cancel/Select handlers, which all reach CloseModal.
            builder.AddComponentParameter(11, "CloseOnOutsideClick", false);
            // Loading starts here rather than in OpenSelection, once the popup has actually
            // appeared.
            builder.AddComponentParameter(12, "Shown", EventCallback.Factory.Create<PopupShownEventArgs>(this, DxPopup_Shown));
            // Routes the header close button through HandleCancel, so hosts get the same cancel
            // callbacks as from the Cancel button.
            builder.AddComponentParameter(13, "CloseButtonClick", EventCallback.Factory.Create(this, HandleCancel));
            builder.AddComponentParameter(14, "ShowCloseButton", true);
            builder.AddComponentParameter(15, "Visible", IsVisible);
            // Keeps IsVisible in step if the popup changes its own visibility.
            builder.AddComponentParameter(16, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => { IsVisible = value; }));
            builder.AddComponentParameter(17, "BodyTemplate", (RenderFragment<IPopupElementInfo>)(context => BuildBody));
            builder.AddComponentParameter(18, "FooterTemplate", (RenderFragment<IPopupElementInfo>)(context => BuildFooter));
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out a top row with the optional type combo, the search box and either the search
        /// button or, on small screens, Cancel and Select. The results sit below inside a loading
        /// panel.
        /// </summary>
        private void BuildBody(RenderTreeBuilder builder)
        {
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "p-3");

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "container-fluid p-3");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "row g-3 gx-md-4 align-items-md-center");

            // ShowingDeopDown also sets _includeLeads for the WithLeads kinds, so this render-time
            // call can change that field.
            if (ShowingDeopDown())
            {
                builder.OpenElement(26, "div");
                builder.AddAttribute(27, "class", "col-12 col-md-2 d-none d-md-block");
                builder.OpenElement(28, "label");
                builder.AddAttribute(29, "class", "demo-text mb-1 mb-md-0");
                builder.AddAttribute(30, "for", "SelectionDialogType");
                builder.AddContent(31, Resources.Type);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "col-12 col-md-10");
                builder.OpenComponent<WebDxComboBox<SelectionKinds>>(34);
                builder.AddComponentParameter(35, "Value", SelectionKind);
                // A change goes through OnSelectionKindChanged, which rewrites Search.Kind,
                // refreshes CanAddOrEdit and searches again.
                builder.AddComponentParameter(36, "ValueChanged", EventCallback.Factory.Create<SelectionKinds>(this, OnSelectionKindChanged));
                builder.AddComponentParameter(37, "Enum", SelectionKinds.Employee);
                builder.AddComponentParameter(38, "IsForm", false);
                builder.AddComponentParameter(39, "InputId", "SelectionDialogType");
                builder.AddComponentParameter(40, "CssClass", "w-100");
                builder.AddComponentParameter(41, "ClearButtonDisplayMode", false);
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "col-12 col-md-2 d-none d-md-block");
            builder.OpenElement(44, "label");
            builder.AddAttribute(45, "class", "demo-text mb-1 mb-md-0");
            builder.AddAttribute(46, "for", "SelectionDialogSearchBox");
            builder.AddContent(47, Resources.Search);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "col-12 col-md-7");
            builder.OpenComponent<DxSearchBox>(50);
            builder.AddComponentParameter(51, "InputId", "SelectionDialogSearchBox");
            builder.AddComponentParameter(52, "Text", Search.Text);
            // Shares Grid_KeyDown with the result controls, so Enter in the search box confirms
            // the current selection and the arrow keys move the focused result row.
            builder.AddComponentParameter(53, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, Grid_KeyDown));
            builder.AddComponentParameter(54, "CssClass", "w-100");
            builder.AddComponentParameter(55, "TextChanged", EventCallback.Factory.Create<string>(this, OnTextChanged));
            // With delayed input, TextChanged fires after typing pauses for 1000 ms, and each
            // firing runs a search through OnTextChanged; the button reruns the search without new
            // text.
            builder.AddComponentParameter(56, "BindValueMode", BindValueMode.OnDelayedInput);
            builder.AddComponentParameter(57, "InputDelay", (int?)1000);
            builder.AddComponentParameter(58, "NullText", Resources.EnterSearchTextAndPressButton);
            builder.AddComponentParameter(59, "ClearButtonDisplayMode", DataEditorClearButtonDisplayMode.Auto);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "class", "col-12 col-md-3 d-flex justify-content-end ps-md-2");
            // The footer is hidden at this size, so Cancel and Select are repeated here with the
            // same handlers and the same enable rule as in BuildFooter.
            if (IsXSmallScreen)
            {
                builder.OpenComponent<DxButton>(62);
                builder.AddComponentParameter(63, "Text", Resources.Cancel);
                builder.AddComponentParameter(64, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCancel));
                builder.AddComponentParameter(65, "RenderStyle", ButtonRenderStyle.Secondary);
                builder.AddComponentParameter(66, "CssClass", "me-2");
                builder.CloseComponent();

                builder.OpenComponent<DxButton>(67);
                builder.AddComponentParameter(68, "Text", Resources.SelectTitle);
                builder.AddComponentParameter(69, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, HandleConfirm));
                builder.AddComponentParameter(70, "Enabled", IsSelectionAvailable);
                builder.AddComponentParameter(71, "RenderStyle", ButtonRenderStyle.Primary);
                builder.CloseComponent();
            }
            else
            {
                builder.AddContent(72, RenderSearchButton());
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(73, "div");
            builder.AddAttribute(74, "class", "position-relative");
            builder.OpenComponent<DxLoadingPanel>(75);
            // While isSearching is true the panel shades and blocks the results; the indicator
            // area is hidden because the search button shows its own wait indicator.
            builder.AddComponentParameter(76, "IsContentBlocked", true);
            builder.AddComponentParameter(77, "ApplyBackgroundShading", true);
            builder.AddComponentParameter(78, "IndicatorAreaVisible", false);
            builder.AddComponentParameter(79, "Text", Resources.FetchingData);
            builder.AddComponentParameter(80, "Visible", isSearching);
            builder.AddComponentParameter(81, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => { isSearching = value; }));
            builder.AddComponentParameter(82, "ChildContent", (RenderFragment)BuildResults);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Builds an optional side tree in a col-3 column, then either the grid or the tree list,
        /// both bound to Data.
        /// </summary>
        private void BuildResults(RenderTreeBuilder builder)
        {
            builder.OpenElement(100, "div");
            builder.AddAttribute(101, "class", "row g-3");

            if (ShowParent)
            {
                builder.OpenElement(102, "div");
                builder.AddAttribute(103, "class", "col-3");
                builder.OpenElement(104, "div");
                builder.AddAttribute(105, "class", "border rounded p-2 dx-popup-content");
                builder.AddAttribute(106, "style", "height: 367px;");
                builder.OpenComponent<DxTreeView>(107);
                builder.AddComponentParameter(108, "Data", ParentData);
                builder.AddComponentParameter(109, "AllowSelectNodes", true);
                builder.AddComponentParameter(110, "SelectionChanged", EventCallback.Factory.Create<TreeViewNodeEventArgs>(this, OnTreeSelectionChanged));
                // Text, Key and ParentKey are property names read from the ParentData items, so
                // those items must expose Name, Id and Parent.Id.
                builder.AddComponentParameter(111, "DataMappings", (RenderFragment)(mappings =>
                {
                    mappings.OpenComponent<DxTreeViewDataMapping>(112);
                    mappings.AddComponentParameter(113, "Text", "Name");
                    mappings.AddComponentParameter(114, "Key", "Id");
                    mappings.AddComponentParameter(115, "ParentKey", "Parent.Id");
                    mappings.CloseComponent();
                }));
                builder.AddComponentReferenceCapture(116, value => ParentTreeView = (DxTreeView)value);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(117, "div");
            builder.AddAttribute(118, "class", ContentClassCss);

            // DisplayModes has two values, so exactly one of these two blocks renders and only its
            // reference is captured.
            if (DisplayMode == DisplayModes.Grid)
            {
                builder.OpenComponent<DxGrid>(119);
                builder.AddComponentParameter(120, "Data", Data);
                builder.AddComponentParameter(121, "FocusedRowEnabled", true);
                builder.AddComponentParameter(122, "SelectionMode", SelectionMode);
                builder.AddComponentParameter(123, "AllowSelectRowByClick", true);
                // The handler body is empty, but a callback created with this component as
                // receiver still makes Blazor re-render it, which updates the Select and Edit
                // buttons from IsSelectionAvailable.
                builder.AddComponentParameter(124, "SelectedDataItemsChanged", EventCallback.Factory.Create<IReadOnlyList<object>>(this, GridSelectedDataItemsChanged));
                builder.AddComponentParameter(125, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, Grid_KeyDown));
                // A double-click confirms, the same as the Select button.
                builder.AddComponentParameter(126, "RowDoubleClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, OnRowDoubleClick));
                builder.AddComponentParameter(127, "PageSize", 10);
                builder.AddComponentParameter(128, "PagerVisible", true);
                builder.AddComponentParameter(129, "Columns", (RenderFragment)BuildGridColumns);
                builder.AddComponentReferenceCapture(130, value => Grid = (DxGrid)value);
                builder.CloseComponent();
            }

            if (DisplayMode == DisplayModes.Tree)
            {
                builder.OpenComponent<DxTreeList>(131);
                builder.AddComponentParameter(132, "Data", Data);
                // Rows are nested by matching each item's Parent.Id to another item's Id.
                builder.AddComponentParameter(133, "KeyFieldName", "Id");
                builder.AddComponentParameter(134, "ParentKeyFieldName", "Parent.Id");
                builder.AddComponentParameter(135, "FocusedRowEnabled", true);
                builder.AddComponentParameter(136, "SelectionMode", TreeListSelectionMode);
                builder.AddComponentParameter(137, "AllowSelectRowByClick", true);
                builder.AddComponentParameter(138, "SelectedDataItemsChanged", EventCallback.Factory.Create<IReadOnlyList<object>>(this, GridSelectedDataItemsChanged));
                builder.AddComponentParameter(139, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, Grid_KeyDown));
                builder.AddComponentParameter(140, "RowDoubleClick", EventCallback.Factory.Create<TreeListRowClickEventArgs>(this, OnTreeListRowDoubleClick));
                builder.AddComponentParameter(141, "ShowAllRows", true);
                builder.AddComponentParameter(142, "VirtualScrollingEnabled", true);
                builder.AddComponentParameter(143, "CssClass", "treelist");
                builder.AddComponentParameter(144, "PageSize", 10);
                builder.AddComponentParameter(145, "PagerVisible", true);
                builder.AddComponentParameter(146, "Columns", (RenderFragment)BuildTreeListColumns);
                builder.AddComponentReferenceCapture(147, value => TreeList = (DxTreeList)value);
                builder.CloseComponent();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The checkbox column is added only in multiple mode. Code gets 15% width and the
        /// WebHelper.FormatNumber display format, Name takes the rest, and the host's ExtraColumn
        /// follows.
        /// </summary>
        private void BuildGridColumns(RenderTreeBuilder builder)
        {
            if (SelectionMode == GridSelectionMode.Multiple)
            {
                builder.OpenComponent<DxGridSelectionColumn>(150);
                builder.AddComponentParameter(151, "Width", "30px");
                builder.CloseComponent();
            }
            builder.OpenComponent<DxGridDataColumn>(152);
            builder.AddComponentParameter(153, "FieldName", "Code");
            builder.AddComponentParameter(154, "Caption", Resources.Code);
            builder.AddComponentParameter(155, "Width", "15%");
            builder.AddComponentParameter(156, "DisplayFormat", WebHelper.FormatNumber);
            builder.CloseComponent();

            builder.OpenComponent<DxGridDataColumn>(157);
            builder.AddComponentParameter(158, "FieldName", "Name");
            builder.AddComponentParameter(159, "Caption", Resources.Name);
            builder.CloseComponent();

            builder.AddContent(160, ExtraColumn);
        }

        private void BuildTreeListColumns(RenderTreeBuilder builder)
        {
            // Tests the grid's SelectionMode; it is equivalent here because both modes are derived
            // from IsMultiSelect.
            if (SelectionMode == GridSelectionMode.Multiple)
            {
                builder.OpenComponent<DxTreeListSelectionColumn>(170);
                builder.AddComponentParameter(171, "Width", "30px");
                builder.CloseComponent();
            }
            builder.OpenComponent<DxTreeListDataColumn>(172);
            builder.AddComponentParameter(173, "FieldName", "Code");
            builder.AddComponentParameter(174, "Caption", Resources.Code);
            builder.AddComponentParameter(175, "Width", "15%");
            builder.AddComponentParameter(176, "DisplayFormat", WebHelper.FormatNumber);
            builder.CloseComponent();

            builder.OpenComponent<DxTreeListDataColumn>(177);
            builder.AddComponentParameter(178, "FieldName", "Name");
            builder.AddComponentParameter(179, "Caption", Resources.Name);
            builder.CloseComponent();

            builder.AddContent(180, ExtraColumn);
        }

        /// <summary>
        /// The left side holds Add and Edit, and they render only when the session is a management
        /// one and CanAddOrEdit is set; the right side holds Cancel and Select.
        /// </summary>
        private void BuildFooter(RenderTreeBuilder builder)
        {
            builder.OpenElement(200, "div");
            builder.AddAttribute(201, "class", "ps-3 pe-3 pb-3");
            builder.OpenElement(202, "div");
            builder.AddAttribute(203, "class", "d-flex w-100 justify-content-between align-items-center flex-wrap");

            builder.OpenElement(204, "div");
            builder.AddAttribute(205, "class", "d-flex align-items-center");
            if (SessionService.IsManagement && CanAddOrEdit)
            {
                builder.OpenComponent<DxButton>(206);
                builder.AddComponentParameter(207, "Text", Resources.Add);
                builder.AddComponentParameter(208, "RenderStyle", ButtonRenderStyle.Success);
                builder.AddComponentParameter(209, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, btnAdd));
                builder.AddComponentParameter(210, "CssClass", "me-2");
                builder.CloseComponent();

                builder.OpenComponent<DxButton>(211);
                builder.AddComponentParameter(212, "Text", Resources.Edit);
                // Edit uses the same rule as Select because btnEdit needs a selected row.
                builder.AddComponentParameter(213, "Enabled", IsSelectionAvailable);
                builder.AddComponentParameter(214, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, btnEdit));
                builder.AddComponentParameter(215, "RenderStyle", ButtonRenderStyle.Info);
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.OpenElement(216, "div");
            builder.AddAttribute(217, "class", "d-flex align-items-center");
            builder.OpenComponent<DxButton>(218);
            builder.AddComponentParameter(219, "Text", Resources.Cancel);
            builder.AddComponentParameter(220, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCancel));
            builder.AddComponentParameter(221, "RenderStyle", ButtonRenderStyle.Secondary);
            builder.AddComponentParameter(222, "CssClass", "me-2");
            builder.CloseComponent();

            builder.OpenComponent<DxButton>(223);
            builder.AddComponentParameter(224, "Text", Resources.SelectTitle);
            builder.AddComponentParameter(225, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, HandleConfirm));
            builder.AddComponentParameter(226, "Enabled", IsSelectionAvailable);
            builder.AddComponentParameter(227, "RenderStyle", ButtonRenderStyle.Primary);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        // Render fragment for the button inside the search box
        private RenderFragment RenderSearchButton() => (builder) =>
        {
            // Rebuilt on each render. The button is disabled while isSearching, and its content
            // ignores the context argument and shows a wait indicator next to btnSearchText.
            builder.OpenComponent<DxButton>(300);
            builder.AddComponentParameter(301, "Enabled", !isSearching);
            builder.AddComponentParameter(302, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, OnSearchButtonClick));
            builder.AddComponentParameter(303, "RenderStyle", ButtonRenderStyle.Primary);
            builder.AddComponentParameter(304, "CssClass", "w-auto");
            builder.AddComponentParameter(305, "ChildContent", (RenderFragment<RenderFragment>)(context => content =>
            {
                content.OpenElement(306, "div");
                content.AddAttribute(307, "class", "d-flex");
                content.OpenComponent<DxWaitIndicator>(308);
                content.AddComponentParameter(309, "Visible", isSearching);
                content.CloseComponent();
                content.OpenElement(310, "span");
                content.AddAttribute(311, "class", "mx-2");
                content.AddContent(312, btnSearchText);
                content.CloseElement();
                content.CloseElement();
            }));
            builder.CloseComponent();
        };

        /// <summary>
        /// False until the first SelectionNavigateTo call returns in DxPopup_Shown; it is refreshed
        /// on each kind change and gates the Add and Edit buttons.
        /// </summary>
        bool CanAddOrEdit;


        /// <summary>
        /// Seeds the search text and clears any side-tree filter from an earlier opening; loading
        /// waits for the popup's Shown event. StateHasChanged is called explicitly because a host's
        /// direct method call does not trigger a re-render the way an event callback does.
        /// </summary>
        public async void OpenSelection(string searchText = "")
        {
            Search.Text = searchText;
            ParentIdList = null;
            IsVisible = true;

            StateHasChanged();

        }
        /// <summary>
        /// Runs in a fixed order: it asks SelectionNavigateTo for the add/edit permission, sets the
        /// combo kind, loads the side tree when shown, then searches. For example, SearchKind
        /// HotelWithLeads gives SelectionKind Hotel with _includeLeads true, so a later switch to
        /// Chain searches ChainWithLeads. Any exception is shown in the message box and stops the
        /// remaining steps.
        /// </summary>
        public async void DxPopup_Shown()
        {
            try
            {
                CanAddOrEdit = await NavigationManagerExtinctions.SelectionNavigateTo(JS, SearchKind);

                if (ShowingDeopDown())
                {
                    switch (SearchKind)
                    {
                        case SearchKinds.Chain:
                        case SearchKinds.ChainWithLeads:

                            SelectionKind = SelectionKinds.Chain;
                            _includeLeads = SearchKind == SearchKinds.ChainWithLeads;
                            break;
                        case SearchKinds.Hotel:
                        case SearchKinds.HotelWithLeads:

                            SelectionKind = SelectionKinds.Hotel;
                            _includeLeads = SearchKind == SearchKinds.HotelWithLeads;
                            break;
                        // Employee leaves _includeLeads as it was.
                        case SearchKinds.Employee:
                            SelectionKind = SelectionKinds.Employee;
                            break;
                        default:
                            break;
                    }
                }

                // The tree loads before the first search, and ParentIdList is still null at that
                // point, so the first result list has no parent filter.
                if (ShowParent)
                {
                    await LoadParentData();
                }
                await dgSearch();
            }
            catch (Exception ex)
            {
                MessageBox.ShowException(ex,"Error");
            }
        }

        /// <summary>
        /// Items for the side tree; they are loaded in LoadParentData and keep their previous value
        /// if that call fails.
        /// </summary>
        IEnumerable ParentData;

        /// <summary>
        /// Null means no parent filter. A side-tree selection sets it, OpenSelection clears it, and
        /// dgSearch copies it into Search.IdList on every search, so a chosen node keeps narrowing
        /// later text searches.
        /// </summary>
        IList<Guid> ParentIdList;
        /// <summary>
        /// Passes the current kind and an empty string; a failure is reported and leaves ParentData
        /// unchanged.
        /// </summary>
        private async Task LoadParentData()
        {
            try
            {
                ParentData = await _fdm.GetParentDataList(SearchKind, string.Empty);
            }
            catch (Exception ex)
            {
                MessageBox.ShowException(ex,"Error");
            }
        }
        /// <summary>
        /// Runs when a node is picked in the side tree; the new id list replaces the previous one
        /// before the search reruns.
        /// </summary>
        private async Task OnTreeSelectionChanged(TreeViewNodeEventArgs e)
        {
            try
            {
                // This collects the selected node together with its descendants; dgSearch passes
                // them with the search.
                ParentIdList = ParentTreeView.TreeSelectionChanged_GetIdListwithChildren(e);
                await dgSearch();
            }
            catch (Exception ex)
            {
                MessageBox.ShowException(ex,"Error");
            }
        }

        /// <summary>
        /// Left empty on purpose: the callback exists so that each selection change re-renders the
        /// component, as noted where it is attached.
        /// </summary>
        void GridSelectedDataItemsChanged(IReadOnlyList<object> selection)
        {
        }


        private async Task OnRowDoubleClick(GridRowClickEventArgs e)
        {
            // We’ll treat a double-click as a “confirm selection”
            // (same behavior as clicking “Select”)
            await HandleConfirm();
        }

        /// <summary>
        /// Tree list counterpart of OnRowDoubleClick; it also confirms.
        /// </summary>
        private async Task OnTreeListRowDoubleClick(TreeListRowClickEventArgs e)
        {
            await HandleConfirm();
        }

        /// <summary>
        /// All confirm paths (Select buttons, Enter, double-clicks) converge here.
        /// </summary>
        private async Task HandleConfirm()
        {
            await CloseModal(true);
        }
        /// <summary>
        /// Enter confirms. ArrowUp and ArrowDown move the focused row by one, clamped to the
        /// visible rows: with 10 rows, focus at 0 ignores ArrowUp and focus at 9 ignores ArrowDown.
        /// Other keys do nothing. It is async void, so callers cannot await it.
        /// </summary>
        private async void Grid_KeyDown(KeyboardEventArgs e)
        {
            switch (e.Key)
            {
                case "Enter":
                    await CloseModal(true);
                    break;

                case "ArrowUp":
                    if (DisplayMode == DisplayModes.Tree)
                    {
                        var currentIndex = TreeList.GetFocusedRowIndex();
                        if (currentIndex > 0) TreeList.SetFocusedRowIndex(currentIndex - 1);
                    }
                    else
                    {
                        var currentIndex = Grid.GetFocusedRowIndex();
                        if (currentIndex > 0) Grid.SetFocusedRowIndex(currentIndex - 1);
                    }
                    break;

                case "ArrowDown":
                    if (DisplayMode == DisplayModes.Tree)
                    {
                        var currentTreeIndex = TreeList.GetFocusedRowIndex();
                        var totalTreeRows = TreeList.GetVisibleRowCount();
                        if (currentTreeIndex < totalTreeRows - 1)
                            TreeList.SetFocusedRowIndex(currentTreeIndex + 1);
                    }
                    else
                    {
                        var currentIndex = Grid.GetFocusedRowIndex();
                        var totalRows = Grid.GetVisibleRowCount();
                        if (currentIndex < totalRows - 1)
                            Grid.SetFocusedRowIndex(currentIndex + 1);
                    }
                    break;
            }
        }
        private async Task HandleCancel()
        {
            await CloseModal();
        }
        /// <summary>
        /// Hides the popup, raises IsVisibleChanged, delivers the result, and then clears
        /// Search.Text so the next opening starts empty unless OpenSelection supplies text. When
        /// IsMultiSelect is set but there is no multi handler, the single branch runs and reports
        /// SelectedDataItem instead.
        /// </summary>
        private async Task CloseModal(bool isSelect = false)
        {
            IsVisible = false;
            if (IsVisibleChanged.HasDelegate)
            {
                await IsVisibleChanged.InvokeAsync(IsVisible);
            }
            if (isSelect)
            {
                if (IsMultiSelect && OnMultipleSelection.HasDelegate)
                {
                    IEnumerable selectedList;
                    if (DisplayMode == DisplayModes.Tree)
                    {
                        // Cast and ToList copy the selected references into a new list before it
                        // is passed to _fdm.SelectedList and then to the host.
                        selectedList = TreeList.SelectedDataItems.Cast<object>().ToList();
                    }
                    else
                    {

                        selectedList = Grid.SelectedDataItems.Cast<object>().ToList();
                    }

                    selectedList = await _fdm.SelectedList(selectedList);

                    await OnMultipleSelection.InvokeAsync(selectedList);

                }
                else //if single
                {
                    if (OnSingleSelection.HasDelegate)
                    {
                        // Declared dynamic, so the _fdm.SelectedModel call below is bound at run
                        // time against the item's actual type.
                        dynamic selectedItem;
                        if (DisplayMode == DisplayModes.Tree)
                        {
                            selectedItem = TreeList.SelectedDataItem;
                        }
                        else
                        {
                            selectedItem = Grid.SelectedDataItem;
                        }

                        selectedItem = await _fdm.SelectedModel(selectedItem);

                        await OnSingleSelection.InvokeAsync(selectedItem);
                    }
                }
            }
            else { 
                // On cancel, multi-select hosts get an empty list and single-select hosts get
                // null, so a handler can tell a cancel from a choice.
                if (IsMultiSelect && OnMultipleSelection.HasDelegate)
                {
                    await OnMultipleSelection.InvokeAsync(new List<object>());

                }
                else //if single
                {
                    if (OnSingleSelection.HasDelegate)
                    {
                        await OnSingleSelection.InvokeAsync(null);
                    }
                }

            }

            Search.Text = string.Empty;
        }

        /// <summary>
        /// Reruns the search with the text already in Search.Text.
        /// </summary>
        private async void OnSearchButtonClick(MouseEventArgs args)
        {
            await dgSearch();
        }

        /// <summary>
        /// A cleared box arrives as null and is stored as an empty string before searching.
        /// </summary>
        private async void OnTextChanged(string newValue)
        {
            Search.Text = newValue ?? string.Empty;
            await  dgSearch();
        }

        /// <summary>
        /// Clears both selections and re-renders before the await so the loading panel appears,
        /// runs the query, and resets isSearching in finally, even after an error. In single mode
        /// it then selects row 0 of the grid or, if the grid has no rows, of the tree list, so
        /// Select and Enter act on the first hit right away; errors from that step are ignored.
        /// </summary>
        private async Task dgSearch()
        {
            try
            {
                isSearching = true;
                Grid?.ClearSelection();
                TreeList?.ClearSelection();
                StateHasChanged();
                // The lookups read the typed text as SearchText.
                Search.SearchText = Search.Text;
                // ParentIdList is passed as it is, including null when no tree node has been
                // picked.
                Search.IdList = ParentIdList;
                // The host's original Data is not kept; each search replaces it.
                this.Data = await _fdm.SearchBy(Search);
            }
            catch (Exception ex)
            {
                MessageBox.ShowException(ex,"Error");
            }
            finally
            {
                isSearching = false;
                StateHasChanged();
                try
                {
                    if (!IsMultiSelect)
                    {
                        if (Grid?.GetVisibleRowCount() > 0)
                            Grid.SelectRow(0, true);
                        else if (TreeList?.GetVisibleRowCount() > 0)
                            TreeList.SelectRow(0, true);
                    }
                }
                catch (Exception)
                { }
            }
        }
        /// <summary>
        /// Maps the combo choice back into Search.Kind, keeping the leads variant: with
        /// _includeLeads true, choosing Chain gives ChainWithLeads. It then refreshes CanAddOrEdit
        /// for the new kind and searches again; ParentIdList is left unchanged.
        /// </summary>
        private async Task OnSelectionKindChanged(SelectionKinds value)
        {
            SelectionKind = value;
            switch (value)
            {
                case SelectionKinds.Chain:
                    Search.Kind = _includeLeads ? SearchKinds.ChainWithLeads : SearchKinds.Chain;
                    break;
                case SelectionKinds.Hotel:
                    Search.Kind = _includeLeads ? SearchKinds.HotelWithLeads : SearchKinds.Hotel;
                    break;
                case SelectionKinds.Employee:
                    Search.Kind = SearchKinds.Employee;
                    break;
                default:
                    break;
            }

            CanAddOrEdit = await NavigationManagerExtinctions.SelectionNavigateTo(JS, SearchKind);


            await dgSearch();

        }

        /// <summary>
        /// Returns true for Chain, Hotel, their WithLeads variants and Employee, and false for any
        /// other kind, such as EmployeeTree. For the WithLeads kinds it also sets _includeLeads to
        /// true; it never sets it to false.
        /// </summary>
        public bool ShowingDeopDown()
        {
            switch (Search.Kind)
            {
                case SearchKinds.Chain:
                case SearchKinds.Hotel:
                    return true;
                case SearchKinds.ChainWithLeads:
                case SearchKinds.HotelWithLeads:
                    _includeLeads = true;
                    return true;
                case SearchKinds.Employee:
                    return true;
                default:
                    break;
            }
            return false;
        }


       
        /// <summary>
        /// Asks SelectionNavigateTo to go to the add target for the current kind; the dialog is not
        /// closed here.
        /// </summary>
        private async Task btnAdd(MouseEventArgs e)
        {
            try
            {

                await NavigationManagerExtinctions.SelectionNavigateTo(JS, SearchKind, add: true);
            }
            catch (Exception ex)
            {
                MessageBox.ShowException(ex,"Error");
            }
        }

        /// <summary>
        /// Reads the selected item for the current DisplayMode and returns silently when there is
        /// none. Only items that are AppBaseEntity pass their Id to SelectionNavigateTo; any other
        /// item type does nothing.
        /// </summary>
        private async Task btnEdit(MouseEventArgs e)
        {
            try
            {

                object selectedItem;
                if (DisplayMode == DisplayModes.Tree)
                {
                    selectedItem = TreeList.SelectedDataItem;
                }
                else
                {
                    selectedItem = Grid.SelectedDataItem;
                }
                if (selectedItem == null)
                {
                    return;
                }

                if (selectedItem is AppBaseEntity appBase)
                {
                    await NavigationManagerExtinctions.SelectionNavigateTo(JS, SearchKind, appBase.Id, true);
                }
            }
            catch (Exception ex)
            {
                MessageBox.ShowException(ex,"Error");
            }
        }



    }
}
