/*
 * Looks up one client record by either of its names through the company-level session.
 */
using Data.DAO.License;
using Data.VO.Commons;

namespace Data.DAO.Commons
{
    public class ClientInfoDAO : CompanyRepositoryBase
    {
        /// <summary>
        /// A row matches if either name equals its argument. SetMaxResults(1) lets
        /// UniqueResultAsync return the first match, or null for none, instead of throwing on
        /// several.
        /// </summary>
        public async Task<ClientInfoVO> GetClientInfoByLocalNameOrEnglishName(string localName, string englishName)
        {
            var query = $"from ClientInfoVO where LocalName = :localName or EnglishName = :englishName";
            var iquery = Session.CreateQuery(query);
            iquery.SetParameter("localName", localName);
            iquery.SetParameter("englishName", englishName);
            iquery.SetMaxResults(1);
            return await iquery.UniqueResultAsync<ClientInfoVO>();
        }
    }
}
