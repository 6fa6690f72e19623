/*
 * Manages HR documents that belong to an employee, to a customer or supplier, or to a parent
 * document. A new document's number comes from the owner's unsaved documents or from DocumentDAO,
 * and its code is derived from that number. Persist re-derives the code for unsaved documents,
 * validates, then merges through the DAO. The listing methods turn the DAO's positional object[]
 * rows into DocumentVO graphs. ImportDocument reads a DataTable and loads each kind of referenced
 * record (parents, types, cost centers, employees, customers, suppliers) in a single call. It then
 * persists one document per row that has no lookup error and returns a summary that includes the
 * row errors.
 */
using Data.VO.HR.HRCommon;
using Data.DAO.HR.HRCommon;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Data;
using Data.VO.HR;
using System.Collections;
using System.Collections.Generic;
using Data;
using System.Text;
using Data.VO.Commons;
using Data.VO.Accounts;
using Business.Tools;
using CostCenterVO = Data.VO.Accounts.CostCenterVO;
using Data.DAO.Accounts;
using Data.DAO.HR;
using Data.CommonMethods;

namespace Business.HR.HRCommon
{
    /// <summary>
    /// Instances hold their own DAO; ImportDocument saves each row through a fresh DocumentBE, so
    /// each import save uses a new DocumentDAO.
    /// </summary>
    public class DocumentBE 
    {
        /// <summary>
        /// Used for numbering, code lookup, listing, validation and saving.
        /// </summary>
        DocumentDAO _dao = new DocumentDAO();
        /// <summary>
        /// Builds an unsaved document and stores nothing. If an employee is given, their unsaved
        /// documents are continued from the highest number; otherwise a customer or supplier's
        /// unsaved documents are used the same way. Example: unsaved numbers 7 and 9 give 10; with
        /// none, the value from GetLastNumber is used as is.
        /// </summary>
        public async Task<DocumentVO> GetNewDocument(EmployeeVO employee, DocumentVO parent, AccountVO.NodeTypes node, DocumentVO previousDocument, CustomerSupplierVO customerSupplier)
        {
            DocumentVO document = new DocumentVO();
            if (employee != null)
            {
                // Only entries with an empty Id count, and the owner's Documents collection must
                // not be null.
                var lastDocument = employee.Documents.Where(o => o.Id == Guid.Empty).OrderByDescending(o => o.Number).FirstOrDefault();
                if (lastDocument != null)
                {
                    document.Number = lastDocument.Number + 1;
                }
                else
                {
                    document.Number = await _dao.GetLastNumber();
                }
            }
            else if (customerSupplier != null)
            {
                var lastDocument = customerSupplier.Documents.Where(o => o.Id == Guid.Empty).OrderByDescending(o => o.Number).FirstOrDefault();
                if (lastDocument != null)
                {
                    document.Number = lastDocument.Number + 1;
                }
                else
                {
                    document.Number = await _dao.GetLastNumber();
                }
            }
            else
            {
                document.Number = await _dao.GetLastNumber();
            }
            // The code is derived from the number, so this must follow the numbering above.
            await GetLastDocumentCode(document);
            // An owned document starts with no parent, but a saved parent passed in is still
            // linked below.
            if (employee != null || customerSupplier != null)
            {
                document.Parent = null;
            }
            document.NodeType = node;
            document.Employee = employee;
            document.CustomerSupplier = customerSupplier;    
            // A parent with an empty Id is not linked.
            if (parent != null && parent.Id != Guid.Empty)
            {
                document.Parent = parent;
            }
           
            // On renewal, the status change is made on the caller's own previous-document object.
            // The new document takes its names, type, issue place, document code, employee and
            // parent, which replaces the employee and parent set above. Code, Number and
            // CustomerSupplier keep the values set earlier.
            if (previousDocument != null)
            {
                document.PreviousDocument = previousDocument;
                document.PreviousDocument.Status = DocumentVO.Statuses.Renewed;

                document.LocalName = document.PreviousDocument.LocalName;
                document.EnglishName = document.PreviousDocument.EnglishName;

                document.DocumentType = document.PreviousDocument.DocumentType;
                document.Employee = document.PreviousDocument.Employee;
                document.IssuePlace = document.PreviousDocument.IssuePlace;
                document.Parent = document.PreviousDocument.Parent;
                document.DocumentCode = document.PreviousDocument.DocumentCode;
            }
            return document;
        }
        /// <summary>
        /// Asks the DAO for the last code stored for this number and reduces it with
        /// StringLib.GetLastDigit. Any exception from either step falls back to the number's text,
        /// so number 42 gives code "42".
        /// </summary>
        private async Task GetLastDocumentCode(DocumentVO document)
        {
            try
            {
                document.Code = await _dao.GetLastCode(document.Number);
                document.Code = StringLib.GetLastDigit(document.Code);
            }
            catch (Exception)
            { document.Code = document.Number.ToString(); }
        }
        /// <summary>
        /// Rows come back in the layout documentList reads.
        /// </summary>
        public async Task<IList<DocumentVO>> GetSubDocumentBy(string text, IList<Guid> parentIds)
        {
            var list = await _dao.GetSubDocumentBy(text, parentIds);
            return documentList(list);
        }
        /// <summary>
        /// Every filter goes straight to the DAO, and its rows must follow the column layout that
        /// documentList expects.
        /// </summary>
        public async Task<IList<DocumentVO>> GetDocumentListBy(string code, DateTime from, DateTime to, int fromCode, int toCode, DocumentVO.Kinds kind, DocumentVO parent, DocumentVO.Statuses? status, UserVO user, string note, EmployeeVO employee,Guid documentTypeId,bool isIssueDate)
        {
            var list = await _dao.GetDocumentListBy(code, from, to, fromCode, toCode, kind, parent, status, user, note, employee, documentTypeId, isIssueDate);
            return documentList(list);
        }
        /// <summary>
        /// Reads each object[] row by position, so the column order must match the DAO's queries.
        /// Positions 0–9 hold the document fields and 10–12 the document type. An optional block
        /// from 13 holds employee code, number, names, profession, nationality, cost center,
        /// service end date at 24, and department at 25–27. A row of exactly 13 items gets no
        /// Employee or CostCenter.
        /// </summary>
        private IList<DocumentVO> documentList(IList list)
        {
            IList<DocumentVO> documents = new List<DocumentVO>();
            int index = 0;
            foreach (object[] o in list)
            {
                // Reset per row; without it the second row would start reading where the first one
                // ended.
                index = 0;
                DocumentVO document = new DocumentVO();
                document.Id = (Guid)o[index++];
                document.Photo = (byte[])o[index++];
                document.LocalName = (string)o[index++];
                document.EnglishName = (string)o[index++];
                document.Code = (string)o[index++];
                document.DocumentCode = (string)o[index++];
                document.IssuePlace = (string)o[index++];
                document.IssueDate = (DateTime)o[index++];
                document.ExpiryDate = (DateTime)o[index++];
                document.Status = (DocumentVO.Statuses)o[index++];
                // A null at position 10 means the row has no document type.
                if (o[index] != null)
                {
                    document.DocumentType = new HRDictionaryVO();
                    document.DocumentType.LocalName = (string)o[index++];
                    document.DocumentType.EnglishName = (string)o[index++];
                    document.DocumentType.Id = (Guid)o[index++];
                }
                else
                {
                    // Skipping the three type columns keeps the employee block starting at 13.
                    index = index + 3;
                }
                if (o.Length > index)
                {
                    document.Employee = new EmployeeVO();
                    document.Employee.Code = (string)o[index++];
                    // Convert.ToInt32 turns null into 0, and the Convert.ToString calls below turn
                    // null into an empty string. Profession, nationality and cost center objects
                    // are therefore created even when their columns are null.
                    document.Employee.Number = Convert.ToInt32(o[index++]);
                    document.Employee.LocalName = (string)o[index++];
                    document.Employee.EnglishName = (string)o[index++];
                    document.Employee.Profession = new HRDictionaryVO();
                    document.Employee.Profession.LocalName = Convert.ToString(o[index++]);
                    document.Employee.Profession.EnglishName = Convert.ToString(o[index++]);
                    document.Employee.Nationality = new NationalityVO();
                    document.Employee.Nationality.LocalName = Convert.ToString(o[index++]);
                    document.Employee.Nationality.EnglishName = Convert.ToString(o[index++]);
                    // The cost center is read from the employee block but set on the document
                    // itself.
                    document.CostCenter = new CostCenterVO();
                    document.CostCenter.Code = Convert.ToString(o[index++]);
                    document.CostCenter.LocalName = Convert.ToString(o[index++]);
                    document.CostCenter.EnglishName = Convert.ToString(o[index++]);
                    // The service end date is optional.
                    if (o[index] != null)
                    {
                        document.Employee.ServiceEndDate = Convert.ToDateTime(o[index]);
                    }
                    // Advances past the service end date whether or not it was null, so the
                    // department always starts at 25.
                    index++;
                    // The department is read only when its Id column is not null; it is the last
                    // block, so no skip is needed.
                    if (o[index] != null)
                    {
                        document.Employee.Department = new HRDictionaryVO();
                        document.Employee.Department.Id = (Guid)o[index++];
                        document.Employee.Department.LocalName = Convert.ToString(o[index++]);
                        document.Employee.Department.EnglishName = Convert.ToString(o[index++]);
                    }
                }

                documents.Add(document);
            }

            return documents;
        }
        /// <summary>
        /// A new document takes the code that follows its number before validation, so the
        /// uniqueness check sees the code that is stored; a saved document keeps its code.
        /// </summary>
        public async Task<string> Persist(DocumentVO document)
        { 
            // Number itself is not assigned here; callers set it first, as GetNewDocument and
            // ImportDocument do.
            if (document.Id == Guid.Empty)
                await setDocumentNumber(document);
            await validation(document); 
            
            // Validation throws before this point, so a failing document never reaches MergeAsync.
            return await _dao.MergeAsync(document);
        }
        /// <summary>
        /// Only re-derives Code from the current Number; Number is left unchanged.
        /// </summary>
        private async Task setDocumentNumber(DocumentVO document) 
        {
            await GetLastDocumentCode(document);
        }
        public async Task<string> Delete(DocumentVO document) 
        {
            // Deletion goes straight to the DAO with no checks here.
            return await _dao.DeleteAsync(document);
        }
        /// <summary>
        /// Checks run in order, and the first failure throws a BEException with the document's code
        /// and a message number. A Sub node with no owner needs a parent, a local name is required,
        /// and the code must not already exist. A Sub node also needs a type.
        /// </summary>
        private async Task validation( DocumentVO document) 
        { 
           if (document.Employee == null && document.CustomerSupplier==null&& document.NodeType == AccountVO.NodeTypes.Sub && document.Parent == null) { throw new BEException(document.Code, BEException.MessageNumber.SelectParent); }
           if (string.IsNullOrEmpty(document.LocalName)) { throw new BEException(document.Code, BEException.MessageNumber.FieldIsNull); }
           // The document's own Id goes to the existence check together with its code.
           if (await _dao.isCodeExist(document.Code, document.Id)) { throw new BEException(document.Code, BEException.MessageNumber.CodeExist); } 
           if (document.NodeType == AccountVO.NodeTypes.Sub && document.DocumentType == null) { throw new BEException(document.Code,BEException.MessageNumber.SelectType); }
        }

        /// <summary>
        /// Each named column must exist, or DataRow indexing throws. The document argument is only
        /// passed on to the lookup helpers, which do not read it. Rows are saved one at a time, so
        /// an exception partway through leaves the earlier rows saved.
        /// </summary>
        public async Task<string> ImportDocument(DataTable dataTable, DocumentVO document, ExcelRecordMessages excelRecordMessages)
        {

            StringBuilder sb = new StringBuilder();
            StringBuilder errors = new StringBuilder();
            // Counts the rows handed to Persist.
            int counter = 0;
            #region Document Parent
           
            List<string> docParentCodes = new List<string>();
            // Grouping on the cell gives distinct values, and an empty cell becomes an empty
            // string in the list.
            foreach (var group in dataTable.AsEnumerable().GroupBy(r => new { Col1=r["Document Parent Code"] }).ToList()){
                docParentCodes.Add(Convert.ToString(group.Key.Col1));
            }
            IList<DocumentVO> docParents = await new DocumentDAO().GetDocumentByParentCodes(docParentCodes);
            #endregion
            #region  Document Types

            List<string> docTypeCodes = new List<string>();
            foreach(var group in dataTable.AsEnumerable().GroupBy(r => new { Col1 = r["Document Type Code"] }).ToList())
            {
                docTypeCodes.Add(Convert.ToString(group.Key.Col1));
            }
            
            IList<HRDictionaryVO> documentTypes = await new HRDictionaryDAO().GetList(HRDictionaryVO.EntityKinds.DocumentType,  docTypeCodes);
            #endregion
            #region Cost Centers  

            List<string> ccCodes = new List<string>();
            foreach (var group in dataTable.AsEnumerable().GroupBy(r => new { Col1 = r["Cost Center Code"] }).ToList())
            {
                ccCodes.Add(Convert.ToString(group.Key.Col1));
            }

            IList<CostCenterVO> costCenters = await new CostCenterDAO().GetBy(CostCenterVO.NodeTypes.Sub, ccCodes);
            #endregion
            #region Employees

            List<string> employeeCodes = new List<string>();

            foreach(var group in dataTable.AsEnumerable().GroupBy(r => new { Col1 = r["Employee Code"] }).ToList())
            {
                employeeCodes.Add(Convert.ToString(group.Key.Col1));
            }
            #endregion
            #region Customers
            // Holds the Customer Code values that feed the customer lookup; the list named
            // customerCodes below holds the Supplier Code values.
            List<string> suppliersCodes = new List<string>();
            var grps= dataTable.AsEnumerable().GroupBy(r => new { Col1 = r["Customer Code"] }).ToList();
            foreach (var group in grps)
            {
                suppliersCodes.Add(Convert.ToString(group.Key.Col1));
            }
            // Filled in place by getCustomerList.
            IList<CustomerSupplierVO> customerList = new List<CustomerSupplierVO>();
            await getCustomerList(document, suppliersCodes, customerList);
            #endregion
            #region Suppliers
            List<string> customerCodes = new List<string>();
            var groups = dataTable.AsEnumerable().GroupBy(r => new { Col1 = r["Supplier Code"] }).ToList();
            foreach (var group in groups)
            {
                customerCodes.Add(Convert.ToString(group.Key.Col1));
            }
            IList<CustomerSupplierVO> supplierList = new List<CustomerSupplierVO>();
            await getSupplierList(document, customerCodes, supplierList);
            #endregion
            #region Employees
            IList<EmployeeVO> employees = await getEmployeeList(document, employeeCodes);
            #endregion

            foreach (DataRow row in dataTable.Rows)
            {
                // Advanced before the row is read. Starting from 0, the third row reports "Error
                // in row 3".
                excelRecordMessages.CurrentRow += 1;
                DocumentVO newDocument = new DocumentVO();
                newDocument.LocalName = Convert.ToString(row["Local Name"]);
                newDocument.EnglishName = Convert.ToString(row["English Name"]);
                newDocument.DocumentCode = Convert.ToString(row["Document Code"]);
                newDocument.IssuePlace = Convert.ToString(row["Issue Place"]);
                // An empty date cell makes Convert.ToDateTime throw, which ends the import instead
                // of adding a row error.
                newDocument.IssueDate = Convert.ToDateTime(row["Issue Date"]);
                newDocument.ExpiryDate = Convert.ToDateTime(row["Expiry Date"]);
                newDocument.Status = DocumentVO.Statuses.Active;
                newDocument.Note = Convert.ToString(row["Note"]);
                newDocument.NodeType = AccountVO.NodeTypes.Sub;
                  // An unmatched parent or cost center leaves the field null without a row error.
                  // A row with no owner code and no matched parent then fails validation in
                  // Persist with SelectParent.
                  newDocument.Parent = docParents.Where(o => o.Code == Convert.ToString(row["Document Parent Code"])).FirstOrDefault();
                  newDocument.DocumentType = documentTypes.Where(o => o.Code == Convert.ToString(row["Document Type Code"])).FirstOrDefault();
                  newDocument.CostCenter = costCenters.Where(o => o.Code == Convert.ToString(row["Cost Center Code"])).FirstOrDefault();
                  
                #region Is null in Document Types 
               
                // Only a missing type is reported here, though validation would also reject a Sub
                // document without one.
                if (newDocument.DocumentType == null)
                {
                    sb.AppendLine($"Document Type Code {Convert.ToString(row["Document Type Code"])} not found in the system");
                }
                #endregion
                #region Is null in Employees 
                // Only one owner is set per row, decided by which code cell the row fills.
                // Employees take precedence, then suppliers, then customers.
                if (!string.IsNullOrEmpty(Convert.ToString(row["Employee Code"])))
                {
                    string employeeCode = Convert.ToString(row["Employee Code"]);
                    newDocument.Employee = employees.Where(o => o.Code == Convert.ToString(row["Employee Code"])).FirstOrDefault();
                    if (newDocument.Employee == null)
                    {
                        sb.AppendLine($"Employee Code {Convert.ToString(row["Employee Code"])} not found in the system");
                    }
                }
                #endregion
                #region Is null In Supplier 
                else if (!string.IsNullOrEmpty(Convert.ToString(row["Supplier Code"])))
                    {
                        // Customers and suppliers both go into the single CustomerSupplier field,
                        // each matched by code within the list of its own kind.
                        newDocument.CustomerSupplier = supplierList.Where(o => o.Code == Convert.ToString(row["Supplier Code"])).FirstOrDefault();
                        if (newDocument.CustomerSupplier == null)
                        {
                            sb.AppendLine($"Supplier Code {Convert.ToString(row["Supplier Code"])} not found in the system");
                        }
                    }
                #region Is null In Customer
                else if (!string.IsNullOrEmpty(Convert.ToString(row["Customer Code"])))
                    {
                        newDocument.CustomerSupplier = customerList.Where(o => o.Code == Convert.ToString(row["Customer Code"])).FirstOrDefault();
                        if (newDocument.CustomerSupplier == null)
                        {
                            sb.AppendLine($"Customer Code {Convert.ToString(row["Customer Code"])} not found in the system");
                        }
                    }
               #endregion
                #endregion
                #region Show error message
                // A row with any lookup error is not saved. Its errors and row number go to the
                // result, and the buffer is cleared so they don't carry over to the next row.
                if (sb.Length > 0)
                {
                    sb.AppendLine($"Error in row {excelRecordMessages.CurrentRow}");
                    errors.Append(sb);
                    sb.Clear();
                }
                #endregion
                #region Add files 
                else
                { 
                    // Each saved row carries one FileVO that is named after the document and
                    // linked back to it; OwnerId is copied before the document is saved.
                    FileVO file = new FileVO();
                    file.OwnerId = newDocument.Id;
                    file.LocalName = newDocument.LocalName;
                    file.EmployeeDocument = newDocument;

                    newDocument.Files.Add(file);
               
                        counter++;
                    // Each saved row takes the next number, as a new document does; its code
                    // follows from it on save.
                    newDocument.Number = await _dao.GetLastNumber();
                    // Persist re-derives the code from the number just set and validates. A
                    // BEException it throws is not caught here, so it ends the import.
                    DocumentBE documentBE = new DocumentBE();
                    await documentBE.Persist(newDocument);
                }
                #endregion
            }

            // Example: four rows saved and one row with an unknown type gives "Success imported 4
            // documents", a newline, then that row's error lines.
            return $"Success imported {counter} documents" + (errors.Length > 0 ? Environment.NewLine + errors : "");
        }

        /// <summary>
        /// Loads every referenced employee in a single call; the document argument is not used.
        /// </summary>
        private async Task<IList<EmployeeVO>> getEmployeeList(DocumentVO document, List<string> objectCodes)
        {
            
                return await new EmployeeDAO().GetEmployeeByCodes( objectCodes);
           

        }

        /// <summary>
        /// Adds the Sub-level customers that match the codes to the caller's list; a null result
        /// leaves the list empty.
        /// </summary>
        private async Task getCustomerList(DocumentVO document, List<string> objectCodes, IList<CustomerSupplierVO> customers)
        {
            
                var list = await new CustomerSupplierDAO().GetBy(CustomerSupplierVO.NodeTypes.Sub,  objectCodes, CustomerSupplierVO.Kinds.Customer);
                if (list != null)
                    foreach (var item in list) customers.Add(item);
           
        }
        
        /// <summary>
        /// Same as the customer lookup, but for the Supplier kind.
        /// </summary>
        private async Task getSupplierList(DocumentVO document, List<string> objectCodes, IList<CustomerSupplierVO> suppliers)
        {
            
                var list = await new CustomerSupplierDAO().GetBy(CustomerSupplierVO.NodeTypes.Sub, objectCodes, CustomerSupplierVO.Kinds.Supplier);
                if (list != null)
                    foreach (var item in list) suppliers.Add(item);
           
        }

        /// <summary>Documents whose code or name contains the text, of employees of the branch given (and of no employee); all with no branch.</summary>
        public async Task<IList<DocumentVO>> GetDocumentBy(string searchText, DocumentFilter filter = DocumentFilter.None, Guid? branchId = null)
            => await Data.IndexedObjects.IndexedObjectServices<DocumentVO>.GetBy(searchText, condition: "AND (entity.Employee IS NULL OR entity.Employee.Branch.Id = :branchId OR 1 = :allBranches)",
                parameters: new (string, object)[] { ("branchId", branchId ?? Guid.Empty), ("allBranches", branchId == null ? 1 : 0) });
    }
}
