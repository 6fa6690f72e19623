/*
 * Builds, saves, reports on and deletes monthly salary calculations, and posts them as accounting
 * entry vouchers. CalculateSalary chooses employees, prorates each one's salary element items by
 * working days through salaryElementCalc, and gathers their uncalculated once-off items, all
 * without saving. Persist validates the result, numbers new calculations, merges them and then
 * flags their once-off items as calculated. createSalaryEntryVoucher turns the element and
 * once-off items into paired debit and credit voucher lines, saves the voucher and then calls
 * Persist. The list and report readers map positional object[] rows from SalaryCalculationDAO, so
 * their column order must match the DAO queries.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Data;
using Data.DAO;
using Data.DAO.HR;
using Data.DAO.Accounts;
using Business;
using Business.Commons;
using Data.VO.HR;
using Data.VO.HR.Salary;
using Data.VO.Commons;
using Data.VO.Accounts;
using Data.VO.Construction;
using Business.Tools;

namespace Business.HR.Salary
{	
	public class SalaryCalculationBE
	{
        /// <summary>
        /// Created with the BE and reused by every call on this instance; Persist, validate, the
        /// readers, CalculateSalary and Delete all send their calculation queries and saves through
        /// it, while employee, element, once-off and voucher work uses DAOs or BEs created per
        /// call.
        /// </summary>
        private SalaryCalculationDAO _dao = new SalaryCalculationDAO();

		//getSalaryCalculationListBy with designated parameter values
		public async Task<IList<SalaryCalculationVO>> GetSalaryCalculationListBy(DateTime from, DateTime to, int fromCode, int toCode, BranchVO branch, EmployeeVO employee, 
            string code, IList<Guid> userIds, string note, IList<Guid> departmentIds)
        {
			// Every filter is handed to the DAO unchanged, so this method only maps rows. A null
			// result gives an empty list, so callers never receive null from here.
			var rows = await _dao.GetSalaryCalculationListBy(from, to, fromCode, toCode, branch, employee, code, userIds, note, departmentIds);
			
			if (rows == null)
			{
				return new List<SalaryCalculationVO>();
			}

			IList<SalaryCalculationVO> salaryCalculationList = new List<SalaryCalculationVO>();
			int index = 0;
			
			// Each row is an object[] whose columns follow the query's select order. index is
			// reset to 0 for each row and advanced once per property, so adding or reordering a
			// column in the DAO query means changing this initializer in the same order. Direct
			// casts such as (Guid) and (decimal) need the column to hold exactly that type, while
			// Convert.ToString turns null into an empty string and Convert.ToDateTime turns it
			// into DateTime.MinValue.
			foreach (object[] row in rows)
			{
				index = 0;
				
				// Branch and Department are built from their names only, with no Id, so they serve
				// for display and not for lookups.
				var salaryCalculation = new SalaryCalculationVO
				{
					Id = (Guid)row[index++],
					Code = (string)row[index++],
					
					Number = (int)row[index++],
					SalaryMonth = (DateTime)row[index++],
					
					LocalName = (string)row[index++],
					EnglishName = (string)row[index++],

					Note = (string)row[index++],

					CalcDate = Convert.ToDateTime(row[index++]),
					BasicSalaryTotal = (decimal)row[index++],
					AllowanceTotal = (decimal)row[index++],
					DeductionTotal = (decimal)row[index++],
					OnceOffAllowanceTotal= (decimal)row[index++],
					OnceOffDeductionTotal = (decimal)row[index++],
					EmployeeCount = (int)row[index++],
					
					Branch = new BranchVO(){ 
						LocalName = Convert.ToString(row[index++]),
						EnglishName = Convert.ToString(row[index++]),
						},
					Department = new HRDictionaryVO(){ 
						LocalName = Convert.ToString(row[index++]),
						EnglishName = Convert.ToString(row[index++]),
						}
				};

				salaryCalculationList.Add(salaryCalculation);
			}
			return salaryCalculationList;
		}



        /// <summary>
        /// Saves a calculation and returns the DAO's merge message. validate runs first and can
        /// throw before anything is written; it also sets IsCalculated on every once-off item in
        /// memory. A new calculation, recognised by an empty Id, gets its Number from the DAO
        /// before the merge.
        /// </summary>
        public async Task<string> Persist(SalaryCalculationVO salaryCalculation)
        {
            await validate(salaryCalculation);
            if (salaryCalculation.Id == Guid.Empty)
            {
                // Only new records get a number here, so editing a saved calculation keeps the
                // number it already has.
                salaryCalculation.Number = await _dao.GetLastNumber();
            }
            var msg = await _dao.MergeAsync(salaryCalculation);
            // If the object still has an empty Id after MergeAsync, the Id is read from the static
            // AuditableListener.entityId set during the save, and the calculation is reloaded by
            // Code. validate has already rejected a code in use, so the code points at this
            // record, and the reload gives the loop below the stored employee rows.
            if (salaryCalculation.Id == Guid.Empty)
            {
                salaryCalculation.Id = Data.DAO.Commons.NHListener.AuditableListener.entityId;
                salaryCalculation = await _dao.GetSalaryCalculationBy(salaryCalculation.Code);
            }

            // Runs after the merge so that each once-off item is linked to an employee row that
            // already exists in storage.
            await updateSalaryOnceOffItem(salaryCalculation);
            return msg;
        }

        /// <summary>
        /// Writes two fields per once-off item through separate UpdateAsync calls: IsCalculated set
        /// to true, and the Id of its calculation employee row. An item with no link first gets the
        /// row that holds it, so the second update has an Id to write; an item already linked keeps
        /// its existing link. With no employee rows or no once-off items nothing is written.
        /// </summary>
        private async Task updateSalaryOnceOffItem(SalaryCalculationVO salaryCalculation)
        {
            foreach (var salaryCalcEmployee in salaryCalculation.SalaryCalcEmployees)
            {
                foreach (var salaryOnceOffItem in salaryCalcEmployee.SalaryOnceOffItems)
                {
                    if (salaryOnceOffItem.SalaryCalcEmployee == null)
                    {
                        salaryOnceOffItem.SalaryCalcEmployee = salaryCalcEmployee;
                    }

                    salaryOnceOffItem.IsCalculated = true;
                    await _dao.UpdateAsync(salaryOnceOffItem, "IsCalculated", true);
                    if (salaryOnceOffItem.SalaryCalcEmployee != null)
                    {
                        await _dao.UpdateAsync(salaryOnceOffItem, "SalaryCalcEmployee.Id", salaryOnceOffItem.SalaryCalcEmployee.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Flattens calculations into report lines, one per salary element amount and one per
        /// once-off amount. The DAO returns two result sets: rows[0] holds element rows and rows[1]
        /// once-off rows. Allowances keep their sign and everything else is negated, so summing
        /// Amount over a report gives the net figure; a deduction of 200 appears as -200.
        /// </summary>
        public async Task<IList<SalaryMonthlyReportVO>> GetSalaryMonthlyReport(DateTime from, DateTime to, int fromCode, int toCode, BranchVO branch, EmployeeVO employee, string code,
            IList<Guid> userIds, string note, IList<Guid> departmentIds, ClassificationVO classification, Data.VO.Construction.ProjectVO project)
        {
            IList<SalaryMonthlyReportVO> salaryMonthlyReportList = new List<SalaryMonthlyReportVO>();
            
            var rows = await _dao.GetSalaryMonthlyReport(from, to, fromCode, toCode, branch, employee, code, userIds, 
                                                         note, departmentIds, classification, project);
			
			if (rows == null)
			{
				return salaryMonthlyReportList;
			}

            SalaryMonthlyReportVO salaryMonthlyReport;
			int index = 0;
            // Element row layout: calculation Id, Code and SalaryMonth, then Amount, Note and the
            // element kind, then five element columns (Code, two names, IsDefault, IsBasicSalary)
            // and four employee columns (Id, Code, two names).
            foreach (object[] row in (IList)rows[0])
            {
                index = 0;

                salaryMonthlyReport = new SalaryMonthlyReportVO()
                {
                    SalaryCalculation =new SalaryCalculationVO() 
                    { Id = (Guid)row[index++], Code = Convert.ToString(row[index++]), SalaryMonth = Convert.ToDateTime(row[index++]) },

                    SalaryElementItem = new SalaryElementItemVO(),
                    Amount = Convert.ToDecimal(row[index++]),
                    Note = Convert.ToString(row[index++])
                };

                // The kind column is unboxed straight into the enum, so it must hold a boxed value
                // of the enum's underlying type. Any kind other than Allowance is reported as a
                // deduction.
                salaryMonthlyReport.SalaryElementItem.ElementKind = (SalaryElementItemVO.ElementKinds)row[index++];
                if (salaryMonthlyReport.SalaryElementItem.ElementKind == SalaryElementItemVO.ElementKinds.Allowance)
                {
                    salaryMonthlyReport.ReportElementKind = SalaryMonthlyReportVO.ReportElementKinds.Allowance;
                }
                else
                {
                    salaryMonthlyReport.ReportElementKind = SalaryMonthlyReportVO.ReportElementKinds.Deduction;
                    salaryMonthlyReport.Amount *= -1;
                }

                salaryMonthlyReport.Element = new HRDictionaryVO()
                {
                    Code = Convert.ToString(row[index++]),
                    LocalName = Convert.ToString(row[index++]),
                    EnglishName = Convert.ToString(row[index++]),
                    IsDefault = Convert.ToBoolean(row[index++]),
                    IsBasicSalary = Convert.ToBoolean(row[index++])
                };

                salaryMonthlyReport.Employee = new EmployeeVO()
                {
                    Id = (Guid)row[index++],
                    Code = Convert.ToString(row[index++]),
                    LocalName = Convert.ToString(row[index++]),
                    EnglishName = Convert.ToString(row[index++]),
                };

                salaryMonthlyReportList.Add(salaryMonthlyReport);
            }

            // Once-off row layout differs: the kind comes right after the month and before Amount,
            // and the element has only Code and names, so IsDefault and IsBasicSalary keep their
            // defaults. Both loops append to the same list, element lines first.
            foreach (object[] row in (IList)rows[1])
            {
				index = 0;
				
                salaryMonthlyReport = new SalaryMonthlyReportVO()
                {
                    SalaryCalculation = new SalaryCalculationVO()
                    { Id = (Guid)row[index++], Code = Convert.ToString(row[index++]), SalaryMonth = Convert.ToDateTime(row[index++]) },

                    SalaryOnceOffItem = new SalaryOnceOffItemVO(),
                    SalaryOnceOffKinds = (SalaryOnceOffVO.Kinds)row[index++],
                    Amount = Convert.ToDecimal(row[index++]),
                    Note = Convert.ToString(row[index++])
                };

                // OnceOffAllowance keeps its sign; every other once-off kind is reported as
                // OnceOffDeduction and negated.
                if(salaryMonthlyReport.SalaryOnceOffKinds == SalaryOnceOffVO.Kinds.OnceOffAllowance)
                    {salaryMonthlyReport.ReportElementKind = SalaryMonthlyReportVO.ReportElementKinds.OnceOffAllowance;}
                else {
                    salaryMonthlyReport.ReportElementKind = SalaryMonthlyReportVO.ReportElementKinds.OnceOffDeduction;
                    salaryMonthlyReport.Amount *= -1;
                }

                salaryMonthlyReport.Element = new HRDictionaryVO()
                {
                    Code = Convert.ToString(row[index++]),
                    LocalName = Convert.ToString(row[index++]),
                    EnglishName = Convert.ToString(row[index++])
                };

                salaryMonthlyReport.Employee = new EmployeeVO()
                {
                    Id = (Guid)row[index++],
                    Code = Convert.ToString(row[index++]),
                    LocalName = Convert.ToString(row[index++]),
                    EnglishName = Convert.ToString(row[index++]),
                };

                salaryMonthlyReportList.Add(salaryMonthlyReport);
            }

            return salaryMonthlyReportList;
        }

        /// <summary>
        /// Copies the calculation's Note onto every employee row, replacing each row's own note. A
        /// null SalaryCalcEmployees list throws in the foreach.
        /// </summary>
        public void NoteUpdate(ref SalaryCalculationVO salaryCalculation)
        {
            foreach (SalaryCalcEmployeeVO salaryCalcEmployee in salaryCalculation.SalaryCalcEmployees)
            {
                salaryCalcEmployee.Note = salaryCalculation.Note;
            }
        }

		
		/// <summary>
		/// Builds calculation employee rows with their details from one flat query. The DAO can
		/// return several rows with the same calculation employee Id; only the first is mapped, and
		/// later rows with that Id are skipped whole, including their once-off and element columns.
		/// </summary>
		public async Task<IList<SalaryCalcEmployeeVO>> GetSalaryCalcEmployeeBy(DateTime from, DateTime to, int fromCode, int toCode, BranchVO branch, 
			EmployeeVO employee, string code, IList<Guid> userIds, string note, IList<Guid> departmentIds, ClassificationVO classification, 
            Data.VO.Construction.ProjectVO project, CommonVO.ToggleOption showZeroSalary)
        {
            IList<SalaryCalcEmployeeVO> salaryCalcEmployeeList = new List<SalaryCalcEmployeeVO>();
			
			var rows = await _dao.GetSalaryElementCalcEmployee(from, to, fromCode, toCode, branch, employee, code, userIds, note, 
                                                               departmentIds, classification, project, showZeroSalary);
			
			if (rows == null)
			{
				return salaryCalcEmployeeList;
			}

            int index = 0;
			foreach (object[] row in rows)
			{
				index = 0;
				
				var salaryCalcEmployee = new SalaryCalcEmployeeVO
				{
                    Id = (Guid)row[index++]
				};

                // The Id column has already been read at this point, so mapping continues with
                // index at 1 for the salary totals.
                if (salaryCalcEmployeeList.Any(o => o.Id == salaryCalcEmployee.Id))
                {
                    continue;
                }
                salaryCalcEmployee.BasicSalary = (decimal)row[index++];
                salaryCalcEmployee.AllowanceTotal = (decimal)row[index++];
                salaryCalcEmployee.DeductionTotal = (decimal)row[index++];
                salaryCalcEmployee.OnceOffAllowanceTotal = (decimal)row[index++];
                salaryCalcEmployee.OnceOffDeductionTotal = (decimal)row[index++];
                salaryCalcEmployee.NetSalaryTotal = (decimal)row[index++];
                salaryCalcEmployee.Note = Convert.ToString(row[index++]);
                salaryCalcEmployee.WorkingDays = Convert.ToInt32(row[index++]);

                // Calculation columns are Id, Code, two names and the month, then one voucher
                // column used only as a flag: any non-empty text sets IsEntryVoucherCreated, and
                // null gives false because Convert.ToString(null) returns an empty string.
                salaryCalcEmployee.SalaryCalculation = new SalaryCalculationVO
                {
                    Id = (Guid)row[index++],
                    Code = (string)row[index++],
                    LocalName = (string)row[index++],
                    EnglishName = (string)row[index++],
                    SalaryMonth = (DateTime)row[index++],
                    IsEntryVoucherCreated = !string.IsNullOrEmpty(Convert.ToString(row[index++]))
                };

                salaryCalcEmployee.Employee = new EmployeeVO 
				{
					Id = (Guid)row[index++],
					LocalName = (string)row[index++],
					EnglishName = (string)row[index++],
					Code = (string)row[index++]
				};

                // JoiningDate may be null; in both branches index moves past its column, so the
                // profession, classification and project columns keep fixed positions. A null date
                // leaves JoiningDate unset.
                if (row[index] != null)
                {
                    salaryCalcEmployee.Employee.JoiningDate = Convert.ToDateTime(row[index++]);
                }
                else
                {
                    index++;
                }

                // Profession, classification and default project are built from code and names
                // only, with no Id.
                salaryCalcEmployee.Employee.Profession = new HRDictionaryVO()
                {
                    Code = Convert.ToString(row[index++]),
                    LocalName = Convert.ToString(row[index++]),
                    EnglishName = Convert.ToString(row[index++]),
                };
                salaryCalcEmployee.Employee.Classification = new ClassificationVO()
                {
                    Code = Convert.ToString(row[index++]),
                    LocalName = Convert.ToString(row[index++]),
                    EnglishName = Convert.ToString(row[index++]),
                };
                salaryCalcEmployee.Employee.DefaultProject = new Data.VO.Construction.ProjectVO()
                {
                    Code = Convert.ToString(row[index++]),
                    LocalName = Convert.ToString(row[index++]),
                    EnglishName = Convert.ToString(row[index++]),
                };
				
                // The once-off columns are read only when the first one is not null. When it is
                // null, the query gives that single null column, which index skips, so the
                // element-item loop below starts at its own columns.
                if (row[index] != null)
                {
                    // Only one once-off item per row is read, five columns: Id, Amount, Quantity
                    // and two element names.
                    salaryCalcEmployee.SalaryOnceOffItems.Add(new SalaryOnceOffItemVO
                    {
                        Id = (Guid)row[index++],
                        Amount = Convert.ToDecimal(row[index++]),
                        Quantity = Convert.ToDecimal(row[index++]),
                        Element = new HRDictionaryVO
                        {
                            LocalName = Convert.ToString(row[index++]),
                            EnglishName = Convert.ToString(row[index++]),
                        }
                    });
                }
                else
                {
                    index++;
                }

                // Fetch SalaryCalculatedElementItems
                salaryCalcEmployee.ElementItemDetails = new List<SalaryCalculatedElementItemVO>();
                // Element items follow in groups of seven columns until the row ends or a group
                // starts with a null Id. The fixed part ends at column 29, so with a null once-off
                // column the groups start at 30; a row of 44 columns then gives two items, 30 to
                // 36 and 37 to 43, and stops at row.Length. With a once-off item present they
                // start at 34.
                while (index < row.Length && row[index] != null)
                {
                    var elementItem = new SalaryCalculatedElementItemVO
                    {
                        Id = (Guid)row[index++],
                        Amount = Convert.ToDecimal(row[index++]),
                        Note = Convert.ToString(row[index++]),
                        SalaryElementItem = new SalaryElementItemVO
                        {
                            Id = (Guid)row[index++],
                            ElementKind = (SalaryElementItemVO.ElementKinds)row[index++],
                            Element = new HRDictionaryVO
                            {
                                LocalName = Convert.ToString(row[index++]),
                                EnglishName = Convert.ToString(row[index++]),
                            }
                        }
                    };

                    salaryCalcEmployee.ElementItemDetails.Add(elementItem);
                }
                salaryCalcEmployeeList.Add(salaryCalcEmployee);
			}

			return salaryCalcEmployeeList;
		}

        private async Task GetSalaryElementItems_OnceOffItems(IList<SalaryCalcEmployeeVO> salaryCalcEmployeeList)
        {
            var salaryElementIds = salaryCalcEmployeeList.Select(o => o.SalaryElementCalcEmployee.SalaryElement.Id).ToList();
            var salaryCalcEmployeeIds = salaryCalcEmployeeList.Select(o => o.Id).ToList();
            var rowsMain = await _dao.GetSalaryElementItems_OnceOffItems(salaryElementIds, salaryCalcEmployeeIds);

            if (rowsMain == null)
            {
                return;
            }

            foreach (IList row in (IList)rowsMain[0])
            {
                var salaryOnceOffItem = new SalaryOnceOffItemVO
                {
                    Id = (Guid)row[0],
                    Amount = (decimal)row[1],
                    Element = new HRDictionaryVO { LocalName = (string)row[2], EnglishName = (string)row[3] },
                    SalaryOnceOff = new SalaryOnceOffVO { Kind = (SalaryOnceOffVO.Kinds)row[4], Id = (Guid)row[5] },
                    Employee = new EmployeeVO { Id = (Guid)row[6] },
                    SalaryCalcEmployee = new SalaryCalcEmployeeVO { Id = (Guid)row[7] }
                };


                salaryCalcEmployeeList.Single(o => o.Id == salaryOnceOffItem.SalaryCalcEmployee.Id
                    && o.Employee.Id == salaryOnceOffItem.Employee.Id).SalaryOnceOffItems.Add(salaryOnceOffItem);
            }
        }

        /// <summary>
        /// Checks a calculation before it is saved and throws BEException on the first failure: no
        /// employee rows, a row without an employee, a code already in use, or an employee whose
        /// salary for this month is already calculated. Voucher lines without an account are first
        /// removed from the entry voucher, so blank lines never reach the save.
        /// </summary>
        private async Task validate(SalaryCalculationVO salaryCalculation)
        {
            EmployeeDAO daoEmployee = new EmployeeDAO();
            if (salaryCalculation.EntryVoucher != null)
            {
                salaryCalculation.EntryVoucher.VoucherItems = salaryCalculation.EntryVoucher.VoucherItems.Where(o => o.Account != null).ToList();
            }
            
            if (salaryCalculation.SalaryCalcEmployees.Count == 0)
            {
                throw new BEException(salaryCalculation.Code, BEException.MessageNumber.NoEmployee);
            }

            if (salaryCalculation.SalaryCalcEmployees.Any(o => o.Employee == null))
            {
                throw new BEException(salaryCalculation.Code, BEException.MessageNumber.NoEmployee);
            }

            if (await _dao.IsCodeExist(salaryCalculation))
            {
                throw new BEException(salaryCalculation.Code, BEException.MessageNumber.CodeExist);
            }
            // Besides checking, this loop sets IsCalculated on the once-off items of each row it
            // passes. If a later employee fails, the items of the earlier rows are already flagged
            // in memory.
            foreach (SalaryCalcEmployeeVO salaryCalcEmployee in salaryCalculation.SalaryCalcEmployees)
            {
                // The check is made per employee with this calculation's Id and month; the message
                // of the thrown BEException carries that employee's name read through EmployeeDAO.
                if (await _dao.HasSalaryCalculated(salaryCalcEmployee.Employee.Id, salaryCalculation.Id, salaryCalculation.SalaryMonth))
                {
                    throw new BEException(await daoEmployee.GetEmployeeName(salaryCalcEmployee.Employee.Id), BEException.MessageNumber.CalculationCompleted);
                }
                foreach (SalaryOnceOffItemVO onceOff in salaryCalcEmployee.SalaryOnceOffItems)
                {
                    onceOff.IsCalculated = true;
                }
            }
        }

        /// <summary>
        /// Fills a calculation with one employee row per selected employee who has no salary for
        /// the month yet, without saving anything; Persist or createSalaryEntryVoucher saves it
        /// later. Rows already on the calculation are discarded, so each call rebuilds the list
        /// from current salary elements and once-off items.
        /// </summary>
        public async Task<SalaryCalculationVO> CalculateSalary(SalaryCalculationVO salaryCalculation, List<Guid> employeeIds_Include)
        {
            Dictionary<Guid, string> employeeNotes = new Dictionary<Guid, string>();
            // When rows exist, each must have an Employee and no two may share one, since
            // ToDictionary throws on a null reference or a duplicate key; the list is then
            // cleared.
            if (salaryCalculation.SalaryCalcEmployees != null)
            {
                employeeNotes = salaryCalculation.SalaryCalcEmployees.ToDictionary(o=>o.Employee.Id, o=>o.Note);
                salaryCalculation.SalaryCalcEmployees.Clear();
            }
            else
            {
                salaryCalculation.SalaryCalcEmployees = new List<SalaryCalcEmployeeVO>();
            }
            EmployeeDAO daoEmployee = new EmployeeDAO();

            List<Guid> employeeIds = new List<Guid>();
            // SalaryMonth is moved to the first of its month, so a month given as the 17th becomes
            // the 1st. salaryElementCalc relies on this when it tests serviceEndDate <
            // salaryMonth: an end on the 5th of the calculated month is not before the 1st, so
            // that month is still prorated.
            salaryCalculation.SalaryMonth = new DateTime(salaryCalculation.SalaryMonth.Year, salaryCalculation.SalaryMonth.Month, 1);
            // Only a new calculation gets a code here; a saved one keeps its code.
            if (salaryCalculation.Id == Guid.Empty)
            {
                salaryCalculation.Code = await _dao.GetLastCode();
                salaryCalculation.Code = StringLib.GetLastDigit(salaryCalculation.Code);
            }
            // Selection order: a set Employee wins, then Department, then Branch, then all
            // employees; setting both Department and Branch selects by department only.
            if (salaryCalculation.Employee != null)
            {
                employeeIds.Add(salaryCalculation.Employee.Id);
            }
            else if (salaryCalculation.Department != null)
            {
                employeeIds = await daoEmployee.GetEmployeeIdsBy(salaryCalculation.Department);
            }
            else if (salaryCalculation.Branch != null)
            {
                IList<Guid> result = (await daoEmployee.GetEmployeeIdsBy(salaryCalculation.Branch));
                employeeIds = result.ToList();
            }
            else
            {
                employeeIds = await daoEmployee.GetAllEmployeeIds();
            }

            // The extra ids are merged into the selection so that each employee is processed once.
            employeeIds = employeeIds.Union(employeeIds_Include).ToList();

            // The Union above throws ArgumentNullException if employeeIds_Include is null. Zero
            // ids here means nothing matched the selection and nothing was added.
            if (employeeIds.Count == 0)
            {
                throw new BEException("\n there is no employee", BEException.MessageNumber.NoEmployee);
            }



            // Salary elements and once-offs are loaded once for all selected employees and then
            // filtered per employee inside the loop.
            IList<SalaryElementVO> SalaryElements = await new SalaryElementDAO().GetSalaryElementsBy(employeeIds, salaryCalculation.SalaryMonth);
            IList<SalaryOnceOffVO> SalaryOnceOffs = await new SalaryOnceOffDAO().GetSalaryOnceOffsBy(employeeIds, salaryCalculation.SalaryMonth,
                                                                        salaryCalculation.IgnorOnceOffAllowance, salaryCalculation.IgnorOnceOffDeduction);

            foreach (var employeeId in employeeIds)
            {
                // Employees that already have a salary for this month are skipped without error
                // here, while validate throws for the same case.
                if (!await _dao.HasSalaryCalculated(employeeId, salaryCalculation.Id, salaryCalculation.SalaryMonth))
                {
                    EmployeeVO employee = await daoEmployee.GetEmployeeByForSalaryCalc(employeeId);
                    
                    SalaryCalcEmployeeVO salaryCalcEmployee = new SalaryCalcEmployeeVO();
                    salaryCalcEmployee.Employee = employee;

                    // Create SalaryCalculatedElementItemVO Collection
                    SalaryElementVO employeeSalaryElement = SalaryElements.FirstOrDefault(o => o.Employee != null && o.Employee.Id == employeeId);

                    // A service end date changes three things: salaryElementCalc stops or shortens
                    // the month, once-offs come from every once-off of the employee instead of the
                    // month's list, and a row with zero basic and net salary is dropped.
                    DateTime? serviceEndDate = await _dao.getEmployeeServiceEndDate(employeeId);

                    // With no salary element the row gets no element items, zero basic, allowance
                    // and deduction totals and zero WorkingDays; only once-offs add amounts.
                    if (employeeSalaryElement != null)
                    {
                        await salaryElementCalc(salaryCalcEmployee, employeeId, employeeSalaryElement, salaryCalculation.SalaryMonth, serviceEndDate);
                    }

                    // Create SalaryOnceOffItem Collection
                    IList<SalaryOnceOffVO> onceOffs = null;
                    if (serviceEndDate.HasValue)
                    {
                        onceOffs = await new SalaryOnceOffDAO().GetAllSalaryOnceOffsBy(employeeId);
                    }
                    else
                    {
                        // SelectMany pairs each once-off with each of its items, keeps pairs whose
                        // item is uncalculated and belongs to this employee, and returns the
                        // once-off headers; Distinct removes the repeats when one once-off has
                        // several such items.
                        onceOffs = SalaryOnceOffs.SelectMany(u => u.SalaryOnceOffItems, (u, c) => new { u, c })
                                           .Where(a => !a.c.IsCalculated && a.c.Employee != null && employeeId == a.c.Employee.Id)
                                           .Select(a => a.u).Distinct().ToList();
                    }

                    foreach (SalaryOnceOffVO salaryOnceOff in onceOffs)
                    {
                        // Items are filtered again per once-off because the headers also carry
                        // other employees' items and, after GetAllSalaryOnceOffsBy, calculated
                        // ones. ToList takes a copy, so the loop does not iterate the live
                        // collection.
                        foreach (SalaryOnceOffItemVO salaryOnceOffItem in salaryOnceOff.SalaryOnceOffItems
                                                              .Where(o => !o.IsCalculated && o.Employee != null && o.Employee.Id == employeeId).ToList())
                        {
                            // An ignored kind adds nothing to the totals, yet the item is still
                            // linked to the row below.
                            if (salaryOnceOffItem.SalaryOnceOff.Kind == SalaryOnceOffVO.Kinds.OnceOffAllowance && !salaryCalculation.IgnorOnceOffAllowance)
                            {
                                salaryCalcEmployee.OnceOffAllowanceTotal += salaryOnceOffItem.Amount;
                            }
                            else if (salaryOnceOffItem.SalaryOnceOff.Kind == SalaryOnceOffVO.Kinds.OnceOffDeduction && !salaryCalculation.IgnorOnceOffDeduction)
                            {
                                salaryCalcEmployee.OnceOffDeductionTotal += salaryOnceOffItem.Amount;
                            }

                            salaryOnceOffItem.SalaryCalcEmployee = salaryCalcEmployee;
                            if (salaryCalcEmployee.SalaryOnceOffItems.Count > 0)
                            {
                                if (!salaryCalcEmployee.SalaryOnceOffItems.Any(o => o.Id != salaryOnceOff.Id))
                                {
                                    continue;
                                }
                            }
                            salaryCalcEmployee.SalaryOnceOffItems.Add(salaryOnceOffItem);
                        }
                    } 
                    salaryCalcEmployee.SalaryCalculation = salaryCalculation;
                    
                    if (serviceEndDate.HasValue)
                    {
                        // A row for an employee whose service has ended is dropped when both
                        // NetSalaryTotal and BasicSalary are zero, such as when salaryElementCalc
                        // returned early because the service ended before this month.
                        if (salaryCalcEmployee.NetSalaryTotal == 0 && salaryCalcEmployee.BasicSalary == 0)
                            continue;
                        // The note records the month, working days and, for ended service, the end
                        // date, in the current culture's short date format.
                        salaryCalcEmployee.Note = $"Salary Calculation for {salaryCalculation.SalaryMonth.ToShortDateString()}, Working Days: {salaryCalcEmployee.WorkingDays}, Service End Date: {serviceEndDate.Value.ToShortDateString()}";
                        salaryCalcEmployee.ServiceEndDate = serviceEndDate.Value;
                    }
                    else
                       salaryCalcEmployee.Note = $"Salary Calculation for {salaryCalculation.SalaryMonth.ToShortDateString()}, Working Days: {salaryCalcEmployee.WorkingDays}";
                    salaryCalculation.SalaryCalcEmployees.Add(salaryCalcEmployee);
                }
            }
            // The header note is replaced on every run and names only the month.
            salaryCalculation.Note = "Salary Calculation for " + salaryCalculation.SalaryMonth.ToShortDateString();
            return salaryCalculation;
        }

        /// <summary>
        /// Prorates an employee's salary element items for one month and adds them to the row's
        /// totals. Active elements are scaled by currentDays, inactive ones from the previous
        /// element by previousDays. Allowances of kind None go to AllowanceTotal, basic salary
        /// allowances to BasicSalary and deductions to DeductionTotal; other allowance kinds are
        /// recorded as items without entering a total.
        /// </summary>
        private async Task salaryElementCalc(SalaryCalcEmployeeVO salaryCalcEmployee, Guid employeeId, SalaryElementVO employeeSalaryElement, DateTime salaryMonth, DateTime? serviceEndDate)
        {
            int currentMonthDays = DateTime.DaysInMonth(salaryMonth.Year, salaryMonth.Month);
            // Calculate Working Days
            int currentDays = currentMonthDays;

            // An end date before the month start leaves the row as it is: WorkingDays stays 0 and
            // no items are added.
            if (serviceEndDate.HasValue && serviceEndDate.Value < salaryMonth) // Salary calculation for service end month
            { 
                return;
            }

            // Within the end month the counted days stop at the end day, so an end on the 12th
            // gives currentDays 12 before vacation is subtracted.
            if (serviceEndDate.HasValue)
            {
                if (serviceEndDate.Value.Year == salaryMonth.Year)
                {
					if (serviceEndDate.Value.Month == salaryMonth.Month)
                    {
                        currentDays = serviceEndDate.Value.Day;
                    }
                }
            }

            (int vacationDays, string vacationDaysExplanation) = await new Data.DAO.HR.Vacation.VacationOrderDAO().GetVacationBy(employeeId, salaryMonth);

            // Vacation days are subtracted before the mid-month adjustment. The adjustment below
            // therefore starts from days already reduced by vacation, and previousDays excludes the
            // vacation days.
            currentDays -= vacationDays;

            int previousDays = 0;
            SalaryElementVO salaryElementPrevious = null;
            // A salary element dated after day 1 of this same month splits the month: days from
            // its start date go to the current element and the earlier days to the previous
            // inactive element, whose items are added to the current list. Example: a 30-day
            // month, 2 vacation days and an element starting on the 11th give currentDays 30 - 2 =
            // 28, then 28 - 11 + 1 = 18, and previousDays 30 - 18 - 2 = 10.
            if (employeeSalaryElement.ElementDate.Day > 1)
            {
                if (employeeSalaryElement.ElementDate.Month == salaryMonth.Month && employeeSalaryElement.ElementDate.Year == salaryMonth.Year)
                {
                    currentDays = currentDays - employeeSalaryElement.ElementDate.Day + 1;
                    previousDays = currentMonthDays - currentDays - vacationDays;
                    salaryElementPrevious = await new SalaryElementDAO().GetPreviousInactiveSalaryElementsBy(employeeId);

                    if(salaryElementPrevious != null)
                    {
                        // The previous items then run through the same loop below, where IsActive
                        // on their element sends them to previousDays.
                        employeeSalaryElement.SalaryElementItems.AddListBE(salaryElementPrevious.SalaryElementItems);
                    }
                }
            }

            // Clearing keeps a rerun on the same row from holding earlier calculated items.
            salaryCalcEmployee.SalaryCalculatedElementItems.Clear();
            salaryCalcEmployee.WorkingDays = currentDays;
            foreach (SalaryElementItemVO salaryElementItem in employeeSalaryElement.SalaryElementItems)
            {
                SalaryCalculatedElementItemVO salaryCalculatedElementItem = new SalaryCalculatedElementItemVO();
                if(salaryElementItem.SalaryElement.IsActive)
                {
                    // The item's own Amount is overwritten with the prorated value, so the salary
                    // element object now holds this month's figure and the calculated item copies
                    // it. Example: 3000 in a 30-day month with currentDays 18 gives 3000 / 30 * 18
                    // = 1800.
                    salaryElementItem.Amount = ((salaryElementItem.Amount) / currentMonthDays) * currentDays;
                }
                else
                {
                    // Example: the same 3000 with previousDays 10 gives 3000 / 30 * 10 = 1000.
                    salaryElementItem.Amount = ((salaryElementItem.Amount) / currentMonthDays) * previousDays;
                }
                if (salaryElementItem.ElementKind == SalaryElementItemVO.ElementKinds.Allowance  && salaryElementItem.Element.SalaryElementKind == HRDictionaryVO.SalaryElementKinds.None)
                {
                    salaryCalcEmployee.AllowanceTotal += salaryElementItem.Amount;
                }
                else
                {
                    if (salaryElementItem.ElementKind == SalaryElementItemVO.ElementKinds.Allowance 
                        && (salaryElementItem.Element.IsBasicSalary || salaryElementItem.Element.SalaryElementKind == HRDictionaryVO.SalaryElementKinds.BasicSaraly))
                    {
                        salaryCalcEmployee.BasicSalary += salaryElementItem.Amount;
                    }
                    else if (salaryElementItem.ElementKind == SalaryElementItemVO.ElementKinds.Deduction)
                    {
                        salaryCalcEmployee.DeductionTotal += salaryElementItem.Amount;
                    }
                }
                salaryCalculatedElementItem.Amount = salaryElementItem.Amount;
                salaryCalculatedElementItem.Note = salaryMonth.ToShortDateString() + " For " + salaryCalcEmployee.Employee.Name;
                // Reference gets the same vacation text for every item; a row with no element
                // items never reaches this line.
                salaryCalcEmployee.Reference = vacationDaysExplanation ?? "";
                salaryCalculatedElementItem.SalaryCalcEmployee = salaryCalcEmployee;
                salaryCalculatedElementItem.SalaryElementItem = salaryElementItem;
                salaryCalcEmployee.SalaryCalculatedElementItems.Add(salaryCalculatedElementItem);
            }

            // The element, the previous element and a back link are kept on the row;
            // createSalaryEntryVoucher reads SalaryElement to build voucher lines, and Delete
            // clears these links.
            salaryCalcEmployee.SalaryElementCalcEmployee.SalaryElement = employeeSalaryElement;
            salaryCalcEmployee.SalaryElementCalcEmployee.SalaryElementPrevious = salaryElementPrevious;
            salaryCalcEmployee.SalaryElementCalcEmployee.SalaryCalcEmployee = salaryCalcEmployee;
        }

        /// <summary>
        /// Builds and saves the accounting voucher for a calculation, then saves the calculation.
        /// Voucher lines are rebuilt on every call from each employee's element items and once-off
        /// items, as debit and credit pairs of equal totals. The voucher is persisted with cascade
        /// save before Persist runs, and Persist's message is returned.
        /// </summary>
        public async Task<string> createSalaryEntryVoucher(SalaryCalculationVO salaryCalculation)
        {
            // A calculation that fails validation stops here, before its voucher is built and saved.
            await validate(salaryCalculation);
            Accounts.VoucherBE voucherBE = new Accounts.VoucherBE();
            // A calculation without a voucher gets a new entry voucher made from the default entry
            // voucher properties; an existing voucher is reused, and clearing its lines keeps
            // repeated calls from duplicating them.
            if (salaryCalculation.EntryVoucher == null)
            {
                VoucherPropertiesVO voucherProperty = new VoucherPropertiesVO();
                voucherProperty = await new VoucherPropertiesDAO().GetVoucherPropertyDefault(Data.VO.Accounts.VoucherVO.VoucherKinds.EntryVoucher, null);
                salaryCalculation.EntryVoucher = await voucherBE.GetNewVoucher(Data.VO.Accounts.VoucherVO.VoucherKinds.EntryVoucher, voucherProperty);
            }

            salaryCalculation.EntryVoucher.VoucherItems.Clear();
            // Rows are sorted by employee Number, so each employee's voucher lines sit together in
            // number order and ItemOrder follows that order.
            salaryCalculation.SalaryCalcEmployees = salaryCalculation.SalaryCalcEmployees.OrderBy(o => o.Employee.Number).ToList();
            Business.HR.Attendance.TimeSheetEmployeeBE timeSheetEmployeeBE = new Business.HR.Attendance.TimeSheetEmployeeBE();
            IList<Data.VO.HR.Attendance.EmployeeTimeSheetProject> empTimeSheetPro = null;
            foreach (SalaryCalcEmployeeVO salaryCalcEmployee in salaryCalculation.SalaryCalcEmployees)
            {
                 // Timesheet project days are fetched per employee for the month, branch and
                 // department, and used to split amounts across projects.
                 empTimeSheetPro = await timeSheetEmployeeBE.GetEmployeeTimeSheetProject(salaryCalcEmployee.Employee.Id,
                                        salaryCalculation.SalaryMonth, salaryCalculation.Branch, salaryCalculation.Department);

                if (salaryCalcEmployee.SalaryElementCalcEmployee.SalaryElement != null)
                {
                    // Element items are ordered by ElementKind, so lines of the same kind come out
                    // together in enum order.
                    foreach (SalaryElementItemVO salaryElementItem in salaryCalcEmployee.SalaryElementCalcEmployee.SalaryElement.SalaryElementItems.OrderBy(o => o.ElementKind).ToList())
                    {
                        if (salaryElementItem.ElementKind == SalaryElementItemVO.ElementKinds.Allowance
                            && salaryElementItem.Element.SalaryElementKind == HRDictionaryVO.SalaryElementKinds.BasicSaraly)
                        {
                            salaryCalculation.EntryVoucher.VoucherItems = CreateSalaryVoucherItems(salaryCalculation.EntryVoucher.VoucherItems, salaryCalcEmployee, salaryElementItem, empTimeSheetPro);
                        }
                        else
                        {
                            salaryCalculation.EntryVoucher.VoucherItems = CreateSalaryVoucherItems(salaryCalculation.EntryVoucher.VoucherItems, salaryCalcEmployee, salaryElementItem, empTimeSheetPro);
                        }
                    }
                }

                // Once-off lines follow the element lines of the same employee.
                foreach (SalaryOnceOffItemVO salaryOnceOffItem in salaryCalcEmployee.SalaryOnceOffItems)
                {
                    salaryCalculation.EntryVoucher.VoucherItems = CreateSalaryVoucherItems(salaryCalculation.EntryVoucher.VoucherItems, salaryCalcEmployee, salaryOnceOffItem);
                }
            }
            salaryCalculation.EntryVoucher.IsCascadeSave = true;
            await voucherBE.PersistVoucher(salaryCalculation.EntryVoucher);
            // Persist runs validate again before the calculation is saved.
            return await Persist(salaryCalculation);
        }

        /// <summary>
        /// Adds two lines for a once-off item and returns the same list. An allowance debits the
        /// element's account, with the item's cost center and project, and credits the employee's
        /// accrued salary account; a deduction swaps the two sides. A kind other than these adds
        /// nothing. Each ItemOrder is the list count before the add, so lines are numbered 0, 1, 2
        /// in order.
        /// </summary>
        private IList<VoucherItemVO> CreateSalaryVoucherItems(IList<VoucherItemVO> voucherItems, SalaryCalcEmployeeVO salaryCalcEmployee, SalaryOnceOffItemVO salaryOnceOffItem)
        {
            string detail = $"Salary Calculation: {salaryCalcEmployee.Employee.Name} For: {salaryOnceOffItem.Element.Name} " +
                 $"Month: {salaryCalcEmployee.SalaryCalculation.SalaryMonth.ToString("MMMM", System.Globalization.CultureInfo.InvariantCulture)} / {salaryCalcEmployee.SalaryCalculation.SalaryMonth.Year}";

            // In right-to-left mode the detail text is replaced by its right-to-left language
            // version; the month name still comes from the invariant culture, so it stays in
            // English.
            if (AppBaseEntity.RightToLeft)
            {
                detail = $"إحتساب راتب: {salaryCalcEmployee.Employee.Name} لـ: {salaryOnceOffItem.Element.Name} " +
                     $"شهر: {salaryCalcEmployee.SalaryCalculation.SalaryMonth.ToString("MMMM", System.Globalization.CultureInfo.InvariantCulture)} / {salaryCalcEmployee.SalaryCalculation.SalaryMonth.Year}";
            }

            VoucherItemVO voucherItem = new VoucherItemVO();

            if (salaryOnceOffItem.SalaryOnceOff.Kind == SalaryOnceOffVO.Kinds.OnceOffAllowance)
            {
                voucherItem.Account = salaryOnceOffItem.Element.Account;
                voucherItem.InputDebit = salaryOnceOffItem.Amount;
                voucherItem.CostCenter = salaryOnceOffItem.CostCenter;
                voucherItem.Project = salaryOnceOffItem.Project;

                voucherItem.Reference = voucherItem.Note = detail;
                voucherItem.ItemOrder = voucherItems.Count;
                voucherItems.Add(voucherItem);

                voucherItem = new VoucherItemVO();
                voucherItem.Account = salaryCalcEmployee.Employee.AccruedSalaryAccount;
                voucherItem.CostCenter = salaryCalcEmployee.Employee.CostCenter;
                voucherItem.InputCredit = salaryOnceOffItem.Amount;
                voucherItem.Reference = voucherItem.Note = detail;
                voucherItem.ItemOrder = voucherItems.Count;
                voucherItems.Add(voucherItem);
            }
            else if (salaryOnceOffItem.SalaryOnceOff.Kind == SalaryOnceOffVO.Kinds.OnceOffDeduction)
            {
                voucherItem.Account = salaryCalcEmployee.Employee.AccruedSalaryAccount;
                voucherItem.CostCenter = salaryCalcEmployee.Employee.CostCenter;
                voucherItem.InputDebit = salaryOnceOffItem.Amount;
                voucherItem.Reference = voucherItem.Note = detail;
                voucherItem.ItemOrder = voucherItems.Count;
                voucherItems.Add(voucherItem);

                voucherItem = new VoucherItemVO();
                voucherItem.Account = salaryOnceOffItem.Element.Account;
                voucherItem.CostCenter = salaryOnceOffItem.CostCenter;
                voucherItem.Project = salaryOnceOffItem.Project;

                voucherItem.InputCredit = salaryOnceOffItem.Amount;
                voucherItem.Reference = voucherItem.Note = detail;
                voucherItem.ItemOrder = voucherItems.Count;
                voucherItems.Add(voucherItem);
            }
            return voucherItems;
        }

        /// <summary>
        /// Adds the voucher lines for one salary element item and returns the same list. The amount
        /// is the prorated one stored in SalaryCalculatedElementItems; Single throws when the item
        /// has no calculated entry or more than one. An allowance debits an expense side and
        /// credits accrued salary, a deduction does the reverse, and each side totals the same
        /// amount, so the lines added by a call balance.
        /// </summary>
        private IList<VoucherItemVO> CreateSalaryVoucherItems(IList<VoucherItemVO> voucherItems, SalaryCalcEmployeeVO salaryCalcEmployee, SalaryElementItemVO salaryElementItem, IList<Data.VO.HR.Attendance.EmployeeTimeSheetProject> employeeTimeSheetProjects)
        {
            VoucherItemVO voucherItem = new VoucherItemVO();
            string detail = $"Salary Calculation: {salaryCalcEmployee.Employee.Name} For: {salaryElementItem.Element.Name} " +
                 $"Month: {salaryCalcEmployee.SalaryCalculation.SalaryMonth.ToString("MMMM", System.Globalization.CultureInfo.InvariantCulture)} / {salaryCalcEmployee.SalaryCalculation.SalaryMonth.Year}";

            if (AppBaseEntity.RightToLeft)
            {
                detail = $"إحتساب راتب: {salaryCalcEmployee.Employee.Name} لـ: {salaryElementItem.Element.Name} " +
                     $"شهر: {salaryCalcEmployee.SalaryCalculation.SalaryMonth.ToString("MMMM", System.Globalization.CultureInfo.InvariantCulture)} / {salaryCalcEmployee.SalaryCalculation.SalaryMonth.Year}";
            }

            decimal amount = salaryCalcEmployee.SalaryCalculatedElementItems.Single(o => o.SalaryElementItem.Id == salaryElementItem.Id).Amount;
            AccountVO account = null;
            ProjectVO project = null;
            bool isDistributed = false;
            // daysInMonth is the calendar length of the salary month, not WorkingDays, so project
            // shares divide the prorated amount by calendar days.
            int daysInMonth = DateTime.DaysInMonth(salaryCalcEmployee.SalaryCalculation.SalaryMonth.Year, salaryCalcEmployee.SalaryCalculation.SalaryMonth.Month);
            
            // Project distribution applies only when the element is flagged DistributeByProject
            // and the employee has a default project. The default project's expense account then
            // replaces the element's account and must exist, or BEException is thrown; splitting
            // by timesheet also needs at least one timesheet row.
            if (salaryElementItem.Element.DistributeByProject == Data.VO.Commons.CommonVO.ToggleOption.Yes 
                && salaryCalcEmployee.Employee.DefaultProject != null)
            {
                if(employeeTimeSheetProjects != null && employeeTimeSheetProjects.Count > 0)
                {
                    isDistributed = true;
                }

                if (salaryCalcEmployee.Employee.DefaultProject.ProjectExpenses == null)
                {
                    throw new BEException("\n Employee :  " + salaryCalcEmployee.Employee.Name + " \n Project Expenses Acc is Null",
                                                BEException.MessageNumber.SelectAccount);
                }
                account = salaryCalcEmployee.Employee.DefaultProject.ProjectExpenses;
                project = salaryCalcEmployee.Employee.DefaultProject;
            }
            else
            {
                account = salaryElementItem.Element.Account;
            }
            if (salaryElementItem.ElementKind == SalaryElementItemVO.ElementKinds.Allowance)
            {
                // An allowance needs an account on its element, even when its debit goes to
                // project expense accounts.
                if (salaryElementItem.Element.Account == null)
                {
                    throw new BEException($"\n Element Name :  {salaryElementItem.Element.Name} \n Amount:  {decimal.Round(salaryElementItem.Amount, 2)}",
                                           BEException.MessageNumber.SelectAccount);
                }

                // Each timesheet row gets amount / daysInMonth times the ProjectDays of its
                // project, debited to that project's expense account, and the remainder goes to
                // the default project. Example: 3000 in a 30-day month with rows of 10 and 15 days
                // gives 1000 and 1500, then 500 to the default project's expense account. The
                // remainder line also takes up decimal rounding, so the debits add up to amount
                // exactly.
                if (isDistributed)
                {
                    decimal amnt = amount;
                    decimal totalAmt = 0;

                    foreach (Data.VO.HR.Attendance.EmployeeTimeSheetProject employeeTimeSheetProject in employeeTimeSheetProjects)
                    {

                        voucherItem.Account = employeeTimeSheetProject.Project.ProjectExpenses;
                        voucherItem.Project = employeeTimeSheetProject.Project;
                        amnt = ((amount / daysInMonth) * employeeTimeSheetProjects.Where(o => o.Project.Id == employeeTimeSheetProject.Project.Id).Sum(o => o.ProjectDays));
                        totalAmt += amnt;
                        voucherItem.InputDebit = amnt;
                        voucherItem.Reference = voucherItem.Note = detail;
                        voucherItem.ItemOrder = voucherItems.Count;
                        voucherItems.Add(voucherItem);
                        voucherItem = new VoucherItemVO();
                    }
                    voucherItem.Account = account;
                    voucherItem.Project = project;
                    voucherItem.InputDebit = amount - totalAmt;
                    voucherItem.Reference = voucherItem.Note = detail;
                    voucherItem.ItemOrder = voucherItems.Count;
                    voucherItems.Add(voucherItem);

                    voucherItem = new VoucherItemVO();
                }
                else
                {
                    voucherItem.Account = account;
                    voucherItem.Project = project;
                    voucherItem.InputDebit = amount;
                    voucherItem.Reference = voucherItem.Note = detail;
                    voucherItem.ItemOrder = voucherItems.Count;
                    voucherItems.Add(voucherItem);
                }


                voucherItem = new VoucherItemVO();
                // The credit side needs the employee's accrued salary account; without it
                // BEException is thrown after the debit lines are already in the list, and the
                // exception leaves createSalaryEntryVoucher before the voucher is persisted.
                if (salaryCalcEmployee.Employee.AccruedSalaryAccount == null)
                {
                    throw new BEException($"\n Element Name :  {salaryElementItem.Element.Name} \n Amount:  {decimal.Round(salaryElementItem.Amount, 2)}",
                                           BEException.MessageNumber.SelectAccount);
                }
                voucherItem.Account = salaryCalcEmployee.Employee.AccruedSalaryAccount;
                voucherItem.CostCenter = salaryCalcEmployee.Employee.CostCenter;
                voucherItem.InputCredit = amount;
                voucherItem.Reference = voucherItem.Note = detail;
                voucherItem.ItemOrder = voucherItems.Count;
                voucherItems.Add(voucherItem);
            }
            else if (salaryElementItem.ElementKind == SalaryElementItemVO.ElementKinds.Deduction)
            {
                // A deduction debits the employee's accrued salary for the full amount and splits
                // the credit the way an allowance splits its debit. Example: 300 over a 30-day
                // month with 10 timesheet days gives a credit of 100 to that project and a
                // remainder of 200.
                voucherItem.Account = salaryCalcEmployee.Employee.AccruedSalaryAccount;
                voucherItem.InputDebit = amount;
                voucherItem.CostCenter = salaryCalcEmployee.Employee.CostCenter;
                voucherItem.Reference = voucherItem.Note = detail;
                voucherItem.ItemOrder = voucherItems.Count;
                voucherItems.Add(voucherItem);

                voucherItem = new VoucherItemVO();

                if (isDistributed)
                {
                    decimal amnt = amount;
                    decimal totalAmt = 0;
                    foreach (Data.VO.HR.Attendance.EmployeeTimeSheetProject employeeTimeSheetProject in employeeTimeSheetProjects)
                    {
                        voucherItem.Project = employeeTimeSheetProject.Project;
                        voucherItem.Account = employeeTimeSheetProject.Project.ProjectExpenses;

                        amnt = ((amount / daysInMonth) * employeeTimeSheetProjects.Where(o => o.Project.Id == employeeTimeSheetProject.Project.Id).Sum(o => o.ProjectDays)); ;
                        voucherItem.InputCredit = amnt;
                        totalAmt += amnt;

                        voucherItem.Reference = voucherItem.Note = detail;
                        voucherItem.ItemOrder = voucherItems.Count;
                        voucherItems.Add(voucherItem);
                        voucherItem = new VoucherItemVO();
                    }
                    voucherItem.Account = account;
                    voucherItem.Project = project;
                    voucherItem.InputCredit = amount - totalAmt;
                    voucherItem.Reference = voucherItem.Note = detail;
                    voucherItem.ItemOrder = voucherItems.Count;
                    voucherItems.Add(voucherItem);

                    voucherItem = new VoucherItemVO();
                }
                else
                {
                    voucherItem.Account = account;
                    voucherItem.Project = project;
                    voucherItem.InputCredit = amount;
                    voucherItem.Reference = voucherItem.Note = detail;
                    voucherItem.ItemOrder = voucherItems.Count;
                    voucherItems.Add(voucherItem);
                }
            }
            return voucherItems;
        }

        /// <summary>
        /// Deletes a calculation and releases what it used. Its voucher is first passed to
        /// VoucherBE.RemoveToRecycle. Each row's links to its salary element are cleared, and its
        /// once-off items for the same employee are unlinked and marked uncalculated, so
        /// CalculateSalary, which picks only uncalculated items, can take them again. The merge
        /// stores these changes before DeleteAsync removes the calculation and its message is
        /// returned.
        /// </summary>
        public async Task<string> Delete(SalaryCalculationVO salaryCalculation)
        {
            if (salaryCalculation.EntryVoucher != null)
            {
                Accounts.VoucherBE voucherBE = new Accounts.VoucherBE();
                await voucherBE.RemoveToRecycle(salaryCalculation.EntryVoucher, true);
            }

            foreach (SalaryCalcEmployeeVO salaryCalcEmployee in salaryCalculation.SalaryCalcEmployees)
            {
                salaryCalcEmployee.SalaryElementCalcEmployee.SalaryElement = null;
                salaryCalcEmployee.SalaryElementCalcEmployee.SalaryCalcEmployee = null;

                foreach (SalaryOnceOffItemVO salayOnceOffItem in salaryCalcEmployee.SalaryOnceOffItems.Where(o => o.Employee != null && o.Employee.Id == salaryCalcEmployee.Employee.Id))
                {
                    salayOnceOffItem.SalaryCalcEmployee = null;
                    salayOnceOffItem.IsCalculated = false;
                }
            }
            await _dao.MergeAsync(salaryCalculation);
            return await _dao.DeleteAsync(salaryCalculation);
        }

        /// <summary>
        /// Replaces each row's Employee with the full record loaded by EmployeeDAO.GetEmployeeBy,
        /// one call for all ids. Only the first row for an employee is updated, and rows whose id
        /// the DAO does not return keep their old object. An empty list is returned as it is
        /// without a query; every row must have an Employee, or the Select throws.
        /// </summary>
        public async Task<IList<SalaryCalcEmployeeVO>> GetEmployeesFor(IList<SalaryCalcEmployeeVO> salaryCalcEmployeeList)
        {
            List<Guid> employeeIds = salaryCalcEmployeeList.Select(o => o.Employee.Id).ToList();
            if (employeeIds.Count == 0)
            {
                return salaryCalcEmployeeList;
            }

            foreach (var employee in await new EmployeeDAO().GetEmployeeBy(employeeIds))
            {
                var employeeCalc = salaryCalcEmployeeList.Where(o => o.Employee.Id == employee.Id).FirstOrDefault();
                if (employeeCalc != null)
                {
                    employeeCalc.Employee = employee;
                }
            }
            return salaryCalcEmployeeList;
        }
        /// <summary>
        /// Appends a blank row for the employee, creating the list when it is null. A null employee
        /// is ignored, and the same employee can be added more than once.
        /// </summary>
        public void AddEmployee(SalaryCalculationVO salaryCalculation, EmployeeVO employee)
        {
            if (employee == null)
                return;

            SalaryCalcEmployeeVO calcEmployee = new SalaryCalcEmployeeVO();
            calcEmployee.Employee = employee;
            if (salaryCalculation.SalaryCalcEmployees == null)
                salaryCalculation.SalaryCalcEmployees = new List<SalaryCalcEmployeeVO>();
            salaryCalculation.SalaryCalcEmployees.Add(calcEmployee);
        }
	}
}
