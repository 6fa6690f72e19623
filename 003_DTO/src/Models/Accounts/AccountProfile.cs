/*
 * Maps accounts to DTOs, and back again through ReverseMap. The account's Code fills the DTO's
 * Number, and the AccountType, Type and CashFlow enums fill the description fields with their
 * member names.
 */
using AutoMapper;
using Data.VO.Accounts;

namespace DTO.Models.Accounts
{
    public class AccountProfile : Profile
    {
        public AccountProfile()
        {
            CreateMap<AccountVO, AccountDTO>()
                .ForMember(dest => dest.Number, opt => opt.MapFrom(src => src.Code))
                .ForMember(dest => dest.AccountTypeDescription, opt => opt.MapFrom(src => src.AccountType.ToString()))
                .ForMember(dest => dest.TypeDescription, opt => opt.MapFrom(src => src.Type.ToString()))
                .ForMember(dest => dest.CashFlowDescription, opt => opt.MapFrom(src => src.CashFlow.ToString()))
                .ReverseMap();
        }
    }
}
