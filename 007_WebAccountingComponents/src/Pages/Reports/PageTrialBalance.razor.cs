using Data;
using Data.Common;
using Data.VO.Accounting.Reports;
using Data.VO.Bank.Report;
using Data.VO.Commons;
using DevExpress.Blazor;
using DevExpress.XtraPrinting.Native;
using FDM.Data.VO.Bank.Report;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Resources;
using WebCommon;
using WebCommon.Controls;
using WebCommon.CrudBase;
using WebCommon.Reports;
using WebCommon.Services.ClientProvider;
using WebCommon.Services.DI;
using WebCommon.Services.System;
using WebControls;
using WebControls.Common;
using WebControls.Controls;
using WebControls.Data;

namespace WebAccounting.Components.Pages.Reports;

public partial class PageTrialBalance : CrudPageBase<VoucherRowsReportSearchVO, VoucherRowsReportRowVO, VoucherRowsReportReportSearchVO>
{
	/// <summary>
	/// Localized message texts, supplied by dependency injection for this report page.
	/// </summary>
	[Inject] IStringLocalizer<Messages> LMessages { get; set; }


}
