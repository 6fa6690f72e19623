/*
 * Code-behind for a trial balance report page. Its behaviour comes from CrudPageBase, typed by
 * TeacherFDM.Search, TrialBalanceVO and SearchParameterVO, and it adds only an injected localizer.
 */
using Data;
using Data.VO.Accounts;
using Data.VO.Commons;
using DevExpress.Blazor;
using DevExpress.XtraPrinting.Native;
using FDM.Accounts;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using WebCommon;
using WebCommon.Controls;
using WebCommon.CrudBase;
using WebCommon.Services.System;
using WebControls;
using WebControls.Controls;

namespace WebAccounting.Components.Pages.Reports;

public partial class PageTrialBalance : CrudPageBase<TeacherFDM.Search, TrialBalanceVO, SearchParameterVO>
{
	/// <summary>
	/// Blazor fills this after construction, so constructors cannot use it.
	/// </summary>
	[Inject] IStringLocalizer<Data.Localization.Resources> LMessages { get; set; }


}
