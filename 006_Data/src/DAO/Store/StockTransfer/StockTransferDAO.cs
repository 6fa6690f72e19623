/*
 * Queries stock transfers and their item rows through NHibernate, scoping every numbering,
 * navigation and lookup to one stock transfer property, so each property keeps its own sequence of
 * Number and Code values. The number-based methods give the next number to assign and let a caller
 * step first, previous, next and last through one property's transfers. The search method builds a
 * filtered projection from many optional criteria using value-plus-flag parameter pairs. A
 * separate method loads the item rows for a list of transfer ids and tags each row with its
 * transfer id. Single-entity lookups return null when nothing matches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Data.VO.Commons;
using Data.VO.Store.StockTransfer;
using NHibernate;

namespace Data.DAO.Store.StockTransfer;

public class StockTransferDAO : RepositoryBase
{
    /// <summary>
    /// Returns the next Number to assign within the property: the highest existing Number plus one,
    /// so a highest value of 41 gives 42. A result of 0 returns 1.
    /// </summary>
    public async Task<int> getLastNumber
    (
        StockTransferPropertyVO stockTransferProperty
    )
    {
        var result = await Session.CreateQuery(@"
			 SELECT MAX  (Number)
            FROM StockTransferVO stockTransfer
            WHERE
            stockTransfer.StockTransferProperty.Id =:propertyId
			")
        .SetParameter("propertyId", stockTransferProperty.Id)
        .UniqueResultAsync<int>();
        if (result == 0)
        {
            return 1;
        }
        return result + 1;
    }

    /// <summary>
    /// Returns the Code of the transfer that holds the property's highest Number. If several
    /// transfers share that number, the largest Code by string comparison wins. A null or empty
    /// result becomes "0".
    /// </summary>
    public async Task<string> GetLastCode
    (
         StockTransferPropertyVO ordProperty
    )
    {
        var result = await Session.CreateQuery(@"
			SELECT MAX (stockTransfer.Code)
            FROM StockTransferVO stockTransfer
			WHERE
            stockTransfer.StockTransferProperty.Id =:propertyId
			AND stockTransfer.Number = (SELECT MAX ( stockTransfer2.Number ) FROM StockTransferVO stockTransfer2 WHERE stockTransfer2.StockTransferProperty.Id = :propertyId)
			")
        .SetParameter("propertyId", ordProperty.Id)
        .SetMaxResults(1)
        .UniqueResultAsync<string>();
        if (String.IsNullOrEmpty(result))
        {
            return "0";
        }
        return result;
    }

    /// <summary>
    /// Returns the transfer with the smallest Number greater than the given one in the same
    /// property, or null at the end of the sequence. For example, Number 7 with existing 5, 9 and
    /// 12 gives 9.
    /// </summary>
    public async Task<StockTransferVO> getNext(StockTransferVO stockTransfer)
    {
        return await Session.CreateQuery(@"
			FROM StockTransferVO as st
			WHERE
			st.Number > :number
			AND st.StockTransferProperty.Id = :propertyId
			ORDER BY st.Number ASC
			")
        .SetMaxResults(1)
        .SetParameter("number", stockTransfer.Number)
        .SetParameter("propertyId", stockTransfer.StockTransferProperty.Id)
        .UniqueResultAsync<StockTransferVO>();
    }

    /// <summary>
    /// Returns the property's first transfer by ascending Number. SetMaxResults(1) keeps
    /// UniqueResult from failing when the property holds several transfers.
    /// </summary>
    public async Task<StockTransferVO> GetFirst
    (
        StockTransferVO stockTransfer
    )
    {
        return await Session.CreateQuery(@"
            FROM StockTransferVO as st
            WHERE st.StockTransferProperty.Id = :propertyId
            ORDER BY st.Number ASC
            ")
            .SetParameter("propertyId", stockTransfer.StockTransferProperty.Id)
            .SetMaxResults(1)
            .UniqueResultAsync<StockTransferVO>();
    }

    /// <summary>
    /// Mirrors GetFirst: returns the highest-numbered transfer of the property.
    /// </summary>
    public async Task<StockTransferVO> GetLast
    (
        StockTransferVO stockTransfer
    )
    {
        return await Session.CreateQuery(@"
            FROM StockTransferVO as st
            WHERE st.StockTransferProperty.Id = :propertyId
            ORDER BY st.Number DESC
            ")
            .SetParameter("propertyId", stockTransfer.StockTransferProperty.Id)
            .SetMaxResults(1)
            .UniqueResultAsync<StockTransferVO>();
    }


    /// <summary>
    /// Returns the transfer with the largest Number below the given one in the same property, or
    /// null at the start. For example, Number 9 with existing 5, 7 and 12 gives 7.
    /// </summary>
    public async Task<StockTransferVO> GetPrevious
    (
        StockTransferVO stockTransfer
    )
    {
            return await Session.CreateQuery(@"
            FROM StockTransferVO as st
            WHERE
            st.Number < :number
            AND st.StockTransferProperty.Id = :propertyId
            ORDER BY st.Number DESC
            ")
            .SetMaxResults(1)
            .SetParameter("number", stockTransfer.Number)
            .SetParameter("propertyId", stockTransfer.StockTransferProperty.Id)
            .UniqueResultAsync<StockTransferVO>();
    }




    /// <summary>
    /// Returns true when another transfer in the same property already uses this Code. Excluding
    /// the transfer's own Id lets an existing record be saved again with its unchanged code.
    /// </summary>
    public async Task<bool> isCodeExist(StockTransferVO stockTransfer)
    {
        var result = await Session.CreateQuery(@"
			SELECT COUNT(*)
            FROM StockTransferVO  as stockTransfer
            WHERE
            stockTransfer.Code= :code
            AND stockTransfer.StockTransferProperty.Id= :propertyId
            AND stockTransfer.Id <> :stockTransferId
			")
        .SetParameter("code", stockTransfer.Code)
        .SetParameter("propertyId", stockTransfer.StockTransferProperty.Id)
        .SetParameter("stockTransferId", stockTransfer.Id)
        .UniqueResultAsync<long>();

        if (result == 0)
        {
            return false;
        }
        return true;
    }


    /// <summary>
    /// A transfer row's quantity and main quantity as stored, read on a session of its own so that
    /// a row the caller's session holds is not read with its unsaved edits; zeros for a row not saved.
    /// </summary>
    public async Task<(decimal, decimal)> GetTransferItemQuantity(Guid transferItemId)
    {
        // The using declaration disposes this separate session when the method returns.
        using var session = await GetSessionForAsyncOperation();
        var transferItem = await session.GetAsync<StockTransferItemVO>(transferItemId);
        return (transferItem?.Quantity ?? 0, transferItem?.MainQuantity ?? 0);
    }

    public async Task<StockTransferVO> GetById
    (
        Guid id
    )
    {
        // Loads the transfer with its TransferItems collection and its UserEdited user fetched by
        // the same query instead of by later lazy loads. The query is cacheable.
        return await Session.QueryOver<StockTransferVO>()
            .Where(o => o.Id == id).Fetch(SelectMode.ChildFetch, o => o.TransferItems)
            .Fetch(SelectMode.Fetch, o => o.UserEdited)
            .Cacheable()
            .FutureValue().GetValueAsync();
    }


    public async Task<IList> GetBySearch
    (
        DateTime fromDate,
        DateTime toDate,
        int fromCode,
        int toCode,
        Guid? store,
        Guid? storeTo,
        Guid? currencyId,
        string bookNumber,
        string document,
        BranchVO? branch,
        IList<Guid> userIds,
        bool? isPosted,
        IList<Guid> itemIds,
        StockTransferPropertyVO? stockTransferProperty,
        BranchVO? toBranch
    )
    {
        // optionalConditions is spliced into the HQL text. toBranchId is bound further down under
        // the same toBranch check, so the parameter is bound only when its clause exists, and the
        // two checks must stay in step.
        string optionalConditions = string.Empty;
        if (toBranch != null)
        {
            optionalConditions += " AND toBranch.Id = :toBranchId ";
        }
        // A toCode of 0 means no upper limit: fromCode 5 with toCode 0 searches Numbers 5 through
        // int.MaxValue.
        if (toCode == 0)
        {
            toCode = int.MaxValue;
        }

        // Rows are object arrays in SELECT order: transfer id, code, book number, date, total,
        // stores and post flag, then property id and names, branch names and destination branch
        // names. The item filter keeps transfers that have at least one row for any listed item.
        // The store filters keep transfers where any row's source or destination store matches the
        // given store. An empty user or item list is replaced by a one-entry list so that IN has a
        // value, and its flag turns the filter off. Transfers with a null BookNumber or Document
        // never match the LIKE clauses.
        var sql = Session.CreateQuery(@"
			SELECT stockTransfer.Id,stockTransfer.Code, stockTransfer.BookNumber, stockTransfer.TransferDate, stockTransfer.Total
            , stockTransfer.StoreFrom, stockTransfer.StoreTo, stockTransfer.IsPost
            ,stockTransferProperty.Id,stockTransferProperty.LocalName,stockTransferProperty.EnglishName
            ,branch.LocalName,branch.EnglishName
            ,toBranch.LocalName,toBranch.EnglishName

            FROM StockTransferVO  as stockTransfer
            LEFT OUTER JOIN stockTransfer.StockTransferProperty as stockTransferProperty
            LEFT OUTER JOIN stockTransfer.Branch as branch
            LEFT OUTER JOIN stockTransfer.ToBranch as toBranch

            WHERE
            ( stockTransfer.Number BETWEEN :fromCode AND :toCode)
            AND stockTransfer.BookNumber LIKE :bookNumber
            AND stockTransfer.Document LIKE :document
            AND ( stockTransfer.Branch.Id = :branch OR 1= :AllBranch)
            AND (stockTransfer.TransferDate BETWEEN :fromDate AND :toDate)
            AND ( stockTransfer.Currency.Id =: currencyId OR 1= :AllcurrencyIds)
            AND ( stockTransfer.UserEdited.Id IN (:userIds) OR 1= :AlluserIds)
            AND ( stockTransfer.IsPost = :isPosted OR 1=:AllPosted )
            AND ( stockTransferProperty.Id = :stockTransferPropertyId OR 1=:AllStockTransferProperty )
            AND ( (SELECT COUNT(stockTransferItem.Item.Id) FROM StockTransferItemVO as stockTransferItem WHERE stockTransferItem.StockTransfer.Id = stockTransfer.Id AND stockTransferItem.Item.Id IN (:itemIds)) > 0  OR 1= :AllitemIds)
            AND ( :store IN  (SELECT stockTransferItem.StoreFrom.Id FROM StockTransferItemVO as stockTransferItem WHERE stockTransferItem.StockTransfer.Id = stockTransfer.Id)  OR 1= :Allstore )
            AND ( :storeTo IN  (SELECT stockTransferItem.StoreTo.Id FROM StockTransferItemVO as stockTransferItem WHERE stockTransferItem.StockTransfer.Id = stockTransfer.Id)  OR 1= :AllstoreTo )
            " + optionalConditions + @"
			").SetParameter("fromCode", fromCode)
        .SetParameter("toCode", toCode)
        .SetParameter("bookNumber", "%" + bookNumber + "%")
        .SetParameter("document", "%" + document + "%")
        .SetParameter("fromDate", fromDate)
        .SetParameter("toDate", toDate)
        .SetParameter("stockTransferPropertyId", stockTransferProperty != null ? stockTransferProperty.Id : Guid.Empty)
        .SetParameter("AllStockTransferProperty", stockTransferProperty == null ? 1 : 0)
        .SetParameter("currencyId", currencyId.HasValue ? currencyId : Guid.Empty)
        .SetParameter("AllcurrencyIds", !currencyId.HasValue ? 1 : 0)
        .SetParameterList("userIds", userIds.Count == 0 ? new List<Guid> { Guid.Empty } : userIds)
        .SetParameter("AlluserIds", userIds.Count == 0 ? 1 : 0)
        .SetParameter("isPosted", isPosted.HasValue ? isPosted : false)
        .SetParameter("AllPosted", !isPosted.HasValue ? 1 : 0)
        .SetParameterList("itemIds", itemIds.Count == 0 ? new List<Guid> { Guid.Empty } : itemIds)
        .SetParameter("AllitemIds", itemIds.Count == 0 ? 1 : 0)
        .SetParameter("store", store.HasValue ? store : Guid.Empty)
        .SetParameter("Allstore", !store.HasValue ? 1 : 0)
        .SetParameter("storeTo", storeTo.HasValue ? storeTo : Guid.Empty)
        .SetParameter("AllstoreTo", !storeTo.HasValue ? 1 : 0)
        .SetParameter("branch", branch != null ? branch.Id : Guid.Empty)
        .SetParameter("AllBranch", branch == null ? 1 : 0);

        if (toBranch != null)
        {
            sql.SetParameter("toBranchId", toBranch.Id);
        }

        return await sql.ListAsync();
    }

    /// <summary>
    /// Delegates to a new StockTransferPropertyDAO instance and returns the first property flagged
    /// as default.
    /// </summary>
    public async Task<StockTransferPropertyVO> GetStockTransferPropertyDefault()
    {
        return await new StockTransferPropertyDAO().GetDefault();
    }





    /// <summary>
    /// Returns the first transfer with this exact Code in the property, or null if there is none.
    /// </summary>
    public async Task<StockTransferVO> GetByCode
        (
        string code,
        Guid propertyId
        )
    {
        return await Session.CreateQuery(@"
			FROM StockTransferVO as stockTransfer
			WHERE
            stockTransfer.Code = :code
            AND stockTransfer.StockTransferProperty.Id =:propertyId
			")
        .SetMaxResults(1)
        .SetParameter("code", code)
        .SetParameter("propertyId", propertyId)
        .UniqueResultAsync<StockTransferVO>();
    }

    /// <summary>
    /// Performs the same lookup by Number instead of by Code.
    /// </summary>
    public async Task<StockTransferVO> GetByNumber
    (
        int number,
        Guid propertyId
    )
    {
        return await Session.CreateQuery(@"
			FROM StockTransferVO as stockTransfer
			WHERE
            stockTransfer.Number = :number
            AND stockTransfer.StockTransferProperty.Id =:propertyId
			")
        .SetMaxResults(1)
        .SetParameter("number", number)
        .SetParameter("propertyId", propertyId)
        .UniqueResultAsync<StockTransferVO>();
    }

    /// <summary>
    /// Returns one object array per item row of the listed transfers. Indexes 0 to 3 hold the row
    /// id, quantity, price and note. Indexes 4 to 19 hold the item, unit, source store and
    /// destination store, each as id, code and two names. The owning transfer id comes last at
    /// index 20, so callers can group rows by transfer.
    /// </summary>
    public async Task<IList> FetchStockTransferListItemsBy
    (
        IList<Guid> stockTransferIdList
    )
    {
            return await Session.CreateQuery(@"
                SELECT stockTransferItem.Id, stockTransferItem.Quantity, stockTransferItem.ItemPrice, stockTransferItem.Note
                    , itme.Id, itme.Code, itme.LocalName, itme.EnglishName 
                    , unit.Id, unit.Code, unit.LocalName, unit.EnglishName 
                    , storeFrom.Id, storeFrom.Code, storeFrom.LocalName, storeFrom.EnglishName 
                    , storeTo.Id, storeTo.Code, storeTo.LocalName, storeTo.EnglishName 
                    ,stockTransfer.Id
			    FROM StockTransferItemVO as stockTransferItem
                    LEFT JOIN stockTransferItem.StockTransfer stockTransfer
                    LEFT JOIN stockTransferItem.Item itme
                    LEFT OUTER JOIN stockTransferItem.Unit unit
                    LEFT JOIN stockTransferItem.StoreFrom storeFrom
                    LEFT JOIN stockTransferItem.StoreTo storeTo
			    WHERE
                 stockTransfer.Id IN (:stockTransferIdList)
			    ")
                .SetParameterList("stockTransferIdList", stockTransferIdList)
            .ListAsync();
    }
}
