/*
 * Lists cheque vouchers in a grid for the signed-in user and sends edits to the cheque page. On
 * initialization, beginEdit fills the shared Search criteria (user kind, a customer's own tenant,
 * a one-year date window), and dgSearch loads VoucherChequeList through the VoucherFDM instance.
 * After the first render the tool strip is bound to Grid. Tool strip clicks either re-run the
 * search, open the focused row for editing, or hand the loaded list to printing. Rows are colored
 * by cheque status in Grid_CustomizeElement.
 */
namespace WebAccounting.Components.Pages
{
    using System.Collections.Generic;
    using Data;
    using Data.CommonMethods;
    using Data.Localization;
    using Data.VO.Accounts;
    using Data.VO.Online;
    using DevExpress.Blazor;
    using FDM.Accounts;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Web;
    using WebCommon.Base;
    using WebCommon.Controls;
    using WebCommon.Extinctions;
    using WebCommon.Services.Page;
    using WebControls.Controls.Card;
    using WebControls.Controls.ToolStrip;
    using WebControls.Services;
    using static Data.VO.Online.WebMenuVO;
    using static WebControls.Controls.ToolStrip.ToolStrip;

    [PageInfo(PageRoutes.Cheque)]
    public partial class PageChequeList : PageBase
    {
        /// <summary>
        /// Component reference to the grid, assigned only once it has rendered, which is why Edit
        /// checks it for null before use.
        /// </summary>
        private DxGrid Grid { get; set; }

        /// <summary>
        /// Results of the last search, replaced whole on each search; it is also what the Print
        /// button receives as its data source.
        /// </summary>
        private IList<VoucherChequeVO> VoucherChequeList = [];

        private VoucherFDM _fdm = new VoucherFDM();
        /// <summary>
        /// Criteria kept across searches, so defaults set in beginEdit and the ToCode change in
        /// dgSearch stay in place for later searches.
        /// </summary>
        private VoucherFDM.Search Search = new VoucherFDM.Search();

        private bool MainSearchCardVisible = false;

        public PageChequeList() : base()
        {
            FormID = "frmChequesIndex";
        }

        protected override async Task OnInitializedAsync()
        {
            try
            {
                await beginEdit();
                await dgSearch();

                // Forces a re-render so the grid shows the list loaded by dgSearch.
                StateHasChanged();
            }
            catch (Exception ex)
            {
                await Task.Delay(50);

                ShowException(ex, "Error");
            }
        }

        protected override void OnAfterRender(bool firstRender)
        {
            if (firstRender)
            {
                // Done only on the first render, because by then Grid holds the rendered component
                // and the binding is needed just once.
                ToolStripFilters.SetDataView(this, Grid);

                // With Delete hidden, the click handler acts only on Search, Edit and Print.
                ToolStripFilters[ToolStripButtonType.Delete].Hide();
            }
        }

        private async Task beginEdit()
        {
            Search.UserKind = OnlineUserSessionManager.CurrentOnlineUser.UserKind;

            // Customers are limited to their own records by setting CustomerSupplier to their
            // tenant; other user kinds leave it unchanged.
            switch (OnlineUserSessionManager.CurrentOnlineUser.UserKind)
            {
                case OnlineUserVO.OnlineUserKind.Customer:
                    Search.CustomerSupplier = OnlineUserSessionManager.CurrentOnlineUser.Tenant;
                    break;
            }

            // From midnight a year back to the end of today, so a search run at any hour covers
            // all of today and the full year before it.
            Search.From = DateTime.Now.Date.AddYears(-1);
            Search.To = DateTime.Now.ToEndOfDay();
        }

        private async Task dgSearch()
        {
            try
            {
                // A ToCode of zero or less is treated as no upper bound, e.g. ToCode 0 becomes
                // int.MaxValue (2147483647).
                if (Search.ToCode <= 0)
                {
                    Search.ToCode = int.MaxValue;
                }

                VoucherChequeList = await _fdm.GetCheques(Search).ShowProcessing(this);

                Grid.AutoFitColumnWithRefresh(this);
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        private async void Grid_RowDoubleClick(GridRowClickEventArgs e)
        {
            await ToolStripFilters[ToolStripButtonType.Edit]?.PerformClick();
        }

        private void CardView_DetailsClick(VoucherChequeVO cheque)
        {
            // Unlike Edit, this path checks only that the Edit button exists and the user has
            // permission; it skips the status and deletion checks.
            if (cheque == null) return;

            var editButton = ToolStripFilters[ToolStripButtonType.Edit];
            if (editButton != null && editButton.HasPermission)
            {
                NavigateTo(PageRoutes.Cheque, cheque.Id);
            }
        }

        private async Task ToolStripButton_Click(ToolStripButtonClickEventArgs e)
        {
            switch (e.ButtonType)
            {
                case ToolStripButtonType.Search:
                    await dgSearch();
                    break;
                case ToolStripButtonType.Edit:
                    await Edit();
                    break;
                case ToolStripButtonType.Print:
                    // For Print the handler supplies the list on the event args instead of acting
                    // itself.
                    e.DataSource = VoucherChequeList;
                    break;
            }
        }

        private async Task Delete()
        {
            try
            {
                if (Grid == null || Grid.GetFocusedRowIndex() < 0)
                {
                    return;
                }

                if (Grid.GetDataItem(Grid.GetFocusedRowIndex()) is not VoucherChequeVO item)
                {
                    return;
                }

                item = await _fdm.GetChequeById(item.Id);

                string msg = await _fdm.DeleteVoucherCheque(item);

                ShowMessage(msg, "Confirmation");
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        private async Task Edit()
        {
            try
            {
                // Returns silently when no row is focused (index below zero) or the focused item
                // isn't a VoucherChequeVO.
                if (Grid == null || Grid.GetFocusedRowIndex() < 0)
                {
                    return;
                }

                if (Grid.GetDataItem(Grid.GetFocusedRowIndex()) is not VoucherChequeVO item)
                {
                    return;
                }

                // Reloads the cheque by Id so the checks below use current data rather than the
                // grid's copy.
                item = await _fdm.GetChequeById(item.Id);

                // Collected and Returned cheques are refused; throwing routes the message to the
                // catch below, which shows it.
                if (item.chequeStatus == VoucherChequeVO.ChequeStatuses.Collected ||
                    item.chequeStatus == VoucherChequeVO.ChequeStatuses.Returned)
                {
                    string msg;
                    // The message language follows AppBaseEntity.RightToLeft.
                    if (AppBaseEntity.RightToLeft)
                    {
                        msg = "لقد تم تحصيل هذا الشيك";
                    }
                    else
                    {
                        msg = "The cheque has been collected";
                    }

                    throw new Exception(msg);
                }

                // Also refused when the cheque itself or its parent voucher is deleted.
                if (item.IsDeleted || item.VoucherMain.IsDeleted)
                {
                    string msg;
                    if (AppBaseEntity.RightToLeft)
                    {
                        msg = "لا يمكن تحصيل الشيكات المحذوفه";
                    }
                    else
                    {
                        msg = "Deleted checks cannot be collected";
                    }

                    throw new Exception(msg);
                }

                // Only a cheque that passes both checks opens its page by Id.
                NavigateTo(PageRoutes.Cheque, item.Id);
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        private void Grid_CustomizeElement(GridCustomizeElementEventArgs e)
        {
            // Only data rows are styled; other grid elements keep their default classes.
            if (e.ElementType == GridElementType.DataRow)
            {
                if (Grid.GetDataItem(e.VisibleIndex) is VoucherChequeVO row)
                {
                    // Statuses not listed here get no extra class.
                    switch (row.chequeStatus)
                    {
                        case VoucherChequeVO.ChequeStatuses.Collected:
                            e.CssClass = "bg-success bg-opacity-25";
                            break;

                        case VoucherChequeVO.ChequeStatuses.Delivered:
                            e.CssClass = "bg-info bg-opacity-25";
                            break;

                        case VoucherChequeVO.ChequeStatuses.Ready:
                            e.CssClass = "bg-warning bg-opacity-25";
                            break;

                        case VoucherChequeVO.ChequeStatuses.Returned:
                            e.CssClass = "bg-danger bg-opacity-25";
                            break;

                        case VoucherChequeVO.ChequeStatuses.PartiallyCollected:
                            e.CssClass = "bg-warning bg-opacity-50";
                            break;
                    }

                    // Apply gradient for deleted or unposted vouchers
                    if (row.VoucherMain.IsDeleted || !row.VoucherMain.IsPost)
                    {
                        // This replaces any status class set above, so deleted or unposted rows
                        // show the gradient whatever their status.
                        e.CssClass = "deleted-gradient-row";
                    }
                }
            }
        }
    }
}
