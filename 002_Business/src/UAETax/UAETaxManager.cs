/*
 * Picks the e-invoicing provider for a branch and forwards authentication, submission, status,
 * cancellation and validation calls to it. Every call except validation builds a fresh provider
 * from the branch and stores it in _provider before delegating. Validation reuses the stored
 * provider when one is present. The MimeRia provider kind is the only one handled.
 */
using System;
using System.Threading.Tasks;
using Business.UAETax.Interfaces;
using Data.VO.Commons;
using Data.VO.Store;

namespace Business.UAETax
{
    public class UAETaxManager
    {
        private IUAETaxProvider _provider;

        /// <summary>
        /// Throws ArgumentNullException for a null branch and NotSupportedException for any
        /// provider kind other than MimeRia; a MimeRia provider is built with the configured
        /// invoicing address.
        /// </summary>
        public IUAETaxProvider GetProvider(BranchVO branch)
        {
            if (branch is null)
                throw new ArgumentNullException(nameof(branch));

            if (branch.Provider == BranchVO.Providers.MimeRia)
                return new MimeRia.MimeRiaProvider(Commons.ServiceAddresses.UAEInvoicingUrl);

            throw new NotSupportedException(
                $"UAE e-invoicing provider '{branch.Provider}' is not supported.");
        }

        public async Task<IUAEInvoicingTokenResult> AuthenticateAsync(BranchVO branch)
        {
            _provider = GetProvider(branch);
            return await _provider.AuthenticateAsync(branch);
        }

        public async Task<IUAESaleInvoiceResponce> SubmitSaleInvoice(BranchVO branch, InvoiceVO invoice)
        {
            _provider = GetProvider(branch);
            return await _provider.SubmitSaleInvoice(branch, invoice);
        }

        public async Task<IUAEInvoiceStatusResponse> GetInvoiceStatusAsync(BranchVO branch, Guid invoiceId)
        {
            _provider = GetProvider(branch);
            return await _provider.GetInvoiceStatusAsync(branch, invoiceId);
        }

        public async Task<IUAEInvoicingResult> CancelInvoiceAsync(BranchVO branch, string invoiceId)
        {
            _provider = GetProvider(branch);
            return await _provider.CancelInvoiceAsync(branch, invoiceId);
        }

        public async Task<IUAEValidateResponse> ValidateInvoiceAsync(BranchVO branch, InvoiceVO invoice)
        {
            // Builds a provider only when none is stored yet, so after an earlier call on this
            // manager it uses that call's provider, whatever kind this branch has.
            _provider ??= GetProvider(branch);
            return await _provider.ValidateInvoiceAsync(branch, invoice);
        }

    }
}
