using Data.VO.Commons;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using WebControls.Base;
using static Data.VO.Online.WebMenuVO;

namespace WebControls.Extinctions
{
    public static class NavigationManagerExtinctions
    {
        /// <summary>Whether a page edits what the search kind selects (the page route the kind's name is or
        /// starts with); with <paramref name="add"/>, that page opens in a new tab, on the item or a new one.</summary>
        public static async Task<bool> SelectionNavigateTo(IJSRuntime js, SearchKinds searchKind, Guid? id = null, bool add = false)
        {
            var route = Enum.GetValues<PageRoutes>().Where(r => searchKind.ToString().StartsWith(r.ToString(), StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(r => r.ToString().Length).Cast<PageRoutes?>().FirstOrDefault();
            if (route == null) return false;
            if (add)
                await js.InvokeVoidAsync("window.open", id == null ? RouteManager.GetRouteNew(route.Value) : RouteManager.GetRoute(route.Value, id.Value), "_blank");
            return true;
        }

        /// <summary>Reloads the current page from the server after the delay (milliseconds).</summary>
        public static async Task ReloadCurrentPageAfterDelay(this NavigationManager navigation, int delay)
        {
            await Task.Delay(delay);
            navigation.Refresh(forceReload: true);
        }
    }
}
