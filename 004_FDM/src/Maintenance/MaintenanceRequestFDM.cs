/*
 * Gives access to maintenance requests and a few related records. Searching, reading by id,
 * building new requests, saving and deleting go through MaintenanceRequestBE.
 * First/last/previous/next navigation reads MaintenanceRequestDAO with a request-property id, and
 * default-property lookups go through MaintenanceRequestPropertyBE. Maintenance jobs can also be
 * read or deleted here, and real estate units read. The nested Search class carries the filters
 * that GetMaintenanceRequestsBy unpacks. No state is kept between calls.
 */
using Business.Maintenance;
using Data;
using Data.DAO.Maintenance;
using Data.DAO.RealEstate;
using Data.VO.Accounts;
using Data.VO.Accounts.Representative;
using Data.VO.Maintenance;
using Data.VO.RealEstate;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace FDM.Maintenance
{
    public class MaintenanceRequestFDM : FDMBase
    {
        public async Task<IList<MaintenanceRequestVO>> GetMaintenanceRequestsBy(Search search)
        {

            // Named arguments map each Search field to its BE parameter, so reordering them here
            // changes nothing. Branch, Code, From and To come from BaseFromToSearch. A null search
            // throws before the BE is reached.
            return await new MaintenanceRequestBE()
                .GetMaintenanceRequestsBy(

                          from: search.From,
                          to: search.To,
                          fromCode: search.FromCode,
                          toCode: search.ToCode,

                          branch: search.Branch,
                          code: search.Code,
                          customer: search.Customer,
                          insuranceCompany: search.InsuranceCompany,
                          maintenanceCompany: search.MaintenanceCompany,
                          maintenanceElement: search.MaintenanceElement,
                          maintenanceModel: search.MaintenanceModel,
                          realEstateUnit: search.RealEstateUnit,
                          rentalKind: search.RentalKind,
                          representative: search.Representative,

                          maintenanceRequestProperty: search.MaintenanceRequestProperty,

                          status: search.Status,
                              priority: search.Priority

                          );

        }

        public async Task<MaintenanceRequestVO> GetMaintenanceRequestById(
            Guid maintenanceRequestId)
        {
            return await new MaintenanceRequestBE().GetMaintenanceRequestById(maintenanceRequestId);
        }

        /// <summary>
        /// The BE builds the new request from the given request property, which GetDefaultProperty
        /// below can supply.
        /// </summary>
        public async Task<MaintenanceRequestVO> GetNew(MaintenanceRequestPropertyVO maintenanceRequestProperty)
        {
            return await new MaintenanceRequestBE().GetNew(maintenanceRequestProperty);
        }

        /// <summary>
        /// Every navigation call passes the property id to the DAO, and the DAO decides which
        /// record comes back. getPrevious and getNext also send a number.
        /// </summary>
        public async Task<MaintenanceRequestVO> getLast(Guid maintenanceRequestPropertyId)
        {
            return
                await new MaintenanceRequestDAO().
                getLast(
                    maintenanceRequestPropertyId);
        }

        public async Task<MaintenanceRequestVO> getPrevious(int number, Guid maintenanceRequestPropertyId)
        {
            return
                await new MaintenanceRequestDAO()
                .getPrevious(
                    number,
                    maintenanceRequestPropertyId);
        }

        /// <summary>
        /// Reads a maintenance job directly from MaintenanceJobDAO, without going through
        /// MaintenanceJobBE.
        /// </summary>
        public async Task<MaintenanceJobVO> GetMaintenanceJobById(Guid maintenanceJobId)
        {
            return
                await new MaintenanceJobDAO()
                .GetMaintenanceJobById(
                        maintenanceJobId);
        }

        public async Task<MaintenanceRequestVO> getNext(int number, Guid maintenanceRequestPropertyId)
        {
            return
                await new MaintenanceRequestDAO()
                .getNext(
                    number,
                    maintenanceRequestPropertyId);
        }

        public async Task<MaintenanceRequestVO> getFirst(Guid maintenanceRequestPropertyId)
        {
            return
                await new MaintenanceRequestDAO()
                .getFirst(
                    maintenanceRequestPropertyId);
        }

        /// <summary>
        /// There are two Delete overloads, and the argument's type picks the BE. A MaintenanceJobVO
        /// goes to MaintenanceJobBE, and a MaintenanceRequestVO goes to MaintenanceRequestBE.
        /// </summary>
        public async Task<string> Delete(MaintenanceJobVO maintenanceJob) {
            return await new MaintenanceJobBE().Delete(maintenanceJob);
        }
        
        public async Task<MaintenanceRequestPropertyVO> GetDefaultProperty()
        {
            return await new MaintenanceRequestPropertyBE().GetMaintenanceRequestDefault();
        }

        /// <summary>
        /// Returns just the default property's id, which fits the Guid parameter of getFirst,
        /// getLast, getPrevious and getNext.
        /// </summary>
        public async Task<Guid> GetDefaultPropertyId()
        {
            return await new MaintenanceRequestPropertyBE().GetDefaultMaintenanceRequestPropertyId();
        }

        public async Task<string> Delete(MaintenanceRequestVO maintenanceRequest) {
            return await new MaintenanceRequestBE().Delete(maintenanceRequest);
        }

        public async Task<string> Persist(MaintenanceRequestVO maintenanceRequest)
        {
            return await new MaintenanceRequestBE().Persist(maintenanceRequest);
        }

        /// <summary>
        /// The request is passed by ref through the static MaintenanceRequestBE.Instance. If the BE
        /// assigns a new object, the caller's variable points to that object afterwards.
        /// </summary>
        public void PopulateMaintenanceContract(ref MaintenanceRequestVO maintenanceRequest, MaintenanceContractVO maintenanceContract)
        {
             MaintenanceRequestBE.Instance.PopulateMaintenanceContract(ref maintenanceRequest, maintenanceContract);
        }
        /// <summary>
        /// Reads a real estate unit straight from RealEstateUnitDAO by id.
        /// </summary>
        public async Task<RealEstateUnitVO> GetRealEstateUnit(Guid id)
        {
            return await new RealEstateUnitDAO().GetBy(id);
        }
        /// <summary>
        /// Holds the filters for GetMaintenanceRequestsBy. Status and Priority are nullable, so
        /// null reaches the BE when they are left unset.
        /// </summary>
        public class Search : BaseFromToSearch
        {

            public int FromCode { get; set; }
            public int ToCode { get; set; }
            public string Note { get; set; }

            #region Relations

            public MaintenanceRequestPropertyVO MaintenanceRequestProperty { get; set; }

            public CustomerSupplierVO Customer { get; set; }
            public CustomerSupplierVO InsuranceCompany { get; set; }
            public CustomerSupplierVO MaintenanceCompany { get; set; }
            public RepresentativeVO Representative { get; set; }
            public virtual MaintenanceModuleVO MaintenanceElement { get; set; }
            public virtual MaintenanceModuleVO MaintenanceModel { get; set; }
            public RentPriceVO.RentalKinds? RentalKind { get; set; }
            public RealEstateUnitVO RealEstateUnit { get; set; }
            public LeaseVO.DateSearch DateSearch { get; set; }
            public MaintenanceContractVO.Statuses? Status { get; set; }
            public MaintenanceRequestVO.Priorities? Priority { get; set; }

            #endregion


        }



        
    }
}
