/*
 * Declares two Blazor parameters, a PageBase and a VoucherVO, which the parent component supplies
 * when rendering.
 */
using Data.VO.Accounts;
using Microsoft.AspNetCore.Components;
using WebCommon.Base;

namespace WebAccounting.Components.Pages.Vouchers.Voucher;

public partial class PageVoucherFooter
{
    [Parameter]
    public PageBase Page { get; set; }

    [Parameter]
    public VoucherVO Voucher { get; set; }
}
