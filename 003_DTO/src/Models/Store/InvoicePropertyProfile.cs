/*
 * Defines a one-way AutoMapper map from InvoicePropertiesVO to InvoicePropertyDTO. It copies Id,
 * Code and the Name, LocalName and EnglishName members explicitly.
 */
using AutoMapper;
using Data.VO.Store;

namespace DTO.Models.Store
{
    public class InvoicePropertyProfile : Profile
    {
        public InvoicePropertyProfile()
        {
            // Only the VO-to-DTO direction is declared in this profile.
            CreateMap<InvoicePropertiesVO, InvoicePropertyDTO>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.Code, opt => opt.MapFrom(src => src.Code))
                .ForMember(dest => dest.LocalName, opt => opt.MapFrom(src => src.LocalName))
                .ForMember(dest => dest.EnglishName, opt => opt.MapFrom(src => src.EnglishName))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name))
                ;

        }

    }
}
