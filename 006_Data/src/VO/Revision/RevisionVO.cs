/*
 * Entity extending AppBaseEntity with a revision number, a separate display number and a revision
 * date.
 */
using System;

namespace Data.VO.Revision
{
    public class RevisionVO : AppBaseEntity
    {
        public long RevisionNumber { get; set; }
        public long RevisionDisplayNumber { get; set; }
        public DateTime RevisionDate { get; set; }
    }
}
