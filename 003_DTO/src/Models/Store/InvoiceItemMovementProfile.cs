/*
 * Registers a single AutoMapper map that turns an invoice item movement VO into its DTO. It copies
 * Id, Item, BalanceTotal and MainQuantityBalance explicitly.
 */
using AutoMapper;

namespace DTO.Models.Store
{
    public class InvoiceItemMovementProfile : Profile
    {
        public InvoiceItemMovementProfile()
        {
            CreateMap<Data.VO.Store.InvoiceItemMovementVO, InvoiceItemMovementDTO>()
            .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Id))
            .ForMember(dest => dest.Item, opt => opt.MapFrom(src => src.Item))
            .ForMember(dest => dest.BalanceTotal, opt => opt.MapFrom(src => src.BalanceTotal))
            .ForMember(dest => dest.MainQuantityBalance, opt => opt.MapFrom(src => src.MainQuantityBalance));
        }

    }
}
