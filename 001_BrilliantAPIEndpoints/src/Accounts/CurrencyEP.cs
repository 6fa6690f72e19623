/*
 * Serves currency lookups through CurrencyManager, creating a new manager for each request. Get
 * and List are POST routes that take the generic GetBase and SearchBase bodies. Main and Local are
 * GET routes that take no parameters.
 */
using DTO.Management.Accounts;
using DTO.Models;
using DTO.Models.Accounts;
using FastEndpoints;

namespace BrilliantAPI.Endpoints.Accounts
{
    public class CurrencyGetEP : Endpoint<GetBase, CurrencyDTO>
    {
        public override void Configure()
        {
            Post("Currency/Get");
            AllowAnonymous();
        }
        public override async Task<CurrencyDTO> ExecuteAsync(GetBase req, CancellationToken ct)
        {
            return await new CurrencyManager()
                .GetCurrencyBy(req);
        }
    }
    /// <summary>
    /// Unlike the account and cost center lists, this returns the whole IList from GetCurrencyList
    /// with no paging wrapper.
    /// </summary>
    public class CurrencyListEP : Endpoint<SearchBase, IList<CurrencyDTO>>
    {
        public override void Configure()
        {
            Post("Currency/List");
            AllowAnonymous();
        }
        public override async Task<IList<CurrencyDTO>> ExecuteAsync(SearchBase req, CancellationToken ct)
        {
            return await new CurrencyManager()
                .GetCurrencyList(req);
        }
    }

    /// <summary>
    /// Registered for GET and reads no body; GetMainCurrency alone decides which currency is
    /// returned.
    /// </summary>
    public class CurrencyMainEP : EndpointWithoutRequest<CurrencyDTO>
    {
        public override void Configure()
        {
            Get("Currency/Main");
            AllowAnonymous();
        }
        public override async Task<CurrencyDTO> ExecuteAsync(CancellationToken ct)
        {
            return await new CurrencyManager()
                .GetMainCurrency();
        }
    }
    /// <summary>
    /// Same shape as Main, with the choice left to GetLocalCurrency.
    /// </summary>
    public class CurrencyLocalEP : EndpointWithoutRequest<CurrencyDTO>
    {
        public override void Configure()
        {
            Get("Currency/Local");
            AllowAnonymous();
        }
        public override async Task<CurrencyDTO> ExecuteAsync(CancellationToken ct)
        {
            return await new CurrencyManager()
                .GetLocalCurrency();
        }
    }
}
