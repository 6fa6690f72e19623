/*
 * Reads ReportVO records by form id, mode, property, primary key or the report linked to a menu
 * form, and computes the next report number. Optional filters are added either by building the
 * query text conditionally or by binding flags that switch a clause off.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Data.VO.Commons;
using Data.VO.UserAccess;
using NHibernate;
using NHibernate.Linq;
using Data.VO.Accounts;

namespace Data.DAO.Commons
{
	/// <summary>
	/// <em>ReportDAO</em>
	/// </summary>
	public class ReportDAO : RepositoryBase
	{
		/// <summary>
		/// An empty mode leaves reports of every mode. A given propertyId matches reports of that
		/// property plus reports with no property.
		/// </summary>
		public async Task<IList<ReportVO>> GetReportsBy(string formID, string mode, Guid? propertyId = null)
		{
            string modeCode = "";
            if (!string.IsNullOrEmpty(mode))
            {
                modeCode = "AND report.Mode =: mode";
            }

            string propertyCode = "";
            if (propertyId.HasValue)
            {
                propertyCode = " AND (report.PropertyId=:propertyId OR report.PropertyId IS NULL)";
            }
            IQuery query = Session.CreateQuery($@"
			FROM ReportVO as report
			WHERE
            report.FormID = :formID
			{modeCode}
            {propertyCode}
			")
			.SetParameter("formID", formID);

            if (!string.IsNullOrEmpty(mode))
            {
                query.SetParameter("mode", mode);
            }
            // This test matches the one that added the property clause, so the parameter is bound
            // only when the text uses it.
            if (propertyCode != "")
            {
                query.SetParameter("propertyId", propertyId);
            }



			return await query.ListAsync<ReportVO>();
		}

		public async Task<ReportVO> GetReportBy(string formID, string mode, Guid? propertyId = null)
		{
            // Results come from a stateless session, so the returned report is detached and its
            // lazy associations cannot load later. SetMaxResults(1) picks one report when several
            // match instead of throwing.
            await using var scope = await StatelessSessionScope.CreateStatelessSessionScopeAsync();
			// One fixed query: the 1=:allReports and 1=:noPropertyId flags switch the filters off
			// instead of changing the text. An empty or null mode matches every mode, as in GetReportsBy.
			return await scope.Session.CreateQuery(@"
			FROM ReportVO as report
			WHERE report.FormID = :formID
			AND ( report.Mode =: mode OR 1=: allReports)
            AND (report.PropertyId=:propertyId OR 1=:noPropertyId OR report.PropertyId IS NULL)
			")
			.SetParameter("formID", formID)
            .SetParameter("mode", mode)
            .SetParameter("allReports", string.IsNullOrEmpty(mode) ? 1 : 0)
			.SetParameter("propertyId", propertyId != null ? propertyId : Guid.Empty)
			.SetParameter("noPropertyId",  propertyId == null ? 1 : 0)
			.SetMaxResults(1)
			.UniqueResultAsync<ReportVO>();
		}

		public async Task<ReportVO> GetReportBy(Guid reportFormId)
		{
			return await Session.CreateQuery(@"
			FROM ReportVO as rep
			WHERE rep.Id = :id
			")
			.SetParameter("id",reportFormId)
			.UniqueResultAsync<ReportVO>();
		}

		public async Task<ReportVO> GetReportByMenuFormId(Guid formId)
		{
			var report = default(ReportVO);
			// FormID is compared with the Guid's default string form, lowercase with hyphens.
			var reportId = await Session.QueryOver<MenuVO>()
				.Where( m => m.FormID == formId.ToString())
				.Select(m => m.ReportId)
				.SingleOrDefaultAsync<Guid?>();

			// A missing menu, a null ReportId and Guid.Empty all return null without a second
			// query.
			if (reportId != null && reportId != Guid.Empty)
			{
				report = await Session.QueryOver<ReportVO>()
				.Where(r=> r.Id == reportId)
				.Fetch(x=> x.ReportReceivers).Eager
				.SingleOrDefaultAsync();
			}
			return report;
		}
		public async Task<int> getLastNumber()
		{
			var query = Session.CreateQuery(@"
			SELECT max(rep.Number)
			FROM ReportVO as rep
			").SetMaxResults(1);

			try
			{
				// Adds one to the highest number, e.g. 41 gives 42.
				var result= await query.UniqueResultAsync<int>() +1;
				return result;
			}
			catch (Exception ex)
			{
				// Any exception from running the query or converting its result returns 1.
				return 1;
			}
		}


     
    }
}
