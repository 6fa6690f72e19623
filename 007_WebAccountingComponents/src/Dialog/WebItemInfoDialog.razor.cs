/*
 * Shows one item's details in a dialog and lets the user step through a supplied item list,
 * optionally returning the item and a quantity to the parent through OnAdd. ShowDialog fills the
 * shared state (Item, ItemList, Quintity, ShowBtnAdd) and makes the dialog visible. The navigation
 * methods pick a neighbouring or end item and hand it to AnimateTransition, which swaps Item
 * between CSS slide phases and then reloads the photo preview. Closing or adding clears the item
 * and quantity.
 */
using Data;
using Data.VO.Store;
using Data.Localization;
using Microsoft.AspNetCore.Components;
using WebCommon.Components.Reusable;
using WebControls.Services;
namespace WebAccounting.Components.Dialog
{
    public partial class WebItemInfoDialog : ComponentBase
    {
        [Parameter] public bool AllowQuantityEditing { get; set; } = true;
        private bool IsVisible { get; set; }
        private bool IsXSmallScreen { get; set; }
        private bool ShowBtnAdd { get; set; }
        private IList<ItemVO> ItemList { get; set; }
        private ItemVO? Item { get; set; }
        private decimal Quintity { get; set; } = 1;
        private WebFilePerview PhotoPerview { get; set; }
        [Parameter] public EventCallback<WebItemInfoDialogArgs> OnAdd { get; set; }

        // ── Navigation computed properties ──
        private bool HasItemList => ItemList?.Count > 1;
        /// <summary>
        /// The position is found with IndexOf on each read, so it is -1 when Item is null, the list
        /// is null or empty, or Item is not in the list.
        /// </summary>
        private int CurrentIndex
        {
            get
            {
                if (Item == null || ItemList == null || ItemList.Count == 0)
                    return -1;
                return ItemList.IndexOf(Item);
            }
        }
        /// <summary>
        /// A -1 index also counts as first, so backward navigation is blocked when the current item
        /// is not in the list.
        /// </summary>
        private bool IsFirstItem => CurrentIndex <= 0;
        /// <summary>
        /// With a null list the bound is 0 - 1 = -1, so -1 &gt;= -1 makes this true and forward
        /// navigation is blocked too.
        /// </summary>
        private bool IsLastItem => CurrentIndex >= (ItemList?.Count ?? 0) - 1;
        /// <summary>
        /// For a 3-item list showing the third item, CurrentIndex is 2 and this gives "3 / 3".
        /// </summary>
        private string CounterText => ItemList?.Count > 0 ? $"{CurrentIndex + 1} / {ItemList.Count}" : string.Empty;

        /// <summary>
        /// A null item returns at once and leaves any earlier state and visibility as they were.
        /// </summary>
        public async Task ShowDialog(ItemVO item, IList<ItemVO> itemList, bool showBtnAdd = false, decimal quantity = 1)
        {
            if (item == null)
                return;

            ShowBtnAdd = showBtnAdd;
            ItemList = itemList;
            Item = item;
            IsVisible = true;
            Quintity = quantity;
            InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// PhotoPerview is a component reference, so it is checked for null before the photo for
        /// the current Item's Id and runtime type name is loaded.
        /// </summary>
        private async Task OnShows()
        {
            try
            {
                if (PhotoPerview != null)
                    await PhotoPerview.Initialize(Item.Id, Item.GetType().Name);
            }
            catch (Exception) { }
        }

        // ── Slide transition state ──
        private string _animationClass = "";

        // ── Navigation methods ──
        private async Task NavigateToFirst()
        {
            if (!HasItemList || IsFirstItem) return;
            // The quantity goes back to 1 on each move, so an amount entered for one item is not
            // carried to the next.
            Quintity = 1;
            await AnimateTransition(ItemList[0], direction: -1);
        }

        private async Task NavigateToPrevious()
        {
            if (!HasItemList || IsFirstItem) return;
            Quintity = 1;
            // CurrentIndex is read before AnimateTransition changes Item, so the neighbour is
            // taken relative to the item still shown.
            await AnimateTransition(ItemList[CurrentIndex - 1], direction: -1);
        }

        private async Task NavigateToNext()
        {
            if (!HasItemList || IsLastItem) return;
            Quintity = 1;
            await AnimateTransition(ItemList[CurrentIndex + 1], direction: 1);
        }

        private async Task NavigateToLast()
        {
            if (!HasItemList || IsLastItem) return;
            Quintity = 1;
            await AnimateTransition(ItemList[ItemList.Count - 1], direction: 1);
        }

        /// <summary>
        /// Animates the transition between items:
        /// 1. Slide current content out (&gt;0 = to the left, otherwise to the right)
        /// 2. While invisible, update the Item reference
        /// 3. Slide new content in from the opposite side
        /// 4. Clean up animation state, then load the new photo
        /// </summary>
        private async Task AnimateTransition(ItemVO newItem, int direction)
        {
            if (newItem == null)
                return;

            // Phase 1: Slide out (direction = 1 → exit left, -1 → exit right)
            _animationClass = direction > 0 ? "slide-out-left" : "slide-out-right";
            StateHasChanged();
            // The pause lets the slide-out class play before Item is replaced.
            await Task.Delay(180);

            // Phase 2: Swap item (now invisible)
            Item = newItem;
            // The item enters from the side opposite its exit: direction 1 exits left and enters
            // with slide-in-right.
            _animationClass = direction > 0 ? "slide-in-right" : "slide-in-left";
            StateHasChanged();

            // Phase 3: Let the slide-in animation complete
            await Task.Delay(250);

            // Phase 4: Remove animation class
            _animationClass = "";
            StateHasChanged();

            // Load photo after animation — avoids interference
            try
            {
                if (PhotoPerview != null)
                    await PhotoPerview.Initialize(Item.Id, Item.GetType().Name);
            }
            catch (Exception) { }
        }

        private string GetHeaderText()
        {
            if (Item != null)
                return string.Format("Item: {0} - {1}", Item.Code, Item.Name);
            return "Item Information";
        }

        /// <summary>
        /// With _animationClass "slide-out-left" this returns "item-content slide-out-left"; with
        /// no animation only the base class remains.
        /// </summary>
        private string GetTransitionClass()
        {
            return string.IsNullOrEmpty(_animationClass)
                ? "item-content"
                : $"item-content {_animationClass}";
        }

        private void HandleClose()
        {
            // Hiding and resetting together means the next ShowDialog starts from quantity 1 and a
            // fresh item.
            IsVisible = false;
            ResetDialogState();
            InvokeAsync(StateHasChanged);
        }

        private async Task HandleAdd()
        {
            // The parent's handler is awaited before the dialog hides, and it gets the current
            // Item and Quintity.
            await OnAdd.InvokeAsync(new WebItemInfoDialogArgs() { Item = this.Item, Quantity = this.Quintity });
            IsVisible = false;
            ResetDialogState();
            InvokeAsync(StateHasChanged);
        }

        private void ResetDialogState()
        {
            Item = null;
            Quintity = 1;
        }
    }
}
