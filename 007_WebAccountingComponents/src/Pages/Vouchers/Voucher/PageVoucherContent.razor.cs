/*
 * Content part of the voucher page. It is built on PageCrudContentBase for VoucherVO and
 * VoucherItemVO, and adds an injected localizer.
 */
using Data.VO.Accounts;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Localization;
using WebCommon.CrudBase;
using WebControls;

namespace WebAccounting.Components.Pages.Vouchers.Voucher;

public partial class PageVoucherContent : PageCrudContentBase<VoucherVO, VoucherItemVO>
{
	[Inject] IStringLocalizer<Data.Localization.Resources> LMessages { get; set; }
}
