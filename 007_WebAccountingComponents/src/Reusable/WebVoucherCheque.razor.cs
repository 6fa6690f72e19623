/*
 * Shows a voucher's cheques in a DevExpress grid, lets the user add, edit and delete them, and
 * keeps a running total. The grid binds to DisplayList, which holds the voucher's live cheques
 * followed by ten blank entry rows. A blank row joins Voucher.VoucherCheques only when it is saved
 * with a positive amount. Saving, deleting and refreshing each rerun CalcSum and RefreshDisplay,
 * and changes are reported to the parent through VoucherChanged. The parent can push data in with
 * RefreshData and ChequeBalancing, and calls FormClose to drop cheques whose amount is not
 * positive.
 */
using DevExpress.Blazor;
using Data;
using Data.CommonMethods;
using Data.VO.Accounts;
using Microsoft.AspNetCore.Components;
using Data.Localization;
using FDM.Accounts;
using static Data.VO.Accounts.VoucherVO;
using WebCommon.Services.Components;
using WebControls.Controls;
using Microsoft.JSInterop;
using WebControls.Services;

namespace WebAccounting.Components.Reusable;

public partial class WebVoucherCheque : ComponentBase
{
    [Inject]
    CommonUIComponentsService CommonUIComponentsService { get; set; }
    WebDxMessageBox MessageBox => CommonUIComponentsService.MessageBox;

    [Parameter]
    public VoucherVO Voucher { get; set; }
    [Parameter]
    public EventCallback<VoucherVO> VoucherChanged { get; set; }
    [Parameter]
    public bool ReadOnly { get; set; }
    [Parameter]
    public EventCallback<VoucherVO> OnBankSelected { get; set; }
    
    private IGrid Grid { get; set; }

    VoucherFDM _fdm = new VoucherFDM();
    IList<BankVO> BankList = new List<BankVO>();
    /// <summary>
    /// Rebuilt by RefreshDisplay: non-deleted cheques with a positive amount, then ten new blank
    /// rows.
    /// </summary>
    IList<VoucherChequeVO> DisplayList {get; set;} = new List<VoucherChequeVO>();
    /// <summary>
    /// Filled only from OnInitializedAsync, so the choices follow the voucher kind present at first
    /// render.
    /// </summary>
    IList<VoucherChequeVO.ChequeStatuses> _statusList = new List<VoucherChequeVO.ChequeStatuses>();
    string _amountSumText = "";

    protected override async Task OnInitializedAsync()
    {
        try
        {
            BankList = await _fdm.GetBankAll();
            RefreshStatusList();
            RefreshDisplay();
        }
        catch (Exception ex)
        {
            MessageBox.ShowException(ex, "Error");
        }
    }

    protected override void OnParametersSet()
    {
        try
        {
            RefreshDisplay();
        }
        catch (Exception ex)
        {
            MessageBox.ShowException(ex, "Error");
        }
    }
    
    // Public

    public void RefreshData(VoucherVO voucher)
    {
        Voucher = voucher;
        // On an unsaved receipt (empty Id), every cheque is reset to Ready.
        if (Voucher.VoucherKind == VoucherKinds.Receipt && Voucher.Id == Guid.Empty)
        {
            Voucher.VoucherCheques.Modify(o => o.chequeStatus = VoucherChequeVO.ChequeStatuses.Ready);
        }
        RefreshDisplay();
        CalcSum();
        StateHasChanged();
    }

    public void ChequeBalancing(VoucherVO voucher)
    {
        if(!voucher.VoucherProperty.BalancingEntryVoucher)
            return;
            
        // Only unsaved vouchers with at least one cheque. The first cheque takes the sum of credit
        // plus debit over all items; for example, items of credit 100 and debit 50 give 150.
        if (voucher.Id == Guid.Empty && voucher.VoucherCheques.Count > 0)
        {
            voucher.VoucherCheques[0].LocalAmount = voucher.VoucherItems.Sum(o => o.InputCredit + o.InputDebit);
            RefreshData(voucher);
        }
    }

    public void FormClose()
    {
        if (Voucher != null)
        {
            // Removes cheques whose amount is zero or negative. Soft-deleted cheques with a
            // positive amount stay in the list.
            Voucher.VoucherCheques = Voucher.VoucherCheques.Where(o => o.LocalAmount > 0).ToList();
        }
    }

    // Display

    private void RefreshDisplay()
    {
        if (Voucher == null) return;
        var temp = Voucher.VoucherCheques
            .Where(o => o.LocalAmount > 0 && o.IsDeleted == false).ToList();
        // Fresh blank rows are made on every refresh, so unsaved typing in them is discarded.
        var enList = Enumerable.Range(0, 10).Select(_ => CreateEmptyRow()).ToList();
        DisplayList = temp.Concat(enList).ToList();
    }

    private VoucherChequeVO CreateEmptyRow()
    {
        // Blank payment rows default to Collected. Receipt rows keep the type's default status.
        if (Voucher.VoucherKind == VoucherKinds.Payment)
        {
            return new VoucherChequeVO
            {
                chequeStatus = VoucherChequeVO.ChequeStatuses.Collected,
                VoucherMain = Voucher
            };        
        }
        
        return new VoucherChequeVO
        {
            VoucherMain = Voucher
        };
    }
    
    private void RefreshStatusList()
    {
        _statusList.Clear();
        if (Voucher == null) return;
        
        if (Voucher.VoucherKind == VoucherKinds.Receipt)
        {
            _statusList.Add(VoucherChequeVO.ChequeStatuses.Returned);
            _statusList.Add(VoucherChequeVO.ChequeStatuses.Ready);
        }
        else if (Voucher.VoucherKind == VoucherKinds.Payment)
        {
            _statusList.Add(VoucherChequeVO.ChequeStatuses.Collected);
        }
    }

    private void CalcSum()
    {
        // Soft-deleted cheques are left out of the sum but still get AmountPaid set when
        // Collected. For example, live cheques of 200 and 300 plus a deleted 100 give "Cheques
        // Total : 500".
        if (Voucher?.VoucherCheques == null) return;
        decimal sum = 0;
        foreach (var item in Voucher.VoucherCheques)
        {
            if (!item.IsDeleted) sum += item.LocalAmount;
            if (item.chequeStatus == VoucherChequeVO.ChequeStatuses.Collected)
                item.AmountPaid = item.LocalAmount;
        }
        _amountSumText = $"Cheques Total : {sum}";
    }

    // Grid events

    private void Grid_CustomizeEditModel(GridCustomizeEditModelEventArgs e)
    {
        if (!e.IsNew)
        {
            // Existing rows are edited through the row object itself rather than a copy.
            e.EditModel = (VoucherChequeVO)e.DataItem;
        }
    }

    private async Task Grid_EditModelSaving(GridEditModelSavingEventArgs e)
    {
        var edited = (VoucherChequeVO)e.EditModel;
        // A Collected cheque already linked to vouchers cannot be changed, so the save is
        // cancelled.
        if (edited.chequeStatus == VoucherChequeVO.ChequeStatuses.Collected && edited.Vouchers != null)
        {
            e.Cancel = true;
            return;
        }

        e.CopyChangesToDataItem();
        // A blank row becomes part of the voucher once it is saved with a positive amount and is
        // not already in the list.
        if (edited.LocalAmount > 0 && !Voucher.VoucherCheques.Contains(edited))
        {
            Voucher.VoucherCheques.Add(edited);
            await NotifyVoucherChanged();
        }
        // The first chosen bank that has an account fills the opposite account, but only if none
        // is set. OnBankSelected fires before VoucherChanged.
        if (edited.Bank?.Account != null && Voucher.OppositeAccount == null)
        {
            Voucher.OppositeAccount = edited.Bank.Account;
            await OnBankSelected.InvokeAsync(Voucher);
            await NotifyVoucherChanged();
        }
        CalcSum();
        // Rebuilding here shows the saved row among the cheques and gives a new set of blanks.
        RefreshDisplay();
    }

    private void OnRowClick(GridRowClickEventArgs e)
    {
    }

    private async Task OnDeleteCheque()
    {
        if (Grid == null || Grid.GetFocusedRowIndex() < 0) return;
        var obj = Grid.GetDataItem(Grid.GetFocusedRowIndex()) as VoucherChequeVO;
        // Blank rows (amount 0) are ignored.
        if (obj == null || obj.LocalAmount == 0) return;

        if (Voucher.VoucherKind == VoucherKinds.Receipt && 
            obj.chequeStatus == VoucherChequeVO.ChequeStatuses.Collected)
        {
            MessageBox.ShowException(new Exception("You can NOT delete PDC voucher and collected\n\nلا يمكن حذف الشيكات الاجلة المحصلة"), "Error");
            return;
        }

        // Soft delete: the cheque stays in the voucher, flagged, but leaves the grid and the
        // total.
        obj.IsDeleted = true;
        CalcSum();
        RefreshDisplay();
        await NotifyVoucherChanged();
    }

    private Task OnPrint()
    {
        return Task.CompletedTask;
    }

    private Task OnScheduleRecurring()
    {
        return Task.CompletedTask;
    }

    private async Task NotifyVoucherChanged()
    {
        // Raised only when the parent has bound VoucherChanged.
        if (VoucherChanged.HasDelegate)
            await VoucherChanged.InvokeAsync(Voucher);
    }
}
