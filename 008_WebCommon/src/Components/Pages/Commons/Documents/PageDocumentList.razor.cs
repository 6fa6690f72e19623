/*
 * Shows a folder tree beside a grid of documents filed under the chosen folder. On start it runs
 * an employee check that may navigate away, then loads the top-level folders with an extra "All"
 * entry at the top and selects it. Picking a tree node stores the folder and the Ids of it and its
 * direct children in ParentIdList. dgSearch sends that list with SearchText to fetch the grid
 * rows. Toolbar buttons either navigate to the document route for add or edit, or delete through
 * the data layer and then reload.
 */
using System;
    using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Blazor;
using FDM.HR.HRCommon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Http;
using WebCommon.Base;
using WebCommon.Services.Page;
using WebControls.Controls.ToolStrip;
using WebControls.Extinctions;
using WebControls.Services;
    using Business.Commons;
using Data;
using Data.CommonMethods;
using Data.Localization;
using Data.VO;
using Data.VO.Accounts;
using Data.VO.HR.HRCommon;
using static Data.VO.Online.WebMenuVO;
using WebCommon.Extinctions;

namespace WebCommon.Components.Pages.Commons.Documents;

public partial class PageDocumentList : PageBase
{
    /// <summary>
    /// Read by EditDocument and DeleteDocument to find the focused row, and handed to the toolbar
    /// filters after the first render.
    /// </summary>
    public DxGrid Grid;
    public string Code;
    private DocumentVO SelectedTreeDocument { get; set; }
    private DxTreeView TreeView { get; set; }
    private IList<DocumentVO> DocumentTreeList { get; set; } = new List<DocumentVO>(); 
    private IList<DocumentVO> DocumentList { get; set; } = new List<DocumentVO>();

    /// <summary>
    /// Rebuilt on every tree selection and used as the folder filter in each dgSearch call,
    /// including searches started from the toolbar.
    /// </summary>
    private IList<Guid> ParentIdList { get; set; } = new List<Guid>();
    private DocumentFDM _fdm = new DocumentFDM();

    public PageDocumentList()
    {
        FormID = FormIDList.FrmDocumentList;
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // Returning early from ValidateAccess does not end this method, so the tree is still
            // loaded after its navigation call.
            ValidateAccess();
            await InitializeSearch();
            StateHasChanged();
        }
        catch (Exception e)
        {
            ShowException(e, "Error");
        }
    }

    private void ValidateAccess()
    {
        if (IsEmployee)
        {
            NavigationManager.NavigateToNewDocument(OnlineUserSessionManager.CurrentOnlineUser.Employee);

            return;
        }
    }

    protected override Task OnAfterRenderAsync(bool firstRender)
    {
        // Runs once, after the first render, so the grid is handed to the toolbar filters a single
        // time.
        if (firstRender)
            ToolStripFilters.SetDataView(this, Grid);

        return base.OnAfterRenderAsync(firstRender);
    }

    public string SearchText = string.Empty;

    private async Task InitializeSearch()
    {
       await LoadTreeData();
    }

    private async Task LoadTreeData()
    {
        DocumentTreeList = await _fdm.GetDocumentsBy(AccountVO.NodeTypes.Main, "");

        // The inserted entry keeps the default Id of Guid.Empty, which is what the SelectNode call
        // below matches to select it.
        DocumentTreeList.Insert(0, new DocumentVO { LocalizationKey = nameof(Resources.All) });

        // Re-renders before SelectNode so that the tree holds the new list when a node is
        // selected.
        StateHasChanged();

        TreeView.SelectNode(x => ((DocumentVO)x.DataItem).Id == Guid.Empty);
    }

    private async Task OnTreeSelectionChanged(TreeViewNodeEventArgs e)
    {
        try
        {
            // Cleared first so Ids from the previous selection do not leak into the next query.
            ParentIdList.Clear();
            if (e.NodeInfo?.DataItem is DocumentVO folder)
            {
                ParentIdList.Add(folder.Id);

                SelectedTreeDocument = folder;

                // Takes only direct children, not deeper descendants, and skips any child whose Id
                // equals the folder's. For folder A with children B and C the list becomes A, B,
                // C.
                var documentIds = e.NodeInfo.Children
                    .Select(child => ((DocumentVO)child.DataItem).Id)
                    .Where(id => !ParentIdList.Contains(id))
                    .ToList();

                ParentIdList.AddListBE(documentIds);

                await dgSearch();
            }
        }
        catch (Exception ex)
        {
            ShowException(ex, "Error");
        }
    }

    private async Task dgSearch()
    {
        try
        {
            // The result replaces DocumentList, which the Excel button also hands out, so an
            // export always matches the last search.
            DocumentList = await _fdm.GetSubDocumentBy(SearchText, ParentIdList);
            StateHasChanged();
        }
        catch (Exception e)
        {
            ShowException(e, "Error");
        }
    }


    private string GetTreeNodeIcon(object dataItem)
    {
        if (dataItem is DocumentVO item)
        {
            // Main nodes get the folder icon, and every other node type gets the file icon.
            return item.NodeType == AccountVO.NodeTypes.Main ? "fa fa-folder tree-icon-folder" : "fa fa-file tree-icon-file";
        }
        return "fa fa-file";
    }

    private void OnCustomizeElement(GridCustomizeElementEventArgs e)
    {
    }



    private async void Grid_RowDoubleClick(GridRowClickEventArgs e)
    {
        // EditDocument catches its own exceptions, which matters because an async void handler
        // cannot pass them to a caller.
        await EditDocument();
    }

    private async void Grid_FocusedRowChanged(GridFocusedRowChangedEventArgs e)
    {
    }

    protected async Task ToolStrip_ButtonClick(ToolStripButtonClickEventArgs e)
    {
        try
        {
            switch (e.ButtonType)
            {
                case ToolStrip.ToolStripButtonType.New:
                    await AddDocument();
                    break;
                case ToolStrip.ToolStripButtonType.Edit:
                    await EditDocument();
                    break;
                case ToolStrip.ToolStripButtonType.Delete:
                    await DeleteDocument();
                    break;
                case ToolStrip.ToolStripButtonType.Search:
                    await dgSearch();
                    break;
                case ToolStrip.ToolStripButtonType.Excel:
                    // No query is run here: the rows already in the grid are passed back through
                    // the event args as the export source.
                    e.DataSource = DocumentList;
                    break;
                default:
                    break;
            }
        }
        catch (Exception ex)
        {
            ShowException(ex, "Error");
        }
    }

    private async Task AddMainDocument()
    {
        // Falls back to Guid.Empty when no folder is selected, whereas AddDocument stops with a
        // message in that case.
        var parentId = SelectedTreeDocument?.Id ?? Guid.Empty;

        NavigateToNewWithQuery(PageRoutes.Document, new Dictionary<string, string> { ["ParentId"] = parentId.ToString() });
    }

    private async Task EditMainDocument()
    {
        try
        {
            if (SelectedTreeDocument == null)
            {
                // Thrown only to reach the catch below, which shows the message to the user.
                throw new Exception(Resources.PleaseSelectFolder);
            }

            NavigateTo(PageRoutes.Document, SelectedTreeDocument.Id);
        }
        catch (Exception e)
        {
            ShowException(e, "Error");
        }
    }

    private async Task DeleteMainDocument()
    {
        try
        {
            if (SelectedTreeDocument == null) return;

            var results = await _fdm.Delete(SelectedTreeDocument);

            ShowMessage(results);

            // A folder was removed, so the tree is reloaded rather than the grid.
            await LoadTreeData();
        }
        catch (Exception e)
        {
            ShowException(e, "Error");
        }
    }

    private async Task AddDocument()
    {
        try
        {
            if (SelectedTreeDocument == null)
            {
                throw new Exception(Resources.PleaseSelectFolder);
            }

            var parentId = SelectedTreeDocument.Id;

            NavigateToNewWithQuery(PageRoutes.Document, new Dictionary<string, string> { ["ParentId"] = parentId.ToString() });
        }
        catch (Exception e)
        {
            ShowException(e, "Error");
        }
    }

    private async Task EditDocument()
    {
        try
        {
            if (Grid == null) return;

            var focusedRowIndex = Grid.GetFocusedRowIndex();
            // A negative index means no row has focus, so nothing is opened.
            if (focusedRowIndex < 0) return;

            var selectedItem = Grid.GetDataItem(focusedRowIndex);
            if (selectedItem is DocumentVO folder)
            {
                // Opens the document route with the row's Id. Rows that are not DocumentVO are
                // ignored.
                NavigateTo(PageRoutes.Document, folder.Id);
            }
        }
        catch (Exception e)
        {
            ShowException(e, "Error");
        }
    }

    private async Task DeleteDocument()
    {
        try
        {
            // Returns early when there is no grid or no rows to delete.
            if (Grid == null || DocumentList.Count == 0) return;

            var focusedRowIndex = Grid.GetFocusedRowIndex();
            if (focusedRowIndex < 0) return;

            var selectedItem = Grid.GetDataItem(focusedRowIndex) as DocumentVO;
            if (selectedItem == null) return;

            var results = await _fdm.Delete(selectedItem);

            ShowMessage(results);

            // Re-runs the search with the same folder filter and text so that the grid reflects
            // the deletion.
            await dgSearch();
        }
        catch (Exception e)
        {
            ShowException(e, "Error");
        }
    }
}
