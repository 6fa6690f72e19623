/*
 * Reads raw-material rows of manufactured items through NHibernate queries on the Session that
 * RepositoryBase provides. One query returns flat projected rows filtered by parent item, raw
 * item, stage, parent group and parent code. Another looks up raw items by group and by free text
 * or a comma-separated code list. The last loads full raw entities for one parent item, with the
 * parent fetched in the same query. Optional filters use a paired parameter: a value plus a 1/0
 * flag, where flag 1 makes the `OR 1=:flag` branch true and so switches that filter off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Data.VO.Commons;
using Data.VO.Store;
using Data.VO.Store.Manufacturing;
using NHibernate;
using NHibernate.Util;

namespace Data.DAO.Store.Manufacturing;

public class ItemRawDAO : RepositoryBase
{
    /// <summary>
    /// Each result row is an object array in SELECT order: the raw's quantity, price, policy and
    /// note first, then the columns of the item, parent, parent group, unit, stage, color, size and
    /// store. A null item, raw item, stage or group sets its flag to 1, which disables that filter.
    /// Because code is wrapped as %code%, a null code becomes %% and matches any parent code. Raws
    /// with no parent item, or with a null parent code, never satisfy the LIKE and are left out.
    /// </summary>
    public async Task<IList> GetItemRawsBySearch(string code, ItemVO item, ItemVO itemRaw, Guid? itemGroup, Guid? stageId)
    {
        return await Session.CreateQuery(@"
            SELECT itemRaw.Quantity ,itemRaw.ItemPrice ,itemRaw.PricePolicy ,itemRaw.Note
            ,item.Id,item.Code,item.Number,item.LocalName,item.EnglishName
            ,item.ManufacturingPrice,item.SpecialPrice,item.PurchasePrice,item.SalePrice,item.AveragePrice,item.CostPrice
            ,item.LastEntryPrice,item.WholesalePrice,item.WholesalePriceHalf
            ,itemParent.Id,itemParent.Code,itemParent.Number,itemParent.LocalName,itemParent.EnglishName
            ,itemParentGroup.Code,itemParentGroup.LocalName,itemParentGroup.EnglishName
            ,unit.Code,unit.LocalName,unit.EnglishName
            ,stage.Code,stage.LocalName,stage.EnglishName
            ,itemColor.Code,itemColor.LocalName,itemColor.EnglishName
            ,itemSize.Code,itemSize.LocalName,itemSize.EnglishName
            ,store.Code,store.LocalName,store.EnglishName

			FROM ItemRawVO as itemRaw
            LEFT JOIN itemRaw.Item as item
            LEFT JOIN itemRaw.ItemParent as itemParent
            LEFT OUTER JOIN itemRaw.ItemParent as itemRawParent
            LEFT OUTER JOIN itemRawParent.ItemGroup as itemParentGroup
            LEFT OUTER JOIN itemRaw.Unit as unit
            LEFT OUTER JOIN itemRaw.Stage as stage
            LEFT OUTER JOIN itemRaw.ItemColor as itemColor
            LEFT OUTER JOIN itemRaw.ItemSize as itemSize
            LEFT OUTER JOIN itemRaw.Store as store
			WHERE
            (itemParent.Id = :itemId OR 1=: allParentItem)
            AND (item.Id = :itemRawId OR 1=: allItemRawItem)
            AND (stage.Id = :stageId OR 1=: allstage)
            AND (itemParentGroup.Id = :groupId OR 1=: allGroup)
			AND itemParent.Code LIKE :code
			")
         .SetParameter("itemId", item != null ? item.Id : Guid.Empty)
         .SetParameter("allParentItem", item == null ? 1 : 0)
         .SetParameter("itemRawId", itemRaw != null ? itemRaw.Id : Guid.Empty)
         .SetParameter("allItemRawItem", itemRaw == null ? 1 : 0)
         .SetParameter("stageId", stageId.HasValue ? stageId : Guid.Empty)
         .SetParameter("allstage", !stageId.HasValue ? 1 : 0)
         .SetParameter("groupId", itemGroup.HasValue ? itemGroup : Guid.Empty)
         .SetParameter("allGroup", !itemGroup.HasValue ? 1 : 0)
         .SetParameter("code", "%" + code + "%")
         .SetReadOnly(true)
         .ListAsync();

    }


    /// <summary>
    /// Returns Id, Code, LocalName and EnglishName of items used as raws, sorted by code. An empty
    /// groupId switches the group filter off. A code containing commas, such as "A1,B2", is also
    /// split into the exact codes A1 and B2 and matched through IN, while the LIKE clauses still
    /// use the whole text. Without a comma, the IN list holds a single placeholder entry so the
    /// query always has a non-empty list to bind.
    /// </summary>
    public async Task<IList> GetItemRawBy(Guid groupId, string code)
    {
        string[] codeList = new string[] { "" };
        if (code.Contains(","))
        {
            codeList = code.Split(',');
        }

        return await Session.CreateQuery(@"
			SELECT item.Id,item.Code,item.LocalName,item.EnglishName

            FROM ItemRawVO as itemRaw
            LEFT JOIN itemRaw.Item as item
            LEFT JOIN item.ItemGroup as itemGroup
			WHERE
			( itemGroup.Id =:  groupId OR 1=: allItem)
			AND
			(
			item.LocalName LIKE :code
			OR item.EnglishName LIKE :code
			OR item.Code LIKE :code
            OR item.Code IN (:codes)
            OR item.Number LIKE :code
			)
			Order BY item.Code ASC
			")
            .SetParameter("code", "%" + code + "%")
            .SetParameter("groupId", groupId != Guid.Empty ? groupId : Guid.Empty)
            .SetParameter("allItem", groupId != Guid.Empty ? 0 : 1)
            .SetParameterList("codes", codeList)
            .SetCacheable(true)
            .ListAsync();
    }

    /// <summary>
    /// Loads the full raw entities whose parent item is itemId, with the parent joined and fetched
    /// in the same cacheable query.
    /// </summary>
    public async Task<IList<ItemRawVO>> GetItemRawListBy
        (Guid itemId)
    {
        return await Session.CreateQuery(@"

            FROM ItemRawVO as itemRaw
            LEFT JOIN FETCH itemRaw.ItemParent as item
			WHERE
			    item.Id = :itemId
			")
            .SetParameter("itemId", itemId)
            .SetCacheable(true)
            .ListAsync<ItemRawVO>();
    }


}
