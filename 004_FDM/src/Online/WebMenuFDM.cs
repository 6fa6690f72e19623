/*
 * Serves web-menu building, listing, editing, and lookups of page routes and page modes. One
 * WebMenuBE, created with this object, handles most calls, so all methods on the same WebMenuFDM
 * share it. Only GetWebMenuBy and Delete bypass it and use a new WebMenuDAO. Each method returns
 * its callee's result unchanged.
 */
using Business.Online;
using Data;
using Data.DAO;
using Data.DAO.Online;
using Data.Search.Settings;
using Data.VO.Online;
using System.Collections;

namespace FDM.Online
{
    public class WebMenuFDM
    {
        /// <summary>
        /// Made once for each WebMenuFDM and reused by every BE-backed method below.
        /// </summary>
        WebMenuBE _be = new WebMenuBE();

        /// <summary>
        /// Runs synchronously, unlike LoadNavMenu, which awaits the BE.
        /// </summary>
        public IList<WebMenuVO> BuildWebMenu()
        {
            return _be.BuildWebMenu();
        }

        public async Task<IList<WebMenuVO>> LoadNavMenu()
        {
            return await _be.LoadNavMenu();
        }

        public async Task<WebMenuVO> GetWebMenuBy(Guid id)
        {
            return await new WebMenuDAO().GetWebMenuBy(id);
        }

        public async Task<IList<WebMenuVO>> GetWebMenuList(WebMenuSH search)
        {
            IList<WebMenuVO> menus = await _be.GetWebMenuList(search);

            return menus;
        }

        public async Task<WebMenuVO> GetNewWebMenu()
        {
            return await _be.GetNewWebMenu();
        }

        public async Task<string> Persist(WebMenuVO webMenu)
        {
            return await _be.Persist(webMenu);
        }

        /// <summary>
        /// Route and module lookups run both ways: this one gives the routes for a module, and the
        /// next gives the module for a route; both accept null.
        /// </summary>
        public IList<WebMenuVO.PageRoutes> GetPageRouteListBy(WebMenuVO.ProjectModules? projectModule)
        {
            return _be.GetPageRouteListBy(projectModule);
        }

        public WebMenuVO.ProjectModules? GetProjectModuleBy(WebMenuVO.PageRoutes? pageRoute)
        {
            return _be.GetProjectModuleBy(pageRoute);
        }
        /// <summary>
        /// The BE lookup runs synchronously, so the returned task is already complete; pageMode
        /// defaults to null when it is left out.
        /// </summary>
        public async Task<WebMenuVO> GetMenuBy(WebMenuVO.PageRoutes? pageRoute, string? pageMode = null)
        {
            return _be.GetMenuBy(pageRoute, pageMode);
        }

        public async Task<string> CreateWebMenu()
        {
            return await _be.CreateWebMenu();
        }

        public async Task<OnlineUserWebMenuVO?> GetOnlineUserWebMenuBy(WebMenuVO.PageRoutes? pageRoute, string pageMode)
        {
            return await _be.GetOnlineUserWebMenuBy(pageRoute, pageMode);
        }

        /// <summary>
        /// Maps to the BE's UpdateWebMenuList.
        /// </summary>
        public async Task<string> UpdateWebMenu()
        {
            return await _be.UpdateWebMenuList();
        }

        /// <summary>
        /// Takes a Type naming the page-mode enum; the BE returns a non-generic IEnumerable, so the
        /// caller must cast its items.
        /// </summary>
        public IEnumerable GetPageModeEnumListBy(Type ModeType)
        {
            return _be.GetPageModeEnumListBy(ModeType);
        }

        public async Task<IEnumerable> GetPageModePropertyListBy(Type ModeType)
        {
            return await _be.GetPageModePropertyListBy(ModeType);
        }

        public async Task<string> Delete(WebMenuVO webMenu)
        {
            return await new WebMenuDAO().DeleteAsync(webMenu);
        }

    }
}
