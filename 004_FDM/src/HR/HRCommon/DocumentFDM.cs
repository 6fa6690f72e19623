/*
 * Passes HR document requests from the UI to DocumentBE, DocumentDAO or EmployeeDAO, creating a
 * new instance on each call and holding no state. Lookups by id or code read straight from a DAO.
 * New documents, saving, deleting, sub-document lookups, list searches and Excel import go through
 * DocumentBE. The nested Search gathers list filters that GetDocumentListBy spreads into thirteen
 * positional arguments.
 */
using Business.HR.HRCommon;
using Data;
using Data.CommonMethods;
using Data.DAO.HR;
using Data.DAO.HR.HRCommon;
using Data.VO.Accounts;
using Data.VO.HR;
using Data.VO.HR.HRCommon;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace FDM.HR.HRCommon
{
    public class DocumentFDM : FDMBase
    {
        public class Search : BaseFromToSearch
        {
            public int FromCode { get; set; }

            public int ToCode { get; set; }

            public UserVO User { get; set; }

            /// <summary>
            /// Nullable, so a search can leave the status unset; the value, null included, is
            /// passed through as is.
            /// </summary>
            public DocumentVO.Statuses? Status { get; set; }

            public EmployeeVO Employee { get; set; }

            public DocumentVO Parent { get; set; }
            
            public string Note { get; set; }
            
            /// <summary>
            /// Not nullable, so if it is never set it holds the enum's default value, and that
            /// value is still passed to the search.
            /// </summary>
            public DocumentVO.Kinds Kind { get; set; }

            public Guid DocumentType { get; set; } = Guid.Empty;
            
            public bool IsIssueDate { get; set; }
        }

        public async Task<DocumentVO> GetNewDocument(EmployeeVO employee, DocumentVO parent, AccountVO.NodeTypes node, DocumentVO previousDocument, CustomerSupplierVO customerSupplier) => await new DocumentBE().GetNewDocument(employee, parent, node, previousDocument, customerSupplier);

        public async Task<DocumentVO> GetEmployeeDocumentBy(Guid id) => await new DocumentDAO().GetEmployeeDocumentBy(id);

        public async Task<IList<DocumentVO>> GetSubDocumentBy(string text, IList<Guid> parentIds) => await new DocumentBE().GetSubDocumentBy(text, parentIds);

        public async Task<string> Delete(DocumentVO document) => await new DocumentBE().Delete(document);

        /// <summary>
        /// Reads through the DAO's GetEmployeeDocumentsBy using the node type and code.
        /// </summary>
        public async Task<IList<DocumentVO>> GetDocumentsBy(AccountVO.NodeTypes nodeType, string code) => await new DocumentDAO().GetEmployeeDocumentsBy(nodeType, code);

        public async Task<string> Persist(DocumentVO document) => await new DocumentBE().Persist(document);

        public async Task<IList<DocumentVO>> GetDocumentListBy(Search search) => await new DocumentBE().GetDocumentListBy(search.Code, search.From, search.To, search.FromCode, search.ToCode, search.Kind, search.Parent, search.Status, search.User, search.Note, search.Employee, search.DocumentType, search.IsIssueDate);

        public async Task<DocumentVO> GetDocumentByCode(string code) => await new DocumentDAO().GetDocumentByCode(code);

        /// <summary>
        /// The table, the document and the ExcelRecordMessages instance all go to DocumentBE, which
        /// returns the string result.
        /// </summary>
        public async Task<string> ImportDocument(DataTable dataTable, DocumentVO document, ExcelRecordMessages excelRecordMessages) => await new DocumentBE().ImportDocument(dataTable, document, excelRecordMessages);

        public async Task<EmployeeVO> GetEmployeeById(Guid id) => await new EmployeeDAO().GetEmployeeBy(id);
    }
}
