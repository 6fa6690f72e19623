/*
 * Event handlers for a voucher header: each writes the user's choice into the bound Voucher, then
 * asks the hosting Page to re-render, and any exception is shown through Page.ShowException.
 * Choosing a type sets the opposite and discount accounts from the voucher's property settings.
 * Choosing a beneficiary copies it and its name, and may have the FDM fill the first voucher item.
 */
using Data.CommonMethods;
using Data.VO.Accounts.Representative;
using Data.VO.Accounts;
using Data.VO.Commons;
using DevExpress.Blazor;
using FDM.Accounts;
using Microsoft.AspNetCore.Components;
using WebCommon.Base;
using WebControls.Controls;
using WebCommon.Controls;

namespace WebAccounting.Components.Pages.Vouchers.Voucher
{
    public partial class PageVoucherHeader
    {
        [Parameter] public VoucherFDM? FDM { get; set; }
        [Parameter] public PageBase Page { get; set; }
        [Parameter] public VoucherVO Voucher { get; set; }
        [Parameter] public IList<CurrencyVO> CurrencyList { get; set; }

        bool IsEntryVoucher => Voucher?.VoucherKind == VoucherVO.VoucherKinds.EntryVoucher;
        bool IsCurrencyLocal => Voucher?.Currency?.Type == CurrencyVO.Types.Local;

        bool CbTypeEnabled = true;
        void cbType_ValueChanged(VoucherVO.VoucherTypes type)
        {
            try
            {
                CbTypeEnabled = false;
                // The type itself is stored only while the voucher is unsaved (empty Id), but the
                // accounts below are still updated for saved vouchers.
                if (Voucher.Id == Guid.Empty)
                { Voucher.VoucherType = type; }

                // With no property settings, no account changes and no re-render is requested.
                if (Voucher.VoucherProperty == null) return;
                // Cheque and PDC replace the opposite account only when their matching account is
                // set; Cash copies AccountOpposite even when it is null.
                if (type == VoucherVO.VoucherTypes.Cheque && Voucher.VoucherProperty.AccountBank != null)
                { Voucher.OppositeAccount = Voucher.VoucherProperty.AccountBank; }
                else if (type == VoucherVO.VoucherTypes.PDC && Voucher.VoucherProperty.AccountPDC != null)
                { Voucher.OppositeAccount = Voucher.VoucherProperty.AccountPDC; }
                else if (type == VoucherVO.VoucherTypes.Cash)
                { Voucher.OppositeAccount = Voucher.VoucherProperty.AccountOpposite; }

                Voucher.DiscountAccount = Voucher.VoucherProperty.AccountDiscount;

                Page.PageStateHasChanged();
            }
            catch (Exception ex) { Page.ShowException(ex, "Error"); }
        }
        async Task StbBeneficiary_ModelChanged(Data.AppBaseEntity appBaseEntity)
        {
            try
            {
                Voucher.Beneficiary = appBaseEntity as CustomerSupplierVO;
                // A selection that is not a CustomerSupplierVO leaves Beneficiary null and returns
                // before the name or items change.
                if (Voucher.Beneficiary == null) return;
                Voucher.BeneficiaryName = Voucher.Beneficiary.Name;

                // Only a first item with no account is filled, so an account already chosen there
                // is kept.
                if (Voucher.VoucherItems[0].Account == null)
                { var result = await FDM.SetCustomerSupplier(Voucher.VoucherItems[0], Voucher.Beneficiary); }

                Page.PageStateHasChanged();
            }
            catch (Exception ex) { Page.ShowException(ex, "Error"); }
        }
    }
}
