/*
 * Defines the branch read shape, the AutoMapper profile that converts between BranchVO and
 * BranchDTO, and a paged search request for server selection. The VO-to-DTO map copies Id, the
 * names and Type, and fills TypeDescription with the enum value's text. The reverse map lists only
 * Id and the three name fields.
 */
using Data.VO.Commons;
using System.Text.Json.Serialization;

namespace DTO.Models.Commons
{
    #region Gets

    public class BranchDTO : DTOBaseWithName
    {
        public BranchVO.Types Type { get; set; }
        public string TypeDescription { get; set; }
        public BranchDTO() : base() { }
    }

    public class BranchProfile : AutoMapper.Profile
    {
        public BranchProfile()
        {
            // TypeDescription comes from the enum's ToString(), which gives the member's name, or
            // the number as text for a value with no named member.
            var listsOfBranch = CreateMap<BranchVO, BranchDTO>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(dest => dest.LocalName, opt => opt.MapFrom(src => src.LocalName))
                .ForMember(dest => dest.EnglishName, opt => opt.MapFrom(src => src.EnglishName))
                .ForMember(dest => dest.Type, opt => opt.MapFrom(src => src.Type))
                .ForMember(dest => dest.TypeDescription, opt => opt.MapFrom(src => src.Type.ToString()));
            // Type is not listed here, so any copying of it back onto BranchVO relies on
            // AutoMapper's same-name convention.
            var BranchDTO = CreateMap<BranchDTO, BranchVO>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(dest => dest.LocalName, opt => opt.MapFrom(src => src.LocalName))
                .ForMember(dest => dest.EnglishName, opt => opt.MapFrom(src => src.EnglishName))
                ;
        }
    }
    
    /// <summary>
    /// Kind carries JsonIgnore, so it is neither read from nor written to a JSON body, and its
    /// summary says it is filled from the query string instead.
    /// </summary>
    public class ServerSelectDTO : SearchPagedBase
    {
        /// <summary>
        /// To map it from queary string.
        /// </summary>
        [JsonIgnore]
        public SearchKinds Kind { get; set; }
        public ServerSelectDTO() : base() { }
    }

    #endregion

}
