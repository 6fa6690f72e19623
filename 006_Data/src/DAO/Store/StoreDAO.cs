using System.Collections;
using Data.Search.Store;
using Data.VO.Commons;
using Data.VO.Store;

namespace Data.DAO.Store;

/// <summary>The nodes of the store tree: stores, shelves and item groups, told apart by Kind.</summary>
public class StoreDAO : RepositoryBase
{
    public async Task<StoreVO> GetmainStore()
    {
        return await Session.CreateQuery("FROM StoreVO as store WHERE store.Kind = :kind ORDER BY store.IsMain DESC, store.Number ASC")
            .SetParameter("kind", StoreVO.Kinds.Store)
            .SetMaxResults(1)
            .UniqueResultAsync<StoreVO>();
    }

    public async Task<StoreVO> GetBy(Guid id) => await Session.GetAsync<StoreVO>(id);

    public Task<IList<StoreVO>> GetBy(StoreVO.Kinds kind) => GetBy(kind, string.Empty);

    /// <summary>The nodes of the kind whose code starts with the given text, by code.</summary>
    public async Task<IList<StoreVO>> GetBy(StoreVO.Kinds kind, string code)
    {
        return await Session.CreateQuery(@"
            FROM StoreVO as store LEFT JOIN FETCH store.Parent
            WHERE store.Kind = :kind AND store.Code LIKE :code
            ORDER BY store.Code")
            .SetParameter("kind", kind)
            .SetParameter("code", (code ?? "") + "%")
            .ListAsync<StoreVO>();
    }

    public Task<IList<StoreVO>> GetMainBy(string code, StoreVO.Kinds kind) => GetBy(kind, code);

    public Task<IList<StoreVO>> GetStoreListBy(StoreVO.Kinds kind, string code) => GetBy(kind, code);

    public async Task<StoreVO> GetByCode(StoreVO.Kinds kind, string code)
    {
        return await Session.CreateQuery("FROM StoreVO as store WHERE store.Kind = :kind AND store.Code = :code")
            .SetParameter("kind", kind)
            .SetParameter("code", code)
            .SetMaxResults(1)
            .UniqueResultAsync<StoreVO>();
    }

    /// <summary>The nodes with the given codes; the kind All takes every kind.</summary>
    public async Task<IList<StoreVO>> GetListBy(StoreVO.Kinds kind, IList<string> codes)
    {
        return await Session.CreateQuery(@"
            FROM StoreVO as store
            WHERE store.Code IN (:codes) AND (store.Kind = :kind OR 1 = :allKinds)")
            .SetParameterList("codes", codes.DefaultIfEmpty("").ToList())
            .SetParameter("kind", kind)
            .SetParameter("allKinds", kind == StoreVO.Kinds.All ? 1 : 0)
            .ListAsync<StoreVO>();
    }

    /// <summary>Rows of id, code and kind of the nodes of the kind with the given codes.</summary>
    public async Task<IList> GetStoreListBy(IList<string> codes, StoreVO.Kinds kind)
    {
        return await Session.CreateQuery(@"
            SELECT store.Id, store.Code, store.Kind FROM StoreVO as store
            WHERE store.Code IN (:codes) AND store.Kind = :kind")
            .SetParameterList("codes", codes.DefaultIfEmpty("").ToList())
            .SetParameter("kind", kind)
            .ListAsync();
    }

    /// <summary>Rows of id, code, names, type, photo, colour and the parent's id and names.</summary>
    public async Task<IList> GetStoreBy(string code, StoreVO.Kinds kind, StoreVO.NodeTypes nodeType)
    {
        return await Session.CreateQuery(@"
            SELECT store.Id, store.Code, store.LocalName, store.EnglishName, store.Type, store.Photo, store.ArgbColor,
                   parent.Id, parent.LocalName, parent.EnglishName
            FROM StoreVO as store LEFT JOIN store.Parent as parent
            WHERE store.Kind = :kind AND store.Type = :type AND store.Code LIKE :code
            ORDER BY store.Code")
            .SetParameter("kind", kind)
            .SetParameter("type", nodeType)
            .SetParameter("code", (code ?? "") + "%")
            .ListAsync();
    }

    /// <summary>The nodes of the type and kind whose code starts with the text, by code; the type or kind All takes every one.</summary>
    public async Task<IList<StoreVO>> GetStoreBy(string code, StoreVO.NodeTypes nodeType, StoreVO.Kinds kind)
    {
        return await Session.CreateQuery(@"
            FROM StoreVO as store LEFT JOIN FETCH store.Parent
            WHERE (store.Kind = :kind OR 1 = :allKinds) AND (store.Type = :type OR 1 = :allTypes) AND store.Code LIKE :code
            ORDER BY store.Code")
            .SetParameter("kind", kind)
            .SetParameter("allKinds", kind == StoreVO.Kinds.All ? 1 : 0)
            .SetParameter("type", nodeType)
            .SetParameter("allTypes", nodeType == StoreVO.NodeTypes.All ? 1 : 0)
            .SetParameter("code", (code ?? "") + "%")
            .ListAsync<StoreVO>();
    }

    /// <summary>The nodes of the kind for a search list; isSubOnly keeps the leaves only.</summary>
    public Task<IList<StoreVO>> GetForSearchCriteria(StoreVO.Kinds kind, bool isSubOnly)
        => GetStoreBy(string.Empty, isSubOnly ? StoreVO.NodeTypes.Leaf : StoreVO.NodeTypes.All, kind);

    /// <summary>The first node of the kind in the branch (any branch when none is given), the main one first.</summary>
    public async Task<StoreVO> GetStoreFirstBy(BranchVO branch, StoreVO.Kinds kind)
    {
        return await Session.CreateQuery(@"
            FROM StoreVO as store
            WHERE store.Kind = :kind AND (store.Branch.Id = :branchId OR 1 = :allBranches)
            ORDER BY store.IsMain DESC, store.Number")
            .SetParameter("kind", kind)
            .SetParameter("branchId", branch?.Id ?? Guid.Empty)
            .SetParameter("allBranches", branch == null ? 1 : 0)
            .SetMaxResults(1)
            .UniqueResultAsync<StoreVO>();
    }

    public async Task<IList<StoreVO>> GetByBranch(Guid branchId, StoreVO.Kinds kind)
    {
        return await Session.CreateQuery("FROM StoreVO as store WHERE store.Branch.Id = :branchId AND store.Kind = :kind")
            .SetParameter("branchId", branchId)
            .SetParameter("kind", kind)
            .ListAsync<StoreVO>();
    }

    /// <summary>The groups of the kind other than the given ones.</summary>
    public async Task<IList<StoreVO>> GetDiscountItemGroupsBy(IList<Guid> exceptIds, StoreVO.Kinds kind)
    {
        return await Session.CreateQuery("FROM StoreVO as store WHERE store.Kind = :kind AND store.Id NOT IN (:ids)")
            .SetParameter("kind", kind)
            .SetParameterList("ids", exceptIds.DefaultIfEmpty(Guid.Empty).ToList())
            .ListAsync<StoreVO>();
    }

    public async Task<IList<StoreVO>> GetAllChildrenByParentId(Guid parentId)
    {
        return await Session.CreateQuery("FROM StoreVO as store WHERE store.Parent.Id = :parentId")
            .SetParameter("parentId", parentId)
            .ListAsync<StoreVO>();
    }

    /// <summary>The top node above the given one (itself when it has no parent).</summary>
    public async Task<StoreVO> GetRootParent(StoreVO node)
    {
        var current = await Session.GetAsync<StoreVO>(node.Id) ?? node;
        while (current.Parent != null)
            current = current.Parent;
        return current;
    }

    /// <summary>True when another node of the same kind has this code.</summary>
    public async Task<bool> isCodeExist(StoreVO store)
    {
        return await Session.CreateQuery("SELECT COUNT(*) FROM StoreVO as store WHERE store.Code = :code AND store.Kind = :kind AND store.Id <> :id")
            .SetParameter("code", store.Code)
            .SetParameter("kind", store.Kind)
            .SetParameter("id", store.Id)
            .UniqueResultAsync<long>() > 0;
    }

    /// <summary>True when the store is marked main and another main node of its kind exists.</summary>
    public async Task<bool> isMainStoreExist(StoreVO store)
    {
        if (!store.IsMain)
            return false;
        return await Session.CreateQuery("SELECT COUNT(*) FROM StoreVO as store WHERE store.IsMain = :isMain AND store.Kind = :kind AND store.Id <> :id")
            .SetParameter("isMain", true)
            .SetParameter("kind", store.Kind)
            .SetParameter("id", store.Id)
            .UniqueResultAsync<long>() > 0;
    }

    /// <summary>The next number of the kind: the highest plus 1, or 1.</summary>
    public async Task<int> GetLastNumber(StoreVO.Kinds kind)
    {
        var last = await Session.CreateQuery("SELECT MAX(store.Number) FROM StoreVO as store WHERE store.Kind = :kind")
            .SetParameter("kind", kind)
            .UniqueResultAsync<int?>();
        return (last ?? 0) + 1;
    }

    /// <summary>
    /// Rows of the items on shelves: the shelf item's id and quantity; the shelf's id, code, names,
    /// type and kind; its parent's id, code, names, type, kind and colour; the grandparent's (null
    /// when none); then the item's id, code and names. Empty filters take all.
    /// </summary>
    public async Task<IList> GetShelfQuantityListBy(ShelfQuantitySH search)
    {
        return await Session.CreateQuery(@"
            SELECT shelfItem.Id, shelfItem.Quantity,
                   shelf.Id, shelf.Code, shelf.LocalName, shelf.EnglishName, shelf.Type, shelf.Kind,
                   parent.Id, parent.Code, parent.LocalName, parent.EnglishName, parent.Type, parent.Kind, parent.ArgbColor,
                   grand.Id, grand.Code, grand.LocalName, grand.EnglishName, grand.Type, grand.Kind, grand.ArgbColor,
                   item.Id, item.Code, item.LocalName, item.EnglishName
            FROM ShelfItemVO as shelfItem
            JOIN shelfItem.Shelf as shelf
            JOIN shelf.Parent as parent
            LEFT JOIN parent.Parent as grand
            JOIN shelfItem.Item as item
            WHERE (item.Id IN (:itemIds) OR 1 = :allItems)
            AND (shelf.Id IN (:shelfIds) OR 1 = :allShelves)
            AND (parent.Id IN (:storeIds) OR grand.Id IN (:storeIds) OR 1 = :allStores)")
            .SetParameterList("itemIds", search.ItemIdList.DefaultIfEmpty(Guid.Empty).ToList())
            .SetParameter("allItems", search.ItemIdList.Count == 0 ? 1 : 0)
            .SetParameterList("shelfIds", search.ShelfIdList.DefaultIfEmpty(Guid.Empty).ToList())
            .SetParameter("allShelves", search.ShelfIdList.Count == 0 ? 1 : 0)
            .SetParameterList("storeIds", search.StoreIdList.DefaultIfEmpty(Guid.Empty).ToList())
            .SetParameter("allStores", search.StoreIdList.Count == 0 ? 1 : 0)
            .ListAsync();
    }

    /// <summary>True when another row holds the same item on the same shelf.</summary>
    public async Task<bool> IsShelfItemExist(ShelfItemVO shelfItem)
    {
        return await Session.CreateQuery(@"
            SELECT COUNT(*) FROM ShelfItemVO as shelfItem
            WHERE shelfItem.Shelf.Id = :shelfId AND shelfItem.Item.Id = :itemId AND shelfItem.Id <> :id")
            .SetParameter("shelfId", shelfItem.Shelf.Id)
            .SetParameter("itemId", shelfItem.Item.Id)
            .SetParameter("id", shelfItem.Id)
            .UniqueResultAsync<long>() > 0;
    }

    public async Task<IList<StoreVO>> GetStore(IList<Guid> ids)
    {
        return await Session.CreateQuery("FROM StoreVO as store WHERE store.Id IN (:ids)")
            .SetParameterList("ids", ids.DefaultIfEmpty(Guid.Empty).ToList())
            .ListAsync<StoreVO>();
    }
}
