/*
 * Shows either a balance sheet or an income statement, depending on which of its two routes opened
 * it, as rows from `_fdm.GetBalanceSheet` in a DevExpress grid. On startup the route sets the
 * report type and start date, the search defaults and currency list are loaded, and the first
 * fetch runs. The shared `Search` object drives every fetch, the export parameters and the ledger
 * link. Toolstrip buttons re-fetch, export the loaded rows or open the ledger for the focused row,
 * and `Grid_CustomizeElement` styles rows by account node type and total flags.
 */
using Data;
using Data.CommonMethods;
using Data.Localization;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Online;
using DevExpress.Blazor;
using FDM;
using FDM.Accounts;
using WebCommon.Base;
using WebCommon.Extinctions;
using WebCommon.Services.Page;
using WebControls.Controls;
using WebControls.Controls.ToolStrip;
using WebControls.Extinctions;

namespace WebAccounting.Components.Pages.Reports;

[PageInfo(WebMenuVO.PageRoutes.BalanceSheet)]
[PageInfo(WebMenuVO.PageRoutes.IncomeStatement)]
public partial class PageBalanceSheet : PageBase
{
    private IList<TrialBalanceVO> BalanceSheetList = new List<TrialBalanceVO>();
    private IList<CurrencyVO>? CurrencyList;

    private TeacherFDM _fdm = new();
    private TeacherFDM.Search Search = new();

    private IList<EnumKeyValue> BalanceSheetTypesList = new List<EnumKeyValue>();
    private bool MainSearchCardVisible = true;

    private DxGrid Grid = null!;

    /// <summary>
    /// Any report type other than BalanceSheet gets the income statement title.
    /// </summary>
    private string PageTitle => Search.AccountTypeReport != BalanceSheetReportType.BalanceSheet
        ? Resources.IncomeStatement : Resources.BalanceSheet;

    public PageBalanceSheet()
    {
        FormID = "frmBalanceSheet";
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // Runs first because it sets `AccountTypeReport`, which `InitializeSearch` reads;
            // passing false stops it from fetching before a currency is chosen.
            ValidateMultipleRoutes();
            await InitializeSearch();
            await dgSearch();
        }
        catch (Exception ex)
        {
            ShowException(ex);
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // The `Grid` reference is only bound after the first render, so the toolstrip is
            // linked to it here.
            ToolStripFilters.SetDataView(this, Grid);
            StateHasChanged();
        }
    }

    private void ValidateMultipleRoutes()
    {
        var pageInfo = this.GetPageInfo();

        switch (pageInfo.PageRoute)
        {
            case WebMenuVO.PageRoutes.BalanceSheet:
                OnTypeChanged(BalanceSheetReportType.BalanceSheet, false);
                break;
            case WebMenuVO.PageRoutes.IncomeStatement:
                OnTypeChanged(BalanceSheetReportType.IncomeStatement, false);
                break;
            default:
                NavigateToErroPage($"Unsupported page route: {pageInfo.PageRoute}");
                // The throw reaches the catch in `OnInitializedAsync`, so `InitializeSearch` and
                // the first fetch are skipped for an unknown route.
                throw new InvalidOperationException($"Unsupported page route: {pageInfo.PageRoute}");
        }
    }

    private async Task InitializeSearch()
    {
        // The balance sheet keeps the fixed start date from `OnTypeChanged`; other types start one
        // year before today at midnight.
        if (Search.AccountTypeReport != BalanceSheetReportType.BalanceSheet)
            Search.From = DateTime.Now.Date.AddYears(-1);
        Search.To = DateTime.Now.ToEndOfDay();
        Search.ShowParent = true;

        Search.TreeLevel = 100;
        Search.ShowParent = true;

        BalanceSheetTypesList = GetBalanceSheetTypes();
        CurrencyList = await _fdm.GetCurrencies();
        // Requires at least one currency; the first one becomes the default.
        Search.Currency = CurrencyList[0];
        StateHasChanged();
    }

    private IList<EnumKeyValue> GetBalanceSheetTypes()
    {
        return new List<EnumKeyValue>
            {
                new EnumKeyValue(Resources.BalanceSheet, BalanceSheetReportType.BalanceSheet),
                new EnumKeyValue(Resources.IncomeStatement, BalanceSheetReportType.IncomeStatement)
            };
    }

    private async Task dgSearch()
    {
        try
        {
            BalanceSheetList = await _fdm
                .GetBalanceSheet(Search)
                .ShowProcessing(this);

            // For the income statement the last row is expected to be the net profit or loss line;
            // a blank `LocalName` there raises an error, which the catch below displays.
            if (BalanceSheetList.Count > 0
                && Search.AccountTypeReport == BalanceSheetReportType.IncomeStatement
                && string.IsNullOrEmpty(BalanceSheetList[^1].LocalName))
            {
                throw new Exception("Please identify account for Net Loss and Net Profit");
            }
            StateHasChanged();
        }
        catch (Exception ex)
        {
            ShowException(ex);
        }
    }

    /// <summary>
    /// The balance sheet reads from 1 January 2000 onward, giving cumulative balances; the income
    /// statement covers the year up to now. Any other value leaves `From` unchanged.
    /// </summary>
    private async Task OnTypeChanged(int accountTypeReport, bool search = true)
    {
        Search.AccountTypeReport = accountTypeReport;

        if (accountTypeReport == BalanceSheetReportType.BalanceSheet)
        {
            Search.From = new DateTime(2000, 1, 1);
        }
        else if (accountTypeReport == BalanceSheetReportType.IncomeStatement)
        {
            Search.From = DateTime.Now.AddYears(-1);
        }

        if (search)
            await dgSearch();
    }

    private async Task HandleDateChanged()
    {
        await dgSearch();
    }

    protected async Task ToolStrip_ButtonClick(ToolStripButtonClickEventArgs e)
    {
        switch (e.ButtonType)
        {
            case ToolStrip.ToolStripButtonType.Bind:
                await dgSearch();
                break;

            case ToolStrip.ToolStripButtonType.Export:
                SearchParameterVO.Instance.FromDate = Search.From;
                SearchParameterVO.Instance.ToDate = Search.To;
                // Finds the display label whose key matches the current report type, and
                // `e.DataSource` hands the loaded rows to the toolstrip export.
                SearchParameterVO.Instance.Type = BalanceSheetTypesList.FirstOrDefault(x => object.Equals(x.Key, Search.AccountTypeReport))!.Value;
                e.DataSource = BalanceSheetList;
                break;
            case ToolStrip.ToolStripButtonType.Ledger:
                OpenLedger();
                break;
        }
    }

    private void OpenLedger()
    {
        // A focused index below zero means no row is selected, so nothing opens.
        if (Grid.GetFocusedRowIndex() < 0)
            return;

        var model = Grid.GetDataItem(Grid.GetFocusedRowIndex()) as TrialBalanceVO;
        // Only Sub accounts open the ledger, using the current date range; with no branch
        // selected, `branchId` is passed as null.
        if (model!.NodeType == AccountVO.NodeTypes.Sub)
        {
            NavigationManager.NavigateToLedger(Search.From, Search.To, accountId: model.Id, branchId: Search.Branch?.Id);
        }
    }

    private async Task Grid_RowDoubleClick(GridRowClickEventArgs e)
    {
    }

    /// <summary>
    /// The checks run in order: a Main row with a real Id is an account heading. Total rows have an
    /// empty Id; at tree level 0 they are the net result, and deeper levels are subtotals.
    /// </summary>
    private void Grid_CustomizeElement(GridCustomizeElementEventArgs e)
    {
        if (e.ElementType == GridElementType.DataRow)
        {
            var row = (TrialBalanceVO)e.Grid.GetDataItem(e.VisibleIndex);

            if (row.NodeType == AccountVO.NodeTypes.Main && row.Id != Guid.Empty)
            {
                e.CssClass = "balance-sheet-main";
            }
            else if (row.IsBalanceSheetTotal && row.NodeType == AccountVO.NodeTypes.Main && row.Id == Guid.Empty && row.TreeLevel == 0)
            {
                // Example: in an income statement, a final level-0 total with Balance -500 is
                // styled as a net loss; the same row with +500 is styled as a net result.
                if (row.Balance < 0 && Search.AccountTypeReport == BalanceSheetReportType.IncomeStatement && e.VisibleIndex == BalanceSheetList.Count - 1)
                {
                    e.CssClass = "balance-sheet-net-loss";
                }
                else
                {
                    e.CssClass = "balance-sheet-net-result";
                }
            }
            else if (row.IsBalanceSheetTotal && row.NodeType == AccountVO.NodeTypes.Main && row.Id == Guid.Empty)
            {
                e.CssClass = "balance-sheet-total";
            }
        }
    }

}
