/*
 * Plain data carriers for inserting an item into an invoice. ItemInsertRequest bundles the
 * invoice, its current items, the settings an insert needs, and callbacks for choosing items,
 * choosing a parent invoice item and sending a notice. ItemInsertSelectionRequest is the argument
 * both selection callbacks take. ItemInsertResult hands back the changed items, the next row
 * handle and any warning.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Data.VO.Accounts;
using Data.VO.Settings;
using Data.VO.Store;

namespace Business.Store;

public sealed class ItemInsertRequest
{
    public InvoiceVO Invoice { get; set; }
    public IList<InvoiceItemVO> InvoiceItems { get; set; }
    public int RowHandle { get; set; }
    public string Code { get; set; }
    /// <summary>
    /// Defaults to one, so a request that never sets a quantity still inserts a single unit.
    /// </summary>
    public decimal ItemQuantity { get; set; } = 1m;
    public decimal ItemPrice { get; set; }
    public ItemAttributeVO SecondaryUnit { get; set; }
    public StoreVO MainStore { get; set; }
    public TaxVO TaxDefault { get; set; }
    public bool IsTaxable { get; set; }
    public InvoiceSettingsVO InvoiceSettings { get; set; }
    public IList<MixMatchVO> MixMatchPolicies { get; set; }
    public bool IncludeSpecialItems { get; set; } = true;
    public bool IsConvertFromOrder { get; set; }
    public ItemVO Item { get; set; }
    public InvoiceItemVO.RowRefKinds RowRefKind { get; set; }
    public ItemVO.Filters Filter { get; set; }
    public ItemInsertAddOnsTypes AddOnsType { get; set; }
    public OrderItemVO OrderItemSource { get; set; }
    /// <summary>
    /// Each selection callback receives an ItemInsertSelectionRequest and returns its choice
    /// asynchronously.
    /// </summary>
    public Func<ItemInsertSelectionRequest, Task<IList<ItemVO>>> SelectItemsAsync { get; set; }
    public Func<ItemInsertSelectionRequest, Task<InvoiceItemVO>> SelectParentInvoiceItemAsync { get; set; }
    public Func<string, Task> NotifyAsync { get; set; }
}

public sealed class ItemInsertSelectionRequest
{
    public InvoiceVO Invoice { get; set; }
    public IList<InvoiceItemVO> InvoiceItems { get; set; }
    public ItemVO CurrentItem { get; set; }
    public string Code { get; set; }
    public ItemVO.Filters Filter { get; set; }
}

public sealed class ItemInsertResult
{
    /// <summary>
    /// Starts as an empty list, so a result that adds no items still has a non-null collection.
    /// </summary>
    public IList<InvoiceItemVO> InvoiceItems { get; set; } = new List<InvoiceItemVO>();
    public bool InsertItemSerialNumber { get; set; }
    public int NextRowHandle { get; set; }
    public ItemVO Item { get; set; }
    public ItemAttributeVO SecondaryUnit { get; set; }
    public StoreVO MainStore { get; set; }
    public string Warning { get; set; }
}
