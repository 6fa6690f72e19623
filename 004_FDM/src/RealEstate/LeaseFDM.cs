/*
 * Exposes the lease screens' operations as thin async wrappers that pass each request straight to
 * the lease, unit, voucher, invoice, request and maintenance business objects or data-access
 * objects. Every method builds a fresh helper object for its single call, so the facade itself
 * keeps no state between calls. Most methods read their filter values from a nested Search object
 * and pass them on by position, with some arguments fixed. Their results come back unchanged,
 * apart from the single-lease lookup that takes the first row, and the voucher-property lookup
 * that takes one property of the settings.
 */
using Business.Accounts;
using Business.Maintenance;
using Business.RealEstate;
using Business.Store;
using Data;
using Data.DAO.Accounts;
using Data.DAO.RealEstate;
using Data.DAO.Settings;
using Data.DAO.Store;
using Data.DAO.UserAccess;
using Data.VO.Accounts;
using Data.VO.HR;
using Data.VO.Maintenance;
using Data.VO.RealEstate;
using Data.VO.Store;
using Data.VO.UserAccess;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace FDM.RealEstate
{
    public class LeaseFDM : FDMBase
    {
        /// <summary>
        /// Filter criteria for lease lists, reports and dashboard charts; Code, From, To and Branch
        /// come from BaseFromToSearch. The Boolean members are passed through to the lease report
        /// as flags naming the payment and cheque totals the caller asks for.
        /// </summary>
        public class Search : BaseFromToSearch
        {
            public int FromCode { get; set; }
            public int ToCode { get; set; }
            public Guid ParentId { get; set; }
            public Guid UnitTypeId { get; set; }
            public CostCenterVO CostCenter { get; set; }
            public CustomerSupplierVO Tenant { get; set; }
            public RentPriceVO.RentalKinds? RentalKind { get; set; }
            public RealEstateUnitVO RealEstateUnit { get; set; }
            public LeaseVO.Statuses? Status { get; set; }
            public LeaseVO.Kinds? Kind { get; set; }
            public LeaseVO.DateSearch DateSearch { get; set; }
            public LeaseVO.LeaseDateSearch LeaseDateSearch { get; set; }
            public Boolean PaymentCashCount { get; set; }
            public Boolean CashTotal { get; set; }
            public Boolean PaymentChequeCount { get; set; }
            public Boolean ChequeTotal { get; set; }
            public Boolean YearlyRentalPrice { get; set; }
            public Boolean ReturnedChequeCount { get; set; }
            public Boolean ReturnedChequeAmount { get; set; }
            public Boolean PDCCount { get; set; }
            public Boolean PDCAmountLeft { get; set; }
            public Boolean CollectdChequeCount { get; set; }
            public Boolean CollectdChequeAmountPaid { get; set; }

            /// <summary>
            /// Starts as an empty list, so callers that never set it pass an empty collection
            /// rather than null.
            /// </summary>
            public List<Guid> RealEstateIds { get; set; } = [];
        }


        /// <summary>
        /// Fixes the unit status to Active and passes an empty string, Guid.Empty and nulls for the
        /// criteria this screen does not filter on; only parent, code range, branch and real-estate
        /// ids come from the search.
        /// </summary>
        public async Task<IList<RealEstateUnitVO>> GetAvailableRealEstateUnits(Search search)
            => await new RealEstateUnitBE().GetAvailableRealEstateUnits(search.ParentId, search.Code,
            search.FromCode, search.ToCode, null, search.Branch, "", RealEstateUnitVO.Statuses.Active, Guid.Empty,
            null, search.RealEstateIds);

        /// <summary>
        /// Passes Guid.Empty in the lease-id position, where GetLeaseReportBy below passes one
        /// lease's id, and forwards every Boolean flag from the search as the caller set it.
        /// </summary>
        public async Task<IList<LeaseVO>> GetMainLeaseReportBy(Search search) => await new LeaseBE().GetLeaseReportBy(search.Code, search.From, search.To,
            search.ParentId, search.FromCode, search.ToCode, search.CostCenter, search.Tenant, search.RentalKind, search.RealEstateUnit,
            search.Status, search.Kind, search.DateSearch, search.UnitTypeId, search.RealEstateIds, Guid.Empty,
            search.PaymentCashCount, search.CashTotal, search.PaymentChequeCount, search.ChequeTotal, search.YearlyRentalPrice,
            search.ReturnedChequeCount, search.ReturnedChequeAmount, search.PDCCount, search.PDCAmountLeft,
            search.CollectdChequeCount, search.CollectdChequeAmountPaid);

        public async Task<ArrayList> GetLeasesDashboard(Search search)
             => await new LeaseBE().GetLeasesDashboard(search.From, search.To, search.RealEstateIds, search.Branch);

        public async Task<string> LeaseUpdateClassification(LeaseVO lease) => await new LeaseBE().LeaseUpdateClassification(lease);

        public async Task<String> Delete(LeaseVO lease) => await new LeaseBE().Delete(lease);

        public async Task<LeaseVO> GetFirstLease() => await new LeaseDAO().GetFirstLease();

        public async Task<LeaseVO> GetLeaseByNumber(Int32 number) => await new LeaseDAO().GetLeaseByNumber(number);

        public async Task<LeaseVO> GetLastLease() => await new LeaseDAO().GetLastLease();

        public async Task<LeaseVO> GetNewLease() => await new LeaseBE().GetNewLease();

        public async Task<RealEstateUnitVO> GetRealEstateUnit(Guid id) => await new RealEstateUnitDAO().GetBy(id);

        public async Task<string> Persist(LeaseVO lease) => await new LeaseBE().Persist(lease);

        public async Task<LeaseVO> GetLeaseBy(Guid leaseId) => await new LeaseDAO().GetLeaseBy(leaseId);

        /// <summary>
        /// Always calls the voucher business object with true as its second argument.
        /// </summary>
        public async Task<String> RemoveToRecycle(VoucherVO voucher) => await new VoucherBE().RemoveToRecycle(voucher, true);
        
        /// <summary>
        /// The null-conditional returns null when no real-estate setting is stored, instead of
        /// throwing.
        /// </summary>
        public async Task<VoucherPropertiesVO> GetVoucherProperty() => (await new RealEstateSettingDAO().GetRealEstateSetting())?.VoucherProperty;
        
        public async Task<decimal> GetUnearnedRevenueAmount(LeaseVO lease) => await new LeaseBE().GetUnearnedRevenueAmount(lease);

        public async Task<String> CreateLease(LeaseVO lease) => await new LeaseBE().CreateLease(lease);

        public async Task<Guid> GetVoucherIdByCode(int voucherCode, Guid voucherPropertyId) => await new VoucherDAO().GetVoucherIdByCode(voucherCode, voucherPropertyId);

        public async Task<String> CheckOutLease(LeaseVO lease) => await new LeaseBE().CheckOutLease(lease);

        /// <summary>
        /// Always calls the lease business object with true as its second argument.
        /// </summary>
        public async Task<LeaseVO> LeaseClone(LeaseVO lease) => await new LeaseBE().LeaseClone(lease, true);

        public async Task<String> ImportFromExcel(DataTable list) => await new LeaseBE().ImportFromExcel(list);

        /// <summary>
        /// Runs synchronously, unlike most members here.
        /// </summary>
        public void ResetLeaseSetting() => new LeaseBE().ResetLeaseSetting();

        /// <summary>
        /// Returns the data-access task directly without awaiting it, so any exception surfaces
        /// when the caller awaits the result.
        /// </summary>
        public Task<IList> GetLeasePaymentInfo(List<Guid> ids) => new LeaseDAO().getLeasePayments(ids);


        /// <summary>
        /// Runs the same report query as GetMainLeaseReportBy but restricted to leaseId, with fixed
        /// flags in place of the search's. By position, the five true values are cash count, cash
        /// total, cheque count, cheque total and yearly rental price, and the six false values are
        /// the returned-cheque, PDC and collected-cheque flags.
        /// </summary>
        public async Task<LeaseVO> GetLeaseReportBy(Search search, Guid leaseId)
        {
            var be = await new LeaseBE().GetLeaseReportBy(search.Code, search.From, search.To, search.ParentId, search.FromCode, search.ToCode,
                 search.CostCenter, search.Tenant, search.RentalKind, search.RealEstateUnit, search.Status, search.Kind, search.DateSearch,
                 search.UnitTypeId, search.RealEstateIds, leaseId, true, true, true, true, true, false, false, false, false, false, false);

            // A null result or an empty list both fall through and return null, so callers need
            // only a null check.
            if (be?.Count > 0) return be[0];

            return null;
        }

        public async Task<UserMenuVO> GetCurrentUserMenuFor(string formId) => await new UserMenuDAO().GetCurrentUserMenuFor(formId);

        /// <summary>
        /// The lease is passed by ref, so if the business method assigns a new object to it, the
        /// caller's variable sees that new object.
        /// </summary>
        public void CalculateDailyRentalFee(ref LeaseVO lease) { new LeaseBE().CalculateDailyRentalFee(ref lease); }

        /// <summary>
        /// The list reference is passed by ref, so a replacement list assigned by the business
        /// method reaches the caller.
        /// </summary>
        public void getLeasePayments(ref IList<LeaseVO> leases) => new LeaseBE().getLeasePayments(ref leases);

        /// <summary>
        /// Passes false for the unit-report argument; RealEstateUnitFDM.getLeasePayment lets its
        /// caller choose this value.
        /// </summary>
        public async Task<IList> getLeasePayment(List<Guid> leaseIds) => await new LeaseBE().getLeasePayments(leaseIds, false);

        public async Task<String> RemoveInvoiceToRecycle(InvoiceVO invoice) => await new InvoiceBE().RemoveToRecycle(invoice);

        public async Task<IList<LeaseAdditionalFeeVO>> GetLeaseAdditionalFees() => await new LeaseBE().GetLeaseAdditionalFees();

        public async Task<IList<LeaseReportVO>> GetChartLeasesCollectionData(Search search) => await new LeaseBE().GetLeasesCollection(search.From, search.To, search.RealEstateIds, search.Branch);

        public async Task<IList<RealEstateUnitVO>> GetChartLeasesStatusData(Search search) => await new LeaseBE().GetLeasesStatus(search.From, search.To, search.RealEstateIds, search.Branch);

        /// <summary>
        /// Differs from GetChartTaxableData only in the tax kind it passes, NonTaxable here.
        /// </summary>
        public async Task<IList<RealEstateUnitVO>> GetChartNonTaxableData(Search search) => await new RealEstateUnitBE().GetUnitTypeByTaxKind(search.From, search.To, search.RealEstateIds, search.Branch, RealEstateTemplateVO.TaxKinds.NonTaxable);

        public async Task<IList<RealEstateUnitVO>> GetChartTaxableData(Search search) => await new RealEstateUnitBE().GetUnitTypeByTaxKind(search.From, search.To, search.RealEstateIds, search.Branch, RealEstateTemplateVO.TaxKinds.Taxable);

        /// <summary>
        /// Calls the overload that takes no dates, so only real-estate ids and branch restrict it,
        /// and it returns units. The date-bounded overload below returns lease report rows.
        /// </summary>
        public async Task<IList<RealEstateUnitVO>> GetChartLeaseExpiredData(Search search) => await new LeaseBE().GetLeaseExpiredBy(search.RealEstateIds, search.Branch);

        public async Task<IList<LeaseReportVO>> GetChartLeasesData(Search search) => await new LeaseBE().GetLeaseExpiredBy(search.From, search.To, search.RealEstateIds, search.Branch);

        public async Task<String> AutoRenewLeaseList(IList<LeaseVO> leaseList) => await new LeaseBE().AutoRenewLeaseList(leaseList);
        
        public void CheckIfUserCanAutoRenewLease(LeaseVO lease) => new LeaseBE().CheckIfUserCanAutoRenewLease(lease);
        
        public String IsToBeDeleted(LeaseVO lease) => new LeaseBE().IsToBeDeleted(lease);

        public IList<LeaseAdditionalFeeVO> AddAddationalFees(IList<LeaseAdditionalFeeVO> leaseAdditionalFeesList, HRDictionaryVO additionalFee, int? rowHandle) => new LeaseBE().AddAddationalFees(leaseAdditionalFeesList, additionalFee, rowHandle);
        
        /// <summary>
        /// Returns a tuple, so callers get the lease back together with an error string rather than
        /// one result.
        /// </summary>
        public async Task<(LeaseVO lease, String error)> CreateAdditionalFeeInvoice(LeaseVO lease, IList<LeaseAdditionalFeeVO> dataSource) => await new LeaseBE().CreateAdditionalFeeInvoice(lease, dataSource);
        
        public async Task<String> DeleteAdditionalFeeInvoice(LeaseVO lease, AdditionalFeeInvoiceVO additionalFeeInvoice) => await new LeaseBE().DeleteAdditionalFeeInvoice(lease, additionalFeeInvoice);

        public async Task CalculateAdditionalFeeAmount(LeaseAdditionalFeeVO leaseAdditionalFee) => await new LeaseBE().CalculateAdditionalFeeAmount(leaseAdditionalFee);

        public async Task CalculateAdditionalFeeAmountIncludeTax(LeaseAdditionalFeeVO leaseAdditionalFee) => await new LeaseBE().CalculateAdditionalFeeAmountIncludeTax(leaseAdditionalFee);

        /// <summary>
        /// Goes through the lease-request business object, not LeaseBE, to build a lease from a
        /// stored request.
        /// </summary>
        public async Task<LeaseVO> ConvertLeaseRequestToLease(Guid leaseRequestId) => await new LeaseRequestBE().ConvertLeaseRequestToLease(leaseRequestId);

        public async Task FetchLeaseAdditionalFees(IList<LeaseVO> leaseList) => await new LeaseBE().FetchLeaseAdditionalFees(leaseList);
        
        public async Task<LeaseVO> RenewLease(LeaseVO lease) => await new LeaseBE().RenewLease(lease);
        
        public String GetCheckOutMessage(LeaseVO lease) => new LeaseBE().GetCheckOutMessage(lease);
        
        public async Task<Guid> GetDefaultMaintenanceRequestPropertyId() => await new MaintenanceRequestPropertyBE().GetDefaultMaintenanceRequestPropertyId();

    }
}
