using System.Collections;
using Data.VO.Store;
using NHibernate;

namespace Data.DAO.Store;

/// <summary>Item attributes: units, colours, sizes and classes, told apart by Kind; Code is a number a kind.</summary>
public class ItemAttributeDAO : RepositoryBase
{
    public async Task<ItemAttributeVO> GetBy(Guid id) => await Session.GetAsync<ItemAttributeVO>(id);

    /// <summary>The attributes of the kind whose name or code contains the text, limited to the ids when given.</summary>
    public async Task<IList<ItemAttributeVO>> GetBy(ItemAttributeVO.Kinds kind, string code = "", IList<Guid> ids = null)
    {
        return await Session.CreateQuery(@"
            FROM ItemAttributeVO as attribute
            WHERE attribute.Kind = :kind
            AND (attribute.LocalName LIKE :text OR attribute.EnglishName LIKE :text OR STR(attribute.Code) LIKE :text)
            AND (attribute.Id IN (:ids) OR 1 = :allIds)
            ORDER BY attribute.Code")
            .SetParameter("kind", kind)
            .SetParameter("text", "%" + (code ?? "") + "%")
            .SetParameterList("ids", (ids ?? new List<Guid>()).DefaultIfEmpty(Guid.Empty).ToList())
            .SetParameter("allIds", ids == null ? 1 : 0)
            .ListAsync<ItemAttributeVO>();
    }

    public Task<IList<ItemAttributeVO>> GetBy(string code, ItemAttributeVO.Kinds kind) => GetBy(kind, code);

    public Task<IList<ItemAttributeVO>> GetAttributeBy(ItemAttributeVO.Kinds kind) => GetBy(kind);

    public Task<IList<ItemAttributeVO>> GetByKind(ItemAttributeVO.Kinds kind) => GetBy(kind);

    /// <summary>The attribute of the kind with this code, or null when the code is not a number or not found.</summary>
    public async Task<ItemAttributeVO> GetByCode(string code, ItemAttributeVO.Kinds kind)
    {
        if (!int.TryParse(code, out var number))
            return null;
        return await Session.CreateQuery("FROM ItemAttributeVO as attribute WHERE attribute.Kind = :kind AND attribute.Code = :code")
            .SetParameter("kind", kind)
            .SetParameter("code", number)
            .SetMaxResults(1)
            .UniqueResultAsync<ItemAttributeVO>();
    }

    /// <summary>The attribute of the kind with the lowest code.</summary>
    public async Task<ItemAttributeVO> getFirstUnit(ItemAttributeVO.Kinds kind)
    {
        return await Session.CreateQuery("FROM ItemAttributeVO as attribute WHERE attribute.Kind = :kind ORDER BY attribute.Code")
            .SetParameter("kind", kind)
            .SetMaxResults(1)
            .UniqueResultAsync<ItemAttributeVO>();
    }

    /// <summary>The next code of the kind: the highest plus 1, or 1.</summary>
    public async Task<int> GetLastCode(ItemAttributeVO.Kinds kind)
    {
        var last = await Session.CreateQuery("SELECT MAX(attribute.Code) FROM ItemAttributeVO as attribute WHERE attribute.Kind = :kind")
            .SetParameter("kind", kind)
            .UniqueResultAsync<int?>();
        return (last ?? 0) + 1;
    }

    public Task<bool> isCodeExist(ItemAttributeVO attribute) => Exists(attribute, "Code", attribute.Code);

    public Task<bool> isNameExist(ItemAttributeVO attribute) => Exists(attribute, "LocalName", attribute.LocalName);

    /// <summary>True when another attribute of the same kind has the value.</summary>
    private async Task<bool> Exists(ItemAttributeVO attribute, string field, object value)
    {
        return await Session.CreateQuery($"SELECT COUNT(*) FROM ItemAttributeVO as attribute WHERE attribute.Kind = :kind AND attribute.{field} = :value AND attribute.Id <> :id")
            .SetParameter("kind", attribute.Kind)
            .SetParameter("value", value)
            .SetParameter("id", attribute.Id)
            .UniqueResultAsync<long>() > 0;
    }

    /// <summary>True when an invoice row of the item uses the unit.</summary>
    public async Task<bool> HasUnitTransactions_ForItem(ItemUnitVO itemUnit)
    {
        return await Session.CreateQuery("SELECT COUNT(*) FROM InvoiceItemVO as invoiceItem WHERE invoiceItem.Item.Id = :itemId AND invoiceItem.Unit.Id = :unitId")
            .SetParameter("itemId", itemUnit.Item.Id)
            .SetParameter("unitId", itemUnit.Unit.Id)
            .UniqueResultAsync<long>() > 0;
    }

    /// <summary>The attribute of an invoice row that the kind names: its colour, size or unit, or its item's class.</summary>
    private static string RowAttribute(ItemAttributeVO.Kinds kind) => kind switch
    {
        ItemAttributeVO.Kinds.Color => "invoiceItem.ItemColor",
        ItemAttributeVO.Kinds.Size => "invoiceItem.ItemSize",
        ItemAttributeVO.Kinds.Unit => "invoiceItem.Unit",
        _ => "invoiceItem.Item.ItemClass"
    };

    /// <summary>Stock-entering rows (purchase, goods receipt, opening balance) of posted invoices of the item in the store (every store when none is given).</summary>
    private const string InnerPurchasedRows = @"
            FROM InvoiceItemVO as invoiceItem JOIN invoiceItem.Invoice as invoice
            WHERE invoiceItem.Item.Id = :itemId AND invoice.IsPost = :isPost AND invoice.Kind IN (:kinds)
            AND (invoiceItem.Store.Id = :storeId OR 1 = :allStores)";

    private static IQuery InnerPurchased(IQuery query, Guid itemId, StoreVO store) => query
        .SetParameter("itemId", itemId)
        .SetParameter("isPost", true)
        .SetParameterList("kinds", new[] { InvoiceVO.Kinds.Purchase, InvoiceVO.Kinds.GoodsReceiptNote, InvoiceVO.Kinds.ItemOpeningBalance })
        .SetParameter("storeId", store?.Id ?? Guid.Empty)
        .SetParameter("allStores", store == null ? 1 : 0);

    /// <summary>The attributes of the kind that the item entered the store with, by code.</summary>
    public async Task<IList<ItemAttributeVO>> GetItemAttributeInnerPurchased(ItemAttributeVO.Kinds kind, Guid itemId, StoreVO store)
    {
        return await InnerPurchased(Session.CreateQuery($@"
            FROM ItemAttributeVO as attribute WHERE attribute.Id IN (SELECT {RowAttribute(kind)}.Id {InnerPurchasedRows})
            ORDER BY attribute.Code"), itemId, store).ListAsync<ItemAttributeVO>();
    }

    public async Task<long> GetItemAttributeInnerPurchased_Count(ItemAttributeVO.Kinds kind, Guid itemId, StoreVO store)
    {
        return await InnerPurchased(Session.CreateQuery($"SELECT COUNT(DISTINCT {RowAttribute(kind)}.Id) {InnerPurchasedRows}"), itemId, store)
            .UniqueResultAsync<long>();
    }

    /// <summary>The attribute of the kind on the row that brought the serial number of the item into the store, or null.</summary>
    public ItemAttributeVO GetItemSerialNumberInAttribute(ItemAttributeVO.Kinds kind, Guid itemId, Guid storeId, string serialNo)
    {
        return Session.CreateQuery($@"
            SELECT {RowAttribute(kind)} FROM ItemSerialNumberVO as serialNumber JOIN serialNumber.InvoiceItemIn as invoiceItem
            WHERE serialNumber.SerialNumber = :serialNo AND invoiceItem.Item.Id = :itemId AND invoiceItem.Store.Id = :storeId")
            .SetParameter("serialNo", serialNo)
            .SetParameter("itemId", itemId)
            .SetParameter("storeId", storeId)
            .SetMaxResults(1)
            .UniqueResult<ItemAttributeVO>();
    }

    /// <summary>Rows of id, code, kind and names of every unit.</summary>
    public async Task<IList> GetUnitAll()
    {
        return await Session.CreateQuery(@"
            SELECT attribute.Id, attribute.Code, attribute.Kind, attribute.LocalName, attribute.EnglishName
            FROM ItemAttributeVO as attribute WHERE attribute.Kind = :kind ORDER BY attribute.Code")
            .SetParameter("kind", ItemAttributeVO.Kinds.Unit)
            .ListAsync();
    }
}
