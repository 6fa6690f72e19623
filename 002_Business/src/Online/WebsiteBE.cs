/*
 * Reads and writes the website's page settings as a JSON file in the application's base directory.
 * Loading a missing or unreadable file gives defaults, which are written back at once. Saving
 * first checks that each role's page is not one of the restricted routes.
 */
using Data.VO.Online;
using System;
using System.Collections.Generic;
using System.IO;
using static Data.VO.Online.WebMenuVO;

namespace Business.Online
{
    public class WebsiteBE
    {
        private const string WebsiteSettingsPath = "WebsiteSettings.json";
        /// <summary>
        /// Routes that no role's page may point to. The one exception is that the public page may
        /// be Login.
        /// </summary>
        private readonly IList<PageRoutes> NotAllowedPages = new List<PageRoutes>
        {
            PageRoutes.Login,
            PageRoutes.MaintenanceRequestsDetails,
            PageRoutes.OwnerRequestsDetails,
            PageRoutes.WorkRequestForm,
            PageRoutes.ManagementDashboard
        };

        #region onSettingsSection
        /// <summary>
        /// When the loader returns null, a default object is created and saved. That save goes
        /// through validation, so the defaults must pass it too.
        /// </summary>
        public WebsiteSettingsVO GetWebsiteSettings()
        {
            WebsiteSettingsVO websiteSettings = Data.CommonMethods.XMLExtension.LoadFromJsonFile<WebsiteSettingsVO>(GetFullSettingsPath());
            if (websiteSettings == null)
            {
                websiteSettings = new WebsiteSettingsVO();
                SaveWebsiteSettings(websiteSettings);
            }
            return websiteSettings;
        }

        /// <summary>
        /// A null argument throws a BEException before validation or file access. The file is
        /// written only after every page passes.
        /// </summary>
        public string SaveWebsiteSettings(WebsiteSettingsVO websiteSettings)
        {
            _ = websiteSettings ?? throw new BEException("websiteSettings", BEException.MessageNumber.FieldIsNull);

            Validation(websiteSettings);

            string fullPath = GetFullSettingsPath();
            Data.CommonMethods.XMLExtension.SaveAsJsonToFile(websiteSettings, fullPath);

            return "The website settings have been saved successfully.";
        }

        private string GetFullSettingsPath()
        {
            return Path.Combine(AppContext.BaseDirectory, WebsiteSettingsPath);
        }

        private void Validation(WebsiteSettingsVO websiteSettings)
        {
            ValidatePage(websiteSettings.ManagementPage, nameof(WebsiteSettingsVO.ManagementPage));
            ValidatePage(websiteSettings.EmployeePage, nameof(WebsiteSettingsVO.EmployeePage));
            ValidatePage(websiteSettings.LandlordPage, nameof(WebsiteSettingsVO.LandlordPage));
            ValidatePage(websiteSettings.TenantPage, nameof(WebsiteSettingsVO.TenantPage));
            ValidatePage(websiteSettings.PublicPage, nameof(WebsiteSettingsVO.PublicPage));
        }

        /// <summary>
        /// The error is a plain Exception rather than a BEException. It drops "Page" from the field
        /// name, so "TenantPage" is reported as "Tenant".
        /// </summary>
        private void ValidatePage(PageRoutes page, string fieldName)
        {
            if (fieldName == nameof(WebsiteSettingsVO.PublicPage) && page == PageRoutes.Login) return;
            if (NotAllowedPages.Contains(page))
            {
                throw new Exception($"The selected page '{page}' is not permitted for '{fieldName.Replace("Page", "")}'.");
            }
        }
        #endregion onSettingsSection
    }
}
