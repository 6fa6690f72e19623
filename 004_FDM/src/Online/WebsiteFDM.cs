/*
 * Handles website settings and page-mode helpers for the site. Reading and saving settings go
 * through the WebsiteBE field held for this object's life. Each page-mode, page-route and nav-menu
 * call builds a fresh WebMenuBE, and MakeAllWebMenusVisible goes straight to WebMenuDAO.
 */
using Business.Online;
using Data.CommonMethods;
using Data.DAO.Online;
using Data.VO.Online;
using System.Collections;

namespace FDM.Online
{
    public class WebsiteFDM
    {
        WebsiteBE be = new WebsiteBE();

        public IEnumerable GetPageModeEnumListBy(Type modeType)
        {
            return new WebMenuBE().GetPageModeEnumListBy(modeType);
        }

        public async Task<IEnumerable> GetPageModePropertyListBy(Type modeType)
        {
            return await new WebMenuBE().GetPageModePropertyListBy(modeType);
        }

        public WebsiteSettingsVO? GetWebsiteSettings()
        {
            return be.GetWebsiteSettings();
        }

        /// <summary>
        /// Runs synchronously and returns the BE's string result.
        /// </summary>
        public string SaveWebsiteSettings(WebsiteSettingsVO websiteSettings)
        {
            return be.SaveWebsiteSettings(websiteSettings);
        }

        public bool RequiresPageMode(WebMenuVO.PageRoutes pageRoute)
        {
            return new WebMenuBE().RequiresPageMode(pageRoute);
        }
        /// <summary>
        /// Page-mode values are dynamic, so their type is resolved only at runtime, and any member
        /// use on them is checked only then.
        /// </summary>
        public dynamic? GetFirstPageModeBy(IEnumerable pageModeList)
        {
            return new WebMenuBE().GetFirstPageModeBy(pageModeList);
        }

        public dynamic? GetPageMode(dynamic pageMode)
        {
            return new WebMenuBE().GetPageMode(pageMode);
        }

        public dynamic? GetPageModeBy(IEnumerable modeList, dynamic? pageMode)
        {
            return new WebMenuBE().GetPageModeBy(modeList, pageMode);
        }

        /// <summary>
        /// Filters the page routes by online-user kind and returns them wrapped in EnumClass items.
        /// </summary>
        public IList<EnumClass<WebMenuVO.PageRoutes>> GetPageRouteListBy(OnlineUserVO.OnlineUserKind onlineUserKind)
        {
            return new WebMenuBE().GetPageRouteListBy(onlineUserKind);
        }

        public async Task<string> MakeAllWebMenusVisible()
        {
            return await new WebMenuDAO().MakeAllWebMenusVisible();
        }

        public async Task<IList<WebMenuVO>> LoadNavMenu()
        {
            return await new WebMenuBE().LoadNavMenu();
        }
    }
}
