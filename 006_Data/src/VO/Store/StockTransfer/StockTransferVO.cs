/*
 * Holds a stock transfer document header: numbering, note, transfer date, totals, posting flag,
 * source and destination stores, debit and credit accounts, currency, branches, an optional
 * voucher and the transferred items. Many of these fields mirror the settings mapped on
 * StockTransferPropertyVO, which the transfer references. The Envers Audited attribute makes
 * NHibernate record revision history for changes to this entity.
 */
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Store;
using Data.VO.Store.StockTransfer;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.Store.StockTransfer;

[Audited]
public class StockTransferVO : AppBaseEntity
{
    public virtual string Code { get; set; }
    public virtual int Number { get; set; }
    public virtual string Note { get; set; }
    public virtual String SpecialNumber { get; set; }
    public virtual String BookNumber { get; set; }
    public virtual String Document { get; set; }
    /// <summary>
    /// New instances start at the local current time, not UTC.
    /// </summary>
    public virtual DateTime TransferDate { get; set; } = DateTime.Now;
    public virtual decimal CurrencyEquivalent { get; set; }
    public virtual decimal Total { get; set; }
    public virtual bool IsPost { get; set; }
    public virtual bool IsWithVoucher { get; set; }
    public virtual StoreVO StoreFrom { get; set; }
    public virtual StoreVO StoreTo { get; set; }
    public virtual AccountVO AccountDebit { get; set; }
    public virtual AccountVO AccountCredit { get; set; }
    public virtual CurrencyVO Currency { get; set; }
    public virtual BranchVO Branch { get; set; }
    public virtual BranchVO ToBranch { get; set; }
    public virtual VoucherVO Voucher { get; set; }
    public virtual StockTransferPropertyVO StockTransferProperty { get; set; }
    public virtual CustomerSupplierVO CustomerSupplier { get; set; }
    public virtual IList<StockTransferItemVO> TransferItems { get; set; }
}
