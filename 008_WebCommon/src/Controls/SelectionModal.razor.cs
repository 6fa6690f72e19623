/*
 * A Blazor modal that searches server-side entities of kind SearchKind and lets the user pick one
 * or several of them, shown in either a DevExpress grid or a tree list depending on DisplayMode.
 * OpenSelection only stores the search text, clears the parent filter and makes the modal visible.
 * DxPopup_Shown then fetches the add/edit flag, loads the parent list when ShowParent holds, and
 * runs Search. Search fills Data through _fdm and, in single-select mode, preselects the first
 * row. Enter, a row double-click and cancel all end in CloseModal, which hides the modal, reports
 * the visibility change and then raises the selection callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Data;
using Data.Localization;
using Data.VO.Commons;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using WebCommon.Services;
using WebControls.Controls;
using WebControls.Extinctions;

namespace WebCommon.Controls
{
    public partial class SelectionModal<T> : ComponentBase where T : AppBaseEntity, new()
    {
        // === Services ===
        [Inject] private IJSRuntime JS { get; set; }= default!;
        [Inject] private NavigationManager NavigationManager { get; set; }= default!;
        [Inject] private SessionService SessionService { get; set; } = default!;
        [Inject] private Services.Components.CommonUIComponentsService CommonUIComponentsService { get; set; } = default!;
        private WebDxMessageBox MessageBox => CommonUIComponentsService?.MessageBox;
        /// <summary>
        /// Only the control that matches DisplayMode is read or driven by the handlers below; the
        /// other reference is left alone.
        /// </summary>
        private DevExpress.Blazor.DxGrid? Grid;
        private DevExpress.Blazor.DxTreeView? ParentTreeView;
        private DevExpress.Blazor.DxTreeList? TreeList;
        /// <summary>
        /// The button label switches for as long as a search is running, so the user sees that a
        /// request is in progress.
        /// </summary>
        private string btnSearchText => isSearching ? Resources.Searching : Resources.Search;
        private bool IsVisible { get; set; } = false;
        private bool IsXSmallScreen;
        private bool isSearching = false;
        private bool IsSelectionAvailable
        {
            get
            {
                // A null control gives a lifted null > 0 comparison, which is false, so this is
                // true only when the active control exists and has at least one selected item.
                return DisplayMode == DisplayModes.Tree ? TreeList?.SelectedDataItems.Count > 0 : Grid?.SelectedDataItems.Count > 0;
            }
        }
        /// <summary>
        /// Filled in DxPopup_Shown from SelectionNavigateTo called with its last argument false.
        /// </summary>
        private bool CanAddOrEdit;
        private IEnumerable? ParentData;
        /// <summary>
        /// Null means no parent filter; OnTreeSelectionChanged sets it and OpenSelection resets it
        /// so a filter never carries into the next opening.
        /// </summary>
        private IList<Guid>? ParentIdList = null;
        /// <summary>
        /// Narrows the result area to nine of twelve grid columns whenever the parent panel takes
        /// up the rest of the row.
        /// </summary>
        private string ContentClassCss => ShowParent ? "col-9 col-md-9" : "";
        /// <summary>
        /// The parent panel appears only for Users searches, and never on extra-small screens.
        /// </summary>
        private bool ShowParent => !IsXSmallScreen && SearchKind == SearchKinds.Users;

        // === Parameters ===
        [Parameter] public string Title { get; set; } = "Select";
        [Parameter] public EventCallback<bool> IsVisibleChanged { get; set; }
        [Parameter] public bool IsMultiSelect { get; set; } = false;
        [Parameter] public RenderFragment? ChildContent { get; set; }
        /// <summary>
        /// Each Search replaces this list, so any value passed in is overwritten once the modal is
        /// shown.
        /// </summary>
        [Parameter] public IList<T> Data { get; set; } = default!;
        [Parameter] public EventCallback<T> OnSingleSelection { get; set; }
        [Parameter] public EventCallback<IList<T>> OnMultipleSelection { get; set; }
        [Parameter] public SearchKinds SearchKind { get; set; } 
        [Parameter] public DisplayModes DisplayMode { get; set; } = DisplayModes.Grid;

        // === Internal State ===
        string SearchText { get; set; } = string.Empty;
        IReadOnlyList<T> CurrentSelection = new List<T>();

        private GridSelectionMode SelectionMode => IsMultiSelect ? GridSelectionMode.Multiple : GridSelectionMode.Single;
        private TreeListSelectionMode TreeListSelectionMode => IsMultiSelect ? TreeListSelectionMode.Multiple : TreeListSelectionMode.Single;

        public enum DisplayModes
        {
            Grid,
            Tree
        }

        /// <summary>
        /// The search button is built in code so that its enabled state, its wait indicator and its
        /// label all follow isSearching on every render.
        /// </summary>
        private RenderFragment RenderSearchButton() => (builder) =>
        {
            builder.OpenComponent<DxButton>(0);
            builder.AddComponentParameter(1, "Enabled", !isSearching);
            builder.AddComponentParameter(2, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, OnSearchButtonClick));
            builder.AddComponentParameter(3, "RenderStyle", ButtonRenderStyle.Primary);
            builder.AddComponentParameter(4, "CssClass", "w-auto");
            // The context argument of the child fragment is not used; only the wait indicator and
            // the label span are emitted.
            builder.AddComponentParameter(5, "ChildContent", (RenderFragment<RenderFragment>)(context => content =>
            {
                content.OpenElement(6, "div");
                content.AddAttribute(7, "class", "d-flex");
                content.OpenComponent<DxWaitIndicator>(8);
                content.AddComponentParameter(9, "Visible", isSearching);
                content.CloseComponent();
                content.OpenElement(10, "span");
                content.AddAttribute(11, "class", "mx-2");
                content.AddContent(12, btnSearchText);
                content.CloseElement();
                content.CloseElement();
            }));
            builder.CloseComponent();
        };

        // === Public Methods ===
        public void OpenSelection( string searchText = "")
        {
            // No search runs here; the fetch happens once the popup reports it is shown.
            SearchText = searchText;
            this.ParentIdList = null;
            IsVisible = true;
            StateHasChanged();
        }

        // === Event Handlers ===        
        private void GridSelectedDataItemsChanged(IReadOnlyList<object> selection)
        {
        }
        private async Task OnRowDoubleClick(GridRowClickEventArgs e)
        {
            await HandleConfirm();
        }
        private async Task OnTreeListRowDoubleClick(TreeListRowClickEventArgs e)
        {
            await HandleConfirm();
        }

        private async Task HandleConfirm()
        {
            await CloseModal(true);
        }
        /// <summary>
        /// Enter confirms the selection, and the arrow keys move focus by one row within 0 and
        /// rowCount - 1. For example, with 5 visible rows and focus on row 4, ArrowDown leaves
        /// focus where it is. Other keys are ignored.
        /// </summary>
        private async Task Grid_KeyDown(KeyboardEventArgs e)
        {
            switch (e.Key)
            {
                case "Enter":
                    await CloseModal(true);
                    return;             
                case "ArrowUp":
                    if (DisplayMode == DisplayModes.Tree)
                    {
                        var prevIndex = TreeList.GetFocusedRowIndex();
                        if (prevIndex > 0)
                            TreeList.SetFocusedRowIndex(prevIndex - 1);
                    }
                    else
                    {
                        var prevIndex = Grid.GetFocusedRowIndex();
                        if (prevIndex > 0)
                            Grid.SetFocusedRowIndex(prevIndex - 1);
                    }
                    
                    return;
                case "ArrowDown":
                    if (DisplayMode == DisplayModes.Tree)
                    {
                        var visibleIndex = TreeList.GetFocusedRowIndex();
                        var rowCount = TreeList.GetVisibleRowCount();

                        if (visibleIndex < rowCount - 1)
                            TreeList.SetFocusedRowIndex(visibleIndex + 1);
                    }
                    else
                    {
                        var visibleIndex = Grid.GetFocusedRowIndex();
                        var rowCount = Grid.GetVisibleRowCount();

                        if (visibleIndex < rowCount - 1)
                            Grid.SetFocusedRowIndex(visibleIndex + 1);
                    }
                    return;
            }                            
        }
        private async Task HandleCancel()
        {
            await CloseModal(false);
        }

        /// <summary>
        /// The modal is hidden and IsVisibleChanged is raised before any selection callback runs,
        /// so the parent sees it closed when it receives the result.
        /// </summary>
        private async Task CloseModal(bool isSelect = false)
        {
            IsVisible = false;

            if (IsVisibleChanged.HasDelegate)
                await IsVisibleChanged.InvokeAsync(IsVisible);

            if (isSelect)
            {
                // With IsMultiSelect true but no OnMultipleSelection handler, control falls to the
                // single branch, which then reports just the one focused item.
                if (IsMultiSelect && OnMultipleSelection.HasDelegate)
                {
                    var currentSelection =
                        DisplayMode == DisplayModes.Tree
                            ? TreeList.SelectedDataItems.Cast<T>().ToList()
                            : Grid.SelectedDataItems.Cast<T>().ToList();

                    await OnMultipleSelection.InvokeAsync(currentSelection);
                }
                else if (OnSingleSelection.HasDelegate)
                {
                    var currentSelection =
                        DisplayMode == DisplayModes.Tree
                            ? (T)TreeList.SelectedDataItem
                            : (T)Grid.SelectedDataItem;

                    await OnSingleSelection.InvokeAsync(currentSelection);
                }
            }
            else
            {
                // A cancel still raises the callback, with an empty list or null, so the caller
                // always hears back.
                if (IsMultiSelect && OnMultipleSelection.HasDelegate)
                    await OnMultipleSelection.InvokeAsync(new List<T>());
                else if (OnSingleSelection.HasDelegate)
                    await OnSingleSelection.InvokeAsync(null);
            }
            // The search text is reset so the next OpenSelection starts clean unless it passes new
            // text.
            CurrentSelection = [];
            SearchText = string.Empty;
        }

        private async Task OnSearchButtonClick(MouseEventArgs args)
        {
            await Search();
        }
        private async Task OnTextChanged(string newValue)
        {
            // A null value becomes an empty string, which the search then receives as no filter
            // text.
            SearchText = newValue ?? string.Empty;
            await Search();
        }
        private async Task OnKeyDown(KeyboardEventArgs e)
        {
        }
        private async Task OnInput(ChangeEventArgs e)
        {
        }
        /// <summary>
        /// One instance serves every fetch, tree build and parent load that this component makes.
        /// </summary>
        private FDM.Commons.ServerSelectFDM _fdm = new();
        private async Task Search()
        {
            try
            {
                this.isSearching = true;
                // The selection is cleared before the rows are replaced so that no stale item can
                // be confirmed. The render that follows shows the disabled button and the wait
                // indicator while the await runs.
                this.Grid?.ClearSelection();
                this.TreeList?.ClearSelection();
                this.StateHasChanged();
                
                // ParentIdList, when set, narrows the server query to the chosen parent nodes.
                Data = await _fdm.SelectServer<T>( SearchKind,SearchText,ParentIdList);

                if (DisplayMode == DisplayModes.Tree)
                {
                    // In tree mode the flat result is turned into a hierarchy before it is bound
                    // to the tree list.
                    Data = _fdm.BuildTreeFromList<T>(SearchKind, Data);
                }
            }
            catch (Exception ex)
            {
                // On failure Data keeps whatever it held before the call.
                MessageBox.ShowException(ex, "Error");
            }
            finally
            {
                // The flag is reset inside finally, so the button is enabled again whether the
                // search succeeded or failed.
                isSearching = false;
                this.StateHasChanged();
                try
                {
                    if (this.IsVisible)
                    {
                        // The first row is preselected only when the modal is still open, rows
                        // exist and single-select is on. Any error from this step is swallowed, so
                        // it never reaches the message box.
                        if (Data != null && Data.Count > 0 && !IsMultiSelect)
                        {
                            if(DisplayMode == DisplayModes.Tree)
                                TreeList.SelectRow(0, true);
                            else
                                Grid.SelectRow(0, true);
                        }
                    }
                }
                catch { }
            }
        }
        private async Task btnAdd(MouseEventArgs e)
        {
            try
            {
                // A null id with true as the last argument is the add path of the shared
                // navigation helper.
                await NavigationManagerExtinctions.SelectionNavigateTo(JS, SearchKind, null, true);
            }
            catch (Exception ex)
            {
                MessageBox.ShowException(ex, "Error");
            }
        }
        private async Task btnEdit(MouseEventArgs e)
        {
            try
            {
                T? row;
                
                if (DisplayMode == DisplayModes.Tree)
                {
                    row = (T)TreeList.SelectedDataItem;
                }
                else
                {
                    row = (T)Grid.SelectedDataItem;
                }
                
                // With nothing selected the edit request ends here without navigating anywhere.
                if (row == null)
                    return;

                await NavigationManagerExtinctions.SelectionNavigateTo(JS, SearchKind, row.Id, true);
            }
            catch (Exception ex)
            {
                MessageBox.ShowException(ex, "Error");
            }
        }
        private async Task DxPopup_Shown()
        {
            try
            {
                // The same helper is called with false, and its result decides whether add and
                // edit are offered.
                CanAddOrEdit = await NavigationManagerExtinctions.SelectionNavigateTo(JS, SearchKind, null, false);

                // The parent list is loaded before the first search, and that search runs with no
                // parent filter because OpenSelection cleared it.
                if (ShowParent) { await LoadParentData(); }
                await Search();

            }            
            catch (Exception ex)
            {
                MessageBox.ShowException(ex, "Error");
            }
        }
        private async Task LoadParentData()
        {
            try
            {
                // This method catches its own errors, so a failed parent load still lets
                // DxPopup_Shown go on to Search.
                ParentData = await _fdm.GetParentDataList( SearchKind,string.Empty);
            }
            catch (Exception ex)
            {
                MessageBox.ShowException(ex, "Error");
            }
        }

        private async Task OnTreeSelectionChanged(TreeViewNodeEventArgs e)
        {
            try
            {
                // The id list returned for the chosen node replaces the previous filter, and the
                // results are fetched again at once.
                ParentIdList = this.ParentTreeView!.TreeSelectionChanged_GetIdListwithChildren(e);                
                await Search();
            }
            catch (Exception ex)
            {
                MessageBox.ShowException(ex, "Error");
            }
        }


    }
}
