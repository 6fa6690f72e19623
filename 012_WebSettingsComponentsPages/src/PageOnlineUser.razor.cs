/*
 * Lets a user view and edit one online user record, which is loaded by the id returned from
 * GetEntityId. Toolstrip buttons route through ToolStrip_ButtonClick: Save persists the record
 * through FDM and shows the result, Refresh reloads it, and Print passes it on as the print data
 * source. The tree-list handlers edit menu rows in place on the data items themselves, so changes
 * reach the database only when Save is clicked.
 */
using Data.CommonMethods;
using Data.VO.Online;
using FDM.Online;
using Microsoft.AspNetCore.Components;
using WebCommon.Base;
using WebCommon.Services.Page;
using WebControls.Controls.ToolStrip;
using static Data.VO.Online.WebMenuVO;

namespace WebSettings.Components.Pages
{
    public partial class PageOnlineUser : PageBase
    {
        private IList<EnumClass<PageRoutes>> PageRouteList;
        /// <summary>
        /// Starts as an empty object, so the page can render and Save can run when there is no id
        /// or the id is Guid.Empty.
        /// </summary>
        private OnlineUserVO OnlineUser = new ();
        
        private readonly OnlineUserFDM FDM = new ();

        public PageOnlineUser()
        {
            FormID = "frmOnlineUser";
        }

        protected override async Task OnInitializedAsync()
        {
            try
            {
                await beginEdit();
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        /// <summary>
        /// переинициализация страницы без перегрузки
        /// </summary>
        private async Task beginEdit()
        {
            // A null or empty id leaves OnlineUser unchanged, so Refresh without an id keeps the
            // current, possibly edited, object.
            if (GetEntityId() is { } id && id != Guid.Empty)
                OnlineUser = await FDM.GetOnlineUserById(id);
            // Every route except Login is offered, and the list is rebuilt on each reload.
            PageRouteList = CommonMethod.GetEnumClassListExclude<PageRoutes>([PageRoutes.Login]);
        }

        /// <summary>
        /// Перезагружает страницу, если ничего не меняется кроме страницы, то используем это
        /// </summary>
        private async Task Refresh()
        {
            await beginEdit();
            // Requests a re-render so the reloaded values are shown.
            StateHasChanged();
        }

        private async Task ToolStrip_ButtonClick(ToolStripButtonClickEventArgs e)
        {
            try
            {
                var type = e.ButtonType;

                switch (type)
                {
                    case ToolStrip.ToolStripButtonType.Save:
                        {
                            var result = await FDM.Persist(OnlineUser);
                            ShowMessage(result);
                            return;
                        }

                    case ToolStrip.ToolStripButtonType.Refresh:
                        {
                            await Refresh();
                            return;
                        }
                }

                switch (type)
                {
                    case ToolStrip.ToolStripButtonType.Print:
                        {
                            e.DataSource = OnlineUser;
                            return;
                        }
                }
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        private void TreeList_EditModelSaving(DevExpress.Blazor.TreeListEditModelSavingEventArgs e)
        {
            try
            {
                if (e.IsNew)
                    throw new InvalidOperationException("Creating new items from this TreeList is not supported yet.");
                // The edit model is the data item itself (see TreeList_CustomizeEditModel), so
                // this writes edits straight into the rows held by OnlineUser.
                e.CopyChangesToDataItem();
            }
            catch (Exception exception)
            {
                ShowException(exception);
            }
        }

        private void TreeList_CustomizeEditModel(DevExpress.Blazor.TreeListCustomizeEditModelEventArgs e)
        {
            // This event should be specified for InLine edit mode to initialize the TreeList.EditModel 
            // with a reference to the data item (used directly as a binding source for editors).
            if (e.IsNew)
                throw new InvalidOperationException("Creating new items from this TreeList is not supported yet.");
            // Any row that is not an OnlineUserWebMenuVO throws here, and this handler does not
            // catch the exception.
            var dataItem = (OnlineUserWebMenuVO)e.DataItem;
            e.EditModel = dataItem;
        }
    }
}
