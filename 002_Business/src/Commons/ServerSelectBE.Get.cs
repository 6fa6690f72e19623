/*
 * Turns a search kind and free text into a typed list of lookup records by sending the request to
 * one matching data-access or business query. Get loads the customer/supplier setting only while
 * its field is still null and keeps it for later calls. It then switches on the kind. Each branch
 * calls ProcessEntity with the requested T and the type its query yields, runs one or two queries,
 * and returns the result, mostly through an as-cast to IList<T>. Most optional parameters are read
 * by only a few kinds. A kind with no branch ends in NotSupportedException.
 */
using Business.Accounts;
using Business.CRM;
using Business.HR;
using Business.Maintenance;
using Business.Online;
using Business.RealEstate;
using Business.Settings;
using Business.Store;
using Data;
using Data.DAO;
using Data.DAO.Accounts;
using Data.DAO.Accounts.Representative;
using Data.DAO.Commons;
using Data.DAO.Construction;
using Data.DAO.HR;
using Data.DAO.HR.HRCommon;
using Data.DAO.HR.Vacation;
using Data.DAO.Maintenance;
using Data.DAO.RealEstate;
using Data.DAO.Store;
using Data.Search.CRM;
using Data.Search.Settings;
using Data.VO.Accounts;
using Data.VO.Accounts.Representative;
using Data.VO.Commons;
using Data.VO.Construction;
using Data.VO.CRM;
using Data.VO.HR;
using Data.VO.HR.HRCommon;
using Data.VO.HR.Vacation;
using Data.VO.Maintenance;
using Data.VO.Online;
using Data.VO.RealEstate;
using Data.VO.Settings;
using Data.VO.Store;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Data.VO.Store.InvoicePropertiesVO;

namespace Business.Commons
{
    public partial class ServerSelectBE
    {
        // The customer/supplier setting Get loads on its first call and keeps for later calls.
        private CustomerSupplierSettingVO customerSupplierSetting;

        /// <summary>
        /// T must match the element type of the list a kind's query returns, because the as-casts
        /// give null instead of throwing when it differs. IList&lt;T&gt; is invariant, so a
        /// List&lt;AccountVO&gt; cast to IList&lt;AppBaseEntity&gt; is also null, even though
        /// AccountVO meets the constraint. searchText reaches most queries. account, itemId,
        /// branch, ids, filter, the group lists and seenUserList are read only by the kinds that
        /// use them below.
        /// </summary>
        public async Task<IList<T>> Get<T>(SearchKinds kind, string searchText, Data.VO.Accounts.AccountVO account = null, Guid itemId = default(Guid), BranchVO branch = null, IList<Guid> ids = null, ItemVO.Filters filter = ItemVO.Filters.Item, IList<InvoiceItemGroupVO> invoiceItemGroups = default(IList<InvoiceItemGroupVO>), IList<OrderItemGroupVO> orderItemGroups = default(IList<OrderItemGroupVO>), CustomerInvoiceVO invoice = null, IList<UserVO> seenUserList = null) where T : AppBaseEntity, new()
        {
            // The setting is fetched here, before the switch, so the first call on an instance
            // loads it whatever the kind. Only the customer/supplier balance branch reads it.
            if (customerSupplierSetting == null)
            {
                customerSupplierSetting = await new CustomerSupplierSettingBE().GetCustomerSupplierSetting();
            }
            // Each case sits in its own braces, so locals such as items, item and id can reuse the
            // same names across cases.
            switch (kind)
            {
                case SearchKinds.AccountGroupsOnly:
                    {
                        // Every branch makes this call first and pairs T with the type its query
                        // produces, before any database work starts.
                        ProcessEntity<T, AccountVO>();
                        // Only Sub nodes are asked for, and the caller's ids are passed through,
                        // null included. This result keeps the query's order, while the two
                        // account kinds below sort by code.
                        var itemsTemp = await new AccountDAO().GetBy(Data.VO.Accounts.AccountVO.NodeTypes.Sub, searchText, ids);
                        return itemsTemp as IList<T>;
                    }
                case SearchKinds.AccountOnly:
                    {
                        ProcessEntity<T, AccountVO>();
                        IList<AccountVO> items = await new AccountDAO().GetBy(Data.VO.Accounts.AccountVO.NodeTypes.All, searchText, null);
                        // The sort key is the trimmed text of Code under the default string
                        // comparer, so codes 10, 2 and 1 come back as 1, 10, 2. ToList yields a
                        // List<AccountVO>, which the cast accepts only when T is AccountVO.
                        return items.OrderBy(o => o.Code.ToString().Trim()).ToList() as IList<T>;
                    }
                case SearchKinds.AccountOnlyNodesOnly:
                    {
                        ProcessEntity<T, AccountVO>();
                        // This branch uses the one-argument GetBy overload, with no node type and
                        // no ids, then sorts by trimmed code the same way as AccountOnly.
                        IList<AccountVO> items = await new AccountDAO().GetBy(searchText);
                        return items.OrderBy(o => o.Code.ToString().Trim()).ToList() as IList<T>;
                    }
                case SearchKinds.Currency:
                    {
                        ProcessEntity<T, CurrencyVO>();
                        return await new CurrencyDAO().GetBy(searchText) as IList<T>;
                    }
                case SearchKinds.CustomerSupplierBaseOnCustomerSupplierBalanceConfig:
                    {
                        ProcessEntity<T, Data.VO.Accounts.CustomerSupplierVO>();
                        // A null account becomes Guid.Empty. All kinds and all node types are
                        // requested, and true and null are passed in the last two positions.
                        IList<Data.VO.Accounts.CustomerSupplierVO> cs = await new Business.Accounts.CustomerSupplierBE().GetCustomerSupplierListBy(searchText, account != null ? account.Id : Guid.Empty, Data.VO.Accounts.CustomerSupplierVO.Kinds.All, Data.VO.Accounts.CustomerSupplierVO.NodeTypes.All, true, null);

                        // The cached setting decides whether a second query adds balances. If
                        // ShowBalance is anything other than Yes, the list from the first query is
                        // returned as it is.
                        if (customerSupplierSetting.ShowBalance == CommonVO.ToggleOption.Yes)
                        {
                            // GetCustomerBalance receives the whole list found above, and its
                            // result replaces that list as the return value.
                            IList<Data.VO.Accounts.CustomerSupplierVO> customerBalances = await new Business.Accounts.CustomerSupplierBE().GetCustomerBalance(cs, null);
                            return customerBalances as IList<T>;
                        }
                        else
                        {
                            return cs as IList<T>;
                        }
                    }
                case SearchKinds.CustomerSupplier:
                    {
                        ProcessEntity<T, Data.VO.Accounts.CustomerSupplierVO>();
                        // This result is returned without an as-cast, so the call's return type
                        // must already convert to IList<T> for this to compile. itemId is
                        // forwarded and is Guid.Empty when the caller gave none.
                        return await new CustomerSupplierDAO().GetCustomerSuppliersBy(searchText, Data.VO.Accounts.CustomerSupplierVO.Kinds.All, Data.VO.Accounts.CustomerSupplierVO.NodeTypes.Sub, itemId);
                    }
                case SearchKinds.Representative:
                    {
                        ProcessEntity<T, RepresentativeVO>();
                        // This is the only kind that forwards branch. Representatives are limited
                        // to RepresentativeVO.Kinds.Representative across all account node types,
                        // with null in the third position.
                        return await new RepresentativeDAO().GetAll(searchText, Data.VO.Accounts.AccountVO.NodeTypes.All, null, RepresentativeVO.Kinds.Representative, branch);
                    }
                case SearchKinds.Supplier:
                    {
                        ProcessEntity<T, Data.VO.Accounts.CustomerSupplierVO>();
                        // This branch matches CustomerSupplier except that the kind is limited to
                        // Supplier.
                        return await new CustomerSupplierDAO().GetCustomerSuppliersBy(searchText, Data.VO.Accounts.CustomerSupplierVO.Kinds.Supplier, Data.VO.Accounts.CustomerSupplierVO.NodeTypes.Sub, itemId);
                    }
                case SearchKinds.CustomerSupplierBaseOnSupplierBalanceConfig:
                    {
                        ProcessEntity<T, Data.VO.Accounts.CustomerSupplierVO>();
                        // The account is resolved the same way as in the customer balance kind,
                        // but this branch never calls GetCustomerBalance, whatever ShowBalance
                        // holds.
                        IList<Data.VO.Accounts.CustomerSupplierVO> cs = await new Business.Accounts.CustomerSupplierBE().GetCustomerSupplierListBy(searchText, account != null ? account.Id : Guid.Empty, Data.VO.Accounts.CustomerSupplierVO.Kinds.Supplier, Data.VO.Accounts.CustomerSupplierVO.NodeTypes.All, true, null);
                        return cs as IList<T>;
                    }
                case SearchKinds.ReceiptCostCenterOnly:
                    {
                        ProcessEntity<T, CostCenterVO>();
                        // ReceiptCostCenterOnly and CostCentersAll differ only in node type, Sub
                        // here and All below. Both pass ObjectKinds.None.
                        IList<CostCenterVO> item = await new CostCenterDAO().GetCostCenters(searchText, CostCenterVO.NodeTypes.Sub, CostCenterVO.ObjectKinds.None);
                        return item as IList<T>;
                    }
                case SearchKinds.CostCentersAll:
                    {
                        ProcessEntity<T, CostCenterVO>();
                        IList<CostCenterVO> item = await new CostCenterDAO().GetCostCenters(searchText, CostCenterVO.NodeTypes.All, CostCenterVO.ObjectKinds.None);
                        return item as IList<T>;
                    }
                case SearchKinds.CostCenterConstruction:
                    {
                        ProcessEntity<T, CostCenterVO>();
                        // This branch uses GetBy rather than GetCostCenters, with no node-type
                        // argument, and ObjectKinds.None as the other cost-center kinds do.
                        IList<CostCenterVO> item = await new CostCenterDAO().GetBy(searchText, CostCenterVO.ObjectKinds.None);
                        return item as IList<T>;
                    }
                case SearchKinds.ProjectMainAndSubs:
                    {
                        ProcessEntity<T, ProjectVO>();
                        IList<ProjectVO> item = await new ProjectDAO().GetProjects(searchText, ProjectVO.NodeTypes.LeaveOnly);
                        return item as IList<T>;
                    }
                case SearchKinds.Users:
                    {
                        ProcessEntity<T, UserVO>();
                        // A non-empty seenUserList is returned as given, and searchText is then
                        // ignored. A null or empty list falls back to the user query, so an empty
                        // list acts the same as no list.
                        IList<UserVO> userList = seenUserList != null && seenUserList.Count > 0 ? seenUserList : await new UserDAO().GetUsers(searchText);
                        return userList as IList<T>;
                    }



                case SearchKinds.MailTemplate:
                    {
                        ProcessEntity<T, TemplateVO>();
                        // Guid.Empty goes in the first position, and the query is limited to the
                        // Mail template kind.
                        IList<TemplateVO> item = await new TemplateDAO().GetBy(Guid.Empty, searchText, TemplateVO.Kinds.Mail);
                        return item as IList<T>;
                    }

                case SearchKinds.branch:
                    {
                        ProcessEntity<T, Data.VO.Commons.BranchVO>();
                        // The kind is limited to BranchVO.Types.Branch. The branch parameter of
                        // Get plays no part here, because only Representative reads it.
                        IList<Data.VO.Commons.BranchVO> item = await new Data.DAO.Commons.BranchDAO().GetBy(searchText, Data.VO.Commons.BranchVO.Types.Branch);
                        return item as IList<T>;
                    }
                case SearchKinds.StoreOnly:
                    {
                        ProcessEntity<T, StoreVO>();
                        // The four StoreDAO kinds vary two arguments. StoreOnly asks for LeaveOnly
                        // Item stores, Store for Item stores of all node types, SoreMaintenance
                        // for LeaveOnly MaintenanceStore stores, and StoreCustody for
                        // MaintenanceStore stores of all node types.
                        IList<StoreVO> item = await new StoreDAO().GetStoreBy(searchText, StoreVO.NodeTypes.LeaveOnly, StoreVO.Kinds.Item);
                        return item as IList<T>;
                    }
                case SearchKinds.Store:
                    {
                        ProcessEntity<T, StoreVO>();
                        IList<StoreVO> item = await new StoreDAO().GetStoreBy(searchText, StoreVO.NodeTypes.All, StoreVO.Kinds.Item);
                        return item as IList<T>;
                    }
                case SearchKinds.SoreMaintenance:
                    {
                        ProcessEntity<T, StoreVO>();
                        IList<StoreVO> item = await new StoreDAO().GetStoreBy(searchText, StoreVO.NodeTypes.LeaveOnly, StoreVO.Kinds.MaintenanceStore);
                        return item as IList<T>;
                    }
                case SearchKinds.StoreCustody:
                    {
                        ProcessEntity<T, StoreVO>();
                        IList<StoreVO> item = await new StoreDAO().GetStoreBy(searchText, StoreVO.NodeTypes.All, StoreVO.Kinds.MaintenanceStore);
                        return item as IList<T>;
                    }
                case SearchKinds.StoreForItemQuery:
                    {
                        ProcessEntity<T, StoreVO>();
                        // This branch goes through StoreBE instead of the DAO. Its GetStoreBy
                        // takes the kind before the node type, which is the reverse of the
                        // StoreDAO order above. Here it asks for Asset stores of every node type.
                        IList<StoreVO> item = await new Business.Store.StoreBE().GetStoreBy(searchText, StoreVO.Kinds.Asset, StoreVO.NodeTypes.All);
                        return item as IList<T>;
                    }
                case SearchKinds.ItemAttribute:
                    {
                        ProcessEntity<T, ItemAttributeVO>();
                        // ItemAttribute and ItemAttributeProperites differ only in the kind, Type
                        // here and TypeProperties below. Both pass null as the third argument.
                        IList<ItemAttributeVO> items = await new Data.DAO.Store.ItemAttributeDAO().GetBy(ItemAttributeVO.Kinds.Type, searchText, null);
                        return items as IList<T>;
                    }
                case SearchKinds.ItemAttributeProperites:
                    {
                        ProcessEntity<T, ItemAttributeVO>();
                        IList<ItemAttributeVO> items = await new Data.DAO.Store.ItemAttributeDAO().GetBy(ItemAttributeVO.Kinds.TypeProperties, searchText, null);
                        return items as IList<T>;
                    }
                case SearchKinds.ItemSimple:
                    {
                        ProcessEntity<T, ItemVO>();
                        var id = Guid.Empty;
                        // The three item kinds all pass id Guid.Empty, false, and the caller's
                        // filter and group lists. By default those are ItemVO.Filters.Item and
                        // null lists. They differ only in the last two arguments: null and null
                        // here, null and true for ItemLikeApproved, and Sellable and null for
                        // Item2.
                        return await new ItemBE().GetBy(id, searchText, false, filter, invoiceItemGroups, orderItemGroups, null, null) as IList<T>;
                    }
                case SearchKinds.ItemLikeApproved:
                    {
                        ProcessEntity<T, ItemVO>();
                        var id = Guid.Empty;
                        // Passing true in the final position is the only difference from
                        // ItemSimple.
                        return await new ItemBE().GetBy(id, searchText, false, filter, invoiceItemGroups, orderItemGroups, null, true) as IList<T>;
                    }
                case SearchKinds.Item2:
                    {
                        ProcessEntity<T, ItemVO>();
                        var id = Guid.Empty;
                        // Passing StoreVO.ServiceOptions.Sellable in the service-option position
                        // is the only difference from ItemSimple.
                        return await new ItemBE().GetBy(id, searchText, false, filter, invoiceItemGroups, orderItemGroups, StoreVO.ServiceOptions.Sellable, null) as IList<T>;
                    }
                case SearchKinds.Bank:
                    {
                        ProcessEntity<T, Data.VO.Accounts.BankVO>();
                        var items = await new Data.DAO.Accounts.BankDAO().GetBanks(searchText);
                        return items as IList<T>;
                    }
                case SearchKinds.Tax2:
                    {
                        ProcessEntity<T, TaxVO>();
                        // The kind is limited to TaxVO.TaxKinds.Tax.
                        var item = await new Data.DAO.Accounts.TaxDAO().GetTaxsBy(searchText, TaxVO.TaxKinds.Tax);
                        return item as IList<T>;
                    }
                case SearchKinds.SourceWiseProperties:
                    {
                        ProcessEntity<T, VoucherPropertiesVO>();
                        var voucherProperties = await new Data.DAO.Accounts.VoucherPropertiesDAO().GetBy(searchText);
                        return voucherProperties as IList<T>;
                    }
                case SearchKinds.InvoiceProperty:
                    {
                        ProcessEntity<T, InvoicePropertiesVO>();
                        // false is passed as the second argument alongside the text.
                        var items1 = await new InvoicePropertiesDAO().GetBy(searchText, false);
                        return items1 as IList<T>;
                    }
                case SearchKinds.SupplierProperty:
                    {
                        ProcessEntity<T, InvoicePropertiesVO>();
                        // This branch reports InvoicePropertiesVO to ProcessEntity just as
                        // InvoiceProperty does, but it queries through CommonBE.GetPropertAll with
                        // only the search text.
                        var items1 = await new CommonBE().GetPropertAll(searchText);
                        return items1 as IList<T>;
                    }
                case SearchKinds.RealEstateMainSub:
                    {
                        ProcessEntity<T, RealEstateVO>();
                        // Both real-estate dropdown kinds pass true. RealEstateMainSub passes null
                        // for the node type, while RealEstate2 below passes LeaveOnly.
                        var item = await new RealEstateBE().GetAllForDropDownList(searchText, true, null);
                        return item as IList<T>;
                    }
                case SearchKinds.RealEstate2:
                    {
                        ProcessEntity<T, RealEstateVO>();
                        var item = await new RealEstateBE().GetAllForDropDownList(searchText, true, RealEstateVO.NodeTypes.LeaveOnly);
                        return item as IList<T>;
                    }
                case SearchKinds.RealEstateTemplate:
                    {
                        ProcessEntity<T, RealEstateTemplateVO>();
                        // Templates are limited to RealEstateTemplateVO.Kinds.RealEstate.
                        var item = await new RealEstateTemplateDAO().GetBy(searchText, RealEstateTemplateVO.Kinds.RealEstate);
                        return item as IList<T>;
                    }
                case SearchKinds.Nationality:
                    {
                        ProcessEntity<T, NationalityVO>();
                        var item = await new NationalityDAO().GetAllNationality(searchText);
                        return item as IList<T>;
                    }
                case SearchKinds.RealEstateUnitSub:
                    {
                        ProcessEntity<T, RealEstateUnitVO>();
                        var item = await new RealEstateBE().GetRealEstateUnit(searchText);
                        return item as IList<T>;
                    }
                case SearchKinds.RealEstateUnitRequestable:
                    {
                        ProcessEntity<T, RealEstateUnitVO>();
                        // Only Free units are requested. Zeros, nulls, an empty string and
                        // Guid.Empty fill the other positions. A null ids becomes a new empty
                        // list, so the query always receives a list object.
                        var item = await new RealEstateUnitBE().GetAvailableRealEstateUnits(Guid.Empty, searchText, 0, 0, null, null, string.Empty, RealEstateUnitVO.Statuses.Free, Guid.Empty, null, (ids == null ? new List<Guid>() : ids), Guid.Empty);
                        return item as IList<T>;
                    }
                case SearchKinds.PropertyAllowanceHRDictionary:
                    {
                        ProcessEntity<T, HRDictionaryVO>();
                        // Every HR dictionary kind, including JobHRDictionary further down, calls
                        // HRDictionaryBE.GetBy with AccountVO.NodeTypes.All. They differ only in
                        // the EntityKinds value: PropertyAllowance here, then PropertyDeduction,
                        // LeaveType, Education, Shift, Language and Job.
                        var item = await new HRDictionaryBE().GetBy(searchText, HRDictionaryVO.EntityKinds.PropertyAllowance, Data.VO.Accounts.AccountVO.NodeTypes.All);
                        return item as IList<T>;
                    }
                case SearchKinds.PropertyDeductionHRDictionary:
                    {
                        ProcessEntity<T, HRDictionaryVO>();
                        var item = await new HRDictionaryBE().GetBy(searchText, HRDictionaryVO.EntityKinds.PropertyDeduction, Data.VO.Accounts.AccountVO.NodeTypes.All);
                        return item as IList<T>;
                    }
                case SearchKinds.LeaveTypeHRDictionary:
                    {
                        ProcessEntity<T, HRDictionaryVO>();
                        var item = await new HRDictionaryBE().GetBy(searchText, HRDictionaryVO.EntityKinds.LeaveType, Data.VO.Accounts.AccountVO.NodeTypes.All);
                        return item as IList<T>;
                    }
                case SearchKinds.EducationHRDictionary:
                    {
                        ProcessEntity<T, HRDictionaryVO>();
                        var item = await new HRDictionaryBE().GetBy(searchText, HRDictionaryVO.EntityKinds.Education, Data.VO.Accounts.AccountVO.NodeTypes.All);
                        return item as IList<T>;
                    }
                case SearchKinds.ShiftHRDictionary:
                    {
                        ProcessEntity<T, HRDictionaryVO>();
                        var item = await new HRDictionaryBE().GetBy(searchText, HRDictionaryVO.EntityKinds.Shift, Data.VO.Accounts.AccountVO.NodeTypes.All);
                        return item as IList<T>;
                    }
                case SearchKinds.LanguageHRDictionary:
                    {
                        ProcessEntity<T, HRDictionaryVO>();
                        var item = await new HRDictionaryBE().GetBy(searchText, HRDictionaryVO.EntityKinds.Language, Data.VO.Accounts.AccountVO.NodeTypes.All);
                        return item as IList<T>;
                    }
                case SearchKinds.Employee:
                    {
                        ProcessEntity<T, EmployeeVO>();
                        // An empty id list, two false flags and null are passed along with the
                        // search text.
                        var item = await new EmployeeBE().GetEmployeeListBy(searchText, new List<Guid>(), false, false, null);
                        return item as IList<T>;
                    }
                case SearchKinds.EmployeeDocuments:
                    {
                        ProcessEntity<T, EmployeeVO>();
                        // This branch reports EmployeeVO to ProcessEntity while it queries
                        // employee documents over Sub nodes. The cast yields a non-null list only
                        // when the returned list's type matches IList<T>.
                        var item = await new DocumentDAO().GetEmployeeDocumentsBy(Data.VO.Accounts.AccountVO.NodeTypes.Sub, searchText);
                        return item as IList<T>;
                    }
                case SearchKinds.MaintenanceModule:
                    {
                        ProcessEntity<T, MaintenanceModuleVO>();
                        // MaintenanceModule asks for LeaveOnly module types, and
                        // MaintenanceModuleAll below asks for Equipment. Both pass
                        // AccountVO.NodeTypes.All.
                        var items = await new MaintenanceModuleDAO().GetBy(searchText, MaintenanceModuleVO.ModuleTypes.LeaveOnly, Data.VO.Accounts.AccountVO.NodeTypes.All);
                        return items as IList<T>;
                    }
                case SearchKinds.MaintenanceModuleAll:
                    {
                        ProcessEntity<T, MaintenanceModuleVO>();
                        var items = await new MaintenanceModuleDAO().GetBy(searchText, MaintenanceModuleVO.ModuleTypes.Equipment, Data.VO.Accounts.AccountVO.NodeTypes.All);
                        return items as IList<T>;
                    }
                case SearchKinds.MaintenanceRequestProperty:
                    {
                        ProcessEntity<T, MaintenanceRequestPropertyVO>();
                        var items = await new MaintenanceRequestPropertyDAO().GetMaintenanceRequestsBy(searchText);
                        return items as IList<T>;
                    }
                case SearchKinds.MaintenanceRequest:
                    {
                        ProcessEntity<T, MaintenanceRequestVO>();
                        // This branch uses MaintenanceRequestBE rather than a DAO, while
                        // MaintenanceRequestProperty above goes straight to its DAO.
                        var items = await new MaintenanceRequestBE().GetMaintenanceRequestsBy_ForSelect(searchText);
                        return items as IList<T>;
                    }
                case SearchKinds.Unit:
                    {
                        ProcessEntity<T, ClassificationVO>();
                        // Six kinds share GetClassificationBy and vary two arguments. Unit uses
                        // Unit with Sub. ItemBrand uses ServiceContract with Sub, and
                        // ReceiptCostCenter uses ServiceContract with All. ItemType uses ItemClass
                        // with Sub, ItemCategory uses ItemType with All, and ItemClass uses
                        // ItemClass with All.
                        var items = await new ClassificationDAO().GetClassificationBy(searchText, ClassificationVO.ClassificationTypes.Unit, Data.VO.Accounts.AccountVO.NodeTypes.Sub);
                        return items as IList<T>;
                    }
                case SearchKinds.ItemBrand:
                    {
                        ProcessEntity<T, ClassificationVO>();
                        // This kind has the same classification type as ReceiptCostCenter below,
                        // and the two differ only in node type.
                        var items = await new ClassificationDAO().GetClassificationBy(searchText, ClassificationVO.ClassificationTypes.ServiceContract, Data.VO.Accounts.AccountVO.NodeTypes.Sub);
                        return items as IList<T>;
                    }
                case SearchKinds.ReceiptCostCenter:
                    {
                        ProcessEntity<T, ClassificationVO>();
                        var items = await new ClassificationDAO().GetClassificationBy(searchText, ClassificationVO.ClassificationTypes.ServiceContract, Data.VO.Accounts.AccountVO.NodeTypes.All);
                        return items as IList<T>;
                    }
                case SearchKinds.ItemType:
                    {
                        ProcessEntity<T, ClassificationVO>();
                        // This kind asks for the ItemClass classification type with Sub nodes. The
                        // ItemClass kind further down asks for the same type with All nodes.
                        var items = await new ClassificationDAO().GetClassificationBy(searchText, ClassificationVO.ClassificationTypes.ItemClass, Data.VO.Accounts.AccountVO.NodeTypes.Sub);
                        return items as IList<T>;
                    }
                case SearchKinds.ItemCategory:
                    {
                        ProcessEntity<T, ClassificationVO>();
                        var items = await new ClassificationDAO().GetClassificationBy(searchText, ClassificationVO.ClassificationTypes.ItemType, Data.VO.Accounts.AccountVO.NodeTypes.All);
                        return items as IList<T>;
                    }

                case SearchKinds.ItemClass:
                    {
                        ProcessEntity<T, ClassificationVO>();
                        var items = await new ClassificationDAO().GetClassificationBy(searchText, ClassificationVO.ClassificationTypes.ItemClass, Data.VO.Accounts.AccountVO.NodeTypes.All);
                        return items as IList<T>;
                    }
                case SearchKinds.Vacation:
                    {
                        ProcessEntity<T, VacationVO>();
                        var vacation = await new VacationDAO().GetBy(searchText);
                        return vacation as IList<T>;
                    }
                case SearchKinds.VacationRequest:
                    {
                        ProcessEntity<T, VacationRequestVO>();
                        // Guid.Empty is passed as the employee and searchText is not passed, so
                        // the text the caller typed does not change this result.
                        var vacation = await new VacationRequestDAO().GetVacationRequestByEmployee(Guid.Empty);
                        return vacation as IList<T>;
                    }
                case SearchKinds.OnceOffCalculationSettingAllowance:
                    {
                        ProcessEntity<T, OnceOffCalculationSettingVO>();
                        // The allowance and deduction kinds both filter by text and differ only in
                        // which DAO method they call.
                        var onceOff = await new OnceOffCalculationSettingDAO().GetOnceOffCalculation_AllowanceBy(searchText);
                        return onceOff as IList<T>;
                    }
                case SearchKinds.OnceOffCalculationSettingDeduction:
                    {
                        ProcessEntity<T, OnceOffCalculationSettingVO>();
                        var onceOff = await new OnceOffCalculationSettingDAO().GetOnceOffCalculation_DeductionBy(searchText);
                        return onceOff as IList<T>;
                    }
                case SearchKinds.OnceOffCalculationSettingSalary:
                    {
                        ProcessEntity<T, OnceOffCalculationSettingVO>();
                        // The query selects by the Salary type alone, and searchText is not
                        // passed.
                        var onceOff = await new OnceOffCalculationSettingDAO().GetOnceOffCalculationBy(OnceOffCalculationSettingVO.Types.Salary);
                        return onceOff as IList<T>;
                    }
                case SearchKinds.OnceOffCalculationSettingTransaction:
                    {
                        ProcessEntity<T, OnceOffCalculationSettingVO>();
                        // An empty id list is passed with the text.
                        var onceOff = await new OnceOffCalculationSettingDAO().GetOnceOffCalculation(searchText, new List<Guid>());
                        return onceOff as IList<T>;
                    }
                case SearchKinds.Task:
                    {
                        ProcessEntity<T, TaskVO>();
                        // The text is wrapped in a new TaskSH with only Text set, so every other
                        // search field keeps its default value.
                        var task = await new TaskBE().GetTaskList(new TaskSH { Text = searchText });

                        return task as IList<T>;
                    }
                case SearchKinds.JobHRDictionary:
                    {
                        ProcessEntity<T, HRDictionaryVO>();
                        var item = await new HRDictionaryBE().GetBy(searchText, HRDictionaryVO.EntityKinds.Job, Data.VO.Accounts.AccountVO.NodeTypes.All);
                        return item as IList<T>;
                    }

                case SearchKinds.WebMenu:
                    {
                        ProcessEntity<T, WebMenuVO>();
                        // The text is wrapped in a WebMenuSH in the same way as Task, with only
                        // Text set.
                        var item = await new WebMenuBE().GetWebMenuList(new WebMenuSH { Text = searchText });
                        return item as IList<T>;
                    }

                default:
                    // Any SearchKinds value without a case above lands here. The caller then gets
                    // an exception naming the kind, not an empty or null list.
                    throw new NotSupportedException($"This functionality is not yet implemented for SearchKind: {kind}. Please review and implement the required logic.");
            }
        }
    }
}
