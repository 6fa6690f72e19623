using Business.Accounts;
using Business.FixedAsset;
using Business.Store;
using Data;
using Data.CommonMethods;
using Data.DAO.Accounts;
using Data.DAO.RealEstate;
using Data.DAO.Store;
using Data.VO.Accounts;
using Data.VO.Accounts.Reports;
using Data.VO.Commons;
using Data.VO.Online;
using Data.VO.RealEstate;
using Data.VO.Store;
using FDM.RealEstate;
using System.Collections;
using System.Data;
using System.Threading.Tasks;

namespace FDM.Accounts;

/// <summary>
/// Thin pass-through layer: every member creates a fresh business or data object per call and holds
/// no state, so calls never share connections or caches between them.
/// </summary>
public class VoucherFDM : FDMBase
{
    ////جست و جوی رسید و پرداخت
    public class Search : BaseFromToSearch
    {
        public int FromCode { get; set; }
        public int ToCode { get; set; }
        public UserVO User { get; set; }
        public string SpecialNumber { get; set; }
        public string BookNumber { get; set; }
        public string Document { get; set; }
        public bool? IsPosted { get; set; }
        public VoucherPropertiesVO VoucherProperty { get; set; }
        public VoucherVO.VoucherKinds? VoucherKind { get; set; }
        public VoucherVO.VoucherTypes? VoucherType { get; set; }
        public AccountVO Account { get; set; }
        public VoucherChequeVO.ChequeStatuses? ChequeStatus { get; set; }
        public VoucherChequeVO.DateSearch DateSearch { get; set; }
        public string BankName { get; set; }
        public string BeneficiaryName { get; set; }
        public CustomerSupplierVO CustomerSupplier { get; set; }
        public BankVO Bank { get; set; }
        public OnlineUserVO.OnlineUserKind? UserKind { get; set; }
        public string Note { get; set; }
        /// <summary>
        /// Defaults to false, so a search filters by whatever date the business layer uses unless
        /// the screen opts in.
        /// </summary>
        public bool SearchByVoucherDate { get; set; } = false;
        /// <summary>
        /// Starts as an empty list, never null, so the list can be passed on to the business layer
        /// without a null check.
        /// </summary>
        public List<Guid> UserIds { get; set; } = new List<Guid>();
    }
    /// <summary>
    /// Always passes true as the second argument to the business layer; callers cannot choose the
    /// other mode through this method.
    /// </summary>
    public async Task<string> RemoveToRecycle(VoucherVO voucher)
    {
        return await new VoucherBE().RemoveToRecycle(voucher, true);
    }
    public async Task<VoucherVO> GetNew(VoucherVO.VoucherKinds kind, VoucherPropertiesVO voucherProperty)
    {
        return await new VoucherBE().GetNewVoucher(kind, voucherProperty);
    }
    public async Task<string> Persist(VoucherVO voucher)
    {
        return await new VoucherBE().PersistVoucher(voucher);
    }
    /// <summary>
    /// Only some search fields reach the query. Account, ChequeStatus, DateSearch, BankName, Bank,
    /// UserKind, Note and SearchByVoucherDate are ignored here, so setting them does not filter
    /// vouchers.
    /// </summary>
    public async Task<IList<VoucherVO>> GetVoucherListBy(Search search)
    {
        return await new VoucherBE().GetVoucherListBy(search.Code, search.From, search.To, search.FromCode, search.ToCode, search.SpecialNumber, search.BookNumber, search.Document, search.User, search.VoucherKind, search.VoucherType, search.IsPosted, search.VoucherProperty, search.Branch, search.UserIds, search.BeneficiaryName, search.CustomerSupplier);
    }
    /// <summary>
    /// Bypasses the business layer and reads straight from the data layer, so any business rules
    /// applied in VoucherBE are not applied to the navigation results.
    /// </summary>
    public async Task<VoucherVO?> GetNextVoucher(int voucherNumber, Guid propertyId) => await new VoucherDAO().GetNextVoucher(voucherNumber, propertyId);
    public async Task ImportEntryVoucher(DataTable dataTable, VoucherVO voucher, ExcelRecordMessages excelRecordMessages)
    {
        await new VoucherBE().ImportEntryVoucher(dataTable, voucher, excelRecordMessages);
    }
    public async Task<VoucherVO?> GetPreviousVoucher(int number, Guid propertyId) => await new VoucherDAO().GetPreviousVoucher(number, propertyId);
    public async Task<VoucherVO?> GetLastVoucher(Guid propertyId) => await new VoucherDAO().GetLastVoucher(propertyId);
    public async Task<VoucherVO?> GetBy(int number, VoucherVO.VoucherKinds kind) => await new VoucherDAO().GetByNumber(number, kind);
    public async Task<AccountVO?> GetAccountByKind(AccountVO.CashFlows accountKind) => await new AccountDAO().GetByKind(accountKind);
    /// <summary>
    /// The parameter named Kind is capitalised and passed by position, so renaming it does not
    /// affect callers that pass it positionally.
    /// </summary>
    public async Task<ArrayList?> GetObjectList(VoucherPropertiesVO voucherProperty, VoucherVO.VoucherKinds Kind, Guid voucherId, CostCenterVO.ObjectKinds objectKind = CostCenterVO.ObjectKinds.CostCenter)
    {
        return await new VoucherBE().GetObjectList(voucherProperty, Kind, voucherId, objectKind);
    }
    public async Task<IList<FollowupVO>?> GetFollowupByVoucherId(Guid id) => await new FollowupDAO().GetFollowupByVoucherId(id);
    public async Task<VoucherPropertiesVO?> GetVoucherPropertyBy(Guid voucherId)
    {
        return await new VoucherPropertiesDAO().GetVoucherPropertyBy(voucherId);
    }
    /// <summary>
    /// One of three Persist overloads; which one runs depends on the argument type: FollowupVO,
    /// VoucherVO, or a cheque with its voucher.
    /// </summary>
    public async Task<string> Persist(FollowupVO followup)
    {
        return await new FollowupBE().Persist(followup);
    }
    public async Task<FollowupVO?> GetNewVoucherFollowup(UserVO toUser)
    {
        return await new FollowupBE().GetNewVoucherFollowup(toUser);
    }
    public async Task<FollowupVO?> GetFollowupById(Guid id) => await new FollowupDAO().GetFollowupById(id);

    public async Task<AccountVO?> GetAccountByDefaultTypes(AccountDefaultVO.DefaultAccountsTypes type) => await new AccountDefaultDAO().GetAccountByDefaultTypes(type);

    public async Task<VoucherVO?> GetFirstVoucher(Guid id) => await new VoucherDAO().GetFirstVoucher(id);
    public async Task<string> VoucherPost(VoucherVO voucher) => await new VoucherBE().VoucherPost(voucher);

    /// <summary>
    /// Only the Id of the given property is used; the other fields of the argument are ignored and
    /// the stored record is returned.
    /// </summary>
    public async Task<VoucherPropertiesVO?> GetVoucherPropertyBy(VoucherPropertiesVO voucherProperty)
    {
        var db = new VoucherPropertiesDAO();
        return await db.GetBy(voucherProperty.Id);
    }
    public async Task<IList<BankVO>> GetBankAll() => await new BankDAO().GetBanks("");

    public async Task<VoucherVO?> GetOpeningBalance(Guid financialYearId, BranchVO? branch) => await new VoucherDAO().GetOpeningBalance(financialYearId, branch);
    /// <summary>
    /// Uses a different subset of the search than GetVoucherListBy: cheque filters such as Account,
    /// BankName, ChequeStatus and Bank apply, while SpecialNumber, Document and IsPosted do not.
    /// </summary>
    public async Task<IList<VoucherChequeVO>> GetCheques(Search search) => await new VoucherChequeDAO().GetCheques(search.From, search.To, search.VoucherKind, search.User, search.FromCode, search.ToCode, search.Account, search.BankName, search.BookNumber, search.ChequeStatus, search.Code, search.DateSearch, search.CustomerSupplier, search.UserKind, search.Bank);
    public async Task<BankVO?> GetBankByCode(string code) => await new BankDAO().GetBankByCode(code);

    public async Task<VoucherVO?> GetNewVoucherCheque(VoucherChequeVO voucherCheque) => await new VoucherChequeBE().GetNewVoucherCheque(voucherCheque);

    public async Task<string> Persist(VoucherChequeVO voucherCheque, VoucherVO voucher) => await new VoucherChequeBE().Persist(voucherCheque, voucher);

    public async Task<VoucherVO?> GetVoucherById(Guid id) => await new VoucherBE().GetById(id);
    public async Task<VoucherVO?> GetVoucherForChequeById(Guid id) => await new VoucherDAO().GetVoucherForChequeById(id);
    /// <summary>
    /// Takes its criteria from the lease search type in the real-estate layer, not from
    /// Search.
    /// </summary>
    public async Task<IList<VoucherVO>?> GetLeaseVouvherReportBy(LeaseFDM.Search search)
    {
        return await new VoucherBE().GetLeaseVouvherReportBy(search.Code, search.From, search.To, search.ParentId, search.FromCode, search.ToCode, search.CostCenter, search.Tenant, search.RentalKind, search.RealEstateUnit, search.Status, search.Kind, search.LeaseDateSearch, search.UnitTypeId, search.RealEstateIds);
    }
    public async Task voucherValidation(VoucherVO voucher) => await new VoucherBE().voucherValidation(voucher);
    public async Task<string> DeleteVoucherCheque(VoucherChequeVO voucherCheque) => await new VoucherChequeBE().Delete(voucherCheque);
    public async Task<VoucherChequeVO> GetNextVoucherCheque(int number) => await new VoucherChequeDAO().GetNextVoucherCheque(number);
    public async Task<VoucherChequeVO> GetPreviousVoucherCheque(int number) => await new VoucherChequeDAO().GetPreviousVoucherCheque(number);
    public async Task<VoucherChequeVO> GetFirstVoucherCheque() => await new VoucherChequeDAO().GetFirstVoucherCheque();
    public async Task<VoucherChequeVO> GetLastVoucherCheque() => await new VoucherChequeDAO().GetLastVoucherCheque();
    public async Task<VoucherChequeVO?> GetVoucherChequeByGenertatedVoucher(Guid chequeId) => await new VoucherChequeDAO().GetVoucherChequeByGenertatedVoucher(chequeId);
    public async Task<bool> HasRelationship(Guid voucherId)
    {
        return await new AmortizationBE().HasRelationship(voucherId);
    }
    /// <summary>
    /// برگردانده لیست فاکتور های سند و فاکترهای که حسآب معین آزاد در آنها استفاده شده است
    /// </summary>
    /// <param name="voucherId">Id سند</param>
    /// <param name="account">اگر حساب معین آزاد باشد </param>
    /// <param name="customerSupplier">اگر حساب تفصیلی تامین کننده یا مشتری باشد</param>
    /// <param name="voucherKind">نوع سند حسابداری فروش یا خرید</param>
    /// <param name="invoice">فاکتوری که نمایش داده می شود</param>
    public async Task<IList<InvoiceVoucherVO>> GetInvoiceVouchersBy(Guid voucherId, AccountVO account, CustomerSupplierVO customerSupplier, VoucherVO.VoucherKinds voucherKind, InvoiceVO invoice, IList<InvoiceVoucherVO>? invoiceVouchers = null, BranchVO? branch = null)
    {
        // invoiceVouchers and branch are optional and are passed on as null when the caller leaves
        // them out.
        return await new InvoiceVoucherBE().GetInvoiceVouchersBy(voucherId, account, customerSupplier, voucherKind, invoice, invoiceVouchers, branch);
    }

    /// <summary>
    /// محاسبه مجموع پرداخت هایی که از ابتدا تا به حال برای یک فاکتور نوشته شده است
    /// </summary>
    /// <param name="invoiceId">#ID فاکتور</param>
    public async Task<decimal> GetInvoicVoucherAmountPrevious(Guid invoiceId)
    {
        return await new InvoiceVoucherDAO().getAmountPaid(invoiceId);
    }
    public async Task<VoucherChequeVO?> GetChequeById(Guid chequeId) => await new VoucherChequeDAO().GetChequeById(chequeId);
    public async Task<VoucherVO?> GetVoucherMainChequeById(Guid chequeId) => await new VoucherChequeDAO().GetVoucherMainChequeById(chequeId);
    /// <summary>
    /// voucherChequeLocal is passed by ref, so the business layer may replace the caller's
    /// reference and not only change its fields.
    /// </summary>
    public void VoucherChequeClone(VoucherChequeVO voucherCheque, ref VoucherChequeVO voucherChequeLocal)
    {
        new VoucherChequeBE().VoucherChequeClone(voucherCheque, ref voucherChequeLocal);
    }
    /// <summary>
    /// 1402/11/19
    /// برگرداندن فیش حقوقی که مربوط به قرار داد تعمیر و نگهداری می باشد
    /// </summary>
    /// <param name="voucher">سند حسابداری</param>
    public async Task GetMaintenanceJob(VoucherVO voucher) => await new VoucherDAO().GetMaintenanceJob(voucher);
    /// <summary>
    /// 1402/11/29 قفل کردن سند در صورت اجازه دسترسی
    /// </summary>
    /// <param name="voucher">سند حسابداری</param>
    public async Task<bool> Lock(VoucherVO voucher) => await new VoucherBE().Lock(voucher);
    /// <summary>
    /// 1402/12/13 گرفتن انواع سند با توجه به پروپرتی آن
    /// </summary>
    /// <param name="voucherPropertyId">IDپروپرتی سند</param>
    public async Task<IList<VoucherVO.VoucherTypes>?> getVoucherTypes(Guid voucherPropertyId) => await new VoucherPropertiesDAO().getVoucherTypes(voucherPropertyId);
    /// <summary>
    /// 1403/2/6 تولید شرح پرداخت برای فاکتور های مختلف
    /// </summary>
    /// <param name="invoiceVoucher">رکورد جدول پرداخت</param>
    public async Task<string> GenerateVoucherRowNoteForInvoicePayment(InvoiceVoucherVO invoiceVoucher) => await new VoucherBE().GenerateVoucherRowNoteForInvoicePayment(invoiceVoucher);
    /// <summary>
    /// 1403/2/6 تولید شرح پرداخت برای فاکتور های مختلف
    /// </summary>
    /// <param name="invoiceVoucherList">رکورد های جدول پرداخت</param>
    public async Task<string?> GenerateVoucherRowNoteForInvoicePayment(IList<InvoiceVoucherVO> invoiceVoucherList) => await new VoucherBE().GenerateVoucherRowNoteForInvoicePayment(invoiceVoucherList);

    /// <summary>
    /// 1403/3/13 گرفتن آیتم های فاکتور
    /// </summary>
    /// <param name="invoice">فاکتور</param>
    /// <param name="invoiceVoucher">پرداخت فاکتور در سند حسابداری</param>
    public async Task<IList<InvoiceItemVoucherVO>> GetInvoiceItemVouchers(InvoiceVO invoice, InvoiceVoucherVO invoiceVoucher) => await new InvoiceVoucherBE().GetInvoiceItemVouchers(invoice, invoiceVoucher);
    /// <summary>
    /// 1403/3/26 وارد کردن اسناد حسابداری از اکسل
    /// </summary>
    /// <param name="dataTable">اطلاعات خوانده شده از اکسل</param>
    /// <param name="voucher">سند مورد نظر</param>
    public async Task<string> ImportVoucher(DataTable dataTable, VoucherVO voucher, ExcelRecordMessages excelRecordMessages) => await new VoucherBE().ImportVoucher(dataTable, voucher, excelRecordMessages);

    /// <summary>
    /// 1403/4/3 مبلغ کل خرج شده برای پرداخت فاکتور که در سند های دیگر خرج شده است. نه سند جاری
    /// </summary>
    /// <param name="invoiceVoucher">اطلاعات پرداخت فاکتور در سند حسابداری</param>
    public async Task getAmountPaid_ReturnTotalNet(InvoiceVoucherVO invoiceVoucher) => await new InvoiceVoucherDAO().getAmountPaid_ReturnTotalNet(invoiceVoucher);

    /// <summary>
    /// 1403/4/3 مبلغ کل خرج شده برای پرداخت فاکتور که در سند های دیگر خرج شده است. نه سند جاری
    /// </summary>
    /// <param name="voucher">سند اصلی که پرداخت های فاکتور به سند جدید اضافه می شود</param>
    public async Task getAmountPaid_ReturnTotalNetBy(VoucherVO voucher) => await new InvoiceVoucherBE().getAmountPaid_ReturnTotalNetBy(voucher);
    /// <summary>
    /// 1403/11/09 وارد کرد اطلاعات چک ها از فایل اکسل
    /// </summary>
    /// <param name="dataTable">اطلاعات خوانده شده از فایل اکسل</param>
    /// <param name="excelRecordMessages">پیام های ثبت رکورد های اکسل</param>
    public async Task<string> ImportCheque(DataTable dataTable, ExcelRecordMessages excelRecordMessages) => await new VoucherChequeBE().ImportCheque(dataTable, excelRecordMessages);
    /// <summary>
    /// 1403/09/11  گرفتن آمار داشبورد
    /// </summary>
    public async Task<ArrayList?> GetVouchersDashboardDataBy(DateTime FromDate, DateTime ToDate) =>
        await new VoucherBE().GetVouchersDashboardDataBy(FromDate, ToDate);
    /// <summary>
    /// 1403/10/30 چک می کند که گروه سند انتحابی جزو گروه هایی هست اد پروپرتی سند اتخاب شده
    /// </summary>
    /// <param name="voucherPropertyTypes">لیست انواع بجواب</param>
    /// <param name="voucherType">نوع سند انتخابی</param>
    /// <param name="voucherTypeDescription">شرح انواع سند انتخابی</param>
    public void CheckVoucherTypesByProperty(IList<VoucherVO.VoucherTypes> voucherPropertyTypes,
        VoucherVO.VoucherTypes voucherType, string voucherTypeDescription) =>
        new VoucherBE().CheckVoucherTypesByProperty(voucherPropertyTypes, voucherType, voucherTypeDescription);
    /// <summary>
    /// 1404/01/05 حذف پرداخت های فاکتور ها در سند حسابداری
    /// </summary>
    /// <param name="invoiceVoucher">پرداخت فاکتور </param>
    public async Task<string> DeleteInvoiceVoucher(InvoiceVoucherVO invoiceVoucher) => await new VoucherBE().DeleteInvoiceVoucher(invoiceVoucher);
    /// <summary>
    /// 1404/01/05 تغییر حسابتفصیلی آیتم سند حسابداری
    /// </summary>
    /// <param name="voucherItem">آیتم سند حسابدار</param>
    /// <param name="customerSupplier">حساب تفصیلی</param>
    public async Task<string?> SetCustomerSupplier(VoucherItemVO voucherItem, CustomerSupplierVO? customerSupplier) =>
        await new VoucherBE().SetCustomerSupplier(voucherItem, customerSupplier);
    /// <summary>
    /// 1404/01/09 گرفتن فاکتور های آزاد نرو حسابتفصیلی سند برای پرداختام فاکتور
    /// </summary>
    /// <param name="voucher">سند حسابداری </param>
    public async Task RefreshInvoiceVoucherList(VoucherVO voucher) => await new VoucherBE().RefreshInvoiceVoucherList(voucher);

    /// <summary>
    /// 1404/01/10 بازآوری یازسازی پرداخت فاکتور برای تغییر حسابتفصیلی و حساب های فاکتور
    /// </summary>
    /// <param name="voucher">سند حسابداری که تغییر در این سند هست</param>
    /// <param name="invoiceVoucher">پرداخت فاکتوری که ردیف آن تغییر کرده</param>
    /// <param name="propertyName">نام تغییری که اتفاق افتاده</param>
    /// <param name="invoiceVoucherList">لیست پرداخت های فاکتور سند حسابداری</param>
    /// <param name="voucherItemList">لیست گزارش سند حسابداری که قرار است ذخیره شود</param>
    /// <param name="invoiceItemVoucherList">لیست پرداخت فاکتور به تفکیک آیتم فاکتور</param>
    public async Task InvoiceVoucher_CellValueChanged(VoucherVO voucher, InvoiceVoucherVO invoiceVoucher, string propertyName, IList<InvoiceVoucherVO> invoiceVoucherList, IList<VoucherItemVO> voucherItemList,
        IList<InvoiceItemVoucherVO> invoiceItemVoucherList) => await new InvoiceVoucherBE().InvoiceVoucher_CellValueChanged(voucher, invoiceVoucher, propertyName, invoiceVoucherList, voucherItemList, invoiceItemVoucherList);
    /// <summary>
    ///1404/01/10 بعد از ویرایش گرید پرداخت های فاکتور باید همه چیز با هم هماهنگ شود
    /// اینجا تعیین می کنیم که کدام رکورد ها باید ذخیره و حذف شوند
    /// </summary>
    /// <param name="invoiceVoucherList">گرید پرداخت های فاکتور</param>
    /// <param name="invoiceItemVoucherList">گرید پرداخت فاکتور به تفکیک آیتم فاکتور</param>
    public void EndEditInvoiceVoucherGrid(IList<InvoiceVoucherVO> invoiceVoucherList, IList<InvoiceItemVoucherVO> invoiceItemVoucherList) =>
        new InvoiceVoucherBE().EndEditInvoiceVoucherGrid(invoiceVoucherList, invoiceItemVoucherList);

    /// <summary>
    /// 1404/02/10 گرفتن قرار داد اجاره از سند حسابداری
    /// </summary>
    public async Task<LeaseVO?> GetLeaseBy(Guid leaseId) => await new LeaseDAO().GetLeaseBy(leaseId);
    /// <summary>
    /// 1404/02/10 گرفتن مرکز هزینه
    /// </summary>
    /// <param name="costCenterId">مرکز هزینه سند</param>
    public async Task<CostCenterVO?> GetCostCenterBy(Guid costCenterId) => await new CostCenterDAO().GetById(costCenterId);
    /// <summary>
    /// 1404/02/11 این متد همانند متد تولید شرظ حسابداری از فاکتور ها می باشد
    /// برای سند هایی که تولید شده اند فقط
    /// در اینجا تمام فاکتور های سند چک می شوند
    /// </summary>
    /// <param name="voucher">سند حسابداری</param>
    public async Task<IList<VoucherItemVO>?> PrepareVoucherForReport(VoucherVO voucher) => await new VoucherBE().PrepareVoucherForReport(voucher);
}
