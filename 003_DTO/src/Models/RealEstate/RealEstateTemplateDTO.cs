/*
 * Request and response shapes for real estate templates. The read model pairs each enum with a
 * text description, add and edit payloads carry only the enum values, and get and search requests
 * hold a Kind that JSON never sets.
 */
using Data.VO.RealEstate;
using System.Text.Json.Serialization;

namespace DTO.Models.RealEstate
{
    public class RealEstateTemplateDTO : DTOBaseWithName
    {
        public virtual string Code { get; set; }
        public virtual int Number { get; set; }
        public virtual RealEstateTemplateVO.Kinds Kind { get; set; }
        /// <summary>
        /// The profile fills this from Kind.ToString(), so it holds the enum member name rather
        /// than a separate label.
        /// </summary>
        public virtual string KindDescription { get; set; }
        public virtual RealEstateTemplateVO.TaxKinds TaxKind { get; set; }
        public virtual string TaxKindReportDescription { get; set; }
    }

    public class RealEstateTemplateAdd : AddBaseWithName
    {
        public virtual string Code { get; set; }
        public virtual int Number { get; set; }
        public virtual RealEstateTemplateVO.Kinds Kind { get; set; }
        public virtual RealEstateTemplateVO.TaxKinds TaxKind { get; set; }
    }


    public class RealEstateTemplateEdit : EditBaseWithName
    {
        public virtual string Code { get; set; }
        public virtual int Number { get; set; }
        public virtual RealEstateTemplateVO.Kinds Kind { get; set; }
        public virtual RealEstateTemplateVO.TaxKinds TaxKind { get; set; }
    }

    public class RealEstateTemplateGet : GetBase
    {

        /// <summary>
        /// System.Text.Json skips this property in both directions, so a request body cannot set it
        /// and server code must assign it.
        /// </summary>
        [JsonIgnore]
        public virtual RealEstateTemplateVO.Kinds Kind { get; set; }

    }
    public class RealEstateTemplateSearch : SearchBase
    {

        /// <summary>
        /// Unlike Get's Kind, this is nullable, so it can stay unset instead of taking the enum's
        /// zero value.
        /// </summary>
        [JsonIgnore]
        public virtual RealEstateTemplateVO.Kinds? Kind { get; set; }

    }

}
