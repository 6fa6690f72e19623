/*
 * Front door for stock transfers between stores and for their property records. A transfer can be
 * created, saved, deleted, looked up by id or by code with a property id, and stepped through
 * first, previous, next and last from a given transfer. Transfers can also be searched, imported
 * from Excel and checked item by item. Property records have their own get, new, save, delete and
 * default lookups. Lookups by id or code and the navigation calls go straight to the data access
 * objects. Saving, deleting, searching, imports and checks go through StockTransferBE or
 * StockTransferPropertyBE.
 */
using Business.Store;
using Data.VO.Commons;
using Data.VO.Store;
using FDM.Accounts;
using System.Data;
using Data.DAO.Store;
using Data.DAO.Store.StockTransfer;
using Data.VO.Store.StockTransfer;
using Data.CommonMethods;
using System.Threading.Tasks;
using System.Collections.Generic;
using Data.VO.Accounts;
using System;
using Business.Accounts;
using Data.Search.Store;
namespace FDM.Store
{
    public class StockTransferFDM : FDMBase
    {

        /// <summary>
        /// Delete and Persist are overloaded by type: a StockTransferVO goes to StockTransferBE,
        /// and a StockTransferPropertyVO goes to StockTransferPropertyBE.
        /// </summary>
        async public Task<string> Delete(StockTransferVO stockTransfer)
        {
            return await new StockTransferBE().Delete(stockTransfer);
        }

        /// <summary>
        /// The given transfer is the reference point from which the data layer finds the neighbour;
        /// GetFirst, GetPrevious and GetLast take it the same way.
        /// </summary>
        async public Task<StockTransferVO> GetNext(StockTransferVO stockTransfer)
        {
            return await new StockTransferDAO().getNext(stockTransfer);
        }

        async public Task<StockTransferVO> GetFirst(StockTransferVO stockTransfer)
        {
            return await new StockTransferDAO().GetFirst(stockTransfer);
        }

        async public Task<StockTransferVO> GetPrevious(StockTransferVO stockTransfer)
        {
            return await new StockTransferDAO().GetPrevious(stockTransfer);
        }

        async public Task<StockTransferVO> GetLast(StockTransferVO stockTransfer)
        {
            return await new StockTransferDAO().GetLast(stockTransfer);
        }

        async public Task<string> Persist(StockTransferVO stockTransfer)
        {
            return await new StockTransferBE().Persist(stockTransfer);
        }

        async public Task<StockTransferVO> GetNewStockTransfer(StoreVO mainStore, StockTransferPropertyVO stockTransferProperty)
        {
            return await new StockTransferBE().GetNewStockTransfer(mainStore, stockTransferProperty);
        }

        async public Task<StockTransferVO> GetById(Guid id)
        {
            return await new StockTransferDAO().GetById(id);
        }

        /// <summary>
        /// Reuses InvoiceFDM.Search rather than a search type of its own. Its fields are passed
        /// positionally, so adding a filter means changing this call and
        /// StockTransferBE.GetBySearch together.
        /// </summary>
        async public Task<IList<StockTransferVO>> GetBySearch(InvoiceFDM.Search search)
        {
            return await new StockTransferBE().GetBySearch(search.From, search.To, search.FromCode, search.ToCode, search.Store,search.StoreTo,search.Currency,search.BookNumber, search.Document, search.Branch, search.UserIds, search.IsPosted, search.ItemIds, search.StockTransferProperty,search.ToBranch);

        }

        async public Task<string> Delete(StockTransferPropertyVO stockTransferProperty)
        {
            return await new StockTransferPropertyBE().Delete(stockTransferProperty);
        }


        /// <summary>
        /// Two ImportFromExcel overloads exist. This one hands the business call a target transfer
        /// with the DataTable; the other takes an ExcelRecordMessages object instead.
        /// </summary>
        async public Task<string> ImportFromExcel(StockTransferVO stockTransfer, DataTable list)
        {
            return await new StockTransferBE().ImportFromExcel(stockTransfer, list);
        }

        async public Task<IList<StockTransferPropertyVO>> GetProbertyBy(string code)
        {
            return await new StockTransferPropertyBE().GetProbertyBy(code);
        }

        async public Task<StockTransferPropertyVO> GetBy(Guid propertyId)
        {
            return await new StockTransferPropertyDAO().GetBy(propertyId);
        }

        async public Task<StockTransferPropertyVO> GetNew()
        {
            return await new StockTransferPropertyBE().GetNew();
        }

        async public Task<string> Persist(StockTransferPropertyVO property)
        {
            return await new StockTransferPropertyBE().Persist(property);
        }

        /// <summary>
        /// Returns the full default property object, while GetStockTransferPropertyDefaultId
        /// returns only a Guid.
        /// </summary>
        async public Task<StockTransferPropertyVO> GetPropertyDefault()
        {
            return await new StockTransferPropertyDAO().GetDefault();
        }

        async public Task<StoreVO> GetStoreFirstBy(BranchVO branch, StoreVO.Kinds kind)
        {
            return await new StoreDAO().GetStoreFirstBy(branch, kind);
        }

        async public Task<decimal> GetItemPrice(StockTransferPropertyVO stockTransferProperty, ItemVO item)
        {
            // Reuses invoice pricing. Only the item and the transfer property are supplied; every
            // other argument is null or false.
            return await new InvoiceBE().GetItemPrice(null, item, null, false, null, stockTransferProperty);
        }

        async public Task<StockTransferVO> GetByCode(string code, Guid propertyId)
        {
            return await new StockTransferDAO().GetByCode(code, propertyId);
        }

        async public Task checkItemBalanceBy(StockTransferItemVO invoiceItem)
        {
            await new StockTransferBE().checkItemBalanceBy(invoiceItem);
        }

        /// <summary>
        /// Synchronous check of the whole item list against the given property.
        /// </summary>
        public void CheckItemListStoreBy(StockTransferPropertyVO stockTransferProperty, IList<StockTransferItemVO> stockTransferItemList)
        {
            new StockTransferBE().CheckItemListStoreBy(stockTransferProperty, stockTransferItemList);
        }

        /// <summary>
        /// Passed by ref, so the business call can replace the caller's item variable as well as
        /// change it.
        /// </summary>
        public void CheckItemQuantity(ref StockTransferItemVO stockTransferItem)
        {
            new StockTransferBE().CheckItemQuantity(ref stockTransferItem);
        }

        async public Task<string> ImportFromExcel(DataTable dataTable, ExcelRecordMessages excelRecordMessages)
        {
            return await new StockTransferBE().ImportFromExcel(dataTable, excelRecordMessages);
        }

        /// <summary>
        /// Returns AccountBE's tuple of account and error message unchanged, for any AppBaseEntity.
        /// </summary>
        async public Task<(AccountVO accountInfo, string errorMessage)> GetAccountBy(Data.AppBaseEntity obj)
        {
            return await new AccountBE().GetAccountBy(obj);
        }

        async public Task<Guid> GetStockTransferPropertyDefaultId()
        {
            return await new StockTransferPropertyDAO().GetStockTransferPropertyDefaultId();
        }

        /// <summary>
        /// Works on the list passed in and returns no value.
        /// </summary>
        async public Task FetchStockTransferListItems(IList<StockTransferVO> stockTransferList)
        {
            await new StockTransferBE().FetchStockTransferListItems(stockTransferList);
        }
    }
}
