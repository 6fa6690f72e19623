using Data.VO.Accounts;
using Data.VO.HR;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Data.DAO.HR
{
    /// <summary>
    /// The HR dictionary: departments, professions, salary elements, document types and the other
    /// kinds of HRDictionaryVO.
    /// </summary>
    public class HRDictionaryDAO : RepositoryBase
    {
        public async Task<HRDictionaryVO> GetBy(Guid id)
        {
            return await Session.GetAsync<HRDictionaryVO>(id);
        }

        /// <summary>
        /// Entries of the kinds and node type whose code or name contains the text.
        /// </summary>
        public async Task<IList<HRDictionaryVO>> GetBy(string code, List<HRDictionaryVO.EntityKinds> entityKinds, AccountVO.NodeTypes nodeType)
        {
            return await Session.CreateQuery(@"
                FROM HRDictionaryVO as hrDictionary
                WHERE hrDictionary.EntityKind IN (:entityKinds)
                    AND hrDictionary.NodeType = :nodeType
                    AND (hrDictionary.Code LIKE :code OR hrDictionary.LocalName LIKE :code OR hrDictionary.EnglishName LIKE :code)
                ORDER BY hrDictionary.Number")
                .SetParameterList("entityKinds", entityKinds)
                .SetParameter("nodeType", nodeType)
                .SetParameter("code", "%" + code + "%")
                .ListAsync<HRDictionaryVO>();
        }

        /// <summary>
        /// Entries of the kind whose code or name contains the text.
        /// </summary>
        public async Task<IList<HRDictionaryVO>> GetBy(HRDictionaryVO.EntityKinds kind, string code)
        {
            return await Session.CreateQuery(@"
                FROM HRDictionaryVO as hrDictionary
                WHERE hrDictionary.EntityKind = :kind
                    AND (hrDictionary.Code LIKE :code OR hrDictionary.LocalName LIKE :code OR hrDictionary.EnglishName LIKE :code)
                ORDER BY hrDictionary.Number")
                .SetParameter("kind", kind)
                .SetParameter("code", "%" + code + "%")
                .ListAsync<HRDictionaryVO>();
        }

        /// <summary>
        /// Rows of the kind: Id, Code, EnglishName, LocalName, parent Id.
        /// </summary>
        public async Task<IList> GetBy(HRDictionaryVO.EntityKinds kind)
        {
            return await Session.CreateQuery(@"
                SELECT hrDictionary.Id, hrDictionary.Code, hrDictionary.EnglishName, hrDictionary.LocalName, parent.Id
                FROM HRDictionaryVO as hrDictionary
                LEFT JOIN hrDictionary.Parent as parent
                WHERE hrDictionary.EntityKind = :kind
                ORDER BY hrDictionary.Number")
                .SetParameter("kind", kind)
                .SetReadOnly(true)
                .ListAsync();
        }

        /// <summary>
        /// Null when the kind has no entry with the code.
        /// </summary>
        public async Task<HRDictionaryVO> GetByCode(string code, HRDictionaryVO.EntityKinds kind)
        {
            return await Session.CreateQuery("FROM HRDictionaryVO as hrDictionary WHERE hrDictionary.Code = :code AND hrDictionary.EntityKind = :kind")
                .SetParameter("code", code)
                .SetParameter("kind", kind)
                .SetMaxResults(1)
                .UniqueResultAsync<HRDictionaryVO>();
        }

        /// <summary>
        /// Entries of the kind with these codes; all entries of the kind when codes is null.
        /// </summary>
        public async Task<IList<HRDictionaryVO>> GetList(HRDictionaryVO.EntityKinds kind, List<string> codes)
        {
            var query = Session.CreateQuery($@"
                FROM HRDictionaryVO as hrDictionary
                WHERE hrDictionary.EntityKind = :kind {(codes == null ? "" : "AND hrDictionary.Code IN (:codes)")}
                ORDER BY hrDictionary.Number")
                .SetParameter("kind", kind);
            if (codes != null)
                query.SetParameterList("codes", codes.Count == 0 ? new List<string> { "" } : codes);
            return await query.ListAsync<HRDictionaryVO>();
        }

        /// <summary>
        /// The salary elements (allowances and deductions) an employee's salary is built from.
        /// </summary>
        public async Task<IList<HRDictionaryVO>> SalaryElementItems()
        {
            return await Session.CreateQuery(@"
                FROM HRDictionaryVO as hrDictionary
                WHERE hrDictionary.EntityKind IN (:kinds)
                ORDER BY hrDictionary.Number")
                .SetParameterList("kinds", new[] { HRDictionaryVO.EntityKinds.Allowance, HRDictionaryVO.EntityKinds.Deduction })
                .ListAsync<HRDictionaryVO>();
        }

        /// <summary>
        /// The amounts of the entries named (in either language) in a formula, keyed by that name.
        /// </summary>
        public async Task<Dictionary<string, decimal>> GetAmounts(IList<string> names)
        {
            var amounts = new Dictionary<string, decimal>();
            if (names == null || names.Count == 0)
                return amounts;
            var rows = await Session.CreateQuery(@"
                SELECT hrDictionary.LocalName, hrDictionary.EnglishName, hrDictionary.Amount
                FROM HRDictionaryVO as hrDictionary
                WHERE hrDictionary.LocalName IN (:names) OR hrDictionary.EnglishName IN (:names)")
                .SetParameterList("names", names.Distinct().ToList())
                .ListAsync<object[]>();
            foreach (var row in rows)
            {
                var name = names.Contains((string)row[0]) ? (string)row[0] : (string)row[1];
                amounts.TryAdd(name, (decimal)row[2]);
            }
            return amounts;
        }

        /// <summary>
        /// The next number among entries of the kind.
        /// </summary>
        public async Task<int> GetLastNumber(HRDictionaryVO.EntityKinds kind)
        {
            return (await Session.CreateQuery("SELECT MAX(hrDictionary.Number) FROM HRDictionaryVO as hrDictionary WHERE hrDictionary.EntityKind = :kind")
                .SetParameter("kind", kind)
                .UniqueResultAsync<int?>() ?? 0) + 1;
        }

        public async Task<bool> isBasicSaralyExist()
        {
            return await Session.CreateQuery("SELECT COUNT(hrDictionary.Id) FROM HRDictionaryVO as hrDictionary WHERE hrDictionary.SalaryElementKind = :kind")
                .SetParameter("kind", HRDictionaryVO.SalaryElementKinds.BasicSaraly)
                .UniqueResultAsync<long>() > 0;
        }

        /// <summary>
        /// True when another entry of the same salary element kind is already the default.
        /// </summary>
        public async Task<bool> IsDefaultExist(HRDictionaryVO hrDictionary)
        {
            return await Session.CreateQuery(@"
                SELECT COUNT(entry.Id) FROM HRDictionaryVO as entry
                WHERE entry.IsDefault = true AND entry.SalaryElementKind = :kind AND entry.Id <> :id")
                .SetParameter("kind", hrDictionary.SalaryElementKind)
                .SetParameter("id", hrDictionary.Id)
                .UniqueResultAsync<long>() > 0;
        }
    }
}
