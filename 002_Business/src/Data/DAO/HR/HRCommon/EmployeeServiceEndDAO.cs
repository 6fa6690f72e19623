/*
 * Loads employee service end records through the NHibernate session, either one at a time or as a
 * filtered list. The first, last, next and previous readers each get an id from the RepositoryBase
 * navigation helpers, then load it through GetBy. Next and previous step by the current record's
 * Number. The list query is built as HQL text, where each optional filter adds a clause and binds
 * its parameter under the same test.
 */
using System.Linq;
using Data.VO.HR.HRCommon;
using Data.VO;
using DocumentFormat.OpenXml.ExtendedProperties;
using Data.DAO.Commons;
using Data.VO.HR.Attendance;
using Data.VO.HR;
using Data.VO.HR.Salary;
using Newtonsoft.Json.Linq;
using NHibernate.Type;
using NHibernate.Hql.Ast;
using NHibernate;
using Humanizer;
using System.Data.SqlClient;

namespace Data.DAO.HR.HRCommon
{
    /// <summary>
    /// Besides the RepositoryBase members (GetLastNumber, GetLastCode, IsCodeExist, MergeAsync,
    /// UpdateAsync, DeleteAsync) that EmployeeServiceEndBE calls, this reads service ends for the
    /// form and its list.
    /// </summary>
    public class EmployeeServiceEndDAO : RepositoryBase
    {
        /// <summary>
        /// Session.GetAsync returns null when no row has this id, so every navigation method below
        /// can also return null.
        /// </summary>
        public async Task<EmployeeServiceEndVO> GetBy(Guid serviceEndId)
        {
            return await Session.GetAsync<EmployeeServiceEndVO>(serviceEndId);
        }

        public async Task<EmployeeServiceEndVO> GetEmployeeServiceEndFirst() => await GetBy(await this.GetFirst<EmployeeServiceEndVO>());

        public async Task<EmployeeServiceEndVO> GetEmployeeServiceEndLast() => await GetBy(await this.GetLast<EmployeeServiceEndVO>());

        /// <summary>
        /// Navigation steps by Number, not by Code, so records whose codes were edited still page
        /// in number order.
        /// </summary>
        public async Task<EmployeeServiceEndVO> GetNextEmployeeServiceEnd(EmployeeServiceEndVO employeeServiceEnd) =>
            await GetBy(await this.GetNext<EmployeeServiceEndVO>(employeeServiceEnd.Number));

        public async Task<EmployeeServiceEndVO> GetPreviousEmployeeServiceEnd(EmployeeServiceEndVO employeeServiceEnd) =>
            await GetBy(await this.GetPrevious<EmployeeServiceEndVO>(employeeServiceEnd.Number));

        /// <summary>
        /// Service ends dated (TransactionDate) in the range whose code contains the text,
        /// optionally of a number range, employee and note.
        /// </summary>
        public async Task<IList<EmployeeServiceEndVO>> GetEmployeeServiceEndListBy(string code, int fromCode, int toCode, DateTime fromDate, DateTime toDate,
            EmployeeVO employee, string note)
        {
            // Each optional clause must be added under exactly the test used below to bind its
            // parameter, or the query carries a named parameter without a value. COALESCE lets
            // records with a null Code match, since an empty code becomes "%%". With toCode 0
            // there is no number filter; with fromCode 5 and toCode 12, Numbers 5 to 12 inclusive
            // pass.
            var query = Session.CreateQuery($@"
                FROM EmployeeServiceEndVO as serviceEnd
                WHERE serviceEnd.TransactionDate BETWEEN :fromDate AND :toDate
                    AND COALESCE(serviceEnd.Code, '') LIKE :code
                    {(toCode > 0 ? "AND serviceEnd.Number BETWEEN :fromCode AND :toCode" : "")}
                    {(employee != null ? "AND serviceEnd.Employee.Id = :employeeId" : "")}
                    {(string.IsNullOrEmpty(note) ? "" : "AND serviceEnd.Note LIKE :note")}
                ORDER BY serviceEnd.Number")
                .SetParameter("fromDate", fromDate)
                .SetParameter("toDate", toDate)
                .SetParameter("code", "%" + code + "%");
            // These three tests must stay in step with the interpolated conditions above.
            if (toCode > 0)
                query.SetParameter("fromCode", fromCode).SetParameter("toCode", toCode);
            if (employee != null)
                query.SetParameter("employeeId", employee.Id);
            if (!string.IsNullOrEmpty(note))
                query.SetParameter("note", "%" + note + "%");
            return await query.ListAsync<EmployeeServiceEndVO>();
        }
    }
}
