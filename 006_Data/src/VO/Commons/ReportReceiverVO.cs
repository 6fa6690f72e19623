/*
 * Stores one e-mail receiver of a report: the report, which every row must have, an optional user
 * and an e-mail address.
 */
using Data.Mapping;

namespace Data.VO.Commons
{
    /// <summary>A user who receives a report by e-mail.</summary>
    public class ReportReceiverVO : AppBaseEntity
    {
        public virtual ReportVO Report { get; set; }
        public virtual UserVO User { get; set; }
        public virtual string Email { get; set; }
    }

    public class ReportReceiverMap : EntityWithIdMapping<ReportReceiverVO>
    {
        public ReportReceiverMap()
        {
            Map(e => e.Email);
            References(e => e.Report, "Report").Not.Nullable();
            // The user is kept in the column ReceiverUser.
            References(e => e.User, "ReceiverUser").Cascade.None();
        }
    }
}
