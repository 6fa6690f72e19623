/*
 * AutoMapper profile that registers both directions between RealEstateTemplateVO and
 * RealEstateTemplateDTO, member by member. The forward map also fills both description fields,
 * while the reverse map configures only the id, names, code, number and the two enums.
 */
using AutoMapper;
using Data.VO.RealEstate;

namespace DTO.Models.RealEstate
{
    public class RealEstateTemplateProfile : Profile
    {
        public RealEstateTemplateProfile()
        {
            // Kind.ToString() yields the enum member name, and a value with no defined member
            // gives its number as text, so a Kind of 7 outside the enum becomes "7".
            // TaxKindReportDescription is copied as is and is not derived from TaxKind here.
            this.CreateMap<RealEstateTemplateVO, RealEstateTemplateDTO>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(dest => dest.LocalName, opt => opt.MapFrom(src => src.LocalName))
                .ForMember(dest => dest.EnglishName, opt => opt.MapFrom(src => src.EnglishName))
                .ForMember(dest => dest.Code, opt => opt.MapFrom(src => src.Code))
                .ForMember(dest => dest.Number, opt => opt.MapFrom(src => src.Number))
                .ForMember(dest => dest.Kind, opt => opt.MapFrom(src => src.Kind))
                .ForMember(dest => dest.KindDescription, opt => opt.MapFrom(src => src.Kind.ToString()))
                .ForMember(dest => dest.TaxKind, opt => opt.MapFrom(src => src.TaxKind))
                .ForMember(dest => dest.TaxKindReportDescription, opt => opt.MapFrom(src => src.TaxKindReportDescription))
                ;

            // The two description members are not configured here, so only the forward map sets
            // them explicitly.
            this.CreateMap<RealEstateTemplateDTO, RealEstateTemplateVO>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(dest => dest.LocalName, opt => opt.MapFrom(src => src.LocalName))
                .ForMember(dest => dest.EnglishName, opt => opt.MapFrom(src => src.EnglishName))
                .ForMember(dest => dest.Code, opt => opt.MapFrom(src => src.Code))
                .ForMember(dest => dest.Number, opt => opt.MapFrom(src => src.Number))
                .ForMember(dest => dest.Kind, opt => opt.MapFrom(src => src.Kind))
                .ForMember(dest => dest.TaxKind, opt => opt.MapFrom(src => src.TaxKind))
                ;
        }
    }
}
