/*
 * Holds the filter values for the lease request list; the date range starts one month before today
 * and ends today.
 */
using System;
using Data.VO.RealEstate;

namespace Data.Search.RealEstate
{
    /// <summary>The filters of the lease request list.</summary>
    public class LeaseRequestSH
    {
        public string Text { get; set; }
        public RentPriceVO.RentalKinds? RentalKind { get; set; }
        public RealEstateUnitVO RealEstateUnit { get; set; }
        /// <summary>
        /// Both default dates are computed when the filter object is created, so a filter kept past
        /// midnight keeps the earlier day.
        /// </summary>
        public DateTime FromDate { get; set; } = DateTime.Today.AddMonths(-1);
        public DateTime ToDate { get; set; } = DateTime.Today;
    }
}
