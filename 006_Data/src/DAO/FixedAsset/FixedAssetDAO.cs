/*
 * Queries fixed assets for lists, lookups, numbering and a purchase-date report. Several queries
 * share the Search text fragment, bound as :code with % added on both sides. Optional filters use
 * a flag parameter set to 1, which makes the filter's condition true for every row.
 */
using Data.VO.FixedAsset;
using NHibernate;
using NHibernate.Linq;

namespace Data.DAO.FixedAsset
{
    public class FixedAssetDAO : RepositoryBase
    {
        /// <summary>
        /// Needs a :code parameter; each caller binds it wrapped in %.
        /// </summary>
        private const string Search = "(asset.LocalName LIKE :code OR asset.EnglishName LIKE :code OR asset.Code LIKE :code)";

        /// <summary>
        /// Returns at most 1000 assets, by number.
        /// </summary>
        public async Task<IList<FixedAssetVO>> GetAll(FixedAssetVO.NodeTypes nodeType) =>
            await Session.CreateQuery("FROM FixedAssetVO as asset WHERE asset.NodeType = :nodeType ORDER BY asset.Number")
                .SetParameter("nodeType", nodeType).SetMaxResults(1000).ListAsync<FixedAssetVO>();

        /// <summary>The number after the highest one; 1 for the first asset.</summary>
        public async Task<int> GetLastNumber() =>
            (await Session.CreateQuery("SELECT MAX(asset.Number) FROM FixedAssetVO as asset").UniqueResultAsync<int?>() ?? 0) + 1;

        /// <summary>
        /// True when at least one asset has this one as its direct parent.
        /// </summary>
        public async Task<bool> GetChildren(FixedAssetVO parent) =>
            await Session.CreateQuery("SELECT COUNT(asset.Id) FROM FixedAssetVO as asset WHERE asset.Parent.Id = :id")
                .SetParameter("id", parent.Id).UniqueResultAsync<long>() > 0;

        /// <summary>Whether another asset (of another id) has the code.</summary>
        public async Task<bool> isCodeExist(string code, Guid id) =>
            await Session.CreateQuery("SELECT COUNT(asset.Id) FROM FixedAssetVO as asset WHERE asset.Code = :code AND asset.Id <> :id")
                .SetParameter("code", code).SetParameter("id", id).UniqueResultAsync<long>() > 0;

        /// <summary>
        /// With readOnly true, the loaded assets are read-only in the session.
        /// </summary>
        public async Task<IList<FixedAssetVO>> GetBy(List<string> codes, bool readOnly) =>
            await Session.CreateQuery("FROM FixedAssetVO as asset WHERE asset.Code IN (:codes)")
                .SetParameterList("codes", codes.Count > 0 ? codes : new List<string> { "" })
                .SetReadOnly(readOnly).ListAsync<FixedAssetVO>();

        /// <summary>
        /// Filters by node type and text, sorted by code, at most 1000 rows.
        /// </summary>
        public async Task<IList<FixedAssetVO>> GetBy(string code, FixedAssetVO.NodeTypes nodeType) =>
            await Session.CreateQuery($"FROM FixedAssetVO as asset WHERE asset.NodeType = :nodeType AND {Search} ORDER BY asset.Code")
                .SetParameter("nodeType", nodeType).SetParameter("code", $"%{code}%").SetMaxResults(1000).ListAsync<FixedAssetVO>();

        /// <summary>The assets (not groups) matching the text, only the given ones when ids are given.</summary>
        public async Task<IList<FixedAssetVO>> GetBy(string code, IList<Guid> ids) =>
            await Session.CreateQuery($@"FROM FixedAssetVO as asset WHERE asset.NodeType = :nodeType AND {Search}
                AND (asset.Id IN (:ids) OR 1 = :allIds) ORDER BY asset.Code")
                .SetParameter("nodeType", FixedAssetVO.NodeTypes.Sub).SetParameter("code", $"%{code}%")
                .SetParameterList("ids", ids is { Count: > 0 } ? ids : new List<Guid> { Guid.Empty })
                .SetParameter("allIds", ids is { Count: > 0 } ? 0 : 1)
                .ListAsync<FixedAssetVO>();

        /// <summary>Assets bought between the dates, filtered like AmortizationDAO's report.</summary>
        public async Task<IList<FixedAssetVO>> GetBy(string code, Guid parentId, DateTime from, DateTime to, VO.Commons.BranchVO branch, AssetStatuses assetStatuse)
        {
            // Adds a sold filter for IsSold or ExcludeIsSold; any other status adds nothing.
            string status = assetStatuse switch
            {
                AssetStatuses.IsSold => "AND asset.IsSold = :true",
                AssetStatuses.ExcludeIsSold => "AND asset.IsSold = :false",
                _ => ""
            };
            // A parentId of Guid.Empty sets allParents to 1 and matches any parent; a null branch
            // does the same for branches.
            var query = Session.CreateQuery($@"FROM FixedAssetVO as asset
                WHERE asset.NodeType = :nodeType AND asset.PurchaseDate BETWEEN :from AND :to AND {Search}
                AND (asset.Parent.Id = :parent OR 1 = :allParents) AND (asset.Branch.Id = :branch OR 1 = :allBranches) {status}
                ORDER BY asset.Code")
                .SetParameter("nodeType", FixedAssetVO.NodeTypes.Sub).SetParameter("from", from).SetParameter("to", to)
                .SetParameter("code", $"%{code}%")
                .SetParameter("parent", parentId).SetParameter("allParents", parentId == Guid.Empty ? 1 : 0)
                .SetParameter("branch", branch?.Id ?? Guid.Empty).SetParameter("allBranches", branch == null ? 1 : 0);
            // Bound only when the status fragment added a parameter. Example: IsSold binds true to
            // true, and ExcludeIsSold binds false to false.
            if (status != "") query.SetParameter(assetStatuse == AssetStatuses.IsSold ? "true" : "false", assetStatuse == AssetStatuses.IsSold);
            return await query.ListAsync<FixedAssetVO>();
        }

        /// <summary>
        /// The fetch join loads the depreciations in the same query.
        /// </summary>
        public async Task<FixedAssetVO> GetById(Guid id, bool readOnly = false) =>
            await Session.CreateQuery("FROM FixedAssetVO as asset LEFT JOIN FETCH asset.Depreciations WHERE asset.Id = :id")
                .SetParameter("id", id).SetReadOnly(readOnly).UniqueResultAsync<FixedAssetVO>();

        /// <summary>
        /// Returns direct children only, by code.
        /// </summary>
        public async Task<IList<FixedAssetVO>> GetFixedAssetSubBy(Guid parentId) =>
            await Session.CreateQuery("FROM FixedAssetVO as asset WHERE asset.Parent.Id = :parent ORDER BY asset.Code")
                .SetParameter("parent", parentId).ListAsync<FixedAssetVO>();

        /// <summary>
        /// The lowest code, or null when there are no assets.
        /// </summary>
        public async Task<FixedAssetVO> GetFirstFixedAsset() => await Session.Query<FixedAssetVO>().OrderBy(x => x.Code).FirstOrDefaultAsync();

        /// <summary>
        /// The highest number, or null when there are no assets.
        /// </summary>
        public async Task<FixedAssetVO> GetLastFixedAsset() => await Session.Query<FixedAssetVO>().OrderByDescending(x => x.Number).FirstOrDefaultAsync();

        public async Task<FixedAssetVO> GetFixedAssetByNumber(int number) => await Session.Query<FixedAssetVO>().Where(x => x.Number == number).FirstOrDefaultAsync();
    }
}
