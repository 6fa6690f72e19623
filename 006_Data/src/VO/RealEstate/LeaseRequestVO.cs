/*
 * Carries a prospective tenant's name, phone and email, the rental kind sought, a period whose
 * start and end may each be left empty, and the unit asked for.
 */
using System;

namespace Data.VO.RealEstate
{
    /// <summary>A prospective tenant's request to rent a unit for a period.</summary>
    public class LeaseRequestVO : AppBaseEntityWithCode
    {
        public virtual string TenantName { get; set; }
        public virtual string TenantCellPhone { get; set; }
        public virtual string TenantEmail { get; set; }
        public virtual RentPriceVO.RentalKinds RentalKind { get; set; }
        public virtual DateTime? StartDate { get; set; }
        public virtual DateTime? EndDate { get; set; }
        public virtual RealEstateUnitVO RealEstateUnit { get; set; }
    }
}
