/*
 * Data shapes for real estate records, built on shared base types: RealEstateDTO carries a full
 * node for output, RealEstateAdd and RealEstateEdit carry input, and RealEstateGet and
 * RealEstateSearch carry query arguments. Output links the parent as a nested RealEstateDTO, while
 * input names it only by ParentCode. Enum fields come from RealEstateVO and, on output, sit beside
 * a description string.
 */
using System.Text.Json.Serialization;
using Data.VO.RealEstate;
using static System.Net.WebRequestMethods;

namespace DTO.Models.RealEstate
{
    public class RealEstateDTO : DTOBaseWithName
    {
        public virtual string Code { get; set; }
        public virtual int Number { get; set; }
        /// <summary>
        /// Same type as its owner, so a node's ancestors nest one inside another as parent objects.
        /// </summary>
        public virtual RealEstateDTO Parent { get; set; }


        public virtual RealEstateVO.NodeTypes NodeType { get; set; }
        public virtual string NodeTypeDescription { get; set; }

       

        public virtual RealEstateVO.Kinds Kind { get; set; }
        public virtual string KindDescription { get; set; }

       
        public virtual string Note { get; set; }
        /// <summary>
        /// Raw image bytes; System.Text.Json writes a byte array as a Base64 string in JSON.
        /// </summary>
        public virtual byte[] Photo { get; set; }


        public virtual string PropertyZone { get; set; }
        public virtual string PropertySector { get; set; }
        public virtual string PlotNumber { get; set; }
        public virtual string StreetName { get; set; }
        public virtual int PropertyNumber { get; set; }


        public virtual bool CreateCostCenter { get; set; }
        public virtual RealEstateVO.ManagementRevenueKinds ManagementRevenueKind { get; set; }
        public virtual string ManagementRevenueKindDescription { get; set; }
      
        public virtual decimal ManagementRevenueValue { get; set; }
        public virtual DTO.Models.Accounts.AccountDTO CostCenterMain { get; set; }




        public RealEstateDTO()
        {

        }

    }

    public class RealEstateAdd : AddBaseWithName
    {
        public virtual string Code { get; set; }
        public virtual int Number { get; set; }
        /// <summary>
        /// The parent is named by a code string here, not by the nested Parent object used on
        /// RealEstateDTO.
        /// </summary>
        public virtual string ParentCode { get; set; }

        public virtual RealEstateVO.NodeTypes NodeType { get; set; }

        public virtual RealEstateVO.Kinds Kind { get; set; }



        public virtual string Note { get; set; }
        public virtual byte[] Photo { get; set; }


        public virtual string PropertyZone { get; set; }
        public virtual string PropertySector { get; set; }
        public virtual string PlotNumber { get; set; }
        public virtual string StreetName { get; set; }
        public virtual int PropertyNumber { get; set; }



        public virtual bool CreateCostCenter { get; set; }

    }

    public class RealEstateEdit : EditBaseWithName
    {
        public virtual string Code { get; set; }
        public virtual int Number { get; set; }
        /// <summary>
        /// As on RealEstateAdd, the parent is given only by its code.
        /// </summary>
        public virtual string ParentCode { get; set; }

        public virtual RealEstateVO.NodeTypes NodeType { get; set; }

        public virtual RealEstateVO.Kinds Kind { get; set; }



        public virtual string Note { get; set; }
        public virtual byte[] Photo { get; set; }


        public virtual string PropertyZone { get; set; }
        public virtual string PropertySector { get; set; }
        public virtual string PlotNumber { get; set; }
        public virtual string StreetName { get; set; }
        public virtual int PropertyNumber { get; set; }


        public virtual bool CreateCostCenter { get; set; }

    }


    public class RealEstateGet : GetBase
    {
        /// <summary>
        /// [JsonIgnore] keeps System.Text.Json from reading or writing this property, so a JSON
        /// body cannot set it; it keeps its default value unless assigned in code.
        /// </summary>
        [JsonIgnore]
        public virtual RealEstateVO.NodeTypes NodeType { get; set; }

    }



    public class RealEstateSearch : SearchPagedBase
    {
        [JsonIgnore]
        public virtual RealEstateVO.NodeTypes NodeType { get; set; }
        /// <summary>
        /// Nullable, so a search can carry no kind at all; it is also skipped by JSON, like
        /// NodeType above.
        /// </summary>
        [JsonIgnore]
        public virtual RealEstateVO.Kinds? Kind { get; set; }


    }
}
