using Data.DAO.Accounts;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.RealEstate;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.JSInterop;
using WebControls.Base;
using static Data.VO.Online.WebMenuVO;

namespace WebControls.Extinctions
{
    public static class NavigationManagerExtinctions
    {
        /// <summary>Whether a page edits what the search kind selects (the page route the kind's name is or
        /// starts with); with <paramref name="add"/>, that page opens in a new tab, on the item or a new one.</summary>
        public static async Task<bool> SelectionNavigateTo(IJSRuntime js, SearchKinds searchKind, Guid? id = null, bool add = false)
        {
            var route = Enum.GetValues<PageRoutes>().Where(r => searchKind.ToString().StartsWith(r.ToString(), StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(r => r.ToString().Length).Cast<PageRoutes?>().FirstOrDefault();
            if (route == null) return false;
            if (add)
                await js.InvokeVoidAsync("window.open", id == null ? RouteManager.GetRouteNew(route.Value) : RouteManager.GetRoute(route.Value, id.Value), "_blank");
            return true;
        }

        /// <summary>Opens the voucher page on the voucher (voucherId) or on a new voucher of the voucher property,
        /// the kind's default property when none is given. A new voucher takes the customer or supplier, its
        /// account, the lease it is paid for, the cost center, the reference and the note from the query.</summary>
        public static async Task NavigateToVoucher(this NavigationManager navigation, VoucherVO.VoucherKinds voucherKind, Guid? voucherId = null,
            VoucherPropertiesVO voucherProperty = null, CustomerSupplierVO customerSupplier = null, AccountVO account = null,
            LeaseVO referenceVO = null, CostCenterVO costCenter = null, string reference = null, string note = null)
        {
            var propertyId = voucherProperty?.Id ?? await new VoucherPropertiesDAO().GetVoucherPropertyDefaultId(voucherKind);
            var route = voucherId == null ? RouteManager.GetRouteNew(PageRoutes.Voucher, propertyId) : RouteManager.GetRoute(PageRoutes.Voucher, voucherId.Value, propertyId);
            var query = new Dictionary<string, string>
            {
                ["qCS"] = customerSupplier?.Id.ToString(), ["qCSA"] = account?.Id.ToString(), ["qL"] = referenceVO?.Id.ToString(),
                ["qCC"] = costCenter?.Id.ToString(), ["qReference"] = reference, ["qNote"] = note
            };
            navigation.NavigateTo(QueryHelpers.AddQueryString(route, query.Where(q => q.Value != null)));
        }

        /// <summary>Reloads the current page from the server after the delay (milliseconds).</summary>
        public static async Task ReloadCurrentPageAfterDelay(this NavigationManager navigation, int delay)
        {
            await Task.Delay(delay);
            navigation.Refresh(forceReload: true);
        }
    }
}
