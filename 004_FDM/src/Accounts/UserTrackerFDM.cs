/*
 * Fetches user tracking records by passing the Search filters to a new UserTrackerDAO and
 * returning its list unchanged. GetBy passes Code, EntityId, the base From and To dates and
 * UserIds, in that order. UserIds starts as an empty list, so an unset user filter arrives empty
 * rather than null.
 */
namespace FDM.Accounts
{
    using System;
    using System.Collections.Generic;
    using Data;
    using Data.DAO;

    public class UserTrackerFDM : FDMBase
    {
        public class Search : BaseFromToSearch
        {
            /// <summary>
            /// Gets/sets FromCode for filtering.
            /// </summary>
            /// <date>03/07/2009 22:17</date>
            public int FromCode { get; set; }

            /// <summary>
            /// Gets/sets ToCode for filtering.
            /// </summary>
            /// <date>03/07/2009 22:17</date>
            public int ToCode { get; set; }

            public UserVO User { get; set; }

            public Guid EntityId { get; set; }

            public List<Guid> UserIds { get; set; } = new List<Guid>();
        }

        public async System.Threading.Tasks.Task<IList<UserTrackerVO>> GetBy(Search search)
        {
            return await new UserTrackerDAO().GetBy(search.Code, search.EntityId, search.From, search.To, search.UserIds);
        }
    }
}
