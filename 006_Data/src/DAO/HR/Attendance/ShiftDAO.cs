/*
 * Reads shift records through the inherited Session. It loads one full shift by id and offers two
 * searches that return projected rows. The searches share the same optional LIKE filter on code
 * and both names but select different columns: a wider list row and a shorter selection row that
 * adds MaxOverTime.
 */
using Data.VO.HR.Attendance;
using NHibernate;
using System;
using System.Collections;
using System.Threading.Tasks;
using NHibernate.Linq;
using NHibernate.Criterion;

namespace Data.DAO.HR.Attendance
{
    public class ShiftDAO : RepositoryBase
    {
        public async Task<ShiftVO> GetShiftById(Guid id)
        {
            // Returns null when no shift has this id.
            return await Session.CreateQuery(@"
			    FROM ShiftVO as shift
                WHERE
                     shift.Id = :Id
			")
            .SetParameter("Id", id)
            .SetMaxResults(1)
            .UniqueResultAsync<ShiftVO>();
        }
        public async Task<IList> GetShiftListBy(string text)
        {
            string wherePlus = "";
            // The OR group is parenthesised so any condition added after it applies to all three
            // matches.
            if (!string.IsNullOrEmpty(text))
            {
                wherePlus += @" WHERE
                        (shift.Code LIKE :search
                        OR shift.LocalName LIKE :search
                        OR shift.EnglishName LIKE :search)
                    ";
            }
            // Row layout: 0 Id, 1 Code, 2 Number, 3 LocalName, 4 EnglishName, 5 Note, 6 FromTime,
            // 7 ToTime. Callers read rows by position, so reordering the columns changes what they
            // receive.
            var query = Session.CreateQuery(@"
                SELECT   shift.Id,shift.Code,shift.Number,shift.LocalName,shift.EnglishName
                    ,shift.Note, shift.FromTime, shift.ToTime
			    FROM ShiftVO as shift
                " + wherePlus + @"
			").SetReadOnly(true);
            if (!string.IsNullOrEmpty(text))
            {
                // For example, text "night" becomes "%night%", matching any shift whose code or
                // name contains it.
                query.SetParameter("search", "%" + text + "%");
            }
            return await query.ListAsync();
        }

        public async Task<IList> GetShiftSelectListBy(string text)
        {
            string wherePlus = "";
            if (!string.IsNullOrEmpty(text))
            {
                wherePlus += @" WHERE
                        (shift.Code LIKE :search
                        OR shift.LocalName LIKE :search
                        OR shift.EnglishName LIKE :search)
                    ";
            }
            // Row layout: 0 Id, 1 LocalName, 2 EnglishName, 3 FromTime, 4 ToTime, 5 MaxOverTime.
            var query = Session.CreateQuery(@"
                SELECT   shift.Id,shift.LocalName,shift.EnglishName, shift.FromTime, shift.ToTime, shift.MaxOverTime
			    FROM ShiftVO as shift
                " + wherePlus + @"
			").SetReadOnly(true);
            // This must test the same condition as the WHERE block, so the :search parameter is
            // bound exactly when the query contains it.
            if (!string.IsNullOrEmpty(text))
            {
                query.SetParameter("search", "%" + text + "%");
            }
            return await query.ListAsync();
        }
    }
}
