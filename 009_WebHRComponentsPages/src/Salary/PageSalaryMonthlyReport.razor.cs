/*
 * Monthly salary report page that shows report rows in a DevExpress pivot table. On initialization
 * it sets a default date range, loads the classification and department lists, then fetches the
 * report for that range. After the first render the toolbar filters are bound to the pivot grid.
 * The toolbar's Refresh button re-runs the query with the current Search values, and Export hands
 * over the rows already loaded.
 */
namespace WebHR.Components.Pages.Salary
{
    using FDM.HR.Salaray;
    using WebCommon.Extinctions;

    [Microsoft.AspNetCore.Components.Route("/HR/Salary/SalaryMonthly"), WebCommon.Services.Page.PageInfo(Data.VO.Online.WebMenuVO.PageRoutes.SalaryMonthly)]
    public partial class PageSalaryMonthlyReport : WebCommon.Base.PageBase
    {

        public PageSalaryMonthlyReport() : base()
        {
            this.FormID = "frmSalaryMonthlyReport";
        }


        #region Objects
        private DevExpress.Blazor.PivotTable.DxPivotTable? PivotGrid { get; set; }
        private FDM.HR.Salaray.SalaryCalculationFDM _fdm = new FDM.HR.Salaray.SalaryCalculationFDM();
        private FDM.HR.Salaray.SalaryCalculationFDM.Search Search = new FDM.HR.Salaray.SalaryCalculationFDM.Search();

        private IList<Data.VO.HR.Salary.SalaryMonthlyReportVO> SalaryMonthlyReportList { get; set; } = new List<Data.VO.HR.Salary.SalaryMonthlyReportVO>();
        private IList<Data.VO.Commons.ClassificationVO> ClassificationList { get; set; } = new List<Data.VO.Commons.ClassificationVO>();
        private IList<Data.VO.HR.HRDictionaryVO> DepartmentList { get; set; } = new List<Data.VO.HR.HRDictionaryVO>();
        #endregion Objects

        #region Methodss
        protected override async Task OnInitializedAsync()
        {
            try
            {
                await this.InitializeSearch();
                // If InitializeSearch throws, this search is skipped and the outer catch shows the
                // error.
                await this.dgSearch();
                this.StateHasChanged();
            }
            catch (Exception ex) { this.ShowException(ex, "Error"); }
        }


        private async Task InitializeSearch()
        {
            // From is today minus one month and To is the first of the current month; for example,
            // on 15 March the range is 15 February to 1 March.
            Search.From = DateTime.Now.Date.AddMonths(-1);
            Search.To = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            this.ClassificationList = await this._fdm.GetClassificationBy("", Data.VO.Commons.ClassificationVO.ClassificationTypes.Salary, Data.VO.Accounts.AccountVO.NodeTypes.Main);
            this.DepartmentList = await this._fdm.GetHRDictionaryDepartmentListBy(Data.VO.HR.HRDictionaryVO.EntityKinds.Department);
        }
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                // Runs only on the first render, so the pivot grid is bound to the filters once.
                this.ToolStripFilters.SetDataView(this, PivotGrid);
            };
        }


        private async Task dgSearch()
        {
            try
            {
                // On failure the error is shown and the previously loaded list stays in place.
                this.SalaryMonthlyReportList = await this._fdm.GetSalaryMonthlyReport(Search).ShowLoading(JS);
            }
            catch (Exception ex) { this.ShowException(ex, "Error"); }
        }


        protected async Task ToolStrip_ButtonClick(WebControls.Controls.ToolStrip.ToolStripButtonClickEventArgs e)
        {

            switch (e.ButtonType)
            {
                case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Refresh:
                    await dgSearch();
                    break;
                case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Export:
                    // Export does not re-query, so the data source is whatever the last search
                    // returned. Button types other than Refresh and Export are ignored.
                    e.DataSource = this.SalaryMonthlyReportList;
                    break;
            }
        }
        #endregion Methodss

    }
}
