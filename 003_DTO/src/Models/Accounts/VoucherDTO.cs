/*
 * Defines the voucher shapes for requests and responses. VoucherDTO is the read model, with nested
 * property, beneficiary, items and cheques. The New, Add, Edit and Get types are request bodies,
 * and the two search types are paged, date-ranged filters. Requests refer to related records by
 * code strings, while the read model carries them as nested DTOs. The New, Add, Edit, Get and
 * ListByKind types hold VoucherKind behind JsonIgnore, so JSON never sets or shows it, and it
 * keeps the enum default unless code assigns it.
 */
using AutoMapper;
using Data.VO.Accounts;

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Text.Json.Serialization;

namespace DTO.Models.Accounts
{
    public class VoucherDTO : DTOBaseWithAll
    {
        public int Code { get; set; }
        public int Number { get; set; }
        public System.DateTime VoucherDate { get; set; }
        public VoucherVO.VoucherTypes VoucherType { get; set; }
        public string VoucherTypeDescription { get; set; }
        public VoucherVO.VoucherStatuses VoucherStatus { get; set; }
        public string VoucherStatusDescription { get; set; }
        public string? SpecialNumber { get; set; }
        public decimal LocalTotal { get; set; }
        public string? BeneficiaryName { get; set; }
        public bool IsPost { get; set; }
        public bool IsDeleted { get; set; }
        /// <summary>
        /// Computed on every read and has no setter. Deletion takes precedence over posting, so
        /// IsDeleted = true with IsPost = true gives "Deleted". Only IsDeleted = false with IsPost
        /// = false gives "Unposted".
        /// </summary>
        public virtual string VoucherPostStatusDescription
        {
            get
            {
                if (IsDeleted)
                {
                    return "Deleted";
                }
                else
                {
                    if (IsPost)
                    {
                        return "Posted";
                    }
                    else
                    {
                        return "Unposted";
                    }
                }
            }
        }
        public VoucherPropertyDTO? Property { get; set; }
        public CustomerSupplierDTO? Beneficiary { get; set; }
        public IList<VoucherItemDTO>? VoucherItems { get; set; }
        public IList<VoucherChequeDTO>? VoucherCheques { get; set; }
    }

    public class VoucherNew
    {
        [JsonIgnore]
        public virtual VoucherVO.VoucherKinds VoucherKind { get; set; }
        public string? PropertyCode { get; set; }
    }

    public class VoucherAdd : AddBase
    {
        [Required]
        public virtual int Code { get; set; }
        [JsonIgnore]
        public virtual VoucherVO.VoucherKinds VoucherKind { get; set; }
        public VoucherVO.VoucherTypes VoucherType { get; set; }
        public string? SpecialNumber { get; set; }
        public string? PropertyCode { get; set; }
        public string? BeneficiaryCode { get; set; }
        public IList<VoucherItemAdd> VoucherItems { get; set; }
        public IList<VoucherChequeAdd> VoucherCheques { get; set; }
    }

    public class VoucherEdit
    {
        public int Code { get; set; }
        [JsonIgnore]
        public virtual VoucherVO.VoucherKinds VoucherKind { get; set; }
        public string? SpecialNumber { get; set; }
        public string? PropertyCode { get; set; }
        public string? BeneficiaryCode { get; set; }
        /// <summary>
        /// Unlike VoucherAdd, this type has no VoucherType, so an edit body cannot carry a type.
        /// </summary>
        public IList<VoucherItemEdit> VoucherItems { get; set; }
        public IList<VoucherChequeEdit> VoucherCheques { get; set; }
    }

    public class VoucherGet
    {
        public int Code { get; set; }
        [JsonIgnore]
        public virtual VoucherVO.VoucherKinds VoucherKind { get; set; }
        public string? PropertyCode { get; set; }
    }

    public class VoucherListByKind : SearchPagedBaseWithDate
    {
        [JsonIgnore]
        public virtual VoucherVO.VoucherKinds VoucherKind { get; set; }
    }

    public class VoucherSearch : SearchPagedBaseWithDate
    {
        /// <summary>
        /// Plain ints, so both stay 0 when a request omits them.
        /// </summary>
        public int FromCode { get; set; }
        public int ToCode { get; set; }
        public string? SpecialNumber { get; set; }
        public string? BookNumber { get; set; }
        public string? Document { get; set; }
        /// <summary>
        /// IsPosted, VoucherKind, VoucherType and ChequeStatus all start as null. VoucherKind here
        /// has no JsonIgnore, so a client can send it, unlike the request types above.
        /// </summary>
        public bool? IsPosted { get; set; } = null;
        public string? BankName { get; set; }
        public string? BeneficiaryName { get; set; }
        public string? Note { get; set; }
        public bool SearchByVoucherDate { get; set; } = false;
        public VoucherVO.VoucherKinds? VoucherKind { get; set; } = null;
        public VoucherVO.VoucherTypes? VoucherType { get; set; } = null;
        public VoucherChequeVO.ChequeStatuses? ChequeStatus { get; set; } = null;
        public Data.VO.Accounts.VoucherChequeVO.DateSearch DateSearch { get; set; }
    }
}
