/*
 * Defines a one-way AutoMapper map from ItemAttributeVO to ItemAttributeDTO. It copies Id, the
 * integer Code and the three name members explicitly.
 */
using AutoMapper;
using Data.VO.Store;

namespace DTO.Models.Store
{
    public class ItemAttributeProfile : Profile
    {
        public ItemAttributeProfile()
        {
            CreateMap<ItemAttributeVO, ItemAttributeDTO>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.Code, opt => opt.MapFrom(src => src.Code))
                .ForMember(dest => dest.LocalName, opt => opt.MapFrom(src => src.LocalName))
                .ForMember(dest => dest.EnglishName, opt => opt.MapFrom(src => src.EnglishName))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name))
                ;
        }

    }
}
