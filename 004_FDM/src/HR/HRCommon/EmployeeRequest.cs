/*
 * Two stateless facades over the employee request module: EmployeeRequestFDM handles requests and
 * EmployeeRequestPropertyFDM handles their properties, each creating a fresh BE or DAO per call.
 * Deletes in both classes go straight to the DAO's DeleteAsync, while saving, new records and
 * searches use the business classes. Record navigation returns only an id, which the caller can
 * then load with GetEmployeeRequestByID.
 */
using Business.HR.HRCommon;
using Data;
using Data.DAO.HR.HRCommon;
using Data.VO.HR.HRCommon;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace FDM.HR.HRCommon
{
    public class EmployeeRequestFDM
    {
        public class Search : BaseFromToSearch
        {
            public int FromNumber { get; set; }

            public int ToNumber { get; set; }

            public string Name { get; set; }

            public string SpecialNumber { get; set; }

            public string Description { get; set; }

            public string Note { get; set; }

            /// <summary>
            /// Nullable, so the status filter can be left unset; it is passed to the business layer
            /// as is.
            /// </summary>
            public EmployeeRequestVO.Statuses? Status { get; set; }

            public Data.VO.Commons.BranchVO Branch { get; set; }

            public Data.VO.HR.HRDictionaryVO Department { get; set; }

            public Data.VO.HR.EmployeeVO Employee { get; set; }

            public EmployeeRequestPropertyVO Property { get; set; }
        }

        public async Task<string> Delete(EmployeeRequestVO employeeRequest) => await new EmployeeRequestDAO().DeleteAsync(employeeRequest);

        /// <summary>
        /// Spreads fourteen search values, including the inherited From, To and Code, into the
        /// business method and returns the matching requests as a list.
        /// </summary>
        public async Task<IList<EmployeeRequestVO>> GetEmployeeRequestBy(Search search) => await new EmployeeRequestBE().GetEmployeeRequestBy(search.From, search.To, search.Name, search.Code, search.FromNumber, search.ToNumber, search.SpecialNumber, search.Description, search.Note, search.Status, search.Branch, search.Department, search.Employee, search.Property);
        
        /// <summary>
        /// Takes the same arguments as the list overload plus a caller-supplied DataTable, and
        /// returns a DataTable from the business method instead of objects.
        /// </summary>
        public async Task<DataTable> GetEmployeeRequestBy(Search search, DataTable dataTable) => await new EmployeeRequestBE().GetEmployeeRequestBy(search.From, search.To, search.Name, search.Code, search.FromNumber, search.ToNumber, search.SpecialNumber, search.Description, search.Note, search.Status, search.Branch, search.Department, search.Employee, search.Property, dataTable);

        public async Task<EmployeeRequestVO> GetEmployeeRequestByID(Guid employeeRequestID) => await new EmployeeRequestBE().GetEmployeeRequestByID(employeeRequestID);

        public async Task<EmployeeRequestVO> GetNewEmployeeRequest(EmployeeRequestPropertyVO property) => await new EmployeeRequestBE().GetNewEmployeeRequest(property);

        public async Task<string> Persist(EmployeeRequestVO employeeRequest) => await new EmployeeRequestBE().Persist(employeeRequest);
        
        /// <summary>
        /// Despite its name, this reads the whole request through the DAO's GetEmployeeRequestByID
        /// and bypasses the business layer that GetEmployeeRequestByID uses.
        /// </summary>
        public async Task<EmployeeRequestVO> GetEmployeeRequestPropertyBy(Guid employeeRequestID) => await new EmployeeRequestDAO().GetEmployeeRequestByID(employeeRequestID);
        
        public async Task<Guid> GetFirstEmployeeRequest() => await new EmployeeRequestDAO().GetFirstEmployeeRequest();

        /// <summary>
        /// Takes a request number rather than an id and returns the id the DAO finds from that
        /// number; GetPreviousEmployeeRequest works the same way.
        /// </summary>
        public async Task<Guid> GetNextEmployeeRequest(int number) => await new EmployeeRequestDAO().GetNextEmployeeRequest(number);

        public async Task<Guid> GetPreviousEmployeeRequest(int number) => await new EmployeeRequestDAO().GetPreviousEmployeeRequest(number);

        public async Task<Guid> GetLastEmployeeRequest() => await new EmployeeRequestDAO().GetLastEmployeeRequest();

        /// <summary>
        /// Runs synchronously and returns nothing; it only hands the request to EmployeeRequestBE.
        /// </summary>
        public void BindDynamicData(EmployeeRequestVO employeeRequest) => new EmployeeRequestBE().BindDynamicData(employeeRequest);
    }

    public class EmployeeRequestPropertyFDM
    {
        /// <summary>
        /// Passes the image, with the fixed argument 32, to ImageHandlerBE and returns the
        /// resulting bytes.
        /// </summary>
        public byte[] ConvertImageIcoToArray(System.Drawing.Image image) => new Business.Commons.ImageHandlerBE().ConvertImageIcoToArray(image, 32);

        public async Task<string> Delete(EmployeeRequestPropertyVO employeeRequestProperty) => await new EmployeeRequestPropertyDAO().DeleteAsync(employeeRequestProperty);
        
        public async Task<EmployeeRequestPropertyVO> GetEmployeeRequestPropertyByID(Guid empReqPropertyID) => await new EmployeeRequestPropertyDAO().GetEmployeeRequestPropertyByID(empReqPropertyID);

        /// <summary>
        /// The business layer builds the new property from the supplied StaticControl list.
        /// </summary>
        public async Task<EmployeeRequestPropertyVO> GetNewEmployeeRequestProperty(IList<StaticControl> staticControls) => await new EmployeeRequestPropertyBE().GetNewEmployeeRequestProperty(staticControls);
        
        public async Task<IList<EmployeeRequestPropertyVO>> GetPropertyBy(string name) => await new EmployeeRequestPropertyBE().GetPropertyBy(name);
        
        public async Task<string> Persist(EmployeeRequestPropertyVO property) => await new EmployeeRequestPropertyBE().Persist(property);
    }
}
