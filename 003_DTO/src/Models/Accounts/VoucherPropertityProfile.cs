/*
 * Defines the voucher property DTO, which adds a Code to the named DTO base, and a profile that
 * maps VoucherPropertiesVO onto it by id, code and its three names.
 */
using AutoMapper;
using Data.VO.Accounts;


namespace DTO.Models.Accounts
{

    public class VoucherPropertyDTO : DTOBaseWithName, DTOBaseCode
    {

        public string Code { get; set; }

    }

    public class VoucherPropertyProfile : Profile
    {
        public VoucherPropertyProfile()
        {
            // Only the VO-to-DTO direction is mapped here; no reverse map is declared for this
            // DTO.
            CreateMap<VoucherPropertiesVO, VoucherPropertyDTO>()
            .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Id))
            .ForMember(dest => dest.Code, opt => opt.MapFrom(src => src.Code))
            .ForMember(dest => dest.LocalName, opt => opt.MapFrom(src => src.LocalName))
        .ForMember(dest => dest.EnglishName, opt => opt.MapFrom(src => src.EnglishName))
        .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name));
        }
    }

}
