/*
 * Exposes one anonymous POST route, Cheque/List, which passes a VoucherChequeSearch request
 * unchanged to a new ChequeManager and returns its paged result.
 */
using BrilliantAPI.Endpoints.Base;
using Data.VO.Accounts;
using DTO.Management.Accounts.Cheques;
using DTO.Models;
using DTO.Models.Accounts;
using FastEndpoints;
using NHibernate;

namespace BrilliantAPI.Endpoints.Accounts.Cheques
{
    public class ChequeEP
    {
    }
    public class ChequeList:Endpoint<VoucherChequeSearch,PagedResultDTO>
    {
        public override void Configure()
        {
            Post("Cheque/List");
            AllowAnonymous();
        }
        public override async Task<PagedResultDTO> ExecuteAsync(VoucherChequeSearch req, CancellationToken ct)
        {
            // A fresh manager is created on each call, so no state carries over between requests.
            return await new ChequeManager().GetChequeList(req);
        }
    }
}
