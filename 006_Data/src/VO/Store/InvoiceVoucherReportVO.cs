using Data.VO.Accounts;
using Data.VO.Accounts.Representative;
using Data.VO.Commons;

namespace Data.VO.Store;

/// <summary>
/// Not stored: one row of the invoice payment summary, an invoice with what was paid of it, or a
/// voucher that paid invoices; the report keeps a running balance by date.
/// </summary>
public class InvoiceVoucherReportVO
{
    public Guid InvoiceId { get; set; }
    public string InvoiceCode { get; set; }
    public string SpecialNumber { get; set; }
    public string Document { get; set; }
    public DateTime DueDate { get; set; }
    public DateTime InvoiceDate { get; set; }
    public string CustomerName { get; set; }
    public string InvoicePropertyName { get; set; }
    public InvoiceVO.Kinds Kind { get; set; }
    /// <summary>The kind of the invoice, or of the voucher (receipt or payment), of the row.</summary>
    public Enum MovementType { get; set; }
    public InvoiceVO.PaymentStatuses PaymentStatus { get; set; }
    public decimal InvoiceTotalNet { get; set; }
    public decimal InvoiceTaxTotal { get; set; }
    public decimal AmountPaid { get; set; }
    public decimal ReturnTotalNet { get; set; }
    /// <summary>What the row leaves owed: a voucher row, with no total, lowers it by what it paid.</summary>
    public decimal RemainingBalance => InvoiceTotalNet - AmountPaid - ReturnTotalNet;
    public decimal BalanceByDate { get; set; }
    public CostCenterVO CostCenter { get; set; } = new();
    public RepresentativeVO Representative { get; set; } = new();
    public BranchVO Branch { get; set; } = new();
    public VoucherVO Voucher { get; set; } = new();
    public CustomerSupplierVO CustomerSupplier { get; set; } = new();
}
