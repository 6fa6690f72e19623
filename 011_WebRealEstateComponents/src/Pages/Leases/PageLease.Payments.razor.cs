/*
 * Handles the lease's payment vouchers: adding a receipt voucher, editing or deleting the voucher
 * picked in the cash or cheque grid, and marking deleted voucher rows. A row click records in
 * VoucherGridFocused which grid was clicked, and edit and delete read it to choose whose focused
 * row supplies the voucher, then reset it to None. Adding can first offer to save the lease, loads
 * the tenant account and real-estate settings, and navigates to a new receipt voucher page.
 * Deleting moves the voucher to the recycle bin through _fdm and then refreshes the cheque count
 * and read-only values.
 */
using Data.VO.Online;
using DevExpress.Blazor;
using FDM.RealEstate;
using Microsoft.AspNetCore.Components;
using WebCommon.Base;
using Data.VO.RealEstate;
using WebCommon.Services.Page;
using Data.Localization;
using WebControls.Controls.ToolStrip;
using WebControls.Extinctions;
using System;
using Data.VO.Settings;
using Data.VO.Accounts;

namespace WebRealEstate.Components.Pages.Leases
{
    public partial class PageLease : PageBase
    {
        #region Methods

        private async Task AddPayment()
        {
            try
            {
                // A lease with an empty Id exits here at once, before any prompt is shown.
                if (Lease.Id == Guid.Empty)
                {
                    return;
                }

                // The save prompt only appears when the Save button has permission; answering No
                // does not stop the method, which still goes on to open the voucher page.
                if (ToolStripCard[WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Save].HasPermission)
                {
                    var result = await MessageBox.ShowWarningConfirmationAsync("The lease must be saved before a payment can be added. Would you like to save the lease now?",
                               "Save Confirmation", "Yes", "No");
                    if (result)
                        await ToolStripCard[WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Save].PerformClick();
                }

                // The unit supplies the cost center below, so a lease without one stops here.
                if (Lease.RealEstateUnit is null)
                {
                    return;
                }

                // Runs before navigation, which passes Lease.TenantAccount as the voucher account.
                await GetTenantAccount();

                CostCenterVO? costCenter = null;

                // The settings are kept in a field, so they are fetched from _fdm only on first
                // use and reused afterwards.
                if (realEstateSetting is null)
                {
                    realEstateSetting = await _fdm.GetRealEstateSetting();
                }

                // A cost center is passed only when settings calculate it per construction unit;
                // under any other setting null is passed.
                if (realEstateSetting.CostCenterCalculating == RealEstateSettingVO.CostCenterCalculatings.ConstructionUnit)
                {
                    costCenter = Lease.RealEstateUnit.CostCenter;
                }

                // No voucherId is given, so this opens a new receipt, prefilled with the tenant,
                // account, the lease as reference, the page title and the lease note.
                await NavigationManager.NavigateToVoucher(
                        Data.VO.Accounts.VoucherVO.VoucherKinds.Receipt,
                        voucherProperty: realEstateSetting.VoucherProperty,
                        customerSupplier: Lease.Tenant,
                        account: Lease.TenantAccount,
                        referenceVO: Lease,
                        costCenter: costCenter,
                        reference: GetPageTitle(),
                        note: Lease.Note);
            }
            catch (Exception ex)
            {
                // Failures, including those from the save click or navigation, are shown in an
                // error dialog instead of being thrown.
                ShowException(ex, title: "Error");
            }
        }

        /// <summary>
        /// Recomputes the cheque count from ChequeVouchers, reloads the read-only values and
        /// re-renders; it does nothing while Lease.Vouchers is null.
        /// </summary>
        private async Task paymentsRefresh()
        {

            if (Lease.Vouchers is null)
            {
                return;
            }
            Lease.PaymentChequeCount = ChequeVouchers.Count;

            await GetRealOnlyValues();
            StateHasChanged();
        }

        private async Task EditPayment()
        {
            try
            {
                // Exits only when neither grid has a focused row; a focused row in either grid is
                // enough to continue.
                if (VoucherCashGrid.GetFocusedRowIndex() < 0
                    && VoucherChequeGrid.GetFocusedRowIndex() < 0)
                {
                    return;
                }

                // The last clicked grid decides the source, not which grid has focus; a cheque row
                // maps to its VoucherMain. Example: after clicking a cheque row, that cheque's
                // main voucher is edited even if the cash grid also has a focused row.
                VoucherVO? voucher =
                   VoucherGridFocused switch
                   {
                       VoucherGridFocusedRow.VoucherCashGrid => VoucherCashGrid.GetDataItem(VoucherCashGrid.GetFocusedRowIndex()) as VoucherVO,
                       VoucherGridFocusedRow.VoucherChequeGrid => (VoucherChequeGrid.GetDataItem(VoucherChequeGrid.GetFocusedRowIndex()) as VoucherChequeVO).VoucherMain,
                       _ => null
                   };

                // Reset so the next edit or delete needs a fresh row click; with None the switch
                // yields null and the method returns.
                VoucherGridFocused = VoucherGridFocusedRow.None;
                if (voucher is null)
                {
                    return;
                }

                // Opens the existing voucher by its Id, keeping its kind and property, with the
                // lease as reference.
                await NavigationManager.NavigateToVoucher(
                        voucher.VoucherKind,
                        voucherId: voucher.Id,
                        voucherProperty: voucher.VoucherProperty,
                        referenceVO: Lease
                        );

            }
            catch (Exception ex)
            {
                ShowException(ex, title: "Error");
            }

        }

        private async Task DeletePayment()
        {
            try
            {
                if (VoucherCashGrid.GetFocusedRowIndex() < 0
                    && VoucherChequeGrid.GetFocusedRowIndex() < 0)
                {
                    return;
                }

                string message = string.Empty;

                VoucherVO? voucher =
                 VoucherGridFocused switch
                 {
                     VoucherGridFocusedRow.VoucherCashGrid => VoucherCashGrid.GetDataItem(VoucherCashGrid.GetFocusedRowIndex()) as VoucherVO,
                     VoucherGridFocusedRow.VoucherChequeGrid => (VoucherChequeGrid.GetDataItem(VoucherChequeGrid.GetFocusedRowIndex()) as VoucherChequeVO).VoucherMain,
                     _ => null
                 };

                VoucherGridFocused = VoucherGridFocusedRow.None;
                if (voucher is null)
                {
                    return;
                }

                // The user confirms by the voucher's code; cancelling leaves the voucher
                // untouched.
                var result = await MessageBox.OpenConfirmDeleteDialogAsync(voucher.Code.ToString(), "code");
                if (!result)
                {
                    return;
                }

                // The message returned by the recycle call is shown to the user, then the cheque
                // count and read-only values are refreshed.
                message = await _fdm.RemoveToRecycle(voucher);
                ShowMessage(message, "Confirmation");
                await paymentsRefresh();
            }
            catch (Exception ex)
            {

                ShowException(ex, title: "Error");
            }

        }

        #region Events

        private void VoucherCashGrid_FocusedRowChanged(GridFocusedRowChangedEventArgs e)
        { }

        /// <summary>
        /// Records which grid the click came from; a null grid or any other grid sets None, which
        /// makes edit and delete return early.
        /// </summary>
        private void VoucherGrid_RowClick(GridRowClickEventArgs e)
        {
            if (e.Grid is not null)
            {
                if (e.Grid == VoucherCashGrid)
                {
                    VoucherGridFocused = VoucherGridFocusedRow.VoucherCashGrid;
                }
                else if (e.Grid == VoucherChequeGrid)
                {
                    VoucherGridFocused = VoucherGridFocusedRow.VoucherChequeGrid;
                }
                else
                {
                    VoucherGridFocused = VoucherGridFocusedRow.None;
                }
            }
            else
            {
                VoucherGridFocused = VoucherGridFocusedRow.None;
            }

        }

        /// <summary>
        /// Only data rows are styled: a deleted voucher gets a red gradient class and any other
        /// voucher gets no class.
        /// </summary>
        private void VoucherGrid_CustomizeElement(GridCustomizeElementEventArgs e)
        {
            if (e.ElementType == GridElementType.DataRow)
            {
                if (e.Grid is not null)
                {

                    VoucherVO? voucherVO = null;

                    if (e.Grid == VoucherCashGrid)
                    {
                        voucherVO = VoucherCashGrid.GetDataItem(e.VisibleIndex) as VoucherVO;
                    }
                    else if (e.Grid == VoucherChequeGrid)
                    {
                        voucherVO = (VoucherChequeGrid.GetDataItem(e.VisibleIndex) as VoucherChequeVO).VoucherMain;
                    }

                    if (voucherVO is not null)
                    {
                        if (voucherVO.IsDeleted)
                        {
                            e.CssClass = "bg-danger bg-gradient";
                        }
                        else
                        {
                            e.CssClass = null;
                        }
                    }

                }

            }

        }

        #endregion

        /// <summary>
        /// Which voucher grid the last row click came from; None means no grid is chosen.
        /// </summary>
        public enum VoucherGridFocusedRow
        {
            None = 0,
            VoucherCashGrid = 1,
            VoucherChequeGrid = 2
        }

        #endregion
    }
}
