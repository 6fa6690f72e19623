/*
 * Routes fixed-asset requests to a new FixedAssetDAO for lookups, or to a new FixedAssetBE for
 * creation, saving, deleting, depreciation calculation and Excel import, with one object per call.
 * Two lookups use different overloads of the DAO's GetBy. One filters by Code and an id list; the
 * other filters by Code, parent, date range, branch and status. Calculation helpers are
 * synchronous, and everything that touches storage is awaited.
 */
#nullable disable
using System.Data;
using Business.FixedAsset;
using Data.CommonMethods;
using Data.DAO.FixedAsset;
using Data.VO.FixedAsset;

namespace FDM.FixedAsset;

public class FixedAssetFDM : FDMBase
{
    #region Search

    public class Search : BaseFromToSearch
    {
        public int FromCode { get; set; }
        public int ToCode { get; set; }
        public Guid ParentId { get; set; }
        public DateTime CalcTo { get; set; }
        public AssetStatuses AssetStatuse { get; set; }
        /// <summary>
        /// Initialised empty, so GetBy passes a list unless a caller sets this to null.
        /// </summary>
        public List<Guid> Ids { get; set; } = new List<Guid>();

    }

    #endregion Search

    #region Get

    public async System.Threading.Tasks.Task<IList<FixedAssetVO>> GetAll(FixedAssetVO.NodeTypes main)
        => await new FixedAssetDAO().GetAll(main);
    #endregion Get

    #region GetByCode
    /// <summary>
    /// Reads only Code and Ids from the search.
    /// </summary>
    public async System.Threading.Tasks.Task<IList<FixedAssetVO>> GetBy(FixedAssetFDM.Search search)
        => await new FixedAssetDAO().GetBy(search.Code, search.Ids);

    public IList<FixedAssetVO> GetForDepreciationCalc(IList<FixedAssetVO> list, DateTime calculateTo)
        => new FixedAssetBE().GetForDepreciationCalc(list, calculateTo);

    /// <summary>
    /// Same DAO method name as GetBy but a different overload, which takes ParentId, the From and
    /// To dates, Branch and AssetStatuse besides Code.
    /// </summary>
    public async System.Threading.Tasks.Task<IList<FixedAssetVO>> GetByForReport(FixedAssetFDM.Search search)
        => await new FixedAssetDAO().GetBy(search.Code, search.ParentId, search.From, search.To, search.Branch, search.AssetStatuse);

    #endregion GetByCode


    /// <summary>
    /// The second argument is fixed to false, so callers of this facade cannot change it.
    /// </summary>
    public async System.Threading.Tasks.Task<FixedAssetVO> GetById(Guid id)
        => await new FixedAssetDAO().GetById(id, false);

    public async System.Threading.Tasks.Task<string> Delete(FixedAssetVO fix)
        => await new FixedAssetBE().Delete(fix);

    /// <summary>
    /// A DepreciationVO can be removed either here, through FixedAssetBE.Delete, or through
    /// DeleteDepreciation below, which calls a different FixedAssetBE method.
    /// </summary>
    public async System.Threading.Tasks.Task<string> Delete(DepreciationVO depreciation)
        => await new FixedAssetBE().Delete(depreciation);

    public async System.Threading.Tasks.Task<FixedAssetVO> GetNewFixedAsset(FixedAssetVO parent)
        => await new FixedAssetBE().GetNewFixedAsset(parent);

    public async System.Threading.Tasks.Task<string> Persist(FixedAssetVO fixedAsset)
        => await new FixedAssetBE().Persist(fixedAsset);


    /// <summary>
    /// Unlike the amortization batch save, the cutoff date here is non-nullable and must be
    /// supplied.
    /// </summary>
    public async System.Threading.Tasks.Task<string> Persist(IList<FixedAssetVO> fixedAssetList,
        DateTime calcToDate)
        => await new FixedAssetBE().Persist(fixedAssetList, calcToDate);


    #region Depreciation 

    public DepreciationVO DepreciaionCalculation(DepreciationVO depreciation)
        => new FixedAssetBE().DepreciaionCalculation(depreciation);

    /// <summary>
    /// check if amortization is last
    /// </summary>
    /// <param name="depreciation"></param>
    public void isLastDepreciation(DepreciationVO depreciation)
        => new FixedAssetBE().isLastDepreciation(depreciation);
    #endregion Depreciation

    #region متدهای مربوط به محاسبه استهلاک 

    /// <summary>
    /// گرفتن اولین استهلاک 
    /// </summary>
    /// <returns></returns>
    public async System.Threading.Tasks.Task<FixedAssetVO> GetFirstFixedAsset()
        => await new FixedAssetDAO().GetFirstFixedAsset();
    #endregion متدهای مربوط به محاسبه استهلاک 

    #region import/export (Excel)

    /// <summary>
    /// Returns no value; the DataTable, the target asset and the message collector go to
    /// FixedAssetBE as they are.
    /// </summary>
    public async System.Threading.Tasks.Task ImportFullOrder(DataTable dataTable, FixedAssetVO fixedAsset, ExcelRecordMessages excelRecordMessages)
        => await new FixedAssetBE().ImportFullOrder(dataTable, fixedAsset, excelRecordMessages);

    #endregion

    /// <summary>
    /// گرفتن اموال بر اساس شماره
    /// </summary>
    /// <param name="number"></param>
    /// <returns></returns>
    public async System.Threading.Tasks.Task<FixedAssetVO> GetFixedAssetByNumber(int number)
        => await new FixedAssetDAO().GetFixedAssetByNumber(number);

    public async System.Threading.Tasks.Task<FixedAssetVO> GetLastFixedAsset()
        => await new FixedAssetDAO().GetLastFixedAsset();

    public async System.Threading.Tasks.Task<string> DeleteDepreciation(DepreciationVO depreciation)
       => await new FixedAssetBE().DeleteDepreciation(depreciation);

    /// <summary>
    /// Loads the assets under the given parent id straight from the DAO.
    /// </summary>
    public async System.Threading.Tasks.Task<IList<FixedAssetVO>> GetFixedAssetSubBy(Guid parentId)
        => await new FixedAssetDAO().GetFixedAssetSubBy(parentId);

}
