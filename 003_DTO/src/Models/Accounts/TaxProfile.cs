/*
 * Registers an AutoMapper map from TaxVO to TaxDTO that copies Id, the three name variants and
 * Code one-to-one; AutoMapper uses it once this profile is part of a mapper configuration.
 */
using AutoMapper;
using Data.VO.Accounts;

namespace DTO.Models.Accounts
{
    public class TaxProfile : Profile
    {
        public TaxProfile()
        {
            CreateMap<TaxVO, TaxDTO>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(dest => dest.LocalName, opt => opt.MapFrom(src => src.LocalName))
                .ForMember(dest => dest.EnglishName, opt => opt.MapFrom(src => src.EnglishName))
                .ForMember(dest => dest.Code, opt => opt.MapFrom(src => src.Code))
                ;
        }
    }
}
