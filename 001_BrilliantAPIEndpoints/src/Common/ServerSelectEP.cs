/*
 * Serves many selection lists through one endpoint class, registered on one POST route per Kind
 * member. Each request recovers its Kind from the last URL segment and writes the matching
 * SearchKinds value into the request. It then calls FetchServerList with that list's value-object
 * and DTO types and returns the PagedResultDTO.
 */
using BrilliantAPI.Helpers;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Store;
using DTO.Management.Common;
using DTO.Models;
using DTO.Models.Accounts;
using DTO.Models.Commons;
using DTO.Models.Store;
using FastEndpoints;

namespace BrilliantAPI.Endpoints.Common
{
    public class ServerSelectEP : Endpoint<ServerSelectDTO, PagedResultDTO>
    {
        /// <summary>
        /// Each member name becomes a literal route segment and is parsed back by name. Renaming a
        /// member changes its URL, and a new member needs a matching case in the switch.
        /// </summary>
        public enum Kind
        {
            CustomerSub,       // مشترکین و مشتریان
            CustomerMain,      // مشتریان
            SupplierSub,       // مشترکین و تامین کنندگان
            SupplierMain,      // تامین کنندگان
            AccountMain,       // حساب های کل و گروه
            AccountSub,        // حساب های معین
            AccountMainSub,    // حسابهای معین و کل
            Item,              // کالاها
            ItemGroupSub,      // کالا خدمات و گروه ها
            Branch,            // شعب
            Currency,          // ارزها
            StoreSub
        }
        public override void Configure()
        {
            Verbs(Http.POST);
            // Builds one route per Kind name under the ServerSelect prefix; for example, the Item
            // member yields prefix/Item.
            Routes(
             Enum.GetNames(typeof(Kind))
             .Select(kind => $"{EndpointsHelper.EPRoutes.ServerSelect}/{kind}")
             .ToArray()
            );
            AllowAnonymous();
        }

        public override async Task<PagedResultDTO> ExecuteAsync(ServerSelectDTO req, CancellationToken ct)
        {
            var manager = new ServerSelectManager();

            // For a path ending in /Branch/, the split drops the trailing empty entry and yields
            // Branch. A null path becomes an empty string, which then fails to parse.
            var lastPart = HttpContext.Request.Path.Value?.Split('/', StringSplitOptions.RemoveEmptyEntries).LastOrDefault() ?? "";

            // Enum.TryParse matches names case-sensitively here. A segment that is not a Kind name
            // ends the request with ArgumentException.
            if (!Enum.TryParse(lastPart, out Kind kind))
                throw new ArgumentException($"Failed to parse endpoint path segment '{lastPart}' as a valid Kind enum value.");

            // Each case stores the SearchKinds value on req before the call, because req is the
            // only argument FetchServerList receives.
            switch (kind)
            {
                case Kind.CustomerMain:
                    req.Kind = SearchKinds.CustomerMain;
                    return await manager.FetchServerList<CustomerSupplierVO, CustomerSupplierDTO>(req);
                case Kind.SupplierSub:
                    req.Kind = SearchKinds.Supplier;
                    return await manager.FetchServerList<CustomerSupplierVO, CustomerSupplierDTO>(req);
                case Kind.SupplierMain:
                    req.Kind = SearchKinds.SupplierMain;
                    return await manager.FetchServerList<CustomerSupplierVO, CustomerSupplierDTO>(req);
                case Kind.AccountMain:
                    req.Kind = SearchKinds.AccountsMain;
                    return await manager.FetchServerList<AccountVO, AccountDTO>(req);
                case Kind.AccountSub:
                    req.Kind = SearchKinds.Accounts;
                    return await manager.FetchServerList<AccountVO, AccountDTO>(req);
                case Kind.AccountMainSub:
                    req.Kind = SearchKinds.AccountsMainSub;
                    return await manager.FetchServerList<AccountVO, AccountDTO>(req);
                case Kind.Item:
                    req.Kind = SearchKinds.Item;
                    return await manager.FetchServerList<ItemVO, ItemDTO>(req);
                case Kind.ItemGroupSub:
                    req.Kind = SearchKinds.ItemGroup;
                    return await manager.FetchServerList<StoreVO, StoreDTO>(req);
                case Kind.Branch:
                    req.Kind = SearchKinds.branch;
                    return await manager.FetchServerList<BranchVO, BranchDTO>(req);
                case Kind.Currency:
                    req.Kind = SearchKinds.Currency;
                    return await manager.FetchServerList<CurrencyVO, CurrencyDTO>(req);
                case Kind.StoreSub:
                    req.Kind = SearchKinds.StoreSub;
                    return await manager.FetchServerList<StoreVO, StoreDTO>(req);
                case Kind.CustomerSub:
                    req.Kind = SearchKinds.Customer;
                    return await manager.FetchServerList<CustomerSupplierVO, CustomerSupplierDTO>(req);
                default:
                    // Every Kind member has a case, so this is reached only by a value with no
                    // case, such as a newly added member.
                    throw new NotImplementedException($"The route {HttpContext.Request.Path} is not implemented.");
            }
        }
    }
}
