/*
 * Server-side dispatcher for select and lookup controls. Search maps a SearchKinds value to a
 * single business or data-access query and casts the resulting list to IList<T>, so the caller
 * must choose the T that the kind returns. BuildTreeFromList nests flat results for the two
 * tree-shaped kinds, and ProcessEntity checks the type first. SearchBy serves a ServerSelectSH
 * request. SelectedModel and SelectedList reload chosen entries, and GetParentDataList supplies
 * the parent real estate list with an "All" row from AddEmptyRecordAsAll. No state is kept between
 * calls; every branch creates a fresh BE or DAO, and unhandled kinds give null, the input
 * unchanged, or NotImplementedException depending on the method.
 */
using Business.Construction;
using System.Collections;
using System.Linq.Expressions;
using Data;

using Business.Accounts;
using Business.Accounts.Representative;
using Business.CRM;
using Business.HR;
using Business.HR.HRCommon;
using Business.HR.Vacation;
using Business.Maintenance;
using Business.Online;
using Business.RealEstate;
using Business.Store;
using HRCommon = Data.VO.HR.HRCommon;

using Data.DAO.Store;
using Data.Search;
using Data.VO;
using Data.VO.Accounts;
using Data.VO.Accounts.Representative;
using Data.VO.Commons;
using Data.VO.Construction;
using Data.VO.CRM;
using Data.VO.HR;
using Data.VO.HR.HRCommon;
using Data.VO.HR.Vacation;
using Data.VO.Maintenance;
using Data.VO.RealEstate;
using Data.VO.Settings;
using Data.VO.Store;
using Data.VO.Online;
using Data.CommonMethods;

namespace Business.Commons;
public partial class ServerSelectBE
{
     /// <summary>
     /// Most optional parameters matter to only one or a few kinds; for example objectId is read
     /// only by Vacation and branch only by HRDocument. Each branch casts directly to
     /// IList&lt;T&gt;, and IList is invariant, so a T that differs from the element type of the
     /// returned list makes the cast fail at runtime. Null is returned for Voucher, for
     /// RealEstateMainSub without a matching field name, and for any kind not listed.
     /// </summary>
     public async Task<IList<T>> Search<T>(SearchKinds kind, string searchText, CustomerSupplierSettingVO? customerSupplierSetting = null, Guid itemId = default, IList<Guid>? ids = null, IList<UserVO>? seenUserList = null, AccountVO? account = null, Guid objectId = default, ItemVO.Filters filter = ItemVO.Filters.None, IList<InvoiceItemGroupVO>? invoiceItemGroups = null, IList<OrderItemGroupVO>? orderItemGroups = null, string[]? fieldNames = null, Guid? parentId = null, RealEstateVO.Kinds? realEstateKind = null, AccountVO.NodeTypes? nodeType = null, bool addFormulaQuantity = false, HRCommon.OnceOffCalculationSettingVO.Types? type = null, BranchVO? branch = null)
          where T : AppBaseEntity, new()
    {
        // A kind with no case here falls through to the null return after the switch.
        switch (kind)
        {
            case SearchKinds.AccountsMain:
                // A null searchText is replaced by an empty string before it reaches the DAO, and
                // only Main-node accounts are returned.
                return (IList<T>)await new Data.DAO.Accounts.AccountDAO().GetBy(AccountVO.NodeTypes.Main, searchText ?? string.Empty);
            case SearchKinds.AccountsMainSub:
            // Both kinds share one query; ids is forwarded as lstId, while the nodeType and
            // account parameters are not used.
            case SearchKinds.Accounts:
                {
                    var list = await new AccountBE().GetAccountBy(searchText, lstId: ids);

                    return (IList<T>)list;
                }
            case SearchKinds.Item:
                {
                    #region ItemVO

                    // Services, Labor, and any filter carrying the HasInternalSerial flag go
                    // through GetItemByFilter; everything else goes through GetItemBy.
                    if (filter != ItemVO.Filters.Services && filter != ItemVO.Filters.Labor && filter.HasAnyFlag(ItemVO.Filters.HasInternalSerial) == false)
                    {
                        // Tracing the test above: with Filters.None, none of the three conditions
                        // matches, so GetItemBy runs; with Filters.Services, GetItemByFilter runs.
                        // In both paths ids is treated as a list of items to exclude.
                        var returnedList = await new ItemBE().GetItemBy(searchText,
                            excludedIds: ids,
                            filter: filter,
                            parentId: parentId);

                        return (IList<T>)returnedList;
                    }
                    else
                    {
                        var returnedList = await new ItemBE().GetItemByFilter(searchText,
                            excludedIds: ids,
                            filter: filter,
                            parentId: parentId);

                        return (IList<T>)returnedList;
                    }

                    #endregion
                }
            case SearchKinds.Customer:
            case SearchKinds.CustomerMain:
            case SearchKinds.Supplier:
            // Traced: CustomerMain gives Kinds.Customer with NodeTypes.Main, while Supplier gives
            // Kinds.Supplier with NodeTypes.Sub; itemId is passed through unchanged.
            case SearchKinds.SupplierMain:
                {
                    // Customers or suppliers of one node type: the groups (Main) or the parties themselves.
                    var list = await new Data.DAO.Accounts.CustomerSupplierDAO().GetCustomerSuppliersBy(searchText ?? string.Empty,
                        kind is SearchKinds.Customer or SearchKinds.CustomerMain ? CustomerSupplierVO.Kinds.Customer : CustomerSupplierVO.Kinds.Supplier,
                        kind is SearchKinds.CustomerMain or SearchKinds.SupplierMain ? CustomerSupplierVO.NodeTypes.Main : CustomerSupplierVO.NodeTypes.Sub, itemId);
                    return (IList<T>)list;
                }
            case SearchKinds.CustomerSupplier:
                {
                    // The predicate is built only when a setting is supplied; otherwise it stays
                    // null and GetCustomerByFilters receives no predicate. Suppliers are included
                    // because onlyCustomers is false.
                    Expression<Func<CustomerSupplierVO, bool>>? predicate = customerSupplierSetting == null ? default : new GetCustomerSupplierBy().ByCustomerSupplierSetting(customerSupplierSetting, searchText, onlyCustomers: false);

                    var list = await new CustomerSupplierBE().GetCustomerByFilters(searchText, id: itemId, predicate: predicate);

                    return (IList<T>)list;
                }
            case SearchKinds.Currency:
                {
                    // A blank entry is requested only for administrators; with no current user the
                    // null-conditional yields null, the comparison is false, and no blank is
                    // added.
                    var list = await new CurrencyBE().GetCurrencyBy(searchText, ids, addBlank: UserSessionManager.CurrentUser?.UserType == UserVO.UserTypes.Administrator);
                    return (IList<T>)list;
                }
            case SearchKinds.Nationality:
                {
                    var list = await new NationalityBE().GetNationalityBy(searchText, addBlank: true);
                    return (IList<T>)list;
                }
            case SearchKinds.RealEstateUnitSub:
                {
                    var list = await new RealEstateUnitBE().GetRealEstateUnitBy(searchText);
                    return (IList<T>)list;
                }
            case SearchKinds.Representative:
                {
                    // Unlike SalesPerson below, which uses the same BE, this call passes null as
                    // its second argument and does not set searchClearedItems.
                    var list = await new RepresentativeBE().GetRepresentativeBy(searchText, null, addBlank: true);
                    return (IList<T>)list;
                }
            case SearchKinds.CostCentersAll:
                {
                    var list = await new CostCenterBE().GetCostCenterBy(searchText, null);
                    return (IList<T>)list;
                }
            case SearchKinds.ProjectMainAndSubs:
                {
                    var list = await new ProjectBE().GetProjectBy(searchText);
                    return (IList<T>)list;
                }
            case SearchKinds.Template:
                {
                    // The search text is ignored here, and the query always receives an empty
                    // string.
                    var list = await new TemplateBE().GetTemplateBy("");
                    return (IList<T>)list;
                }
            case SearchKinds.Site:
                {
                    // Selecting Site always throws; callers must not use this kind with Search.
                    throw new NotImplementedException("This Operation has not been implemented");
                }
            case SearchKinds.RealEstateMainSub:
                {
                    #region RealEstate

                    // Results come back only when a field named "RealEstate" or "RealEstateId" is
                    // present; otherwise the break below leads to the null return at the end of
                    // the method.
                    if (fieldNames != null && fieldNames.Any(f => f.EqualsAny("RealEstate", "RealEstateId")))
                    {
                        var returnedList = await new RealEstateBE().GetRealEstateBy(searchText,
                            excludedIds: ids);

                        return (IList<T>)returnedList;
                    }

                    #endregion
                    break;
                }
            case SearchKinds.Attribute:
                {
                    var list = await new ItemAttributeBE().GetItemAttributeListBy(searchText);
                    return (IList<T>)list;
                }
            case SearchKinds.Bank:
                {
                    var list = await new BankBE().GetBankBy(searchText);
                    return (IList<T>)list;
                }
            case SearchKinds.ItemGroup:
                // Only leaf nodes of the ItemGroup store kind are returned.
                return (IList<T>)await new StoreBE().GetStoreBy(searchText, StoreVO.Kinds.ItemGroup, StoreVO.NodeTypes.Leaf);
            case SearchKinds.StoreSub:
            case SearchKinds.Store:
                {
                    var list = await new StoreBE().GetStoreBy(searchText);
                    return (IList<T>)list;
                }
            case SearchKinds.Vat:
                {
                    var list = await new TaxBE().GetTaxBy(searchText, searchClearedItems: SearchClearedItems.Hide);
                    return (IList<T>)list;
                }
            case SearchKinds.Voucher:
                {
                    // Voucher deliberately yields no list, so callers must handle null.
                    return null;
                }
            case SearchKinds.InvoiceProperty:
                {
                    // The search text is ignored; results are scoped to the current user's branch,
                    // and that id is null when there is no user or branch.
                    var list = await new InvoicePropertiesBE().GetInvoicePropertiesList(UserSessionManager.CurrentUser?.Branch?.Id, searchClearedItems: SearchClearedItems.Hide);

                    return (IList<T>)list;
                }
            case SearchKinds.RealEstateContractTemplate:
                {
                    var list = await new RealEstateTemplateBE().GetRealEstateTemplateBy(searchText);

                    return (IList<T>)list;
                }
            case SearchKinds.Patient:
                {
                    var list = await new PatientBE().GetPatientBy(searchText);

                    return (IList<T>)list;
                }
            case SearchKinds.MaintenanceModule:
                {
                    var list = await new MaintenanceModuleBE().GetMaintenanceModuleBy(searchText);

                    return (IList<T>)list;
                }
            case SearchKinds.HRDictionary:
                {
                    // The type parameter, which is otherwise used only for OnceOffCalculation,
                    // also narrows dictionary entries.
                    var list = await new HRDictionaryBE().GetHrDictionaryBy(searchText, type, searchClearedItems: SearchClearedItems.Hide);

                    return (IList<T>)list;
                }
            case SearchKinds.SalesPerson:
                {
                    var list = await new RepresentativeBE().GetRepresentativeBy(searchText, addBlank: true, searchClearedItems: SearchClearedItems.Hide);

                    return (IList<T>)list;
                }
            case SearchKinds.Employee:
                {
                    // The ItemVO.Filters value is cast to EmployeeFilters by its underlying
                    // number, so callers must pass a value that means something as an employee
                    // filter.
                    var list = await new EmployeeBE().GetEmployeeBy(searchText, id: itemId, filter: (HRCommon.EmployeeFilters)filter);
                    return (IList<T>)list;
                }
            case SearchKinds.HREmployee:
                {
                    #region EmployeeVO

                    // GetEmployeeByFilter is used when the filter is exactly Active or has a
                    // Resigned flag set; every other filter goes to GetEmployeeBy.
                    if (filter != (ItemVO.Filters)HRCommon.EmployeeFilters.Active && filter.HasAnyFlag((ItemVO.Filters)HRCommon.EmployeeFilters.Resigned) == false)
                    {
                        // Traced: a filter of exactly Active, or one with a Resigned bit, goes to
                        // GetEmployeeByFilter; any other value comes here. In both paths ids are
                        // excluded and itemId is passed as id.
                        var returnedList = await new EmployeeBE().GetEmployeeBy(searchText,
                            excludedIds: ids,
                            id: itemId,
                            filter: (HRCommon.EmployeeFilters)filter);

                        return (IList<T>)returnedList;
                    }
                    else
                    {
                        var returnedList = await new EmployeeBE().GetEmployeeByFilter(searchText,
                            excludedIds: ids,
                            id: itemId,
                            filter: (HRCommon.EmployeeFilters)filter);

                        return (IList<T>)returnedList;
                    }

                    #endregion
                }
            case SearchKinds.HRDocument:
                {
                    // An explicit branch takes precedence; without one the current user's branch
                    // is used, and the id becomes null when neither exists.
                    var list = await new DocumentBE().GetDocumentBy(searchText, filter: (HRCommon.DocumentFilter)filter, branchId: branch?.Id ?? UserSessionManager.CurrentUser?.Branch?.Id);

                    return (IList<T>)list;
                }
            case SearchKinds.VacationRequest:
                {
                    var list = await new VacationRequestBE().GetVacationRequestBy(searchText);

                    return (IList<T>)list;
                }
            case SearchKinds.Vacation:
                {
                    // objectId is read as the employee whose vacations are listed.
                    var list = await new VacationBE().GetVacationBy(searchText, employeeId: objectId);

                    return (IList<T>)list;
                }
            case SearchKinds.Techinician:
                {
                    var list = await new TechnicianBE().GetTechnicianBy(searchText, searchClearedItems: SearchClearedItems.Hide);

                    return (IList<T>)list;
                }
            case SearchKinds.PartnerType:
                {
                    // The predicate a => true adds no narrowing beyond the hidden cleared items.
                    var list = await new PartnerTypeBE().GetPartnerTypeBy(searchText, searchClearedItems: SearchClearedItems.Hide, a => true);

                    return (IList<T>)list;
                }
            case SearchKinds.UserGroup:
                {
                    // Here ids goes to the second positional parameter, whereas the Users case
                    // passes it as excludedIds.
                    var list = await new UserGroupBE().GetUserGroupBy(searchText, ids);

                    return (IList<T>)list;
                }
            case SearchKinds.Users:
                {
                    var list = await new UserBE().GetUserBy(searchText, excludedIds: ids, addBlank: true);

                    return (IList<T>)list;
                }
            case SearchKinds.branch:
                {
                    var list = await new BranchBE().GetBranchBy(searchText);

                    return (IList<T>)list;
                }
            case SearchKinds.MaintenanceRequestProperty:
                {
                    var list = await new MaintenanceRequestPropertyBE().GetMaintenanceRequestPropertyBy(searchText);

                    return (IList<T>)list;
                }
            case SearchKinds.MaintenanceRequestServiceType:
                {
                    var list = await new MaintenanceRequestBE().GetMaintenanceRequestBy(searchText);

                    return (IList<T>)list;
                }
            case SearchKinds.Classification:
                {
                    var list = await new ClassificationBE().GetClassificationBy(searchText);

                    return (IList<T>)list;
                }
            case SearchKinds.OnceOffCalculation:
                {
                    var list = await new OnceOffCalculationSettingBE().GetOnceOffCalculationSettingBy(searchText, type);

                    return (IList<T>)list;
                }
            case SearchKinds.Task:
                {
                    // parentId is read here as a representative id rather than a tree parent.
                    var list = await new TaskBE().GetTaskBy(searchText, representativeId: parentId);

                    return (IList<T>)list;
                }
            case SearchKinds.WebMenu:
                {
                    var list = await new WebMenuBE().GetWebMenuBy(searchText, searchClearedItems: SearchClearedItems.Hide);

                    return (IList<T>)list;
                }
        }


        // Reached by unlisted kinds and by the RealEstateMainSub break.
        return null;
    }

    /// <summary>
    /// Only RealEstateMainSub and HRDictionary are nested; Site returns the list unchanged, and
    /// every other kind throws. The casts go through object because a generic IList&lt;T&gt; cannot
    /// be converted straight to IList&lt;RealEstateVO&gt;. ProcessEntity runs first so that a wrong
    /// T raises a descriptive InvalidOperationException instead of a cast failure.
    /// </summary>
    public IList<T> BuildTreeFromList<T>(SearchKinds kind, IList<T> list)
          where T : AppBaseEntity, new()
    {
        switch (kind)
        {
            case SearchKinds.RealEstateMainSub:
                ProcessEntity<T, RealEstateVO>();
                // An item belongs under p when both refer to the same object or when both are
                // non-null and their Ids are equal; with the null start parent, items whose Parent
                // is null match through the reference comparison.
                return (IList<T>)(object)CommonMethod.BuildTreeFromList(null, (IList<RealEstateVO>)(object)list, (i, p) => i.Parent == p || (p != null && i.Parent != null && i.Parent.Id == p.Id));
            case SearchKinds.Site:
                return list;
            case SearchKinds.HRDictionary:
                ProcessEntity<T, HRDictionaryVO>();
                return (IList<T>)(object)CommonMethod.BuildTreeFromList(null, (IList<HRDictionaryVO>)(object)list, (i, p) => i.Parent == p || (p != null && i.Parent != null && i.Parent.Id == p.Id));
        }
        throw new NotImplementedException($"This functionality is not yet implemented for SearchKind: {kind}. Please review and implement the required logic.");
    }
    /// <summary>
    /// The check uses exact type equality, so a subclass of TExpected is rejected as well.
    /// </summary>
    public void ProcessEntity<T, TExpected>()
    {
        if (typeof(T) != typeof(TExpected))
        {
            throw new InvalidOperationException($"Type mismatch: This operation requires a specific value object type. The provided type '{typeof(T).Name}' does not match the expected type.");
        }
    }
    /// <summary>
    /// Except for Currency and Item, each result is sorted by the trimmed string form of Code, so
    /// numeric codes sort as text: 10 comes before 9. Any kind not listed returns null.
    /// </summary>
    public async Task<IEnumerable> SearchBy(ServerSelectSH search)
    {
        switch (search.Kind)
        {
            case SearchKinds.Currency:
                // The literal true is passed as the second positional argument of GetCurrencyBy.
                return await new CurrencyBE().GetCurrencyBy(search.SearchText, true);
            case SearchKinds.Item:
                // Items are read straight from the DAO and returned in the order it gives.
                return await new ItemDAO().GetItemBy(search.SearchText);
            case SearchKinds.Accounts:
                return (await new AccountBE().GetAccountBy(search.SearchText)).OrderBy(o => o.Code.ToString().Trim()).ToList();
            case SearchKinds.CustomerSupplier:
                return (await new CustomerSupplierBE().GetCustomerByFilters(search.SearchText)).OrderBy(o => o.Code.ToString().Trim()).ToList();
            case SearchKinds.Employee:
                return (await new EmployeeBE().GetEmployeeBy(search.SearchText)).OrderBy(o => o.Code.ToString().Trim()).ToList();
            case SearchKinds.Users:
                return (await new UserBE().GetUserBy(search.SearchText)).OrderBy(o => o.Code.ToString().Trim()).ToList();
        }

        return null;
    }
    /// <summary>
    /// Only a CustomerSupplierVO is reloaded by Id, and the Key of the first returned entry is
    /// used; an empty result makes First throw. Any other model is returned exactly as passed.
    /// </summary>
    public async Task<object> SelectedModel(object model)
    {

        switch (model)
        {
            case CustomerSupplierVO customerSupplier:
                return (await new CustomerSupplierBE().GetCustomerByid(customerSupplier.Id, null, true)).First().Key;
        }
        return model;
    }

    public async Task<IEnumerable> SelectedList(IEnumerable list)
    {
        // The type of the first element chooses the branch, so the list is assumed to hold one
        // type; an empty list gives null, matches no case, and is returned unchanged.
        switch (list.Cast<object>().FirstOrDefault())
        {
            case ItemVO _:
                // Items are fetched again by their codes in a single call; the empty string is
                // passed as the second argument.
                var codes = list.OfType<ItemVO>().Select(x => x.Code).ToList();
                if (codes != null && codes.Count > 0)
                    return await new ItemDAO().GetItemsBy(codes, "");
                break;
            case CustomerSupplierVO _:
                // OfType drops any elements that are not CustomerSupplierVO before the reload
                // loop.
                var customerSupplierList = list.OfType<CustomerSupplierVO>().ToList();
                var datasourceList = new List<CustomerSupplierVO>();
                foreach (CustomerSupplierVO item in customerSupplierList)
                {
                    // Each entry is awaited in turn, so there is one round trip per customer or
                    // supplier, and results keep the input order.
                    CustomerSupplierVO obj = (dynamic)await SelectedModel(item);
                    datasourceList.Add(obj);
                }
                return datasourceList;
        }
        return list;
    }
    public async Task<IEnumerable> GetParentDataList(SearchKinds searchKind, string searchText)
    {
        switch (searchKind)
        {
            case SearchKinds.RealEstateMainSub:
                // Guid.Empty is passed as the second argument; the "All" row is then placed in
                // front of the results.
                var realEstateList = await new RealEstateBE().GetRealEstateListBy(searchText, Guid.Empty);
                AddEmptyRecordAsAll(realEstateList);
                return realEstateList;
        }
        throw new NotImplementedException($"Parent Data is not implemented for SearchKind: {searchKind}");
    }
    /// <summary>
    /// A null list is left alone; otherwise a new T whose only set property is LocalizationKey
    /// "All" is inserted at index 0, so real entries shift down by one.
    /// </summary>
    private void AddEmptyRecordAsAll<T>(IList<T>? list) where T : AppBaseEntity, new()
    {
        if (list == null) return;
        list.Insert(0, new()
        {
            LocalizationKey = "All"
        });
    }
}
