/*
 * Lists the classifications of one kind as a tree. The PageMode setter parses the route value into
 * the kind, stores it in the Search object and adds it as a suffix to FormID. The first load, and
 * any later change of kind, runs dgSearch, which fills ClassificationList from GetAllBy(Search).
 * The toolbar creates a record, edits or deletes the focused row, or refreshes the list. A
 * double-click triggers the toolbar's Edit button, and focusing a row passes that row's code to
 * the toolbar.
 */
using Data.Localization;
using Data.VO.Commons;
using Data.VO.Online;
using DevExpress.Blazor;
using FDM.Commons;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using WebCommon.Base;
using WebCommon.Services.Page;
using WebControls.Controls.ToolStrip;
using static FDM.Commons.ClassificationFDM;

namespace WebCommon.Components.Pages.Commons
{
    [PageInfo(WebMenuVO.PageRoutes.Classification)]
    [Route("/General/Classification/{PageMode}")]
    [ServerRenderMode]

    public class PageClassificationList : PageBase
    {
        /// <summary>
        /// Starts as an empty list so the tree and the footer count can render before the first
        /// search returns.
        /// </summary>
        private IList<ClassificationVO> ClassificationList { get; set; } = new List<ClassificationVO>();
        private ClassificationFDM _fdm = new ClassificationFDM();
        private Search Search = new Search();

        private string Code { get; set; }
        private ITreeList TreeList { get; set; }
        private string _baseFormID;
        /// <summary>
        /// The kind last searched. OnParametersSetAsync compares it with the route's kind and
        /// reloads only when the two differ, for example after moving from Product to City on the
        /// same page instance.
        /// </summary>
        private ClassificationVO.ClassificationTypes? _loadedType;

        [Parameter]
        public new string PageMode
        {
            get => base.PageMode;
            set
            {
                base.PageMode = value;
                if (Enum.TryParse<ClassificationVO.ClassificationTypes>(value, true, out var mode))
                {
                    ClassificationType = mode;
                    // Appends the kind to FormID so that each kind keeps its own form identity,
                    // for example "X_Product". The suffix always goes on the FormID held at the
                    // first parse, so only the current kind appears.
                    _baseFormID ??= FormID;
                    FormID = $"{_baseFormID}_{ClassificationType}";
                }
                else
                {
                    NavigateToErroPage($"Invalid PageMode: {value}");
                }
            }
        }
        /// <summary>
        /// The kind is kept inside Search, so each query that dgSearch sends carries the route's
        /// kind. Before the first parse it reads as the enum's default value.
        /// </summary>
        public ClassificationVO.ClassificationTypes ClassificationType
        {
            get
            {
                return Search.ClassificationType;
            }

            set
            {
                Search.ClassificationType = value;
            }
        }

        protected override async Task OnInitializedAsync()
        {
            try
            {
                _loadedType = ClassificationType;
                await dgSearch();
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            // On the first pass after OnInitializedAsync the kinds match, so this returns and the
            // list is not fetched a second time.
            if (_loadedType == ClassificationType) return;
            _loadedType = ClassificationType;
            await dgSearch();
        }

        /// <summary>
        /// dgSearch catches its own errors; when a fetch fails, the old list stays on screen.
        /// </summary>
        private async Task dgSearch()
        {
            try
            {
                ClassificationList = await _fdm.GetAllBy(Search);
                StateHasChanged();
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        private async Task ToolStrip_ButtonClick(ToolStripButtonClickEventArgs e)
        {
            try
            {
                switch (e.ButtonType)
                {
                    case ToolStrip.ToolStripButtonType.New:
                        NavigateToNew(WebMenuVO.PageRoutes.Classification, PageMode: ClassificationType);
                        return;
                    case ToolStrip.ToolStripButtonType.Edit:
                        Edit();
                        return;
                    case ToolStrip.ToolStripButtonType.Delete:
                        await Delete();
                        return;
                    case ToolStrip.ToolStripButtonType.Refresh:
                        await dgSearch();
                        return;
                    default:
                        return;
                }
            }
            catch (Exception ex) { ShowException(ex, "Error"); }
        }

        /// <summary>
        /// Copies the focused row's Code into Code, which goes to the toolbar on the next render.
        /// With no focused row, no tree yet, or a row that is not a ClassificationVO, Code is left
        /// unchanged.
        /// </summary>
        private async Task TreeList_FocusedRowChanged(TreeListFocusedRowChangedEventArgs e)
        {
            if (TreeList == null || TreeList.GetFocusedRowIndex() < 0) return;
            if (TreeList.GetDataItem(TreeList.GetFocusedRowIndex()) is ClassificationVO entity == false) return;
            Code = entity.Code;
        }

        private async Task TreeList_RowDoubleClick(TreeListRowClickEventArgs e)
        {
            // Looks up the toolbar's Edit button and clicks it, so a double-click takes the same
            // path as the Edit button in ToolStrip_ButtonClick.
            await ToolStripFilters[ToolStrip.ToolStripButtonType.Edit]?.PerformClick();
        }

        /// <summary>
        /// Opens the focused row's record on the edit route for the current kind. Nothing happens
        /// when no row is focused.
        /// </summary>
        private void Edit()
        {
            if (TreeList.GetFocusedRowIndex() < 0) return;
            if (TreeList.GetDataItem(TreeList.GetFocusedRowIndex()) is ClassificationVO entity == false) return;
            NavigateTo(WebMenuVO.PageRoutes.Classification, entity.Id, PageMode: ClassificationType);
        }

        /// <summary>
        /// Deletes the focused row's record, shows the message that Delete returns, then searches
        /// again so the tree no longer shows the removed row.
        /// </summary>
        private async Task Delete()
        {
            if (TreeList.GetFocusedRowIndex() < 0) return;
            if (TreeList.GetDataItem(TreeList.GetFocusedRowIndex()) is ClassificationVO entity == false) return;
            ShowMessage(await _fdm.Delete(entity), "Confirmation");
            await dgSearch();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(2, Resources.Classification);
                title.AddContent(3, " - ");
                title.AddContent(4, ClassificationType);
            }));
            builder.CloseComponent();

            builder.OpenElement(5, "h3");
            builder.AddContent(6, Resources.Classification);
            builder.AddContent(7, " - ");
            builder.AddContent(8, ClassificationType);
            builder.CloseElement();

            builder.OpenComponent<WebToolStripFilters>(9);
            builder.AddComponentParameter(10, "ToolStripMode", WebToolStripFilters.ToolStripModes.List);
            builder.AddComponentParameter(11, "Mode", WebToolStripFilters.SearchCardMode.Tree);
            builder.AddComponentParameter(12, "Code", Code);
            builder.AddComponentParameter(13, "SearchText", "Search.Code");
            builder.AddComponentParameter(14, "OnButtonClick", EventCallback.Factory.Create<ToolStripButtonClickEventArgs>(this, ToolStrip_ButtonClick));
            builder.AddComponentReferenceCapture(15, value => ToolStripFilters = (WebToolStripFilters)value);
            builder.CloseComponent();

            builder.OpenComponent<DxTreeList>(16);
            builder.AddComponentParameter(17, "Data", ClassificationList);
            builder.AddComponentParameter(18, "CssClass", "w-100");
            builder.AddComponentParameter(19, "KeyFieldName", "Id");
            // The tree is built from the flat list: each row nests under the row whose Id equals
            // its Parent.Id.
            builder.AddComponentParameter(20, "ParentKeyFieldName", "Parent.Id");
            builder.AddComponentParameter(21, "ShowFilterRow", true);
            builder.AddComponentParameter(22, "AllowSelectRowByClick", true);
            builder.AddComponentParameter(23, "FocusedRowEnabled", true);
            builder.AddComponentParameter(24, "VirtualScrollingEnabled", true);
            builder.AddComponentParameter(25, "FocusedRowChanged", EventCallback.Factory.Create<TreeListFocusedRowChangedEventArgs>(this, TreeList_FocusedRowChanged));
            builder.AddComponentParameter(26, "RowDoubleClick", EventCallback.Factory.Create<TreeListRowClickEventArgs>(this, TreeList_RowDoubleClick));
            builder.AddComponentParameter(27, "ShowAllRows", true);
            builder.AddAttribute(28, "Columns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<DxTreeListDataColumn>(29);
                columns.AddComponentParameter(30, "FieldName", "Code");
                columns.AddComponentParameter(31, "Caption", Resources.Code);
                columns.AddComponentParameter(32, "Width", "30%");
                columns.AddAttribute(33, "FooterTemplate", (RenderFragment<TreeListColumnFooterTemplateContext>)(context => footer =>
                {
                    footer.AddContent(34, Resources.Count);
                    footer.AddContent(35, ": ");
                    // The footer counts every loaded record in ClassificationList, not only the
                    // rows left visible after the filter row.
                    footer.AddContent(36, ClassificationList.Count);
                }));
                columns.CloseComponent();

                columns.OpenComponent<DxTreeListDataColumn>(37);
                columns.AddComponentParameter(38, "FieldName", "Name");
                columns.AddComponentParameter(39, "Caption", Resources.Name);
                columns.CloseComponent();
            }));
            // The tree reference is captured here after rendering; the focus, edit and delete
            // handlers read the focused row through it.
            builder.AddComponentReferenceCapture(40, value => TreeList = (DxTreeList)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders in interactive server mode with no prerender pass, so OnInitializedAsync's
        /// search runs only on the live circuit.
        /// </summary>
        private sealed class ServerRenderModeAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveServerRenderMode(prerender: false);
        }
    }
}
