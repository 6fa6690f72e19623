/*
 * Contract for one tax provider, named by Provider, that authenticates a branch, submits,
 * validates and cancels invoices, and reads an invoice's status by Guid.
 */
using Business.UAETax.Interfaces;
using Data.VO.Commons;
using Data.VO.Store;
namespace Business.UAETax;
public interface IUAETaxProvider
{
    BranchVO.Providers Provider { get; }
    Task<IUAEInvoicingTokenResult> AuthenticateAsync(BranchVO branch);
    Task<IUAESaleInvoiceResponce> SubmitSaleInvoice(BranchVO branch,InvoiceVO invoice);
    Task<IUAEInvoiceStatusResponse> GetInvoiceStatusAsync(BranchVO branch, Guid invoiceId);
    Task<IUAEInvoicingResult> CancelInvoiceAsync(BranchVO branch, string invoiceId);
    Task<IUAEValidateResponse> ValidateInvoiceAsync(BranchVO branch, InvoiceVO invoice);
}
