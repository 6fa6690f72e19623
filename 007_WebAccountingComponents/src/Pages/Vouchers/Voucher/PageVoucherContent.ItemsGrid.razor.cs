/*
 * Backs the voucher items grid of the voucher content page. The grid binds to VoucherItemList,
 * edits land on the voucher item objects themselves, deletes take the item out of
 * Voucher.VoucherItems, and the account cell's button opens a selection dialog whose result is
 * written into the row. Voucher must be set before the grid renders, because the list property and
 * the account selection read it without a null check.
 */
using Data;
using Data.CommonMethods;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Construction;
using DevExpress.Blazor;
using FDM.Accounts;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections;
using System.ComponentModel.DataAnnotations;
using WebCommon.Base;
using WebCommon.Controls.Grid;
using WebCommon.Extinctions;
using WebControls.Controls.Grid;
using WebControls.Services;

namespace WebAccounting.Components.Pages.Vouchers.Voucher
{
    public partial class PageVoucherContent
    {
        #region Parameters
        [Parameter] public PageBase Page { get; set; }
        [Parameter] public VoucherVO Voucher { get; set; }

        /// <summary>
        /// Contains object list of this voucher
        ///     0: CostCenterVOList
        ///     3: ProjectVOList
        /// </summary>
        [Parameter] public ArrayList VoucherObjectList { get; set; }
        #endregion

        public bool IgnoreAddingEmptyRecords;
        public DxGrid VoucherItemsGrid { get; set; }

        #region Fields
        /// <summary>
        /// With Voucher null these give false, true and true. A receipt hides the debit column, a
        /// payment hides the credit column, and any other kind shows both.
        /// </summary>
        private bool IsEntryVoucher => Voucher?.VoucherKind == VoucherVO.VoucherKinds.EntryVoucher;
        private bool ShowDebit => Voucher?.VoucherKind != VoucherVO.VoucherKinds.Receipt;
        private bool ShowCredit => Voucher?.VoucherKind != VoucherVO.VoucherKinds.Payment;
        #endregion
        #region Properties
        private IList<VoucherItemVO> VoucherItemList
        {
            get
            {
                // Unless the flag is set, the list comes from AddEmptyIfAny with a predicate that
                // matches items with no account. Otherwise the voucher's own list is returned as
                // it stands.
                if (!IgnoreAddingEmptyRecords)
                {
                    return Voucher.VoucherItems.AddEmptyIfAny(x => x.Account == null);
                }
                else
                {
                    return Voucher.VoucherItems;
                }
            }
        }
        #endregion

        #region GridFunctions
        /// <summary>
        /// The edit model is the row object itself, so grid edits change the voucher item directly
        /// rather than a copy.
        /// </summary>
        private void ItemsGrid_CustomizeEditModel(GridCustomizeEditModelEventArgs e) => e.EditModel = e.DataItem;

        private void ItemsGrid_EditModelSaving(GridEditModelSavingEventArgs e)
        {
            try
            {
                e.CopyChangesToDataItem();
                StateHasChanged();
            }
            catch (Exception ex)
            {
                Page.ShowException(ex, "Error");
            }
        }

        private Task ItemsGrid_DataItemDeleting(GridDataItemDeletingEventArgs e)
        {
            try
            {
                if (e.DataItem is VoucherItemVO voucherItem)
                {
                    // The null-conditional lets a voucher with no item list pass without error,
                    // and StateHasChanged then redraws the grid without the row.
                    Voucher.VoucherItems?.Remove(voucherItem);
                    StateHasChanged();
                }
            }
            catch (Exception ex)
            {
                Page.ShowException(ex, "Error");
            }
            return Task.CompletedTask;
        }
        #endregion

        #region Events
        /// <summary>
        /// Shared by every account selection to apply a chosen customer or supplier to a row.
        /// </summary>
        FDM.Accounts.VoucherFDM _fdm = new VoucherFDM();
        /// <summary>
        /// Called from the button of the account cells' edit templates. The search kind follows the
        /// voucher kind: a payment uses CustomerSupplier, and every other kind uses Accounts.
        /// </summary>
        private async void SelectAccount(GridDataColumnCellEditTemplateContext context)
        {
            var rowModel = context.DataItem as VoucherItemVO;
            SearchKinds searchKind = SearchKinds.Accounts;
            switch (Voucher.VoucherKind)
            {
                case VoucherVO.VoucherKinds.Receipt:
                    searchKind = SearchKinds.Accounts;
                    break;
                case VoucherVO.VoucherKinds.Payment:
                    searchKind = SearchKinds.CustomerSupplier;
                    break;
            }

            AppBaseEntity objTemp = await Page.SelectionDialog.OpenSelectionAsync<AppBaseEntity>(searchKind, false);
            // A customer or supplier is applied through the voucher logic object, and the
            // voucher's invoice links are then cleared. An account is assigned to the row
            // directly, and any other result, null included, leaves the row unchanged.
            if (objTemp is CustomerSupplierVO customerSupplier)
            {
                var message = await _fdm.SetCustomerSupplier(rowModel, customerSupplier);
                Voucher.InvoiceVouchers.Clear();
            }
            else if (objTemp is AccountVO acountVOTemp)
            {
                rowModel.Account = acountVOTemp;
            }
            // Refreshes the whole page rather than only this component.
            Page.PageStateHasChanged();
        }
        #endregion
    }
}
