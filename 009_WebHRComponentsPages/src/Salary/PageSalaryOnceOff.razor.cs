/*
 * Edits one once-off salary record and its item rows, for a kind taken from the route. On first
 * load it fills cost centers and projects, then fetches the record by id or creates a new one of
 * the route's kind. Only after that does it load the element, calculation and employee lists,
 * because those read the record's Kind. Toolbar buttons save, delete and move
 * first/previous/next/last within the current kind, swapping the record in place and rerunning
 * BeginEdit without a fetch. Grid and field handlers edit the rows in
 * SalaryOnceOff.SalaryOnceOffItems and recompute amounts through _fdm. Rows flagged IsCalculated
 * cannot be edited or deleted, and any such row makes a saved record read-only through CanEdit.
 */
using DevExpress.Blazor;
using Data;
using Data.Localization;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Construction;
using Data.VO.HR;
using Data.VO.HR.HRCommon;
using Data.VO.HR.Salary;
using static Data.VO.Online.WebMenuVO;
using FDM;
using FDM.HR.Salaray;
using Microsoft.AspNetCore.Components;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WebCommon;
using WebCommon.Base;
using WebCommon.Controls;
using WebCommon.Services;
using WebCommon.Services.Page;

namespace WebHR.Components.Pages.Salary;

[PageInfo(PageRoutes.SalaryOnceOff)]
[Route("/HR/Salary/SalaryOnceOff/{PageMode}/{Id}")]
public partial class PageSalaryOnceOff : PageBase
{
    /// <summary>
    /// The record being shown. Fetching, navigation and saving all work on this one instance, and
    /// the grid rows and CanEdit read it directly.
    /// </summary>
    SalaryOnceOffVO SalaryOnceOff = new SalaryOnceOffVO();
    SalaryOnceOffFDM _fdm = new();

    private IGrid ItemsGrid { get; set; }
    /// <summary>
    /// Stays null until PageMode parses, and keeps its previous value if a later PageMode fails to
    /// parse.
    /// </summary>
    public SalaryOnceOffVO.Kinds? Kind { get; set; }
    [Parameter] public new string PageMode
    {
        get { return base.PageMode; }
        set
        {
            base.PageMode = value;
            // The parse ignores case, so "onceoffdeduction" gives OnceOffDeduction. Enum.TryParse
            // also accepts a numeric string even when no member has that value.
            if (Enum.TryParse<SalaryOnceOffVO.Kinds>(value, true, out var kind))
            {
                Kind = kind;
            }
            else
            {
                // base.PageMode has already been set to the rejected value before the redirect.
                NavigateToErroPage("Invalid PageMode: " + value);
            }
        }
    }

    /// <summary>
    /// All five lists start empty so the view can bind before the loads finish. The loads replace
    /// them whole rather than filling them.
    /// </summary>
    IList<HRDictionaryVO> AvailableElements = new List<HRDictionaryVO>();
    IList<EmployeeVO> AvailableEmployees = new List<EmployeeVO>();
    IList<OnceOffCalculationSettingVO> AvailableCalculations = new List<OnceOffCalculationSettingVO>();
    IList<CostCenterVO> AvailableCostCenters = new List<CostCenterVO>();
    IList<ProjectVO> AvailableProjects = new List<ProjectVO>();

    public PageSalaryOnceOff() : base()
    {
        this.FormID = "frmSalaryOnceOffItem";
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // Lookups load first. LoadLookupData catches its own errors, so a lookup failure still
            // lets the record load; an exception from BeginEdit skips StateHasChanged.
            await LoadLookupData();
            await BeginEdit(fetchObject: true);
            StateHasChanged();
        }
        catch (Exception exc)
        {
            await Task.Delay(50);
            ShowException(exc, "Error");
        }
    }

    private async Task LoadLookupData()
    {
        try
        {
            var data = await _fdm.GetSalaryOnceOffObjects();
            // The result is read by position: index 0 holds cost centers and index 1 holds
            // projects. With fewer than two entries both lists stay empty, and an entry of the
            // wrong type becomes an empty list through the as cast.
            if (data != null && data.Count >= 2)
            {
                AvailableCostCenters = data[0] as IList<CostCenterVO> ?? new List<CostCenterVO>();
                AvailableProjects = data[1] as IList<ProjectVO> ?? new List<ProjectVO>();
            }
        }
        catch (Exception exp)
        {
            ShowException(exp, "Error");
        }
    }

    private async Task BeginEdit(bool fetchObject = false)
    {
        if (fetchObject)
        {
            var id = GetEntityId();
            // A missing or empty id means a new record.
            if (id.HasValue && id != Guid.Empty)
            {
                SalaryOnceOff = await _fdm.GetById(id.Value);
            }
            else
            {
                // The kind is parsed from the route, which the list page fills with its own kind.
                // If none is set, the enum's default value is used.
                var kind = Kind.GetValueOrDefault();
                SalaryOnceOff = await _fdm.GetNewSalaryOnceOff(kind);
            }
            // The lists depend on the fetched record's kind, so they load only after the record is
            // known. Navigation reloads them for the newly shown record.
            await LoadElementsByKind();
        }

        // Makes sure the item list exists, because CanEdit, Count and AddNewRow all use it.
        if (SalaryOnceOff.SalaryOnceOffItems == null)
        {
            SalaryOnceOff.SalaryOnceOffItems = new List<SalaryOnceOffItemVO>();
        }

        // A new record is always editable, so it always opens with one blank row.
        if (CanEdit && SalaryOnceOff.SalaryOnceOffItems.Count == 0)
        {
            AddNewRow();
        }

        // Divides calculated rows with a positive amount by all rows. For example, four rows with
        // two calculated rows above zero give ConvertNumberToPercentage(2, 4). The row count here
        // is never zero: an editable record got a blank row above, and a read-only one has at
        // least one calculated row.
        CalculatedPercentage = (double)_fdm.ConvertNumberToPercentage(SalaryOnceOff.SalaryOnceOffItems.Where(o => o.Amount > 0).Count(o => o.IsCalculated), SalaryOnceOff.SalaryOnceOffItems.Count);
    }

    private async Task LoadElementsByKind()
    {
        try
        {
            if (SalaryOnceOff.Kind == SalaryOnceOffVO.Kinds.OnceOffDeduction)
            {
                AvailableElements = await _fdm.Search<HRDictionaryVO>(SearchKinds.HRDictionary, "");
                AvailableCalculations = await _fdm.Search<OnceOffCalculationSettingVO>(SearchKinds.OnceOffCalculation, "");
            }
            else
            {
                AvailableElements = await _fdm.Search<HRDictionaryVO>(SearchKinds.HRDictionary, "");
                AvailableCalculations = await _fdm.Search<OnceOffCalculationSettingVO>(SearchKinds.OnceOffCalculation, "");
            }
            // The employee list loads the same way for every kind.
            AvailableEmployees = await _fdm.Search<EmployeeVO>(SearchKinds.Employee, "");
        }
        catch (Exception exp)
        {
            ShowException(exp, "Error");
        }
    }

    /// <summary>
    /// An exception from any button is shown, and the page keeps its current record.
    /// </summary>
    private async Task ToolStrip_ButtonClick(WebControls.Controls.ToolStrip.ToolStripButtonClickEventArgs e)
    {
        try
        {
            switch (e.ButtonType)
            {
                case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Save:
                    var result = await _fdm.Persist(SalaryOnceOff);
                    ShowMessage(result, "Confirmation");
                    // The URL is built from SalaryOnceOff.Id as it stands after Persist returns.
                    await UpdateBrowserUrl(PageRoutes.SalaryOnceOff, SalaryOnceOff.Id);
                    StateHasChanged();
                    break;

                case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Delete:
                    // A record that was never saved has an empty Id, so Delete does nothing for
                    // it.
                    if (SalaryOnceOff != null && SalaryOnceOff.Id != Guid.Empty)
                    {
                        var deleteResult = await _fdm.Delete(SalaryOnceOff);
                        ShowMessage(deleteResult, "Confirmation");
                        NavigationManager.NavigateTo("/HR/SalaryOnceOff");
                    }
                    break;

                case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.New:
                    NavigateToNew(PageRoutes.SalaryOnceOff);
                    break;

                case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.First:
                    // First and Last search only within the current record's kind. Prev and Next
                    // also key on its Number.
                    var firstOnceOff = await _fdm.GetFirstSalaryOnceOff(SalaryOnceOff.Kind);
                    await HandleNavigation(firstOnceOff);
                    break;

                case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Prev:
                    if (SalaryOnceOff != null)
                    {
                        var prevOnceOff = await _fdm.GetPreviousSalaryOnceOff(SalaryOnceOff.Number, SalaryOnceOff.Kind);
                        await HandleNavigation(prevOnceOff);
                    }
                    break;

                case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Next:
                    if (SalaryOnceOff != null)
                    {
                        var nextOnceOff = await _fdm.GetNextSalaryOnceOff(SalaryOnceOff.Number, SalaryOnceOff.Kind);
                        await HandleNavigation(nextOnceOff);
                    }
                    break;

                case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Last:
                    var lastOnceOff = await _fdm.GetLastSalaryOnceOff(SalaryOnceOff.Kind);
                    await HandleNavigation(lastOnceOff);
                    break;

                case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Print:
                    // Print only hands the current record to the toolstrip through the event args.
                    e.DataSource = SalaryOnceOff;
                    break;
            }
        }
        catch (Exception exp)
        {
            ShowException(exp, "Error");
        }
    }

    private async Task HandleNavigation(SalaryOnceOffVO onceOff)
    {
        // A null result or one with an empty Id leaves the page unchanged, for example when no
        // further record exists in that direction.
        if (onceOff != null && onceOff.Id != Guid.Empty)
        {
            SalaryOnceOff = onceOff;
            await UpdateBrowserUrl(PageRoutes.SalaryOnceOff, onceOff.Id);
            // The record is already loaded, so no fetch happens. The kind-dependent lists, the item
            // list, the blank row and the progress are refreshed.
            await LoadElementsByKind();
            await BeginEdit(fetchObject: false);
            StateHasChanged();
        }
    }

    /// <summary>
    /// Shows a not-implemented message and changes nothing.
    /// </summary>
    private async Task HandleExcelImport()
    {
        try
        {
            ShowMessage(Resources.FeatureNotImplemented, "Confirmation");
        }
        catch (Exception exception)
        {
            ShowException(exception, "Error");
        }
    }

    /// <summary>
    /// Does not check CanEdit itself; BeginEdit and AddNewRow_Click check it before calling. Each
    /// row gets its own Id and a link back to the parent record.
    /// </summary>
    private void AddNewRow()
    {
        if (SalaryOnceOff.SalaryOnceOffItems == null)
        {
            SalaryOnceOff.SalaryOnceOffItems = new List<SalaryOnceOffItemVO>();
        }

        SalaryOnceOff.SalaryOnceOffItems.Add(new SalaryOnceOffItemVO
        {
            Id = Guid.NewGuid(),
            SalaryOnceOff = SalaryOnceOff
        });
    }

    /// <summary>
    /// Set only in BeginEdit, so adding, deleting or recalculating rows does not update it until
    /// the next load or navigation.
    /// </summary>
    private double CalculatedPercentage { get; set; }

    async Task AddNewRow_Click()
    {
        if (!CanEdit) return;

        AddNewRow();
        StateHasChanged();
    }

    async Task DeleteRow_Click(SalaryOnceOffItemVO item)
    {
        if (item == null) return;

        // Calculated rows are refused here, the same as in the grid's delete and save paths.
        if (item.IsCalculated)
        {
            ShowMessage(Resources.CannotDeleteCalculatedItem, "Confirmation");
            return;
        }

        SalaryOnceOff.SalaryOnceOffItems.Remove(item);
        StateHasChanged();
    }

    async Task Grid_EditModelSaving(GridEditModelSavingEventArgs e)
    {
        try
        {
            // Both casts assume the grid is bound to SalaryOnceOffItemVO rows. DataItem is null
            // for a new row.
            var editModel = (SalaryOnceOffItemVO)e.EditModel;
            var rowModel = (SalaryOnceOffItemVO)e.DataItem;

            if (rowModel != null && rowModel.IsCalculated)
            {
                e.Cancel = true;
                ShowWarning(Resources.CannotEditCalculatedItem ?? "Cannot edit calculated items", "Warning");
                return;
            }

            // A new row gets an Id if it has none, is linked to the parent and is appended. An
            // existing row takes the changed values from the edit model instead.
            if (e.IsNew)
            {
                if (editModel.Id == Guid.Empty)
                {
                    editModel.Id = Guid.NewGuid();
                }
                editModel.SalaryOnceOff = SalaryOnceOff;
                SalaryOnceOff.SalaryOnceOffItems.Add(editModel);
            }
            else
            {
                e.CopyChangesToDataItem();
            }
            StateHasChanged();
        }
        catch (Exception exp)
        {
            ShowException(exp, "Error");
            // Cancelling keeps the grid editor open after a failure.
            e.Cancel = true;
        }
    }

    void Grid_CustomizeEditModel(GridCustomizeEditModelEventArgs e)
    {
        if (e.IsNew)
        {
            var item = (SalaryOnceOffItemVO)e.EditModel;
        }
        else
        {
            // An existing row edits the data item itself rather than a copy.
            e.EditModel = (SalaryOnceOffItemVO)e.DataItem;
        }
    }

    async Task Grid_DataItemDeleting(GridDataItemDeletingEventArgs e)
    {
        var item = (SalaryOnceOffItemVO)e.DataItem;
        if (item.IsCalculated)
        {
            e.Cancel = true;
            ShowMessage(Resources.CannotDeleteCalculatedItem ?? "Cannot delete calculated items", "Confirmation");
        }
        else
        {
            SalaryOnceOff.SalaryOnceOffItems.Remove(item);
            StateHasChanged();
        }
    }

    /// <summary>
    /// These async void handlers cannot be awaited by their caller, so each catches its own
    /// exceptions. A null selection clears the field but skips the recalculation.
    /// </summary>
    async void Element_Changed(SalaryOnceOffItemVO rowModel, HRDictionaryVO element)
    {
        try
        {
            rowModel.Element = element;
            if (element != null)
            {
                await RecalculateAmount(rowModel);
                StateHasChanged();
            }
        }
        catch (Exception exp)
        {
            ShowException(exp, "Error");
        }
    }

    async void Employee_Changed(SalaryOnceOffItemVO rowModel, EmployeeVO employee)
    {
        try
        {
            rowModel.Employee = employee;
            if (employee != null)
            {
                await RecalculateAmount(rowModel);
                StateHasChanged();
            }
        }
        catch (Exception exp)
        {
            ShowException(exp, "Error");
        }
    }

    async void Calculation_Changed(SalaryOnceOffItemVO rowModel, OnceOffCalculationSettingVO calculation)
    {
        try
        {
            rowModel.OnceOffCalculation = calculation;
            // The calculation is stored on the row even when the missing element stops the
            // recalculation.
            if (rowModel.Element == null)
            {
                ShowMessage("Please choose an Element first", "Confirmation");
                return;
            }
            if (calculation != null)
            {
                await RecalculateAmount(rowModel);
                StateHasChanged();
            }
        }
        catch (Exception exp)
        {
            ShowException(exp, "Error");
        }
    }

    async Task Quantity_Changed(SalaryOnceOffItemVO rowModel, decimal quantity)
    {
        try
        {
            rowModel.Quantity = quantity;
            // Uses only _fdm.AmountCalaculate, without the element and percentage rules that
            // RecalculateAmount applies.
            rowModel.Amount = await _fdm.AmountCalaculate(rowModel);
            StateHasChanged();
        }
        catch (Exception exp)
        {
            ShowException(exp, "Error");
        }
    }

    async Task CellAmount_ValueChanged(decimal amount, SalaryOnceOffItemVO rowModel)
    {
        try
        {
            // The typed amount is stored first so AmountCalaculate sees it. Its result then
            // replaces that value.
            rowModel.Amount = amount;
            rowModel.Amount = await _fdm.AmountCalaculate(rowModel);
            StateHasChanged();
        }
        catch (Exception exp)
        {
            ShowException(exp, "Error");
        }
    }

    /// <summary>
    /// Starts from the _fdm result, then may override it. A Percentage element with an employee
    /// uses the formula on the element's Amount text against BasicSalary. A Percentage element
    /// without an employee keeps the _fdm result. Any other element with no calculation setting
    /// takes the element's flat Amount, so an element of 100 gives 100. When a calculation setting
    /// is present, the _fdm result stands.
    /// </summary>
    async Task RecalculateAmount(SalaryOnceOffItemVO item)
    {
        try
        {
            if (item == null) return;

            SalaryOnceOff.OnceOffDate = SalaryOnceOff.OnceOffDate;
            item.Amount = await _fdm.AmountCalaculate(item);

            if (item.Element != null && item.Element.AmountKind == HRDictionaryVO.AmountKinds.Percentage)
            {
                if (item.Employee != null)
                {
                    item.Amount = Convert.ToDecimal(_fdm.FormulaCalculation(item.Element.Amount.ToString(), item.Employee.BasicSalary, false));
                }
            }
            else if (item.Element != null && item.OnceOffCalculation == null)
            {
                item.Amount = item.Element.Amount;
            }
        }
        catch (Exception exp)
        {
            ShowException(exp, "Error");
        }
    }

    /// <summary>
    /// A record with an empty Id is always editable; a saved record is editable only while none of
    /// its rows is calculated. The Id check comes first, so the item list is read only for saved
    /// records, and BeginEdit creates that list before this is used.
    /// </summary>
    private bool CanEdit => SalaryOnceOff.Id == Guid.Empty || !SalaryOnceOff.SalaryOnceOffItems.Any(x => x.IsCalculated);
}
