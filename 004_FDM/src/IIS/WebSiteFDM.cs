using Business.Commons;
using Business.IIS;
using Data.VO.Commons;
using Data.VO.IIS;
using System;
using System.Threading.Tasks;

namespace FDM.IIS
{
    /// <summary>
    /// Facade for website setup: a database connection check and site creation.
    /// </summary>
    public class WebSiteFDM
    {

        /// <summary>
        /// بررسی اتصال به پایگاه داده
        /// </summary>
        /// <param name="dataBase"></param>
        /// <returns>در صورت موفقیت پیامی حاوی موفقیت باز می گردد</returns>
        public string CheckDataBaseConnection(DataBaseVO dataBase)
        {
            // Synchronous; the caller blocks until the connection check finishes.
            return new DataBaseBE().CheckDataBaseConnection(dataBase);
        }

        /// <summary>
        /// Progress is reported as a number with a message through the callback while the site is
        /// created.
        /// </summary>
        public async Task CreateNewWebSite(WebSiteVO webSite, Action<double, string> progressCallback)
        {
            await new WebSiteBE().CreateNewWebSite(webSite, progressCallback);
        }
    }
}
