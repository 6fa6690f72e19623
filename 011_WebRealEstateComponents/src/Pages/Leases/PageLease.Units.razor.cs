/*
 * Renders the lease units section as a flex-wrap container holding one DevExpress grid of the
 * lease's units, with columns for the unit name and its building name. Every open and close call
 * on the builder must stay paired and nested in this order.
 */
using WebCommon.Base;
using WebCommon.Services.Page;
using Data.VO.Online;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Authorization;
using Data.VO.RealEstate;
using Data.Localization;

namespace WebRealEstate.Components.Pages.Leases {
    public partial class PageLease : WebCommon.Base.PageBase {
        /// <summary>
        /// Sequence numbers 200 to 219 are fixed literals that rise in source order, which Blazor's
        /// diffing relies on, so keep new ones unique and ascending.
        /// </summary>
        private void RenderLeaseUnits(RenderTreeBuilder builder) {
            builder.OpenElement(200, "div");
            builder.AddAttribute(201, "class", "d-flex flex-wrap w-100");

            builder.OpenElement(202, "div");
            builder.AddAttribute(203, "class", "w-auto mt-1 me-1 flex-grow-1");
            // With flex-grow and a 700px basis, the grid box fills any extra width and wraps onto
            // its own row when less than 700px remains.
            builder.AddAttribute(204, "style", "flex-basis: 700px");

            builder.OpenComponent<DxGrid>(205);
            // Reading Lease.LeaseUnits dereferences Lease, so Lease must be non-null whenever this
            // renders.
            builder.AddComponentParameter(206, nameof(DxGrid.Data), Lease.LeaseUnits);
            builder.AddComponentParameter(207, nameof(DxGrid.FocusedRowEnabled), true);
            builder.AddComponentParameter(208, nameof(DxGrid.ColumnResizeMode), GridColumnResizeMode.NextColumn);
            builder.AddComponentParameter(209, nameof(DxGrid.TextWrapEnabled), false);
            builder.AddComponentParameter(210, nameof(DxGrid.VirtualScrollingEnabled), true);
            builder.AddComponentParameter(211, nameof(DxGrid.HighlightRowOnHover), true);
            builder.AddAttribute(212, nameof(DxGrid.Columns), (RenderFragment)(columns => {
                columns.OpenComponent<DxGridDataColumn>(213);
                // Dotted paths read nested properties of each row, here Unit then Name.
                columns.AddComponentParameter(214, nameof(DxGridDataColumn.FieldName), "Unit.Name");
                columns.AddComponentParameter(215, nameof(DxGridDataColumn.Caption), Resources.Name);
                columns.CloseComponent();

                columns.OpenComponent<DxGridDataColumn>(217);
                columns.AddComponentParameter(218, nameof(DxGridDataColumn.FieldName), "Unit.RealEstate.Name");
                columns.AddComponentParameter(219, nameof(DxGridDataColumn.Caption), Resources.BuildingName);
                columns.CloseComponent();
            }));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
