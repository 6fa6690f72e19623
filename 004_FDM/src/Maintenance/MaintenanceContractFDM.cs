/*
 * Routes maintenance-contract operations from the UI layer to the business and data layers, one
 * call per method with no logic of its own. Loading by id, creating, saving, deleting and
 * first/last lookups go through a new MaintenanceContractBE per call. Previous/next stepping,
 * lookup by number, loading and searches go straight to MaintenanceContractDAO. Lookups by number
 * are scoped by a MaintenanceContractPropertyVO id. The helpers that change kinds, conditions, end
 * date or order lists take their objects by ref and are synchronous, since C# async methods cannot
 * have ref parameters.
 */
using Business.Maintenance;
using Business.Store;
using Data.DAO.Maintenance;
using Data.VO.Accounts;
using Data.VO.Accounts.Representative;
using Data.VO.Commons;
using Data.VO.Maintenance;
using Data.VO.RealEstate;
using Data.VO.Store;

namespace FDM.Maintenance
{
    public class MaintenanceContractFDM : FDMBase
    {
        /// <summary>
        /// Forwards both the id and the order properties to the BE; a null result passes straight
        /// through.
        /// </summary>
        public async Task<MaintenanceContractVO?> GetMaintenanceContractById(Guid maintenanceContractId, OrderPropertiesVO requestProperty)
        {
            return await new MaintenanceContractBE().GetMaintenanceContractById(maintenanceContractId, requestProperty);
        }

        /// <summary>
        /// The new contract is built from both the contract property and the order properties;
        /// unlike the lookups, the return type is non-nullable.
        /// </summary>
        public async Task<MaintenanceContractVO> GetNew(MaintenanceContractPropertyVO maintenanceContractProperty, OrderPropertiesVO orderProperty)
        {
            return await new MaintenanceContractBE().GetNew(maintenanceContractProperty, orderProperty);
        }

        public async Task<string> Delete(MaintenanceContractVO maintenanceContract)
        {
            return await new MaintenanceContractBE().Delete(maintenanceContract);
        }

        public async Task<string> Persist(MaintenanceContractVO maintenanceContract)
        {
            return await new MaintenanceContractBE().Persist(maintenanceContract);
        }
        public async Task<MaintenanceContractVO?> getFirst(Guid MaintenanceContractPropertyId)
        {
            return await new MaintenanceContractBE().getFirst(MaintenanceContractPropertyId);
        }
        public async Task<MaintenanceContractVO?> getLast(Guid MaintenanceContractPropertyId)
        {
            return await new MaintenanceContractBE().getLast(MaintenanceContractPropertyId);
        }
        /// <summary>
        /// Steps from the given number to the neighbouring contract under the same property id,
        /// using the DAO rather than the BE that getFirst and getLast use.
        /// </summary>
        public async Task<MaintenanceContractVO?> getNext(int number, Guid maintenanceContractPropertyId)
        {
            return await new MaintenanceContractDAO().getNext(number, maintenanceContractPropertyId);
        }

        public async Task<MaintenanceContractVO?> getPrevious(int number, Guid maintenanceContractPropertyId)
        {
            return await new MaintenanceContractDAO().getPrevious(number, maintenanceContractPropertyId);
        }

        public async Task<string> DeleteById(Guid id)
        {
            return await new MaintenanceContractBE().DeleteById(id);
        }

        /// <summary>
        /// Filter set for GetMaintenanceContractsBy; its reference-typed filters are nullable, and
        /// a null value is handed to the DAO as it is.
        /// </summary>
        public class MaintenanceContractSearch : BaseFromToSearch
        {

            public int FromCode { get; set; }
            public int ToCode { get; set; }
            public string? Note { get; set; }
            public MaintenanceContractPropertyVO? maintenanceContractProperty { get; set; }
            public CostCenterVO? CostCenter { get; set; }
            public CustomerSupplierVO? Customer { get; set; }
            public CustomerSupplierVO? InsuranceCompany { get; set; }
            public CustomerSupplierVO? MaintenanceCompany { get; set; }
            public RepresentativeVO? Representative { get; set; }
            public virtual MaintenanceModuleVO? MaintenanceElement { get; set; }
            public virtual MaintenanceModuleVO? MaintenanceModel { get; set; }
            public RentPriceVO.RentalKinds? RentalKind { get; set; }
            public RealEstateUnitVO? RealEstateUnit { get; set; }
            public LeaseVO.DateSearch DateSearch { get; set; }
        }
        public async Task<IList<MaintenanceContractVO>?> GetMaintenanceContractsBy(MaintenanceContractSearch search)
        {


            // The arguments are positional, and several share a type: FromCode and ToCode are
            // ints, and Customer, InsuranceCompany and MaintenanceCompany are all
            // CustomerSupplierVO. Any change to the DAO signature must keep this order exactly, or
            // the filters will swap without a compile error.
            return await new MaintenanceContractDAO().GetMaintenanceContractsBy(
                             search.From,
                            search.To,
                            search.FromCode,
                            search.ToCode,
                            search.Branch,
                            search.Code,
                            search.CostCenter,
                            search.Customer,
                            search.DateSearch,
                            search.InsuranceCompany,
                            search.MaintenanceCompany,
                            search.MaintenanceElement,
                            search.MaintenanceModel,
                            search.RealEstateUnit,
                            search.RentalKind,
                            search.Representative,
                            search.maintenanceContractProperty);
        }

        /// <summary>
        /// The contract is passed by ref and may be null, so the BE can replace the caller's
        /// variable; read it again after the call.
        /// </summary>
        public void AddMaintenanceContractKind(MaintenanceModuleVO maintenanceKind, ref MaintenanceContractVO? maintenanceContract)
        {
            new MaintenanceContractBE().AddMaintenanceContractKind(maintenanceKind, ref maintenanceContract);
        }

        public string DeleteMaintenanceContractKind(MaintenanceContractKindVO maintenanceContractKind, ref MaintenanceContractVO maintenanceContract)
        {
            return new MaintenanceContractBE().DeleteMaintenanceContractKind(maintenanceContractKind, ref maintenanceContract);
        }

        public void AddMaintenanceCondition(TemplateVO template, ref MaintenanceContractVO maintenanceContract)
        {
            new MaintenanceContractBE().AddMaintenanceCondition(template, ref maintenanceContract);
        }

        public string DeleteMaintenanceContractCondition(ConditionVO maintenanceContractCondition, ref MaintenanceContractVO maintenanceContract)
        {
            return new MaintenanceContractBE().DeleteMaintenanceContractKind(maintenanceContractCondition, ref maintenanceContract);
        }

        /// <summary>
        /// Works on the contract through ref, so the caller sees whatever the BE sets, or a
        /// replaced contract object, without a return value.
        /// </summary>
        public void SetContractEndDate(ref MaintenanceContractVO maintenanceContract)
        {
            new MaintenanceContractBE().SetContractEndDate(ref maintenanceContract);
        }

        public async Task<MaintenanceContractPropertyVO> GetDefaultProperty()
        {
            return await new MaintenanceContractPropertyBE().GetMaintenanceContractDefault();
        }

        /// <summary>
        /// Returns no value, so any loading is applied to the contract object passed in.
        /// </summary>
        public async Task LoadMaintenanceContract(MaintenanceContractVO maintenanceContract)
        {
            await new MaintenanceContractDAO().LoadMaintenanceContract(maintenanceContract);
        }

        /// <summary>
        /// Sends the invoice to InvoiceBE.RemoveToRecycle in the store module and returns its
        /// string result.
        /// </summary>
        public async Task<string> RemoveInvoiceToRecycle(InvoiceVO invoice)
        {
            return await new InvoiceBE().RemoveToRecycle(invoice);
        }

        /// <summary>
        /// Returns no value, so any outcome reaches the caller only through the awaited task, for
        /// example as an exception.
        /// </summary>
        public async Task ValidateForceOrder(MaintenanceContractVO maintenanceContract)
        {
            await new MaintenanceContractBE().ValidateForceOrder(maintenanceContract);

        }

        public async Task<MaintenanceContractPropertyVO?> GetMaintenanceContractPropertyByContractId(Guid maintenanceContractId)
        {
            return await new MaintenanceContractPropertyDAO().GetMaintenanceContractPropertyByContractId(maintenanceContractId);
        }

        /// <summary>
        /// The order list is passed by ref, so the BE can fill it or swap in a new list that the
        /// caller's variable then holds.
        /// </summary>
        public void GetMaintenanceContractOrders(MaintenanceContractVO maintenanceContract, ref IList<OrderVO> orders)
        {
            new MaintenanceContractBE().GetMaintenanceContractOrders(maintenanceContract, ref orders);
        }

        /// <summary>
        /// The property must not be null, because its Id is read here before the DAO call; a null
        /// argument raises NullReferenceException.
        /// </summary>
        public async Task<MaintenanceContractVO?> GetMaintenanceContractByNumber(int number, MaintenanceContractPropertyVO maintenanceContractProperty)
        {
            return await new MaintenanceContractDAO().GetMaintenanceContractByNumber(number, maintenanceContractProperty.Id);
        }
    }
}
