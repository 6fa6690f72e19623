/*
 * Lists, loads, creates, saves, deletes and imports real-estate units. It also serves the unit
 * screen's related reads: parent real estates, lease payments, listed dates, local currency name
 * and landlord holdings. Reads mostly go to the data-access objects, and writes go to
 * RealEstateUnitBE. A new helper is built for each call. List queries take their criteria from the
 * nested Search object, and a single-unit lookup reuses the same list query.
 */
using Business.RealEstate;
using Data.DAO.Accounts;
using Data.DAO.RealEstate;
using Data.VO.Accounts;
using Data.VO.Accounts.Representative;
using Data.VO.Commons;
using Data.VO.RealEstate;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace FDM.RealEstate
{
    public class RealEstateUnitFDM : FDMBase
    {
        /// <summary>
        /// Unit filters on top of the base from/to search. Flexi is the text term for the list
        /// query, and the four payment Booleans with IsReport are passed through as flags.
        /// </summary>
        public class Search : BaseFromToSearch
        {
            public string Flexi { get; set; }
            public int FromCode { get; set; }
            public int ToCode { get; set; }
            public Guid ParentId { get; set; }
            public Guid RealEstateUnitTypeId { get; set; }
            public CostCenterVO CostCenter { get; set; }
            public RealEstateUnitVO.Statuses? Status { get; set; }
            public RealEstateVO.Kinds? RealEstateKind { get; set; }
            public virtual ClassificationVO Classification { get; set; }
            public string Note { get; set; }
            public Boolean PaymentCashCount { get; set; }
            public Boolean CashTotal { get; set; }
            public Boolean PaymentChequeCount { get; set; }
            public Boolean ChequeTotal { get; set; }
            public Boolean IsReport { get; set; }
            public List<Guid> RealEstateIds { get; set; } = [];
        }

        /// <summary>
        /// Calls the same business method as GetNewRealEstateUnit, but here the parent argument has
        /// no default.
        /// </summary>
        public async Task<RealEstateUnitVO> GetNewRealEstate(RealEstateVO parent) => await new RealEstateUnitBE().GetNewRealEstateUnit(parent);

        public async Task<String> Persist(RealEstateUnitVO realEstateUnit) => await new RealEstateUnitBE().Persist(realEstateUnit);

        public async Task<String> Delete(RealEstateUnitVO realEstateUnit) => await new RealEstateUnitBE().Delete(realEstateUnit);

        /// <summary>
        /// Passes Flexi in the second position and Guid.Empty for the unit id, so the list is not
        /// limited to one unit.
        /// </summary>
        public async Task<IList<RealEstateUnitVO>> GetRealEstateUnitListBy(Search search) => await new RealEstateUnitDAO().GetRealEstateUnitListBy(search.ParentId,
            search.Flexi, search.FromCode, search.ToCode, search.CostCenter, search.Branch, search.Note, search.Status,
            search.RealEstateUnitTypeId, search.RealEstateKind, search.RealEstateIds, Guid.Empty,
            search.PaymentCashCount, search.CashTotal, search.PaymentChequeCount,
            search.ChequeTotal, search.IsReport, search.Classification);

        public async Task<RealEstateUnitVO> GetById(Guid realEstateUnitId) => await new RealEstateUnitBE().GetBy(realEstateUnitId);

        /// <summary>
        /// The parent defaults to null, so callers may create a unit without naming its real
        /// estate.
        /// </summary>
        public async Task<RealEstateUnitVO> GetNewRealEstateUnit(RealEstateVO pareent = null) => await new RealEstateUnitBE().GetNewRealEstateUnit(pareent);

        public async Task<RealEstateVO> GetRealEstate(Guid id) => await new RealEstateDAO().GetById(id);

        public async Task<IList<RealEstateVO>> GetAllRealEstate(string str) => await new RealEstateDAO().GetAll(str);

        public async Task<RealEstateUnitVO> GetFirstRealEstateUnit() => await new RealEstateUnitDAO().GetFirstRealEstateUnit();

        public async Task<RealEstateUnitVO> GetLastRealEstateUnit() => await new RealEstateUnitDAO().GetLastRealEstateUnit();

        public async Task<RealEstateUnitVO> GetRealEstateUnitByNumber(Int32 number) => await new RealEstateUnitDAO().GetRealEstateUnitByNumber(number);

        public async Task<String> ImportFromExcel(RealEstateUnitVO realEstateUnit, DataTable list) => await new RealEstateUnitBE().ImportFromExcel(realEstateUnit, list);

        /// <summary>
        /// Reuses the list query limited to realEstateUnitId, passing search.Code where the list
        /// passes Flexi. The four payment flags are fixed to true and the report flag to false,
        /// whatever the search holds.
        /// </summary>
        public async Task<RealEstateUnitVO> GetBy(Search search, Guid realEstateUnitId)
        {
            var be = await new RealEstateUnitDAO().GetRealEstateUnitListBy(search.ParentId, search.Code,
                search.FromCode, search.ToCode, search.CostCenter, search.Branch, search.Note, search.Status, search.RealEstateUnitTypeId, search.RealEstateKind, search.RealEstateIds, realEstateUnitId, true, true, true, true, false, search.Classification);

            // A null or empty result both return null.
            if (be?.Count > 0) return be[0];

            return null;

        }

        /// <summary>
        /// isUnitReport defaults to false, matching the fixed value in LeaseFDM.getLeasePayment.
        /// </summary>
        public async Task<IList> getLeasePayment(List<Guid> leaseIds, bool isUnitReport = false) => await new LeaseBE().getLeasePayments(leaseIds, isUnitReport);

        public async Task<Dictionary<Guid, string>> GetUnitListedDatesList(IList<Guid> unitIdList) => await new RealEstateUnitBE().GetUnitListedDatesList(unitIdList);

        /// <summary>
        /// Always asks for the local currency type.
        /// </summary>
        public async Task<String> GetCurrencyShortName() => await new CurrencyDAO().GetShortNameBy(CurrencyVO.Types.Local);

        public async Task<IList<LandlordRealEstateVO>> GetLandlordRealEstateList(RepresentativeVO landlord) => await new RealEstateDAO().GetLandlordRealEstateList(landlord);
    }
}
