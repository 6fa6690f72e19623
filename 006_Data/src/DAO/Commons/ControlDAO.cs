/*
 * Loads control configuration rows for a form, fetching each row's parent control in the same
 * query, through the base class's ExecuteWithSessionAsync helper.
 */
using Data.VO.Commons;
using NHibernate;

namespace Data.DAO.Commons
{
    public class ControlDAO : RepositoryBase
    {
        /// <summary>
        /// Rows with no parent are always kept. Rows with a parent are kept when its FormID
        /// contains formID and, if propertyID is given, its PropertyId equals it. With propertyID
        /// null, noPropertyId is 1, so the property test passes; propertyId is then bound to an
        /// empty string only so the parameter is set.
        /// </summary>
        public async Task<IList<ControlDetailsVO>> GetByFormID(string formID, string? propertyID = null)
        {
            IList<ControlDetailsVO> control = await ExecuteWithSessionAsync(async session =>
            {
                IList<ControlDetailsVO> control = await session.CreateQuery(
                    "SELECT DISTINCT controlDetail " +
                    "FROM ControlDetailsVO as controlDetail " +
                        "LEFT OUTER JOIN FETCH controlDetail.ControlParent as controlParent " +
                    "WHERE " +
                    "(controlParent IS NULL OR controlParent.FormID LIKE :formID) " +
                    "AND (controlParent IS NULL OR controlParent.PropertyId=:propertyId OR 1=:noPropertyId)"
                )
                    .SetParameter("formID", "%" + formID + "%")
                    .SetParameter("propertyId", propertyID != null ? propertyID : "")
                    .SetParameter("noPropertyId", propertyID == null ? 1 : 0)
                    .SetCacheable(true)
                    .SetReadOnly(true)
                    .ListAsync<ControlDetailsVO>();
                return control;
            });

            return control;
        }

    }
}
