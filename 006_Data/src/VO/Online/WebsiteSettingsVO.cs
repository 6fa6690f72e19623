/*
 * Holds, for each kind of site user, the page route to open and a mode value for that page;
 * signed-in pages default to Dashboard and the public page to Login.
 */
namespace Data.VO.Online
{
    public class WebsiteSettingsVO
    {

        public virtual WebMenuVO.PageRoutes ManagementPage { get; set; } = WebMenuVO.PageRoutes.Dashboard;
        /// <summary>
        /// Mode properties are typed as object and start as null, so callers must know which type
        /// each page expects.
        /// </summary>
        public virtual object ManagementPageMode { get; set; }

        public virtual WebMenuVO.PageRoutes EmployeePage { get; set; } = WebMenuVO.PageRoutes.Dashboard;
        public virtual object EmployeePageMode { get; set; }

        public virtual WebMenuVO.PageRoutes LandlordPage { get; set; } = WebMenuVO.PageRoutes.Dashboard;
        public virtual object LandlordPageMode { get; set; }

        public virtual WebMenuVO.PageRoutes TenantPage { get; set; } = WebMenuVO.PageRoutes.Dashboard;
        public virtual object TenantPageMode { get; set; }

        public virtual WebMenuVO.PageRoutes PublicPage { get; set; } = WebMenuVO.PageRoutes.Login;
        public virtual object PagePublicMode { get; set; }
    }
}
