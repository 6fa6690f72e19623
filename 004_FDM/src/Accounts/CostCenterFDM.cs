/*
 * Handles cost centers. Delete, Persist, GetNew and ImportFromExcel go through CostCenterBE, while
 * lookups and the first, last, by-number, by-code and by-name reads go straight to CostCenterDAO.
 * Each method creates its own BE or DAO object and awaits a single call, so nothing passes between
 * calls. Most methods forward the caller's ObjectKinds value as is; GetCostCenterByCode fixes it
 * to CostCenter and GetCostCenterByName passes none.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Business;
using Business.Accounts;
using Business.UserAccess;
using Data;
using Data.DAO.Accounts;
using Data.DAO.Store;
using Data.VO.Accounts;
using Data.VO.UserAccess;

namespace FDM.Accounts
{
    public class CostCenterFDM
    {
        #region Save

        public async Task<string> Delete(CostCenterVO costCenter)
        {
            var beCostCenterBE = new CostCenterBE();
            return await beCostCenterBE.Delete(costCenter);
        }
        #endregion

        /// <summary>
        /// Adds the integer FromCode and ToCode to the fields inherited from BaseFromToSearch.
        /// </summary>
        public class Search : BaseFromToSearch
        {
            public int FromCode { get; set; }
            public int ToCode { get; set; }
        }

        #region Load From
        public async Task<IList<CostCenterVO>> GetBy(string code, CostCenterVO.ObjectKinds objectKind)
        {
            var costCenterDA = new CostCenterDAO();
            return await costCenterDA.GetBy(code, objectKind);
        }
        public async Task<IList<CostCenterVO>> GetAllCostCenters(CostCenterVO.ObjectKinds objectKind)
        {
            var costCenterDA = new CostCenterDAO();
            // Makes the same DAO call as GetBy, with the code fixed to an empty string and only
            // the kind chosen by the caller.
            return await costCenterDA.GetBy("", objectKind);
        }
        #endregion

        #region Save

        public async Task<string> Persist(CostCenterVO costCenter)
        {
            var beCostCenterBE = new CostCenterBE();
            return await beCostCenterBE.Persist(costCenter);
        }
        #endregion

        #region Gets

        public async Task<CostCenterVO> GetNew(CostCenterVO parent, CostCenterVO.ObjectKinds objectKind)
        {
            var beCostCenterBE = new CostCenterBE();
            // The new cost center is built by CostCenterBE from the parent and kind; the parent is
            // not read here.
            return await beCostCenterBE.GetNew(parent, objectKind);
        }
        public async Task<CostCenterVO> GetFirstCostCenter(CostCenterVO.ObjectKinds objectKind)
        {
            var dao = new CostCenterDAO();
            return await dao.GetFirstCostCenter(objectKind);
        }
        public async Task<CostCenterVO> GetCostCenterByNumber(int number, CostCenterVO.ObjectKinds objectKind)
        {
            var dao = new CostCenterDAO();
            return await dao.GetCostCenterByNumber(number, objectKind);
        }
        public async Task<CostCenterVO> GetCostCenterByCode(string code)
        {
            var dao = new CostCenterDAO();
            // Always asks the DAO with kind CostCenter, whatever kind the caller works with
            // elsewhere.
            return await dao.GetCostCenterByCode(code, CostCenterVO.ObjectKinds.CostCenter);
        }
        public async Task<CostCenterVO> GetCostCenterByName(string name)
        {
            var dao = new CostCenterDAO();
            return await dao.GetCostCenterByName(name);
        }
        public async Task<CostCenterVO> GetLastCostCenter(CostCenterVO.ObjectKinds objectKind)
        {
            var dao = new CostCenterDAO();
            return await dao.GetLastCostCenter(objectKind);
        }
        #endregion

        #region Import from Excel
        public async Task<string> ImportFromExcel(CostCenterVO costCenter, System.Data.DataTable list)
        {
            var beCostCenterBE = new CostCenterBE();
            // The DataTable rows go to CostCenterBE.ImportFromExcel together with the cost center.
            return await beCostCenterBE.ImportFromExcel(costCenter, list);
        }

        #endregion
    }
}
