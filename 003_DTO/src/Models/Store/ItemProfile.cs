/*
 * Maps items in both directions with AutoMapper. The VO-to-DTO map lists names, code, number, sale
 * price, description, TotalBalance and the nested ItemGroup. The DTO-to-VO map lists only Id, Code
 * and the three names.
 */
using AutoMapper;
using Data.VO.Store;

namespace DTO.Models.Store
{
    public class ItemProfile : Profile
    {
        public ItemProfile()
        {
            // ItemGroup is mapped as a whole object into a StoreDTO, so AutoMapper needs a map
            // from the VO's group type to StoreDTO registered in the same configuration.
            CreateMap<ItemVO, ItemDTO>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(dest => dest.LocalName, opt => opt.MapFrom(src => src.LocalName))
                .ForMember(dest => dest.EnglishName, opt => opt.MapFrom(src => src.EnglishName))
                .ForMember(dest => dest.Code, opt => opt.MapFrom(src => src.Code))
                .ForMember(dest => dest.Number, opt => opt.MapFrom(src => src.Number))
                .ForMember(dest => dest.ItemGroup, opt => opt.MapFrom(src => src.ItemGroup))
                 .ForMember(dest => dest.SalePrice, opt => opt.MapFrom(src => src.SalePrice))

                .ForMember(dest => dest.Description, opt => opt.MapFrom(src => src.Description))



                .ForMember(dest => dest.TotalBalance, opt => opt.MapFrom(src => src.TotalBalance))

                ;


            // Number, SalePrice, Description, ItemGroup and TotalBalance are not listed in this
            // map. AutoMapper falls back to matching them by name wherever the VO has writable
            // members with those names.
            CreateMap<ItemDTO, ItemVO>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.Code, opt => opt.MapFrom(src => src.Code))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(dest => dest.LocalName, opt => opt.MapFrom(src => src.LocalName))
                .ForMember(dest => dest.EnglishName, opt => opt.MapFrom(src => src.EnglishName))


                ;
        }

    }
}
