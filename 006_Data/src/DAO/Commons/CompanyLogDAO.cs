/*
 * Writes CompanyLogVO records through the company-level session. Each method reports its outcome
 * as a message string instead of throwing, and each disposes the Session object it used when it
 * finishes.
 */
using Data.DAO.License;
using Data.VO.Commons;
using NHibernate;
using System.Text;

namespace Data.DAO.Commons
{
    public class CompanyLogDAO : CompanyRepositoryBase
    {
        /// <summary>
        /// Returns "OK" on success, or the exception message when the merge fails.
        /// The using block disposes the shared Session.
        /// </summary>
        public async Task<string> MergeAsyncTask(CompanyLogVO entity)
        {
            // A null Session is reported as a message, not as an exception.
            if (Session == null)
                return "Session is null";
            string msg = "OK";
            try
            {
                using (var session = Session)
                using (var transaction = session.BeginTransaction())
                {
                    // Any exception from the merge, commit or flush is caught below and its
                    // message returned. The using blocks dispose the transaction before the
                    // session.
                    await session.MergeAsync(entity);

                    await transaction.CommitAsync();
                    await session.FlushAsync();
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            return msg;
        }

        /// <summary>
        /// Saves or updates the entity with IsOnHold cleared. Returns a confirmation naming the
        /// entity, or the exception message on failure.
        /// </summary>
        public string Persist(CompanyLogVO entity)
        {
            try
            {
                StringBuilder msg = new StringBuilder();
                using (var session = Session)
                using (session.BeginTransaction())
                {
                    session.BeginTransaction();
                    // IsOnHold is set to false before the save, so the row is stored with it off.
                    entity.IsOnHold = false;
                    session.SaveOrUpdate(entity);
                    session.Transaction.Commit();
                    session.Flush();
                    // Clear detaches every entity from the session once the flush has written it.
                    session.Clear();
                }
                // The message language follows AppBaseEntity.RightToLeft: the right-to-left
                // (Arabic) text when true, English otherwise.
                msg.Append(AppBaseEntity.RightToLeft ? entity.Name + "\n تم الحفظ بنجاح" : entity.Name + " was Saved successfully");
                return msg.ToString();
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            finally
            {
                // This finally block disposes Session on both the success and failure paths.
                Session.Dispose();
            }
        }
    }
}
