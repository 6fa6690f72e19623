/*
 * Razor page code-behind that fetches follow-up records for a date range and shows them in a grid.
 * On initialization it sets the range from one month ago through the end of today and runs the
 * first fetch. After the first render it passes the grid to ToolStripFilters. The toolstrip's
 * Query button refetches using the shared Search object, which the sent-by-me toggle edits without
 * fetching, and Excel export receives the loaded list.
 */
using Data.CommonMethods;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using WebCommon.Extinctions;
using WebCommon.Services.Page;
using WebControls.Controls;
using WebControls.Controls.ToolStrip;
using DevExpress.Data;

namespace WebAccounting.Components.Pages.Reports
{
    [PageInfo(Data.VO.Online.WebMenuVO.PageRoutes.VoucherFollowup)]
    [Route("/Accounting/Reports/VoucherFollowup")]
    public partial class PageVoucherFollowup : WebCommon.Base.PageBase
    {
        DxGrid Grid;
        IList<Data.VO.Accounts.FollowupVO> FollowupList { get; set; } = new List<Data.VO.Accounts.FollowupVO>();
        private readonly FDM.Accounts.VoucherFollowupFDM _fdm = new FDM.Accounts.VoucherFollowupFDM();
        /// <summary>
        /// Criteria shared by the initial load, the Query button and the sent-by-me toggle, so
        /// edits persist until the next fetch.
        /// </summary>
        FDM.Accounts.VoucherFollowupFDM.Search Search = new FDM.Accounts.VoucherFollowupFDM.Search();
        bool MainSearchCardVisible = false;

        bool FilterBySentByCurrentUser = false;



        public PageVoucherFollowup()
        {
            FormID = "frmVoucherFollowupReport";
            PageName = "Voucher Followup";
        }

        protected override async Task OnInitializedAsync()
        {
            try
            {
                await InitializeSearch();
                await dgSearch(); // Load data initially
                StateHasChanged();
            }
            catch (Exception ex)
            {
                base.ShowException(ex);
            }
        }

        private async Task InitializeSearch()
        {
            // For example, at 10:00 on 15 March, From becomes 15 February at midnight; on 31
            // March, AddMonths clamps it to the last day of February.
            Search.From = DateTime.Now.Date.AddMonths(-1);
            Search.To = DateTime.Now.ToEndOfDay();

        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                // Runs once, not on every re-render.
                ToolStripFilters.SetDataView(this, Grid);
            }
        }

        private async Task dgSearch()
        {
            try
            {
                // Pass the current search criteria
                FollowupList = await _fdm.GetVoucherFollowupBy(Search).ShowProcessing(this, "Processing", "Please wait...");
                StateHasChanged();
            }
            catch (Exception ex)
            {
                base.ShowException(ex);
            }
            
        }


        protected async Task ToolStrip_ButtonClick(ToolStripButtonClickEventArgs e)
        {
            try
            {
                switch (e.ButtonType)
                {
                    case ToolStrip.ToolStripButtonType.Query:
                        await dgSearch();
                        break;

                    case ToolStrip.ToolStripButtonType.ExportToExcel:
                        // Exports the list from the last query, so criteria changed since then,
                        // such as the sent-by-me toggle, are not reflected until Query is clicked.
                        e.DataSource = FollowupList;
                        break;
                }
            }
            catch (Exception ex)
            {
                base.ShowException(ex);
            }
        }

        private async Task  HandleSentByMeChanged(bool value)
        {
            FilterBySentByCurrentUser = value;
            if (FilterBySentByCurrentUser)
            {
                // Set the Search.FromUser to the current user
                Search.FromUser = Data.CommonMethods.OnlineUserSessionManager.CurrentOnlineUser?.Management;
            }
            else
            {
                // Clear the filter
                Search.FromUser = null;
            }
            // Note: We don't re-run the search here automatically. 
            // The user must click the search button.
            StateHasChanged(); // Update the UI on the component
        }


        async Task Grid_RowDoubleClick(GridRowClickEventArgs e)
        {
            try
            {
                // GetDataItem returns an object; a row of another type makes the cast throw, which
                // the catch below reports.
                var row = (Data.VO.Accounts.FollowupVO)e.Grid.GetDataItem(e.VisibleIndex);
                if (row is not null)
                {
                    // When a row has both a voucher and an invoice, the voucher takes precedence.
                    if (row.Voucher is not null)
                    {
                        ShowMessage($"Navigate to Voucher: {row.Voucher.Code}");
                    }
                    else if (row.Invoice is not null)
                    {
                        ShowMessage($"Navigate to Invoice: {row.Invoice.Code}");
                    }

                }
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }
    }
}
