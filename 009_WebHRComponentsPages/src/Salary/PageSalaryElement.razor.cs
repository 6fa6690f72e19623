/*
 * Edits one salary element record in a Blazor page: an employee, a basic salary and a grid of
 * allowance and deduction items, with their totals kept on the record. On start it loads the
 * record named by the route id through the SalaryElementFDM instance, or asks that instance for a
 * new one. The tool strip's buttons lead to save, delete and first, previous, next and last
 * navigation on the same instance. Handlers replace or change the single SalaryElement property
 * and then call StateHasChanged so the markup redraws. Item edits go through the DevExpress grid's
 * edit-model events, and those edits end in CalculateElementSummary so AllowanceSum and
 * DeductionSum follow the item list.
 */
using Data;
using Data.CommonMethods;
using Data.Localization;
using Data.VO.Commons;
using Data.VO.HR;
using Data.VO.HR.Salary;
using Data.VO.Online;
using static Data.VO.Online.WebMenuVO;
using DevExpress.Blazor;
using FDM.HR.Salaray;

using Microsoft.AspNetCore.Components;

using System.Collections.Generic;
using System.Threading.Tasks;

using WebCommon.Base;
using WebCommon.Controls;
using WebCommon.Services.Page;
using WebControls.Controls.ToolStrip;
using WebControls.Services;

using static WebControls.Controls.ToolStrip.ToolStrip;

namespace WebHR.Components.Pages.Salary;

[PageInfo(PageRoutes.SalaryElement)]
public partial class PageSalaryElement : PageBase
{
    #region Init
    public PageSalaryElement()
    {
        // Set in the constructor so FormID is already assigned before any lifecycle method runs.
        FormID = "frmSalaryElement";
    }

    protected override async Task OnInitializedAsync()
    {
        // Failures from loading are shown through ShowException instead of escaping the
        // component's initialisation.
        try
        {
            await LoadAllowanceDeductionList();
            await BeginEdit();
        }
        catch (Exception exc)
        {
            ShowException(exc, "Error");
        }
    }

    #endregion

    #region Properities
    /// <summary>
    /// Grid items can be changed only while the loaded element is active; AddItem and DeleteItem
    /// check this first.
    /// </summary>
    private bool CanEdit
    {
        get
        {
            return SalaryElement.IsActive;
        }
    }

    private SalaryElementVO SalaryElement { get; set; } = new();
    /// <summary>
    /// The one data-access instance used for every load, save, delete, navigation and formula call
    /// on this page.
    /// </summary>
    private SalaryElementFDM _fdm = new SalaryElementFDM();
    /// <summary>
    /// Never assigned in this code, so it comes from the markup's component reference; AddItem and
    /// DeleteItem call into it.
    /// </summary>
    private DxGrid GridItems;

    #endregion

    #region Load

    private IList<HRDictionaryVO> AllowanceDeductionList { get; set; } = [];
    private async Task LoadAllowanceDeductionList()
    {
    }

    #endregion

    #region Actions

    private async Task BeginEdit()
    {
        try
        {
            // A non-empty Guid from the route loads that record and computes its totals; a missing
            // or empty id asks for a fresh element instead, whose totals stay as returned.
            if (GetEntityId() is Guid id && id != Guid.Empty)
            {
                SalaryElement = await _fdm.GetBy(id);

                CalculateElementSummary();
            }
            else
            {
                SalaryElement = await _fdm.GetNewSalaryElement();
            }

            StateHasChanged();

            // Remove and Save are shown only for an active element, the same test CanEdit uses, so
            // an inactive element can't be saved or removed from the toolbar.
            if (!SalaryElement.IsActive)
            {
                ToolStripCard[ToolStripButtonType.Remove].Hide();
                ToolStripCard[ToolStripButtonType.Save].Hide();
            }
            else
            {
                ToolStripCard[ToolStripButtonType.Remove].Show();
                ToolStripCard[ToolStripButtonType.Save].Show();
            }
        }
        catch (Exception exc)
        {
            ShowException(exc, "Error");
        }

    }

    private async Task ToolStrip_ButtonClick(ToolStripButtonClickEventArgs e)
    {
        try
        {
            // Save and Remove act on the current element, New only hands the current element to
            // the tool strip through e.DataSource, the four navigate buttons move between records,
            // and Print, Export, Import and History do nothing here.
            switch (e.ButtonType)
            {
                case ToolStripButtonType.Save:
                    await Save();
                    break;
                case ToolStripButtonType.Remove:
                    await Delete();
                    break;
                case ToolStripButtonType.New:
                    e.DataSource = SalaryElement;
                    break;
                case ToolStripButtonType.NavigateFirst:
                    await NavigateFirst();
                    break;
                case ToolStripButtonType.NavigatePrevious:
                    await NavigatePrevious();
                    break;
                case ToolStripButtonType.NavigateNext:
                    await NavigateNext();
                    break;
                case ToolStripButtonType.NavigateLast:
                    await NavigateLast();
                    break;
                case ToolStripButtonType.Print:
                case ToolStripButtonType.Export:
                case ToolStripButtonType.Import:
                case ToolStripButtonType.History:
                default:
                    break;
            }
        }
        catch (Exception exc)
        {
            ShowException(exc, "Error");
        }
    }

    private async Task Save()
    {
        try
        {
            // An element without an employee is never sent to Persist; the user gets the localized
            // prompt instead.
            if (SalaryElement.Employee == null)
            {
                ShowMessage(Resources.SelectEmployeeFirst);
                return;
            }
            // Whatever Persist returns is shown to the user as it is.
            string message = await _fdm.Persist(SalaryElement);

            ShowMessage(message);

            // BeginEdit reloads using the id in the route, not SalaryElement.Id, and resets the
            // toolbar buttons.
            if (SalaryElement.Id != Guid.Empty)
            {
                await BeginEdit();
            }
        }
        catch (Exception exc)
        {
            ShowException(exc, "Error");
        }
    }

    private async Task Delete()
    {
        try
        {
            // A null element or one without an id is ignored with no message.
            if (SalaryElement == null || SalaryElement.Id == Guid.Empty)
            {
                return;
            }

            string message = await _fdm.Delete(SalaryElement);

            ShowMessage(message);

            // After deleting, the page goes to its route with no id.
            NavigateTo(PageRoutes.SalaryElement);
        }
        catch (Exception exc)
        {
            ShowException(exc, "Error");
        }
    }

    private async Task New()
    {
        SalaryElement = await _fdm.GetNewSalaryElement();

        NavigateToNew(PageRoutes.SalaryElement);

        StateHasChanged();
    }

    private async Task NavigateFirst()
    {
        try
        {
            // A null result or one with an empty id leaves the current record in place; otherwise
            // the route is updated first, then the record is replaced and its totals recomputed
            // before redrawing.
            if (await _fdm.GetFirstSalaryElement() is SalaryElementVO result && result.Id != Guid.Empty)
            {
                NavigateTo(PageRoutes.SalaryElement, result.Id);

                SalaryElement = result;

                CalculateElementSummary();

                StateHasChanged();
            }
        }
        catch (Exception exc)
        {
            ShowException(exc, "Error");
        }
    }

    private async Task NavigatePrevious()
    {
        try
        {
            // A Number of 0 stops backward navigation; otherwise the Number is passed to the data
            // layer to find the neighbouring record.
            if (SalaryElement == null || SalaryElement.Number == 0)
            {
                return;
            }

            if (await _fdm.GetPreviousSalaryElement(SalaryElement.Number) is SalaryElementVO result && result.Id != Guid.Empty)
            {
                NavigateTo(PageRoutes.SalaryElement, result.Id);

                SalaryElement = result;

                CalculateElementSummary();

                StateHasChanged();
            }
        }
        catch (Exception exc)
        {
            ShowException(exc, "Error");
        }
    }

    private async Task NavigateNext()
    {
        try
        {
            // Unlike NavigatePrevious, a Number of 0 is not rejected here and is still passed to
            // GetNextSalaryElement.
            if (SalaryElement == null)
            {
                return;
            }

            if (await _fdm.GetNextSalaryElement(SalaryElement.Number) is SalaryElementVO result && result.Id != Guid.Empty)
            {
                NavigateTo(PageRoutes.SalaryElement, result.Id);

                SalaryElement = result;

                CalculateElementSummary();

                StateHasChanged();
            }
        }
        catch (Exception exc)
        {
            ShowException(exc, "Error");
        }
    }

    private async Task NavigateLast()
    {
        try
        {
            if (await _fdm.GetLastSalaryElement() is SalaryElementVO result && result.Id != Guid.Empty)
            {
                NavigateTo(PageRoutes.SalaryElement, result.Id);

                SalaryElement = result;

                CalculateElementSummary();

                StateHasChanged();
            }
        }
        catch (Exception exc)
        {
            ShowException(exc, "Error");
        }
    }

    #endregion

    #region Grid Item Functions

    private async Task AddItem()
    {
        try
        {
            // Inactive elements ignore the request without any message.
            if (!CanEdit)
            {
                return;
            }

            // The grid opens a new row; the item joins the list only when that row is saved.
            await GridItems.StartEditNewRowAsync();

            StateHasChanged();
        }
        catch (Exception exc)
        {
            ShowException(exc, "Error");
        }
    }

    private async Task DeleteItem()
    {
        try
        {
            // The same message is shown whether the element is inactive, the grid is missing or no
            // row is focused.
            if (!CanEdit || GridItems == null || GridItems.GetFocusedRowIndex() < 0)
            {
                ShowMessage("Please select an item to delete");
                return;
            }

            // The focused row's data item is removed from SalaryElementItems by reference, then
            // the totals are recomputed.
            if (GridItems.GetDataItem(GridItems.GetFocusedRowIndex()) is SalaryElementItemVO item)
            {
                SalaryElement.SalaryElementItems.Remove(item);

                CalculateElementSummary();
                StateHasChanged();
            }
        }
        catch (Exception exc)
        {
            ShowException(exc, "Error");
        }
    }

    private void Grid_CustomizeEditModel(GridCustomizeEditModelEventArgs e)
    {
        // A new row edits a fresh item that already points back to this element, starting at zero
        // with a non-null Element; it joins the list only in Grid_EditModelSaving.
        if (e.IsNew)
        {
            e.EditModel = new SalaryElementItemVO
            {
                SalaryElement = SalaryElement,
                Amount = 0.0M,
                Element = new HRDictionaryVO()
            };
        }
        else
        {
            // An existing row edits the list's own item object, since the same reference is
            // assigned.
            e.EditModel = e.DataItem;
        }
    }

    private async Task Grid_EditModelSaving(GridEditModelSavingEventArgs e)
    {
        try
        {
            var saveItem = (SalaryElementItemVO)e.EditModel;

            // New rows are appended here, and edited rows copy their changes onto the data item;
            // either way the totals are recomputed afterwards.
            if (e.IsNew)
            {
                SalaryElement.SalaryElementItems.Add(saveItem);
            }
            else
            {                
                e.CopyChangesToDataItem();
            }

            CalculateElementSummary();
        }
        catch (Exception exc)
        {
            ShowException(exc, "Error");
            // Setting Cancel after the error is shown stops the grid from completing the save.
            e.Cancel = true;
        }
    }

    #endregion

    #region Events

    private async Task Employee_Changed(EmployeeVO employee)
    {
        try
        {
            // A null employee leaves the element unchanged.
            if (employee == null)
            {
                return;
            }

            if (!await _fdm.HasAnyActiveSalaryElement(employee))
            {
                var message = Data.CommonMethods.OnlineUserSessionManager.CurrentOnlineUserSession.RightToLeft ? "يوجد بند راتب فعال لهذا الموظف" : "There is an active salary element for this employee";

                ShowWarning($"{message}: {employee.Name}");
                SalaryElement.Employee = null;
                StateHasChanged();

                // For a user of kind Employee the page waits three seconds after the warning, then
                // navigates to the route with no id.
                if (Data.CommonMethods.OnlineUserSessionManager.CurrentOnlineUser.UserKind == OnlineUserVO.OnlineUserKind.Employee)
                {
                    await Task.Delay(3000);
                    NavigateTo(PageRoutes.SalaryElement);
                }

                return;
            }

            // The chosen employee's BasicSalary is copied onto the element, and the percentage
            // items are recalculated from it, which also refreshes the totals.
            SalaryElement.Employee = employee;
            SalaryElement.BasicSaraly = employee.BasicSalary;
            CalculateElements();
            StateHasChanged();
        }
        catch (Exception exc)
        {
            ShowException(exc, "Error");
        }
    }

    #endregion

    #region Calculation

    private void CalculateElements()
    {
        // Without an employee nothing is recalculated and the totals are not refreshed either.
        if (SalaryElement.Employee is null)
        {
            return;
        }

        foreach (var item in SalaryElement.SalaryElementItems)
        {
            // Only Percentage items are recomputed: the element's Amount as text and the
            // employee's BasicSalary go to FormulaCalculation, and the result replaces the item's
            // Amount, while other kinds keep their entered amount.
            if (item.Element is not null && item.Element.AmountKind == HRDictionaryVO.AmountKinds.Percentage)
            {
                item.Amount = Convert.ToDecimal(_fdm.FormulaCalculation(item.Element.Amount.ToString(), SalaryElement.Employee.BasicSalary));
            }
        }

        CalculateElementSummary();
    }

    private void CalculateElementSummary()
    {
        // BasicSaraly follows the employee and falls back to 0 when none is set.
        SalaryElement.BasicSaraly = SalaryElement.Employee?.BasicSalary ?? 0.0M;

        // Example: items Allowance 500, Allowance 200 and Deduction 100 give AllowanceSum 700 and
        // DeductionSum 100; items of any other kind count in neither sum, and an empty list gives
        // 0 for both.
        SalaryElement.AllowanceSum = SalaryElement.SalaryElementItems.Where(x => x.ElementKind == SalaryElementItemVO.ElementKinds.Allowance).Sum(x => x.Amount);

        SalaryElement.DeductionSum = SalaryElement.SalaryElementItems.Where(x => x.ElementKind == SalaryElementItemVO.ElementKinds.Deduction).Sum(x => x.Amount);
    }

    #endregion
}
