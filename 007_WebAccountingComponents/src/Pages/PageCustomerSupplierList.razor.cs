/*
 * Lists customers or suppliers, with the kind picked by the route's PageMode segment, in a grid
 * that toolbar buttons and row actions act on. Setting PageMode parses the kind into Kind and into
 * the shared Search filter and picks FormID, or else sends the user to an error page. On
 * initialization the filter is given its defaults and dgSearch loads the list; dgSearch runs again
 * after a delete and on the Search button. Edit, Delete and OpenLedger each act on the grid's
 * focused row and leave early when there is none or Kind is unset.
 */
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Data.CommonMethods;
using Data.DAO.Commons;
using Data.Localization;
using Data.VO.Accounts;
using Data.VO.Online;
using WebCommon.Base;
using WebCommon.Extinctions;
using WebControls.Controls.Grid;
using WebControls.Services;
using FDM.Accounts;
using Data.VO.Accounts.Representative;
using WebCommon.Controls.Grid;
using WebControls.Controls.Card;
using WebControls.Controls.ToolStrip;
using static Data.VO.Online.WebMenuVO;
using WebCommon.Services.Page;

namespace WebAccounting.Components.Pages
{
    [PageInfo(PageRoutes.CustomerSupplier)]
    [Route("/Accounting/CustomerSupplier/{PageMode}")]
    public partial class PageCustomerSupplierList
    {
        /// <summary>
        /// Filled from the rendered grid component, so it is only usable after the first render;
        /// the row actions check it for null before use.
        /// </summary>
        private DxGrid Grid = default!;

        #region Pagemode

        [Parameter]
        public new string? PageMode
        {
            get => base.PageMode;
            set
            {
                base.PageMode = value;

                // Parsing ignores case, so both "customer" and "Customer" select Kinds.Customer;
                // Search.Kind is set here as well so a search run before InitializeSearch already
                // filters by kind.
                if (Enum.TryParse<CustomerSupplierVO.Kinds>(value, true, out var kind))
                {
                    Kind = kind;
                    Search.Kind = kind;

                    if (Kind == CustomerSupplierVO.Kinds.Customer)
                    {
                        FormID = "CustSuppIndex";
                    }
                    else if (Kind == CustomerSupplierVO.Kinds.Supplier)
                    {
                        FormID = "frmsupplierIndex";
                    }
                }
                else
                {
                    NavigateToErroPage("Invalid PageMode: " + value);
                }
            }
        }

        #endregion

        public CustomerSupplierVO.Kinds? Kind { get; set; }
        private IList<CustomerSupplierVO> CustomerSupplierList = new List<CustomerSupplierVO>();
        private CustomerSupplierFDM.Search Search = new CustomerSupplierFDM.Search();
        private CustomerSupplierFDM _fdm = new CustomerSupplierFDM();


        #region Load Data
        protected override async Task OnInitializedAsync()
        {
            try
            {
                InitializeSearch();
                await dgSearch();
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        /// <summary>
        /// The toolbar filters are bound to the grid only on the first render, because Grid is not
        /// assigned until the page has rendered once.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                ToolStripFilters.SetDataView(this, Grid);
            }
        }

        #endregion

        #region Grid

        /// <summary>
        /// Leaves the lower date bound untouched and sets the upper bound to the end of the current
        /// day, so records created later today still fall inside the range.
        /// </summary>
        private void InitializeSearch()
        {
            if (Kind.HasValue)
            {
                Search.Kind = Kind.Value;
            }

            Search.To = DateTime.Now.ToEndOfDay();
            Search.IncludeLeads = true;
        }

        /// <summary>
        /// Swaps in a whole new list rather than merging into the old one, then resizes the columns
        /// to fit the new rows; a failure is shown to the user and the previous list stays in
        /// place.
        /// </summary>
        private async Task dgSearch()
        {
            try
            {
                CustomerSupplierList = await _fdm.GetCustomerSupplyListBy(Search)
                                                    .ShowProcessing(this, "Processing", "Please wait...");


                // Auto fit columns after loading data
                await Grid.AutoFitColumnWithRefresh(this);
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        #endregion

        #region Toolstrip

        /// <summary>
        /// Export loads no data itself; it hands the rows already loaded to the event args, so the
        /// export holds what the grid last fetched.
        /// </summary>
        private async Task ToolStrip_ButtonClick(ToolStripButtonClickEventArgs e)
        {
            try
            {
                if (e.ButtonType == ToolStrip.ToolStripButtonType.New)
                {
                    NavigateToNew(PageRoutes.CustomerSupplier, Kind.Value, forceLoad: false);
                }
                else if (e.ButtonType == ToolStrip.ToolStripButtonType.Edit)
                {
                    Edit();
                }
                else if (e.ButtonType == ToolStrip.ToolStripButtonType.Delete)
                {
                    await Delete();
                }
                else if (e.ButtonType == ToolStrip.ToolStripButtonType.Search)
                {
                    await dgSearch();
                }
                else if (e.ButtonType == ToolStrip.ToolStripButtonType.Export)
                {
                    e.DataSource = CustomerSupplierList;
                }
                else if (e.ButtonType == ToolStrip.ToolStripButtonType.OpenLedger)
                {
                    OpenLedger();
                }
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        /// <summary>
        /// The ledger page gets the selected record's Id as the query value "CustomerSupplier", not
        /// as a route segment.
        /// </summary>
        private void OpenLedger()
        {
            if (Grid == null || Grid.GetFocusedRowIndex() < 0) return;

            var selected = Grid.GetDataItem(Grid.GetFocusedRowIndex()) as CustomerSupplierVO;
            if (selected == null) return;

            if (!Kind.HasValue) return;

            var parameter = new Dictionary<string, string>()
            {
                { "CustomerSupplier", selected.Id.ToString() },
            };
            NavigateToWithQuery(PageRoutes.Ledger, parameter);
        }

        private void Edit()
        {
            if (Grid == null || Grid.GetFocusedRowIndex() < 0) return;

            var selected = Grid.GetDataItem(Grid.GetFocusedRowIndex()) as CustomerSupplierVO;
            if (selected == null) return;

            if (!Kind.HasValue) return;

            NavigateTo(PageRoutes.CustomerSupplier, selected.Id, Kind.Value);
        }

        private async Task Delete()
        {
            if (Grid == null || Grid.GetFocusedRowIndex() < 0) return;

            var selected = Grid.GetDataItem(Grid.GetFocusedRowIndex()) as CustomerSupplierVO;
            if (selected == null) return;

            if (!Kind.HasValue) return;

            // Loads the record again by Id so the delete call receives the full stored record
            // rather than the grid's row item.
            var customerSupplier = selected = await _fdm.GetCustomerSupplierBy(selected.Id);

            string result = await _fdm.Delete(customerSupplier);
            // The delete call returns a message string, and that string is shown to the user as it
            // comes back.
            ShowMessage(result, "Confirmation");

            await dgSearch();
        }
        #endregion

        #region Events

        /// <summary>
        /// Double-clicking a row opens the ledger, not the edit page.
        /// </summary>
        private async void Grid_RowDoubleClick(GridRowClickEventArgs e)
        {
            OpenLedger();
        }

        private void CardView_DetailsClick(CustomerSupplierVO customerSupplier)
        {
            if (customerSupplier == null) return;

            if (!Kind.HasValue) return;

            // Opens the edit page from a card only when the toolbar has an Edit entry and that
            // entry reports permission; otherwise the click does nothing.
            var result = ToolStripFilters[ToolStrip.ToolStripButtonType.Edit];
            if (result != null)
                if (result.HasPermission)
                    NavigateTo(PageRoutes.CustomerSupplier, customerSupplier.Id, Kind.Value);
        }

        #endregion
    }
}
