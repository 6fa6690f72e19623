/*
 * Registers AutoMapper maps in both directions between the store value object and StoreDTO, naming
 * each member explicitly. The outbound map also fills TypeDescription from the Type enum. The
 * inbound map has no counterpart for it, so the description text is never copied back to the value
 * object.
 */
using AutoMapper;
using System;
using DATA = Data.VO.Store;

namespace DTO.Models.Store
{
    public class StoreProfile : Profile
    {
        public StoreProfile()
        {
            CreateMap<DATA.StoreVO, StoreDTO>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(dest => dest.LocalName, opt => opt.MapFrom(src => src.LocalName))
                .ForMember(dest => dest.EnglishName, opt => opt.MapFrom(src => src.EnglishName))
                .ForMember(dest => dest.Code, opt => opt.MapFrom(src => src.Code))
                .ForMember(dest => dest.Type, opt => opt.MapFrom(src => src.Type))
                .ForMember(dest => dest.TypeDescription, opt => opt.MapFrom(src => src.Type.ToString()))
                .ForMember(dest => dest.Parent, opt => opt.MapFrom(src => src.Parent));

            // This reverse map turns a StoreDTO received from a caller back into a StoreVO.
            CreateMap<StoreDTO, DATA.StoreVO>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(dest => dest.LocalName, opt => opt.MapFrom(src => src.LocalName))
                .ForMember(dest => dest.EnglishName, opt => opt.MapFrom(src => src.EnglishName))
                .ForMember(dest => dest.Code, opt => opt.MapFrom(src => src.Code))
                .ForMember(dest => dest.Type, opt => opt.MapFrom(src => src.Type))
                .ForMember(dest => dest.Parent, opt => opt.MapFrom(src => src.Parent));

        }
    }
}
