/*
 * Exposes cash-up operations as async pass-throughs. Each method creates a new CashUpBE,
 * InvoiceBE, CashUpDAO, CashUpPropertyDAO or InvoiceDAO, forwards its arguments and returns the
 * result unchanged. Most lookups by id, number or property go directly to a DAO. Building, saving,
 * deleting, searching and navigating cash-ups go through CashUpBE. The class declares no fields of
 * its own. CashUpSearch holds many filter values, and GetCashupBy reads only a handful of them.
 */
using Business.Accounts.Allocation;
using Business.Accounts.Cashup;
using Business.Commons;
using Business.Helpers;
using Business.Store;
using Data;
using Data.DAO.Accounts.Allocation;
using Data.DAO.Accounts.Cashup;
using Data.DAO.Store;
using Data.VO.Accounts;
using Data.VO.Accounts.Cashup;
using Data.VO.Accounts.Representative;
using Data.VO.Commons;
using Data.VO.Store;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FDM.Accounts.Cashup
{
    public class CashUpFDM : FDMBase
    {
        /// <summary>
        /// The branch may be null, and every argument reaches CashUpBE.CashUpFor unchanged.
        /// </summary>
        public async Task<CashUpVO> CashUpFor(UserVO user, CashUpPropertyVO cashUpProperty, DateTime cashUpToDateTime, BranchVO? branch, RepresentativeVO representative)
        {
            return await new CashUpBE().CashUpFor(user, cashUpProperty, cashUpToDateTime, branch, representative);
        }
        /// <summary>
        /// isZeroSpecialNumber is forwarded as is, and the returned string comes straight from
        /// CashUpBE.Persist.
        /// </summary>
        public async Task<string> Persist(CashUpVO cashUp, bool isZeroSpecialNumber)
        {
            return await new CashUpBE().Persist(cashUp, isZeroSpecialNumber);
        }

        /// <summary>
        /// Only From, To, FromCode, ToCode, Note, UserIds and Branch reach CashUpBE. From, To and
        /// Branch are not declared in CashUpSearch, so they are inherited from BaseFromToSearch.
        /// UserIds starts as an empty list rather than null.
        /// </summary>
        public async Task<IList<CashUpVO>> GetCashupBy(CashUpSearch search)
        {
            return await new CashUpBE().GetCashupBy(search.From, search.To, search.FromCode, search.ToCode, search.Note, search.UserIds, search.Branch);
        }

        public async Task<String> Delete(CashUpVO cashUp)
        {
            return await new CashUpBE().Delete(cashUp);
        }
        /// <summary>
        /// Loads directly from CashUpDAO without going through CashUpBE.
        /// </summary>
        public async Task<CashUpVO> GetCashupById(Guid id)
        {
            return await new CashUpDAO().GetCashupById(id);
        }

        public async Task<CashUpPropertyVO> GetVoucherPropertyDefault()
        {
            return await new CashUpPropertyDAO().GetDefaultCashupProperty();
        }

        /// <summary>
        /// This method is not marked async, so the DAO task is returned as is. An exception thrown
        /// synchronously inside GetCashupByNumber therefore surfaces at the call itself, not when
        /// the task is awaited.
        /// </summary>
        public Task<CashUpVO> GetCashupByNumber(int number, Guid cashUpPropertyId)
        {
            return new CashUpDAO().GetCashupByNumber(number, cashUpPropertyId);
        }
        /// <summary>
        /// Hands the invoice id list to InvoiceBE.GetInvoiceItem together with a constant first
        /// argument.
        /// </summary>
        public async Task<IList<InvoiceItemVO>> GetInvoiceItem(List<Guid> invoiceIds)
        {
           return await new InvoiceBE().GetInvoiceItem("", invoiceIds);
        }

        public async Task FetchInvoicesForPrint(CashUpVO cashUp)
        {
            await new CashUpBE().FetchInvoicesForPrint(cashUp);
        }

        public async Task<CashUpPropertyVO> GetPropertyByCashUpId(Guid cashupId)
        {
          return await new CashUpPropertyDAO().GetPropertyByCashUpId(cashupId);
        }

        /// <summary>
        /// igonreIsCashedUp defaults to false when omitted and is passed to
        /// InvoiceDAO.GetInvoicesBy unchanged along with the cash-up.
        /// </summary>
        public async Task<IList<InvoiceVO>> GetInvoicesBy(CashUpVO cashUp, bool igonreIsCashedUp = false )
        {
            return await new InvoiceDAO().GetInvoicesBy(cashUp, igonreIsCashedUp);
        }

        public async Task<Data.VO.Accounts.Cashup.CashUpPropertyVO> GetCashUpPropertyBy(Guid id)
        {
            return await new CashUpPropertyDAO().GetById(id);
        }

        /// <summary>
        /// Obtains the new cash-up for the given property from CashUpBE instead of constructing a
        /// CashUpVO here.
        /// </summary>
        public async Task<Data.VO.Accounts.Cashup.CashUpVO> GetNewCashUp(CashUpPropertyVO cashUpProperty)
        {
            return await new CashUpBE().GetNewCashUp(cashUpProperty);
        }
        /// <summary>
        /// Returns only the id of the default property, unlike GetVoucherPropertyDefault, which
        /// returns the whole CashUpPropertyVO.
        /// </summary>
        public async Task<Guid> GetDefaultCashupPropertyId()
        {
           return await new CashUpPropertyDAO().GetDefaultCashupPropertyId();
        }

        /// <summary>
        /// This overload works on an existing cash-up and returns no value, unlike the
        /// five-argument CashUpFor, which returns a CashUpVO.
        /// </summary>
        public async Task CashUpFor(CashUpVO cashUp)
        {
            await new CashUpBE().CashUpFor(cashUp);
        }
        /// <summary>
        /// GetFirst, GetPrevious, GetNext and GetLast each return a Guid from CashUpBE for the
        /// given property. GetPrevious and GetNext also take the current cash-up as their reference
        /// point.
        /// </summary>
        public async Task<Guid> GetFirst (CashUpPropertyVO cashUpProperty)
        {
            return await new CashUpBE().GetFirst(cashUpProperty);
        }

        public async Task<Guid> GetPrevious(CashUpPropertyVO cashUpProperty,CashUpVO cashUp)
        {
            return await new CashUpBE().GetPrevious(cashUpProperty, cashUp);
        }

        public async Task<Guid> GetNext(CashUpPropertyVO cashUpProperty, CashUpVO cashUp)
        {
            return await new CashUpBE().GetNext(cashUpProperty, cashUp);
        }

        public async Task<Guid> GetLast(CashUpPropertyVO cashUpProperty)
        {
            return await new CashUpBE().GetLast(cashUpProperty);
        }

        /// <summary>
        /// Filter values for cash-up searches. The list properties start as empty lists, so they
        /// are not null unless a caller assigns null.
        /// </summary>
        public class CashUpSearch : BaseFromToSearch
        {
            public bool DueDate { get; set; }
            public int FromCode { get; set; }
            public int ToCode { get; set; }
            public UserVO User { get; set; }
            public List<Guid> accountIds { get; set; } = new List<Guid>();
            public List<Guid> CustomerIds { get; set; } = new List<Guid>();
            public List<Guid> CostCenterIds { get; set; } = new List<Guid>();
            public List<Guid> ItemIds { get; set; } = new List<Guid>();
            public String SpecialNumber { get; set; }
            public String BookNumber { get; set; }
            public String Document { get; set; }
            public Boolean? IsPosted { get; set; }
            public Boolean? IsPointOfSale { get; set; }
            public Boolean? IsCashedUp { get; set; }
            public InvoiceVO.PaymentStatuses? PaymentStatus { get; set; }
            public InvoiceVO.AccountTypes AccountType { get; set; }
            public InvoiceVO.PaymentStatusReport? PaymentStatus2 { get; set; }
            public InvoiceVO.Kinds? Kind { get; set; }
            public InvoiceVO.InvoiceTypes? InvoiceType { get; set; }
            public InvoicePropertiesVO? InvoiceProperty { get; set; }
            public InvoiceItemVO.ItemAnalysisKinds ItemAnalysisKind { get; set; }
            public InvoiceItemVO.ItemCostPriceKinds ItemCostPriceKind { get; set; }
            public VoucherVO.VoucherKinds? VoucherKind { get; set; }
            public VoucherVO.VoucherTypes? VoucherType { get; set; }
            public ItemSerialNumberVO.Statuses Status { get; set; }
            public OrderVO.Statuses? OrderStatus { get; set; }
            public OrderVO.OrderTypes? OrderType { get; set; }
            public InvoiceVoucherVO.DateSearch DateSearch { get; set; }
            public IList<Guid> UserIds { get; set; } = new List<Guid>();
            public AccountVO Account { get; set; }
            public Guid? Currency { get; set; }
            public ItemVO Item { get; set; }
            public Guid? Store { get; set; }
            public Guid? StoreTo { get; set; }
            public Guid? ItemGroup { get; set; }
            public Guid? ItemClass { get; set; }
            public List<Guid> InvoiceIds { get; set; } = new List<Guid>();
            public ItemAttributeVO ItemColor { get; set; }
            public ItemAttributeVO ItemSize { get; set; }
            public CostCenterVO CostCenter { get; set; }
            public CustomerSupplierVO CustomerSupplier { get; set; }
            public String ClientName { get; set; }
            public Guid RepresentativeId { get; set; }
            public String BankName { get; set; }
            public String Note { get; set; }
            public Boolean? IsStockEffect { get; set; }
            public List<string> ItemPrices { get; set; } = new List<string>();
            /// <summary>
            /// These defaults apply when a caller leaves the values unset: DaysPeriodAging is 30
            /// and CountPeriod is 4.
            /// </summary>
            public int DaysPeriodAging { get; set; } = 30;
            public int CountPeriod { get; set; } = 4;
        }
    }
}
