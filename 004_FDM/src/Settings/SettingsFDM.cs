/*
 * Collects administrative operations behind one facade. It saves financial years and company,
 * item, voucher, invoice, real estate and customer or supplier settings. It lists, restores,
 * posts, unposts and deletes vouchers, invoices, orders and maintenance jobs. It also starts
 * recalculations such as average price and item card balance. Each method creates new business or
 * data access objects per call, and the class keeps no fields of its own. The nested Search
 * supplies filters to both GetBy and GetTransactionBy, which read different subsets of it.
 */
using System;
using Data.VO.Settings;
using System.Collections.Generic;
using System.Threading.Tasks;
using Data.DAO.Accounts.Cashup;
using Data.DAO.Commons;
using Data.DAO.Maintenance;
using Data.DAO.Settings;
using Data.DAO.Store;
using Data.VO.Store;
using Business.Settings;
using Business.Store;
using Data.VO.Accounts;
using Data.VO.Accounts.Cashup;
using Business.Accounts;
using Business.Maintenance;


namespace FDM.Settings
{
    public class SettingsFDM : FDMBase
    {
        /// <summary>
        /// Filter set for GetBy and GetTransactionBy. GetBy reads CurrencyId, UserIds, Branch and
        /// Note, while GetTransactionBy reads User, IsPosted and the four property objects.
        /// </summary>
        public class Search : BaseFromToSearch
        {
            public int FromCode { get; set; }

            public string Note { get; set; }

            public int ToCode { get; set; }
            public Data.UserVO User { get; set; }
            public Guid ID { get; set; }
            public bool IsPosted { get; set; }
            public VoucherVO.VoucherKinds? VoucherKind { get; set; }
            public InvoiceVO.Kinds? InvoiceKind { get; set; }
            public InvoicePropertiesVO InvoiceProperty { get; set; }
            public VoucherPropertiesVO VoucherProperty { get; set; }
            public CashUpPropertyVO CashUpProperty { get; set; }
            public Data.VO.Store.StockTransfer.StockTransferPropertyVO StockTransferProperty { get; set; }

            /// <summary>
            /// Starts as an empty list, so a caller that never sets it passes an empty list rather
            /// than null.
            /// </summary>
            public List<Guid> UserIds { get; set; } = new List<Guid>();
            public CurrencyVO Currency { get; set; }
            public Guid? CurrencyId { get; set; }
            public string SpecialNumber { get; set; }

            public string BookNumber { get; set; }
            public string Document { get; set; }
        }



        /// <summary>
        /// Saves a financial year for the given branch through FinancialYearBE; the compiler picks
        /// among the Persist overloads by the argument's type.
        /// </summary>
        async public Task<string> Persist(FinancialYearVO financialYear, Data.VO.Commons.BranchVO branch)
        {
            return await new FinancialYearBE().Persist(financialYear, branch);
        }
         
        /// <summary>
        /// Item settings are read here, and saved in Persist(ItemSettingVO), straight through
        /// ItemSettingDAO, so no business object is involved.
        /// </summary>
        async public Task<ItemSettingVO> GetItemSettings()
        {
            return await new ItemSettingDAO().GetItemSetting();
        }

        async public Task<IList<EntityDeletedReasonVO>> getEntityDeletedReasons()
        {
            return await new CompanySettingBE().getEntityDeletedReasons();
        }

        async public Task<string> PersistEntityDeletedReason(IList<EntityDeletedReasonVO> entityDeletedReasons)
        {
            return await new CompanySettingBE().Persist(entityDeletedReasons);
        }

        async public Task<string> Persist(CompanySettingVO companySetting)
        {
            return await new CompanySettingBE().Persist(companySetting);
        }

        /// <summary>
        /// Synchronous wrapper that returns CompanySettingBE's bool result unchanged.
        /// </summary>
        public bool TryApplyWhatsAppJson(CompanySettingVO companySetting, string json)
        {
            return new CompanySettingBE().TryApplyWhatsAppJson(companySetting, json);
        }

        async public Task<string> Persist(ItemSettingVO itemSetting)
        {
            return await new ItemSettingDAO().PersistAsync(itemSetting);
        }


        async public Task<string> PersistRealEstateSetting(RealEstateSettingVO realEstateSetting)
        {
            var realEstateSettingDAO = new RealEstateSettingDAO();
            // The lease reset is called before the new setting is saved, so it has already run if
            // PersistAsync then fails.
            new Business.RealEstate.LeaseBE().ResetLeaseSetting();
            return await realEstateSettingDAO.PersistAsync(realEstateSetting);
        }

        async public Task<string> Persist(VoucherSettingsVO voucherSettings)
        {
            return await new VoucherSettingsBE().Persist(voucherSettings);
        }

        async public Task<string> PersistCustomerSupplierSetting(CustomerSupplierSettingVO customerSupplierSetting)
        {

            return await new CustomerSupplierSettingBE().Persist(customerSupplierSetting);

        }

        async public Task<IList<TransactionVO>> GetBy(Search search)
        {
            // Lists deleted transactions. Here From and To come before the codes, while
            // GetTransactionBy passes codes before dates, so each argument list must follow its
            // own callee's order.
            return await new TransactionBE().GetDeletedItems(search.From, search.To, search.CurrencyId, search.FromCode, search.ToCode, search.UserIds, search.VoucherKind, search.InvoiceKind, search.Branch, search.Note);

        }


        /// <summary>
        /// Takes a deleted transaction of the recycle bin back: its record is no longer marked
        /// deleted. It stays unposted, as the move to the recycle bin left it.
        /// </summary>
        public Task<string> Restore(TransactionVO transaction)
        {
            // An empty entity of the transaction's type is built only to carry the Id. Any
            // ItemType other than Voucher, Invoice or Order falls to the MaintenanceJobVO arm.
            Data.AppBaseEntity entity = transaction.ItemType switch
            {
                TransactionVO.ItemTypes.Voucher => new VoucherVO(),
                TransactionVO.ItemTypes.Invoice => new InvoiceVO(),
                TransactionVO.ItemTypes.Order => new OrderVO(),
                _ => new Data.VO.Maintenance.MaintenanceJobVO()
            };
            entity.Id = transaction.Id;
            // nameof gives the plain name "IsDeleted" whatever the entity's type, and false is the
            // value written. Because Restore is not async, a null transaction throws at the call
            // itself rather than inside the returned task.
            return new TransactionDAO().UpdateAsync(entity, nameof(VoucherVO.IsDeleted), false);
        }

        async public Task<bool> EmailTest(CompanySettingVO companySetting)
        {
            return await new CompanySettingBE().EmailTest(companySetting);
        }

        async public Task<string> VoucherPostById(Guid id)
        {
            return await new VoucherBE().VoucherPostById(id);
        }

        async public Task<string> VoucherDeleteById(Guid id)
        {
            return await new VoucherBE().VoucherDeleteById(id);
        }

        async public Task<InvoiceSettingsVO> GetInvoiceSettings()
        {
            return await new InvoiceSettingsBE().GetInvoiceSettings();
        }
        /// <summary>
        /// Uses the generic GetEntityById on FinancialYearDAO, typed as FinancialYearVO.
        /// </summary>
        async public Task<FinancialYearVO> GetById(Guid finicialYearId)
        {
            return await new FinancialYearDAO().GetEntityById<FinancialYearVO>(finicialYearId);
        }

        async public Task<string> Persist(InvoiceSettingsVO invoiceSettings)
        {
            return await new InvoiceSettingsBE().Persist(invoiceSettings);
        }


        /// <summary>
        /// When fetchInvoice is true, the invoice is reloaded by invoiceId and the object passed in
        /// is ignored. When it is false, the passed object is used and invoiceId is not read. For
        /// example, InvoicePost(id, null) loads the invoice, while InvoicePost(id, inv, false)
        /// posts inv itself.
        /// </summary>
        async public Task<string> InvoicePost(Guid invoiceId, InvoiceVO invoice, bool fetchInvoice = true)
        {
            InvoiceBE invoiceBE = new InvoiceBE();
            InvoiceDAO invoiceDAO = new InvoiceDAO();
            if (fetchInvoice)
            {
                invoice = await invoiceDAO.GetInvoiceById(invoiceId);
            }

            // Set on whichever object will be saved, so with fetchInvoice false the caller's own
            // invoice is changed. A null invoice at this point throws.
            invoice.PostAnyway = true;
            return await invoiceBE.Persist(invoice, true);
        }

        async public Task<string> InvoiceDelete(InvoiceVO invoice)
        {
            return await new InvoiceBE().DeletePermenant(invoice);

        }

        async public Task<string> OrderPost(Guid orderId)
        {
            return await new OrderBE().OrderPost(orderId);
        }

        async public Task<IList<TransactionVO>> GetTransactionBy(Search search)
        {
            // Calls the data layer directly, with codes first, then dates, then user, posted flag,
            // kinds and the four property filters.
            return await new TransactionDAO().GetTransactionBy(search.FromCode, search.ToCode, search.From, search.To, search.User, search.IsPosted, search.VoucherKind, search.InvoiceKind, search.InvoiceProperty, search.VoucherProperty, search.CashUpProperty, search.StockTransferProperty);

        }

        async public Task<string> Delete(FinancialYearVO financialYear)
        {
            return await new FinancialYearBE().Delete(financialYear);
        }

        async public Task<string> VoucherUnpostById(Guid vucherId)
        {
            return await new VoucherBE().VoucherUnpostById(vucherId);
        }

        async public Task<string> OrderDelete(Guid orderId)
        {
            return await new OrderBE().OrderDelete(orderId);

        }

        async public Task<string> InvoiceUnpost(Guid InvoiceId)
        {
            // Passes null as the second argument of InvoiceUnpost.
            return await new InvoiceBE().InvoiceUnpost(InvoiceId, null);
        }



        /// <summary>
        /// Awaits the DAO call and returns no value.
        /// </summary>
        async public Task SessionClear()
        {
            await new FinancialYearDAO().SessionClear();
        }

        async public Task<string> CalculateAveragePrice()
        {
            return await new ItemBE().CalculateAveragePrice();
        }

        async public Task<string> MaintenanceDelete(Guid id)
        {
            return await new MaintenanceJobBE().Delete(id);
        }

        async public Task<string> MaintenancePost(Guid id)
        {
            return await new MaintenanceJobBE().MaintenancePost(id);
        }

        async public Task<string> ItemCardBalanceRecalculation()
        {
            return await new ItemBE().ItemCardBalanceRecalculation();
        }


    }
}
