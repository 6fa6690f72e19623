/*
 * Shapes cost centers for the API. CostCenterDTO is what reads return, CostCenterAdd and
 * CostCenterEdit carry the fields a client sends, and CostCenterGet and CostCenterSearch take
 * their key and paging from the shared bases. CostCenterProfile maps a cost center value object to
 * the DTO and flattens its parent to the parent's code.
 */
using AutoMapper;
using Data.VO.Accounts;

namespace DTO.Models.Accounts
{
    public class CostCenterDTO : DTOBaseWithName
    {
        public string Code { get; set; }
        public int Number { get; set; }
        public string ParentCode { get; set; }
        public string Note { get; set; }
        public CostCenterVO.NodeTypes Type { get; set; }
        public string Manager { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public decimal ApproximateCost { get; set; }
        public string SiteSupervisor { get; set; }
        public string PhoneSiteSupervisor { get; set; }
        public string City { get; set; }
        public string District { get; set; }
        public string Zone { get; set; }
        public string Plot { get; set; }
        public string Size { get; set; }
        public DateTime ActualDeliveryDate { get; set; }
        public decimal AdditionalAmount { get; set; }
        public string Reference { get; set; }
    }

    /// <summary>
    /// Dates in or before 2000 count as not given (see CostCenterManager).
    /// </summary>
    public class CostCenterAdd : AddBaseWithName
    {
        public string Code { get; set; }
        public string ParentCode { get; set; }
        public string Note { get; set; }
        public CostCenterVO.NodeTypes Type { get; set; }
        public string Manager { get; set; }
        /// <summary>
        /// These dates are not nullable, so a date left out of the JSON arrives as
        /// DateTime.MinValue, year 1, which falls under the in-or-before-2000 rule of not given.
        /// </summary>
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public decimal ApproximateCost { get; set; }
        public string SiteSupervisor { get; set; }
        public string PhoneSiteSupervisor { get; set; }
        public string City { get; set; }
        public string District { get; set; }
        public string Zone { get; set; }
        public string Plot { get; set; }
        public string Size { get; set; }
        public DateTime ActualDeliveryDate { get; set; }
        public decimal AdditionalAmount { get; set; }
        public string Reference { get; set; }
    }

    /// <summary>
    /// It inherits every CostCenterAdd field unchanged, so an edit sends the same body shape as an
    /// add.
    /// </summary>
    public class CostCenterEdit : CostCenterAdd
    {
    }

    public class CostCenterGet : GetBase
    {
    }

    public class CostCenterSearch : SearchPagedBase
    {
    }

    public class CostCenterProfile : Profile
    {
        public CostCenterProfile()
        {
            CreateMap<CostCenterVO, CostCenterDTO>()
                .ForMember(dest => dest.ParentCode, opt => opt.MapFrom(src => src.Parent != null ? src.Parent.Code : null));
        }
    }
}
