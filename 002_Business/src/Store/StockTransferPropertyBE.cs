/*
 * Handles stock transfer templates: building a new one with defaults, checking and saving it,
 * looking it up by code and deleting it. GetNew fills a fresh object from the next id number and
 * the local currency, and Persist always runs Validation before merging through the shared _dao.
 * GetProbertyBy falls back to CreteDefaultStockTransferProperty, which goes back through GetNew
 * and Persist, so a default made this way passes the same checks as any other save.
 */
using Data;
using Data.DAO.Accounts;
using Data.DAO.Commons;
using Data.DAO.Store.StockTransfer ;
using Data.VO.Accounts;
using Data.VO.Store.StockTransfer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace Business.Store
{
    public class StockTransferPropertyBE
    {
        StockTransferPropertyDAO _dao = new StockTransferPropertyDAO();
        /// <summary>
        /// Code and both names derive from the next id number, so id 7 gives code "7" and the
        /// English name "Stock Transfer 7"; the caller still has to save the result.
        /// </summary>
        public async Task<StockTransferPropertyVO> GetNew()
        {
            CurrencyDAO daoCurrency = new CurrencyDAO();
            StockTransferPropertyVO property = new StockTransferPropertyVO();
            property.BookNumber = "A";
            property.IdNumber = await _dao.getLastIdNumber();
            property.Code = Convert.ToString(property.IdNumber);
            property.LocalName = "مناقلة مواد " + property.Code;
            property.EnglishName = "Stock Transfer " + property.Code;
            property.Currency =await daoCurrency.GetCurrencyBy(CurrencyVO.Types.Local) ;
            property.AutoNumber = 1;
            property.IsDefault = 0;
            property.SpecialNumber = 1;
            // Validation loops over the grid list, so it is created empty rather than left null.
            property.StockTransferPropertyGrids = new List<StockTransferPropertyGridVO>();
            property.StoreListFrom = new List<StockTransferStoreVO>();
            property.StoreListTo = new List<StockTransferStoreVO>();
            return property;
        }
        public async Task<string> Persist(StockTransferPropertyVO property)
        {
            // Validation may throw BEException before anything is merged, and it also sets the id
            // number and the grid back-references that are saved with the template.
            await Validation(property);
            return await _dao.MergeAsync(property);
        }

        public async Task Validation(StockTransferPropertyVO property)
        {
            if (await _dao.IsNameExist(property))
            {
                throw new BEException(property.NameDisplay, BEException.MessageNumber.NameIsExist);
            }
            if (await _dao.CheckCode(property)) { throw new BEException(property.Name, BEException.MessageNumber.CodeExist); }
            // The single-default rule is checked only when this template is itself marked as
            // default.
            if (property.IsDefault == 1 && await _dao.CheckIsUniqueDefault(property)) { throw new BEException(property.Name, BEException.MessageNumber.OnlyOneIsDefault); }
            // An id number of 0 means the template was never numbered, so it takes the next one
            // from the DAO.
            if (property.IdNumber == 0)
            {
                property.IdNumber = await _dao.getLastIdNumber();
            }
            // Each grid row gets a reference back to its parent template before the merge.
            foreach (StockTransferPropertyGridVO temp in property.StockTransferPropertyGrids)
            {
                temp.StockTransferProperty = property;
            }
            // The chosen source store must appear in the filtered list; the check is skipped when
            // no store is chosen or when the filtered list is empty, so an empty list allows any
            // store.
            if (property.StoreFrom?.Id != null &&
                property.StoreListFromFiltered.Count > 0 &&
                !property.StoreListFromFiltered.Any(x => x.StoreFrom.Id == property.StoreFrom?.Id  )
               )
            {
                throw new BEException("Store From " + property.StoreFrom.Name, BEException.MessageNumber.NotExsistInProperty);
            }
            // Same rule as for the source store, applied to the target store and its filtered
            // list.
            if (property.StoreTo?.Id != null && 
                property.StoreListToFiltered.Count> 0 &&
                !property.StoreListToFiltered.Any(x => x.StoreTo.Id == property.StoreTo?.Id))
            {
                throw new BEException("Store To " + property.StoreTo.Name, BEException.MessageNumber.NotExsistInProperty);
            }
        }

        public async Task<IList<StockTransferPropertyVO>> GetProbertyBy(string code)
        {
            IList<StockTransferPropertyVO> propertyVOList= await new StockTransferPropertyDAO().GetProbertyBy(code);
            // When no template matches and no default exists yet, a default one is created and the query runs once more.
            if (propertyVOList.Count == 0)
            {
                if (await _dao.GetDefault() == null)
                {
                    await CreteDefaultStockTransferProperty();
                    propertyVOList = await new StockTransferPropertyDAO().GetProbertyBy(code);
                }
            }

            return propertyVOList;
        }

        public async Task<string> Delete(StockTransferPropertyVO stockTransferProperty)
        {
            // The default template can never be deleted; every other template goes straight to the
            // DAO.
            if (stockTransferProperty.IsDefault == 1) { throw new BEException(stockTransferProperty.Name, BEException.MessageNumber.CanNOTDeleteDefaultProperty); }
            return await _dao.DeleteAsync(stockTransferProperty);
        }
        public async Task CreteDefaultStockTransferProperty()
        {

            StockTransferPropertyVO property = await GetNew();
            property.IsDefault = 1;
            await Persist(property);
        }

    }
}
