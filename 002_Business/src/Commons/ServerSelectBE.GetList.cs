/*
 * Answers a lookup search by choosing one query from the request's Kind and returning its rows as
 * a non-generic IEnumerable, so callers receive list types that differ from case to case behind
 * one signature. Before choosing, it fills the request's CustomerSupplierSetting when that is
 * missing, which changes the caller's object; in this method only the customer balance case reads
 * it. Each case builds a fresh business or DAO object and awaits one query, or two for the balance
 * case. Most cases filter by search.Text, and a few also pass ids, a branch, item groups or a
 * fixed node type and kind. A Kind with no case throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Business.Accounts;
using Business.HR;
using Business.Maintenance;
using Business.RealEstate;
using Business.Settings;
using Business.Store;
using Data.DAO;
using Data.DAO.Accounts;
using Data.DAO.Accounts.Representative;
using Data.DAO.Commons;
using Data.DAO.Construction;
using Data.DAO.HR.HRCommon;
using Data.DAO.HR.Vacation;
using Data.DAO.Maintenance;
using Data.DAO.RealEstate;
using Data.DAO.Store;
using Data.Search;
using Data.Search.CRM;
using Data.Search.Settings;
using Data.Search.Store;
using Data.VO.Accounts;
using Data.VO.Accounts.Representative;
using Data.VO.Commons;
using Data.VO.Construction;
using Data.VO.CRM;
using Data.VO.HR;
using Data.VO.HR.HRCommon;
using Data.VO.Maintenance;
using Data.VO.Online;
using Data.VO.RealEstate;
using Data.VO.Settings;
using Data.VO.Store;
using static Data.VO.Accounts.AccountVO;
using static Data.VO.Accounts.CustomerSupplierVO;
using static Data.VO.Accounts.TaxVO;
using static Data.VO.Store.StoreVO;

namespace Business.Commons
{
    public partial class ServerSelectBE
    {
        /// <summary>
        /// Every case returns directly, so no case falls through into the next one.
        /// </summary>
        public async Task<IEnumerable> GetList(Data.Search.ServerSelectSH search)
        {
            // This check runs for every Kind, not only the one that uses the setting. Because the
            // loaded value is written back into search, a later call with the same search object
            // skips the load.
            if (search.CustomerSupplierSetting == null)
            {
                search.CustomerSupplierSetting = await new CustomerSupplierSettingBE().GetCustomerSupplierSetting();
            }

            switch (search.Kind)
            {
                #region Accounts

                case Data.VO.Commons.SearchKinds.AccountsByBranch:

                    // Restricts the query to account-level nodes and passes search.IdList; the
                    // Accounts case below asks for sub nodes and passes null for the list instead.
                    return await new AccountDAO().GetBy(AccountVO.NodeTypes.Account, search.Text, search.IdList);

                case Data.VO.Commons.SearchKinds.Accounts:
                    // Sorts by the trimmed text of Code rather than by a number, so a code of "10"
                    // sorts before "9". ToList builds the list before the method returns it.
                    return (await new AccountDAO().GetBy(AccountVO.NodeTypes.Sub, search.Text, null))
                        .OrderBy(o => o.Code.ToString().Trim())
                        .ToList();

                case Data.VO.Commons.SearchKinds.AllAccounts:
                    // Uses the overload that takes only the text, with no node type, and then
                    // applies the same text ordering as the case above.
                    return (await new AccountDAO().GetBy(search.Text))
                        .OrderBy(o => o.Code.ToString().Trim())
                        .ToList();

                case Data.VO.Commons.SearchKinds.Currency:
                    return await new CurrencyDAO().GetBy(search.Text);

                case Data.VO.Commons.SearchKinds.CustomerSupplierBalance:
                    // A null Account becomes Guid.Empty rather than throwing, so the customer
                    // query still runs without an account.
                    var customers = await new CustomerSupplierBE().
                        GetCustomerSupplierListBy(search.Text, search.Account == null ? Guid.Empty : search.Account.Id,
                        CustomerSupplierVO.Kinds.Customer, CustomerSupplierVO.NodeTypes.Account, true, null, null,
                        null, null, null, null, false);

                    // Balances are added only when the setting says YES; otherwise the plain
                    // customer list goes back without them.
                    if (search.CustomerSupplierSetting.ShowBalance == CommonVO.ToggleOption.YES)
                        customers = await new CustomerSupplierBE().GetCustomerBalance(customers, null);

                    return customers;

                case Data.VO.Commons.SearchKinds.CustomerSupplierFloorplanSales:
                    // The sales and purchase cases differ only in Customer versus Supplier. Both
                    // ask for sub nodes tied to search.ItemId.
                    return await new CustomerSupplierDAO()
                        .GetCustomerSuppliersBy(search.Text, Data.VO.Accounts.CustomerSupplierVO.Kinds.Customer, CustomerSupplierVO.NodeTypes.Sub, search.ItemId);

                case Data.VO.Commons.SearchKinds.CustomerSupplierFloorplanPurchase:
                    return await new CustomerSupplierDAO()
                        .GetCustomerSuppliersBy(search.Text, Data.VO.Accounts.CustomerSupplierVO.Kinds.Supplier, CustomerSupplierVO.NodeTypes.Sub, search.ItemId);


                case Data.VO.Commons.SearchKinds.Representative:
                    // Passes Kinds.All and search.Branch, so the branch on the request narrows the
                    // results together with the text.
                    return await new RepresentativeDAO().
                        GetAll(search.Text, AccountVO.NodeTypes.Sub, null, RepresentativeVO.Kinds.All, search.Branch);

                case Data.VO.Commons.SearchKinds.CustomersByBranch:
                    // This case passes Kinds.Customer, as its name and variable say, and it is
                    // otherwise identical to the balance query without the
                    // balance step.
                    var customers1 = await new CustomerSupplierBE().
                        GetCustomerSupplierListBy(search.Text, search.Account == null ? Guid.Empty : search.Account.Id,
                        CustomerSupplierVO.Kinds.Customer, CustomerSupplierVO.NodeTypes.Account, true, null, null,
                                               null, null, null, null, false);

                    return customers1;

                #endregion

                #region Accountings Profiles

                case Data.VO.Commons.SearchKinds.CostCentersAll:
                    // The two GetCostCenters cases differ only in node type: Sub here, Account in
                    // the HR variant below. The branch case uses a different DAO method.
                    return await new CostCenterDAO().GetCostCenters(search.Text, CostCenterVO.NodeTypes.Sub, CostCenterVO.ObjectKinds.Normal);

                case Data.VO.Commons.SearchKinds.CostCenterWithHR:
                    return await new CostCenterDAO().GetCostCenters(search.Text, CostCenterVO.NodeTypes.Account, CostCenterVO.ObjectKinds.Normal);

                case Data.VO.Commons.SearchKinds.CostCenterByBranch:
                    return await new CostCenterDAO().GetBy(search.Text, CostCenterVO.ObjectKinds.Normal);

                #endregion

                #region Construction

                case Data.VO.Commons.SearchKinds.ProjectMainAndSubs:
                    return await new ProjectDAO().GetProjects(search.Text, ProjectVO.NodeTypes.Leaf);

                #endregion

                #region MySheet

                case Data.VO.Commons.SearchKinds.SeenUsers:
                    // A non-empty SeenUserList supplied by the caller wins and is returned as is,
                    // without filtering by Text. The database is queried by text only when that
                    // list is null or empty.
                    var users = search.SeenUserList != null && search.SeenUserList.Count > 0 ? search.SeenUserList : await new UserDAO().GetUsers(search.Text);
                    return users;
                #endregion

                #region Commons

                case Data.VO.Commons.SearchKinds.FileTemplate:
                    // Guid.Empty is passed as the first argument together with the file-template
                    // kind and the text.
                    return await new TemplateDAO().GetBy(Guid.Empty, search.Text, Data.VO.Commons.TemplateVO.Kinds.FileTemplate);

                #endregion

                #region Store

                case Data.VO.Commons.SearchKinds.branch:
                    return await new BranchDAO().GetBy(search.Text, BranchVO.
                        Types.Branch);

                case Data.VO.Commons.SearchKinds.Storehouse:
                    // The four GetStoreBy cases combine two choices. Leaf or Account sets the node
                    // type, and a literal 0 or Kinds.Real fills the third argument.
                    return await new StoreDAO().GetStoreBy(search.Text, StoreVO.NodeTypes.Leaf, 0);

                case Data.VO.Commons.SearchKinds.StorehouseWithHR:
                    return await new StoreDAO().GetStoreBy(search.Text, StoreVO.NodeTypes.Account, 0);

                case Data.VO.Commons.SearchKinds.TransactionStorehouse:
                    return await new StoreDAO().GetStoreBy(search.Text, StoreVO.NodeTypes.Leaf, Data.VO.Store.StoreVO.Kinds.Real);

                case Data.VO.Commons.SearchKinds.TransactionStorehouseWithHR:
                    return await new StoreDAO().GetStoreBy(search.Text, StoreVO.NodeTypes.Account, Data.VO.Store.StoreVO.Kinds.Real);

                case Data.VO.Commons.SearchKinds.StorehouseByBranch:
                    // Goes through StoreBE, whose argument order is text, kind, node type. The DAO
                    // calls above take text, node type, kind, so keep the two orders apart when
                    // editing.
                    return await new StoreBE().GetStoreBy(search.Text, StoreVO.Kinds.All, StoreVO.NodeTypes.Account);

                case Data.VO.Commons.SearchKinds.ItemAttribute:
                    // The two attribute cases differ only in the Color or Size kind.
                    return await new ItemAttributeDAO().GetBy(Data.VO.Store.ItemAttributeVO.Kinds.Color, search.Text);

                case Data.VO.Commons.SearchKinds.ItemAttributeSize:
                    return await new ItemAttributeDAO().GetBy(Data.VO.Store.ItemAttributeVO.Kinds.Size, search.Text);

                case Data.VO.Commons.SearchKinds.ItemAll:
                    // ItemAll and WarrantyItemAll make the same call with Guid.Empty and false
                    // first. They differ only in the eighth argument, null here and true for
                    // warranty items.
                    Guid itemId = Guid.Empty;
                    return await new ItemBE().
                        GetBy(itemId, search.Text, false, search.Filter,
                        search.InvoiceItemGroupList, search.OrderItemGroupList, null, null, null);

                case Data.VO.Commons.SearchKinds.WarrantyItemAll:
                    Guid warrantyItemId = Guid.Empty;
                    return await new ItemBE().
                        GetBy(warrantyItemId, search.Text, false, search.Filter,
                        search.InvoiceItemGroupList, search.OrderItemGroupList, null, true, null);

                case Data.VO.Commons.SearchKinds.FloorplanItemAll:
                    // Calls a shorter overload whose last argument is ServiceOptions.Goods in
                    // place of the three trailing values the cases above pass.
                    Guid itemId1 = Guid.Empty;
                    return await new ItemBE().
                        GetBy(itemId1, search.Text, false, search.Filter,
                        search.InvoiceItemGroupList, search.OrderItemGroupList, StoreVO.ServiceOptions.Goods);

                #endregion

                #region Voucher

                case Data.VO.Commons.SearchKinds.Banks:
                    return await new BankDAO().GetBanks(search.Text);

                #endregion

                #region Taxes

                case Data.VO.Commons.SearchKinds.PurchaseTax:
                    // Only the Taxable tax kind is requested for this kind.
                    return await new TaxDAO().GetTaxsBy(search.Text, TaxKinds.Taxable);

                #endregion

                #region Property

                case Data.VO.Commons.SearchKinds.DocumentType:
                    return await new VoucherPropertiesDAO().GetBy(search.Text);

                case Data.VO.Commons.SearchKinds.ItemProperty:
                    // Passes false as the second argument along with the text.
                    return await new InvoicePropertiesDAO().GetBy(search.Text, false);

                case Data.VO.Commons.SearchKinds.Property:
                    return await new CommonBE().GetPropertAll(search.Text);

                #endregion

                #region Real Estate

                case Data.VO.Commons.SearchKinds.RealEstateMainSub:
                    // Both real estate cases pass true. The commission case also limits the
                    // results to Leaf nodes.
                    return await new RealEstateBE().GetAllForDropDownList(search.Text, true);

                case Data.VO.Commons.SearchKinds.CommissionRealEstates:
                    return await new RealEstateBE().GetAllForDropDownList(search.Text, true,  RealEstateVO.NodeTypes.Leaf);

                case Data.VO.Commons.SearchKinds.RealEstateTemplate:
                    return await new RealEstateTemplateDAO().GetBy(search.Text, Data.VO.RealEstate.RealEstateTemplateVO.Kinds.Template);

                case Data.VO.Commons.SearchKinds.Nationality:
                    return await new NationalityDAO().GetAllNationality(search.Text);

                case Data.VO.Commons.SearchKinds.RealEstateUnitSub:
                    return await new RealEstateBE().GetRealEstateUnit(search.Text);

                case Data.VO.Commons.SearchKinds.CreateRealEstateUnitRequestUnits:
                    // Only the text and the Available status narrow this query. The other
                    // arguments are empty Guids, zeros, nulls, an empty string and an empty id
                    // list.
                    return await new RealEstateUnitBE().GetAvailableRealEstateUnits(Guid.Empty, search.Text, 0, 0, null, null, string.Empty, RealEstateUnitVO.Statuses.Available , Guid.Empty, null, new List<Guid>());

                #endregion

                #region HR

                case Data.VO.Commons.SearchKinds.OccupationsHR:
                    // The HR dictionary cases share this call with sub node type and differ only
                    // in entityKind. VacationType and EvaluationMeasureItem further down follow
                    // the same pattern.
                    return await new HRDictionaryBE().GetBy(text: search.Text, entityKind: Data.VO.HR.HRDictionaryVO.EntityKinds.Occupation, nodeType: AccountVO.NodeTypes.Sub);

                case Data.VO.Commons.SearchKinds.TitlesHR:
                    return await new HRDictionaryBE().GetBy(text: search.Text, entityKind: Data.VO.HR.HRDictionaryVO.EntityKinds.Title, nodeType: AccountVO.NodeTypes.Sub);

                case Data.VO.Commons.SearchKinds.NationalitiesHR:
                    return await new HRDictionaryBE().GetBy(text: search.Text, entityKind: Data.VO.HR.HRDictionaryVO.EntityKinds.Nationality, nodeType: AccountVO.NodeTypes.Sub);

                case Data.VO.Commons.SearchKinds.WorkShiftHR:
                    return await new HRDictionaryBE().GetBy(text: search.Text, entityKind: Data.VO.HR.HRDictionaryVO.EntityKinds.WorkShift, nodeType: AccountVO.NodeTypes.Sub);

                case Data.VO.Commons.SearchKinds.BonuseDeductionHR:
                    return await new HRDictionaryBE().GetBy(text: search.Text, entityKind: Data.VO.HR.HRDictionaryVO.EntityKinds.AllowanceDeduction, nodeType: AccountVO.NodeTypes.Sub);

                case Data.VO.Commons.SearchKinds.Employee:
                    // An empty branch list, two false flags and a null status go with the text.
                    return await new EmployeeBE().GetEmployeeListBy(text: search.Text, branchIdList: new List<Guid>(), false, false, status: null);

                case Data.VO.Commons.SearchKinds.EmployeeDocumentType:
                    // Document types are asked for at the Account node level, unlike the HR
                    // dictionary cases.
                    return await new DocumentDAO().GetEmployeeDocumentsBy(AccountVO.NodeTypes.Account, search.Text);

                case Data.VO.Commons.SearchKinds.VacationType:
                    return await new HRDictionaryBE().GetBy(text: search.Text, entityKind: Data.VO.HR.HRDictionaryVO.EntityKinds.VacationType, nodeType: AccountVO.NodeTypes.Sub);
                #endregion

                #region Maintenance

                case Data.VO.Commons.SearchKinds.MntRequestTaskType:
                    // The request and work order task types differ only in the module type,
                    // Request or Order.
                    return await new MaintenanceModuleDAO().GetBy(search.Text, MaintenanceModuleVO.ModuleTypes.Request, AccountVO.NodeTypes.Sub);

                case Data.VO.Commons.SearchKinds.MntWorkOrderTaskType:
                    return await new MaintenanceModuleDAO().GetBy(search.Text, MaintenanceModuleVO.ModuleTypes.Order, AccountVO.NodeTypes.Sub);

                case Data.VO.Commons.SearchKinds.MaintenanceRequest:
                    return await new MaintenanceRequestPropertyDAO().GetMaintenanceRequestsBy(search.Text);

                case Data.VO.Commons.SearchKinds.MaintenanceRequest2:
                    // MaintenanceRequest2 goes through the business object's select query instead
                    // of the DAO used in the case above.
                    return await new MaintenanceRequestBE().GetMaintenanceRequestsBy_ForSelect(search.Text);
                #endregion

                #region Classification

                case Data.VO.Commons.SearchKinds.RealEstate_Classification:
                    // The classification cases pair a classification type with a node type.
                    // CommissionsScheme and CommissionsType both use the CommissionsType
                    // classification and differ only in Sub versus Account.
                    return await new ClassificationDAO().GetClassificationBy(search.Text, ClassificationVO.ClassificationTypes.RealEstate, AccountVO.NodeTypes.Account);

                case Data.VO.Commons.SearchKinds.CommissionsScheme:
                    return await new ClassificationDAO().GetClassificationBy(search.Text, ClassificationVO.ClassificationTypes.CommissionsType, AccountVO.NodeTypes.Sub);

                case Data.VO.Commons.SearchKinds.CommissionsType:
                    return await new ClassificationDAO().GetClassificationBy(search.Text, ClassificationVO.ClassificationTypes.CommissionsType, AccountVO.NodeTypes.Account);

                case Data.VO.Commons.SearchKinds.Parking:
                    return await new ClassificationDAO().GetClassificationBy(search.Text, ClassificationVO.ClassificationTypes.Parking, AccountVO.NodeTypes.Sub);

                case Data.VO.Commons.SearchKinds.Item_Classification:
                    return await new ClassificationDAO().GetClassificationBy(search.Text, ClassificationVO.ClassificationTypes.Item, AccountVO.NodeTypes.Account);

                case Data.VO.Commons.SearchKinds.Item_Classification_Leaf:
                    return await new ClassificationDAO().GetClassificationBy(search.Text, ClassificationVO.ClassificationTypes.Item, AccountVO.NodeTypes.Sub);

                #endregion

                #region Vacation

                case Data.VO.Commons.SearchKinds.Vacation:
                    return await new VacationDAO().GetBy(search.Text);

                case Data.VO.Commons.SearchKinds.VacationRequest:
                    // This case filters by search.ObjectId and does not use search.Text at all.
                    return await new VacationRequestDAO().GetVacationRequestByEmployee(search.ObjectId);

                #endregion

                #region OnceOffCalculationSetting

                case SearchKinds.OnceOffCalculationSettingAllowance:
                    return await new OnceOffCalculationSettingDAO().GetOnceOffCalculation_AllowanceBy(search.Text);
                
                case SearchKinds.OnceOffCalculationSettingDeduction:
                    return await new OnceOffCalculationSettingDAO().GetOnceOffCalculation_DeductionBy(search.Text);

                case SearchKinds.OnceOffCalculationSettingLeavesEncashment:
                    // The leaves encashment case passes only the VacationEncashment type and
                    // ignores the search text.
                    return await new OnceOffCalculationSettingDAO().GetOnceOffCalculationBy(Data.VO.HR.HRCommon.OnceOffCalculationSettingVO.Types.VacationEncashment);

                case SearchKinds.EmployeeOnceOffCalculationSetting:
                    // An empty Guid list goes with the text.
                    return await new OnceOffCalculationSettingDAO().GetOnceOffCalculation(search.Text, new List<Guid>());

                #endregion

                #region CRM

                case SearchKinds.CRMTask:
                    // A new TaskSH is built with only Text set, so any other task filters are left
                    // at their defaults.
                    return await new Business.CRM.TaskBE().GetTaskList(new TaskSH
                    {
                        Text = search.Text
                    });
                case Data.VO.Commons.SearchKinds.EvaluationMeasureItem:
                    return await new HRDictionaryBE().GetBy(text: search.Text, entityKind: Data.VO.HR.HRDictionaryVO.EntityKinds.MeasureItem, nodeType: AccountVO.NodeTypes.Sub);

                case Data.VO.Commons.SearchKinds.WebMenuBE:
                    // Same shape as the task case: a new WebMenuSH carries only the search text.
                    return await new Business.Online.WebMenuBE().GetWebMenuList(new WebMenuSH
                    {
                        Text = search.Text
                    });

                #endregion                

                default:
                    // Any new SearchKinds value needs its own case above, or every request of that
                    // kind ends here with NotSupportedException.
                    throw new NotSupportedException($"This functionality is not yet implemented for SearchKind: {search.Kind}. Please review and implement the required logic.");
            }
        }
    } // End of Class
} // End of Namespace
