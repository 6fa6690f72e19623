/*
 * Defines the invoice shapes the API returns, the request bodies for creating, editing, fetching,
 * listing and searching invoices, and the maps from InvoiceVO and InvoiceItemVO. Request types
 * refer to items, taxes, properties and customers or suppliers by code, while returned types nest
 * full DTOs. InvoiceNew, InvoiceAdd, InvoiceEdit, InvoiceGet and InvoiceListByKind mark Kind
 * JsonIgnore, but InvoiceSearch and RowDetailsDTO read it from the body. RowDetailsDTO carries one
 * row's item, party, quantity and kind for pricing.
 */
using AutoMapper;
using Data.VO.Store;
using DTO.Models.Accounts;
using System.Text.Json.Serialization;

namespace DTO.Models.Store
{
    public class InvoiceDTO : BaseDTO
    {
        public string Code { get; set; }
        public string SpecialNumber { get; set; }
        public string Note { get; set; }
        public DateTime InvoiceDate { get; set; }
        public InvoiceVO.Kinds Kind { get; set; }
        /// <summary>
        /// InvoiceProfile fills this from Kind.ToString(), which gives the enum member's name, and
        /// fills TypeDescription the same way from Type.
        /// </summary>
        public string KindDescription { get; set; }
        public InvoiceVO.InvoiceTypes Type { get; set; }
        public string TypeDescription { get; set; }
        public decimal DiscountedMoney { get; set; }
        public decimal InvoiceTaxTotal { get; set; }
        public decimal InvoiceTotalNet { get; set; }
        public decimal TotalGross { get; set; }
        public bool IsDeleted { get; set; }
        /// <summary>
        /// InvoiceProfile copies this from InvoiceVO.ClientName, separately from the nested
        /// CustomerSupplier.
        /// </summary>
        public string CustomerSupplierName { get; set; }
        /// <summary>
        /// Mapped from InvoiceVO.InvoiceProperty, which has a different name, so InvoiceProfile
        /// names the source explicitly.
        /// </summary>
        public InvoicePropertyDTO Property { get; set; }
        public CustomerSupplierDTO CustomerSupplier { get; set; }
        /// <summary>
        /// Each element is built by the InvoiceItemVO to InvoiceItemDTO map in InvoiceItemProfile.
        /// </summary>
        public IList<InvoiceItemDTO> InvoiceItems { get; set; }
    }

    public class InvoiceItemDTO : BaseDTO
    {
        public ItemDTO Item { get; set; }
        public ItemAttributeDTO Unit { get; set; }
        public decimal Quantity { get; set; }
        public decimal ItemPrice { get; set; }
        public decimal PercentageTax { get; set; }
        public decimal TaxAmount { get; set; }
        public decimal DiscountedMoney { get; set; }
        public decimal Total { get; set; }
    }

    /// <summary>
    /// The kind comes from the route, never from the body.
    /// </summary>
    public class InvoiceNew
    {
        /// <summary>
        /// JsonIgnore drops any Kind in the body, so Kind keeps the enum's default value until code
        /// assigns it. The same holds for the other JsonIgnore Kind members below.
        /// </summary>
        [JsonIgnore]
        public InvoiceVO.Kinds Kind { get; set; }
        public string PropertyCode { get; set; }
    }

    public class InvoiceItemAdd
    {
        public string ItemCode { get; set; }
        public decimal Quantity { get; set; }
        public decimal ItemPrice { get; set; }
        public decimal TaxAmount { get; set; }
        public string TaxCode { get; set; }
    }

    /// <summary>
    /// A row whose Id matches no saved row is added as a new one.
    /// </summary>
    public class InvoiceItemEdit : InvoiceItemAdd
    {
        /// <summary>
        /// When the body omits Id, it arrives as Guid.Empty.
        /// </summary>
        public Guid Id { get; set; }
    }

    public class InvoiceAdd
    {
        public string Code { get; set; }
        public string SpecialNumber { get; set; }
        public string Note { get; set; }
        public DateTime InvoiceDate { get; set; }
        [JsonIgnore]
        public InvoiceVO.Kinds Kind { get; set; }
        public InvoiceVO.InvoiceTypes Type { get; set; }
        public string PropertyCode { get; set; }
        public string CustomerSupplierCode { get; set; }
        public string CustomerSupplierName { get; set; }
        /// <summary>
        /// Starts as an empty list, so a body that leaves out the rows gives no rows instead of
        /// null. An explicit JSON null still replaces the list.
        /// </summary>
        public IList<InvoiceItemAdd> InvoiceItemList { get; set; } = new List<InvoiceItemAdd>();
    }

    public class InvoiceEdit
    {
        public string Code { get; set; }
        public string SpecialNumber { get; set; }
        public string Note { get; set; }
        public DateTime InvoiceDate { get; set; }
        [JsonIgnore]
        public InvoiceVO.Kinds Kind { get; set; }
        public InvoiceVO.InvoiceTypes Type { get; set; }
        /// <summary>
        /// This is named InvoicePropertyCode here but PropertyCode on InvoiceAdd, InvoiceNew and
        /// InvoiceGet, so edit bodies must use this name.
        /// </summary>
        public string InvoicePropertyCode { get; set; }
        public string CustomerSupplierCode { get; set; }
        public string CustomerSupplierName { get; set; }
        /// <summary>
        /// The rows are InvoiceItemEdit, each carrying an Id that ties it to a saved row.
        /// </summary>
        public IList<InvoiceItemEdit> InvoiceItemList { get; set; } = new List<InvoiceItemEdit>();
    }

    public class InvoiceGet : GetBase
    {
        [JsonIgnore]
        public InvoiceVO.Kinds Kind { get; set; }
        public string PropertyCode { get; set; }
    }

    /// <summary>
    /// Paged, dated listing limited to one kind that the route sets.
    /// </summary>
    public class InvoiceListByKind : SearchPagedBaseWithDate
    {
        [JsonIgnore]
        public InvoiceVO.Kinds Kind { get; set; }
        public string StoreCode { get; set; }
    }

    /// <summary>
    /// Empty lists, empty Guids and nulls mean no filter on that field.
    /// </summary>
    public class InvoiceSearch : SearchPagedBaseWithDate
    {
        public bool DueDate { get; set; }
        public IList<Guid> ItemIdList { get; set; } = new List<Guid>();
        public string StoreCode { get; set; }
        public Guid? ItemGroup { get; set; }
        public Guid? ItemClass { get; set; }
        /// <summary>
        /// Nullable here, unlike the route-set Kind of InvoiceListByKind, so a search may span
        /// every kind or be limited to one from the body.
        /// </summary>
        public InvoiceVO.Kinds? Kind { get; set; }
        /// <summary>
        /// BranchId, RepresentativeId and ShippingAddressId are not nullable, so an omitted value
        /// arrives as Guid.Empty.
        /// </summary>
        public Guid BranchId { get; set; }
        public Guid? CurrencyId { get; set; }
        public IList<Guid> CostCenterIdList { get; set; } = new List<Guid>();
        public string ClientName { get; set; }
        public string BookNumber { get; set; }
        public string Document { get; set; }
        public string Note { get; set; }
        public IList<Guid> UserIds { get; set; } = new List<Guid>();
        public IList<Guid> InvoicePropertyIDList { get; set; } = new List<Guid>();
        public bool? IsPosted { get; set; }
        public InvoiceVO.InvoiceTypes? InvoiceType { get; set; }
        public bool? IsPointOfSale { get; set; }
        public bool? IsCashedUp { get; set; }
        public bool? IsStockEffect { get; set; }
        public Guid RepresentativeId { get; set; }
        public Guid ShippingAddressId { get; set; }
        /// <summary>
        /// FromTime and ToTime are plain DateTimes, so they hold DateTime.MinValue when omitted.
        /// UseTime is a separate switch next to them.
        /// </summary>
        public bool UseTime { get; set; }
        public DateTime FromTime { get; set; }
        public DateTime ToTime { get; set; }
        /// <summary>
        /// A list of types next to the single nullable InvoiceType above, and both sit on the same
        /// search.
        /// </summary>
        public IList<InvoiceVO.InvoiceTypes> InvoiceTypes { get; set; } = new List<InvoiceVO.InvoiceTypes>();
        /// <summary>
        /// Starts as false, not null, so a body that omits it sends false instead of the no-filter
        /// null of the other flags.
        /// </summary>
        public bool? IsRSDPost { get; set; } = false;
        public bool IsManufacturingInvoiceList { get; set; }
    }

    /// <summary>
    /// Prices one invoice row: the default price is looked up unless the caller keeps its own ItemPrice.
    /// </summary>
    public class RowDetailsDTO
    {
        public string ItemCode { get; set; }
        public string CustomerSupplierCode { get; set; }
        public decimal Quantity { get; set; }
        public InvoiceVO.Kinds Kind { get; set; }
    }

    /// <summary>
    /// Adds the caller's own ItemPrice to the row details, which the base type does not carry.
    /// </summary>
    public class UpdateRowDetailsDTO : RowDetailsDTO
    {
        public decimal ItemPrice { get; set; }
    }

    public class InvoiceItemProfile : Profile
    {
        public InvoiceItemProfile()
        {
            CreateMap<InvoiceItemVO, InvoiceItemDTO>();
        }
    }

    public class InvoiceProfile : Profile
    {
        public InvoiceProfile()
        {
            // Kind and Type copy by name, and the four ForMember calls fill members whose source
            // has another name or needs ToString.
            CreateMap<InvoiceVO, InvoiceDTO>()
                .ForMember(dest => dest.KindDescription, opt => opt.MapFrom(src => src.Kind.ToString()))
                .ForMember(dest => dest.TypeDescription, opt => opt.MapFrom(src => src.Type.ToString()))
                .ForMember(dest => dest.CustomerSupplierName, opt => opt.MapFrom(src => src.ClientName))
                .ForMember(dest => dest.Property, opt => opt.MapFrom(src => src.InvoiceProperty));
        }
    }
}
