using Data.VO.UserAccess;
using Data.Mapping;
using Data.VO.Accounts;
using Data.VO.Commons;

namespace Data.VO.Store.StockTransfer;

/// <summary>
/// A stock transfer template (property): the defaults a transfer of this kind starts from, and the
/// stores it may move goods from and to.
/// </summary>
public class StockTransferPropertyVO : AppBaseEntity
{
    public virtual string Code { get; set; }
    public virtual int AutoNumber { get; set; }
    public virtual int IdNumber { get; set; }
    public virtual string BookNumber { get; set; }
    public virtual int SpecialNumber { get; set; }
    public virtual string Document { get; set; }
    public virtual int FormWidth { get; set; }
    public virtual int FormHeight { get; set; }
    public virtual string Note { get; set; }
    public virtual int IsDefault { get; set; }
    public virtual byte[] ImageIco { get; set; }
    public virtual bool PrintAfterSave { get; set; }
    public virtual bool PrintAfterSaveOnly { get; set; }
    public virtual bool IsWithVoucher { get; set; }
    public virtual CustomerSupplierVO.PricePolicies PricePolicy { get; set; }
    public virtual bool AccountCreditHide { get; set; }
    public virtual bool AccountCreditLock { get; set; }
    public virtual bool AccountDebitHide { get; set; }
    public virtual bool AccountDebitLock { get; set; }
    public virtual StoreVO StoreFrom { get; set; }
    public virtual StoreVO StoreTo { get; set; }
    public virtual AccountVO AccountDebit { get; set; }
    public virtual AccountVO AccountCredit { get; set; }
    public virtual CurrencyVO Currency { get; set; }
    public virtual BranchVO Branch { get; set; }
    public virtual BranchVO ToBranch { get; set; }
    public virtual CustomerSupplierVO CustomerSupplier { get; set; }
    public virtual IList<PropertyUserVO> PropertyUsers { get; set; } = new List<PropertyUserVO>();
    public virtual IList<StockTransferPropertyGridVO> StockTransferPropertyGrids { get; set; } = new List<StockTransferPropertyGridVO>();
    /// <summary>
    /// Both store lists are kept under the same key column, so each holds every allowed-store row
    /// of the property; the filtered lists keep the rows that name a source, or a target, store.
    /// </summary>
    public virtual IList<StockTransferStoreVO> StoreListFrom { get; set; } = new List<StockTransferStoreVO>();
    public virtual IList<StockTransferStoreVO> StoreListTo { get; set; } = new List<StockTransferStoreVO>();
    public virtual IList<StockTransferStoreVO> StoreListFromFiltered { get { return StoreListFrom?.Where(x => x.StoreFrom != null).ToList() ?? new List<StockTransferStoreVO>(); } }
    public virtual IList<StockTransferStoreVO> StoreListToFiltered { get { return StoreListTo?.Where(x => x.StoreTo != null).ToList() ?? new List<StockTransferStoreVO>(); } }
}

/// <summary>A column of the transfer rows grid as a transfer property shows it.</summary>
public class StockTransferPropertyGridVO : AppBaseEntity
{
    public virtual string FieldId { get; set; }
    public virtual bool IsShow { get; set; }
    public virtual bool IsReadOnly { get; set; }
    public virtual int FieldWidth { get; set; }
    public virtual int SequenceOrder { get; set; }
    public virtual StockTransferPropertyVO StockTransferProperty { get; set; }
}

public class StockTransferPropertyGridMap : EntityWithNameMapping<StockTransferPropertyGridVO>
{
    public StockTransferPropertyGridMap()
    {
        Map(e => e.FieldId);
        Map(e => e.IsShow);
        Map(e => e.IsReadOnly);
        Map(e => e.FieldWidth);
        Map(e => e.SequenceOrder);
        References(e => e.StockTransferProperty, "StockTransferProperty").Not.Nullable();
    }
}
