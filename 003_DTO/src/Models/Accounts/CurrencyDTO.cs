/*
 * Carries currencies to the API. CurrencyProfile maps CurrencyVO to CurrencyDTO with no member
 * configured by hand, so each DTO field takes the value object's member of the same name.
 */
using AutoMapper;
using Data.VO.Accounts;

namespace DTO.Models.Accounts
{
    public class CurrencyDTO : DTOBaseWithName
    {
        public string Code { get; set; }
        public int Number { get; set; }
        public string ShortName { get; set; }
        public string CurrencyCode { get; set; }
        public decimal Price { get; set; }
        public int Fraction { get; set; }
        public CurrencyVO.Types Type { get; set; }
    }

    public class CurrencyProfile : Profile
    {
        public CurrencyProfile()
        {
            CreateMap<CurrencyVO, CurrencyDTO>();
        }
    }
}
