/*
 * Reads maintenance requests through NHibernate: a filtered listing that returns flat rows with
 * joined names and a summed kind total, a short lookup of in-progress requests for selection
 * lists, and full entity loads by Id or by Number. Requests are numbered per maintenance request
 * property, so the first, last, next and previous navigation, the latest-code lookup and the
 * duplicate code and number checks all take that property's Id as their scope. Navigation first
 * reads the min or max Number, or steps a given number by one, and then loads the request with
 * that number. No method writes data, and every query runs on the Session from RepositoryBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NHibernate.Mapping;
using NHibernate.SqlCommand;
using NHibernate;
using NHibernate.Criterion;
using Data.VO.Accounts;
using System.Threading.Tasks;
using Data.VO.Commons;
using Data.VO.Accounts.Representative;
using Data.VO.RealEstate;
using Data.VO.Maintenance;
using static Data.VO.RealEstate.RentPriceVO;

namespace Data.DAO.Maintenance
{
    /// <summary>
    /// Query-only repository for MaintenanceRequestVO that returns either object[] rows from HQL
    /// projections or entities whose related records are loaded in the same query.
    /// </summary>
    public class MaintenanceRequestDAO : RepositoryBase
    {
        /// <summary>
        /// Each null filter argument turns its condition off. The matching all-flag is set to 1,
        /// which makes the 1 = :flag branch true whatever Id is bound, while a supplied value sets
        /// the flag to 0 so that only the Id or enum comparison decides. Both BETWEEN ranges
        /// include their bounds. Each result is an object[] in SELECT order, with the summed
        /// request kind total as its last element.
        /// </summary>
        public async Task<IList> GetMaintenanceRequestsBy(DateTime from, DateTime to
            , int fromCode, int toCode, BranchVO branch, string code, CustomerSupplierVO customer
            , CustomerSupplierVO insuranceCompany, CustomerSupplierVO maintenanceCompany
            , MaintenanceModuleVO maintenanceElement, MaintenanceModuleVO maintenanceModel
            , RealEstateUnitVO realEstateUnit, RentalKinds? rentalKind
            , RepresentativeVO representative
            , MaintenanceRequestPropertyVO maintenanceRequestProperty
            , MaintenanceContractVO.Statuses? status
            , MaintenanceRequestVO.Priorities? priority)
        {
            // A toCode of 0 leaves the upper bound open: for example, fromCode 5 and toCode 0
            // become Number BETWEEN 5 AND 2147483647.
            if (toCode == 0)
                toCode = int.MaxValue;

            // LEFT joins keep requests that lack a property, customer, company, element, model or
            // unit, giving nulls in those columns. The correlated subquery adds up Total over the
            // request's kinds, and SQL SUM gives null rather than zero for a request with no
            // kinds. The code text is wrapped in % so it matches anywhere inside Code, Number or
            // Note.
            var query = RepositoryBase.Session.CreateQuery(@"
            SELECT maintenanceRequest.Id,maintenanceRequest.Code,maintenanceRequest.RequestDate,maintenanceRequest.Note,
            maintenanceRequest.IsDeleted,maintenanceRequest.DeletedReason,
            property.Id,property.LocalName,property.EnglishName,
            maintenanceRequest.Priority,maintenanceRequest.Status,

            customer.LocalName,customer.EnglishName,customer.CellPhone,
            insuranceCompany.LocalName,insuranceCompany.EnglishName,
            maintenanceCompany.LocalName,maintenanceCompany.EnglishName,
            maintenanceElement.LocalName,maintenanceElement.EnglishName,
            maintenanceModel.LocalName,maintenanceModel.EnglishName,
            realEstateUnit.LocalName,realEstateUnit.EnglishName
            ,
            (
                SELECT SUM (requestKind.Total)
                FROM MaintenanceRequestKindVO as requestKind
                WHERE
                requestKind.MaintenanceRequest.Id = maintenanceRequest.Id
            )
			FROM MaintenanceRequestVO as maintenanceRequest
            LEFT JOIN maintenanceRequest.MaintenanceRequestProperty as property
            LEFT outer JOIN maintenanceRequest.Customer as customer
            LEFT outer JOIN maintenanceRequest.InsuranceCompany as insuranceCompany
            LEFT outer JOIN maintenanceRequest.MaintenanceCompany as maintenanceCompany
            LEFT outer JOIN maintenanceRequest.MaintenanceModel as maintenanceModel
            LEFT outer JOIN maintenanceRequest.MaintenanceElement as maintenanceElement
            LEFT outer JOIN maintenanceRequest.RealEstateUnit as realEstateUnit

            WHERE
            (maintenanceRequest.Number BETWEEN :fromCode AND :toCode)
            AND (maintenanceRequest.RequestDate BETWEEN :fromDate AND :toDate)
            AND
			(
			maintenanceRequest.Code LIKE :code
			OR maintenanceRequest.Number LIKE :code
            OR maintenanceRequest.Note LIKE :code
			)
            AND ( maintenanceRequest.RealEstateUnit.Id =:realEstateUnitId OR 1=:allrealEstateUnit)
            AND (  maintenanceRequest.Customer.Id = :customerId OR 1= :allcustomer)
            AND (  maintenanceRequest.InsuranceCompany.Id = :insuranceCompanyId OR 1= :allInsuranceCompany)
            AND (  maintenanceRequest.MaintenanceCompany.Id = :maintenanceCompanyId OR 1= :allMaintenanceCompany)
            AND (  maintenanceRequest.MaintenanceElement.Id = :maintenanceElementId OR 1= :allMaintenanceElement)
            AND (  maintenanceRequest.MaintenanceModel.Id = :maintenanceModelId OR 1= :allMaintenanceModel)
            AND (  maintenanceRequest.MaintenanceRequestProperty.Id = :maintenanceRequestPropertyId OR 1= :allMaintenanceRequestProperty)
            AND ( maintenanceRequest.Status  = :status OR 1= :AllStatus)
            AND ( maintenanceRequest.Priority = :priority OR 1= :AllPriority)
			")
            .SetParameter("code", "%" + code + "%")
            .SetParameter("status", status ?? null)
            .SetParameter("AllStatus", status == null ? 1 : 0)
            .SetParameter("priority", priority ?? null)
            .SetParameter("AllPriority", priority == null ? 1 : 0)
            .SetParameter("fromCode", fromCode)
            .SetParameter("toCode", toCode)
            .SetParameter("fromDate", from)
            .SetParameter("toDate", to)
            .SetParameter("realEstateUnitId", realEstateUnit == null ? Guid.Empty : realEstateUnit.Id)
            .SetParameter("allrealEstateUnit", realEstateUnit == null ? 1 : 0)
            .SetParameter("customerId", customer == null ? Guid.Empty : customer.Id)
            .SetParameter("allcustomer", customer == null ? 1 : 0)
            .SetParameter("insuranceCompanyId", insuranceCompany == null ? Guid.Empty : insuranceCompany.Id)
            .SetParameter("allInsuranceCompany", insuranceCompany == null ? 1 : 0)
            .SetParameter("maintenanceCompanyId", maintenanceCompany == null ? Guid.Empty : maintenanceCompany.Id)
            .SetParameter("allMaintenanceCompany", maintenanceCompany == null ? 1 : 0)
            .SetParameter("maintenanceElementId", maintenanceElement == null ? Guid.Empty : maintenanceElement.Id)
            .SetParameter("allMaintenanceElement", maintenanceElement == null ? 1 : 0)
            .SetParameter("maintenanceModelId", maintenanceModel == null ? Guid.Empty : maintenanceModel.Id)
            .SetParameter("allMaintenanceModel", maintenanceModel == null ? 1 : 0)
            .SetParameter("maintenanceRequestPropertyId", maintenanceRequestProperty == null ? Guid.Empty : maintenanceRequestProperty.Id)
            .SetParameter("allMaintenanceRequestProperty", maintenanceRequestProperty == null ? 1 : 0);
            // Every named parameter in the HQL must be bound before this call, so a new filter
            // needs both its value parameter and its all-flag parameter above.
            return await query.ListAsync();
        }
        /// <summary>
        /// Lookup for picking a request. It returns only requests whose status equals InProgress of
        /// MaintenanceContractVO.Statuses, matched by the same substring search on Code, Number and
        /// Note. Each row holds the request Id and Code, the customer names, and the cost center Id
        /// and names.
        /// </summary>
        public async Task<IList> GetMaintenanceRequestsBy_ForSelect(string code)
        {
            return await RepositoryBase.Session.CreateQuery(@"
            SELECT maintenanceRequest.Id,maintenanceRequest.Code,
            customer.LocalName,customer.EnglishName,
            costCenter.Id,costCenter.LocalName,costCenter.EnglishName

			FROM MaintenanceRequestVO as maintenanceRequest
            LEFT outer JOIN maintenanceRequest.Customer as customer
            LEFT outer JOIN maintenanceRequest.CostCenter as costCenter

            WHERE
            maintenanceRequest.Status = :status
            AND
            (
			maintenanceRequest.Code LIKE :code
			OR maintenanceRequest.Number LIKE :code
            OR maintenanceRequest.Note LIKE :code
            )
			")
            .SetParameter("code", "%" + code + "%")
            .SetParameter("status" ,Data.VO.Maintenance.MaintenanceContractVO.Statuses.InProgress)
            .ListAsync();
        }

        /// <summary>
        /// Smallest Number among the property's requests, computed in the database by a Min
        /// projection. The query is marked read-only because nothing is changed.
        /// </summary>
        public async Task<int> GetFirstNumber(Guid maintenanceRequestPropertyId)
        {
            var result = await Session.QueryOver<MaintenanceRequestVO>()
                .Where(o => o.MaintenanceRequestProperty.Id == maintenanceRequestPropertyId)
                .Select(Projections.Min("Number"))
                .ReadOnly().SingleOrDefaultAsync<int>();
            return result;
        }

        /// <summary>
        /// Takes two round trips: one finds the lowest Number and the next loads that request.
        /// getLast follows the same pattern with the maximum.
        /// </summary>
        public async Task<MaintenanceRequestVO> getFirst(Guid maintenanceRequestPropertyId)
        {
            var number = await GetFirstNumber(maintenanceRequestPropertyId);
            return await GetmaintenanceRequestByNumber(number, maintenanceRequestPropertyId);
        }

        public async Task<MaintenanceRequestVO> getNext(int number
            , Guid maintenanceRequestPropertyId)
        {
            // Steps exactly one number. If the numbers have gaps, for example 3 and 5, getNext(3)
            // asks for 4 and gets null back from SingleOrDefaultAsync, not the request numbered 5.
            number += 1;
            return await GetmaintenanceRequestByNumber(number, maintenanceRequestPropertyId);
        }

        public async Task<MaintenanceRequestVO> getPrevious(int number
            , Guid maintenanceRequestPropertyId)
        {
            // Steps one number downward in the same way, so getPrevious(1) looks up 0.
            number -= 1;
            return await GetmaintenanceRequestByNumber(number, maintenanceRequestPropertyId);
        }

        public async Task<MaintenanceRequestVO> getLast(Guid maintenanceRequestPropertyId)
        {
            var number = await GetLastNumber(maintenanceRequestPropertyId);
            return await GetmaintenanceRequestByNumber(number, maintenanceRequestPropertyId);
        }

        /// <summary>
        /// Number is unique only within a property, so the query matches both Number and property
        /// Id. The named associations and the RequestKinds collection are fetched eagerly in the
        /// same query, so callers can read them without further loads. Returns null when no request
        /// matches.
        /// </summary>
        public async Task<MaintenanceRequestVO> GetmaintenanceRequestByNumber(int number, Guid maintenanceRequestPropertyId)
        {
            return await Session.QueryOver<MaintenanceRequestVO>().Where(o => o.Number == number && o.MaintenanceRequestProperty.Id == maintenanceRequestPropertyId).Fetch(o => o.Customer).Eager.Fetch(o => o.InsuranceCompany).Eager.Fetch(o => o.MaintenanceCompany).Eager.Fetch(o => o.RealEstateUnit).Eager.Fetch(o => o.MaintenanceElement).Eager.Fetch(o => o.MaintenanceModel).Eager.Fetch(o => o.RequestKinds).Eager.SingleOrDefaultAsync();
        }

        public async Task<MaintenanceRequestVO> GetMaintenanceRequestById(Guid maintenanceRequestId)
        {
            // Loads the same eager graph as the number lookup, keyed by Id. Cacheable lets
            // NHibernate's query cache answer repeated calls when that cache is enabled.
            return await Session.QueryOver<MaintenanceRequestVO>().Where(o => o.Id == maintenanceRequestId).Fetch(o => o.Customer).Eager.Fetch(o => o.InsuranceCompany).Eager.Fetch(o => o.MaintenanceCompany).Eager.Fetch(o => o.RealEstateUnit).Eager.Fetch(o => o.MaintenanceElement).Eager.Fetch(o => o.MaintenanceModel).Eager.Fetch(o => o.RequestKinds).Eager.Cacheable().SingleOrDefaultAsync();
        }

        /// <summary>
        /// Largest Number for the property, used by getLast as the counterpart of GetFirstNumber.
        /// </summary>
        public async Task<int> GetLastNumber(Guid maintenanceRequestPropertyId)
        {
            var result = await Session.QueryOver<MaintenanceRequestVO>()
                .Where(o => o.MaintenanceRequestProperty.Id == maintenanceRequestPropertyId)
                .Select(Projections.Max("Number"))
                .ReadOnly().SingleOrDefaultAsync<int>();
            return result;
        }

        public async Task<string> GetMaintenanceJobCode(Guid invoicePropertyId)
        {
            // The subquery finds the property's highest Number, and the outer query returns the
            // Code of the request that has it. MAX over Code reduces the result to one string even
            // if several requests share that number. When the property has no requests, the result
            // is null.
            var query = Session.CreateQuery(@"
			SELECT MAX (maintenanceRequest.Code) FROM MaintenanceRequestVO as maintenanceRequest

			WHERE maintenanceRequest.MaintenanceRequestProperty.Id= :propertyId
			AND maintenanceRequest.Number = (SELECT MAX ( maintenanceRequest2.Number ) FROM MaintenanceRequestVO as maintenanceRequest2 WHERE maintenanceRequest2.MaintenanceRequestProperty.Id = :propertyId)
			")
            .SetParameter("propertyId", invoicePropertyId).SetReadOnly(true);
            return await query.UniqueResultAsync<string>();
        }


        /// <summary>
        /// True when another request of the same property already uses this Code. Leaving out the
        /// request's own Id lets an edited record keep its code without counting itself.
        /// MaintenanceRequestProperty must be set, because its Id is read to bind the parameter.
        /// </summary>
        public async Task<bool> isCodeExist(MaintenanceRequestVO maintenanceRequest)
        {
            // HQL COUNT yields a long, so the scalar is read as long and not as int.
            var result = await Session.CreateQuery(@"
            SELECT COUNT (maintenanceRequest.Id)
			FROM MaintenanceRequestVO as maintenanceRequest

            WHERE maintenanceRequest.Code= :code
			AND maintenanceRequest.Id <> :id
            AND maintenanceRequest.MaintenanceRequestProperty.Id = :maintenanceRequestPropertyId
			")
                .SetParameter("code", maintenanceRequest.Code)
                .SetParameter("id", maintenanceRequest.Id)
                .SetParameter("maintenanceRequestPropertyId", maintenanceRequest.MaintenanceRequestProperty.Id)
                .UniqueResultAsync<long>();
            return result > 0 ? true : false;
        }

        /// <summary>
        /// Applies the isCodeExist rule to Number: a clash is any other request of the same
        /// property with this number, and the property must be set here as well.
        /// </summary>
        public async Task<bool> isNumberExist(MaintenanceRequestVO maintenanceRequest)
        {
            var result = await Session.CreateQuery(@"
            SELECT COUNT (maintenanceRequest.Id)
			FROM MaintenanceRequestVO as maintenanceRequest

            WHERE maintenanceRequest.Number= :number
			AND maintenanceRequest.Id <> :id
            AND maintenanceRequest.MaintenanceRequestProperty.Id = :maintenanceRequestPropertyId
			")
                .SetParameter("number", maintenanceRequest.Number)
                .SetParameter("id", maintenanceRequest.Id)
                .SetParameter("maintenanceRequestPropertyId", maintenanceRequest.MaintenanceRequestProperty.Id)
                .UniqueResultAsync<long>();
            return result > 0 ? true : false;
        }
    }
}
