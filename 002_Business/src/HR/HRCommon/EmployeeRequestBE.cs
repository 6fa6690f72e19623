/*
 * Loads employee requests from the DAO, either as request objects or as rows of a grid table the
 * caller supplies. It also prepares new requests with a free code and a starting number, checks
 * and saves them, and unpacks a request's JSON-stored dynamic values into a one-row table. Both
 * GetEmployeeRequestBy overloads read each result row by position. The DataTable overload also
 * decodes the JSON field of dynamic control values and makes a second DAO call to turn stored
 * drop-down IDs into display names. GetNewEmployeeRequest needs a property, because the code and
 * number lookups are keyed by its Id.
 */
using System;
using Data;
using System.Data;
using System.Linq;
using Data.VO;
using System.Collections;
using System.Threading.Tasks;
using System.Net.Http;
using Data.VO.HR.HRCommon;
using System.Collections.Generic;
using Data.DAO.HR.HRCommon;
using Newtonsoft.Json;
using Data.VO.Commons;
using Data.VO.HR;
using Business.Tools;
namespace Business.HR.HRCommon
{
    public class EmployeeRequestBE
    {
        /// <summary>
        /// Shared DAO used by Persist and the code/number helper; the query and lookup methods
        /// create their own instances.
        /// </summary>
        EmployeeRequestDAO dao = new EmployeeRequestDAO();
        /// <summary>
        /// Passes false as the DAO's last argument, where the grid overload passes true. Each row
        /// is read in fixed order: Id, Code, EnglishName, LocalName, Number, SpecialNumber,
        /// Description, Note, RequestDate, Status, then the property object.
        /// </summary>
        public async Task<IList<EmployeeRequestVO>> GetEmployeeRequestBy(DateTime fromDate, DateTime toDate, string name, string code, int fromNumber, int toNumber, string specialNumber, string description, string note, EmployeeRequestVO.Statuses? status, BranchVO branch, HRDictionaryVO department, EmployeeVO employee, EmployeeRequestPropertyVO property)
        {
            IList result = await new EmployeeRequestDAO().GetEmployeeRequestBy(fromDate, toDate, name, code, fromNumber, toNumber, specialNumber, description, note, status, branch, department, employee, property, false);
            IList<EmployeeRequestVO> employeeRequestList = new List<EmployeeRequestVO>();
            int i = 0;
            foreach (object[] fields in result)
            {
                // Resetting the index for each row restarts positional reading at the row's first
                // field.
                i = 0;
                EmployeeRequestVO empRequest = new EmployeeRequestVO();
                empRequest.Id = (Guid)fields[i++];
                empRequest.Code = fields[i++].ToString();
                empRequest.EnglishName = fields[i++].ToString();
                empRequest.LocalName = fields[i++].ToString();
                empRequest.Number = Convert.ToInt32(fields[i++]);
                empRequest.SpecialNumber = fields[i++].ToString();
                empRequest.Description = fields[i++].ToString();
                empRequest.Note = fields[i++].ToString();
                empRequest.RequestDate = Convert.ToDateTime(fields[i++]);
                empRequest.Status = (EmployeeRequestVO.Statuses)fields[i++];
                empRequest.EmployeeRequestProperty = (EmployeeRequestPropertyVO)fields[i++];
                employeeRequestList.Add(empRequest);
            }
            return employeeRequestList;
        }
        /// <summary>
        /// Fills and returns the caller's table, which must already have the Id, Code, Name,
        /// Number, SpecialNumber, Description, Note, RequestDate, Status and
        /// EmployeeRequestProperty.Name columns plus one per dynamic ControlName. Clearing it first
        /// makes a repeated search replace the earlier rows.
        /// </summary>
        public async Task<DataTable> GetEmployeeRequestBy(DateTime fromDate, DateTime toDate, string name, string code, int fromNumber, int toNumber, string specialNumber, string description, string note, EmployeeRequestVO.Statuses? status, BranchVO branch, HRDictionaryVO department, EmployeeVO employee, EmployeeRequestPropertyVO property, DataTable employeeRequestList)
        {
            EmployeeRequestDAO dao = new EmployeeRequestDAO();
            IList result = await dao.GetEmployeeRequestBy(fromDate, toDate, name, code, fromNumber, toNumber, specialNumber, description, note, status, branch, department, employee, property, true);
            employeeRequestList.Clear();
            int i = 0;
            foreach (object[] fields in result)
            {
                i = 0;
                DataRow empRequest = employeeRequestList.NewRow();
                empRequest["Id"] = (Guid)fields[i++];
                empRequest["Code"] = fields[i++].ToString();
                // The row holds the English name and then the local name. Right-to-left display
                // puts the second one in Name, otherwise the first. The unused position is still
                // skipped so that later fields stay aligned.
                if (AppBaseEntity.RightToLeft)
                {
                    i++;
                    empRequest["Name"] = fields[i++].ToString();
                }
                else
                {
                    empRequest["Name"] = fields[i++].ToString();
                    i++;
                }
                empRequest["Number"] = Convert.ToInt32(fields[i++]);
                empRequest["SpecialNumber"] = fields[i++].ToString();
                empRequest["Description"] = fields[i++].ToString();
                empRequest["Note"] = fields[i++].ToString();
                empRequest["RequestDate"] = Convert.ToDateTime(fields[i++]);
                empRequest["Status"] = fields[i++];
                empRequest["EmployeeRequestProperty.Name"] = ((EmployeeRequestPropertyVO)fields[i++]).Name; 
                // The field after the property holds a JSON array of stored dynamic control
                // values. The literal "[]" means none, which leaves the list empty and skips the
                // whole dynamic block.
                IList<DynamicControlData> DynamicControlsData = new List<DynamicControlData>();
                //بنجيب عناصر الدايناميك كونترولز من القيمة المخزنة في الحقل لو موجودة لكل ريليشن بطلب الموظف
                if (!fields[i].ToString().Equals("[]"))
                {
                    DynamicControlsData = JsonConvert.DeserializeObject<IList<DynamicControlData>>(fields[i++].ToString());
                }
                //نقوم باستدعاء البيانات المخزنة وربطها مع الكونترول المناسبة
                if (DynamicControlsData.Count > 0) {
                    // Entries with no drop-down kind (text or date controls) copy their stored
                    // value straight into the column named by ControlName.
                    foreach (DynamicControlData item in DynamicControlsData.Where(w => !w.DropDownKind.HasValue))
                    {
                        empRequest[item.ControlName] = item.ControlData;
                    }

                    // Status drop-downs store the enum member as text and are turned back into the
                    // enum here; one left without a value leaves its cell empty.
                    foreach (DynamicControlData item in DynamicControlsData.Where(w => w.DropDownKind == EmployeeRequestPropertyDetailVO.DropDownKinds.Status && w.ControlData != null))
                    {
                        empRequest[item.ControlName] = (EmployeeRequestVO.Statuses)Enum.Parse(typeof(EmployeeRequestVO.Statuses), item.ControlData.ToString());
                    }

                    //نقوم باستدعاء اسماء كل الريليشنز من الوسيطات التي نمررها عن القيمة الكود لكل ريليشن
                    IList listEntity = await dao.GetEntitiesNamesById(DynamicControlsData.Where(w => w.DropDownKind.HasValue && w.DropDownKind != 
                    EmployeeRequestPropertyDetailVO.DropDownKinds.Status && w.ControlData != null).ToList());
                    //نقوم بعمل فحص مقارنة لربط النتائج المستخرجة مع الكود المناسب لمثيلات الدايناميك كونترولز
                    string controlName = "";
                    int q = 0;
                    foreach (IList list in listEntity)
                    {
                        foreach (object[] re in list)
                        {
                            q = 0;
                            AppBaseEntity entity = new AppBaseEntity();
                            entity.Id = (Guid)re[q++];
                            entity.EnglishName = re[q++].ToString();
                            entity.LocalName = re[q++].ToString();
                            object objID = entity.Id.ToString();
                            // Each returned entity is matched to the control whose stored value
                            // equals the Id's string form. That control's column then gets the
                            // entity's Name, so a column storing a branch Id ends up showing the
                            // branch name.
                            controlName = DynamicControlsData.Where(w => w.ControlData != null && w.ControlData.Equals(objID)).FirstOrDefault().ControlName;
                            empRequest[controlName] = entity.Name;
                        }
                    }
                }
                // The row is added only after all of its columns, dynamic ones included, are
                // filled.
                employeeRequestList.Rows.Add(empRequest);
            }
            return employeeRequestList;
        }
        public async Task<EmployeeRequestVO> GetEmployeeRequestByID(Guid employeeRequestID)
        {
            EmployeeRequestDAO dao = new EmployeeRequestDAO();
            return await dao.GetEmployeeRequestByID(employeeRequestID);
        }

        /// <summary>
        /// Builds an unsaved request with defaults: the current time, Submitted status, placeholder
        /// texts and empty branch, department and employee objects. The property must not be null,
        /// since the code/number helper reads its Id, StartCode and StartNumber.
        /// </summary>
        public async Task<EmployeeRequestVO> GetNewEmployeeRequest(EmployeeRequestPropertyVO property)
        {
            EmployeeRequestVO employeeRequest = new EmployeeRequestVO();
            employeeRequest.RequestDate = DateTime.Now;
            employeeRequest.SpecialNumber = "";
            employeeRequest.Status = EmployeeRequestVO.Statuses.Submitted;
            employeeRequest.Description = "Write Employee Request Description";
            employeeRequest.Note = "Write Employee Request Note";
            employeeRequest.Branch = new BranchVO();
            employeeRequest.Department = new HRDictionaryVO();
            employeeRequest.Employee = new EmployeeVO();
            employeeRequest.EmployeeRequestProperty = property;
            await GetLastEmployeeRequestCodeandNumber(employeeRequest);
            return employeeRequest;
        }

        /// <summary>
        /// Code: if it is blank, the DAO's latest code for this property is fetched. When there is
        /// none, the property's StartCode is used; otherwise the code is replaced by
        /// StringLib.GetLastDigit's result. The loop then keeps applying GetLastDigit until
        /// IsCodeExist reports false for this property. Number: the DAO's last number, raised to
        /// StartNumber if lower, so a DAO result of 0 with StartNumber 1 gives 1.
        /// </summary>
        private async Task GetLastEmployeeRequestCodeandNumber(EmployeeRequestVO employeeRequest)
        {
            if (string.IsNullOrEmpty(employeeRequest.Code))
            {
                employeeRequest.Code = await dao.GetEmployeeRequestCode(employeeRequest.EmployeeRequestProperty.Id);
                if (string.IsNullOrEmpty(employeeRequest.Code))
                {
                    employeeRequest.Code = employeeRequest.EmployeeRequestProperty.StartCode;
                }
                else
                {
                    employeeRequest.Code = StringLib.GetLastDigit(employeeRequest.Code);
                }
            }
            while (await dao.IsCodeExist(employeeRequest.Code, employeeRequest.EmployeeRequestProperty.Id))
            {
                employeeRequest.Code = StringLib.GetLastDigit(employeeRequest.Code);
            }
            employeeRequest.Number = await dao.GetLastEmployeeRequestNumber(employeeRequest.EmployeeRequestProperty.Id);
            if (employeeRequest.Number < employeeRequest.EmployeeRequestProperty.StartNumber)
            {
                employeeRequest.Number = employeeRequest.EmployeeRequestProperty.StartNumber;
            }
        }
        /// <summary>
        /// Validation throws BEException before MergeAsync, so a request that fails is never
        /// written. The result is the string MergeAsync returns.
        /// </summary>
        public async Task<string> Persist(EmployeeRequestVO employeeRequest)
        {
            await validationEmployeeRequest(employeeRequest);
            return await dao.MergeAsync(employeeRequest);
        }
        /// <summary>
        /// Checks run in order Code, LocalName, RequestDate, property, and only the first failure
        /// is reported.
        /// </summary>
        private async Task validationEmployeeRequest(EmployeeRequestVO employeeRequest)
        {
            if (string.IsNullOrEmpty(employeeRequest.Code))
                throw new BEException("Code ", BEException.MessageNumber.FieldIsNull);
            if (string.IsNullOrEmpty(employeeRequest.LocalName))
                throw new BEException("LocalName ", BEException.MessageNumber.FieldIsNull);
            if (string.IsNullOrEmpty(employeeRequest.RequestDate.ToString()))
                throw new BEException("RequestDate ", BEException.MessageNumber.FieldIsNull);
            if (employeeRequest.EmployeeRequestProperty == null)
                throw new BEException("EmployeeRequestProperty ", BEException.MessageNumber.FieldIsNull);
        }
        /// <summary>
        /// Always replaces DynamicData with a new table. Empty JsonData leaves it with no rows or
        /// columns. Otherwise the property and its details must be loaded, because JSON entries are
        /// matched to dynamic details by ControlName.
        /// </summary>
        public void BindDynamicData(EmployeeRequestVO employeeRequest)
        {
            employeeRequest.DynamicData = new DataTable();
            if (string.IsNullOrEmpty(employeeRequest.JsonData))
                return;
            // Column order follows the JSON entries, not this sorted list, which only serves the
            // lookup by ControlName.
            IList<EmployeeRequestPropertyDetailVO> employeeRequestPropertyDetails =
                employeeRequest.EmployeeRequestProperty.EmployeeRequestPropertyDetails.Where(w => w.isStatic == EmployeeRequestPropertyDetailVO.IsStatic.Dynamic).OrderBy(o => o.ControlSequence).ToList();
            DataRow employeeRequestDataRow = employeeRequest.DynamicData.NewRow();
            employeeRequest.DynamicData.Rows.Add(employeeRequestDataRow);
            IList<DynamicControlData> DynamicControlsData = JsonConvert.DeserializeObject<IList<DynamicControlData>>(employeeRequest.JsonData);            string columnName;
            foreach (DynamicControlData DynamicControlData in DynamicControlsData)
            {
                EmployeeRequestPropertyDetailVO employeeRequestDetail = employeeRequestPropertyDetails.FirstOrDefault(f => f.ControlName == DynamicControlData.ControlName);
                // JSON entries with no matching dynamic detail are skipped and add no column.
                if (employeeRequestDetail != null)
                {
                    columnName = employeeRequestDetail.Name;
                    // The column header is the detail's Name. Two entries mapping to the same Name
                    // make DataTable.Columns.Add throw DuplicateNameException.
                    employeeRequest.DynamicData.Columns.Add(columnName, typeof(object));
                    employeeRequestDataRow[columnName] = DynamicControlData.ControlData;
                }
            }
        }
    }
}
