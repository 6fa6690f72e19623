/*
 * Shapes customers and suppliers for the API. The DTO is what reads return, the New, Add, Edit,
 * Get and Search classes are what clients send, and the profile maps the value object to the DTO
 * with its parent flattened to a code.
 */
using AutoMapper;
using Data.VO.Accounts;
using System.Text.Json.Serialization;

namespace DTO.Models.Accounts
{
    public class CustomerSupplierDTO : DTOBaseWithName
    {
        public string Code { get; set; }
        public int Number { get; set; }
        public CustomerSupplierVO.Kinds Kind { get; set; }
        public CustomerSupplierVO.NodeTypes NodeType { get; set; }
        public string ParentCode { get; set; }
        public string TaxNumber { get; set; }
        public string CellPhone { get; set; }
        public string HomeAdrees { get; set; }
        public string WorkAdrees { get; set; }
        public bool IsActive { get; set; }
    }

    /// <summary>
    /// Kind and node type come from the route, never from the body.
    /// </summary>
    public class CustomerSupplierNew
    {
        [JsonIgnore]
        public CustomerSupplierVO.Kinds Kind { get; set; }
        public string ParentCode { get; set; }
    }

    public class CustomerSupplierAdd : AddBaseWithName
    {
        public string Code { get; set; }
        public int Number { get; set; }
        public string ParentCode { get; set; }
        /// <summary>
        /// The same JsonIgnore holds on Add, Edit, Get and Search, so one body shape serves
        /// customers and suppliers alike, and the kind and node type read from the route decide
        /// which one it is.
        /// </summary>
        [JsonIgnore]
        public CustomerSupplierVO.Kinds Kind { get; set; }
        [JsonIgnore]
        public CustomerSupplierVO.NodeTypes NodeType { get; set; }
        public string TaxNumber { get; set; }
        public string CellPhone { get; set; }
        public string HomeAdrees { get; set; }
        public string WorkAdrees { get; set; }
    }

    /// <summary>
    /// It inherits every Add field, Kind and NodeType included, so these stay out of the JSON on
    /// edits too.
    /// </summary>
    public class CustomerSupplierEdit : CustomerSupplierAdd
    {
    }

    public class CustomerSupplierGet : GetBase
    {
        [JsonIgnore]
        public CustomerSupplierVO.Kinds Kind { get; set; }
        [JsonIgnore]
        public CustomerSupplierVO.NodeTypes NodeType { get; set; }
    }

    public class CustomerSupplierSearch : SearchPagedBase
    {
        public string ParentCode { get; set; }
        [JsonIgnore]
        public CustomerSupplierVO.Kinds Kind { get; set; }
        [JsonIgnore]
        public CustomerSupplierVO.NodeTypes NodeType { get; set; }
    }

    public class CustomerSupplierProfile : Profile
    {
        public CustomerSupplierProfile()
        {
            // A customer or supplier without a parent gets a null ParentCode; the other members
            // map by matching names.
            CreateMap<CustomerSupplierVO, CustomerSupplierDTO>()
                .ForMember(dest => dest.ParentCode, opt => opt.MapFrom(src => src.Parent != null ? src.Parent.Code : null));
        }
    }
}
