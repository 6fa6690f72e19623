/*
 * Defines three types: the account-movement shape built from TeacherVO records, a date-filtered
 * search request carrying account-number, customer/supplier-code and kind filters, and the
 * AutoMapper profile that copies each TeacherVO movement field onto TeacherDTO. The search type
 * takes no part in the map.
 */
using AutoMapper;
using Data.VO.Accounts;
using System.Collections.Generic;

namespace DTO.Models.Accounts
{
    public class TeacherDTO : BaseDTO
    {
        public virtual System.DateTime MovementDate { get; set; }
        public decimal Balance { get; set; }
        public decimal LocalCredit { get; set; }
        public decimal LocalDebit { get; set; }
        public string Note { get; set; }
    }

    public class TeacherSearch : SearchBaseDateOnly
    {
        /// <summary>
        /// These lists have no initializer, so they stay null when a request omits them, and any
        /// code reading them must allow for that.
        /// </summary>
        public IList<long> AccountNumberList { get; set; }
        public IList<string> CustomerSupplierCodeList { get; set; }
        public CustomerSupplierVO.Kinds CustomerSupplierKind { get; set; }

    }

    public class TeacherProfile : Profile
    {
        public TeacherProfile()
        {
            CreateMap<TeacherVO, TeacherDTO>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.MovementDate, opt => opt.MapFrom(src => src.MovementDate))
                .ForMember(dest => dest.Balance, opt => opt.MapFrom(src => src.Balance))
                .ForMember(dest => dest.LocalCredit, opt => opt.MapFrom(src => src.LocalCredit))
                .ForMember(dest => dest.LocalDebit, opt => opt.MapFrom(src => src.LocalDebit))
                .ForMember(dest => dest.Note, opt => opt.MapFrom(src => src.Note))
                ;
        }
    }
}
