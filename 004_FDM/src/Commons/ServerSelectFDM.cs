using Business.Commons;
using Data;
using Data.Search;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.HR.HRCommon;
using Data.VO.RealEstate;
using Data.VO.Settings;
using Data.VO.Store;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FDM.Commons
{
    /// <summary>
    /// Server-side lookup for selection lists. One ServerSelectBE is reused for every call on this
    /// instance.
    /// </summary>
    public class ServerSelectFDM
    {
        ServerSelectBE _be = new ServerSelectBE();

        /// <summary>
        /// Only kind, text and optional parent ids are exposed here. Every other search option is
        /// fixed: Normal item filter, false flag, empty Guids, the RealEstate field named (real estates are
        /// searched for it only) and nulls.
        /// </summary>
        public async Task<IList<T>> SelectServer<T>(
            SearchKinds kind,
            string searchText,
            IList<Guid> parentIdList = null
)where T:AppBaseEntity,new()
        {
            return await _be.Search<T>(kind, searchText, null, default(Guid), parentIdList, null, null, default(Guid), ItemVO.Filters.None, null, null, new[] { "RealEstate" }, null, null, null, false, null, null);
        }

        /// <summary>
        /// Turns a flat list into a tree using the rules for the given search kind.
        /// </summary>
        public IList<T> BuildTreeFromList<T>(SearchKinds kind,IList<T> list) where T : AppBaseEntity, new()
        {
            return _be.BuildTreeFromList<T>(kind, list);
        }

        public async Task< IEnumerable> SearchBy(Data.Search.ServerSelectSH Search)
        {
            return await _be.SearchBy(Search);
        }
        /// <summary>
        /// model is dynamic and is resolved at run time in the business layer.
        /// </summary>
        public async Task<object> SelectedModel(dynamic model)
        {
            return await _be.SelectedModel(model);

        }
        public async Task<IEnumerable> SelectedList(IEnumerable list)
        {
            return await _be.SelectedList(list);
        }
        public async Task<IEnumerable> GetParentDataList(SearchKinds searchKind,string searchText)
        {
            return await _be.GetParentDataList(searchKind,searchText);
        }

    }
}
