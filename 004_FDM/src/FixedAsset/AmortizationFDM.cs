/*
 * Gives callers one entry point for amortization records and their depreciation lines. Each call
 * goes to a newly made AmortizationDAO for plain reads, or to AmortizationBE for creation, saving,
 * deleting and calculation. The calculation helpers run synchronously and return their result
 * directly, while database work is awaited. The nested Search carries the filters, and the two
 * list queries read different subsets of it.
 */
#nullable disable
using Business.FixedAsset;
using Data.DAO.FixedAsset;
using Data.VO.FixedAsset;

namespace FDM.FixedAsset;
public class AmortizationFDM : FDMBase
{
    #region Search

    public class Search:BaseFromToSearch
    {
        public int FromCode { get; set; }
        public int ToCode { get; set; }
        public Guid ParentId { get; set; }
        /// <summary>
        /// Non-nullable, so an unset value is DateTime.MinValue and is still passed to
        /// GetAmortizationBy; the list Persist overload instead takes a nullable date that defaults
        /// to null.
        /// </summary>
        public DateTime CalcTo { get; set; }
        public AssetStatuses AssetStatuse { get; set; }
    }

    #endregion Search
    #region Get
    public async System.Threading.Tasks.Task<IList<AmortizationVO>> GetAll(AmortizationVO.NodeTypes main)
        => await new AmortizationDAO().GetAll(main);
    #endregion Get

    #region GetByCode
    /// <summary>
    /// Uses only Code and ParentId, through the DAO; GetAmortizationBy below also applies the date
    /// range, Branch, CalcTo and AssetStatuse, through AmortizationBE.
    /// </summary>
    public async System.Threading.Tasks.Task<IList<AmortizationVO>> GetAmortizationListBy(AmortizationFDM.Search search)
        => await new AmortizationDAO().GetBy(search.Code, search.ParentId);
    #endregion GetByCode
    public async System.Threading.Tasks.Task<AmortizationVO> GetById(Guid id)
        => await new AmortizationDAO().GetById(id);

    public async System.Threading.Tasks.Task<string> Delete(AmortizationVO amortization)
        => await new AmortizationBE().Delete(amortization);

    public async System.Threading.Tasks.Task<AmortizationVO> GetNewAmortization(AmortizationVO parent)
        => await new AmortizationBE().GetNewAmortization(parent);

    public async System.Threading.Tasks.Task<string> Persist(AmortizationVO amortization)
        => await new AmortizationBE().Persist(amortization);

    /// <summary>
    /// Saves a batch in one call to AmortizationBE; calcTo is optional and is passed through even
    /// when null.
    /// </summary>
    public async System.Threading.Tasks.Task<string> Persist(IList<AmortizationVO> amortizations,
        DateTime? calcTo = null)
        => await new AmortizationBE().Persist(amortizations, calcTo);

    #region Depreciation 
    /// <summary>
    /// check if amortization is last
    /// </summary>
    /// <param name="depreciation"></param>
    public void isLastDepreciation(DepreciationVO depreciation)
        => new AmortizationBE().isLastDepreciation(depreciation);

    /// <summary>
    /// Synchronous; returns whatever DepreciationVO AmortizationBE produces from the one passed in.
    /// </summary>
    public DepreciationVO DepreciaionCalculation(DepreciationVO depreciation) 
        => new AmortizationBE().DepreciaionCalculation(depreciation);
    #endregion Depreciation

    public async System.Threading.Tasks.Task<IList<AmortizationVO>> GetAmortizationBy(AmortizationFDM.Search search)
         => await new AmortizationBE().GetAmortizationBy(search.Code, search.ParentId, search.From, search.To,
            search.Branch, search.CalcTo, search.AssetStatuse);

    /// <summary>
    /// Synchronous, with no database call made here; both the list and the cutoff date go to
    /// AmortizationBE as given.
    /// </summary>
    public IList<AmortizationVO> GetForDepreciationCalc(IList<AmortizationVO> amortizations, DateTime calcTo)
        => new AmortizationBE().GetForDepreciationCalc(amortizations, calcTo);

    /// <summary>
    /// گرفتن اولین محاسبه استهلاک
    /// </summary>
    /// <returns></returns>
    public async System.Threading.Tasks.Task<AmortizationVO> GetFirstAmortization()
        => await new AmortizationDAO().GetFirstAmortization();

    /// <summary>
    /// گرفتن استهلاک بر اساس شماره
    /// </summary>
    /// <param name="number"></param>
    /// <returns></returns>
    public async System.Threading.Tasks.Task<AmortizationVO> GetAmortizationByNumber(int number)
        => await new AmortizationDAO().GetAmortizationByNumber(number);

    /// <summary>
    /// Counterpart of GetFirstAmortization and GetAmortizationByNumber above; all three read from
    /// AmortizationDAO.
    /// </summary>
    public async System.Threading.Tasks.Task<AmortizationVO> GetLastAmortization()
        => await new AmortizationDAO().GetLastAmortization();

    /// <summary>
    /// Removes one depreciation line through AmortizationBE. This is separate from Delete, which
    /// takes a whole AmortizationVO.
    /// </summary>
    public async System.Threading.Tasks.Task<string> DeleteDepreciation(DepreciationVO depreciation)
        => await new AmortizationBE().DeleteDepreciation(depreciation);

    /// <summary>
    /// Synchronous; AmortizationBE computes the per-day decimal from the given amortization.
    /// </summary>
    public decimal GetAmortizationDepreciationPerDayValue(AmortizationVO amortization)
        => new AmortizationBE().GetAmortizationDepreciationPerDayValue(amortization);

    /// <summary>
    /// گرفتن شرح محاسبه استهلاک های شناسه مربوطه
    /// </summary>
    /// <param name="parentId"></param>
    /// <returns></returns>
    public async System.Threading.Tasks.Task<IList<AmortizationVO>> GetByParentId(Guid parentId)
        => await new AmortizationDAO().GetByParentId(parentId);

}
