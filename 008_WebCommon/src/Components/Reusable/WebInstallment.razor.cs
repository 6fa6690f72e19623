/*
 * Maintains an editable grid of installments for one entity and keeps the parent's list in step
 * through the InstallmentList/InstallmentListChanged pair. New rows come from
 * _fdm.GetNewInstallment. Each add or remove made here is followed by NotifyInstallmentListChanged
 * so the parent sees the same list instance. Removal is gated by RemoveCondition, editing by
 * ReadOnly and collection status, and payment is handed to InstallmentPaymentAction for the
 * focused row. Entity must be set through the parameter, Show or BeginEditInstallment before rows
 * can be added.
 */
using Data;
using Data.Localization;
using Data.VO.Commons;
using DevExpress.Blazor;
using FDM.Commons;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System.Linq.Expressions;
using System.Threading.Tasks;
using WebCommon.Services;
using WebCommon.Services.Components;
using WebControls.Controls;
using WebControls.Services;
using static Data.VO.Commons.SearchParameterVO;

namespace WebCommon.Components.Reusable
{
    public partial class WebInstallment : ComponentBase
    {
        /// <summary>
        /// Shared by every add path; the list-taking overload receives the current rows along with
        /// the entity.
        /// </summary>
        private InstallmentFDM _fdm = new InstallmentFDM();

        [Inject]
        private SessionService SessionService { get; set; }

        [Inject]
        private CommonUIComponentsService CommonUIComponentsService { get; set; }

        public WebDxMessageBox MessageBox => CommonUIComponentsService?.MessageBox;

        

        [Parameter] public IList<InstallmentVO> InstallmentList { get; set; }
        [Parameter] public EventCallback<IList<InstallmentVO>> InstallmentListChanged { get; set; }
        [Parameter] public AppBaseEntity Entity { get; set; }
        [Parameter] public bool ReadOnly { get; set; }

        [Parameter] public Action<InstallmentVO> InstallmentPaymentAction { get; set; }
        /// <summary>
        /// By default only zero-amount installments may be removed, e.g. a row with Amount 150 is
        /// kept.
        /// </summary>
        [Parameter] public Func<InstallmentVO, bool> RemoveCondition { get; set; } = x => x.Amount == 0;

        private IGrid Grid { get; set; }


        protected override void OnInitialized()
        {
            if (InstallmentList == null)
            {
                IList<InstallmentVO> installmentList = InstallmentList = new List<InstallmentVO>();
            }
        }

        private async Task OnAddInstallment()
        {
            if (Entity == null)
                return;

            try
            {
                // The call sees the existing rows before the new one is appended.
                var newInstallment = await _fdm.GetNewInstallment(InstallmentList, Entity);
                InstallmentList.Add(newInstallment);
                await NotifyInstallmentListChanged();
            }
            catch (Exception x)
            {
                MessageBox.ShowException(x, "Error");
            }
        }

        private async Task Grid_CustomizeEditModel(GridCustomizeEditModelEventArgs e)
        {
            if (e.IsNew)
            {
                // A fresh edit model is built only when the grid did not already supply one.
                if ((InstallmentVO)e.EditModel == null || e.EditModel == null)
                    e.EditModel = await _fdm.GetNewInstallment(Entity);
            }
            else
            {
                // Existing rows are edited in place on the bound item rather than on a copy.
                e.EditModel = (InstallmentVO)e.DataItem;
            }
        }

        private void Grid_EditModelSaving(GridEditModelSavingEventArgs e)
        {
            if (e.IsNew)
            {
                // New rows are appended to the parent-owned list; the change notification is
                // started without waiting for it to finish.
                InstallmentList.Add((InstallmentVO)e.EditModel);
                _ = NotifyInstallmentListChanged();
                return;
            }
            // For existing rows, the edited values are written back to the list item.
            e.CopyChangesToDataItem();
        }

        private async Task OnDeleteInstallment()
        {
            if (Grid?.GetFocusedRowIndex() < 0) return;

            var selectedItem = Grid.GetDataItem(Grid.GetFocusedRowIndex()) as InstallmentVO;

            // The focused row is left in the list when RemoveCondition rejects it.
            if (selectedItem == null || !RemoveCondition(selectedItem))
                return;

            InstallmentList.Remove(selectedItem);
            await NotifyInstallmentListChanged();
        }

        private async Task OnDataItemDeleting(GridDataItemDeletingEventArgs e)
        {
            var installment = e.DataItem as InstallmentVO;
            if (installment != null && !RemoveCondition(installment))
            {
                // Cancelling stops the grid's own delete for rows RemoveCondition rejects,
                // matching OnDeleteInstallment.
                e.Cancel = true; 
            }
        }

        private async Task OnInstallmentPayment()
        {
            if (Grid?.GetFocusedRowIndex() < 0 || InstallmentPaymentAction == null) return;

            var selectedInstallment = Grid.GetDataItem(Grid.GetFocusedRowIndex()) as InstallmentVO;

            // Rows whose Id is the empty Guid are not passed to the payment action.
            if (selectedInstallment?.Id == Guid.Empty)
            {
                return;
            }

            try
            {
                // Exceptions thrown by the caller's action are shown in the message box instead of
                // propagating.
                InstallmentPaymentAction(selectedInstallment);
            }
            catch (Exception x)
            {

                MessageBox.ShowException(x, "Error");
            }
        }

        private async Task OnRowDoubleClick(GridRowClickEventArgs e)
        {
            if (InstallmentPaymentAction != null)
            {
                await OnInstallmentPayment();
            }
        }

        private bool IsEditableInstallment(object dataItem)
        {
            if (ReadOnly || dataItem is not InstallmentVO installment)
                return false;

            // Rows already marked Collected stay read-only even when the component itself is
            // editable.
            return (installment.Status != CashedUp.Collected);
        }


        private async Task NotifyInstallmentListChanged()
        {
            // Without a bound handler, changes stay local to the list reference the parent passed
            // in.
            if (InstallmentListChanged.HasDelegate)
                await InstallmentListChanged.InvokeAsync(InstallmentList);
        }

        public async Task BeginEditInstallment(IList<InstallmentVO> installmentList, AppBaseEntity appBaseEntity)
        {
            Entity = appBaseEntity;
            // A null list is replaced so the following Add has a target.
            InstallmentList = installmentList ?? new List<InstallmentVO>();

            try
            {
                var newInstallment = await _fdm.GetNewInstallment(InstallmentList, Entity);
                InstallmentList.Add(newInstallment);
                await NotifyInstallmentListChanged();
            }
            catch (Exception ex)
            {
                // Unlike OnAddInstallment, failures here are written to the console, not the
                // message box.
                Console.WriteLine("Error beginning installment edit: " + ex.Message);
            }
        }

        public IList<InstallmentVO> GetInstallmentList() => InstallmentList;

        public void Show(AppBaseEntity entity, Action<InstallmentVO> installmentPaymentAction = null)
        {
            // Sets state from code instead of through parameters.
            Entity = entity;
            InstallmentPaymentAction = installmentPaymentAction;
        }

        private void Grid_EditStart(GridEditStartEventArgs e)
        {
        }
    }
}
