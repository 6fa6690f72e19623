/*
 * Business rules for employee salary elements: a header with an employee, a date and a list of
 * allowance and deduction items, each tied to an HR dictionary entry. New elements come pre-filled
 * with every dictionary item, and saves go through validation. When a saved element's item amounts
 * change, the stored row is deactivated and a fresh copy is written, so history is kept. A listing
 * method rebuilds view objects from positional query rows. An Excel import groups sheet rows into
 * elements and saves each through the same Persist path.
 */
using Data;
using Data.DAO.HR;
using Data.VO.Commons;
using Data.VO.Construction;
using Data.VO.HR;
using Data.VO.HR.Salary;
using DocumentFormat.OpenXml.Presentation;
using KellermanSoftware.CompareNetObjects;
using NHibernate;
using NHibernate.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Data.CommonMethods;

namespace Business.HR.Salary
{
    public class SalaryElementBE 
    {
        /// <summary>
        /// Single DAO shared by all methods; Persist also opens a second DAO instance to load the
        /// stored copy.
        /// </summary>
        private SalaryElementDAO _dao;
        public SalaryElementBE() 
        {
            _dao = new SalaryElementDAO();
        }
        
        /// <summary>
        /// Builds an unsaved element for the editor. Number is the last stored number plus one, and
        /// Code is that number as text, so last 41 gives Number 42 and Code "42".
        /// </summary>
        public async Task<SalaryElementVO> GetNewSalaryElement()
        {
            SalaryElementVO salaryElement = new SalaryElementVO();
            salaryElement.Number =await _dao.GetLastNumber() + 1;
            salaryElement.Code = salaryElement.Number.ToString();
			
			// The basic-salary entry is created and the list reloaded when the list is empty, or
			// when every entry has the basic-salary kind without the IsBasicSalary flag.
			var items = await new HRDictionaryDAO().SalaryElementItems();
            if (!items.Any(o => o.SalaryElementKind != HRDictionaryVO.SalaryElementKinds.BasicSaraly || o.IsBasicSalary==true)) 
            {
                await CreateBasicSalary();
				 items = await new HRDictionaryDAO().SalaryElementItems();
            }


            // One item per dictionary entry, using the entry's default amount; entries that are
            // not allowances become deductions.
            for (int i = 0; i < items.Count; i++)
			{
				SalaryElementItemVO salaryElementItem = new SalaryElementItemVO();
				salaryElementItem.Element = items[i];
				salaryElementItem.SalaryElement = salaryElement;
				salaryElementItem.Amount = items[i].Amount;
				if (items[i].EntityKind == HRDictionaryVO.EntityKinds.Allowance)
                {
					salaryElementItem.ElementKind = SalaryElementItemVO.ElementKinds.Allowance;
                }
				else
				{
					salaryElementItem.ElementKind = SalaryElementItemVO.ElementKinds.Deduction;
				}
				salaryElement.SalaryElementItems.Add(salaryElementItem);
			}
			
			
            return salaryElement;
        }

        /// <summary>
        /// Reloads by Id so the DAO deletes the stored instance rather than the caller's copy; the
        /// DAO's string result is passed back as is.
        /// </summary>
        public async Task<string> Delete(SalaryElementVO salaryElement)
        {
            salaryElement = await _dao.GetBy(salaryElement.Id);
            return await _dao.DeleteAsync(salaryElement);
        }

        /// <summary>
        /// Validation runs first and replaces the item list with its filtered version. Only Amount
        /// values are compared against the stored copy; any difference deactivates the old row and
        /// saves a clone instead, and both go to the DAO in one MergeList call.
        /// </summary>
        public async Task<string> Persist(SalaryElementVO salaryElement)
        {
            await validation(salaryElement);
            // Clears the session before loading the stored copy, so the loaded object is read
            // fresh and is separate from the one being saved.
            SalaryElementDAO.SessionClear();
            IList<SalaryElementVO> salaryElements = new List<SalaryElementVO>();
            var oldSalaryElement = await new SalaryElementDAO().GetBy(salaryElement.Id);
            if (oldSalaryElement != null)
            {
                var compareLogic = new CompareLogic()
                {
                    Config = new ComparisonConfig
                    {
                        MembersToInclude = new List<string>()
                            {
                                "Amount",
                            },
                        IgnoreObjectTypes = true,
                        MaxDifferences = salaryElement.SalaryElementItems.Count * 4
                    }
                };

                ComparisonResult result = compareLogic.Compare(salaryElement.SalaryElementItems, oldSalaryElement.SalaryElementItems);
                if (!result.AreEqual)
                {
                    oldSalaryElement.IsActive = false;
                    salaryElements.Add(oldSalaryElement);
                    salaryElement = await cloneSalaryElement(salaryElement);
                }
            }
            // Only records without an Id get a new number; an edit with unchanged amounts keeps
            // its number.
            if (salaryElement.Id == Guid.Empty)
            {
                salaryElement.Number = await _dao.GetLastNumber() + 1;
            }
            setSequence(salaryElement);
            salaryElements.Add(salaryElement);
            return await _dao.MergeList(salaryElements);
        }
        /// <summary>
        /// Numbers items 1, 2, 3… in list order. For items whose element is flagged as basic
        /// salary, it also sets the basic-salary kind on that shared dictionary element object.
        /// </summary>
        private void setSequence(SalaryElementVO salaryElement)
        {
            int seq = 1;
            foreach (var salaryElementItem in salaryElement.SalaryElementItems) 
            { 
                salaryElementItem.ItemSequence = seq++;
                if (salaryElementItem.Element.IsBasicSalary) 
                {
                    salaryElementItem.Element.SalaryElementKind = HRDictionaryVO.SalaryElementKinds.BasicSaraly;
                }
            }

        }
        /// <summary>
        /// Copies header fields and items into new objects. Code is kept but Number is taken fresh.
        /// Each new item points back to the new header.
        /// </summary>
        private async Task<SalaryElementVO> cloneSalaryElement(SalaryElementVO salaryElement)
        {
            SalaryElementVO newSalaryElement = new SalaryElementVO();
            newSalaryElement.Number = await _dao.GetLastNumber() + 1;
            newSalaryElement.Code = salaryElement.Code;
            newSalaryElement.LocalName = salaryElement.LocalName;
            newSalaryElement.EnglishName = salaryElement.EnglishName;
            newSalaryElement.Employee = salaryElement.Employee;
            newSalaryElement.ElementDate = salaryElement.ElementDate;
            newSalaryElement.Note = salaryElement.Note;
            
            foreach (var salaryElementItem in salaryElement.SalaryElementItems)
            {
                SalaryElementItemVO newSalaryElementItem = new SalaryElementItemVO();
                newSalaryElementItem.SalaryElement = newSalaryElement;
                newSalaryElementItem.Amount = salaryElementItem.Amount;
                newSalaryElementItem.Element = salaryElementItem.Element;
                newSalaryElementItem.ElementKind = salaryElementItem.ElementKind;
                newSalaryElementItem.LocalName = salaryElementItem.LocalName;
                newSalaryElementItem.EnglishName = salaryElementItem.EnglishName;
                newSalaryElementItem.Note = salaryElementItem.Note;
                newSalaryElement.SalaryElementItems.Add(newSalaryElementItem);
            }
            // Drops items whose amount is not positive, so negative amounts that passed
            // validation's non-zero filter do not reach the clone.
            newSalaryElement.SalaryElementItems = newSalaryElement.SalaryElementItems.Where(o => o.Amount > 0).ToList();
            return newSalaryElement;
        }
        /// <summary>
        /// Checks run in order, and the first failure throws a BEException.
        /// </summary>
        private async Task validation(SalaryElementVO salaryElement)
        {
			// Discards items without an element or with a zero amount. This replaces the caller's
			// list, so the change remains even if a later check throws.
			salaryElement.SalaryElementItems = salaryElement.SalaryElementItems.Where(o => o.Element!=null && o.Amount!=0).ToList();
            // Counts distinct element Ids: items on elements A, A, B give 2 against 3 items, which
            // fails the duplicate check below.
            int count = salaryElement.SalaryElementItems.GroupBy(x => x.Element.Id).Select(y => y.First()).Count();
            if (salaryElement.SalaryElementItems.Count == 0)
            {
				throw new BEException("Salary Elements",BEException.MessageNumber.GridIsEmpty);
			}
			if (salaryElement.SalaryElementItems.Count != count)
			{
				throw new BEException(salaryElement.Code, BEException.MessageNumber.NoDuplicate);
			}
			
            // Items with no back-reference to the header are rejected with the same duplicate
            // message.
            if (salaryElement.SalaryElementItems.Any(o => o.SalaryElement == null)) 
            {
                throw new BEException(salaryElement.Code, BEException.MessageNumber.NoDuplicate);
            }

            if (await _dao.IsCodeExist(salaryElement))
            {
                throw new BEException(salaryElement.Code, BEException.MessageNumber.CodeExist);
            }
            if (salaryElement.Employee == null)
            {
                throw new BEException(salaryElement.Code, BEException.MessageNumber.NoEmployee);
            }

            // At most one item may be a basic salary: an element of the basic-salary kind or one
            // flagged as the basic salary.
            if (salaryElement.SalaryElementItems.Count(o => o.Element.SalaryElementKind== HRDictionaryVO.SalaryElementKinds.BasicSaraly || o.Element.IsBasicSalary==true)>1) {
                throw new BEException("Basic Salary: " , BEException.MessageNumber.OnlyOneIsDefault); 
            }
            // Rejects the save when the DAO reports another element on the same date; the message
            // used is NameIsExist.
            if (await _dao.HasAnySalaryElementSameDate(salaryElement))
            {
                throw new BEException(salaryElement.Code,BEException.MessageNumber.NameIsExist);
            }
        }

        /// <summary>
        /// Turns raw query rows into view objects. If nothing matches, the basic-salary entry is
        /// created and the query runs once more, and the second result may still be empty.
        /// </summary>
        public async Task<IList<SalaryElementVO>> GetSalaryElementListBy(DateTime from, DateTime to, int fromCode, int toCode,BranchVO branch, SalaryElementItemVO.ElementKinds? elementKind, EmployeeVO employee,string note, IList<Guid> userIds, SalaryElementVO.ElementStatus elementStatus,EmployeeVO.EmployeeStatuses employeeStatus)
        {
            IList salaryElementList = await _dao.GetSalaryElementListBy(from, to, fromCode, toCode, branch, elementKind, employee,note,userIds,employeeStatus,elementStatus);
            if (salaryElementList.Count == 0) 
            {
                 await CreateBasicSalary();
                 salaryElementList = await _dao.GetSalaryElementListBy(from, to, fromCode, toCode, branch, elementKind, employee,note,userIds,employeeStatus,elementStatus);
            }
            IList<SalaryElementVO> salaryElementVOs = new List<SalaryElementVO>();
            
            int index = 0;
            // Each row is an object array read by position, so the column order of the DAO query
            // must match these reads exactly.
            foreach (object[] obj in salaryElementList)
            {
                index = 0;
                SalaryElementVO salaryElement = new SalaryElementVO();
                salaryElement.Id = (Guid)obj[index++];
                salaryElement.Code = Convert.ToString(obj[index++]);
                salaryElement.Number = Convert.ToInt32(obj[index++]);
                salaryElement.ElementDate = (DateTime)obj[index++];
                salaryElement.LocalName = Convert.ToString(obj[index++]);
                salaryElement.EnglishName = Convert.ToString(obj[index++]);
                salaryElement.IsActive = Convert.ToBoolean(obj[index++]);
                salaryElement.Note = Convert.ToString(obj[index++]);
                salaryElement.Employee = new EmployeeVO();
                salaryElement.Employee.Code = Convert.ToString(obj[index++]);
                 salaryElement.Employee.Number = Convert.ToInt32(obj[index++]);
                salaryElement.Employee.LocalName = Convert.ToString(obj[index++]);
                salaryElement.Employee.EnglishName =Convert.ToString(obj[index++]);
                // The index moves past this column whether or not the end date is null, so the
                // columns after it stay aligned.
                if (obj[index] != null)
                {
                    salaryElement.Employee.ServiceEndDate = Convert.ToDateTime(obj[index++]);
                }
                else { index++; }
                salaryElement.Employee.DateOfBirth = Convert.ToDateTime(obj[index++]);
                salaryElement.BasicSaraly = Convert.ToDecimal(obj[index++]);
                salaryElement.AllowanceSum = Convert.ToDecimal(obj[index++]);
                salaryElement.DeductionSum = Convert.ToDecimal(obj[index++]);
                salaryElement.Employee.JoiningDate = Convert.ToDateTime(obj[index++]);
                salaryElement.Employee.Branch = new BranchVO();
                salaryElement.Employee.Branch.LocalName = Convert.ToString(obj[index++]);
                salaryElement.Employee.Branch.EnglishName = Convert.ToString(obj[index++]);
                salaryElement.Employee.Department = new HRDictionaryVO();
                salaryElement.Employee.Department.LocalName = Convert.ToString(obj[index++]);
                salaryElement.Employee.Department.EnglishName = Convert.ToString(obj[index++]);
                salaryElement.Employee.Profession = new HRDictionaryVO();
                salaryElement.Employee.Profession.LocalName = Convert.ToString(obj[index++]);
                salaryElement.Employee.Profession.EnglishName = Convert.ToString(obj[index++]);
                salaryElement.Employee.Contact =new ContactVO();
                salaryElement.Employee.Contact.CellPhone = Convert.ToString(obj[index++]);
                salaryElement.Employee.Contact.Email = Convert.ToString(obj[index++]);
                salaryElement.Employee.Contact.HomeAdrees = Convert.ToString(obj[index++]);
                salaryElement.Employee.Nationality = new NationalityVO();
                salaryElement.Employee.Nationality.LocalName = Convert.ToString(obj[index++]);
                salaryElement.Employee.Nationality.EnglishName = Convert.ToString(obj[index++]);
                // DefaultProject stays null when the project code is null; no column follows, so
                // the index is not advanced.
                if (obj[index] != null) 
                {
					salaryElement.Employee.DefaultProject = new ProjectVO();
                    salaryElement.Employee.DefaultProject.Code = Convert.ToString(obj[index++]);
                    salaryElement.Employee.DefaultProject.LocalName = Convert.ToString(obj[index++]);
                    salaryElement.Employee.DefaultProject.EnglishName = Convert.ToString(obj[index++]);
                }
                salaryElementVOs.Add(salaryElement);
            }
            return salaryElementVOs;
        }

		public async Task CreateBasicSalary() 
        {
			HRDictionaryBE hRDictionaryBE = new HRDictionaryBE();
			await hRDictionaryBE.CreateBasicSalary();
		}
		
		/// <summary>
		/// Works in two passes over the sheet. First it builds one header per distinct Code and
		/// Employee Code pair. Then it rescans all rows to attach items to each header and saves
		/// headers whose Code is not stored yet. Returns a message with the saved count.
		/// </summary>
		public async Task<string> ImportFromExcel(DataTable dataTable, ExcelRecordMessages excelRecordMessages)
		{
			List<SalaryElementVO> salaryElementListgroup = new List<SalaryElementVO>();
			var rowIndex = 1;
			foreach (DataRow dr in dataTable.Rows)
			{
				var salaryElement = new SalaryElementVO();
				
				// Both codes must be present. Header date and note come from the first row of each
				// pair. If the employee is not found, the row is skipped and a later row with the
				// same pair is looked up again.
				if (!string.IsNullOrEmpty(dr["Code"].ToString()) && !string.IsNullOrEmpty(dr["Employee Code"].ToString()) && !salaryElementListgroup.Any(item => item.Employee !=null && item.Code == dr["Code"].ToString() && item.Employee.Code == dr["Employee Code"].ToString()))
								{
									salaryElement.Code = Convert.ToString(dr["Code"]);
									salaryElement.ElementDate = Convert.ToDateTime(dr["Element Date"]);
									salaryElement.Employee = await new EmployeeDAO().GetEmployeeByCode(Convert.ToString(dr["Employee Code"]));
									if (salaryElement.Employee != null)
									{
										salaryElement.Note = Convert.ToString(dr["Note"]);
										salaryElementListgroup.Add(salaryElement);
									}
								}
			}

			var salaryElementIndex = 0;
			var salaryElementSaved = 0;
			HRDictionaryVO.EntityKinds entityKind = HRDictionaryVO.EntityKinds.Allowance;

			foreach (var item in salaryElementListgroup)
			{
				var salaryElement = item;
				// rowIndex restarts at 1 for each header and counts sheet rows for error messages.
				rowIndex = 1;
				salaryElementListgroup[salaryElementIndex].SalaryElementItems = new List<SalaryElementItemVO>();
				foreach (DataRow dr in dataTable.Rows)
				{
					// Incremented for every sheet row on every header pass, so 3 headers over 10
					// rows add 30.
					excelRecordMessages.CurrentRow++;
					if (salaryElement.Employee !=null && salaryElement.Code == dr["Code"].ToString() && salaryElement.Employee.Code == dr["Employee Code"].ToString())
					{
						// The Element Kind cell must hold an EntityKinds member name; Enum.Parse
						// throws on any other text.
						entityKind = (HRDictionaryVO.EntityKinds)Enum.Parse(typeof(HRDictionaryVO.EntityKinds), Convert.ToString(dr["Element Kind"]));
						var salaryElementItem = new SalaryElementItemVO()
						{
							Element = await new HRDictionaryDAO().GetByCode(Convert.ToString(dr["Element Code"]), entityKind),
							Amount = Convert.ToDecimal(dr["Amount"]),
							Note = Convert.ToString(dr["Row Note"]),
							SalaryElement = salaryElement
						};
						if (salaryElementItem.Element == null)
						{
							// An unknown element code aborts the whole import. Headers already
							// saved by earlier passes stay saved.
							throw new BEException($"Row:{rowIndex} - Salary item element code ", BEException.MessageNumber.FieldIsNull);
						}
						else { salaryElementListgroup[salaryElementIndex].SalaryElementItems.Add(salaryElementItem); }
					}
					rowIndex++;
				}

				// Headers whose Code already exists are skipped silently and not counted. Persist
				// validation errors propagate and stop the import.
				if (await _dao.GetByCode(salaryElementListgroup[salaryElementIndex].Code) == null)
                {
					await Persist(salaryElementListgroup[salaryElementIndex]);
					salaryElementSaved++;
				}

				salaryElementIndex++;
			}
			return $"The count of salary elements saved successfully is {salaryElementSaved}";
		}
	}
}
