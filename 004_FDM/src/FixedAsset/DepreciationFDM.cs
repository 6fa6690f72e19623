/*
 * Builds a depreciation report by unpacking the nested Search into the argument list of a new
 * DepreciationBE's GetDepreciationReport and awaiting it.
 */
using Business.FixedAsset;
using Data.DAO.FixedAsset;
using Data.VO.FixedAsset;

namespace FDM.FixedAsset;

public class DepreciationFDM : FDMBase
{
    #region Search

    public class Search : BaseFromToSearch
    {
        public int FromCode { get; set; }
        public int ToCode { get; set; }
        public Guid ParentId { get; set; }
        public DateTime CalcTo { get; set; }
        public Guid FixedAssetId { get; set; }
        public AssetStatuses AssetStatuse { get; set; }
        public ObjectKinds ObjectKind { get; set; }
        public DateSearch DateSearch { get; set; }
        public Guid AmortizationId { get; set; }
        public Guid CostCenterId { get; set; }
        public string Note { get; set; }
        /// <summary>
        /// Starts as an empty list, so the report call receives a list object unless a caller
        /// assigns null.
        /// </summary>
        public List<Guid> UserIds { get; set; } = new List<Guid>();

    }

    #endregion Search

    #region Get

    /// <summary>
    /// Passes the date range, DateSearch, ObjectKind, AmortizationId, AssetStatuse, Branch,
    /// CostCenterId, FixedAssetId, Note and UserIds; Code, FromCode, ToCode, ParentId and CalcTo
    /// are not sent.
    /// </summary>
    public async System.Threading.Tasks.Task<IList<DepreciationVO>> GetDepreciationReport(DepreciationFDM.Search search)
        => await new DepreciationBE().GetDepreciationReport(search.From, search.To, search.DateSearch,
             search.ObjectKind, search.AmortizationId, search.AssetStatuse, search.Branch,
             search.CostCenterId, search.FixedAssetId, search.Note, search.UserIds);
    #endregion Get

}
