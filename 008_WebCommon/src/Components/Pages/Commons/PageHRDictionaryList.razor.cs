/*
 * Lists the HR dictionary entries of one kind, which the route's PageMode segment selects, in a
 * DevExpress grid or, for departments, in a tree list. The PageMode setter parses the kind and
 * sets the form ID and title. OnInitializedAsync loads the entries through HRDictionaryFDM, and
 * OnParametersSetAsync loads them again when the kind changes. OnAfterRenderAsync then attaches
 * the view that is currently rendered to the tool strip. Toolbar clicks lead to new, edit, search,
 * supply-data and delete actions, which act on the focused row of whichever view is shown.
 */
using Data.DAO.Commons;
using Data.DAO.HR;
using Data.Localization;
using Data.VO.HR;
using Data.VO.Online;
using DevExpress.Blazor;
using FDM.HR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using WebCommon.Base;
using WebCommon.Extinctions;
using WebCommon.Services.Page;
using WebControls.Controls.Grid;
using WebControls.Controls.ToolStrip;
using static Data.VO.HR.HRDictionaryVO;
using static Data.VO.Online.WebMenuVO;
using static WebControls.Controls.ToolStrip.ToolStrip;
using static WebControls.Controls.ToolStrip.WebToolStripFilters;

namespace WebCommon.Components.Pages.Commons;

/// <summary>
/// The page is served at /General/HRDictionary/{PageMode}, where the last segment names an
/// EntityKinds value.
/// </summary>
[PageInfo(PageRoutes.HRDictionary)]
[Route($"/General/{nameof(PageRoutes.HRDictionary)}/{{PageMode}}")]
[PageHRDictionaryList.ServerRenderModeAttribute]
public class PageHRDictionaryList : PageBase
{
    /// <summary>
    /// Use either Grid or TreeList
    /// </summary>
    DxGrid Grid = default!;
    /// <summary>
    /// Only one of Grid and TreeList is rendered at a time, and the unrendered one keeps an old or
    /// default reference, so every use checks IsTreeList first.
    /// </summary>
    DxTreeList TreeList = default!;

    bool IsTreeList => EntityKind == EntityKinds.Department;

    /// <summary>
    /// Stays null until a PageMode parses, and dgSearch does nothing while it is null.
    /// </summary>
    EntityKinds? EntityKind;
    /// <summary>
    /// Holds the kind whose data was last loaded, so a parameter pass for the same kind does not
    /// fetch again.
    /// </summary>
    EntityKinds? LoadedKind;
    /// <summary>
    /// Set when the kind changes, so that the next render attaches the newly rendered grid or tree
    /// list to the tool strip.
    /// </summary>
    bool RebindDataView;

    [Parameter]
    public new string PageMode
    {
        get => base.PageMode;
        set
        {
            base.PageMode = value;

            // The parse ignores case, so "department" and "Department" give the same kind; if it
            // fails, EntityKind keeps its earlier value.
            if (Enum.TryParse(value, true, out EntityKinds entityKind))
            {
                EntityKind = entityKind;
                FormID = GetFormID(entityKind);
                PageTitle = DataHelper.GetDescriptionResource(entityKind);
            }
            else
                NavigateToErroPage($"Invalid PageMode: {value}");
        }
    }

    /// <summary>
    /// The grid footer count also reads this list.
    /// </summary>
    IList<HRDictionaryVO> HRDictionaryList = [];
    HRDictionaryFDM _fdm = new();
    string PageTitle = string.Empty;
    string SearchText = string.Empty;

    public PageHRDictionaryList() : base()
    {
        // Gives a default form ID before the route parameter arrives.
        FormID = "frmHRDictionaryList_Profession";
    }

    protected async override Task OnInitializedAsync()
    {
        try
        {
            // Parameters are set before initialization, so EntityKind is already parsed here;
            // recording it means the OnParametersSetAsync call that follows sees no change and
            // skips a second load.
            LoadedKind = EntityKind;
            await dgSearch();
        }
        catch (Exception ex)
        {
            ShowException(ex);
        }
    }

    protected async override Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        if (EntityKind == LoadedKind)
            return;
        try
        {
            LoadedKind = EntityKind;
            RebindDataView = true;
            await dgSearch();
        }
        catch (Exception ex)
        {
            ShowException(ex);
        }
    }

    /// <summary>
    /// SetDataView needs the component references captured during rendering, so it can only run
    /// after a render, either the first one or the one after a kind switch.
    /// </summary>
    protected async override Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender || RebindDataView)
        {
            RebindDataView = false;
            if (IsTreeList)
                ToolStripFilters.SetDataView(this, TreeList);
            else
                ToolStripFilters.SetDataView(this, Grid);
        }
    }

    /// <summary>
    /// Each kind maps to its own form ID, and any unlisted kind falls back to the Profession ID.
    /// </summary>
    private string GetFormID(EntityKinds entityKind)
    {
        return entityKind switch
        {
            EntityKinds.Profession => "frmHRDictionaryList_Profession",
            EntityKinds.Allowance => "frmHRDictionaryList_Allowance",
            EntityKinds.Deduction => "frmHRDictionaryList_Deduction",
            EntityKinds.OnceOffAllowance => "frmHRDictionaryList_OnceOffAllowance",
            EntityKinds.OnceOffDeduction => "frmHRDictionaryList_OnceOffDeduction",
            EntityKinds.Skills => "frmHRDictionaryList_Skills",
            EntityKinds.DocumentType => "frmHRDictionaryList_DocumentType",
            EntityKinds.LeaseAdditionalFee => "frmHRDictionaryList_LeaseAdditionalFee",
            EntityKinds.Department => "frmHRDictionaryTree_Department",
            _ => "frmHRDictionaryList_Profession",
        };
    }

    private async Task dgSearch()
    {
        // Nothing is loaded while the route has not yet given a valid kind.
        if (EntityKind == null)
            return;
        try
        {
            // Fetches the entries of the current kind, filtered by SearchText, through ShowLoading
            // with the JS runtime.
            HRDictionaryList = await _fdm.GetBy((EntityKind.Value), SearchText).ShowLoading(JS);
            
            // Asks for a re-render so the new list reaches the grid or tree list.
            StateHasChanged();
        }
        catch (Exception ex)
        {
            ShowException(ex);
        }
    }


    private async Task ToolStrip_ButtonClick(ToolStripButtonClickEventArgs e)
    {
        try
        {
            switch (e.ButtonType)
            {
                case ToolStripButtonType.New:
                    // The current kind is passed on, so the detail page opens for the same
                    // dictionary.
                    NavigateToNew(PageRoutes.HRDictionary, PageMode: EntityKind);
                    break;
                case ToolStripButtonType.Edit:
                    Edit();
                    break;
                case ToolStripButtonType.Search:
                    await dgSearch();
                    break;
                case ToolStripButtonType.GetData:
                    // Hands the already loaded list to the tool strip instead of fetching again.
                    e.DataSource = HRDictionaryList;
                    break;
                case ToolStripButtonType.Delete:
                    await Delete();
                    break;
                default:
                    break;
            }
        }
        catch (Exception ex)
        {
            ShowException(ex);
        }
    }

    private void Edit()
    {
        // Nothing happens when no row is focused.
        var item = GetFocusedHRDictionary();
        if (item == null)
            return;

        NavigateTo(PageRoutes.HRDictionary, item.Id, PageMode: EntityKind);
    }

    private async Task Delete()
    {
        var item = GetFocusedHRDictionary();
        if (item == null)
            return;

        // Shows the message returned by Delete, then reloads whether or not the delete succeeded.
        ShowMessage(await _fdm.Delete(item));
        await dgSearch();
    }

    private HRDictionaryVO? GetFocusedHRDictionary()
    {
        // A focused index below zero means no row is focused; the as cast gives null for any item
        // that is not an HRDictionaryVO.
        if (IsTreeList)
        {
            if (TreeList.GetFocusedRowIndex() < 0)
                return null;
            return TreeList.GetDataItem(TreeList.GetFocusedRowIndex()) as HRDictionaryVO;
        }
        else
        {
            if (Grid.GetFocusedRowIndex() < 0)
                return null;
            return Grid.GetDataItem(Grid.GetFocusedRowIndex()) as HRDictionaryVO;
        }
    }
    private async Task Grid_RowDoubleClick(GridRowClickEventArgs e)
    {
        // A double-click goes through the tool strip's Edit button, so it is handled the same way
        // as a click on Edit.
        await ToolStripFilters[ToolStripButtonType.Edit]?.PerformClick();
    }

    private async Task TreeList_RowDoubleClick(TreeListRowClickEventArgs e)
    {
        await ToolStripFilters[ToolStripButtonType.Edit]?.PerformClick();
    }

    /// <summary>
    /// The sequence numbers are fixed constants because Blazor's diffing matches frames by them
    /// between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
        // Sets the browser tab title to the same text as the heading.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, PageTitle)));
        builder.CloseComponent();

        builder.OpenElement(4, "h3");
        builder.AddContent(5, PageTitle);
        builder.CloseElement();

        builder.OpenComponent<WebToolStripFilters>(7);
        builder.AddComponentParameter(8, "ToolStripMode", ToolStripModes.List);
        builder.AddComponentParameter(9, "Mode", SearchCardMode.SearchOnly);
        builder.AddComponentParameter(10, "OnButtonClick",
            EventCallback.Factory.Create<ToolStripButtonClickEventArgs>(this, ToolStrip_ButtonClick));
        builder.AddComponentParameter(11, "SearchText", SearchText);
        // Only stores the typed text; the list is filtered again when the Search button runs
        // dgSearch.
        builder.AddComponentParameter(12, "SearchTextChanged",
            EventCallback.Factory.Create<string>(this, (string text) => { SearchText = text; }));
        // The tool strip reference is captured here and used by OnAfterRenderAsync and the
        // double-click handlers.
        builder.AddComponentReferenceCapture(13, component => ToolStripFilters = (WebToolStripFilters)component);
        builder.CloseComponent();

        // The tree list branch returns early, so the grid and the tree list are never rendered
        // together.
        if (IsTreeList)
        {
            builder.OpenComponent<DxTreeList>(14);
            builder.AddComponentParameter(15, "Data", HRDictionaryList);
            builder.AddComponentParameter(16, "CssClass", "w-100");
            builder.AddComponentParameter(17, "KeyFieldName", "Id");
            // Nests each department under the row whose Id equals its Parent.Id.
            builder.AddComponentParameter(18, "ParentKeyFieldName", "Parent.Id");
            builder.AddComponentParameter(19, "ShowFilterRow", true);
            builder.AddComponentParameter(20, "AllowSelectRowByClick", true);
            builder.AddComponentParameter(21, "FocusedRowEnabled", true);
            builder.AddComponentParameter(22, "RowDoubleClick",
                EventCallback.Factory.Create<TreeListRowClickEventArgs>(this, TreeList_RowDoubleClick));
            builder.AddComponentParameter(23, "ShowAllRows", true);
            builder.AddComponentParameter(24, "VirtualScrollingEnabled", true);
            builder.AddComponentParameter(25, "Columns", (RenderFragment)(columns =>
            {
                // Parent.Id is declared as a hidden column, so the hierarchy field is present
                // without being displayed.
                columns.OpenComponent<DxTreeListDataColumn>(26);
                columns.AddComponentParameter(27, "FieldName", "Parent.Id");
                columns.AddComponentParameter(28, "Visible", false);
                columns.CloseComponent();

                columns.OpenComponent<DxTreeListDataColumn>(30);
                columns.AddComponentParameter(31, "FieldName", "Code");
                columns.AddComponentParameter(32, "Caption", Resources.Code);
                columns.CloseComponent();

                columns.OpenComponent<DxTreeListDataColumn>(34);
                columns.AddComponentParameter(35, "FieldName", "Name");
                columns.AddComponentParameter(36, "Caption", Resources.Name);
                columns.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(37, component => TreeList = (DxTreeList)component);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<DxGrid>(38);
        builder.AddComponentParameter(39, "Data", HRDictionaryList);
        builder.AddComponentParameter(40, "CssClass", "w-100");
        builder.AddComponentParameter(41, "ColumnResizeMode", GridColumnResizeMode.ColumnsContainer);
        builder.AddComponentParameter(42, "ShowFilterRow", true);
        builder.AddComponentParameter(43, "AllowSelectRowByClick", true);
        builder.AddComponentParameter(44, "FocusedRowEnabled", true);
        builder.AddComponentParameter(45, "RowDoubleClick",
            EventCallback.Factory.Create<GridRowClickEventArgs>(this, Grid_RowDoubleClick));
        builder.AddComponentParameter(46, "Columns", (RenderFragment)(columns =>
        {
            // ViewColumn is added as the first grid column.
            columns.OpenComponent<ViewColumn>(47);
            columns.CloseComponent();

            columns.OpenComponent<DxGridDataColumn>(49);
            columns.AddComponentParameter(50, "FieldName", "Code");
            columns.AddComponentParameter(51, "Caption", Resources.Code);
            // The footer shows the size of the whole loaded list, not the rows left after the
            // filter row; with 12 entries loaded it reads the Count text, then ": 12", even while
            // a filter hides some rows.
            columns.AddComponentParameter(52, "FooterTemplate", (RenderFragment<GridColumnFooterTemplateContext>)(context => footer =>
            {
                footer.AddContent(53, Resources.Count);
                footer.AddContent(54, ": ");
                footer.AddContent(55, HRDictionaryList.Count);
            }));
            columns.CloseComponent();

            columns.OpenComponent<DxGridDataColumn>(57);
            columns.AddComponentParameter(58, "FieldName", "Name");
            columns.AddComponentParameter(59, "Caption", Resources.Name);
            columns.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(60, component => Grid = (DxGrid)component);
        builder.CloseComponent();
    }

    /// <summary>
    /// Passing false to InteractiveServerRenderMode turns off prerendering, so the lifecycle
    /// methods run only in the interactive circuit.
    /// </summary>
    private sealed class ServerRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
    }
}
