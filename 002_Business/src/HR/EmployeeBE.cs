/*
 * Business logic for employee records. New employees get the next free number and a unique code,
 * and Persist then checks the record, attaches a cost center and merges it through EmployeeDAO.
 * Excel rows and ID-card data are filled into EmployeeVO objects and pass through the same path,
 * so imported records meet the same checks. List queries turn DAO projection rows (object arrays
 * in a fixed column order) back into partly filled EmployeeVO objects. Helpers turn a joining date
 * and an optional end date into a day count or humanized text. The only shared state is the
 * per-instance EmployeeDAO; Instance hands out a fresh object each time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using AE.EmiratesId.IdCard.DataModels;
using Business.Accounts;
using Business.Commons;
using Business.Online;
using Business.Tools;
using Data;
using Data.CommonMethods;
using Data.DAO.Accounts;
using Data.DAO.Commons;
using Data.DAO.HR;
using Data.Validation;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Construction;
using Data.VO.HR;
using Data.VO.HR.HRCommon;
using FluentFTP;
using Humanizer;
using Newtonsoft.Json;
using NHibernate.Impl;
using NHibernate.Linq;
using NLog;
using Plugins.IDReaderUAE2;

namespace Business.HR
{
    public class EmployeeBE
    {
        /// <summary>
        /// Data access used by the code and number helpers, Persist and validation; Delete and the
        /// list queries make their own EmployeeDAO instead.
        /// </summary>
        EmployeeDAO _dao = new EmployeeDAO();
        /// <summary>
        /// Builds a new EmployeeBE, and with it a new EmployeeDAO, on every access, so callers
        /// never share an instance.
        /// </summary>
        public static EmployeeBE Instance
        {
            get { return new EmployeeBE(); }
        }
        /// <summary>
        /// The argument is discarded and replaced by a fresh EmployeeVO, so whatever the caller
        /// passes, even null, has no effect on the result.
        /// </summary>
        public async Task<EmployeeVO> GetNewEmployee(EmployeeVO employee)
        {
            employee = new EmployeeVO();
            await getLastCodeNumber(employee);
            return employee;
        }
        /// <summary>
        /// Number is one past the highest number the DAO reports, and Code starts as that number in
        /// text. For example, a last number of 41 gives Number 42 and Code "42".
        /// </summary>
        async Task getLastCodeNumber(EmployeeVO employee)
        {
            employee.Number = await _dao.GetLastEmployeeNumber() + 1;
            employee.Code = employee.Number.ToString();


            // While the DAO reports the code as taken, the code is rewritten through GetLastDigit
            // and checked again. The loop ends only once that rewrite yields a code IsCodeExist
            // rejects, and Number stays unchanged.
            while (await _dao.IsCodeExist(employee))
            {
                employee.Code = Tools.StringLib.GetLastDigit(employee.Code);
            }
        }

        /// <summary>
        /// Refuses deletion while the employee's cost center is linked to a teacher; an employee
        /// without a cost center skips the check and goes straight to DeleteAsync.
        /// </summary>
        public async Task<string> Delete(EmployeeVO employee)
        {
            EmployeeDAO dao = new EmployeeDAO();
            if (employee?.CostCenter != null)
            {
                try
                {
                    // The BEException thrown here is caught by the handler below, so it is logged
                    // and then rethrown unchanged to the caller.
                    if (await new TeacherDAO().IsCostCenterLinkedToTeacher(employee.CostCenter.Id))
                    {
                        throw new BEException(
                        $"Cannot delete employee {employee.CostCenter.Code} because the cost center is linked to a ledger.",
                        BEException.MessageNumber.CanNOTDeleteHaveDependencies);
                    }

                }
                catch (Exception ex)
                {
                    // Logs any failure of the link check, including the refusal above, before
                    // rethrowing it with its original stack.
                    CurrentLogger.Instance.Error(ex, "Failed to delete cost center for employee " + employee?.Code);
                    throw;
                }
            }
            // Returns the string the DAO produces for the deletion.
            return await dao.DeleteAsync(employee);
        }
        /// <summary>
        /// Order matters: validation may replace the once-off list and clear an empty
        /// classification, the cost center is only built for a record that passed, and the merge
        /// sees both changes.
        /// </summary>
        public async Task<string> Persist(EmployeeVO employee)
        {
            employee = await validation(employee);
            employee = await createEmployeeCostCenter(employee);

            return await _dao.MergeAsync(employee);
        }
        /// <summary>
        /// Gives an employee without a cost center a new Employee-kind sub node, named like the
        /// employee. It is parented under the department's main cost center when there is one, and
        /// otherwise under no parent.
        /// </summary>
        private async Task<EmployeeVO> createEmployeeCostCenter(EmployeeVO employee)
        {


            if (employee.CostCenter == null)
            {
                CostCenterVO costCenterParent = null;

                // Both the department and its main cost center must be set for a parent to be
                // used; otherwise GetNew receives null.
                if (employee.Department != null && employee.Department.CostCenterMain != null)
                {
                    costCenterParent = employee.Department.CostCenterMain;
                }
                CostCenterBE costCenterBE = new CostCenterBE();
                // The names and type are set after GetNew, so they overwrite whatever defaults it
                // fills in.
                var costCenter = await costCenterBE.GetNew(costCenterParent, CostCenterVO.ObjectKinds.Employee);
                costCenter.LocalName = employee.LocalName;
                costCenter.EnglishName = employee.EnglishName;
                costCenter.Type = CostCenterVO.NodeTypes.Sub;

                // Runs the cost center's own validation before attaching it, so a cost center that
                // fails aborts Persist before the employee is merged.
                await costCenterBE.validation(costCenter);
                
                // The new cost center is only attached here; this method does not save it by
                // itself.
                employee.CostCenter = costCenter;
            }

            return employee;
        }
        /// <summary>
        /// Creates and persists one employee per DataTable row, mapping columns by name. Lookup
        /// data is loaded once before the loop. CurrentRow is incremented per row so the caller can
        /// tell which row a thrown error belongs to.
        /// </summary>
        public async Task<string> ImportFromExcel(DataTable dataTable, ExcelRecordMessages excelRecordMessages)
        {
            // The same kinds list is used for both dictionary queries: Department first, then
            // cleared and set to Profession. Both queries ask only for Sub nodes.
            var entityKinds = new List<HRDictionaryVO.EntityKinds> { HRDictionaryVO.EntityKinds.Department };
            IList<HRDictionaryVO> departments = await new HRDictionaryDAO().GetBy("",entityKinds,AccountVO.NodeTypes.Sub);
            entityKinds.Clear();
            entityKinds.Add(HRDictionaryVO.EntityKinds.Profession);
            IList<HRDictionaryVO> professions = await new HRDictionaryDAO().GetBy("",entityKinds,AccountVO.NodeTypes.Sub);
            IList<NationalityVO> NationalityVOList = await new NationalityDAO().GetAllNationality("");
            EmployeeVO employee = null;
            // Each row is persisted on its own, so if a row throws, the rows before it have
            // already gone through Persist and the rest are not processed.
            foreach (DataRow dr in dataTable.Rows)
            {
                excelRecordMessages.CurrentRow++;
                // The previous row's employee is passed in but ignored; each row starts from a
                // fresh record with a generated number and code.
                employee = await GetNewEmployee(employee);

                // A non-empty Code cell overrides the generated code; otherwise a free code is
                // generated again for the record.
                if (dr.Table.Columns.Contains("Code") && !string.IsNullOrEmpty(dr["Code"].ToString()))
                {
                    employee.Code = Convert.ToString(dr["Code"]);

                }
                else
                {
                    await getLastCodeNumber(employee);
                }

                // LocalName, EnglishName and MaritalStatus are read without checking that the
                // column exists, so a sheet lacking any of them throws on the first row.
                employee.LocalName = Convert.ToString(dr["LocalName"]);

                employee.EnglishName = Convert.ToString(dr["EnglishName"]);


                if (dr.Table.Columns.Contains("EmployeeID") && !string.IsNullOrEmpty(dr["EmployeeID"].ToString()))
                {
                    employee.EmployeeID = Convert.ToString(dr["EmployeeID"]);
                }


                if (dr.Table.Columns.Contains("DepartmentCode") && !string.IsNullOrEmpty(dr["DepartmentCode"].ToString()))
                {
                    // Departments, nationalities and professions are matched by exact code against
                    // the preloaded lists. An unknown code gives null, and a null department then
                    // fails validation.
                    employee.Department = departments.FirstOrDefault(o => o.Code == dr["DepartmentCode"].ToString());
                }

                if (dr.Table.Columns.Contains("NationalityCode") && !string.IsNullOrEmpty(dr["NationalityCode"].ToString()))
                {
                    employee.Nationality = NationalityVOList.FirstOrDefault(o => o.Code == dr["NationalityCode"].ToString());
                }

                // Only the exact text "Female" gives Female; any other value, blank or missing,
                // including "female", gives Male.
                if (dr.Table.Columns.Contains("Gender") && !string.IsNullOrEmpty(dr["Gender"].ToString()) && Convert.ToString(dr["Gender"]).Equals("Female"))
                {
                    employee.Gender = EmployeeVO.Genders.Female;
                }
                else
                {
                    employee.Gender = EmployeeVO.Genders.Male;
                }

                if (dr.Table.Columns.Contains("DateOfBirth") && !string.IsNullOrEmpty(dr["DateOfBirth"].ToString()))
                {
                    // The cell is cast directly to DateTime, so the column must already hold
                    // DateTime values; a text cell throws InvalidCastException. JoiningDate is
                    // read the same way.
                    employee.DateOfBirth = (DateTime)dr["DateOfBirth"];
                }

                // Exact, case-sensitive matches for Divorced, Married and Widow; every other
                // value, including blank, becomes Single.
                if (Convert.ToString(dr["MaritalStatus"]).Equals("Divorced"))
                {
                    employee.MaritalStatus = EmployeeVO.MaritalStatuses.Divorced;
                }
                else if (Convert.ToString(dr["MaritalStatus"]).Equals("Married"))
                {
                    employee.MaritalStatus = EmployeeVO.MaritalStatuses.Married;
                }
                else if (Convert.ToString(dr["MaritalStatus"]).Equals("Widow"))
                {
                    employee.MaritalStatus = EmployeeVO.MaritalStatuses.Widow;
                }
                else
                {
                    employee.MaritalStatus = EmployeeVO.MaritalStatuses.Single;
                }


                if (dr.Table.Columns.Contains("ProfessionCode") && !string.IsNullOrEmpty(dr["ProfessionCode"].ToString()))
                {
                    employee.Profession = professions.FirstOrDefault(o => o.Code == dr["ProfessionCode"].ToString());
                }

                if (dr.Table.Columns.Contains("JoiningDate") && !string.IsNullOrEmpty(dr["JoiningDate"].ToString()))
                {
                    employee.JoiningDate = (DateTime)dr["JoiningDate"];
                }





                // Contact fields are written only for columns that exist and are non-empty, so
                // missing columns leave the new record's defaults.
                if (dr.Table.Columns.Contains("CellPhone") && !string.IsNullOrEmpty(dr["CellPhone"].ToString()))
                {
                    employee.Contact.CellPhone = Convert.ToString(dr["CellPhone"]);
                }
                if (dr.Table.Columns.Contains("LandPhone") && !string.IsNullOrEmpty(dr["LandPhone"].ToString()))
                {
                    employee.Contact.LandPhone = Convert.ToString(dr["LandPhone"]);
                }
                if (dr.Table.Columns.Contains("Email") && !string.IsNullOrEmpty(dr["Email"].ToString()))
                {
                    employee.Contact.Email = Convert.ToString(dr["Email"]);
                }
                if (dr.Table.Columns.Contains("HomeAdrees") && !string.IsNullOrEmpty(dr["HomeAdrees"].ToString()))
                {
                    employee.Contact.HomeAdrees = Convert.ToString(dr["HomeAdrees"]);
                }
                if (dr.Table.Columns.Contains("WorkAdrees") && !string.IsNullOrEmpty(dr["WorkAdrees"].ToString()))
                {
                    employee.Contact.WorkAdrees = Convert.ToString(dr["WorkAdrees"]);
                }


                if (dr.Table.Columns.Contains("BankAccountNumber") && !string.IsNullOrEmpty(dr["BankAccountNumber"].ToString()))
                {
                    employee.BankAccountNumber = Convert.ToString(dr["BankAccountNumber"]);
                }
                if (dr.Table.Columns.Contains("IBAN") && !string.IsNullOrEmpty(dr["IBAN"].ToString()))
                {
                    employee.IBAN = Convert.ToString(dr["IBAN"]);
                }

                // Goes through the same validation, cost-center creation and merge as an
                // interactive save.
                await Persist(employee);


            }
            // The count is the table's row count, which equals the rows persisted only when no row
            // threw.
            return $"{dataTable.Rows.Count} have been imported";
        }
        /// <summary>
        /// Humanized length of service: the inclusive day count from getWorkingDays, rendered by
        /// getWordsFromDiffrentDates.
        /// </summary>
        public string getWorkingDays_Words(DateTime joiningDate, DateTime? serviceEndDate)
        {
            return getWordsFromDiffrentDates(getWorkingDays(joiningDate, serviceEndDate));
        }

        /// <summary>
        /// A negative count, meaning the end is before the joining date, gives empty text.
        /// Otherwise Humanizer renders the span with up to seven units, the largest being years.
        /// </summary>
        public string getWordsFromDiffrentDates(int DiffrentDates)
        {
            if (DiffrentDates < 0)
            {
                return "";
            }
            return TimeSpan.FromDays(DiffrentDates).Humanize(7, maxUnit: Humanizer.TimeUnit.Year);
        }
        /// <summary>
        /// Counts days from joining to the end date, or to now when no end date is given; the end
        /// day itself is counted.
        /// </summary>
        public int getWorkingDays(DateTime joiningDate, DateTime? serviceEndDate)
        {
            if (serviceEndDate == null)
            {
                serviceEndDate = DateTime.Now;
            }
            // Adding a day makes the count inclusive. For example, joining and ending on the same
            // date at midnight gives a one-day span, so the result is 1, not 0.
            TimeSpan workingDays = serviceEndDate.Value.AddDays(1) - joiningDate;
            // Days drops the time-of-day part of the span. Someone who joined at midnight, checked
            // at 15:00 the same day, gets 1 day 15 hours and so 1.
            return workingDays.Days;
        }
        /// <summary>
        /// Checks run in a fixed order and the first failure throws a BEException: department,
        /// name, email format, then the code, number and EmployeeID clashes against stored records.
        /// After the checks it normalizes the record and returns the same instance.
        /// </summary>
        async Task<EmployeeVO> validation(EmployeeVO employee)
        {
            // A missing department raises FieldIsRequired with the employee code as its text, not
            // a field name.
            if (employee.Department == null)
            {
                throw new BEException(employee.Code, BEException.MessageNumber.FieldIsRequired);
            }
            if (string.IsNullOrEmpty(employee.Name))
                throw new BEException("Name", BEException.MessageNumber.FieldIsNull);
            if (employee.Contact != null && !string.IsNullOrEmpty(employee.Contact.Email))
            {
                if (!employee.Contact.Email.IsEmailAddressValid())
                {
                    throw new BEException(employee.Number.ToString(), BEException.MessageNumber.InValidEmailAddress);
                }
            }

            // The uniqueness checks compare against stored employees through the DAO. A clash of
            // EmployeeID is reported with the same CodeExist message as a code clash.
            if (await _dao.IsCodeExist(employee))
            {
                throw new BEException(employee.Code + " for " + employee.Name, BEException.MessageNumber.CodeExist);
            }
            if (await _dao.IsNumberExist(employee))
            {
                throw new BEException(employee.Number.ToString(), BEException.MessageNumber.NumerExist);
            }
            // Blank EmployeeIDs skip the check, so any number of employees can have none.
            if (!string.IsNullOrEmpty(employee.EmployeeID) && await _dao.IsIDExist(employee))
            {
                throw new BEException(employee.EmployeeID.ToString(), BEException.MessageNumber.CodeExist);
            }

            // A classification with an empty Guid is cleared, so the employee is saved without it
            // rather than referencing an Id of Guid.Empty.
            if(employee.Classification != null && employee.Classification.Id == Guid.Empty)
                employee.Classification = null;

            // Drops entries with no calculation setting and then removes duplicates, using the
            // element type's equality. A new list replaces the original.
            if (employee.OnceOffCalculationEmployees!=null && employee.OnceOffCalculationEmployees.Count>0)
            {
                employee.OnceOffCalculationEmployees = employee.OnceOffCalculationEmployees.Where(o=>o.OnceOffCalculationSetting!=null).ToList();
                employee.OnceOffCalculationEmployees = employee.OnceOffCalculationEmployees.Distinct().ToList();
                foreach (var onceOffCalculationEmployee in employee.OnceOffCalculationEmployees)
                {
                    // Points each remaining entry back at this employee, so the child rows carry
                    // the right owner when the employee is merged.
                    onceOffCalculationEmployee.Employee = employee;
                }
            }

            // Runs the online-user validation for the employee last, after the record has been
            // normalized.
            await new OnlineUserBE().Validation<EmployeeVO>(employee);
            return employee;
        }
        /// <summary>
        /// Reads the card in the reader through the plugin toolkit and copies its public data onto
        /// the given employee, which is returned with the changes.
        /// </summary>
        public async Task<EmployeeVO> GetDataFromIdReader(EmployeeVO employee)
        {
            IDCardReaderV2 idReader = new IDCardReaderV2();
         CardPublicData cardPublicDataObj = idReader.InitializeToolkit();
            await FillPublicDataTextFields(cardPublicDataObj, employee);
            return employee;

        }
        /// <summary>
        /// Fields are only overwritten where the card supplies them, except Contact.Photo, which is
        /// always replaced. The work address is handled after the home address, so its land phone
        /// wins when both have one.
        /// </summary>
        private async Task FillPublicDataTextFields(CardPublicData cardPublicDataObj, EmployeeVO employee)
        {
            if (cardPublicDataObj.NonModifiablePublicData != null)
            {
                employee.EmployeeID = cardPublicDataObj.IdNumber;
                employee.IDExpiry = Convert.ToDateTime(cardPublicDataObj.NonModifiablePublicData.ExpiryDate);
                // The Arabic name is decoded, defaulted to empty when null and then reformatted;
                // the English name goes through the same default and reformatting.
                employee.LocalName = cardPublicDataObj.NonModifiablePublicData.FullNameArabic.ArabicDecodeUnicode() ?? "";
                employee.LocalName = employee.LocalName.NameFormatForIdcardReader();
                employee.EnglishName = cardPublicDataObj.NonModifiablePublicData.FullNameEnglish ?? "";
                employee.EnglishName = employee.EnglishName.NameFormatForIdcardReader();
                // Only "M" gives Male; any other gender value on the card gives Female.
                if (cardPublicDataObj.NonModifiablePublicData.Gender.Equals("M"))
                {
                    employee.Gender = EmployeeVO.Genders.Male;
                }
                else
                {
                    employee.Gender = EmployeeVO.Genders.Female;
                }
                // Nationality is looked up or built from the card's names only when the employee
                // has none yet, so an existing choice is kept.
                if (employee.Nationality == null)
                {
                    employee.Nationality = await new NationalityBE().GetNewByName(cardPublicDataObj.NonModifiablePublicData.NationalityArabic, cardPublicDataObj.NonModifiablePublicData.NationalityEnglish);
                }
                employee.DateOfBirth = Convert.ToDateTime(cardPublicDataObj.NonModifiablePublicData.DateOfBirth);
            }
            // Only a married code on the card changes the status; any other code leaves the
            // current status as it was.
            if (cardPublicDataObj.ModifiablePublicData != null && cardPublicDataObj.ModifiablePublicData.MaritalStatusCode.Equals("M"))
            {
                employee.MaritalStatus = EmployeeVO.MaritalStatuses.Married;
            }
            // Contact is created when missing because every branch below writes into it.
            if (employee.Contact == null)
            {
                employee.Contact = new ContactVO();
            }
            if (cardPublicDataObj.HomeAddress != null)
            {
                if (!string.IsNullOrEmpty(cardPublicDataObj.HomeAddress.MobilePhoneNumber))
                {
                    employee.Contact.CellPhone = cardPublicDataObj.HomeAddress.MobilePhoneNumber;
                }
                if (!string.IsNullOrEmpty(cardPublicDataObj.HomeAddress.LandPhoneNumber))
                {
                    employee.Contact.LandPhone = cardPublicDataObj.HomeAddress.LandPhoneNumber;
                }
                // The home address is built from area, then " / " and street, building and flat,
                // each only when present. If the area is empty, the following parts are appended
                // to whatever HomeAdrees already held.
                if (!string.IsNullOrEmpty(cardPublicDataObj.HomeAddress.AreaArabic))
                {
                    employee.Contact.HomeAdrees = cardPublicDataObj.HomeAddress.AreaArabic;
                }
                if (!string.IsNullOrEmpty(cardPublicDataObj.HomeAddress.StreetArabic))
                {
                    employee.Contact.HomeAdrees += " / " + cardPublicDataObj.HomeAddress.StreetArabic;
                }
                if (!string.IsNullOrEmpty(cardPublicDataObj.HomeAddress.BuildingNameArabic))
                {
                    employee.Contact.HomeAdrees += " / " + cardPublicDataObj.HomeAddress.BuildingNameArabic;
                }
                if (!string.IsNullOrEmpty(cardPublicDataObj.HomeAddress.FlatNumber))
                {
                    employee.Contact.HomeAdrees += " / " + cardPublicDataObj.HomeAddress.FlatNumber;
                }
            }
            if (cardPublicDataObj.WorkAddress != null)
            {
                if (!string.IsNullOrEmpty(cardPublicDataObj.WorkAddress.Email))
                {
                    employee.Contact.Email = cardPublicDataObj.WorkAddress.Email;
                }
                if (!string.IsNullOrEmpty(cardPublicDataObj.WorkAddress.PoBox))
                {
                    employee.Contact.PostCode = cardPublicDataObj.WorkAddress.PoBox;
                }
                // Overwrites any land phone taken from the home address.
                if (!string.IsNullOrEmpty(cardPublicDataObj.WorkAddress.LandPhoneNumber))
                {
                    employee.Contact.LandPhone = cardPublicDataObj.WorkAddress.LandPhoneNumber;
                }
                if (!string.IsNullOrEmpty(cardPublicDataObj.WorkAddress.CityArabic))
                {
                    // Built only when a city is present, joined with two spaces; street or
                    // building parts that are null add only the separators.
                    employee.Contact.WorkAdrees = cardPublicDataObj.WorkAddress.CityArabic + "  " + cardPublicDataObj.WorkAddress.StreetArabic + "  " + cardPublicDataObj.WorkAddress.BuildingNameArabic;
                }
            }
            // The photo is copied on every read, with no check that the card returned one.
            employee.Contact.Photo = cardPublicDataObj.CardHolderPhoto.ToArray();
            employee.Contact = employee.Contact;
        }
        /// <summary>
        /// Maps each DAO row into a partly filled EmployeeVO. The read order must match the DAO's
        /// column order exactly: id, EmployeeID, number, code, gender, names, dates, profession,
        /// nationality, photo, email, classification, branch, ID expiry and the optional default
        /// project.
        /// </summary>
        public async Task<IList<EmployeeVO>> GetEmployeeListBy(string code, IList<Guid> ids, bool isInVacation = false, bool isActive = false,EmployeeVO.EmployeeStatuses? status = null)
        {
            IList list = await new EmployeeDAO().GetEmployeeListBy(code, ids, isInVacation, isActive, status);
            IList<EmployeeVO> employeeVOList = new List<EmployeeVO>();
            var i = 0;
            // Each row is an object array, and the index restarts at zero per row. Profession,
            // nationality, classification and branch are new objects holding only their names, not
            // loaded records.
            foreach (object[] array in list)
            {
                EmployeeVO employee = new EmployeeVO();
                i = 0;
                employee.Id = (Guid)array[i++];
                employee.EmployeeID = (string)array[i++];
                // A direct unboxing cast needs the column to come back as Int32, and the (string)
                // casts need a string or null. The Convert calls, by contrast, turn null into an
                // empty string or a minimum DateTime.
                employee.Number = (int)array[i++];
                employee.Code = Convert.ToString( array[i++]);
                employee.Gender = (EmployeeVO.Genders)array[i++];
                employee.LocalName = (string)array[i++];
                employee.EnglishName = (string)array[i++];
                employee.DateOfBirth = Convert.ToDateTime(array[i++]);
                employee.JoiningDate = Convert.ToDateTime(array[i++]);
                employee.Profession = new HRDictionaryVO();
                employee.Profession.LocalName = Convert.ToString(array[i++]);
                employee.Profession.EnglishName = Convert.ToString(array[i++]);
                employee.Nationality = new NationalityVO();
                employee.Nationality.LocalName = Convert.ToString(array[i++]);
                employee.Nationality.EnglishName = Convert.ToString(array[i++]);
                // Photo is set only when the column holds a byte array; null leaves the record's
                // own Photo unchanged.
                if (array[i++] is byte[] photo && photo != null)
                {
                    employee.Contact.Photo = photo;
                }


                employee.Contact.Email = Convert.ToString(array[i++]);

                employee.Classification = new ClassificationVO();
                employee.Classification.LocalName = Convert.ToString(array[i++]);
                employee.Classification.EnglishName = Convert.ToString(array[i++]);

                employee.Branch = new BranchVO();
                employee.Branch.LocalName = Convert.ToString(array[i++]);
                employee.Branch.EnglishName = Convert.ToString(array[i++]);

                // ID expiry is set only when the column holds a DateTime, so a null value leaves
                // the default.
                if (array[i++] is DateTime dateTime)
                {
                    employee.IDExpiry = dateTime;
                }
                // A non-null project code marks a default project, and then its code and both
                // names are read from the next three columns; a null code leaves DefaultProject
                // unset.
                if (!(array[i] is null))
                {
                    employee.DefaultProject = new ProjectVO();
                    employee.DefaultProject.Code = Convert.ToString((array[i++]));
                    employee.DefaultProject.LocalName = Convert.ToString(array[i++]);
                    employee.DefaultProject.EnglishName = Convert.ToString(array[i++]);
                }
                employeeVOList.Add(employee);
            }
            return employeeVOList;
        }
        /// <summary>
        /// Same mapping as GetEmployeeListBy for its first fifteen columns, ending at email, for
        /// employees whose numbers are in the list.
        /// </summary>
        public async Task<IList<EmployeeVO>> GetEmployeesByNumber(IList<int> employeeNumbers)
        {
            IList list = await new EmployeeDAO().GetEmployeesByNumber(employeeNumbers);
            IList<EmployeeVO> employeeVOList = new List<EmployeeVO>();
            int i = 0;
            foreach (object[] array in list)
            {
                i = 0;
                EmployeeVO employee = new EmployeeVO();
                employee.Id = (Guid)array[i++];
                employee.EmployeeID = Convert.ToString(array[i++]);
                // Convert.ToInt32 also accepts numeric column types other than Int32 here.
                employee.Number = Convert.ToInt32(array[i++]);
                employee.Code = Convert.ToString(array[i++]);
                employee.Gender = (EmployeeVO.Genders)array[i++];
                employee.LocalName = Convert.ToString(array[i++]);
                employee.EnglishName = Convert.ToString(array[i++]);
                employee.DateOfBirth = Convert.ToDateTime(array[i++]);
                employee.JoiningDate = Convert.ToDateTime(array[i++]);

                employee.Profession = new HRDictionaryVO();
                employee.Profession.LocalName = Convert.ToString(array[i++]);
                employee.Profession.EnglishName = Convert.ToString(array[i++]);
                employee.Nationality = new NationalityVO();
                employee.Nationality.LocalName = Convert.ToString(array[i++]);
                employee.Nationality.EnglishName = Convert.ToString(array[i++]);

                // Photo is set only when the column holds a byte array, otherwise it is left as
                // created.
                if (array[i++] is byte[] photo)
                {
                    employee.Contact.Photo = photo;
                }

                employee.Contact.Email = Convert.ToString(array[i++]);

                employeeVOList.Add(employee);
            }
            return employeeVOList;
        }
        /// <summary>
        /// Looks up employees by their EmployeeID values, returning records with only Id, Code and
        /// EmployeeID filled.
        /// </summary>
        public async Task<IList<EmployeeVO>> GetEmployeeListByEmployeeID(IList<String> employeeIdList)
        {
            // A null or empty list returns an empty result without querying.
            if (employeeIdList == null || employeeIdList.Count == 0)
            {
                return new List<EmployeeVO>();
            }
            IList list =await new EmployeeDAO().GetEmployeeListByEmployeeID(employeeIdList);
            IList<EmployeeVO> employeeVOList = new List<EmployeeVO>();
            int i = 0;
            foreach (object[] array in list)
            {
                i = 0;
                EmployeeVO employee = new EmployeeVO();

                // This projection's order is id, code, EmployeeID, which differs from the other
                // list queries.
                employee.Id = (Guid)array[i++];
                employee.Code = Convert.ToString(array[i++]);
                employee.EmployeeID = Convert.ToString(array[i++]);
                employeeVOList.Add(employee);
            }
            return employeeVOList;
        }
        /// <summary>
        /// Looks up employees by code, returning records with only Id and Code filled; a null or
        /// empty list returns an empty result without querying.
        /// </summary>
        public async Task<IList<EmployeeVO>> GetEmployeeListByCode(IList<String> employeeCodeList)
        {
            if (employeeCodeList == null || employeeCodeList.Count == 0)
            {
                return new List<EmployeeVO>();
            }
            IList list =await new EmployeeDAO().GetEmployeeListByCode(employeeCodeList);
            IList<EmployeeVO> employeeVOList = new List<EmployeeVO>();
            var i = 0;
            foreach (object[] array in list)
            {
                i = 0;
                EmployeeVO employee = new EmployeeVO();

                // Columns are id then code.
                employee.Id = (Guid)array[i++];
                employee.Code = Convert.ToString(array[i++]);

                employeeVOList.Add(employee);
            }
            return employeeVOList;
        }
        /// <summary>
        /// Appends one EmployeeSkillVO per dictionary entry, linked both to the skill and back to
        /// the employee. Existing skills are kept and duplicates are not filtered, so adding the
        /// same skill twice gives two entries.
        /// </summary>
        public void AddEmployeeSkills(EmployeeVO employee, IList<HRDictionaryVO> employeeSkillList)
        {

            if (employee.Skills == null)
                employee.Skills = new List<EmployeeSkillVO>();

            // Nothing is saved here; the new skills are stored only when the employee is
            // persisted.
            foreach (HRDictionaryVO hrd in employeeSkillList)
            {
                EmployeeSkillVO esvo = new EmployeeSkillVO();

                esvo.Skill = hrd;
                esvo.Employee = employee;


                employee.Skills.Add(esvo);
            }
        }




        /// <summary>
        /// Loads one employee by Id and, when it has a linked user, fills the plain Password from
        /// the stored encrypted value so the caller can show or edit it.
        /// </summary>
        public async Task<EmployeeVO> GetEmployeeBy(Guid Id)
        {
            EmployeeVO employee = await new EmployeeDAO().GetEmployeeBy(Id);

            if(employee.EmployeeUser != null)
            {
                employee.EmployeeUser.Password = DataEncryptor.DecryptString(employee.EmployeeUser.PasswordEncrypt);
            }

                return employee;
        }
        



        /// <summary>
        /// Employees whose code or name contains the text, and the one of the id, less the excluded ids:
        /// with Active those still in service, with Resigned those whose service has ended.
        /// </summary>
        public async Task<IList<EmployeeVO>> GetEmployeeBy(string searchText, IList<Guid> excludedIds = null, Guid id = default, EmployeeFilters filter = EmployeeFilters.None)
        {
            // Setting both flags or neither adds no condition, so Active | Resigned lists the same
            // employees as None; Active alone requires an empty ServiceEndDate, and Resigned alone
            // a set one.
            var active = filter.HasFlag(EmployeeFilters.Active);
            var resigned = filter.HasFlag(EmployeeFilters.Resigned);
            // The condition is text appended to the indexed-object query, referring to the queried
            // entity by the alias entity.
            var condition = active == resigned ? "" : active ? "AND entity.ServiceEndDate IS NULL" : "AND entity.ServiceEndDate IS NOT NULL";
            return await Data.IndexedObjects.IndexedObjectServices<EmployeeVO>.GetBy(searchText, excludedIds, id, condition);
        }

        /// <summary>The employees of the filter, as GetEmployeeBy lists them.</summary>
        public Task<IList<EmployeeVO>> GetEmployeeByFilter(string searchText, IList<Guid> excludedIds = null, Guid id = default, EmployeeFilters filter = EmployeeFilters.None)
            => GetEmployeeBy(searchText, excludedIds, id, filter);
    }
}
