/*
 * Exposes maintenance-job operations to the UI layer, with each method awaiting a single call.
 * Jobs are read, created, saved and deleted through a new MaintenanceJobBE per call. The same BE
 * also pulls in request items, creates the job's invoice, and links or unlinks purchase invoices.
 * First/last/previous/next stepping and the filtered search go straight to MaintenanceJobDAO and
 * are scoped by a MaintenanceJobPropertyVO id. Default job properties come from
 * MaintenanceJobPropertyBE, either as a whole VO or as just its id.
 */
using Business.Maintenance;
using Business.Store;
using Data.DAO.Maintenance;
using Data.VO.Accounts;
using Data.VO.Accounts.Representative;
using Data.VO.Maintenance;
using Data.VO.RealEstate;
using Data.VO.Store;

namespace FDM.Maintenance
{
    public class MaintenanceJobFDM : FDMBase
    {
        /// <summary>
        /// Filter set for GetMaintenanceJobsBy; Status and Priority are nullable enums, and a null
        /// value is forwarded as it is.
        /// </summary>
        public class Search : BaseFromToSearch
        {

            public int FromCode { get; set; }
            public int ToCode { get; set; }
            public string? Note { get; set; }
            public MaintenanceJobPropertyVO? MaintenanceJobProperty { get; set; }
            public RealEstateUnitVO? RealEstateUnit { get; set; }
            public CustomerSupplierVO? Customer { get; set; }
            public CustomerSupplierVO? InsuranceCompany { get; set; }
            public CustomerSupplierVO? MaintenanceCompany { get; set; }
            public RepresentativeVO? Representative { get; set; }
            public MaintenanceJobVO.Statuses? Status { get; set; }
            public MaintenanceRequestVO.Priorities? Priority { get; set; }

        }
        public async Task<IList<MaintenanceJobVO>?> GetMaintenanceJobsBy(Search search)
        {


            // The arguments are positional, and some share a type: FromCode and ToCode are ints,
            // and Customer, InsuranceCompany and MaintenanceCompany are all CustomerSupplierVO.
            // Reordering them would swap filters without a compile error.
            return await new MaintenanceJobDAO().GetMaintenanceJobsBy(
                             search.From,
                            search.To,
                            search.FromCode,
                            search.ToCode,
                            search.Branch,
                            search.Code,
                            search.Customer,
                            search.InsuranceCompany,
                            search.MaintenanceCompany,
                            search.RealEstateUnit,
                            search.Representative,
                            search.MaintenanceJobProperty,
                            search.Status,
                            search.Priority);
        }

        public async Task<MaintenanceJobVO?> GetMaintenanceJobById(Guid maintenanceJobId)
        {
            return await new MaintenanceJobBE().GetMaintenanceJobById(maintenanceJobId);
        }

        /// <summary>
        /// Builds a new job for the given property; unlike the contract version, the result here is
        /// nullable.
        /// </summary>
        public async Task<MaintenanceJobVO?> GetNew(MaintenanceJobPropertyVO maintenanceJobProperty)
        {
            return await new MaintenanceJobBE().GetNew(maintenanceJobProperty);
        }
        public async Task<MaintenanceJobVO?> getLast(Guid maintenanceJobPropertyId)
        {
            return await new MaintenanceJobDAO().getLast(maintenanceJobPropertyId);
        }
        /// <summary>
        /// Previous and next are found relative to the given job number, within the property whose
        /// id is passed.
        /// </summary>
        public async Task<MaintenanceJobVO?> getPrevious(int number, Guid maintenanceJobPropertyId)
        {
            return await new MaintenanceJobDAO().getPrevious(number, maintenanceJobPropertyId);
        }

        public async Task<MaintenanceJobVO?> getNext(int number, Guid maintenanceJobPropertyId)
        {
            return await new MaintenanceJobDAO().getNext(number, maintenanceJobPropertyId);
        }
        public async Task<MaintenanceJobVO?> getFirst(Guid maintenanceJobPropertyId)
        {
            return await new MaintenanceJobDAO().getFirst(maintenanceJobPropertyId);
        }

        public async Task<MaintenanceJobPropertyVO> GetDefaultProperty()
        {
            return await new MaintenanceJobPropertyBE().GetMaintenanceJobDefault();
        }

        /// <summary>
        /// Returns only the default property's Guid, for callers that need the key without loading
        /// the VO that GetDefaultProperty returns.
        /// </summary>
        public async Task<Guid> GetDefaultPropertyId()
        {
            return await new MaintenanceJobPropertyBE().GetDefaultPropertyId();
        }

        public async Task<string> Delete(MaintenanceJobVO maintenanceJob)
        {
            return await new MaintenanceJobBE().Delete(maintenanceJob);
        }

        public async Task<string> Persist(MaintenanceJobVO maintenanceJob)
        {
            return await new MaintenanceJobBE().Persist(maintenanceJob);
        }

        /// <summary>
        /// Returns nothing, so whatever the BE takes from the request is applied to the job object
        /// passed in.
        /// </summary>
        public async Task GetMaintenanceJobItems_FromRequest(MaintenanceJobVO maintenanceJob)
        {
            await new MaintenanceJobBE().GetMaintenanceJobItems_FromRequest(maintenanceJob);
        }
        /// <summary>
        /// The message goes in and comes back in the tuple, so the BE can change it; callers should
        /// use both returned values rather than their originals.
        /// </summary>
        public async Task<(MaintenanceJobVO maintenanceJob, string msg)> CreateMaintenanceJobInvoice(MaintenanceJobVO maintenanceJob, string msg)
        {
            return await new MaintenanceJobBE().CreateMaintenanceJobInvoice(maintenanceJob, msg);
        }

        /// <summary>
        /// Linking and unlinking each take the job and the purchase invoice and return the BE's
        /// message string.
        /// </summary>
        public async Task<string> LinkPurchaseInvoiceToJob(MaintenanceJobVO maintenanceJob, InvoiceVO purchaseInvoice)
        {
            return await new MaintenanceJobBE().LinkPurchaseInvoiceToJob(maintenanceJob, purchaseInvoice);
        }

        public async Task<string> UnlinkPurchaseInvoiceFromJob(MaintenanceJobVO maintenanceJob, InvoiceVO purchaseInvoice)
        {
            return await new MaintenanceJobBE().UnlinkPurchaseInvoiceFromJob(maintenanceJob, purchaseInvoice);
        }
    }
}
