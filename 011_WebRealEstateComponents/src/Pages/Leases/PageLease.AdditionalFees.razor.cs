/*
 * Builds, through hand-written render-tree calls, a DevExpress grid of the lease's additional fees
 * with six data columns, and clears the voucher grid's focused-row state when a tab is clicked.
 * RenderLeaseAdditionalFees opens the grid, sets its display options, and hands each column to
 * AddDataColumn.
 */
using Data.Localization;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace WebRealEstate.Components.Pages.Leases
{
    public partial class PageLease
    {
        private void RenderLeaseAdditionalFees(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DxGrid>(443);
            builder.AddComponentParameter(444, "Data", Lease.LeaseAdditionalFees);
            builder.AddComponentParameter(445, "FocusedRowEnabled", false);
            builder.AddComponentParameter(446, "ColumnResizeMode", GridColumnResizeMode.NextColumn);
            builder.AddComponentParameter(447, "TextWrapEnabled", false);
            builder.AddComponentParameter(448, "VirtualScrollingEnabled", true);
            builder.AddComponentParameter(449, "HighlightRowOnHover", true);
            // Each column uses three sequence numbers (component, FieldName, Caption), so starting
            // values step by four, e.g. 451–453 then 455, and never overlap.
            builder.AddAttribute(450, "Columns", (RenderFragment)(columns =>
            {
                AddDataColumn(columns, 451, "AdditionalFee.Code", Resources.Code);
                AddDataColumn(columns, 455, "AdditionalFee.Name", Resources.Name);
                // Dotted field names reach nested properties, here the fee's account name.
                AddDataColumn(columns, 459, "AdditionalFee.Account.Name", Resources.AccountName);
                AddDataColumn(columns, 463, "AdditionalFee.Item.Name", Resources.ItemName);
                AddDataColumn(columns, 467, "Amount", Resources.Amount);
                AddDataColumn(columns, 471, "Note", Resources.Note);
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Callers must pass the same sequence per column on every render so the diff matches
        /// components.
        /// </summary>
        private static void AddDataColumn(RenderTreeBuilder builder, int sequence, string fieldName, string caption)
        {
            builder.OpenComponent<DxGridDataColumn>(sequence);
            builder.AddComponentParameter(sequence + 1, "FieldName", fieldName);
            builder.AddComponentParameter(sequence + 2, "Caption", caption);
            builder.CloseComponent();
        }

        private void OnTabClick(TabClickEventArgs e)
        {
            VoucherGridFocused = VoucherGridFocusedRow.None;
        }
    }
}
