/*
 * Serves currency records as DTOs, loading CurrencyVO data through the business layer or the
 * currency DAO and converting it with the inherited mapper. The single-record lookup and the list
 * search are gated by permission attributes tied to the item and index forms. The main and local
 * currency getters have no such attribute.
 */
using AutoMapper;
using Business;
using Business.Accounts;
using Data.DAO;
using Data.DAO.Accounts;
using Data.VO;
using System;
using Data.VO.Accounts;
using DTO.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using DTO.Models.Accounts;
using DTO.Common.Permission;

namespace DTO.Management.Accounts
{
    public class CurrencyManager : ManagerBase
    {
        /// <summary>
        /// One business instance is shared by the main and local currency getters.
        /// </summary>
        private Business.Accounts.CurrencyBE _be = new Business.Accounts.CurrencyBE();
        [PermissionHandler("frmCurrencyItem", PermissionManager.ActionType.View)]
        public async Task<CurrencyDTO> GetCurrencyBy(GetBase req)
        {
            // The request code is first resolved to an id through the common business helper, and
            // the DAO loads by that id rather than by the raw code.
            var code = await Business.Commons.CommonBE.GetIdOrExceptionBy<CurrencyVO>(req.Code, "Code", "", "", "Code");
            CurrencyVO currencyVO = await new Data.DAO.Accounts.CurrencyDAO().GetById(code);
            return mapper.MapChecked<CurrencyDTO>(currencyVO, "Code", "Code");
        }
        public async Task<CurrencyDTO> GetMainCurrency()
        {
            CurrencyVO vo = await _be.GetMainCurrency();
            return mapper.MapChecked<CurrencyDTO>(vo, "Code", "Code");
        }
        public async Task<CurrencyDTO> GetLocalCurrency()
        {
            CurrencyVO vo = await _be.GetLocalCurrency();
            return mapper.MapChecked<CurrencyDTO>(vo, "Code", "Code");
        }
        [PermissionHandler("frmCurrencyIndex", PermissionManager.ActionType.View)]
        public async Task<IList<CurrencyDTO>> GetCurrencyList(SearchBase req)
        {
            // Only req.Text is passed on as the search filter; no other SearchBase field reaches
            // the query.
            IList<CurrencyVO> vos = await new CurrencyBE().GetCurrencyBy(req.Text);
            return mapper.MapList<CurrencyDTO>(vos, false);
        }
    }
}
