/*
 * Runs a Blazor page for viewing and editing one lease, backed by a LeaseFDM instance. On
 * initialization it loads an optional voucher from the query string, then the receipt-voucher menu
 * permission, then the lease itself through beginEdit: an existing lease by route id, a lease
 * converted from a lease request, or a new lease. Changes to tenant, unit, dates, day count, daily
 * fee and rental kind flow through daysCalc, LeaseRentalCalculation and GetRealOnlyValues to
 * recompute days, rental value, revenue split and taxes on the shared Lease object. Toolbar and
 * button handlers save, delete, create, renew or check out through LeaseFDM and mostly reload with
 * beginEdit. realEstateSetting must be loaded before any day calculation runs.
 */
using Business.Commons;
using Data.CommonMethods;
using Data.Localization;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Online;
using Data.VO.RealEstate;
using Data.VO.Settings;
using DevExpress.Blazor;
using FDM.Accounts;
using FDM.Online;
using FDM.RealEstate;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WebCommon.Base;
using WebCommon.Extinctions;
using WebCommon.Services.Page;
using WebControls.Base;
using WebControls.Controls.ToolStrip;
using WebControls.Extinctions;
using static Data.VO.Online.WebMenuVO;

namespace WebRealEstate.Components.Pages.Leases
{
    [PageInfo(Data.VO.Online.WebMenuVO.PageRoutes.Lease)]
    [Route("/RealEstate/Leases/Lease/{Id}")]
    public partial class PageLease : PageBase
    {
        private CommonVO.ViewMode ViewMode { get; set; }
        [SupplyParameterFromQuery]
        public string LeaseRequest { get; set; }
        public bool Enabled { get; set; }

        /// <summary>
        /// True only when a lease is loaded and its status is Finished; a null Lease yields false.
        /// </summary>
        private bool IsCheckOut
        {
            get
            {
                return Lease?.Status==LeaseVO.Statuses.Finished;
            }
        }
        /// <summary>
        /// True only when a lease is loaded and its status is Inprogress; a null Lease yields
        /// false.
        /// </summary>
        private bool IsInprogress
        {
            get
            {
                return Lease?.Status == LeaseVO.Statuses.Inprogress;
            }
        }

        /// <summary>
        /// Write-only query parameter: the value goes to ValidateQueryGuidParameter, whose callback
        /// stores the parsed Guid in VoucherId for InitializeQuery to read.
        /// </summary>
        [SupplyParameterFromQuery]
        public string qV
        {
            set
            {
                CommonExtinctions.ValidateQueryGuidParameter(value, NavigationManager, "Voucher", (Guid guid) => VoucherId = guid);
            }
        }

        #region Variable
        /// <summary>
        /// Single data-access object shared by every load, save and lookup call on this page.
        /// </summary>
        private LeaseFDM _fdm = new();
        /// <summary>
        /// Loaded once and reused; beginEdit and CheckReceiveVoucherPermission each fetch it only
        /// when it is still null.
        /// </summary>
        private RealEstateSettingVO realEstateSetting;
        /// <summary>
        /// The lease being edited; handlers both mutate it in place and replace it with objects
        /// returned by LeaseFDM.
        /// </summary>
        private LeaseVO Lease = new();
        public IList<VoucherVO> ChequeVouchers = new List<VoucherVO>();
        private IGrid VoucherCashGrid;
        private IGrid VoucherChequeGrid;
        private VoucherVO _voucher;
        private Guid? VoucherId;
        private VoucherGridFocusedRow VoucherGridFocused;
        #endregion

        #region Initialization
        public PageLease()
        {
            FormID = "frmLeaseItem";
        }

        /// <summary>
        /// Order matters: the voucher query runs first so _voucher is set, the permission check
        /// also caches realEstateSetting, and only then does beginEdit load the lease.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                await InitializeQuery().ShowProcessing(this, "Processing", "Retrieve Queries....");
                await InitializeComponent().ShowProcessing(this);
                await beginEdit(true);
                StateHasChanged();
            }
            catch (Exception e)
            {
                await Task.Delay(50);
                ShowException(e, "Error");
            }
        }
        #endregion Initialization

        #region Query
        /// <summary>
        /// Fetches a voucher only when the query string supplied one through the qV setter.
        /// </summary>
        private async Task InitializeQuery()
        {
            if (VoucherId != null)
                _voucher = await _fdm.GetVoucherBy((Guid)VoucherId);
        }
        #endregion Query

        private async Task InitializeComponent()
        {
           await CheckReceiveVoucherPermission();
        }
        #region Attributes
        /// <summary>
        /// On the first render only, Regular users lose permission for the Save and Delete toolbar
        /// buttons; other user kinds keep the defaults.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                if (CurrentOnlineUser.UserKind == OnlineUserVO.OnlineUserKind.Regular)
                {
                    ToolStripCard[ToolStrip.ToolStripButtonType.Save].HasPermission = false;
                    ToolStripCard[ToolStrip.ToolStripButtonType.Delete].HasPermission = false;
                }
            }
            await base.OnAfterRenderAsync(firstRender);
        }
        #endregion Attributes

        #region BeginEdit
        /// <summary>
        /// With FetchObject false, the lease is not reloaded; only the Save state, the check-out
        /// date default and the derived values are refreshed on the current Lease.
        /// </summary>
        async Task beginEdit(bool FetchObject = false)
        {
            if (realEstateSetting == null)
                realEstateSetting = await _fdm.GetRealEstateSetting();

            if (FetchObject)
            {
                var id = this.GetEntityId();

                // A non-empty route id means an existing lease: it is loaded, given the setting,
                // and its tenant account and payments are refreshed.
                if (id != null && id != Guid.Empty)
                {
                    Lease = await _fdm.GetLeaseBy((Guid)id).ShowProcessing(this);
                    Lease.RealEstateSetting=realEstateSetting;
                    await GetTenantAccount();
                    Lease.Vouchers?.UnproxyList();
                    await paymentsRefresh();
                }
                else
                {
                    // Without a route id, a LeaseRequest query value that parses to a non-empty
                    // Guid is converted into a lease; any other non-empty value redirects to the
                    // lease request page.
                    if (!string.IsNullOrEmpty(LeaseRequest))
                    {
                        if (Guid.TryParse(LeaseRequest, out var leaseRequestId) && leaseRequestId != Guid.Empty)
                        {
                            Lease = await _fdm.ConvertLeaseRequestToLease(leaseRequestId).ShowProcessing(this);
                        }
                        else
                        {
                            NavigateTo(PageRoutes.LeaseRequest);
                        }
                    }
                    else
                    {
                        Lease = await _fdm.GetNewLease().ShowProcessing(this);
                    }
                    // Every fetched lease gets the cached setting, whether existing, converted or
                    // new.
                    Lease.RealEstateSetting = realEstateSetting;
                }
            }
            // Save stays enabled unless the lease is Finished, matching what btnCheckOut_Click
            // does after a check-out.
            ToolStripCard?[ToolStrip.ToolStripButtonType.Save].Enabled = !(Lease.Status == LeaseVO.Statuses.Finished);
            // A lease without a check-out date defaults to its end date.
            Lease.CheckOutDate ??= Lease.EndDate;
            await GetRealOnlyValues();
        }
        #endregion BeginEdit

        #region LookupEdit
        /// <summary>
        /// Does nothing without a loaded voucher; if the voucher is not already on the lease, it
        /// gets the next Code and Number after the highest among the lease vouchers whose Id is
        /// Guid.Empty, e.g. codes 3 and 5 give 6.
        /// </summary>
        private void BindVoucherToLease()
        {
            if (_voucher == null)
                return;

            Lease.Vouchers ??= new List<VoucherVO>();
            if (!Lease.Vouchers.Any(o => o.Id == _voucher.Id))
            {
                _voucher.Code = Lease.Vouchers.Where(o => o.Id == System.Guid.Empty)
                .OrderByDescending(o => o.Code).First().Code + 1;
                _voucher.Number = Lease.Vouchers.Where(o => o.Id == System.Guid.Empty)
                .OrderByDescending(o => o.Number).First().Number + 1;
            }
        }
        #endregion LookupEdit

        #region Actions
        /// <summary>
        /// For a saved lease the title lists code, tenant, unit and last editor; the
        /// null-conditional accesses keep missing related records from throwing.
        /// </summary>
        private string GetPageTitle()
        {
            if (Lease != null && Lease?.Id != Guid.Empty)
            {
                return $"{HelperName.LeaseContract} : {Lease.Code}, {Lease.Tenant?.Name}, {Lease.RealEstateUnit?.Name}, User last edited:{Lease.UserEdited?.Name}";
            }
            else
            {
                return $"{Resources.PageLease}{(Lease?.Id==null || Lease?.Id!=System.Guid.Empty ? "- " + Lease.Code : Resources.New)}";
            }
        }

        /// <summary>
        /// Only a saved lease can start a maintenance request; the new request route carries the
        /// lease, unit and tenant ids as query values Lease, Unit and Customer.
        /// </summary>
        async Task AddNewMaintenanceRequest()
        {
            if (Lease == null || Lease.Id == Guid.Empty)
                return;

            var id = await _fdm.GetDefaultMaintenanceRequestPropertyId();
            var route = RouteManager.GetRouteNew(PageRoutes.MaintenanceRequest, id);
            var newLink = Microsoft.AspNetCore.WebUtilities.QueryHelpers.AddQueryString(route,
                new Dictionary<string, string>() { { "Lease", Lease.Id.ToString() }
                    , { "Unit", Lease.RealEstateUnit.Id.ToString() },
                    { "Customer", Lease.Tenant.Id.ToString() }
             });
             // forceLoad is false, so navigation stays within the running app.
             NavigationManager.NavigateTo(newLink, false);
        }
        #endregion Actions

        #region ToolStrip
        /// <summary>
        /// Delete does nothing for an unsaved lease; Print hands the lease to the toolbar as its
        /// data source; Save persists, updates the URL with the stored id and reloads the lease so
        /// the page shows the saved state.
        /// </summary>
        async Task ToolStrip_ButtonClick(ToolStripButtonClickEventArgs e)
        {
            try
            {
                switch (e.ButtonType)
                {
                    case ToolStrip.ToolStripButtonType.Delete:
                        if (Lease.Id == Guid.Empty)
                            return;
                        string msg = await _fdm.Delete(Lease);
                        NavigateTo(PageRoutes.Lease);
                        ShowMessage(msg);
                        break;
                    case ToolStrip.ToolStripButtonType.Print:
                        e.DataSource = Lease;
                        break;
                    case ToolStrip.ToolStripButtonType.Save:
                        string saveMsg = await _fdm.Persist(Lease).ShowProcessing(this);
                        ShowMessage(saveMsg);
                        await UpdateBrowserUrl(PageRoutes.Lease, Lease.Id);
                        StateHasChanged();
                        await beginEdit(true);
                        StateHasChanged();
                        break;
                }
            }
            catch (Exception error)
            {
                
                ShowException(error, "Error");
            }
        }

        private async Task btnCreateLease_Click(MouseEventArgs args)
        {
            try
            {
                if (Lease == null)
                {
                    return;
                }
                if (Lease.Id == Guid.Empty)
                {
                    // For a new lease whose creation start time is recorded but end time is not,
                    // the end time is stamped now before creation.
                    if (Lease.CreationStartDateTime != null)
                    {
                        if (Lease.CreationEndDateTime == null)
                        {
                            Lease.CreationEndDateTime = DateTime.Now;
                        }
                    }
                }

                // CreateLease works on a clone, and the clone then becomes Lease, so the page
                // shows whatever CreateLease set on it; the URL gets no id if it is still
                // Guid.Empty.
                var lease=Lease.EntityClone();
                string msg = await _fdm.CreateLease(lease);
                Lease = lease;
                await UpdateBrowserUrl(PageRoutes.Lease,Lease.Id==Guid.Empty?null:Lease.Id);
                ShowMessage(msg);
                await beginEdit(true);
            }
            catch (Exception e)
            {
                ShowException(e, "Error");
            }
        }
        /// <summary>
        /// RenewLease returns the lease that replaces the current one; beginEdit is called without
        /// fetching, so the returned object is recalculated rather than reloaded by id.
        /// </summary>
        private async Task btnRenew_Click(MouseEventArgs args)
        {
            try
            {
                Lease = await _fdm.RenewLease(Lease);
                await UpdateBrowserUrl(PageRoutes.Lease, Lease.Id == Guid.Empty ? null : Lease.Id);
                await beginEdit();

            }
            catch (Exception e)
            {
                ShowException(e, "Error");
            }
        }

        /// <summary>
        /// The check-out runs only after the user confirms the warning text built from the current
        /// lease; afterwards Save is disabled since the lease is no longer editable.
        /// </summary>
        private async Task btnCheckOut_Click(MouseEventArgs args)
        {
            try
            {
                string msg = _fdm.GetCheckOutMessage(this.Lease);
                var confirmation1 = await MessageBox.ShowWarningConfirmationAsync(msg,
                    "Check Out Lease", "Yes", "No");

                if (!confirmation1)
                    return;

                msg = await _fdm.CheckOutLease(this.Lease);
                await UpdateBrowserUrl(PageRoutes.Lease, Lease.Id);
                ToolStripCard[ToolStrip.ToolStripButtonType.Save].Enabled=false;
                ShowMessage(msg);
            }
            catch (Exception e)
            {
                ShowException(e, "Error");
            }
        }


        #endregion

    

        #region Lease
        /// <summary>
        /// A selected tenant is re-read in full by Id before its account is looked up; clearing the
        /// selection clears both tenant and account.
        /// </summary>
        async Task OnTenantChanged(CustomerSupplierVO tenant)
        {
            try
            {
                if (tenant != null)
                {
                    tenant = await new CustomerSupplierFDM().GetCustomerSupplierBy(tenant.Id);
                    Lease.TenantAccount = await _fdm.GetCustomerSupplierAccount(tenant);
                    Lease.Tenant = tenant;
                }
                else
                {
                    Lease.TenantAccount = null;
                    Lease.Tenant = null;
                }
            }
            catch (Exception e)
            {
                
                ShowException(e, "Error");
            }
        }
        /// <summary>
        /// A selected unit is reloaded by Id, then values are recalculated before the unit's
        /// accounts and taxes are copied; the tax readers recalculate again with the new
        /// percentages. Clearing the unit leaves previously copied accounts and taxes on the lease.
        /// </summary>
        async Task OnPropertyUnitChanged(RealEstateUnitVO realEstateUnit)
        {
            try
            {
                if (realEstateUnit != null)
                {
                    Lease.RealEstateUnit = await _fdm.GetRealEstateUnit(realEstateUnit.Id);

                    await LeaseCalculation();
                    await LoadRealEstateUnit();
                    await LoadRealEstateTax();
                }
                else
                {
                    Lease.RealEstateUnit = null;
                }
            }
            catch (Exception e)
            {
                
                ShowException(e, "Error");
            }
        }

        /// <summary>
        /// Needs both a unit and its real estate; the property tax is applied before the management
        /// tax.
        /// </summary>
        async Task LoadRealEstateTax()
        {
            if (Lease.RealEstateUnit == null || Lease.RealEstateUnit.RealEstate == null)
                return;

            await readLeasePropertyTax(Lease.RealEstateUnit.RealEstate.PropertySaleTaxItem);
            await readLeaseManagementTax(Lease.RealEstateUnit.RealEstate.ManagementSaleTaxItem);
        }
        /// <summary>
        /// A null tax leaves all management tax fields unchanged.
        /// </summary>
        async Task readLeaseManagementTax(TaxVO managementTax)
        {
            if (managementTax == null)
                return;

            Lease.ManagementTax = managementTax;
            Lease.ManagementTaxAccount = managementTax?.AccountTax;
            Lease.ManagementTaxPercentage = managementTax.PercentageTax;
            await GetRealOnlyValues();
        }
        /// <summary>
        /// The tax account is assigned before the null check, so a null tax clears the account but
        /// keeps the old tax and percentage.
        /// </summary>
        async Task readLeasePropertyTax(TaxVO propertyTax)
        {
            Lease.PropertyTaxAccount = propertyTax?.AccountTax;

            if (propertyTax == null)
                return;

            Lease.PropertyTax = propertyTax;
            Lease.PropertyTaxPercentage = propertyTax.PercentageTax;
            await GetRealOnlyValues();
        }
        /// <summary>
        /// The real estate's management revenue value is copied only for a new lease, so a saved
        /// lease keeps its stored value; the revenue, owner, insurance and other-fee accounts are
        /// always copied from the real estate.
        /// </summary>
        async Task LoadRealEstateUnit()
        {
            if (Lease.RealEstateUnit == null)
                return;

            if (Lease.Id == Guid.Empty)
                Lease.ManagementRevenueValue = Lease.RealEstateUnit.RealEstate.ManagementRevenueValue;
            await GetTenantAccount();
            Lease.PropertyOwner = Lease.RealEstateUnit.RealEstate.PropertyOwner;
            Lease.PropertyRevenue = Lease.RealEstateUnit.RealEstate.PropertyRevenue;
            Lease.UnearnedRevenue = Lease.RealEstateUnit.RealEstate.UnearnedRevenue;
            Lease.InsuranceAccount = Lease.RealEstateUnit.RealEstate.TenantInsurance;
            Lease.ManagementRevenue = Lease.RealEstateUnit.RealEstate.ManagementRevenue;
            Lease.OtherFeeAccount= Lease.RealEstateUnit.RealEstate.OtherRevenue;

        }

        /// <summary>
        /// Shared by beginEdit and LoadRealEstateUnit to resolve the account for the current
        /// Lease.Tenant.
        /// </summary>
        private async Task GetTenantAccount()
        {
            Lease.TenantAccount = await _fdm.GetCustomerSupplierAccount(Lease.Tenant).ShowProcessing(this);
        }

        async Task LeaseCalculation()
        {
            await GetRealOnlyValues().ShowProcessing(this);
        }

        /// <summary>
        /// Recomputes derived amounts on Lease. Insurance stays only for New leases, or for Renew
        /// leases with IsPreviousInsuranceReturn set. Earned revenue is rental value minus the
        /// unearned amount from LeaseFDM, e.g. 1000 and 300 give 700.
        /// </summary>
        async Task GetRealOnlyValues()
        {
            Lease.Vouchers?.UnproxyList();
            if (Lease.Kind != LeaseVO.Kinds.New)
            {
                if (Lease.Kind != LeaseVO.Kinds.Renew || !Lease.IsPreviousInsuranceReturn)
                    Lease.Insurance = 0;
            }
            Lease.UnearnedRevenueAmount = await _fdm.GetUnearnedRevenueAmount(Lease);
            Lease.EarnedRevenueAmount = Lease.RentalValue - Lease.UnearnedRevenueAmount;

            // Units whose type uses ChannelTax carry no property tax at all.
            var channelTax = Lease.RealEstateUnit?.UnitType != null &&
                Lease.RealEstateUnit?.UnitType.TaxKind == RealEstateTemplateVO.TaxKinds.ChannelTax;
            if (channelTax)//at channels tax must be none
            {
                Lease.PropertyTax = null;
                Lease.PropertyTaxPercentage = 0;
                Lease.PropertyTaxAmount = 0;
            }
            else
            {
                // A typed amount with no percentage derives the percentage first, then the amount
                // is recomputed from it: rental 1000 with tax amount 150 gives 15%, then 1000 * 15
                // / 100 = 150.
                if (Lease.PropertyTaxAmount > 0 &&
                Lease.PropertyTaxPercentage == 0)
                {
                    Lease.PropertyTaxPercentage = 100 * Lease.PropertyTaxAmount / Lease.RentalValue;
                }

                if (Lease.PropertyTaxPercentage > 0)
                {
                    Lease.PropertyTaxAmount = Lease.RentalValue * Lease.PropertyTaxPercentage / 100;
                }
            }

            // Management tax is based on management revenue plus other fee: revenue 100 and fee 20
            // at 15% give 18. With a zero percentage the amount becomes 0.
            if (Lease.ManagementTaxAmount > 0
                && Lease.ManagementTaxPercentage == 0)
            {
                Lease.ManagementTaxPercentage = 100 * Lease.ManagementTaxAmount / (Lease.ManagementRevenueValue+ Lease.OtherFee);
            }
            Lease.ManagementTaxAmount = (Lease.ManagementRevenueValue + Lease.OtherFee) * Lease.ManagementTaxPercentage / 100;
        }
        private void ShowVoucherDetails()
        {
            var voucher = Lease.EntryVoucherCheckOut;
        }
        void cbIsTaxRefund_CheckedChanged(bool isTaxRefund)
        {
            try
            {
                this.Lease.IsTaxRefund = isTaxRefund;
            }
            catch (Exception e)
            {
                
                ShowException(e, "Error");
            }
        }
        void cbIsInsuranceReturn_CheckedChanged(bool isInsuranceReturn)
        {
            try
            {
                this.Lease.IsInsuranceReturn = isInsuranceReturn;
            }
            catch (Exception e)
            {
                
                ShowException(e, "Error");
            }
        }
        void CheckOutDate_DateChanged(DateTime? checkOutDate)
        {
            try
            {
                this.Lease.CheckOutDate = checkOutDate;
            }
            catch (Exception e)
            {
                
                ShowException(e, "Error");
            }
        }
        /// <summary>
        /// Date edits recompute days and rental value first so the tax and revenue step sees the
        /// new rental value.
        /// </summary>
        async Task LeaseDates_DateChanged()
        {
            try
            {
                LeaseRentalCalculation();
                await LeaseCalculation();
            }
            catch (Exception e)
            {
                
                ShowException(e, "Error");
            }
        }

        /// <summary>
        /// The end date is set so daysCalc returns the typed count: with PlusOne, 10 days gives
        /// start plus 9, and 9 + 1 = 10; with Normal, start plus 10.
        /// </summary>
        async Task tbDaysNumber_ValueChanged(int daysNumber)
        {
            try
            {
                Lease.EndDate = Lease.StartDate.AddDays(realEstateSetting.DaysCalculationType == RealEstateSettingVO.DaysCalculationTypes.PlusOne ? daysNumber - 1 : daysNumber);
                LeaseRentalCalculation();
                await LeaseCalculation();
            }
            catch (Exception e)
            {
                
                ShowException(e, "Error");
            }
        }

        /// <summary>
        /// Recalculates directly through GetRealOnlyValues, without the processing indicator that
        /// LeaseCalculation shows.
        /// </summary>
        async Task tbDailyRentalFee_ValueChanged(decimal dailyRentalFee)
        {
            try
            {
                Lease.DailyRentalFee = dailyRentalFee;
                LeaseRentalCalculation();
                await GetRealOnlyValues();
            }
            catch (Exception e)
            {
                
                ShowException(e, "Error");
            }
        }
        /// <summary>
        /// Each rental kind sets a fixed span from the start date; e.g. Monthly gives start plus
        /// 30, which daysCalc counts as 31 under PlusOne and 30 under Normal.
        /// </summary>
        async Task cbRentalKind_ValueChanged(RentPriceVO.RentalKinds rentalKind)
        {
            try
            {
                Lease.RentalKind = rentalKind;
                switch (Lease.RentalKind)
                {
                    case RentPriceVO.RentalKinds.Daily:
                        Lease.EndDate = Lease.StartDate;
                        break;
                    case RentPriceVO.RentalKinds.Weekly:
                        Lease.EndDate = Lease.StartDate.AddDays(7);
                        break;
                    case RentPriceVO.RentalKinds.Monthly:
                        Lease.EndDate = Lease.StartDate.AddDays(30);
                        break;
                    case RentPriceVO.RentalKinds.SemiAnnually:
                        Lease.EndDate = Lease.StartDate.AddDays(182);
                        break;
                    case RentPriceVO.RentalKinds.Annually:
                        Lease.EndDate = Lease.StartDate.AddDays(364);
                        break;
                    default:
                        break;
                }
                daysCalc();
                // The unit's first price for this rental kind replaces the rental value; with no
                // match the current value is kept.
                if (Lease.RealEstateUnit != null && Lease.RealEstateUnit.RentPrices.Count > 0)
                {
                    Lease.RentalValue = Lease.RealEstateUnit.RentPrices.FirstOrDefault(o => o.RentalKind == Lease.RentalKind)?.Price ?? Lease.RentalValue;
                }
                await LeaseCalculation();
            }
            catch (Exception e)
            {
                
                ShowException(e, "Error");
            }
        }
        /// <summary>
        /// Rental value is daily fee times days, e.g. 50 * 10 = 500; when the real estate charges
        /// management revenue as a Rate, a value of 5 gives 5 / 100 * 500 = 25.
        /// </summary>
        void LeaseRentalCalculation()
        {
            try
            {
                var daysNumber=daysCalc();
                    
                // A negative count moves the end date to one day after the start and recounts.
                if (daysNumber<0)
                {
                    Lease.EndDate=Lease.StartDate.AddDays(1);
                    daysNumber=daysCalc();
                }

                Lease.RentalValue = Lease.DailyRentalFee * daysNumber;
                if (Lease.RealEstateUnit != null && Lease.RealEstateUnit.RealEstate.ManagementRevenueKind ==
                    RealEstateVO.ManagementRevenueKinds.Rate)
                {
                    Lease.ManagementRevenueValue= Lease.RealEstateUnit.RealEstate.ManagementRevenueValue/100 * Lease.RentalValue;
                }
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Counts days between start and end, adding one under PlusOne; with neither calculation
        /// type the previous DaysNumber is returned unchanged.
        /// </summary>
        int daysCalc()
        {
            if (realEstateSetting.DaysCalculationType == RealEstateSettingVO.DaysCalculationTypes.PlusOne)
            {
                Lease.DaysNumber = (Lease.EndDate - Lease.StartDate).Days + 1;
            }
            else if (realEstateSetting.DaysCalculationType == RealEstateSettingVO.DaysCalculationTypes.Normal)
            {
                Lease.DaysNumber = (Lease.EndDate - Lease.StartDate).Days;
            }
            // An end date before the start is reset to the start plus one day and recounted, so
            // the result becomes 2 under PlusOne or 1 under Normal.
            if (Lease.DaysNumber < 0)
            {
                try
                {
                    Lease.DaysNumber = 0;
                    Lease.EndDate = Lease.StartDate.AddDays(1);
                    daysCalc();
                }
                catch (Exception e)
                {
                    ShowException(e, "Error");
                }
            }

            return Lease.DaysNumber;
        }
        #endregion Lease

        OnlineUserWebMenuVO ReceiveVoucherPermission { get; set; }

        /// <summary>
        /// Uses the setting's voucher property id, else the default receipt voucher property id, to
        /// look up the current user's menu entry for the voucher page; errors are shown without
        /// stopping initialization.
        /// </summary>
        async Task CheckReceiveVoucherPermission()
        {
            try
            {
                if (realEstateSetting==null)
                    realEstateSetting= await _fdm.GetRealEstateSetting();
                var id=realEstateSetting.VoucherProperty?.Id ??
                    await _fdm.GetVoucherPropertyDefaultId(VoucherVO.VoucherKinds.Receipt);
                ReceiveVoucherPermission =await new WebMenuFDM().GetOnlineUserWebMenuBy(PageRoutes.Voucher,id.ToString());
            }
            catch (Exception e)
            {
                ShowException(e, "Error");
            }
        }
    }
}
