/*
 * Queries financial year records, which are split by Kinds. It covers numbering and code lookups,
 * a code-clash check, listing, and fetching the current year or the year that contains a date.
 * Every query on the base session is marked read-only. GetAll uses its own stateless session
 * scope, so the listed years are not tracked by the base session. The current-year and date
 * helpers always filter on Kinds.FinancialYear.
 */
using NHibernate;
using Data.DAO.HR;
using Data.VO.HR;
using NHibernate.Exceptions;
using static Data.VO.Settings.FinancialYearVO;
using Data.VO.Settings;

namespace Data.DAO.Settings
{
    public class FinancialYearDAO : RepositoryBase
    {
        public async Task SessionClear()
        {
            // Clears the base session, detaching every entity it has loaded. It runs synchronously
            // despite the async signature.
            Session.Clear();
        }

        public async Task<short> GetLastNumber(Kinds kind)
        {
            // MAX over no rows gives null, which comes back as 0, so a kind with no years yields
            // 0.
            return await Session.CreateQuery(@"
            SELECT MAX (financialYear.Number)
            FROM FinancialYearVO as financialYear
            WHERE financialYear.Kind = :kind
			")
            .SetReadOnly(true)
            .SetParameter("kind",kind)
            .UniqueResultAsync<short>();
        }


        public async Task<string> GetLastCode(short number,Kinds kind)
        {
            // Expects the number and kind to identify one year, and returns null when none
            // matches.
            return await Session.CreateQuery(@"
			SELECT financialYear.Code
            FROM FinancialYearVO as financialYear
            WHERE
            financialYear.Number = :number
            AND financialYear.Kind = :kind
			")
            .SetReadOnly(true)
            .SetParameter("number", number)
            .SetParameter("kind", kind)
            .UniqueResultAsync<string>();
        }

        public async Task<IList<FinancialYearVO>> GetAll(Kinds kind)
        {
            await using (StatelessSessionScope scope = await StatelessSessionScope.CreateStatelessSessionScopeAsync())
            {
            return await scope.Session.CreateQuery(@"
            FROM FinancialYearVO as financialYear
            WHERE
            financialYear.Kind = :kind
            ORDER BY financialYear.FinancialYearStart
			")
                .SetParameter("kind", kind)
                .ListAsync<FinancialYearVO>();
            }
        }


        public async Task<bool> isCodeExisted(FinancialYearVO financialYear)
        {
            // Excluding the record's own Id lets an edited year keep its code without clashing
            // with itself. Only years of the same kind count.
            var financialYear2 = await Session.CreateQuery(@"
            SELECT financialYear.Code
			FROM FinancialYearVO as financialYear
			WHERE
			financialYear.Code =:code
			AND financialYear.Id <> :id
			AND financialYear.Kind = :kind
			")
            .SetParameter("code", financialYear.Code)
            .SetParameter("id", financialYear.Id)
            .SetParameter("kind", financialYear.Kind)
                .SetMaxResults(1)
                .SetReadOnly(true)
                .UniqueResultAsync<string>();

            // A match whose code is null or empty is treated as no match.
            if (string.IsNullOrEmpty(financialYear2))
            {
                return false;

            }

            return true;
        }
        public async Task<DateTime> GetCurrentFinancialYearEnd()
        {
            // With no current year, the result is DateTime's default value.
            return await Session.CreateQuery(@"
			SELECT financialYear.FinancialYearEnd
            FROM FinancialYearVO as financialYear
            WHERE
            financialYear.IsCurrent = :isCurrent
            AND financialYear.Kind = :kind
			")
            .SetReadOnly(true)
            .SetParameter("isCurrent", true)
            .SetParameter("kind", Kinds.FinancialYear)
            .SetMaxResults(1)
            .UniqueResultAsync<DateTime>();
        }


        public async Task<DateTime> GetLeaseFinancialYearEnd(DateTime startDate)
        {
            // BETWEEN is inclusive, so a start date equal to a year's first or last day still
            // selects that year. When no year contains the date, DateTime's default comes back.
            return await Session.CreateQuery(@"
			SELECT financialYear.FinancialYearEnd
            FROM FinancialYearVO as financialYear
            WHERE
            ( :startDate BETWEEN financialYear.FinancialYearStart AND financialYear.FinancialYearEnd)
            AND financialYear.Kind = :kind
			")
            .SetReadOnly(true)
            .SetDateTime("startDate", startDate)
            .SetParameter("kind", Kinds.FinancialYear)
            .SetMaxResults(1)
            .UniqueResultAsync<DateTime>();
        }

        public async Task<FinancialYearVO> GetCurrentFinancialYear()
        {
            return await Session.CreateQuery(@"
                FROM FinancialYearVO as financialYear
                WHERE
                financialYear.IsCurrent = :isCurrent
                AND financialYear.Kind = :kind
                ")
            .SetReadOnly(true)
            .SetParameter("isCurrent", true)
            .SetParameter("kind", Kinds.FinancialYear)
            .SetMaxResults(1)
            .UniqueResultAsync<FinancialYearVO>();
        }

    }
}
