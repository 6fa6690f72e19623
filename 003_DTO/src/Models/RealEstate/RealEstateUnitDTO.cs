/*
 * Shapes for real estate units. The read model nests the whole building, the unit type as a
 * template DTO and a cost center account. Add and edit payloads have no base class and point to
 * the building and unit type by code strings. Get carries a status that JSON cannot set, and
 * search adds nothing to paged search.
 */
using Data.VO.RealEstate;
using System.Text.Json.Serialization;

namespace DTO.Models.RealEstate
{
    public class RealEstateUnitDTO : DTOBaseWithName
    {
        public virtual string Code { get; set; }
        public virtual int Number { get; set; }

        public virtual RealEstateUnitVO.Statuses Status { get; set; }
        public virtual string StatusDescription { get; set; }

        public virtual RealEstateDTO RealEstate { get; set; }
        public virtual RealEstateTemplateDTO UnitType { get; set; }
        public virtual string Note { get; set; }
        /// <summary>
        /// System.Text.Json writes a byte array as a base64 string, so photos travel as text in
        /// JSON.
        /// </summary>
        public virtual byte[] Photo { get; set; }

        /// <summary>
        /// This is a byte, so the allowed count runs from 0 to 255.
        /// </summary>
        public virtual byte PeopleAllowed { get; set; }

        public virtual string WaterMeterCode { get; set; }
        public virtual string ElectricityMeterCode { get; set; }

        public virtual bool CreateCostCenter { get; set; }

        public virtual DTO.Models.Accounts.AccountDTO CostCenter { get; set; }
        public virtual string ClassificationName { get; set; }
        public virtual decimal YearlyRentalPrice { get; set; }
    }

    public class RealEstateUnitAdd
    {
        public string Code { get; set; }
        public int Number { get; set; }
        public string LocalName { get; set; }
        public string EnglishName { get; set; }
        public RealEstateUnitVO.Statuses Status { get; set; }
        /// <summary>
        /// This is the building's code, where the read model holds a whole RealEstateDTO.
        /// UnitTypeCode likewise stands in for the UnitType template.
        /// </summary>
        public string RealEstateCode { get; set; }
        public string UnitTypeCode { get; set; }
        public string Note { get; set; }
        public byte[] Photo { get; set; }
        public byte PeopleAllowed { get; set; }
        public string WaterMeterCode { get; set; }
        public string ElectricityMeterCode { get; set; }
        public bool CreateCostCenter { get; set; }
    }

    /// <summary>
    /// It has the same members as the add payload and no Id, so the body identifies the unit only
    /// through fields such as Code.
    /// </summary>
    public class RealEstateUnitEdit
    {
        public string Code { get; set; }
        public int Number { get; set; }
        public string LocalName { get; set; }
        public string EnglishName { get; set; }
        public RealEstateUnitVO.Statuses Status { get; set; }
        public string RealEstateCode { get; set; }
        public string UnitTypeCode { get; set; }
        public string Note { get; set; }
        public byte[] Photo { get; set; }
        public byte PeopleAllowed { get; set; }
        public string WaterMeterCode { get; set; }
        public string ElectricityMeterCode { get; set; }
        public bool CreateCostCenter { get; set; }
    }

    public class RealEstateUnitGet : GetBase
    {

        /// <summary>
        /// System.Text.Json ignores this in both directions, and it is nullable, so it stays null
        /// unless server code sets it.
        /// </summary>
        [JsonIgnore]
        public virtual RealEstateUnitVO.Statuses? Status { get; set; }

    }

    public class RealEstateUnitSearch : SearchPagedBase
    {

    }
}
