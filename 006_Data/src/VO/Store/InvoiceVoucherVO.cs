using Data.Mapping;
using Data.VO.Accounts;

namespace Data.VO.Store;

/// <summary>
/// A payment of an invoice by a voucher. The period, previous-amount and return members are not
/// stored: the payment and aging reports fill them.
/// </summary>
public class InvoiceVoucherVO : AppBaseEntity
{
    public enum DateSearch { Indexed = 0, DueDate }

    public virtual decimal AmountPaid { get; set; }
    public virtual decimal AmountLeft { get; set; }
    public virtual string Note { get; set; }
    public virtual string Reference { get; set; }
    public virtual VoucherVO Voucher { get; set; }
    public virtual InvoiceVO Invoice { get; set; }
    public virtual IList<InvoiceItemVoucherVO> InvoiceItemVouchers { get; set; } = new List<InvoiceItemVoucherVO>();
    public virtual decimal AmountPrevious { get; set; }
    public virtual decimal ReturnTotalNet { get; set; }
    public virtual bool PayAmountLeft { get; set; }
    public virtual int DaysPeriod { get; set; }
    public virtual int PeriodOrder { get; set; }
    public virtual string DurationPeriod { get; set; }
    public virtual decimal InvoiceTotalNetPeriod { get; set; }
    public virtual decimal VoucherLocalTotalPeriod { get; set; }
}

/// <summary>The part of an invoice payment that falls on one invoice row.</summary>
public class InvoiceItemVoucherVO : AppBaseEntity
{
    public virtual decimal AmountPaid { get; set; }
    public virtual string Note { get; set; }
    public virtual string Reference { get; set; }
    public virtual InvoiceItemVO InvoiceItem { get; set; }
    public virtual InvoiceVoucherVO InvoiceVoucher { get; set; }
}

public class InvoiceItemVoucherMap : EntityWithIdMapping<InvoiceItemVoucherVO>
{
    public InvoiceItemVoucherMap()
    {
        Map(e => e.AmountPaid);
        Map(e => e.Note);
        Map(e => e.Reference);
        References(e => e.InvoiceItem, "InvoiceItem").Not.Nullable().Cascade.None();
        References(e => e.InvoiceVoucher, "InvoiceVoucher").Not.Nullable().Cascade.None();
    }
}
