/*
 * Exposes customer, supplier, teacher, voucher and related listing operations as anonymous POST
 * endpoints. Each endpoint creates a new manager object per request and returns the awaited result
 * of one manager call. Customers and suppliers share request DTOs, so each endpoint stamps the
 * party Kind onto the request before handing it on; most also force NodeType to NodeTypes.Sub.
 * Routes registered in pairs or triples recover their kind from the request path at run time, and
 * any path that matches no case throws NotImplementedException. Voucher endpoints fill VoucherKind
 * the same way from the Receipt, Payment or EntryVoucher route that was called.
 */
using BrilliantAPI.Endpoints.Base;
using Data.VO.Accounts;
using DTO.Management.Accounts;
using DTO.Models;
using DTO.Models.Accounts;
using FastEndpoints;
using FluentValidation;
using NHibernate;
using static Data.VO.Accounts.CustomerSupplierVO;
using static Data.VO.Accounts.VoucherVO;

namespace BrilliantAPI.Endpoints.Accounts
{
    /// <summary>
    /// Serves both Customer/New and Supplier/New, so the Kind is worked out from the request path
    /// instead of being fixed by the class.
    /// </summary>
    public class CustomerSupplierNewEP : Endpoint<CustomerSupplierNew, CustomerSupplierDTO>
    {
        public override void Configure()
        {
			Verbs(Http.POST); 
            Routes("Customer/New", "Supplier/New");
			AllowAnonymous();
        }

        public override async Task<CustomerSupplierDTO> ExecuteAsync(CustomerSupplierNew req, CancellationToken ct)
        {
            // Example: "/api/Customer/New" splits into ["api", "Customer", "New"]; segments[^2] is
            // "Customer", lowercased to "customer". Any prefix before it and the letter case of
            // the URL do not affect the match. Both registered routes have at least two segments,
            // so index ^2 always exists.
            var segments = HttpContext.Request.Path.Value.Split('/', StringSplitOptions.RemoveEmptyEntries);
            string lastSegment = segments[^2].ToLowerInvariant();
            switch (lastSegment)
            {
                case "customer":
                    req.Kind = Kinds.Customer;
                    break;
                case "supplier":
                    req.Kind = Kinds.Supplier;
                    break;
                default:
                    // Reachable only if a route is added whose second-to-last segment is neither
                    // name.
                    throw new NotImplementedException($"The route {HttpContext.Request.Path} is not implemented.");
            }
            // NodeType is not set here, unlike the single-kind endpoints below, so it reaches the
            // manager as the client sent it.
            return await new CustomerSupplierManager().GetNewCustomerSupplier(req);
        }
    }

    public class CustomerAddEP : Endpoint<CustomerSupplierAdd,ResponseDTO>
    {
        public override void Configure()
        {
            Post("Customer/Add");
			AllowAnonymous();
        }

        public override async Task<ResponseDTO> ExecuteAsync(CustomerSupplierAdd req, CancellationToken ct)
        {
            // Overwrites whatever NodeType and Kind the client posted. The Add, Get, Edit and
            // Delete endpoint pairs that follow differ only in the Kind they stamp.
            req.NodeType = NodeTypes.Sub;
            req.Kind=Kinds.Customer;
            return await new CustomerSupplierManager().AddNewCustomerSupplier(req);
        }

    }
    public class SupplierAddEP : Endpoint<CustomerSupplierAdd, ResponseDTO>
    {
        public override void Configure()
        {
            Post("Supplier/Add");
			AllowAnonymous();
        }

        public override async Task<ResponseDTO> ExecuteAsync(CustomerSupplierAdd req, CancellationToken ct)
        {
            req.NodeType = NodeTypes.Sub;
            req.Kind = Kinds.Supplier;
            return await new CustomerSupplierManager().AddNewCustomerSupplier(req);
        }
    }
    public class CustomerGetEP : Endpoint<CustomerSupplierGet, CustomerSupplierDTO>
    {
        public override void Configure()
        {
            Post("Customer/Get");
			AllowAnonymous();
        }

        public override async Task<CustomerSupplierDTO> ExecuteAsync(CustomerSupplierGet req, CancellationToken ct)
        {
            req.NodeType = NodeTypes.Sub;
            req.Kind = Kinds.Customer;
            return await new CustomerSupplierManager().GetCustomerSupplierBy(req);
        }

    }
    public class SupplierGetEP : Endpoint<CustomerSupplierGet, CustomerSupplierDTO>
    {
        public override void Configure()
        {
            Post("Supplier/Get");
			AllowAnonymous();
        }

        public override async Task<CustomerSupplierDTO> ExecuteAsync(CustomerSupplierGet req, CancellationToken ct)
        {
            req.NodeType = NodeTypes.Sub;
            req.Kind = Kinds.Supplier;
            return await new CustomerSupplierManager().GetCustomerSupplierBy(req);
        }
    }
    public class CustomerEditEP : Endpoint<CustomerSupplierEdit,ResponseDTO>
    {
        public override void Configure()
        {
            Post("Customer/Edit");
			AllowAnonymous();
        }

        public override async Task<ResponseDTO> ExecuteAsync(CustomerSupplierEdit req, CancellationToken ct)
        {
            req.NodeType = NodeTypes.Sub;
            req.Kind = Kinds.Customer;
            return await new CustomerSupplierManager().EditCustomerSupplierBy(req);
        }

    }
    public class SupplierEditEP : Endpoint<CustomerSupplierEdit, ResponseDTO>
    {
        public override void Configure()
        {
            Post("Supplier/Edit");
			AllowAnonymous();
        }

        public override async Task<ResponseDTO> ExecuteAsync(CustomerSupplierEdit req, CancellationToken ct)
        {
            req.NodeType = NodeTypes.Sub;
            req.Kind = Kinds.Supplier;
            return await new CustomerSupplierManager().EditCustomerSupplierBy(req);
        }
    }
    /// <summary>
    /// Delete reuses the CustomerSupplierGet request shape to identify the record to remove.
    /// </summary>
    public class CustomerDeleteEP : Endpoint<CustomerSupplierGet,ResponseDTO>
    {
        public override void Configure()
        {
            Post("Customer/Delete");
			AllowAnonymous();
        }

        public override async Task<ResponseDTO> ExecuteAsync(CustomerSupplierGet req, CancellationToken ct)
        {
            req.NodeType = NodeTypes.Sub;
            req.Kind = Kinds.Customer;
            return await new CustomerSupplierManager().DeleteCustomerSupplierBy(req);
        }

    }
    public class SupplierDeleteEP : Endpoint<CustomerSupplierGet, ResponseDTO>
    {
        public override void Configure()
        {
            Post("Supplier/Delete");
			AllowAnonymous();
        }

        public override async Task<ResponseDTO> ExecuteAsync(CustomerSupplierGet req, CancellationToken ct)
        {
            req.NodeType = NodeTypes.Sub;
            req.Kind = Kinds.Supplier;
            return await new CustomerSupplierManager().DeleteCustomerSupplierBy(req);
        }
    }
    public class CustomerSupplierListEP  : Endpoint<CustomerSupplierSearch, PagedResultDTO>
    {
        public override void Configure()
        {
            Verbs(Http.POST);
            Routes("Customer/List", "Supplier/List");
            AllowAnonymous();
        }
        public override async Task<PagedResultDTO> ExecuteAsync(CustomerSupplierSearch req, CancellationToken ct)
        {
            // The whole path is compared with an ordinal, case-sensitive string switch, so it must
            // equal "/api/Customer/List" or "/api/Supplier/List" exactly. A URL with different
            // casing or a different prefix falls to the default and throws, unlike the
            // segment-based check in CustomerSupplierNewEP.
            string path=HttpContext.Request.Path;
            switch (path)
            {
                case "/api/Customer/List":
                    req.Kind = Kinds.Customer;
                    break;
                case "/api/Supplier/List":
                    req.Kind = Kinds.Supplier;
                    break;
                default:
                    throw new NotImplementedException($"The route {HttpContext.Request.Path} is not implemented.");
            }
            // Applied for both kinds, and only after the switch has accepted the route.
            req.NodeType = NodeTypes.Sub;

            return await new CustomerSupplierManager().GetCustomerSupplierList(req);
        }
    }

    public class CustomerSupplierAccountEP : Endpoint<CustomerSupplierGet, AccountDTO>
    {
        public override void Configure()
        {
            Verbs(Http.POST);
            Routes("Customer/GetAccount", "Supplier/GetAccount");
            AllowAnonymous();
        }
        public override async Task<AccountDTO> ExecuteAsync(CustomerSupplierGet req, CancellationToken ct)
        {
            // Uses the same second-to-last-segment rule as CustomerSupplierNewEP, so
            // "/api/Supplier/GetAccount" yields "supplier".
            var segments = HttpContext.Request.Path.Value.Split('/', StringSplitOptions.RemoveEmptyEntries);
            string lastSegment = segments[^2].ToLowerInvariant();
            switch (lastSegment)
            {
                case "customer":
                    req.Kind = Kinds.Customer;
                    break;
                case "supplier":
                    req.Kind = Kinds.Supplier;
                    break;
                default:
                    throw new NotImplementedException($"The route {HttpContext.Request.Path} is not implemented.");
            }

            // NodeType is left as the client sent it; only Kind is stamped before the account is
            // fetched.
            return await new CustomerSupplierManager().GetCustomerSupplierAccount(req);
        }
    }
    public class TeacherEP : Endpoint<TeacherSearch, IList<TeacherDTO>>
    {
        public override void Configure()
        {
            Post("Accounting/Ledger");
            AllowAnonymous();
        }
        public override async Task<IList<TeacherDTO>> ExecuteAsync(TeacherSearch req, CancellationToken ct)
        {
            // The request passes through unchanged; no kind or node type is applied.
            return await new TeacherManager().GetTeacherList(req);
        }
    }

    public class VoucherEP
    {
    }
    public class VoucherNewEP : Endpoint<VoucherNew, VoucherDTO>
    {
        public override void Configure()
        {
            Verbs(Http.POST);
            Routes("Voucher/Receipt/New", "Voucher/Payment/New", "Voucher/EntryVoucher/New");
            AllowAnonymous();
        }
        public override async Task<VoucherDTO> ExecuteAsync(VoucherNew req, CancellationToken ct)
        {
            // The kind comes from the GetEnumFromPathSegment extension. The switch then accepts
            // only Receipt, Payment and EntryVoucher, so any other value it returns ends in
            // NotImplementedException.
            var lastSegment = HttpContext.Request.Path.Value.GetEnumFromPathSegment<VoucherVO.VoucherKinds>(2);
            switch (lastSegment)
            {
                case VoucherKinds.Receipt:
                case VoucherKinds.Payment:
                case VoucherKinds.EntryVoucher:
                    req.VoucherKind = lastSegment;
                    break;
                default:
                    throw new NotImplementedException($"The route {HttpContext.Request.Path} is not implemented.");
            }
            return await new VoucherManager().GetNewVoucher(req);
        }
    }
    public class VoucherAddEP : Endpoint<VoucherAdd, ResponseDTO>
    {
        public override void Configure()
        {
            Verbs(Http.POST);
            Routes("Voucher/Receipt/Add", "Voucher/Payment/Add", "Voucher/EntryVoucher/Add");
            AllowAnonymous();
        }
        public override async Task<ResponseDTO> ExecuteAsync(VoucherAdd req, CancellationToken ct)
        {
            // The path is lowercased before matching, so this endpoint accepts any URL casing. The
            // Get, Edit, Delete and List voucher endpoints compare exact case instead.
            var path=HttpContext.Request.Path.Value.ToLower();
            switch (path)
            {
                case "/api/voucher/receipt/add":
                    req.VoucherKind = VoucherKinds.Receipt;
                    break;
                case "/api/voucher/payment/add":
                    req.VoucherKind = VoucherKinds.Payment;
                    break;
                case "/api/voucher/entryvoucher/add":
                    req.VoucherKind = VoucherKinds.EntryVoucher;
                    break;
                default:
                    throw new NotImplementedException($"The route {HttpContext.Request.Path} is not implemented.");
            }
            return await new VoucherManager().AddNewVoucher(req);
        }
    }
    public class VoucherGetEP : Endpoint<VoucherGet, VoucherDTO>
    {
        public override void Configure()
        {
            Verbs(Http.POST);
            Routes("Voucher/Receipt/Get", "Voucher/Payment/Get","Voucher/EntryVoucher/Get");
            AllowAnonymous();
        }
        public override async Task<VoucherDTO> ExecuteAsync(VoucherGet req, CancellationToken ct)
        {
            // Exact, case-sensitive comparison of the full path, including its "/api" prefix.
            string path = HttpContext.Request.Path;
            switch (path)
            {
                case "/api/Voucher/Receipt/Get":
                    req.VoucherKind = VoucherKinds.Receipt;
                    break;
                case "/api/Voucher/Payment/Get":
                    req.VoucherKind = VoucherKinds.Payment;
                    break;
                case "/api/Voucher/EntryVoucher/Get":
                    req.VoucherKind = VoucherKinds.EntryVoucher;
                break;
                default:
                    throw new NotImplementedException($"The route {HttpContext.Request.Path} is not implemented.");
            }
            return await new VoucherManager().GetVoucherBy(req);
        }
    }
    public class VoucherEditEP : Endpoint<VoucherEdit, ResponseDTO>
    {
        public override void Configure()
        {
            Verbs(Http.POST);
            Routes("Voucher/Receipt/Edit", "Voucher/Payment/Edit", "Voucher/EntryVoucher/Edit");
            AllowAnonymous();
        }
        public override async Task<ResponseDTO> ExecuteAsync(VoucherEdit req, CancellationToken ct)
        {
            // Same exact-match rule as VoucherGetEP: "/api/voucher/receipt/edit" would not match
            // and would throw.
            string path=HttpContext.Request.Path;
            switch (path)
            {
                case "/api/Voucher/Receipt/Edit":
                    req.VoucherKind = VoucherKinds.Receipt;
                    break;
                case "/api/Voucher/Payment/Edit":
                    req.VoucherKind = VoucherKinds.Payment;
                    break;
                case "/api/Voucher/EntryVoucher/Edit":
                    req.VoucherKind = VoucherKinds.EntryVoucher;
                    break;
                default:
                        throw new NotImplementedException($"The route {HttpContext.Request.Path} is not implemented.");
            }
            return await new VoucherManager().EditVoucherBy(req);
        }
    }

    public class VoucherDeleteEP : Endpoint<VoucherGet, ResponseDTO>
    {
        public override void Configure()
        {
            Verbs(Http.POST);
            Routes("Voucher/Receipt/Delete", "Voucher/Payment/Delete", "Voucher/EntryVoucher/Delete");
            AllowAnonymous();
        }
        public override async Task<ResponseDTO> ExecuteAsync(VoucherGet req, CancellationToken ct)
        {
            // Delete takes the VoucherGet shape, and its VoucherKind comes from the route rather
            // than the body.
            string path = HttpContext.Request.Path;
            switch (path)
            {
                case "/api/Voucher/Receipt/Delete":
                    req.VoucherKind = VoucherKinds.Receipt;
                    break;
                case "/api/Voucher/Payment/Delete":
                    req.VoucherKind = VoucherKinds.Payment;
                    break;
                case "/api/Voucher/EntryVoucher/Delete":
                    req.VoucherKind = VoucherKinds.EntryVoucher;
                    break;
                default:
                    throw new NotImplementedException($"The route {HttpContext.Request.Path} is not implemented.");
            }
            return await new VoucherManager().DeleteVoucherBy(req);
        }
    }
    public class VoucherSearchEP: Endpoint<VoucherSearch,PagedResultDTO>
    {
        public override void Configure()
        {
            Post("Voucher/Search");
            AllowAnonymous();
        }
        public override async Task<PagedResultDTO> ExecuteAsync(VoucherSearch req, CancellationToken ct)
        {
            // Unlike VoucherListByKindEP, no kind is derived from the route here; VoucherKind and
            // the other filters arrive as the client posted them.
            return await new VoucherManager().GetVoucherList(req);
        }
    }
    public class VoucherListByKindEP: Endpoint<VoucherListByKind, PagedResultDTO>
    {
        public override void Configure()
        {
            Verbs(Http.POST);
            Routes("Voucher/Receipt/List", "Voucher/Payment/List", "Voucher/EntryVoucher/List");
            AllowAnonymous();
        }
        public override async Task<PagedResultDTO> ExecuteAsync(VoucherListByKind req, CancellationToken ct)
        {
            string path = HttpContext.Request.Path;
            switch (path)
            {
                case "/api/Voucher/Receipt/List":
                    req.VoucherKind = VoucherKinds.Receipt;
                    break;
                case "/api/Voucher/Payment/List":
                    req.VoucherKind = VoucherKinds.Payment;
                    break;
                case "/api/Voucher/EntryVoucher/List":
                    req.VoucherKind = VoucherKinds.EntryVoucher;
                    break;
                default:
                    throw new NotImplementedException($"The route {HttpContext.Request.Path} is not implemented.");
            }
            // Copies the request into a VoucherSearch so that listing by kind reuses the same
            // GetVoucherList path as Voucher/Search. Only these six fields carry over, and
            // VoucherKind holds the route-derived value set just above.
            VoucherSearch search = new VoucherSearch
            {
                Text = req.Text,
                VoucherKind = req.VoucherKind,
                FromDate = req.FromDate,
                ToDate = req.ToDate,
                PageNumber = req.PageNumber,
                PageSize = req.PageSize
            };

            return await new VoucherManager().GetVoucherList(search);
        }
    }
}
