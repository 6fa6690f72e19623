/*
 * Defines order row shapes, request rows and pricing inputs, plus the AutoMapper maps from
 * OrderPropertiesVO, OrderItemVO and OrderVO. Unlike invoice rows, order rows carry an ItemCost
 * next to the price. OrderProfile fills OrderDTO's description members from OrderType and Status
 * through ToString. It also copies ClientName and OrderProperty into members with other names.
 */
using AutoMapper;
using Data.VO.Store;
using System.Text.Json.Serialization;

namespace DTO.Models.Store
{
    /// <summary>
    /// DTOBaseCode must be an interface, since a class has only one base class, and Code is the one
    /// member added here.
    /// </summary>
    public class OrderPropertyDTO : DTOBaseWithName, DTOBaseCode
    {
        public string Code { get; set; }
    }

    public class OrderItemDTO : BaseDTO
    {
        public ItemDTO Item { get; set; }
        public ItemAttributeDTO Unit { get; set; }
        public decimal Quantity { get; set; }
        public decimal ItemPrice { get; set; }
        public decimal ItemCost { get; set; }
        public decimal PercentageTax { get; set; }
        public decimal TaxAmount { get; set; }
        public decimal DiscountedMoney { get; set; }
        public decimal Total { get; set; }
    }

    public class OrderItemAdd
    {
        public string ItemCode { get; set; }
        public decimal Quantity { get; set; }
        public decimal ItemPrice { get; set; }
        public decimal ItemCost { get; set; }
    }

    /// <summary>
    /// A row whose Id matches no saved row is added as a new one.
    /// </summary>
    public class OrderItemEdit : OrderItemAdd
    {
        public Guid Id { get; set; }
    }

    /// <summary>
    /// Prices one order row: the default price is looked up unless the caller keeps its own ItemPrice.
    /// </summary>
    public class OrderRowDetailsDTO
    {
        public string ItemCode { get; set; }
        public string CustomerSupplierCode { get; set; }
        public decimal Quantity { get; set; }
        /// <summary>
        /// Typed by order type instead of the invoice Kind that RowDetailsDTO uses.
        /// </summary>
        public OrderVO.OrderTypes Type { get; set; }
    }

    public class UpdateOrderRowDetailsDTO : OrderRowDetailsDTO
    {
        public decimal ItemPrice { get; set; }
    }

    public class OrderPropertyProfile : Profile
    {
        public OrderPropertyProfile()
        {
            CreateMap<OrderPropertiesVO, OrderPropertyDTO>();
        }
    }

    public class OrderItemProfile : Profile
    {
        public OrderItemProfile()
        {
            CreateMap<OrderItemVO, OrderItemDTO>();
        }
    }

    public class OrderProfile : Profile
    {
        public OrderProfile()
        {
            // OrderTypeDescrption and StatusDescrption are spelled as OrderDTO's members are, so
            // renaming either side breaks these expressions at compile time.
            CreateMap<OrderVO, OrderDTO>()
                .ForMember(dest => dest.OrderTypeDescrption, opt => opt.MapFrom(src => src.OrderType.ToString()))
                .ForMember(dest => dest.StatusDescrption, opt => opt.MapFrom(src => src.Status.ToString()))
                .ForMember(dest => dest.CustomerSupplierName, opt => opt.MapFrom(src => src.ClientName))
                .ForMember(dest => dest.Property, opt => opt.MapFrom(src => src.OrderProperty));
        }
    }
}
