/*
 * Registers AutoMapper maps between the voucher value object and its DTO in both directions. The
 * outbound map copies the full header, including type and status descriptions, the local total,
 * items, cheques and the renamed property member. The inbound map lists only identity, type, items
 * and cheques explicitly. Any other members rely on AutoMapper's same-name convention.
 */
using AutoMapper;
using Data.VO.Accounts;

namespace DTO.Models.Accounts
{
    public class VoucherProfile : Profile
    {
        public VoucherProfile()
        {
            // Most entries here restate name matching. Property is the one whose source name
            // differs (VoucherProperty), so it needs its explicit MapFrom. Item and cheque
            // collections are mapped element by element, so their element types need maps of their
            // own in the configuration. UserEdited and UserHolding are ignored, so they keep
            // whatever value the destination already holds.
            CreateMap<VoucherVO, VoucherDTO>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.Code, opt => opt.MapFrom(src => src.Code))
                .ForMember(dest => dest.SpecialNumber, opt => opt.MapFrom(src => src.SpecialNumber))
                .ForMember(dest => dest.VoucherType, opt => opt.MapFrom(src => src.VoucherType))
				.ForMember(dest => dest.VoucherTypeDescription, opt => opt.MapFrom(src => src.VoucherTypeDescription))
				.ForMember(dest => dest.VoucherDate, opt => opt.MapFrom(src => src.VoucherDate))
				.ForMember(dest => dest.IsPost, opt => opt.MapFrom(src => src.IsPost))
				.ForMember(dest => dest.Beneficiary, opt => opt.MapFrom(src => src.Beneficiary))
				.ForMember(dest => dest.BeneficiaryName, opt => opt.MapFrom(src => src.BeneficiaryName))
				.ForMember(dest => dest.VoucherStatus, opt => opt.MapFrom(src => src.VoucherStatus))
				.ForMember(dest => dest.VoucherStatusDescription, opt => opt.MapFrom(src => src.VoucherStatusDescription))
				.ForMember(dest => dest.LocalTotal, opt => opt.MapFrom(src => src.LocalTotal))
				.ForMember(dest => dest.IsDeleted, opt => opt.MapFrom(src => src.IsDeleted))
				.ForMember(dest => dest.VoucherItems, opt => opt.MapFrom(src => src.VoucherItems))
				.ForMember(dest => dest.VoucherCheques, opt => opt.MapFrom(src => src.VoucherCheques))				
				.ForMember(dest => dest.Property, opt => opt.MapFrom(src => src.VoucherProperty))				
				.ForMember(dest => dest.UserEdited, opt => opt.Ignore())
				.ForMember(dest => dest.UserHolding, opt => opt.Ignore());
			;


			// Reverse direction, turning a DTO back into the value object. Members not listed here
			// are filled by name matching only.
			CreateMap<VoucherDTO, VoucherVO>()
				.ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Id))
				.ForMember(dest => dest.Code, opt => opt.MapFrom(src => src.Code))
				.ForMember(dest => dest.SpecialNumber, opt => opt.MapFrom(src => src.SpecialNumber))
				.ForMember(dest => dest.VoucherType, opt => opt.MapFrom(src => src.VoucherType))
				.ForMember(dest => dest.VoucherItems, opt => opt.MapFrom(src => src.VoucherItems))
				.ForMember(dest => dest.VoucherCheques, opt => opt.MapFrom(src => src.VoucherCheques))
				;
        }
    }
}
