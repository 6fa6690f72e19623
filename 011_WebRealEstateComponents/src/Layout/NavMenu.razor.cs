/*
 * Renders the sidebar as a vertical DxMenu with four items, each linking to a fixed route with its
 * own icon class. The first two item texts come from Resources, while the last two are fixed
 * strings.
 */
using Data.Localization;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Generic;

namespace WebRealEstate.Components.Layout;

public class NavMenu : ComponentBase
{
    /// <summary>
    /// Sequence numbers run on from the outer builder into the Items fragment. Each item takes five
    /// consecutive numbers.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", "sidebar");
        builder.OpenComponent<DxMenu>(2);
        builder.AddComponentParameter(3, "Orientation", Orientation.Vertical);
        builder.AddComponentParameter(4, "CssClass", "menu");
        builder.AddComponentParameter(5, "Items", (RenderFragment)(items =>
        {
            items.OpenComponent<DxMenuItem>(6);
            // The root route is the same one that the layout's Back to Home link targets.
            items.AddComponentParameter(7, "NavigateUrl", "/");
            items.AddComponentParameter(8, "Text", Resources.HomePage);
            items.AddComponentParameter(9, "CssClass", "menu-item");
            items.AddComponentParameter(10, "IconCssClass", "icon home-icon");
            items.CloseComponent();

            items.OpenComponent<DxMenuItem>(11);
            items.AddComponentParameter(12, "NavigateUrl", "/leaseList");
            items.AddComponentParameter(13, "Text", Resources.Leases);
            items.AddComponentParameter(14, "CssClass", "menu-item");
            items.AddComponentParameter(15, "IconCssClass", "icon counter-icon");
            items.CloseComponent();

            // This item and the next use literal text instead of Resources, so their labels stay
            // the same when the culture switch in the layout footer changes the language. They
            // also use fa-solid icon classes rather than the icon classes the first two items use.
            items.OpenComponent<DxMenuItem>(16);
            items.AddComponentParameter(17, "NavigateUrl", "/ChequeList");
            items.AddComponentParameter(18, "Text", "Cheque List");
            items.AddComponentParameter(19, "CssClass", "menu-item");
            items.AddComponentParameter(20, "IconCssClass", "fa-solid fa-money-check-dollar");
            items.CloseComponent();

            items.OpenComponent<DxMenuItem>(21);
            items.AddComponentParameter(22, "NavigateUrl", "/MaintenanceRequestList");
            items.AddComponentParameter(23, "Text", "MaintenanceRequest");
            items.AddComponentParameter(24, "CssClass", "menu-item");
            items.AddComponentParameter(25, "IconCssClass", "fa-solid fa-screwdriver-wrench");
            items.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }
}
