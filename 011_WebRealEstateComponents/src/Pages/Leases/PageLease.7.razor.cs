using Data;
using Data.Entities.RealEstate;
using Data.Localization;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.ItemFeatures;
using Data.VO.Online.WebMenuVO;
using Data.VO.RealEstate;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using WebCommon.Base;
using WebCommon.Controllers.Commons;
using WebCommon.Effects;
using WebCommon.Hubs.OnlineWindow;
using WebCommon.Services.Page;
using WebCommon.Services.Popup;
using WebControls.Controls;

namespace WebRealEstate.Components.Pages.Leases
{
    [PageInfo(PageRoutes.RealEstateLease)]
    [Route("/RealEstate/Leases/Lease/{Id}")]
    public partial class PageLease : PageBase
    {
        private LeaseVO Lease = null;
        public bool Enabled { get; set; } = false;
        /// <summary>
        /// Once CheckoutDate is set, the markup disables the lease-type picker, account pickers and
        /// note; a null Lease counts as not checked out.
        /// </summary>
        private bool IsCheckOut => Lease?.CheckoutDate != null;
    }
}
