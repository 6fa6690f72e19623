/*
 * Reads DocumentVO records, looking them up by id, code or parent, and produces search rows built
 * from documentColumns. GetDocumentListBy builds its WHERE clause from a kind switch and optional
 * fragments. Each fragment's parameter is bound only under the same test that added it, so the
 * tests and bindings must stay in step. GetLastNumber and GetLastCode read the current numbering,
 * and isCodeExist checks a code against other documents.
 */
using Data.VO.Accounts;
using Data.VO.HR;
using Data.VO.HR.HRCommon;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Data.DAO.HR.HRCommon
{
    /// <summary>
    /// Documents of the company, employees and customers (IDs, permits, licences).
    /// </summary>
    public class DocumentDAO : RepositoryBase
    {
        /// <summary>
        /// Document columns of the lists, in the order DocumentBE reads them.
        /// </summary>
        const string documentColumns = @"document.Id, document.Photo, document.LocalName, document.EnglishName, document.Code,
            document.DocumentCode, document.IssuePlace, document.IssueDate, document.ExpiryDate, document.Status,
            documentType.LocalName, documentType.EnglishName, documentType.Id";

        /// <summary>
        /// GetAsync gives null for an unknown id.
        /// </summary>
        public async Task<DocumentVO> GetEmployeeDocumentBy(Guid id)
        {
            return await Session.GetAsync<DocumentVO>(id);
        }

        public async Task<DocumentVO> GetDocumentByCode(string code)
        {
            // SetMaxResults(1) means duplicate codes return one document instead of failing
            // UniqueResultAsync.
            return await Session.CreateQuery("FROM DocumentVO as document WHERE document.Code = :code")
                .SetParameter("code", code)
                .SetMaxResults(1)
                .UniqueResultAsync<DocumentVO>();
        }

        public async Task<IList<DocumentVO>> GetDocumentByParentCodes(List<string> codes)
        {
            // A null or empty list returns early, so no empty IN list is sent.
            if (codes == null || codes.Count == 0)
                return new List<DocumentVO>();
            return await Session.CreateQuery("FROM DocumentVO as document WHERE document.Code IN (:codes)")
                .SetParameterList("codes", codes)
                .ListAsync<DocumentVO>();
        }

        /// <summary>
        /// Documents of the node type whose code or name contains the text.
        /// </summary>
        public async Task<IList<DocumentVO>> GetEmployeeDocumentsBy(AccountVO.NodeTypes nodeType, string text)
        {
            // The text is wrapped in % for a contains match, and an empty text matches every
            // non-null value of the node type.
            return await Session.CreateQuery(@"
                FROM DocumentVO as document
                WHERE document.NodeType = :nodeType
                    AND (document.Code LIKE :text OR document.LocalName LIKE :text OR document.EnglishName LIKE :text)
                ORDER BY document.Number")
                .SetParameter("nodeType", nodeType)
                .SetParameter("text", "%" + text + "%")
                .ListAsync<DocumentVO>();
        }

        /// <summary>
        /// The next document number.
        /// </summary>
        public async Task<int> GetLastNumber()
        {
            // MAX gives null when there are no documents, so the result is 1. Otherwise it is max
            // plus 1: for example, 41 gives 42.
            return (await Session.CreateQuery("SELECT MAX(document.Number) FROM DocumentVO as document")
                .UniqueResultAsync<int?>() ?? 0) + 1;
        }

        /// <summary>
        /// The code of the highest-numbered document below number, "0" when there is none.
        /// </summary>
        public async Task<string> GetLastCode(int number)
        {
            // The comparison is strictly below number, sorted descending, and limited to one row.
            // For example, with numbers 3, 5 and 9 and number 9, the code of document 5 is
            // returned.
            return await Session.CreateQuery("SELECT document.Code FROM DocumentVO as document WHERE document.Number < :number ORDER BY document.Number DESC")
                .SetParameter("number", number)
                .SetMaxResults(1)
                .UniqueResultAsync<string>() ?? "0";
        }

        public async Task<bool> isCodeExist(string code, Guid id)
        {
            // The document's own id is excluded, so a record being saved with its current code
            // does not count itself.
            return await Session.CreateQuery("SELECT COUNT(document.Id) FROM DocumentVO as document WHERE document.Code = :code AND document.Id <> :id")
                .SetParameter("code", code)
                .SetParameter("id", id)
                .UniqueResultAsync<long>() > 0;
        }

        /// <summary>
        /// Sub-documents of the parents whose code or name contains the text; rows of the document
        /// columns.
        /// </summary>
        public async Task<IList> GetSubDocumentBy(string text, IList<Guid> parentIds)
        {
            // A null or empty parent list returns an empty row list without querying.
            if (parentIds == null || parentIds.Count == 0)
                return new List<object[]>();
            // The LEFT JOIN keeps documents with no type, with null type names and Id.
            return await Session.CreateQuery($@"
                SELECT {documentColumns}
                FROM DocumentVO as document
                LEFT JOIN document.DocumentType as documentType
                WHERE document.Parent.Id IN (:parentIds)
                    AND (document.Code LIKE :text OR document.LocalName LIKE :text OR document.EnglishName LIKE :text)
                ORDER BY document.Number")
                .SetParameterList("parentIds", parentIds)
                .SetParameter("text", "%" + text + "%")
                .SetReadOnly(true)
                .ListAsync();
        }

        /// <summary>
        /// Documents of the filter, issued (isIssueDate) or expiring in the range. Rows: the
        /// document columns, then employee Code, Number, names, profession and nationality names,
        /// cost center Code and names, employee ServiceEndDate, department Id and names.
        /// </summary>
        public async Task<IList> GetDocumentListBy(string code, DateTime from, DateTime to, int fromCode, int toCode, DocumentVO.Kinds kind,
            DocumentVO parent, DocumentVO.Statuses? status, UserVO user, string note, EmployeeVO employee, Guid documentTypeId, bool isIssueDate)
        {
            // Customer and Supplier produce the same condition, so this filter cannot tell them
            // apart. Any kind not listed adds no condition.
            var conditions = kind switch
            {
                DocumentVO.Kinds.Employee => " AND document.Employee IS NOT NULL",
                DocumentVO.Kinds.Company => " AND document.Employee IS NULL AND document.CustomerSupplier IS NULL",
                DocumentVO.Kinds.Customer or DocumentVO.Kinds.Supplier => " AND document.CustomerSupplier IS NOT NULL",
                _ => ""
            };
            // The number range applies only when toCode is positive. For example, fromCode 0 and
            // toCode 10 keeps numbers 0 through 10.
            if (toCode > 0)
                conditions += " AND document.Number BETWEEN :fromCode AND :toCode";
            if (parent != null)
                conditions += " AND document.Parent.Id = :parentId";
            if (status.HasValue)
                conditions += " AND document.Status = :status";
            if (user != null)
                conditions += " AND document.UserEdited.Id = :userId";
            if (!string.IsNullOrEmpty(note))
                conditions += " AND document.Note LIKE :note";
            // This uses the LEFT JOIN alias, so when it is set, documents with no employee drop
            // out.
            if (employee != null)
                conditions += " AND employee.Id = :employeeId";
            if (documentTypeId != Guid.Empty)
                conditions += " AND documentType.Id = :documentTypeId";
            // Row indexes: 0–12 are documentColumns, 13–16 the employee code, number and names,
            // 17–20 profession and nationality names, 21–23 cost center, 24 ServiceEndDate, and
            // 25–27 department. isIssueDate picks the date column that is spliced into the text,
            // and from and to are bound unchanged.
            var query = Session.CreateQuery($@"
                SELECT {documentColumns},
                    employee.Code, employee.Number, employee.LocalName, employee.EnglishName,
                    profession.LocalName, profession.EnglishName, nationality.LocalName, nationality.EnglishName,
                    costCenter.Code, costCenter.LocalName, costCenter.EnglishName, employee.ServiceEndDate,
                    department.Id, department.LocalName, department.EnglishName
                FROM DocumentVO as document
                LEFT JOIN document.DocumentType as documentType
                LEFT JOIN document.Employee as employee
                LEFT JOIN employee.Profession as profession
                LEFT JOIN employee.Nationality as nationality
                LEFT JOIN employee.Department as department
                LEFT JOIN document.CostCenter as costCenter
                WHERE document.{(isIssueDate ? "IssueDate" : "ExpiryDate")} BETWEEN :from AND :to
                    AND (document.Code LIKE :code OR document.DocumentCode LIKE :code OR document.LocalName LIKE :code OR document.EnglishName LIKE :code)
                    {conditions}
                ORDER BY document.Number")
                .SetParameter("from", from)
                .SetParameter("to", to)
                .SetParameter("code", "%" + code + "%");
            // Each binding repeats the test that added its fragment above.
            if (toCode > 0)
                query.SetParameter("fromCode", fromCode).SetParameter("toCode", toCode);
            if (parent != null)
                query.SetParameter("parentId", parent.Id);
            if (status.HasValue)
                query.SetParameter("status", status.Value);
            if (user != null)
                query.SetParameter("userId", user.Id);
            // The note is wrapped in % for a contains match, the same way as the code.
            if (!string.IsNullOrEmpty(note))
                query.SetParameter("note", "%" + note + "%");
            if (employee != null)
                query.SetParameter("employeeId", employee.Id);
            if (documentTypeId != Guid.Empty)
                query.SetParameter("documentTypeId", documentTypeId);
            return await query.SetReadOnly(true).ListAsync();
        }
    }
}
