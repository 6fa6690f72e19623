/*
 * Header part of the voucher page, built on PageCrudHeaderBase. Its one helper runs an async
 * client call and keeps LoadingVisible on while the call runs.
 */
using Data;
using Data.VO.Accounts;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using WebCommon.CrudBase;
using WebCommon.Services.System;
using WebControls;
using DTO.Models;

namespace WebAccounting.Components.Pages.Vouchers.Voucher;

public partial class PageVoucherHeader : PageCrudHeaderBase<VoucherVO>
{



	/// <summary>
	/// Returns the call's result. An exception still propagates, but only after the finally block
	/// has reset the flag.
	/// </summary>
	private async Task<TResult?> LoadData<TResult, TInput>(TInput input,Func<TInput, Task<TResult>> clientProviderFunc) where TResult : ResponseDTO
	{
		try
		{
			LoadingVisible = true;
			return await clientProviderFunc(input);
		}
		finally
		{
			// This 100 ms pause keeps the flag on briefly even when a call is fast, and it also
			// runs when the call fails.
			await Task.Delay(100);
			LoadingVisible = false;
		}
	}
}
