/*
 * Defines the data shapes exchanged for leases: a full read view, a lookup by code, add and edit
 * requests, and a paged search filter. The read view nests the unit and tenant account as whole
 * objects and pairs each enum with a description string. The add and edit requests point to the
 * unit by its code and to the tenant by account number, so a caller sends keys rather than nested
 * objects. The status, lease type, kind and date-search enums all come from the data layer's lease
 * value object, and the five shapes share them.
 */
using DTO;
using DTO.Models;
using DTO.Models.Accounts;
using System;
using System.ComponentModel.DataAnnotations;


namespace DTO.Models.RealEstate
{
    public class LeaseDTO : DTOBaseWithName
    {
        public virtual String Code { get; set; }
        public virtual int Number { get; set; }
        public virtual int UnitCount { get; set; }
        public virtual DateTime ContractDate { get; set; }
        public virtual DateTime StartDate { get; set; }
        public virtual DateTime EndDate { get; set; }
        public virtual decimal RentalValue { get; set; }
        public virtual decimal Insurance { get; set; }
        public virtual decimal ManagementRevenueValue { get; set; }
        /// <summary>
        /// <para>Comments on Lease</para>
        /// </summary>
        public virtual String Note { get; set; }
        /// <summary>
        /// The status enum and its text form are separate properties, and nothing here derives one
        /// from the other, so whatever fills this object must keep them consistent.
        /// </summary>
        public virtual Data.VO.RealEstate.LeaseVO.Statuses Status { get; set; }
        public virtual String StatusDescription { get; set; }
        public virtual Data.VO.RealEstate.LeaseVO.LeaseTypes LeaseType { get; set; }
        public virtual String LeaseTypeDescription { get; set; }
        public virtual Data.VO.RealEstate.LeaseVO.Kinds Kind { get; set; }
        public virtual String KindDescription { get; set; }
        /// <summary>
        /// Unlike the other dates, this one is nullable, so a lease can lack a check-out date; the
        /// add and edit requests have no such field.
        /// </summary>
        public virtual DateTime? CheckOutDate { get; set; }
        public virtual RealEstateUnitDTO RealEstateUnit { get; set; }
        public virtual AccountDTO TenantAccount { get; set; }
    }


    public class LeaseGet : GetBase
    {
        public string Code { get; set; }
    };

    public class LeaseAdd : AddBaseWithName
    {
        public virtual String Code { get; set; }
        public virtual int Number { get; set; }
        public virtual int UnitCount { get; set; }
        public virtual DateTime ContractDate { get; set; }
        public virtual DateTime StartDate { get; set; }
        public virtual DateTime EndDate { get; set; }
        public virtual decimal RentalValue { get; set; }
        public virtual decimal Insurance { get; set; }
        public virtual decimal ManagementRevenueValue { get; set; }
        public virtual String Note { get; set; }
        public virtual Data.VO.RealEstate.LeaseVO.Statuses Status { get; set; }
        public virtual Data.VO.RealEstate.LeaseVO.LeaseTypes LeaseType { get; set; }
        public virtual Data.VO.RealEstate.LeaseVO.Kinds Kind { get; set; }
        public virtual string RealEstateUnitCode { get; set; }
        public virtual long TenantAccountNumber { get; set; }
    };

    public class LeaseEdit : EditBaseWithName
    {
        public virtual String Code { get; set; }
        public virtual int Number { get; set; }
        public virtual int UnitCount { get; set; }
        public virtual DateTime ContractDate { get; set; }
        public virtual DateTime StartDate { get; set; }
        public virtual DateTime EndDate { get; set; }
        public virtual decimal RentalValue { get; set; }
        public virtual decimal Insurance { get; set; }
        public virtual decimal ManagementRevenueValue { get; set; }
        public virtual string Note { get; set; }
        public virtual Data.VO.RealEstate.LeaseVO.Statuses Status { get; set; }
        public virtual Data.VO.RealEstate.LeaseVO.LeaseTypes LeaseType { get; set; }
        public virtual Data.VO.RealEstate.LeaseVO.Kinds Kind { get; set; }
        public virtual string RealEstateUnitCode { get; set; }
        public virtual long TenantAccountNumber { get; set; }
    };

    public class LeaseSearch : SearchPagedBase
    {
        /// <summary>
        /// These dates are not nullable, so a range is always sent, and it falls back to
        /// DateTime.MinValue when left unset.
        /// </summary>
        public virtual DateTime FromDate { get; set; }
        public virtual DateTime ToDate { get; set; }
        public virtual Data.VO.RealEstate.LeaseVO.DateSearch DateSearchType { get; set; }
        /// <summary>
        /// Unlike Status in the add and edit requests, this one is nullable, so a search can leave
        /// the status unset.
        /// </summary>
        public virtual Data.VO.RealEstate.LeaseVO.Statuses? Status { get; set; }
    };
}
