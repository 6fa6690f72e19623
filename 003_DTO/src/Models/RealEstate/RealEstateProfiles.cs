/*
 * Registers AutoMapper maps from the real estate, unit and lease value objects to their DTOs. Each
 * map copies members with the same name. It fills each Description member with the name of the
 * matching enum value through ToString, so clients get both the enum and its text.
 */
using AutoMapper;
using Data.VO.Accounts;
using Data.VO.RealEstate;
using DTO.Models.Accounts;

namespace DTO.Models.RealEstate
{
    public class RealEstateProfile : Profile
    {
        public RealEstateProfile()
        {
            CreateMap<RealEstateVO, RealEstateDTO>()
                .ForMember(dest => dest.NodeTypeDescription, opt => opt.MapFrom(src => src.NodeType.ToString()))
                .ForMember(dest => dest.KindDescription, opt => opt.MapFrom(src => src.Kind.ToString()))
                .ForMember(dest => dest.ManagementRevenueKindDescription, opt => opt.MapFrom(src => src.ManagementRevenueKind.ToString()));
            // The real estate and its units carry their cost centre in an AccountDTO.
            CreateMap<CostCenterVO, AccountDTO>();
        }
    }

    public class RealEstateUnitProfile : Profile
    {
        public RealEstateUnitProfile()
        {
            CreateMap<RealEstateUnitVO, RealEstateUnitDTO>()
                .ForMember(dest => dest.StatusDescription, opt => opt.MapFrom(src => src.Status.ToString()));
        }
    }

    public class LeaseProfile : Profile
    {
        public LeaseProfile()
        {
            // Three enums become text here: Status, LeaseType and Kind, each into its own
            // Description member.
            CreateMap<LeaseVO, LeaseDTO>()
                .ForMember(dest => dest.StatusDescription, opt => opt.MapFrom(src => src.Status.ToString()))
                .ForMember(dest => dest.LeaseTypeDescription, opt => opt.MapFrom(src => src.LeaseType.ToString()))
                .ForMember(dest => dest.KindDescription, opt => opt.MapFrom(src => src.Kind.ToString()));
        }
    }
}
