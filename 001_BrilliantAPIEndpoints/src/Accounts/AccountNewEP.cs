/*
 * Exposes account operations as six FastEndpoints classes, each bound to one POST route under
 * Account/ and open to anonymous callers. Every ExecuteAsync creates a new AccountManager and
 * returns whatever the matching manager method produces. No state is shared between endpoints or
 * requests, and all validation and persistence happen inside the manager.
 */
using DTO.Management.Accounts;
using DTO.Models;
using DTO.Models.Accounts;
using FastEndpoints;

namespace BrilliantAPI.Endpoints.Accounts
{
    /// <summary>
    /// Takes no request body; the response is whatever AccountDTO GetNewAccount builds.
    /// </summary>
    public class AccountNew : EndpointWithoutRequest<AccountDTO>
    {
        public override void Configure()
        {
            Post("Account/New");
            AllowAnonymous();
        }
        public override async Task<AccountDTO> ExecuteAsync(CancellationToken ct)
        {
            return await new AccountManager()
                .GetNewAccount();
        }
    }

    public class AccountAddEP : Endpoint<AccountAdd, ResponseDTO>
    {
        public override void Configure()
        {
            Post("Account/Add");
            AllowAnonymous();
            // These settings feed the generated API documentation for this route and do not change
            // how a request is handled.
            Summary(s =>
            {
                s.Summary = "short summary goes here";
                s.Description = "long description goes here";
                s.ResponseExamples[200] = new AccountAdd();
                s.Responses[200] = "ok response description goes here";
                s.Responses[403] = "forbidden response description goes here";
            });
        }
        /// <summary>
        /// Returns the manager's ResponseDTO rather than the stored account.
        /// </summary>
        public override async Task<ResponseDTO> ExecuteAsync(AccountAdd req, CancellationToken ct)
        {
            return await new AccountManager()
                .AddNewAccount(req);
        }
    }

    public class AccountGetEP : Endpoint<AccountGet, AccountDTO>
    {
        public override void Configure()
        {
            Post("Account/Get");
            AllowAnonymous();
        }
        public override async Task<AccountDTO> ExecuteAsync(AccountGet req, CancellationToken ct)
        {
            return await new AccountManager()
                .GetAccountBy(req);
        }
    }
    public class AccountEditEP : Endpoint<AccountEdit, ResponseDTO>
    {
        public override void Configure()
        {
            Post("Account/Edit");
            AllowAnonymous();
        }
        public override async Task<ResponseDTO> ExecuteAsync(AccountEdit req, CancellationToken ct)
        {
            return await new AccountManager()
                .EditAccountBy(req);
        }
    }

    /// <summary>
    /// Takes the same AccountGet body as the Get endpoint, so a delete identifies its record with
    /// the same fields as a lookup.
    /// </summary>
    public class AccountDeleteEP : Endpoint<AccountGet, ResponseDTO>
    {
        public override void Configure()
        {
            Post("Account/Delete");
            AllowAnonymous();
        }
        public override async Task<ResponseDTO> ExecuteAsync(AccountGet req, CancellationToken ct)
        {
            return await new AccountManager()
                .DeleteAccountBy(req);
        }
    }
    /// <summary>
    /// Routed as Account/List; returns the PagedResultDTO that GetAccountList builds from the
    /// AccountSearch body.
    /// </summary>
    public class AccountAllEP : Endpoint<AccountSearch, PagedResultDTO>
    {
        public override void Configure()
        {
            Post("Account/List");
            AllowAnonymous();
        }
        public override async Task<PagedResultDTO> ExecuteAsync(AccountSearch req, CancellationToken ct)
        {
            return await new AccountManager()
                .GetAccountList(req);
        }
    }
}
