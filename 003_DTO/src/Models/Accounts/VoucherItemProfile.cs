/*
 * AutoMapper profile for voucher lines. It maps VoucherItemVO to VoucherItemDTO and back, with
 * explicit member maps for id, debit and credit inputs, account, customer or supplier, and note.
 */
using AutoMapper;
using Data.VO.Accounts;


namespace DTO.Models.Accounts
{
    public class VoucherItemProfile : Profile
    {
        public VoucherItemProfile()
        {
            // Account and CustomerSupplier are mapped as whole objects, so their types need their
            // own maps in the same configuration unless source and destination types match;
            // members not listed here are still matched by name.
            CreateMap<VoucherItemVO, VoucherItemDTO>()
           .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Id))
           .ForMember(dest => dest.InputDebit, opt => opt.MapFrom(src => src.InputDebit))
           .ForMember(dest => dest.InputCredit, opt => opt.MapFrom(src => src.InputCredit))
           .ForMember(dest => dest.Account, opt => opt.MapFrom(src => src.Account))
           .ForMember(dest => dest.CustomerSupplier, opt => opt.MapFrom(src => src.CustomerSupplier))
           .ForMember(dest => dest.Note, opt => opt.MapFrom(src => src.Note));

            // The DTO-to-VO direction is declared separately with the same members; no ReverseMap
            // is used.
            CreateMap<VoucherItemDTO, VoucherItemVO>()
            .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Id))
            .ForMember(dest => dest.InputDebit, opt => opt.MapFrom(src => src.InputDebit))
            .ForMember(dest => dest.InputCredit, opt => opt.MapFrom(src => src.InputCredit))
            .ForMember(dest => dest.Account, opt => opt.MapFrom(src => src.Account))
            .ForMember(dest => dest.CustomerSupplier, opt => opt.MapFrom(src => src.CustomerSupplier))
            .ForMember(dest => dest.Note, opt => opt.MapFrom(src => src.Note));
        }
    }
}
