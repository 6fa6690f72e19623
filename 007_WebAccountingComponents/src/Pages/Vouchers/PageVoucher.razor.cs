/*
 * Drives an accounting voucher editor page whose route value identifies a voucher property that
 * fixes the voucher kind and form id. Initialization runs in a fixed order: load the property,
 * resolve optional query-string ids into lookup objects, load the currency list, then load or
 * create the voucher and prefill its first item from those lookups. Toolbar clicks route to save,
 * delete, print or back navigation, and saving or posting reloads the voucher through BeginEdit.
 * Invoice and payment-detail tabs read the focused rows of the voucher item grid and invoice grid
 * to fetch and recompute invoice allocations through the VoucherFDM instance.
 */
using System.Collections;
using Data.VO.Accounts;
using static Data.VO.Online.WebMenuVO;
using Data.VO.RealEstate;
using Data.VO.Store;
using DevExpress.Blazor;
using FDM.Accounts;
using FDM.RealEstate;
using Microsoft.AspNetCore.Components;
using WebAccounting.Components.Pages.Vouchers.Voucher;
using WebCommon.Base;
using WebCommon.Extinctions;
using WebControls.Controls.ToolStrip;
using WebControls.Extinctions;

namespace WebAccounting.Components.Pages.Vouchers
{
    public partial class PageVoucher : PageBase
    {
        /// <summary>
        /// Created up front so InitializeProperty has an object to attach VoucherProperty to;
        /// BeginEdit later replaces it with the loaded or newly generated voucher.
        /// </summary>
        private Data.VO.Accounts.VoucherVO Voucher = new VoucherVO();
        private FDM.Accounts.VoucherFDM _fdm = new VoucherFDM();

        /// <summary>
        /// Untyped result of GetObjectList; InitializeComponents reads the element at index 1 and
        /// casts it to the currency list.
        /// </summary>
        private ArrayList voucherObjectList;
        private IList<CurrencyVO> CurrencyList = new List<CurrencyVO>();

        private Data.VO.Store.InvoiceVO _invoice;
        private bool ShowPost;
        private Guid propertyId;
        /// <summary>
        /// Set only from the AmountLeft query value; addInvoiceVoucher uses it only when it is
        /// greater than zero.
        /// </summary>
        private decimal _amountLeft = 0;

        private Data.VO.Accounts.CustomerSupplierVO _customerSupplier;
        private Guid? CustomerSupplierId;

        private Data.VO.RealEstate.LeaseVO _lease;
        private Guid? LeaseId;

        private Data.VO.Accounts.AccountVO _customerAccount;
        private Guid? CustomerSupplierAccountId;

        private Data.VO.Accounts.CostCenterVO _costCenter;
        private Guid? CostCenterId;

        private IList<InvoiceItemVoucherVO> InvoiceItemVoucherList;
        /// <summary>
        /// Shows the property name plus " - New" for an unsaved voucher or " #" and the code for a
        /// stored one; a null VoucherProperty contributes an empty name.
        /// </summary>
        private string? PageTitleText
        {
            get
            {
                if (Voucher.Id == Guid.Empty)
                    return Voucher.VoucherProperty?.Name + " - New";
                else
                    return Voucher.VoucherProperty?.Name + " #" + Voucher.Code;
            }
        }

        private bool IsEntryVoucher => Voucher?.VoucherKind == VoucherVO.VoucherKinds.EntryVoucher;
        /// <summary>
        /// The route value must parse as a non-empty Guid, which becomes the voucher property id;
        /// any other value sends the user to the error page.
        /// </summary>
        [Parameter] public new string PageMode
        {
            get => base.PageMode;
            set
            {
                base.PageMode = value;
                if (Guid.TryParse(value, out Guid gPropertyId) && gPropertyId != Guid.Empty)
                    this.propertyId = gPropertyId;
                else
                {
                    base.NavigateToErroPage("Invalid PageMode: " + value);
                }
            }
        }
        
        private PageVoucherContent PageVoucherContent { get; set; }
        /// <summary>
        /// Null until the PageVoucherContent component reference is assigned.
        /// </summary>
        private IGrid VoucherItemsGrid => PageVoucherContent?.VoucherItemsGrid;

        private IGrid InvoiceVouchersGrid { get; set; }
        private IGrid InvoiceItemVoucherGrid { get; set; }

        #region Query Parameter
        /// <summary>
        /// Each query setter hands the raw string to a validation extension, and the callback
        /// stores the parsed value only when validation succeeds, so unset parameters leave the
        /// nullable ids null.
        /// </summary>
        [SupplyParameterFromQuery]
        private string AmountLeft { set => value.ValidateQueryDecimalParameter(NavigationManager, nameof(AmountLeft), (decimal decimalValue) => { _amountLeft = decimalValue; }); }

        [SupplyParameterFromQuery]
        public string qCS
        {
            set => value.ValidateQueryGuidParameter(NavigationManager, "CustomerSupplier", (Guid guid) => { CustomerSupplierId = guid; });
        }

        [SupplyParameterFromQuery]
        public string qL
        {
            set => value.ValidateQueryGuidParameter(NavigationManager, "Lease", (Guid guid) => { LeaseId = guid; });
        }

        [SupplyParameterFromQuery]
        public string qCSA
        {
            set => value.ValidateQueryGuidParameter(NavigationManager, "CustomerSupplierAccount", (Guid guid) => { CustomerSupplierAccountId = guid; });
        }

        [SupplyParameterFromQuery]
        public string qCC
        {
            set => value.ValidateQueryGuidParameter(NavigationManager, "CostCenter", (Guid guid) => { CostCenterId = guid; });
        }

        [SupplyParameterFromQuery]
        public string qReference { get; set; }

        [SupplyParameterFromQuery]
        public string qNote { get; set; }
        #endregion

        #region Component Events

        /// <summary>
        /// The order matters: InitializeProperty supplies VoucherProperty and FormID, which
        /// InitializeComponents and BeginEdit read, and BeginEdit needs the lookups from
        /// InitializeQuery to prefill a new voucher. Any exception stops the remaining steps and is
        /// shown to the user.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                await this.InitializeProperty();
                await TaskExtinctions.ShowProcessing(this.InitializeQuery(), this, "Processing", "Retrieve Queries....");

                await this.InitializeComponents();

                await BeginEdit();
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            // FormID is already set during initialization, but the tool strip component reference
            // exists only after the first render, so it is passed on here and the page re-renders
            // once.
            if (firstRender)
            {
                this.ToolStripCard.FormID = this.FormID;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Assigns and reads the property id to build the voucher.
        /// </summary>
        private async Task InitializeProperty()
        {
            // A missing property navigates to the error page and then throws, so
            // OnInitializedAsync skips the remaining steps.
            this.Voucher.VoucherProperty = await new VoucherPropertiesFDM().GetById(propertyId);
            if (this.Voucher.VoucherProperty == null)
            {
                var message = $"Voucher property not found for Id '{propertyId}'.";
                base.NavigateToErroPage(message);
                throw new InvalidOperationException(message);
            }

            // Compares enum values by order: any kind declared after EntryVoucher is redirected to
            // the voucher route with no page mode, and the thrown exception ends initialization.
            if (this.Voucher.VoucherProperty.VoucherKind > VoucherVO.VoucherKinds.EntryVoucher)
            {
                NavigateTo(PageRoutes.Voucher, null, true);
                throw new Exception();
            }

            base.FormID = GetVoucherName(this.Voucher.VoucherProperty.VoucherKind);
        }

        /// <summary>
        /// Each lookup runs only when its query id was supplied; fields for absent ids stay null,
        /// which BeginEdit relies on.
        /// </summary>
        private async Task InitializeQuery()
        {
            if (CustomerSupplierId.HasValue)
                _customerSupplier = await _fdm.GetCustomerSupplierBy(CustomerSupplierId.Value);

            if (LeaseId.HasValue)
                _lease = await _fdm.GetLeaseBy(LeaseId.Value);

            if (CostCenterId.HasValue)
                _costCenter = await _fdm.GetCostCenterBy(CostCenterId.Value);

            if (CustomerSupplierAccountId.HasValue)
                _customerAccount = await _fdm.GetAccountById(CustomerSupplierAccountId.Value);
        }

        /// <summary>
        /// Gets the voucher page name based on the voucher kind.
        /// </summary>
        /// <param name="voucherKind"></param>
        /// <returns></returns>
        public static string GetVoucherName(VoucherVO.VoucherKinds voucherKind)
        {
            // For example Payment gives "frmPaymentVoucher"; any kind without its own arm gives
            // "frmVoucher".
            return voucherKind switch
            {
                VoucherVO.VoucherKinds.Receipt => "frmReceiveVoucher",
                VoucherVO.VoucherKinds.Payment => "frmPaymentVoucher",
                VoucherVO.VoucherKinds.EntryVoucher => "frmEntryVoucher",
                _ => "frmVoucher"
            };
        }

        private async Task InitializeComponents()
        {
            // An absent entity id is passed as Guid.Empty.
            voucherObjectList = await this._fdm.GetObjectList(this.Voucher.VoucherProperty, this.Voucher.VoucherProperty.VoucherKind, this.GetEntityId() ?? Guid.Empty);
            this.CurrencyList = (IList<CurrencyVO>)this.voucherObjectList[1];
        }

        private async Task BeginEdit()
        {
            try
            {
                // A non-empty entity id loads the stored voucher; otherwise a new one is generated
                // for the property's kind, given the property's opposite and discount accounts,
                // and seeded with one empty item row that the prefill below writes into.
                if (this.GetEntityId() is Guid id && id != Guid.Empty)
                    this.Voucher = await this._fdm.GetVoucherById(id);
                else
                {
                    this.Voucher = await this._fdm.GetNew(this.Voucher.VoucherProperty.VoucherKind, this.Voucher.VoucherProperty);
                    this.Voucher.OppositeAccount = this.Voucher.VoucherProperty.AccountOpposite;
                    this.Voucher.DiscountAccount = this.Voucher.VoucherProperty.AccountDiscount;

                    if (Voucher.VoucherItems == null)
                        Voucher.VoucherItems = new List<VoucherItemVO>();
                    Voucher.VoucherItems.Add(new VoucherItemVO());
                }

                // For a local-currency voucher the equivalent rate is taken straight from the
                // currency price, overriding any stored value.
                if (this.Voucher.Currency != null && this.Voucher.Currency.Type == CurrencyVO.Types.Local)
                {
                    this.Voucher.CurrencyEquivalent = this.Voucher.Currency.Price;
                }

                //for new voucher
                if ((this.Voucher.Id == Guid.Empty && this.Voucher.Lease == null && _lease != null) || (this.Voucher.Id == Guid.Empty && _invoice != null)
                    || (this.Voucher.Id == Guid.Empty && _costCenter != null))
                {
                    this.Voucher.Lease = _lease;

                    this.Voucher.VoucherItems[0].Account = _customerAccount;
                    this.Voucher.VoucherItems[0].CustomerSupplier = _customerSupplier;
                    this.Voucher.VoucherItems[0].CostCenter = _costCenter;
                    this.Voucher.VoucherItems[0].Reference = qReference;
                    this.Voucher.VoucherItems[0].Note = qNote;
                    this.Voucher.Note = qNote;

                    // Runs after row 0 is filled because addInvoiceVoucher reads the account and
                    // customer of the focused item row.
                    if (_invoice != null)
                        await addInvoiceVoucher();
                }

                StateHasChanged();
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        private async Task ToolStrip_ButtonClick(ToolStripButtonClickEventArgs e)
        {
            try
            {
                switch (e.ButtonType)
                {
                    case ToolStrip.ToolStripButtonType.Back:
                        // Passing PageMode back keeps the user on the voucher route for the same
                        // property id.
                        NavigateTo(PageRoutes.Voucher, PageMode, false);
                        break;
                    case ToolStrip.ToolStripButtonType.Print:
                        // The voucher kind's name is handed to the print handler as its mode, with
                        // the report data prepared by VoucherFDM.
                        e.Mode = this.Voucher.VoucherKind.ToString();
                        e.DataSource = await _fdm.PrepareVoucherForReport(this.Voucher);
                        break;
                    case ToolStrip.ToolStripButtonType.Save:
                        await Save();
                        break;
                    case ToolStrip.ToolStripButtonType.Delete:
                        await Delete();
                        break;
                }
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }
        #endregion

        #region Methods
        private async Task Save()
        {
            try
            {
                var isNew = Voucher.Id == Guid.Empty;
                // Set for the whole persist call and reset in the finally block, so the flag
                // clears even when saving throws.
                PageVoucherContent.IgnoreAddingEmptyRecords = true;
                string message = await WebCommon.Extinctions.TaskExtinctions.ShowProcessing(_fdm.Persist(this.Voucher), this);

                ShowMessage(message);

                // When the page was opened for a lease, navigation goes to that lease after
                // saving.
                if (_lease != null)
                {
                    NavigationManager.NavigateToLease(_lease?.Id, this.Voucher);
                }

                // A non-empty id after Persist means the voucher is stored; the browser URL is
                // updated to that id and the voucher is reloaded so the form shows the persisted
                // state.
                if (this.Voucher.Id != Guid.Empty)
                {
                    await UpdateBrowserUrl(PageRoutes.Voucher, Voucher?.Id, PageMode);
                    await BeginEdit();
                }
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
            finally
            {
                PageVoucherContent.IgnoreAddingEmptyRecords = false;
            }
        }

        private async Task PostVoucher()
        {
            try
            {
                // Posting requires a stored voucher; an unsaved one only gets a message.
                if (this.Voucher.Id == Guid.Empty)
                {
                    ShowMessage("Please save the voucher first.");
                    return;
                }

                string message = await WebCommon.Extinctions.TaskExtinctions.ShowProcessing(_fdm.VoucherPost(this.Voucher), this);

                ShowMessage(message);

                // Reloaded so the form reflects the voucher's state after posting.
                await BeginEdit();
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        private async Task Delete()
        {
            try
            {
                // Unsaved vouchers have nothing to delete, and the user must confirm before the
                // voucher is sent to the recycle bin and the page returns to the voucher route.
                if (this.Voucher.Id == Guid.Empty)
                    return;

                var response = await MessageBox.ShowDeleteResponseAsync(this.Voucher.Code.ToString());

                if (!response.IsConfirmed)
                    return;

                var message = await _fdm.RemoveToRecycle(this.Voucher);
                ShowMessage(message);

                NavigateTo(PageRoutes.Voucher, PageMode, false);
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }
        #endregion

        #region Component Events Invoice Vouchers
        private async Task DxTabPageInvoices_Click(TabClickEventArgs args)
        {
            try
            {
                await addInvoiceVoucher();
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        private async Task addInvoiceVoucher()
        {
            // Works on the item row focused in the voucher items grid and does nothing when no row
            // is focused; the current invoice vouchers are passed in along with the voucher's
            // branch.
            if (VoucherItemsGrid.GetFocusedRowIndex() < 0) return;
            var voucherItem = this.Voucher.VoucherItems[VoucherItemsGrid.GetFocusedRowIndex()];
            this.Voucher.InvoiceVouchers = await _fdm.GetInvoiceVouchersBy(this.Voucher.Id, voucherItem.Account, voucherItem.CustomerSupplier,
                                                                           this.Voucher.VoucherKind, _invoice, this.Voucher.InvoiceVouchers, Voucher.Branch);

            // With a preset invoice and a positive AmountLeft, for example 250, the first invoice
            // row gets AmountPaid 250 and is marked to pay the amount left before the list is
            // refreshed.
            if (this.Voucher.InvoiceVouchers != null && this.Voucher.InvoiceVouchers.Count > 0
                && _invoice != null && _amountLeft > 0)
            {
                this.Voucher.InvoiceVouchers[0].AmountPaid = _amountLeft;
                this.Voucher.InvoiceVouchers[0].PayAmountLeft = true;
            }

            await _fdm.RefreshInvoiceVoucherList(this.Voucher);
        }

        private void InvoiceVouchersGrid_CustomizeEditModel(DevExpress.Blazor.GridCustomizeEditModelEventArgs e)
        {
            try
            {
                //We can't use ShallowCopy because it binds the copied object directly to the row cells, and the data in the grid changes before we can validate it. In this case, the validation we perform here has no effect.
                e.EditModel = e.DataItem;
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        private async Task InvoiceVouchersGrid_EditModelSaving(GridEditModelSavingEventArgs e)
        {
            try
            {
                // Writes the edited values onto the row's data item and re-renders the page.
                e.CopyChangesToDataItem();
                StateHasChanged();
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        //used to select all pending amount
        private async Task CbSelectInvoice_CheckedChanged(bool value, InvoiceVoucherVO rowModel)
        {
            // The flag is set on the row first, and VoucherFDM then recomputes with it, given the
            // voucher's invoice vouchers, its items and the current payment-detail list.
            rowModel.PayAmountLeft = value;

            await _fdm.InvoiceVoucher_CellValueChanged(this.Voucher, rowModel, nameof(rowModel.PayAmountLeft),
                                                 this.Voucher.InvoiceVouchers, this.Voucher.VoucherItems, InvoiceItemVoucherList);

            StateHasChanged();
        }
        #endregion Component Events Invoice Vouchers

        #region Component Events Payment Details
        /// <summary>
        /// Event handler for the 'Click' event of the Payment Details tab on PageVoucher.
        /// Refreshes the invoice item vouchers and adjusts the UI grid accordingly.    
        /// </summary>
        private async Task DxTabPagePaymentDetails_Click()
        {
            try
            {
                await PaymentDetailsRefresh();
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        /// <summary>
        /// Fetches required information against selected row of InvoiceVoucherVO to update displayed payment details grid.
        /// </summary>
        private async Task PaymentDetailsRefresh()
        {
            // Returns quietly when there is no voucher, no invoice vouchers, no invoices grid or
            // no focused invoice row.
            if (this.Voucher == null || this.Voucher.InvoiceVouchers == null || this.Voucher.InvoiceVouchers.Count <= 0 || InvoiceVouchersGrid == null || InvoiceVouchersGrid.GetFocusedRowIndex() < 0)
                return;

            InvoiceVoucherVO invoiceVoucher = this.Voucher.InvoiceVouchers[InvoiceVouchersGrid.GetFocusedRowIndex()];
            //showing vouchers of invoice
            if (invoiceVoucher == null || invoiceVoucher.Invoice == null) return;

            // Item vouchers are fetched only when the invoice already has vouchers; the result is
            // stored on the page list and on the focused invoice row.
            if (invoiceVoucher.Invoice.InvoiceVouchers != null && invoiceVoucher.Invoice.InvoiceVouchers.Count > 0)
            {
                InvoiceItemVoucherList = await _fdm.GetInvoiceItemVouchers(invoiceVoucher.Invoice, invoiceVoucher);
                invoiceVoucher.InvoiceItemVouchers = InvoiceItemVoucherList;
            }
        }
        #endregion Component Events Payment Details
    }
}
