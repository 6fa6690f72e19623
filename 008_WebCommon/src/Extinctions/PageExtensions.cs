/*
 * Page-level helpers: they work out which IPageInfo route attribute describes the current page,
 * autofit grid columns only when the grid is the shown view, and lock the branch selector to the
 * signed-in user's branch.
 */
using System;
using System.Linq;
using DevExpress.Blazor;
using System.Threading.Tasks;
using Data.CommonMethods;
using static Data.VO.Online.WebMenuVO;
using WebCommon.Base;
using WebCommon.Services.Page;
using WebControls.Extinctions;

namespace WebCommon.Extinctions;

    public static class PageExtensions
    {
        /// <summary>
        /// Of a page's route attributes, the one whose route the path holds, case-insensitively; the
        /// longest such route wins, so LeaseReport is not taken for Lease. Null when the path holds none.
        /// </summary>
        public static T? LongestRouteIn<T>(this IEnumerable<T> pages, string path) where T : IPageInfo =>
            pages.Where(p => p.PageRoute is not null && path.Contains(p.PageRoute.ToString(), StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(p => p.PageRoute.ToString().Length)
                .FirstOrDefault();

        public static IPageInfo GetPageInfo(this PageBase pageBase)
        {
        // Attributes are read with inheritance, so a page class also picks up routes declared on
        // its base classes.
        var pages = pageBase.GetType().GetCustomAttributes(typeof(IPageInfo), true).OfType<IPageInfo>().ToList();
            if (pages != null && pages.Count > 0)
            {
                IPageInfo? page;

                // With several routes, the current base-relative URL decides which one applies; a
                // single route is taken without checking the URL.
                if (pages.Count > 1)
                {
                    var path = pageBase.NavigationManager.ToBaseRelativePath(pageBase.NavigationManager.Uri);
                    page = pages.LongestRouteIn(path);
                }
                else
                {
                    page = pages[0];
                }

                if (page == null)
                {
                    // When no route matches, a full reload is forced and null is still returned,
                    // so callers must handle null.
                    pageBase.NavigationManager.Refresh(forceReload: true);
                }

                return page;
            }

            return null;
        }

        //เอาคอลัมจาก DxGrid มาทำ Autofit
        public static async Task AutoFitColumnWithRefresh(this IGrid Grid, PageBase page)
        {
            // Uses the same card-view test as SetDataView: autofit runs only where the grid is the
            // shown view, and otherwise only a re-render is requested.
            if (page.CardView == null || !page.IsXSmallScreen)
            {
                await Grid.AutoFitColumnWithRefresh(() => { page.PageStateHasChanged(); });
            }
            else {
                page.PageStateHasChanged();
            }
           
        }
        
        public static void ApplyCurrentUserBranchToComponent(this PageBase page)
        {
            try
            {
                // A user without a branch leaves the component's value and enabled state
                // untouched.
                if (UserSessionManager.CurrentUserSession.CurrentUser.Branch == null)
                {
                    return;
                }

                page.BranchComponent.Value = UserSessionManager.CurrentUserSession.CurrentUser.Branch;
                page.BranchComponent.Enabled = false;
            }
            catch (Exception ex)
            {
                // Even on failure, the component is disabled before the error is shown.
                page.BranchComponent.Enabled = false;
                page.ShowException(ex, "Error");
            }

        }
    }
