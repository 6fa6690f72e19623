/*
 * Builds a depreciation report by fetching raw rows from the data layer for the given filters and
 * mapping each positional row into a DepreciationVO with optional nested fixed asset,
 * amortization, voucher and parent objects. It then totals depreciation per fixed-asset code and
 * writes that total onto every row of that asset.
 */
using Business.Commons;
using Data;
using Data.DAO.Accounts;
using Data.DAO.FixedAsset;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.FixedAsset;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Business.FixedAsset
{
    public class DepreciationBE
    {
        /// <summary>
        /// The filters go to DepreciationDAO unchanged, so this method only shapes and totals the
        /// rows that come back.
        /// </summary>
        public async Task<IList<DepreciationVO>> GetDepreciationReport(DateTime from, DateTime to, DateSearch dateSearch, ObjectKinds objectKind, Guid amortizationId, AssetStatuses assetStatuse, BranchVO branch, Guid costCenterId, Guid fixedAssetId, string note, List<Guid> userIds)
        {
            System.Collections.IList result= await new DepreciationDAO().GetDepreciationReport(from, to, dateSearch, objectKind, amortizationId, assetStatuse, branch, costCenterId, fixedAssetId, note, userIds);

            IList<DepreciationVO> voResult = new List<DepreciationVO>();
            // Each row is an object array read by position, so the column order must match the DAO
            // query: 0–4 depreciation fields, 5–9 fixed asset, 10–12 amortization, 13–14 voucher,
            // 15–17 parent asset and 18–20 parent amortization.
            foreach(object[] r in result)
            { 
                DepreciationVO vo = new DepreciationVO();
                vo.Id = (Guid)r[0];
                vo.DepreciationDate = Convert.ToDateTime(r[1]);
                vo.DepreciationAmount = Convert.ToDecimal(r[2]);
                vo.AssetNetAmount = Convert.ToDecimal(r[3]);
                vo.DepreciationDaysNumber = Convert.ToInt32(r[4]);
                // A null code column marks the related record as absent, and the nested object
                // then stays null.
                if (r[5] is not null)
                {
                    vo.FixedAsset = new FixedAssetVO();
                    vo.FixedAsset.Code = Convert.ToString(r[5]);
                    vo.FixedAsset.LocalName = Convert.ToString(r[6]);
                    vo.FixedAsset.EnglishName = Convert.ToString(r[7]);
                    vo.FixedAsset.PurchaseDate = Convert.ToDateTime(r[8]);
                    vo.FixedAsset.Amount = Convert.ToDecimal(r[9]);
                }
                if (r[10] is not null)
                {
                    vo.Amortization = new AmortizationVO();
                    vo.Amortization.Code = Convert.ToString(r[10]);
                    vo.Amortization.LocalName = Convert.ToString(r[11]);
                    vo.Amortization.EnglishName = Convert.ToString(r[12]);
                }
                if (r[13] is not null)
                {
                    vo.Voucher = new VoucherVO();
                    vo.Voucher.Code = Convert.ToInt32(r[13]);
                    vo.Voucher.VoucherDate = Convert.ToDateTime(r[14]);
                }
                // Parent asset fields are attached to the FixedAsset built from column 5, so they
                // rely on that object existing.
                if (r[15] is not null)
                {
                    vo.FixedAsset.Parent = new FixedAssetVO();
                    vo.FixedAsset.Parent.Code = Convert.ToString(r[15]);
                    vo.FixedAsset.Parent.LocalName = Convert.ToString(r[16]);
                    vo.FixedAsset.Parent.EnglishName = Convert.ToString(r[17]);
                }
                if(r[18] is not null)
                {
                    // Likewise, the parent amortization hangs off the Amortization built from
                    // column 10.
                    vo.Amortization.Parent = new AmortizationVO();
                    vo.Amortization.Parent.Code = Convert.ToString(r[18]);
                    vo.Amortization.Parent.LocalName = Convert.ToString(r[19]);
                    vo.Amortization.Parent.EnglishName = Convert.ToString(r[20]);
                }
                voResult.Add(vo);
            }

            // Rows without a fixed asset are left out of the grouping, so their accumulated
            // depreciation is never set.
            var dataFilter = voResult.Where(o => o.FixedAsset != null).GroupBy(o => o.FixedAsset.Code);

            decimal accumulatedDepreciation=0;
            foreach (var fixedCurrent in dataFilter)
            {

                // The total covers only rows returned under these filters; for example, rows of
                // 100 and 150 for code A give 250.
                accumulatedDepreciation = voResult.Where(o => o.FixedAsset != null && o.FixedAsset.Code.Equals(fixedCurrent.Key)).Sum(o => o.DepreciationAmount);

                // Each row builds its own FixedAsset object, so the total is copied onto every row
                // that shares the code.
                voResult.Where(o => o.FixedAsset != null && o.FixedAsset.Code.Equals(fixedCurrent.Key)).ForEach(o => { o.FixedAsset.AccumulatedDepreciation = accumulatedDepreciation; });
            }
            return voResult;
        }
    }
}
