/*
 * Looks up page routes, project modules and menus through a WebMenuFDM, and picks a default
 * landing page from website settings by the session's role. The instance methods pass their
 * arguments unchanged to the _fdm field and return its results. The two static methods use no
 * instance state. GetDefaultPageRoute hands private users to GetDefaultPrivatePageRoute; for
 * anyone else it returns the configured public page.
 */
using Data.VO.Online;
using static Data.VO.Online.WebMenuVO;
using FDM.Online;
using WebCommon.Services;

namespace WebCommon.Helper.Settings
{
    public class WebMenuHelper
    {

        #region CTor

       #region CTor
       /// <summary>
       /// Each helper instance creates its own WebMenuFDM, and every instance method delegates to
       /// it.
       /// </summary>
       private WebMenuFDM _fdm = new();
       #endregion

        #endregion

        #region Methods
        public IList<PageRoutes> GetPageRouteListBy(ProjectModules? projectModule)
        {
            return _fdm.GetPageRouteListBy(projectModule);
        }
        public ProjectModules? GetProjectModuleBy(PageRoutes? pageRoute)
        {
            return _fdm.GetProjectModuleBy(pageRoute);
        }
        public async Task<WebMenuVO> GetMenuBy(PageRoutes? pageRoute, string? pageMode = null)
        {
            return await _fdm.GetMenuBy(pageRoute, pageMode);
        }
        /// <summary>
        /// Roles are checked in the order management, employee, landlord, tenant, so a session with
        /// several roles gets the first match; null when none applies.
        /// </summary>
        public static (PageRoutes PageRoute, object PageMode)? GetDefaultPrivatePageRoute(WebsiteSettingsVO settings, SessionService sessionService)
        {
            if(sessionService.IsManagement)
            {
                return (settings.ManagementPage, settings.ManagementPageMode);
            }

            if (sessionService.IsEmployee)
            {
                return (settings.EmployeePage, settings.EmployeePageMode);
            }

            if (sessionService.IsLandlord)
            {
                return (settings.LandlordPage, settings.LandlordPageMode);
            }

            if (sessionService.IsTenant)
            {
                return (settings.TenantPage, settings.TenantPageMode);
            }

            return null;
        }

        public static (PageRoutes PageRoute, object PageMode)? GetDefaultPageRoute(WebsiteSettingsVO settings, SessionService sessionService)
        {
            if (sessionService.IsPrivateUser)
            {
                return GetDefaultPrivatePageRoute(settings, sessionService);
            }

            // A public page of Home yields null rather than a route.
            if(settings.PublicPage != PageRoutes.Home)
            {
                return (settings.PublicPage, settings.PagePublicMode);
            }

            return null;
        }

        #endregion

    }
}
