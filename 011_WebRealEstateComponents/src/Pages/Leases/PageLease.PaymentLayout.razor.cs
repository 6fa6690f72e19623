/*
 * Renders the payments section of the lease page as three form-layout groups, built directly with
 * RenderTreeBuilder: a summary with management buttons and read-only totals, a cash voucher grid
 * and a cheque voucher grid. BuildPaymentLayout passes each section builder as a RenderFragment to
 * AddFormGroup, which wraps it in a DxFormLayout and a DxFormLayoutGroup. Both grids are built by
 * AddVoucherGrid, which gives them the same row-click and customize-element handlers and stores
 * their component references in VoucherCashGrid and VoucherChequeGrid. Whether each button is
 * enabled depends on page state: Lease, ReceiveVoucherPermission and VoucherGridFocused.
 */
using System;
using System.Threading.Tasks;
using FDM;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DevExpress.Blazor;
using Data;
using Data.Localization;
using Data.VO.Online;
using Data.VO.RealEstate;
using WebCommon.Base;
using WebCommon.Services;
using WebCommon.Services.Page;
using WebControls.Controls;
using WebControls.Services;
using System.Text.Json;
using System.Xml.Serialization;

namespace WebRealEstate.Components.Pages.Leases
{
    public partial class PageLease : PageBase
    {
        #region payments

        /// <summary>
        /// The section builders have the RenderFragment signature, so they are passed as method
        /// groups and run only when the layout group renders its content.
        /// </summary>
        private void BuildPaymentLayout(RenderTreeBuilder builder)
        {
            AddFormGroup(builder, 0, Resources.PaymentTotalSummary, BuildPaymentSummary);
            AddFormGroup(builder, 1, Resources.Cash, BuildVoucherCashGrid);
            AddFormGroup(builder, 2, Resources.Cheque, BuildVoucherChequeGrid);
        }

        private static void AddFormGroup(RenderTreeBuilder builder, int sequence, string caption, RenderFragment content)
        {
            // The region gives each helper call its own sequence-number scope, so the numbers
            // inside can restart at 0 without clashing with the caller's numbers or with other
            // calls of the same helper.
            builder.OpenRegion(sequence);
            builder.OpenComponent<DxFormLayout>(0);
            builder.AddComponentParameter(1, "CssClass", "w-100");
            // The inner fragment keeps caption and content in its closure and runs in the
            // DxFormLayout's own render pass.
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(layout =>
            {
                layout.OpenComponent<DxFormLayoutGroup>(0);
                layout.AddComponentParameter(1, "Caption", caption);
                // A span of 12 makes the group fill the whole row at medium width.
                layout.AddComponentParameter(2, "ColSpanMd", 12);
                layout.AddAttribute(3, "ChildContent", content);
                layout.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private void BuildPaymentSummary(RenderTreeBuilder builder)
        {
            // The action buttons are rendered only in management mode, but the six totals below
            // are always rendered.
            if (IsManagement)
            {
                // Changes are allowed only for a lease that has been saved, meaning its Id is not
                // Guid.Empty.
                bool canChange = Lease != null && Lease.Id != Guid.Empty;
                // Edit and Delete also need a focused row in one of the voucher grids, so they
                // stay disabled until the user clicks a row.
                bool rowFocused = VoucherGridFocused != VoucherGridFocusedRow.None;

                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "buttons-group m-2 w-100 p-1");
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "d-flex flex-row flex-wrap");
                // A null permission object allows everything. If permissions exist and AllowAdd is
                // false, Add is disabled even for a saved lease.
                AddPaymentButton(builder, 4, ButtonRenderStyle.Primary, AddPayment, Resources.Add,
                    canChange && (ReceiveVoucherPermission == null || ReceiveVoucherPermission.AllowAdd),
                    "fa-solid fa-plus");
                AddPaymentButton(builder, 5, ButtonRenderStyle.Info, EditPayment, Resources.Edit,
                    canChange && (ReceiveVoucherPermission == null || ReceiveVoucherPermission.AllowEdit) && rowFocused,
                    "fa-solid fa-pen-to-square");
                AddPaymentButton(builder, 6, ButtonRenderStyle.Danger, DeletePayment, Resources.Delete,
                    canChange && (ReceiveVoucherPermission == null || ReceiveVoucherPermission.AllowDelete) && rowFocused,
                    "fa-regular fa-trash-can");
                builder.CloseElement();
                builder.CloseElement();
            }

            // Numbers 7 to 12 follow those used by the buttons, so each render call keeps a fixed
            // sequence number whether or not the management block was rendered.
            AddReadOnlyTextBox(builder, 7, Resources.PaymentCount, Lease.PaymentTotalCount);
            AddReadOnlyTextBox(builder, 8, Resources.PaymentTotal, Lease.PaymentTotal);
            AddReadOnlyTextBox(builder, 9, Resources.CashCount, Lease.PaymentCashCount);
            AddReadOnlyTextBox(builder, 10, Resources.CashTotal, Lease.CashTotal);
            AddReadOnlyTextBox(builder, 11, Resources.ChequeCount, Lease.PaymentChequeCount);
            AddReadOnlyTextBox(builder, 12, Resources.ChequeTotal, Lease.ChequeTotal);
        }

        private void AddPaymentButton(RenderTreeBuilder builder, int sequence, ButtonRenderStyle renderStyle, Func<Task> onClick, string text, bool enabled, string iconCssClass)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "me-2 mb-2");
            builder.OpenComponent<DxButton>(2);
            builder.AddComponentParameter(3, "RenderStyle", renderStyle);
            builder.AddComponentParameter(4, "RenderStyleMode", ButtonRenderStyleMode.Outline);
            // The page is passed as the receiver so that Blazor re-renders it after the async
            // handler finishes. The MouseEventArgs is dropped because the handlers take no
            // arguments.
            builder.AddComponentParameter(5, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddComponentParameter(6, "Text", text);
            builder.AddComponentParameter(7, "Enabled", enabled);
            builder.AddComponentParameter(8, "IconCssClass", iconCssClass);
            builder.AddComponentParameter(9, "CssClass", "w-100");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// T is inferred from the value, so the box is a WebDxTextBox of that type. ColSpanMd 6
        /// places two totals on each row.
        /// </summary>
        private static void AddReadOnlyTextBox<T>(RenderTreeBuilder builder, int sequence, string caption, T value)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<WebDxTextBox<T>>(0);
            builder.AddComponentParameter(1, "Caption", caption);
            builder.AddComponentParameter(2, "ColSpanMd", 6);
            builder.AddComponentParameter(3, "ReadOnly", true);
            builder.AddComponentParameter(4, "Value", value);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private void BuildVoucherCashGrid(RenderTreeBuilder builder)
        {
            // A null id means no id parameter is added to the cash grid. The cheque grid passes a
            // non-null string, so its id parameter is always set.
            AddVoucherGrid(builder, Lease.VoucherCashList, null, columns =>
            {
                // Formatted columns get a display format string from WebHelper. Columns without
                // one use the grid's default formatting.
                AddGridColumn(columns, 0, "Code", Resources.Code, WebHelper.FormatNumber);
                AddGridColumn(columns, 1, "LocalTotal", Resources.Total, WebHelper.FractionDigitHideZeroShowNegative);
                AddGridColumn(columns, 2, "VoucherDate", Resources.VoucherDate, WebHelper.FormatDate);
                AddGridColumn(columns, 3, "IsPost", Resources.IsPost);
                AddGridColumn(columns, 4, "Currency.Name", Resources.Currency);
                AddGridColumn(columns, 5, "BookNumber", Resources.BookNumber);
                AddGridColumn(columns, 6, "Note", Resources.Note);
                AddGridColumn(columns, 7, "VoucherKindDescription", Resources.MovementType);
            }, grid => VoucherCashGrid = grid);
        }

        private void BuildVoucherChequeGrid(RenderTreeBuilder builder)
        {
            // Dotted field names such as VoucherMain.Code point the columns at properties of
            // related objects of each cheque row.
            AddVoucherGrid(builder, Lease.VoucherChequeList, "", columns =>
            {
                AddGridColumn(columns, 0, "LocalAmount", Resources.Amount, WebHelper.FractionDigitHideZeroShowNegative);
                AddGridColumn(columns, 1, "AmountPaid", Resources.AmountPaid, WebHelper.FractionDigitHideZeroShowNegative);
                AddGridColumn(columns, 2, "AmountLeft", Resources.AmountLeft, WebHelper.FractionDigitHideZeroShowNegative);
                AddGridColumn(columns, 3, "ChequeNumber", Resources.ChequeNumber);
                AddGridColumn(columns, 4, "Bank.Name", Resources.BankName);
                AddGridColumn(columns, 5, "VoucherMain.VoucherDate", Resources.VoucherDate, WebHelper.FormatDate);
                AddGridColumn(columns, 6, "ChequeDate", Resources.DueDate, WebHelper.FormatDate);
                AddGridColumn(columns, 7, "ChequeStatusDescription", Resources.Status);
                AddGridColumn(columns, 8, "Name", Resources.PayerName);
                AddGridColumn(columns, 9, "VoucherMain.OppositeAccount.Name", Resources.OppositeAccount);
                AddGridColumn(columns, 10, "VoucherMain.Code", Resources.VoucherCode);
                AddGridColumn(columns, 11, "VoucherMain.Currency.Name", Resources.Currency);
                AddGridColumn(columns, 12, "Note", Resources.Note);
                AddGridColumn(columns, 13, "LastVoucherDate", Resources.LastCollection, WebHelper.FormatDate);
            }, grid => VoucherChequeGrid = grid);
        }

        /// <summary>
        /// The data is typed as object and passed to DxGrid unchanged. captureGrid decides which
        /// page field receives the grid reference.
        /// </summary>
        private void AddVoucherGrid(RenderTreeBuilder builder, object data, string id, RenderFragment columns, Action<IGrid> captureGrid)
        {
            builder.OpenComponent<DxGrid>(0);
            builder.AddComponentParameter(1, "Data", data);
            if (id != null)
                builder.AddComponentParameter(2, "id", id);
            // Row focus must be enabled because the focused row drives VoucherGridFocused, which
            // the Edit and Delete buttons depend on.
            builder.AddComponentParameter(3, "FocusedRowEnabled", true);
            builder.AddComponentParameter(4, "ColumnResizeMode", GridColumnResizeMode.ColumnsContainer);
            builder.AddComponentParameter(5, "TextWrapEnabled", false);
            // Virtual scrolling renders only the rows that are visible, which keeps long voucher
            // lists cheap to render.
            builder.AddComponentParameter(6, "VirtualScrollingEnabled", true);
            builder.AddComponentParameter(7, "HighlightRowOnHover", true);
            // Both grids share the same click and customize handlers, so changing one handler
            // changes the behaviour of both grids.
            builder.AddComponentParameter(8, "RowClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, VoucherGrid_RowClick));
            builder.AddComponentParameter(9, "CustomizeElement", new Action<GridCustomizeElementEventArgs>(VoucherGrid_CustomizeElement));
            builder.AddAttribute(10, "Columns", columns);
            // Blazor fills the reference after the grid has rendered, so VoucherCashGrid and
            // VoucherChequeGrid are not set until the first render is done. The value is cast to
            // IGrid before it is stored.
            builder.AddComponentReferenceCapture(11, value => captureGrid((IGrid)value));
            builder.CloseComponent();
        }

        private static void AddGridColumn(RenderTreeBuilder builder, int sequence, string fieldName, string caption, string displayFormat = null)
        {
            // The region again lets every column use local numbers 0 to 3, while the caller's
            // sequence gives each column a stable identity.
            builder.OpenRegion(sequence);
            builder.OpenComponent<DxGridDataColumn>(0);
            builder.AddComponentParameter(1, "FieldName", fieldName);
            builder.AddComponentParameter(2, "Caption", caption);
            // DisplayFormat is set only when a format is given, so a null format keeps the
            // column's default display.
            if (displayFormat != null)
                builder.AddComponentParameter(3, "DisplayFormat", displayFormat);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        #endregion
    }
}
