/*
 * Creates and saves request property definitions, the templates whose details describe the fields
 * of a request. A new property gets default layout values, a free code and a number, and the
 * caller's list is filled with twelve built-in static field descriptors. Persist checks required
 * fields, links every detail back to the property, names unnamed columns, refreshes the code and
 * number for unsaved properties, and then merges. GetPropertyBy maps search rows into property
 * objects.
 */
using Data;
using System;
using System.Collections;
using System.Collections.Generic;
using Data.DAO.HR.HRCommon;
using Data.VO;
using System.Threading.Tasks;
using Data.VO.HR.HRCommon;
using Business.Tools;
namespace Business.HR.HRCommon
{
    public class EmployeeRequestPropertyBE
    {
        /// <summary>
        /// Shared DAO for the code/number helper; Persist and GetPropertyBy create their own
        /// instances.
        /// </summary>
        private EmployeeRequestPropertyDAO _dao = new EmployeeRequestPropertyDAO();
        /// <summary>
        /// Defaults: StartNumber 1, StartCode "1", AutoSize, a 670 by 250 form and a limit of 20
        /// additional controls. staticControls is appended to, not cleared, so it must be non-null.
        /// Each entry pairs an English label, an Arabic label and an editor kind.
        /// </summary>
        public async Task<EmployeeRequestPropertyVO> GetNewEmployeeRequestProperty(IList<StaticControl> staticControls)
        {
            EmployeeRequestPropertyVO employeeRequestProperty = new EmployeeRequestPropertyVO();
            employeeRequestProperty.EmployeeRequestPropertyDetails = new List<EmployeeRequestPropertyDetailVO>();
            employeeRequestProperty.StartNumber = 1;
            employeeRequestProperty.StartCode = "1";
            employeeRequestProperty.AutoSize = true;
            employeeRequestProperty.FormWidth = 670;
            employeeRequestProperty.FormHeight = 250;
            employeeRequestProperty.AddtionalControlLimit = 20;
            await getLastEmployeeRequestPropertyCodeNumber(employeeRequestProperty);
            staticControls.Add(new StaticControl("Code", "الكود", EmployeeRequestPropertyDetailVO.TextKinds.TextEdit));
            staticControls.Add(new StaticControl("Number", "الرقم", EmployeeRequestPropertyDetailVO.TextKinds.TextEdit));
            staticControls.Add(new StaticControl("Local Name", "الإسم المحلي", EmployeeRequestPropertyDetailVO.TextKinds.TextEdit));
            staticControls.Add(new StaticControl("English Name", "الاسم الانجليزي", EmployeeRequestPropertyDetailVO.TextKinds.TextEdit));
            staticControls.Add(new StaticControl("Special Number", "الرقم الخاص", EmployeeRequestPropertyDetailVO.TextKinds.TextEdit));
            staticControls.Add(new StaticControl("Description", "الوصف", EmployeeRequestPropertyDetailVO.TextKinds.TextEdit));
            staticControls.Add(new StaticControl("Note", "ملاحظة", EmployeeRequestPropertyDetailVO.TextKinds.TextEdit));
            staticControls.Add(new StaticControl("Request Date", "تاريخ الطلب", EmployeeRequestPropertyDetailVO.DateTimeKinds.DateTime));
            staticControls.Add(new StaticControl("Status", "الحالة", EmployeeRequestPropertyDetailVO.DropDownKinds.Status));
            staticControls.Add(new StaticControl("Branch", "الفرع", EmployeeRequestPropertyDetailVO.DropDownKinds.Branch));
            staticControls.Add(new StaticControl("Department", "القسم", EmployeeRequestPropertyDetailVO.DropDownKinds.Department));
            staticControls.Add(new StaticControl("Employee", "الموظف", EmployeeRequestPropertyDetailVO.DropDownKinds.Employee));
            return employeeRequestProperty;
        }
        /// <summary>
        /// A blank Code is taken from the DAO's latest code and passed through
        /// StringLib.GetLastDigit. Unlike the request helper, it has no StartCode fallback. The
        /// loop keeps applying GetLastDigit until IsCodeExist reports false. Number comes from the
        /// DAO's last number.
        /// </summary>
        private async Task getLastEmployeeRequestPropertyCodeNumber(EmployeeRequestPropertyVO employeeRequestProperty)
        {
            if (string.IsNullOrEmpty(employeeRequestProperty.Code))
            {
                employeeRequestProperty.Code = await _dao.GetEmployeeRequestPropertyCode();
                employeeRequestProperty.Code = StringLib.GetLastDigit(employeeRequestProperty.Code);
            }
            employeeRequestProperty.Number = await _dao.getLastEmployeeRequestPropertyNumber();
            while (await _dao.IsCodeExist(employeeRequestProperty.Code))
            {
                employeeRequestProperty.Code = StringLib.GetLastDigit(employeeRequestProperty.Code);
            }
            employeeRequestProperty.Number = await _dao.getLastEmployeeRequestPropertyNumber();
        }
        /// <summary>
        /// Checks LocalName, Code and StartNumber first and throws BEException on the first
        /// failure, before any detail is changed or anything is merged.
        /// </summary>
        public async Task<string> Persist(EmployeeRequestPropertyVO property)
        {
            int i = 1;
            if (string.IsNullOrEmpty(property.LocalName))
                throw new BEException("Local Name", BEException.MessageNumber.FieldIsNull);
            if (string.IsNullOrEmpty(property.Code))
                throw new BEException("Code", BEException.MessageNumber.FieldIsNull);
            if (string.IsNullOrEmpty(property.StartNumber.ToString()))
                throw new BEException("Start Number", BEException.MessageNumber.FieldIsNull);
            if (string.IsNullOrEmpty(property.LocalName))
                throw new BEException("Local Name", BEException.MessageNumber.FieldIsNull);
            // Every detail gets a back-reference to the property. A blank ColumnName becomes
            // "Column" plus its 1-based position among all details, so a blank third detail gets
            // Column3 even if the earlier ones are named.
            foreach (EmployeeRequestPropertyDetailVO employeeRequestPropertyDetail in property.EmployeeRequestPropertyDetails)
            {
                employeeRequestPropertyDetail.EmployeeRequestProperty = property;
                if (string.IsNullOrEmpty(employeeRequestPropertyDetail.ColumnName))
                    employeeRequestPropertyDetail.ColumnName = $"Column{i}";
                ++i;
            }
            // Only unsaved properties, whose Id is empty, get their code and number refreshed.
            // Code was already checked to be non-empty, so only the collision loop and the number
            // lookup take effect.
            if (property.Id == Guid.Empty)
            {
                await getLastEmployeeRequestPropertyCodeNumber(property);
            }
            return await new EmployeeRequestPropertyDAO().MergeAsync(property);
        }
        /// <summary>
        /// Rows are read in order Id, Code, Number, EnglishName, LocalName, Note, CreatedDate.
        /// Convert.ToString turns a null field into an empty string.
        /// </summary>
        public async Task<IList<EmployeeRequestPropertyVO>> GetPropertyBy(string name)
        {
            IList result = await new EmployeeRequestPropertyDAO().GetPropertyBy(name);
            IList<EmployeeRequestPropertyVO> employeeRequestPropertyList = new List<EmployeeRequestPropertyVO>();
            int i = 0;
            foreach (object[] fields in result)
            {
                i = 0;
                EmployeeRequestPropertyVO employeeReqProp = new EmployeeRequestPropertyVO();
                employeeReqProp.Id = (Guid)fields[i++];
                employeeReqProp.Code = Convert.ToString(fields[i++]);
                employeeReqProp.Number = Convert.ToInt32(fields[i++]);
                employeeReqProp.EnglishName = Convert.ToString(fields[i++]);
                employeeReqProp.LocalName = Convert.ToString(fields[i++]);
                employeeReqProp.Note = Convert.ToString(fields[i++]);
                employeeReqProp.CreatedDate = Convert.ToDateTime(fields[i++]);
                employeeRequestPropertyList.Add(employeeReqProp);
            }
            return employeeRequestPropertyList;
        }
    }
}
