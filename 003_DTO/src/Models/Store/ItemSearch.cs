/*
 * Paged item search that adds a GroupCodeList of item group codes to the paged search base.
 */
using System.Collections.Generic;

namespace DTO.Models.Store
{
    public class ItemSearch : SearchPagedBase
    {
        public IList<string> GroupCodeList { get; set; }
    }
}
