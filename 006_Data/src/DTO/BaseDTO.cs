/*
 * Plain data-transfer shapes with no behaviour: an identifier base, layers that add names, editing
 * user, creation date and hold state, and request shapes for get, edit, delete, search and paging.
 * A derived DTO picks the base whose fields it needs. PagedBase starts at page 1 with 10 items,
 * and PagedResultDTO returns page values and an untyped list while keeping its totals out of JSON.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Data.DTO
{
    /// <summary>
    /// Root of the response DTO hierarchy; every class derived from it carries the Guid Id.
    /// </summary>
    public class BaseDTO
    {
        public Guid Id { get; set; }
    }
    public class DTOBaseWithName : BaseDTO
    {
        public string LocalName { get; set; }
        public string EnglishName { get; set; }
        public string Name { get; set; }
    }
    public class DTOBaseWithNameAndUserEdited : DTOBaseWithName
    {
      
        public UserVO UserEdited { get; set; }

    }
    public class DTOBaseWithCreatedDate : BaseDTO
    {
        public DateTime CreatedDate { get; set; }
    }
    /// <summary>
    /// Declares CreatedDate and UserEdited again instead of inheriting them, because a class can
    /// have only one base; a change to either property in the other base classes has to be repeated
    /// here.
    /// </summary>
    public class DTOBaseWithNameAndUserEditedCreatedDate : DTOBaseWithName
    {
        public DateTime CreatedDate { get; set; }
   
        public UserVO UserEdited { get; set; }

    }
    public class DTOBaseWithUserEditedCreatedDate : BaseDTO
    {
        public DateTime CreatedDate { get; set; }
        public UserVO UserEdited { get; set; }
    }
     public class DTOBaseWithUserEdited : BaseDTO
    {
        public UserVO UserEdited { get; set; }
    }
    /// <summary>
    /// Adds hold state to name, editor and creation date; the virtual properties let a derived DTO
    /// override them.
    /// </summary>
    public class DTOBaseWithAll : DTOBaseWithNameAndUserEditedCreatedDate
    {
        public virtual bool IsOnHold { get; set; }
        public virtual UserVO UserHolding { get; set; }
    }
    public class GetBase
    {
        public virtual string Code { get; set; }
    }    
    public class EditBase
    {
    }
    public class EditBaseWithName : EditBase
    {
        public string LocalName { get; set; }
        public string EnglishName { get; set; }
    }
    public class PagedBase
    {
        /// <summary>
        /// The initialisers apply only when no value is supplied; an explicit null still replaces
        /// them, so readers must handle null.
        /// </summary>
        public int? PageNumber { get; set; } = 1;
        public int? PageSize { get; set; } = 10;
    }
    public class PagedResultDTO
    {
        public string Message { get; set; }
        public int? PageNumber { get; set; }
        public int? PageSize { get; set; }
        /// <summary>
        /// JsonIgnore keeps TotalCount and TotalPages available to server-side code but leaves them
        /// out of serialized responses.
        /// </summary>
        [JsonIgnore]
        public int TotalCount { get; set; }
        [JsonIgnore]
        public int TotalPages { get; set; }
        /// <summary>
        /// Non-generic, so any item type can be returned; a consumer must know the element type to
        /// read it.
        /// </summary>
        public System.Collections.IEnumerable List { get; set; }
    }
    public class SearchPagedBase : PagedBase
    {
        public string Text { get; set; }
    } 
    public class SearchPagedBaseWithDate : SearchPagedBase
    {
        public DateTime? FromDate { get; set; } 
        public DateTime? ToDate { get; set; }
    }
    public class SearchPagedBaseDateOnly:PagedBase
    {
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
    }
    public class SearchBase
    {
        public virtual string Text { get; set; }
    } 
    public class SearchBaseWithDate : SearchBase
    {
        public DateTime? FromDate { get; set; } 
        public DateTime? ToDate { get; set; }
    }
        public class SearchBaseDateOnly 
    {
        public DateTime? FromDate { get; set; } 
        public DateTime? ToDate { get; set; }
    }
      public class DeleteBase
    { 
         public virtual string Code { get; set; }
    }
    public class DeleteBaseWithName : DeleteBase
    { 
        public string LocalName { get; set; }
        public string EnglishName { get; set; }
        public string Name { get; set; }
    }
    public class DeleteBaseWithIsDeleted : DeleteBase
    { 
        public  bool IsDeleted { get; set; }
    }
}
