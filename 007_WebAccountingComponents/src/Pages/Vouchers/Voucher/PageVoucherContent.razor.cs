using Data.VO.Accounting.Voucher;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Localization;
using Resources;
using WebCommon.CrudBase;
using WebCommon.Services.ClientProvider;
using WebControls;

namespace WebAccounting.Components.Pages.Vouchers.Voucher;

public partial class PageVoucherContent : PageCrudContentBase<VoucherVO, VoucherRowVO>
{
	/// <summary>
	/// Localized message texts, supplied by dependency injection.
	/// </summary>
	[Inject] IStringLocalizer<Messages> LMessages { get; set; }
}
