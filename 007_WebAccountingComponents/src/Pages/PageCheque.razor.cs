/*
 * Blazor page code that loads a cheque record by the route's entity id and chooses the voucher to
 * show with it. On init, a user without management rights is sent to the cheque route and nothing
 * is loaded; otherwise beginEdit fills VoucherCheque, then Voucher, then the header title and a
 * default note, in that order, since each later step reads the cheque loaded first.
 */
using Data;
using Data.DAO.Commons;
using Data.Localization;
using Data.VO;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Online;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.FileProviders;
using Microsoft.VisualBasic;
using System.Runtime.ConstrainedExecution;
using System.Threading.Tasks;
using WebCommon.Base;
using WebCommon.Services;
using WebCommon.Services.Page;
using static Data.VO.Online.WebMenuVO;

namespace WebAccounting.Components.Pages
{

    [PageInfo(PageRoutes.Cheque)]
    public partial class PageCheque : PageBase
    {
        /// <summary>
        /// Supplies both the cheque lookup and the building of a new voucher for it.
        /// </summary>
        private FDM.Accounts.VoucherFDM _fdm = new();

        private string HeaderTitle = "Cheque Collection";
        private VoucherChequeVO VoucherCheque;
        private VoucherVO Voucher;

        public bool Enabled { get; set; }
        protected override async Task OnInitializedAsync()
        {
            try
            {
                if (!IsManagement)
                {
                    NavigateTo(PageRoutes.Cheque);
                    return;
                }
                await beginEdit();
                StateHasChanged();
            }
            catch (Exception ex)
            {
                await Task.Delay(50);
                ShowException(ex);
            }
        }

        private async Task beginEdit()
        {
            var entityId = GetEntityId();
            // A missing id and Guid.Empty both end in the exception below, so the later steps
            // never run without a loaded cheque.
            if (entityId.HasValue && entityId.Value != Guid.Empty)
            {
                 VoucherCheque = await _fdm.GetVoucherChequeByGenertatedVoucher(entityId.Value);
            }
            else
            {
                throw new InvalidOperationException($"Invalid MaintenanceRequestId: '{Id ?? "null"}'");
            }

            // Any status other than Delivered gets a new voucher built from the cheque; a
            // Delivered cheque reuses its last voucher, e.g. index 2 of three. A Delivered cheque
            // with no vouchers leaves Voucher null, and the note step is skipped.
            if(Voucher == null && VoucherCheque.chequeStatus != VoucherChequeVO.ChequeStatuses.Delivered)
            {
                Voucher = await _fdm.GetNewVoucherCheque(VoucherCheque);
            }
            else if(Voucher == null && VoucherCheque.Vouchers.Count > 0)
            {
                Voucher = VoucherCheque.Vouchers[VoucherCheque.Vouchers.Count - 1];
            }

            // Right-to-left shows the kind's description resource; otherwise the enum name is
            // used.
            if (AppBaseEntity.RightToLeft)
            {
                HeaderTitle = "تحصيل شيك" + @" \ " + DataHelper.GetDescriptionResource(VoucherCheque.VoucherMain.VoucherKind);
            }
            else
            {
                HeaderTitle = "Cheque Collection  \\ " + VoucherCheque.VoucherMain.VoucherKind.ToString();
            }

            // Only an empty note is filled, so an existing note is kept; the English note builds
            // on the HeaderTitle set above.
            if (Voucher != null && string.IsNullOrEmpty(Voucher.Note))
            {
                if (AppBaseEntity.RightToLeft)
                {
                    Voucher.Note = "تحصيل شيك \\ " + DataHelper.GetDescriptionResource(VoucherCheque.VoucherMain.VoucherKind) + "\\ كود السند :" + VoucherCheque.VoucherMain.Code.ToString() + " \\ كود الشيك " + VoucherCheque.ChequeNumber;
                }
                else
                {
                    Voucher.Note = HeaderTitle + @" \ " + VoucherCheque.VoucherMain.VoucherKind.ToString() + "\\ voucher code :" + VoucherCheque.VoucherMain.Code.ToString() + "\\ Cheque No: " + VoucherCheque.ChequeNumber;
                }
            }
        }
    }
}
