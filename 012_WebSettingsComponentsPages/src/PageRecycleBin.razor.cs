/*
 * Page that lists transactions held in the recycle bin (vouchers, invoices, orders and maintenance
 * jobs) and lets the user open, delete or restore them. OnInitializedAsync fills the shared Search
 * object with defaults and lookup lists, then runs dgSearch, which queries _fdm.GetBy(Search) into
 * RecycleBinList and refreshes the grid. Toolbar clicks, row double-clicks and card detail clicks
 * all lead back into Edit, Delete or dgSearch. Delete and Restore call _fdm once per selected
 * item, show the last returned message and then run dgSearch again to reload the list.
 */
using Data;
using Data.CommonMethods;
using Data.VO.Accounts;
using Data.VO.Online;
using Data.VO.Settings;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Http;
using WebCommon.Base;
using WebCommon.Extinctions;
using WebCommon.Services.Page;
using WebControls.Controls.Card;
using WebControls.Controls.ToolStrip;
using WebControls.Services;
using static Data.VO.Online.WebMenuVO;
using static FDM.Settings.SettingsFDM;
using static WebCommon.Extinctions.PageExtensions;
using static WebCommon.Extinctions.TaskExtinctions;

namespace WebSettings.Components.Pages
{
    [PageInfo(PageRoutes.RecycleBin)]
    public partial class PageRecycleBin : PageBase
    {
        #region Inialization         

        public PageRecycleBin()
        {
            FormID = "frmRecycleBin";
        }

        /// <summary>
        /// InitializeSearch must finish before dgSearch so the first query already uses the default
        /// date range and currency; any failure is shown to the user rather than thrown out of the
        /// lifecycle method.
        /// </summary>
        protected async override Task OnInitializedAsync()
        {
            try
            {
                await InitializeSearch();
                await dgSearch();
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        /// <summary>
        /// Component references such as Grid and ToolStripFilters are only assigned after
        /// rendering, so the advanced-search button is hidden and the filters are bound to the grid
        /// on the first render only.
        /// </summary>
        protected async override Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender == true)
            {
                var advancedSearchButton = ToolStripFilters[ToolStrip.ToolStripButtonType.AdvancedSearch];
                if (advancedSearchButton is not null)
                    advancedSearchButton.SetVisible(false);
                ToolStripFilters.SetDataView(this, Grid);
            }
        }

        DxGrid Grid;
        IList<UserVO> UserList;
        IList<CurrencyVO> CurrencyList;
        /// <summary>
        /// The default range runs from midnight one month back to the end of today: if today is 15
        /// March, From is 15 February 00:00. The first currency becomes the default, and an empty
        /// or null list leaves Currency unset.
        /// </summary>
        private async Task InitializeSearch()
        {
            Search.From = DateTime.Now.Date.AddMonths(-1);
            Search.To = DateTime.Now.ToEndOfDay();

            UserList = await _fdm.GetAllUsersForSearch();
            CurrencyList = await _fdm.GetCurrencies(true);
            if (CurrencyList is not null && CurrencyList.Count > 0)
                Search.Currency = CurrencyList[0];
        }

        #endregion

        #region Search

        /// <summary>
        /// The setter stores a copy made by ToList, and a null value stays null.
        /// </summary>
        IList<Guid> SearchUserIds { get => Search.UserIds; set => Search.UserIds = value?.ToList(); }
        IList<TransactionVO> RecycleBinList = new List<TransactionVO>();
        Search Search = new();
        FDM.Settings.SettingsFDM _fdm = new();
        /// <summary>
        /// CurrencyId is copied from the selected currency because GetBy receives the whole Search
        /// object; with no currency selected, the filter id is null.
        /// </summary>
        private async Task dgSearch()
        {
            try
            {
                Search.CurrencyId = Search.Currency?.Id;
                RecycleBinList = await _fdm.GetBy(Search).ShowProcessing(this);

                await Grid.AutoFitColumnWithRefresh(this);
                StateHasChanged();
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        #endregion

        #region Event

        /// <summary>
        /// Button types not listed here are ignored. PageSetup only hands the current list back as
        /// the event's data source.
        /// </summary>
        private async Task ToolStrip_ButtonClick(ToolStripButtonClickEventArgs e)
        {
            try
            {
                switch (e.ButtonType)
                {
                    case ToolStrip.ToolStripButtonType.View:
                        await Edit();
                        break;

                    case ToolStrip.ToolStripButtonType.Delete:
                        await Delete();
                        break;

                    case ToolStrip.ToolStripButtonType.Search:
                        await dgSearch();
                        break;

                    case ToolStrip.ToolStripButtonType.PageSetup:
                        e.DataSource = RecycleBinList;
                        break;
                }
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        /// <summary>
        /// Works on the grid's focused row, not the selection, and returns when no row is focused
        /// (index below zero) or the row is not a TransactionVO. Each of the four item types opens
        /// its own page with the item id and PropertyId. Any other type does nothing.
        /// </summary>
        private async Task Edit()
        {
            if (Grid.GetFocusedRowIndex() < 0)
                return;

            var item = Grid.GetDataItem(Grid.GetFocusedRowIndex()) as TransactionVO;
            if (item is null)
                return;

            ShowMessage("Edit navigation for this item type is not yet implemented.");
            switch (item.ItemType)
            {
                case TransactionVO.ItemTypes.Voucher:
                    NavigateTo(PageRoutes.Voucher, item.Id, item.PropertyId.Value);
                    break;

                case TransactionVO.ItemTypes.Invoice:
                    NavigateTo(PageRoutes.Invoice, item.Id, item.PropertyId.Value);
                    break;

                case TransactionVO.ItemTypes.Order:
                    NavigateTo(PageRoutes.Order, item.Id, item.PropertyId.Value);
                    break;

                case TransactionVO.ItemTypes.Job:
                    NavigateTo(PageRoutes.MaintenanceJob, item.Id, item.PropertyId.Value);
                    break;


            }
        }

        private async Task Delete()
        {
            try
            {
                // Unlike Edit, Delete acts on every selected row, and an empty selection ends it
                // before any call to _fdm.
                var selecteds = Grid.SelectedDataItems.Cast<TransactionVO>().ToList();
                if (selecteds is null || selecteds.Count <= 0)
                    return;


                string message = "";

                // Items are deleted one after another. Each call overwrites message, so only the
                // last item's result is shown. Invoices are loaded by id first because
                // InvoiceDelete takes the invoice object rather than an id.
                foreach (var item in selecteds)
                {
                    switch (item.ItemType)
                    {
                        case TransactionVO.ItemTypes.Voucher:
                            message = await _fdm.VoucherDeleteById(item.Id);
                            break;

                        case TransactionVO.ItemTypes.Invoice:
                            var invoice = await _fdm.GetInvoiceById(item.Id);
                            message = await _fdm.InvoiceDelete(invoice);
                            break;

                        case TransactionVO.ItemTypes.Order:
                            message = await _fdm.OrderDelete(item.Id);
                            break;

                        case TransactionVO.ItemTypes.Job:
                            message = await _fdm.MaintenanceDelete(item.Id);
                            break;


                    }
                }

                if (!string.IsNullOrEmpty(message))
                    ShowMessage(message);

                // Reloads the list so the deleted records drop out of the grid.
                await dgSearch();

            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }
        private async Task Restore_Click(ToolStripButtonClickEventArgs e)
        {
            try
            {
                string message = "";
                // As in Delete, items are restored in sequence and only the last returned message
                // survives.
                foreach (var item in Grid.SelectedDataItems.Cast<TransactionVO>().ToList())
                    message = await _fdm.Restore(item);

                if (!string.IsNullOrEmpty(message))
                    ShowMessage(message);

                // Reload so the restored records leave the list.
                await dgSearch();
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        private async Task SelectAll_Click(ToolStripButtonClickEventArgs e)
        {
            StateHasChanged();
        }

        #endregion

        /// <summary>
        /// Opens the grid's focused row through Edit; the click arguments are not read.
        /// </summary>
        async Task Grid_RowDoubleClick(GridRowClickEventArgs e)
        {
            await Edit();
        }

        /// <summary>
        /// The card's item argument is not used: Edit still reads the grid's focused row.
        /// </summary>
        async Task CardView_DetailsClick(TransactionVO item)
        {
            await Edit();
        }


    }
}
