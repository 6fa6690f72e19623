/*
 * Maps a rentable unit. Its property, unit type template, classification, cost center and current
 * lease are plain foreign keys, and its status, notes, occupancy limit, photo and meter codes are
 * columns. Its rent prices and features are owned child rows. The CreateCostCenter flag is stored
 * beside the CostCenter reference. StatusDescription, ClassificationName and YearlyRentalPrice are
 * not mapped, so they stay empty unless code or a report fills them.
 */
using System.Collections.Generic;
using Data.DAO.Commons;
using Data.Mapping;
using Data.VO.Accounts;
using Data.VO.Commons;

namespace Data.VO.RealEstate
{
    /// <summary>A rentable unit of a property, with its prices, features and current lease.</summary>
    public class RealEstateUnitVO : AppBaseEntityWithCode
    {
        public enum Statuses
        {
            Available, Occupied, Reserved, Booked, UnderMaintenance, OutOfService, NearToExpire, Idle, Active,
            Free, Rented, Rental, Reseved
        }

        public virtual RealEstateVO RealEstate { get; set; }
        public virtual RealEstateTemplateVO UnitType { get; set; }
        public virtual ClassificationVO Classification { get; set; }
        public virtual CostCenterVO CostCenter { get; set; }
        public virtual bool CreateCostCenter { get; set; }
        public virtual LeaseVO Lease { get; set; }
        public virtual Statuses Status { get; set; }
        public virtual string StatusDescription => DataHelper.GetDescriptionResource(Status);
        public virtual string Note { get; set; }
        /// <summary>
        /// A byte, so it holds 0 to 255 people.
        /// </summary>
        public virtual byte PeopleAllowed { get; set; }
        public virtual byte[] Photo { get; set; }
        public virtual string ElectricityMeterCode { get; set; }
        public virtual string WaterMeterCode { get; set; }
        public virtual IList<RentPriceVO> RentPrices { get; set; } = new List<RentPriceVO>();
        public virtual IList<UnitFeatureVO> UnitFeatures { get; set; } = new List<UnitFeatureVO>();
        /// <summary>Filled by reports: the property and classification names together.</summary>
        public virtual string ClassificationName { get; set; }
        /// <summary>Filled by reports from the unit's yearly rent price.</summary>
        public virtual decimal YearlyRentalPrice { get; set; }
    }

    public class RealEstateUnitMap : EntityWithNameAndUserEditedCreatedDateMapping<RealEstateUnitVO>
    {
        public RealEstateUnitMap()
        {
            Map(e => e.Code).Index("RealEstateUnit_Code");
            Map(e => e.Number);
            Map(e => e.Status);
            Map(e => e.Note);
            Map(e => e.PeopleAllowed);
            // A large binary column, so a full photo fits.
            Map(e => e.Photo).Length(int.MaxValue);
            Map(e => e.ElectricityMeterCode);
            Map(e => e.WaterMeterCode);
            Map(e => e.CreateCostCenter);
            References(e => e.RealEstate, "RealEstate").Cascade.None();
            References(e => e.UnitType, "UnitType").Cascade.None();
            References(e => e.Classification, "Classification").Cascade.None();
            References(e => e.CostCenter, "CostCenter").Cascade.None();
            // The unit's current lease; saving the unit writes only the key and never saves the
            // lease.
            References(e => e.Lease, "Lease").Cascade.None();
            // Both lists are inverse and owned: each price or feature writes its own
            // RealEstateUnit key, and removing one from its list deletes it.
            HasMany(e => e.RentPrices).KeyColumn("RealEstateUnit").Inverse().Cascade.AllDeleteOrphan();
            HasMany(e => e.UnitFeatures).KeyColumn("RealEstateUnit").Inverse().Cascade.AllDeleteOrphan();
        }
    }
}
