/*
 * Edits one vacation record on a Blazor page. On initialization it loads the record named by the
 * page's entity id, or a new one when there is none. Toolstrip buttons then save, delete or step
 * through records. The navigation buttons ask the data layer for a neighbouring id, rewrite the
 * browser URL and reload through the same load step, so the shared Vacation field holds the record
 * on screen.
 */
using Data;
using Data.VO.Online;
using Data.VO.HR.Vacation;
using WebCommon.Base;
using WebCommon.Services.Page;
using WebControls.Controls.ToolStrip;
using DevExpress.Blazor;
using FDM.HR.Vacation;
using Data.Localization;
using Data.VO.HR;
using Data.VO.Commons;
using Data.CommonMethods;
using Data.VO.HR.HRCommon;

namespace WebHR.Components.Pages.Vacation
{
    [PageInfo(WebMenuVO.PageRoutes.Vacation)]
    public partial class PageVacation : PageBase
    {
        /// <summary>
        /// Replaced as a whole by each load, so the form binds to whatever BeginEdit returned last.
        /// </summary>
        VacationVO Vacation = new VacationVO();
        VacationFDM _fdm = new VacationFDM();

        public PageVacation()
        {
            FormID = "frmVacation";
        }

        protected override async Task OnInitializedAsync()
        {
            try
            {
                await BeginEdit();
                StateHasChanged();
            }
            catch (Exception ex)
            {
                await Task.Delay(50);
                ShowException(ex, "Error");
            }
        }

        private async Task BeginEdit()
        {
            // A missing Id, a null entity id or Guid.Empty all fall through to a fresh record; for
            // example, an id of Guid.Empty opens a new blank vacation.
            if (Id != null && GetEntityId() is { } id && id != Guid.Empty)
            {
                Vacation = await _fdm.GetBy(id);
            }
            else
            {
                Vacation = await _fdm.getNewVacation();
            }
        }

        private async Task ToolStrip_ButtonClick(ToolStripButtonClickEventArgs e)
        {
            try
            {
                switch (e.ButtonType)
                {
                    case ToolStrip.ToolStripButtonType.Save:
                        string Result = await _fdm.Persist(Vacation);
                        ShowMessage(Result, "Confirmation");
                        // The URL gets the current record's Id after saving, so the address shows
                        // the saved record.
                        await UpdateBrowserUrl(WebMenuVO.PageRoutes.Vacation, Vacation.Id);
                        StateHasChanged();
                        break;
                    case ToolStrip.ToolStripButtonType.Delete:
                        string res = await _fdm.Delete(Vacation);
                        ShowMessage(res, "Confirmation");
                        NavigateTo(WebMenuVO.PageRoutes.Vacation, null, false);
                        break;
                    case ToolStrip.ToolStripButtonType.Back:
                        // Back only hands the current record to the toolstrip through
                        // e.DataSource.
                        e.DataSource = Vacation;
                        break;
                    case ToolStrip.ToolStripButtonType.GoTop:
                        Guid TopId = await _fdm.GetFirst();
                        await HandleNavigation(TopId);
                        break;
                    case ToolStrip.ToolStripButtonType.GoPrevious:
                        // Previous and next are looked up by the record's Number, not its Id.
                        Guid PreviousId = await _fdm.GetPrevious(Vacation.Number);
                        await HandleNavigation(PreviousId);
                        break;
                    case ToolStrip.ToolStripButtonType.GoNext:
                        Guid NextId = await _fdm.GetNext(Vacation.Number);
                        await HandleNavigation(NextId);
                        break;
                    case ToolStrip.ToolStripButtonType.End:
                        Guid EndId = await _fdm.GetLast();
                        await HandleNavigation(EndId);
                        break;
                    default: return;
                }
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        private async Task HandleNavigation(Guid id)
        {
            // Guid.Empty means there is no record in that direction, so the page and URL stay as
            // they are.
            if (id == Guid.Empty)
            {
                return;
            }

            await UpdateBrowserUrl(WebMenuVO.PageRoutes.Vacation, id);
            // The id is not passed to BeginEdit, which reads it back through GetEntityId, so the
            // URL must be updated first.
            await BeginEdit();
            StateHasChanged();
        }

        private async Task HandleDelete()
        {
        }
    }
}
