/*
 * Defines the cheque shapes for vouchers: a full read model filled from VoucherChequeVO by the
 * profile below, a create request with only date, number and amount, an edit request that adds the
 * inherited BaseDTO members, and a paged, date-ranged search filter. Requests come in through the
 * Add and Edit types. Reads go out through VoucherChequeDTO, which can nest its parent voucher.
 */
using AutoMapper;
using Data.VO.Accounts;
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace DTO.Models.Accounts
{
    public class VoucherChequeDTO : BaseDTO
    {
        public virtual System.DateTime ChequeDate { get; set; }
        /// <summary>
        /// Defaults to an empty string, so the number is non-null even when a client or a mapping
        /// leaves it unset.
        /// </summary>
        public virtual string ChequeNumber { get; set; } = "";
        public virtual decimal LocalAmount { get; set; }
        public virtual decimal MainAmount { get; set; }
        public virtual decimal OtherAmount { get; set; }
        public virtual decimal AmountPaid { get; set; }
        public virtual decimal AmountLeft { get; set; }
        /// <summary>
        /// Mapped from the source's VoucherMain; under AutoMapper's default settings a null source
        /// voucher stays null here.
        /// </summary>
        public virtual VoucherDTO? VoucherMain { get; set; }
        public virtual VoucherChequeVO.ChequeStatuses chequeStatus { get; set; }

        public virtual string ChequeStatusDescription { get; set; }

        public virtual bool IsDeleted { get; set; }
        public virtual string CustomerSupplierName { get; set; }

    }

    /// <summary>
    /// Has no Id, unlike VoucherChequeEdit, which inherits one from BaseDTO.
    /// </summary>
    public class VoucherChequeAdd()
    {
        public virtual System.DateTime ChequeDate { get; set; }
        public virtual string ChequeNumber { get; set; } = "";
        public virtual decimal LocalAmount { get; set; }

    }


    public class VoucherChequeEdit : BaseDTO
    {
        public virtual System.DateTime ChequeDate { get; set; }
        public virtual string ChequeNumber { get; set; } = "";
        public virtual decimal LocalAmount { get; set; }
    }


    public class VoucherChequeSearch : SearchPagedBaseWithDate
    {
        /// <summary>
        /// Both filters are nullable and start as null.
        /// </summary>
        public VoucherChequeVO.ChequeStatuses? ChequeStatus { get; set; }
        public ReceiptAndPayment? VoucherKind { get; set; }
        public Data.VO.Accounts.VoucherChequeVO.DateSearch DateSearch { get; set; }
    }



    public class VoucherChequeProfile : Profile
    {
        public VoucherChequeProfile()
        {
            // Mapping VoucherMain needs a map from the source member's type to VoucherDTO in the
            // same configuration; without it, AutoMapper fails when it validates or runs this map.
            CreateMap<VoucherChequeVO, VoucherChequeDTO>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.ChequeDate, opt => opt.MapFrom(src => src.ChequeDate))
                .ForMember(dest => dest.LocalAmount, opt => opt.MapFrom(src => src.LocalAmount))
                .ForMember(dest => dest.ChequeNumber, opt => opt.MapFrom(src => src.ChequeNumber))
                .ForMember(dest => dest.MainAmount, opt => opt.MapFrom(src => src.MainAmount))
                .ForMember(dest => dest.OtherAmount, opt => opt.MapFrom(src => src.OtherAmount))
                .ForMember(dest => dest.AmountPaid, opt => opt.MapFrom(src => src.AmountPaid))
                .ForMember(dest => dest.AmountLeft, opt => opt.MapFrom(src => src.AmountLeft))
                .ForMember(dest => dest.chequeStatus, opt => opt.MapFrom(src => src.chequeStatus))
                .ForMember(dest => dest.ChequeStatusDescription, opt => opt.MapFrom(src => src.ChequeStatusDescription))
                .ForMember(dest => dest.IsDeleted, opt => opt.MapFrom(src => src.IsDeleted))
                .ForMember(dest => dest.CustomerSupplierName, opt => opt.MapFrom(src => src.CustomerSupplierName))
                .ForMember(dest => dest.VoucherMain, opt => opt.MapFrom(src => src.VoucherMain))
                ;

        }
    }
}
