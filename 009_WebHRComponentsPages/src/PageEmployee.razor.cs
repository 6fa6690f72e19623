/*
 * Blazor code-behind for a page that edits one employee record, together with its salary elements,
 * once-off items, skills, documents and photo, and that saves, deletes or steps between employees
 * from a toolbar. OnInitializedAsync calls BeginEdit, which fetches the employee for the route id
 * or a blank new one, prepares defaults and loads classifications, then calls LoadGridsData to
 * fill the child lists. Every toolbar move to another employee assigns Employee, rewrites the
 * browser URL and runs BeginEdit again. Salary calculation history is loaded lazily, at most once
 * per BeginEdit, when the salary tab is opened, controlled by the _featchSalaryCalculation flag.
 * Skill and document removals only change the in-memory Employee lists.
 */
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WebCommon.Base;
using WebCommon.Extinctions;
using WebCommon.Services;
using WebCommon.Services.Page;
using WebControls.Services;
using Data;
using Data.CommonMethods;
using Data.Localization;
using Data.VO.Commons;
using Data.VO.HR;
using Data.VO.HR.HRCommon;
using Data.VO.Online;
using WebControls.Extinctions;
using FDM.HR;
using FDM.HR.Salaray;
using WebControls.Controls.ToolStrip;
using static WebControls.Controls.ToolStrip.ToolStrip;
using Data.VO.HR.Vacation;
using Data.VO.HR.Salary;
using Data.VO.Accounts;

namespace WebHR.Components.Pages
{

    [PageInfo(WebMenuVO.PageRoutes.Employee)]
    public partial class PageEmployee : PageBase
    {
        /// <summary>
        /// Index of the salary tab in TabControl that OnTabIndexChanged compares against; it must
        /// match that tab's position or the lazy salary load never runs.
        /// </summary>
        private const int TAB_INDEX_SALARY = 7;
        /// <summary>
        /// _fdm serves every employee load, save, delete and lookup on this page, while
        /// _salaryCalcFdm is used only for the salary calculation history.
        /// </summary>
        private readonly EmployeeFDM _fdm = new EmployeeFDM();
        private readonly SalaryCalculationFDM _salaryCalcFdm = new SalaryCalculationFDM();

        /// <summary>
        /// Holds the result text returned by Persist or Delete, which is then shown to the user.
        /// </summary>
        private string msg = "";
        private EmployeeVO Employee { get; set; }

        /// <summary>
        /// Component references bound to the page's controls; they can still be null before the
        /// first render, which is why BeginEdit checks TabControl.
        /// </summary>
        private DxTabs TabControl { get; set; }
        private DxGrid GridSalaryElement { get; set; }
        private DxGrid GridOnceOff { get; set; }
        private DxGrid GridVacationOrders { get; set; }
        private DxGrid GridSkills { get; set; }
        private DxGrid GridDocuments { get; set; }
        private DxGrid GridOnceOffCalculation { get; set; }
        private DxGrid GridSalaryCalculation { get; set; }

        /// <summary>
        /// Falls back to the literal "Employee" while no record is loaded or the record has no
        /// name.
        /// </summary>
        public string PageTitleText => Employee?.Name ?? "Employee";

        // Data for tabs
        private IList<ClassificationVO> ClassificationList;
        /// <summary>
        /// Starts as an empty list so the Clear in BeginEdit never runs on null.
        /// </summary>
        private IList<SalaryCalcEmployeeVO> salaryCalculationList = new List<SalaryCalcEmployeeVO>();
        /// <summary>
        /// True means the salary tab must be fetched on its next activation; BeginEdit sets it, and
        /// LoadTabSalary clears it before fetching.
        /// </summary>
        private bool _featchSalaryCalculation = false;

        // Calculated properties
        private decimal TotalAllowance
        {
            get
            {
                // Overtime allowances are excluded from this total, so they never reach NetSalary.
                if (Employee?.SalaryElements == null || Employee.SalaryElements.Count == 0)
                    return 0;

                return Employee.SalaryElements
                    .Where(o => o.ElementKind == SalaryElementItemVO.ElementKinds.Allowance && o.Element.SalaryElementKind != HRDictionaryVO.SalaryElementKinds.OverTime)
                    .Sum(o => o.Amount);
            }
        }

        /// <summary>
        /// Sums all deduction items regardless of element kind, and returns 0 when there are no
        /// salary elements.
        /// </summary>
        private decimal TotalDeduction
        {
            get
            {
                if (Employee?.SalaryElements == null || Employee.SalaryElements.Count == 0)
                    return 0;

                return Employee.SalaryElements
                    .Where(o => o.ElementKind == SalaryElementItemVO.ElementKinds.Deduction)
                    .Sum(o => o.Amount);
            }
        }

        /// <summary>
        /// Example: basic 1000, allowances 200 plus an overtime allowance of 50, deductions 30
        /// gives TotalAllowance 200, TotalDeduction 30 and NetSalary 1170.
        /// </summary>
        private decimal NetSalary => (Employee?.BasicSalary ?? 0) + TotalAllowance - TotalDeduction;

        public PageEmployee()
        {
            // Identifier this page passes to PageBase for the employee item form.
            FormID = "frmEmployeeItem";
        }

        protected override async Task OnInitializedAsync()
        {
            try
            {
                // The record loads before CheckPermission, which only hides toolbar buttons and
                // reads no employee data.
                await BeginEdit();
                CheckPermission();
                StateHasChanged();
            }
            catch (Exception ex)
            {
                await Task.Delay(50);
                ShowException(ex, "Error");
            }
        }

        private void CheckPermission()
        {
            // Users flagged as IsEmployee cannot save or delete; their New click is redirected
            // home in ToolStripButton_Click.
            if (IsEmployee)
            {
                ToolStripCard[ToolStripButtonType.Save].HasPermission = false;
                ToolStripCard[ToolStripButtonType.Delete].HasPermission = false;
            }
        }

        private async Task BeginEdit()
        {
            try
            {
                // A missing route id, a non-Guid id or Guid.Empty all fall to the new-employee
                // branch.
                if (Id != null && GetEntityId() is Guid entityId && entityId != Guid.Empty)
                {
                    Employee = await _fdm.GetEmployeeBy(entityId).ShowLoading(JS);
                }
                else
                {
                    Employee = await _fdm.GetNewEmployee(null).ShowLoading(JS);
                }

                // Each load returns the tabs to the first one, so the salary tab must be opened
                // again to trigger its fetch.
                if (TabControl != null)
                    TabControl.ActiveTabIndex = 0;

                // When no employee comes back, the flag, defaults and grids are left untouched.
                if (Employee == null)
                    return;

                // Reset salary calculation flag
                _featchSalaryCalculation = true;
                // Drops the previous employee's salary rows so they are not shown for this one
                // before the tab reloads.
                salaryCalculationList.Clear();

                // Initialize contact if null
                Employee.Contact ??= new ContactVO();
                
                // Load classifications
                ClassificationList = await _fdm.GetClassificationBy("", ClassificationVO.ClassificationTypes.EmployeeClassification, Data.VO.Accounts.AccountVO.NodeTypes.Sub);

                // Set default date if not set
                if (Employee.JoiningDate < new DateTime(1800, 9, 1))
                {
                    // Dates before 1 September 1800 count as unset; for example DateTime.MinValue
                    // becomes today's date.
                    Employee.JoiningDate = DateTime.Now.Date;
                }

                // Recalculate working days
                Employee.WorkingDays = _fdm.getWorkingDays_Words(Employee.JoiningDate, Employee.ServiceEndDate);

                // Runs last so the child lists are filled for the employee just prepared above.
                await LoadGridsData();
            }
            catch (Exception exp)
            {
                ShowException(exp, "Error");
            }
        }

        private async Task LoadGridsData()
        {
            try
            {
                // For a new employee (Id Guid.Empty) nothing is fetched and the lists below end up
                // empty.
                if (Employee?.Id != Guid.Empty)
                {
                    Employee.SalaryElements = await _fdm.GetSalaryElementByEmployee(Employee.Id);
                    Employee.SalaryOnceOffs = await _fdm.GetSalaryOnceOffByEmployee(Employee.Id);

                }

                // Initialize collections
                Employee.SalaryElements ??= new List<SalaryElementItemVO>();
                // Every child list is made non-null so the totals, grids and Remove calls can use
                // them without null checks.
                Employee.SalaryOnceOffs ??= new List<SalaryOnceOffItemVO>();
                Employee.VacationOrders ??= new List<VacationOrderVO>();
                Employee.Skills ??= new List<EmployeeSkillVO>();
                Employee.Documents ??= new List<DocumentVO>();
                Employee.OnceOffCalculationEmployees ??= new List<OnceOffCalculationEmployeeVO>();
            }
            catch (Exception exp)
            {
                ShowException(exp, "Error");
            }
        }

        private async Task EndEdit()
        {
            try
            {
                // Captured before Persist because the later branch must know whether the record
                // was new when the save started.
                bool isNew = Employee.Id == Guid.Empty;

                // A classification with an empty Id is dropped to null before saving.
                if (Employee.Classification?.Id == Guid.Empty)
                {
                    Employee.Classification = null;
                }

                msg = await _fdm.Persist(Employee).ShowLoading(JS);

                // Reloads the saved record from the store so the page shows the persisted state.
                if (Employee.Id != Guid.Empty)
                {
                    Employee = await _fdm.GetEmployeeBy(Employee.Id).ShowLoading(JS);
                }

                ShowMessage(msg, "Confirmation");

                // After creating a record, the URL is reset to the plain employee route and a
                // fresh edit starts through BeginEdit.
                if (isNew)
                {
                    await UpdateBrowserUrl(WebMenuVO.PageRoutes.Employee);
                    Employee = null;
                    await BeginEdit();
                }
            }
            catch (Exception exp)
            {
                ShowException(exp, "Error");
            }
        }

        /// <summary>
        /// Dispatches toolbar clicks; New for a non-employee user takes no action here, and any
        /// exception is reported instead of propagating.
        /// </summary>
        private async Task ToolStripButton_Click(ToolStripButtonClickEventArgs e)
        {
            try
            {
                switch (e.ButtonType)
                {
                    case ToolStripButtonType.New:
                        if (IsEmployee)
                        {
                            // Cancelling stops the toolbar's own New handling before the redirect
                            // home.
                            e.Cancel = true;
                            NavigateTo(WebMenuVO.PageRoutes.Home);
                            return;
                        }
                        break;
                    case ToolStripButtonType.Save:
                        await EndEdit();
                        break;
                    case ToolStripButtonType.Delete:
                        await DeleteEmployee();
                        break;
                    case ToolStripButtonType.Print:
                        // Hands the current Employee to the toolbar as the print data source.
                        e.DataSource = Employee;
                        break;
                    case ToolStripButtonType.PrevRow:
                        await NavigateEmployee(-1);
                        break;
                    case ToolStripButtonType.NextRow:
                        await NavigateEmployee(1);
                        break;
                    case ToolStripButtonType.FirstRow:
                        // The fetched record is assigned before UpdateBrowserUrl because the URL
                        // is built from Employee.Id; a null result leaves the page unchanged.
                        var firstEmployee = await _fdm.GetEmployeeFirst();
                        if (firstEmployee != null)
                        {
                            Employee = firstEmployee;
                            await UpdateBrowserUrl(WebMenuVO.PageRoutes.Employee, Employee.Id);
                            await BeginEdit();
                        }
                        break;
                    case ToolStripButtonType.LastRow:
                        var lastEmployee = await _fdm.GetEmployeeLast();
                        if (lastEmployee != null)
                        {
                            Employee = lastEmployee;
                            await UpdateBrowserUrl(WebMenuVO.PageRoutes.Employee, Employee.Id);
                            await BeginEdit();
                        }
                        break;
                }
            }
            catch (Exception exp)
            {
                ShowException(exp, "Error");
            }
        }

        /// <summary>
        /// Deletes only after the user confirms against the employee code, then leaves for the
        /// employee list without a forced reload.
        /// </summary>
        private async Task DeleteEmployee()
        {
            if (Employee == null) return;

            bool confirmed = await ShowDeleteConfirmation(Employee.Code, "Employee");
            if (confirmed)
            {

                msg = await _fdm.Delete(Employee).ShowLoading(JS);
                ShowMessage(msg, "Confirmation");
                NavigationManager.NavigateTo("/EmployeeList", false);
            }
        }

        private async Task NavigateEmployee(int direction)
        {
            // With no record or Number 0 the lookup starts at number 1; otherwise, for example,
            // Number 5 with direction -1 looks up 4.
            int nextNumber = 1;
            if (Employee != null && Employee.Number != 0)
            {
                nextNumber = Employee.Number + direction;
            }

            var employee = await _fdm.GetEmployeeByNumber(nextNumber);
            // If no employee has that number, the current record and URL stay as they are.
            if (employee != null)
            {
                Employee = employee;
                await UpdateBrowserUrl(WebMenuVO.PageRoutes.Employee, Employee.Id);
                await BeginEdit();
            }
        }

        /// <summary>
        /// Only opening the salary tab while a fetch is pending does anything; every other tab
        /// change is ignored.
        /// </summary>
        private async Task OnTabIndexChanged(int tabIndex)
        {
            // Load salary calculation when tab is activated
            if (tabIndex == TAB_INDEX_SALARY && _featchSalaryCalculation)
            {
                if (Employee?.Id != Guid.Empty)
                {
                    await LoadTabSalary();
                }
            }
        }
        
        private async Task LoadTabSalary()
        {
            try
            {
                // Cleared before the fetch, so a failed load is not retried until the next
                // BeginEdit.
                _featchSalaryCalculation = false;

                // The search window runs from 20 years before now to 10 years after now.
                var search = new SalaryCalculationFDM.Search
                {
                    From = DateTime.Now.AddYears(-20),
                    To = DateTime.Now.AddYears(10),
                    Employee = Employee
                };

                salaryCalculationList = await _salaryCalcFdm
                    .GetSalaryCalcEmployeeBy(search)
                    .ShowLoading(JS);

                // Re-renders because the list arrives after the tab event has already rendered.
                StateHasChanged();
            }
            catch (Exception exp)
            {
                ShowException(exp, "Error");
            }
        }

        #region Photo Handling

        private async Task OnPhotoChanged(InputFileChangeEventArgs e)
        {
            try
            {
                var file = e.File;
                if (file != null)
                {
                    // Files over 5 MB make the read throw; the catch shows the error and the photo
                    // stays unchanged.
                    using var stream = file.OpenReadStream(5 * 1024 * 1024); // 5MB max
                    using var ms = new System.IO.MemoryStream();
                    await stream.CopyToAsync(ms);
                    // The whole file replaces Employee.Contact.Photo in memory.
                    Employee.Contact.Photo = ms.ToArray();
                }
            }
            catch (Exception exp)
            {
                ShowException(exp, "Error");
            }
        }

        private string GetPhotoDataUrl()
        {
            if (Employee?.Contact?.Photo != null && Employee.Contact.Photo.Length > 0)
            {
                var base64 = Convert.ToBase64String(Employee.Contact.Photo);
                // The MIME type is always image/jpeg whatever format was uploaded; without a photo
                // the method returns null.
                return $"data:image/jpeg;base64,{base64}";
            }
            return null;
        }

        #endregion

        #region Skills Methods

        private async Task btnAddSkill_Click()
        {
            try
            {
                // Lets the user pick several HRDictionary entries, which AddEmployeeSkills then
                // adds to Employee.Skills.
                var selectedSkills = await SelectionDialog.OpenMultiSelectionAsync<HRDictionaryVO>(SearchKinds.HRDictionary);
                _fdm.AddEmployeeSkills(Employee, selectedSkills);
                StateHasChanged();
            }
            catch (Exception exp)
            {
                ShowException(exp, "Error");
            }
        }

        private async Task btnDeleteSkill_click()
        {
            // A negative focused index means no row is selected.
            if (GridSkills?.GetFocusedRowIndex() < 0)
                return;

            var skill = GridSkills.GetDataItem(GridSkills.GetFocusedRowIndex()) as EmployeeSkillVO;
            if (skill != null)
            {
                // Removes the skill from the in-memory list only.
                Employee.Skills.Remove(skill);
                StateHasChanged();
            }
        }

        #endregion

        #region Document Methods

        private async Task AddDocument()
        {
            try
            {
                // Opens a new document page for this employee through a NavigationManager
                // extension.
                NavigationManager.NavigateToNewDocument(Employee);
            }
            catch (Exception exp)
            {
                ShowException(exp, "Error");
            }
        }

        private async Task EditDocument()
        {
            try
            {
                // Any error while opening a document is swallowed silently.
                if (GridDocuments.GetFocusedRowIndex() >= 0)
                {
                    var document = GridDocuments.GetDataItem(GridDocuments.GetFocusedRowIndex()) as DocumentVO;
                    NavigateTo(WebMenuVO.PageRoutes.Document, document.Id);
                }
            }
            catch { }
        }

        private async Task DeleteDocument()
        {
            if (GridDocuments?.GetFocusedRowIndex() >= 0)
            {
                var document = GridDocuments.GetDataItem(GridDocuments.GetFocusedRowIndex()) as DocumentVO;
                // The confirmation label passed is the literal "code", not "Document".
                if (document != null && await ShowDeleteConfirmation(document.Code, "code"))
                {
                    Employee.Documents.Remove(document);
                    StateHasChanged();
                    ShowMessage($"Document '{document.Code}' has been removed successfully.", "Confirmation");
                }
            }
        }

        #endregion

        #region Grid Events

        private void Grid_EditModelSaving(GridEditModelSavingEventArgs e)
        {
            // Writes the grid's edit model back into the bound row object.
            e.CopyChangesToDataItem();
        }

        private void Grid_CustomizeEditModel(GridCustomizeEditModelEventArgs e)
        {
            // Existing rows are edited through the row object itself, cast to EmployeeSkillVO, so
            // this handler works only for skill grids.
            if (e.IsNew == false)
                e.EditModel = (EmployeeSkillVO)e.DataItem;
        }

        #endregion
    }
}
