/*
 * Reads and writes company license records through NHibernate on the session that
 * CompanyRepositoryBase supplies. getBy builds an HQL query over a creation-date range and adds
 * clauses for device and approval state only when needed. getLicenseInfo returns the newest
 * license of one device. Persist and Delete each run in one transaction, then clear and dispose
 * the session, and report the outcome as a returned string instead of throwing.
 */
using System;
using System.Collections.Generic;
using Data.VO.License;
using System.Data;
using System.Text;
using NHibernate;

namespace Data.DAO.License
{
    public class CompanyLicenseDAO : CompanyRepositoryBase
    {
        /// <summary>
        /// Both dates bound CreatedDate inclusively through BETWEEN. A null or empty deviceId drops
        /// the device clause, so licenses of every device in the range come back.
        /// </summary>
        public IList<CompanyLicenseVO> getBy(string deviceId, DateTime fromDate, DateTime toDate, CompanyLicenseVO.ApprovedStatuses approvedStatus)
        {
            var whereClause = "AND comp.DeviceId = :deviceId";

            if (string.IsNullOrEmpty(deviceId))
            {
                whereClause = string.Empty;
            }

            // Any status other than Pending or All keeps only approved rows. Pending keeps
            // IsApproved = 0, and All drops the approval test.
            var approvedClause = "AND comp.IsApproved = 1";

            if (approvedStatus == CompanyLicenseVO.ApprovedStatuses.Pending)
            {
                approvedClause = "AND comp.IsApproved = 0";
            }
            else if (approvedStatus == CompanyLicenseVO.ApprovedStatuses.All)
            {
                approvedClause = string.Empty;
            }

            var queryString = $@"
			FROM CompanyLicenseVO as comp
			WHERE
            (comp.CreatedDate BETWEEN :fromDate AND :toDate)
            {approvedClause}
            {whereClause}
			";

            var qry = Session.CreateQuery(queryString);

            qry.SetParameter("fromDate", fromDate);
            qry.SetParameter("toDate", toDate);

            // The parameter is bound only when the device clause is in the text, so the named
            // parameters always match the query.
            if (!string.IsNullOrEmpty(deviceId))
            {
                qry.SetParameter("deviceId", deviceId);
            }

            return qry.List<CompanyLicenseVO>();
        }

        public CompanyLicenseVO getLicenseInfo(string deviceId)
        {     

            // Orders by CreatedDate descending and takes one row, so the newest license wins.
            // Cacheable lets the query cache serve repeat calls, and FutureValue().Value runs the
            // query. A device with no license yields null.
            return Session.QueryOver<CompanyLicenseVO>().Where(o=>o.DeviceId == deviceId).OrderBy(o=>o.CreatedDate).Desc.Take(1).Cacheable().FutureValue().Value;

        }

        public string Persist(CompanyLicenseVO entity)
        {

            try
            {
                var builder = new System.Text.StringBuilder();

                using (ISession session = Session)
                {
                    using (session.BeginTransaction(IsolationLevel.ReadCommitted))
                    {
                        session.BeginTransaction();

                        // IsOnHold is cleared on every save, whatever the caller set.
                        entity.IsOnHold = false;

                        session.SaveOrUpdate(entity);

                        session.Transaction.Commit();

                        // After the commit the session is flushed and cleared, so it no longer
                        // tracks the saved entity.
                        session.Flush();
                        session.Clear();

                    }
                }

                builder.Append(AppBaseEntity.RightToLeft ? $"{entity.Name}\n تم الحفظ بنجاح" : $"{entity.Name} was Saved successfully");

                return builder.ToString();

            }
            catch (Exception ex)
            {

                // A failure returns the exception message where the success text would be, so
                // callers can tell the two apart only by content.
                return ex.Message;
            }
            finally
            {
                Session.Dispose();
            }
        }

        /// <summary>
        /// Follows the same transaction, clear and dispose steps as Persist but removes the entity,
        /// and turns exceptions into returned text the same way.
        /// </summary>
        public string Delete(CompanyLicenseVO entity)
        {
            try
            {
                var builder = new System.Text.StringBuilder();

                using (ISession session = Session)
                {
                    using (session.BeginTransaction(IsolationLevel.ReadCommitted))
                    {
                        session.BeginTransaction();

                        entity.IsOnHold = false;

                        session.Delete(entity);

                        session.Transaction.Commit();

                        session.Flush();
                        session.Clear();

                    }
                }


                builder.Append(AppBaseEntity.RightToLeft ? $"{entity.Name}\n تم الحفظ بنجاح" : $"{entity.Name} was Saved successfully");

                return builder.ToString();
            }
            catch (Exception ex)
            {

                return ex.Message;
            }
            finally
            {
                Session.Dispose();
            }
        }
    }
}
