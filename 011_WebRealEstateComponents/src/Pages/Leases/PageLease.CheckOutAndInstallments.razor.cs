/*
 * Builds the lease page's check-out, conditions and installments sections as render-tree code, and
 * recalculates the daily rental fee when a new rental value arrives. Every render method writes
 * into a builder handed in by the caller. Each one opens a component, sets its parameters and
 * closes it, reading the shared Lease field at render time. Editable inputs write straight back
 * into Lease through change callbacks or named handlers, and the shared IsCheckOut flag disables
 * them once check-out is done. The same Lease instance is what _fdm recalculates.
 */
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Data.VO.Commons;
using Data.Localization;

namespace WebRealEstate.Components.Pages.Leases {
    public partial class PageLease : WebCommon.Base.PageBase {
        /// <summary>
        /// Stores the incoming rental value on Lease before asking _fdm to calculate, so the
        /// calculation sees the new value. Any exception is shown to the user with the caption
        /// "Error" instead of being rethrown. In that case RentalValue may already hold the new
        /// value while the derived fee fields are not updated.
        /// </summary>
        private async Task CalculateDailyRentalFeeCompletedAsync(decimal rentalValue) {
            try {
                Lease.RentalValue = rentalValue;
                // Lease is passed by ref, so the calculation can replace the page's Lease
                // reference itself, not only change its properties.
                _fdm.CalculateDailyRentalFee(ref Lease);
                // Awaited after the calculation so it works from the Lease that _fdm has just
                // updated or replaced.
                await GetRealOnlyValues();
            }
            catch (Exception ex) {
                ShowException(ex, "Error");
            }
        }

        #region Check out
        /// <summary>
        /// Renders one DxFormLayout holding, in order, groups for check-out details, insurance,
        /// property tax and management tax. An entry-voucher group follows only when a check-out
        /// voucher exists.
        /// </summary>
        private void RenderCheckOut(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder3) {
            // The integer passed with each Open/Add call is the render-tree sequence number Blazor
            // uses to match frames between renders. Keep each one fixed to its position and unique
            // within the method when adding or moving fields.
            __builder3.OpenComponent<DxFormLayout>(873);
            __builder3.AddComponentParameter(874, "CssClass", "w-100");
            // Child content is a lambda that the layout invokes when it renders its body, so the
            // values it reads come from Lease at that moment.
            __builder3.AddAttribute(875, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                __builder4.OpenComponent<DxFormLayoutGroup>(876);
                __builder4.AddComponentParameter(877, "Caption", Resources.CheckOutDetails);
                __builder4.AddComponentParameter(878, "ColSpanMd", 12);
                __builder4.AddAttribute(879, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                    // The date editor is typed on a nullable DateTime, so a lease without a
                    // check-out date shows an empty field.
                    __builder5.OpenComponent<WebControls.Controls.WebDxDateEdit<System.Nullable<System.DateTime>>>(880);
                    __builder5.AddComponentParameter(881, "LabelText", Resources.CheckOutDate);
                    __builder5.AddComponentParameter(882, "Date", Lease.CheckOutDate);
                    // Date changes go through CheckOutDate_DateChanged rather than a direct
                    // assignment to Lease.CheckOutDate.
                    __builder5.AddComponentParameter(883, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, CheckOutDate_DateChanged));
                    // Once IsCheckOut is true the date is locked; the same !IsCheckOut rule gates
                    // every editable field in this method.
                    __builder5.AddComponentParameter(884, "Enabled", !IsCheckOut);
                    __builder5.AddComponentParameter(885, "ColSpanMd", 6);
                    __builder5.CloseComponent();
                    __builder5.AddMarkupContent(886, "\r\n                ");
                    // Each tuple passed to AddEditor pairs a sequence number with a parameter name
                    // and value for the editor component. The daily fee, day count and rental
                    // total fields are ReadOnly and have no change callback, so they only display
                    // values held on Lease.
                    AddEditor<WebControls.Controls.WebDxTextBox<decimal>>(__builder5, 887, (888, "LabelText", Resources.DailyRentalFee), (889, "Value", Lease.DailyRentalFee), (890, "ColSpanMd", 6), (891, "ReadOnly", true));
                    __builder5.AddMarkupContent(892, "\r\n\r\n                ");
                    AddEditor<WebControls.Controls.WebDxTextBox<int>>(__builder5, 893, (894, "LabelText", Resources.DaysNumber), (895, "Value", Lease.DaysNumberActual), (896, "ColSpanMd", 6), (897, "ReadOnly", true));
                    __builder5.AddMarkupContent(898, "\r\n                ");
                    AddEditor<WebControls.Controls.WebDxTextBox<decimal>>(__builder5, 899, (900, "LabelText", Resources.RentalTotal), (901, "Value", Lease.ActualTotalRental), (902, "ColSpanMd", 6), (903, "ReadOnly", true));
                    __builder5.AddMarkupContent(904, "\r\n\r\n                ");
                    // The change callback assigns the typed discount straight to Lease.Discount.
                    // Nothing is recalculated here, so read-only totals such as SubTotal keep
                    // their current values until something else updates Lease.
                    AddEditor<WebControls.Controls.WebDxTextBox<decimal>>(__builder5, 905, (906, "LabelText", Resources.Discount), (907, "Enabled", !IsCheckOut), (908, "ColSpanMd", 6), (909, "Value", Lease.Discount), (910, "ValueChanged", EventCallback.Factory.Create<decimal>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Lease.Discount = __value, Lease.Discount))));
                    __builder5.AddMarkupContent(911, "\r\n                ");
                    AddEditor<WebControls.Controls.WebDxTextBox<decimal>>(__builder5, 912, (913, "LabelText", Resources.OtherCharge), (914, "Enabled", !IsCheckOut), (915, "ColSpanMd", 6), (916, "Value", Lease.CheckOutChargeDays), (917, "ValueChanged", EventCallback.Factory.Create<decimal>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Lease.CheckOutChargeDays = __value, Lease.CheckOutChargeDays))));
                    __builder5.AddMarkupContent(918, "\r\n\r\n                ");
                    AddEditor<WebControls.Controls.WebDxTextBox<decimal>>(__builder5, 919, (920, "LabelText", Resources.ChargeDays), (921, "Enabled", !IsCheckOut), (922, "ColSpanMd", 6), (923, "Value", Lease.CheckOutChargeDays), (924, "ValueChanged", EventCallback.Factory.Create<decimal>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Lease.CheckOutChargeDays = __value, Lease.CheckOutChargeDays))));
                    __builder5.AddMarkupContent(925, "\r\n\r\n                ");
                    // SubTotal is display-only, like the other computed amounts.
                    AddEditor<WebControls.Controls.WebDxTextBox<decimal>>(__builder5, 926, (927, "LabelText", Resources.SubTotal), (928, "Value", Lease.SubTotal), (929, "ColSpanMd", 6), (930, "ReadOnly", true));
                    __builder5.AddMarkupContent(931, "\r\n                ");
                    __builder5.OpenComponent<WebControls.Controls.WebDxCheckBox>(932);
                    __builder5.AddComponentParameter(933, "LabelText", Resources.IsTaxRefund);
                    __builder5.AddComponentParameter(934, "Checked", Lease.IsTaxRefund);
                    // Toggling tax refund is routed to cbIsTaxRefund_CheckedChanged rather than
                    // assigned directly, unlike the decimal fields.
                    __builder5.AddComponentParameter(935, "CheckedChanged", EventCallback.Factory.Create<bool>(this, cbIsTaxRefund_CheckedChanged));
                    __builder5.AddComponentParameter(936, "Enabled", !IsCheckOut);
                    __builder5.AddComponentParameter(937, "ColSpanMd", 6);
                    __builder5.CloseComponent();
                    __builder5.AddMarkupContent(938, "\r\n\r\n                ");
                    // The field labelled as the lease total shows Lease.RentalValue, the same
                    // value that CalculateDailyRentalFeeCompletedAsync stores.
                    AddEditor<WebControls.Controls.WebDxTextBox<decimal>>(__builder5, 939, (940, "LabelText", Resources.LeaseTotal), (941, "Value", Lease.RentalValue), (942, "ColSpanMd", 6), (943, "ReadOnly", true));
                    __builder5.AddMarkupContent(944, "\r\n                ");
                    // Both balance fields are read-only views of values computed on Lease.
                    AddEditor<WebControls.Controls.WebDxTextBox<decimal>>(__builder5, 945, (946, "LabelText", Resources.Balance), (947, "Value", Lease.BalanceCheckOut), (948, "ColSpanMd", 6), (949, "ReadOnly", true));
                    __builder5.AddMarkupContent(950, "\r\n                ");
                    AddEditor<WebControls.Controls.WebDxTextBox<decimal>>(__builder5, 951, (952, "LabelText", Resources.BalanceNet), (953, "Value", Lease.BalanceCheckOutNet), (954, "ColSpanMd", 6), (955, "ReadOnly", true));
                    __builder5.AddMarkupContent(956, "\r\n\r\n                ");
                    __builder5.OpenComponent<WebControls.Controls.WebDxMemo>(957);
                    __builder5.AddComponentParameter(958, "LabelText", Resources.Note);
                    __builder5.AddComponentParameter(959, "Text", Lease?.CheckOutNote);
                    // Each text change assigns the memo's content directly to Lease.CheckOutNote.
                    __builder5.AddComponentParameter(1039, "TextChanged", EventCallback.Factory.Create<string>(this, (string __value) => Lease.CheckOutNote = __value));
                    __builder5.AddComponentParameter(960, "Enabled", !IsCheckOut);
                    __builder5.AddComponentParameter(961, "ColSpanMd", 12);
                    __builder5.CloseComponent();
                }));
                __builder4.CloseComponent();
                __builder4.AddMarkupContent(962, "\r\n            ");
                // This group holds the insurance amount and its returned flag.
                __builder4.OpenComponent<DxFormLayoutGroup>(963);
                __builder4.AddComponentParameter(964, "Caption", Resources.Insurance);
                __builder4.AddComponentParameter(965, "ColSpanMd", 12);
                __builder4.AddAttribute(966, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                    // The amount is editable only while the lease is not checked out and insurance
                    // is not yet marked as returned. For example, with IsCheckOut false and
                    // IsInsuranceReturn true, Enabled is false, so the amount is frozen after it
                    // is flagged.
                    AddEditor<WebControls.Controls.WebDxTextBox<decimal>>(__builder5, 967, (968, "LabelText", Resources.InsuranceReturn), (969, "Enabled", !IsCheckOut && !Lease.IsInsuranceReturn), (970, "ColSpanMd", 6), (971, "Value", Lease.InsuranceReturn), (972, "ValueChanged", EventCallback.Factory.Create<decimal>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Lease.InsuranceReturn = __value, Lease.InsuranceReturn))));
                    __builder5.AddMarkupContent(973, "\r\n                ");
                    __builder5.OpenComponent<WebControls.Controls.WebDxCheckBox>(974);
                    __builder5.AddComponentParameter(975, "LabelText", Resources.IsInsuranceReturn);
                    __builder5.AddComponentParameter(976, "Checked", Lease.IsInsuranceReturn);
                    // The returned flag changes through cbIsInsuranceReturn_CheckedChanged, and
                    // that flag in turn decides whether the amount above stays editable.
                    __builder5.AddComponentParameter(977, "CheckedChanged", EventCallback.Factory.Create<bool>(this, cbIsInsuranceReturn_CheckedChanged));
                    __builder5.AddComponentParameter(978, "Enabled", !IsCheckOut);
                    __builder5.AddComponentParameter(979, "ColSpanMd", 6);
                    __builder5.CloseComponent();
                }));
                __builder4.CloseComponent();
                __builder4.AddMarkupContent(980, "\r\n            ");
                __builder4.OpenComponent<DxFormLayoutGroup>(981);
                __builder4.AddComponentParameter(982, "Caption", Resources.PropertyTaxInformation);
                // The property and management tax groups each span 6 of the 12 medium columns, so
                // they can sit side by side.
                __builder4.AddComponentParameter(983, "ColSpanMd", 6);
                __builder4.AddAttribute(984, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                    // Shows the tax name and percentage joined by a comma, for example a tax named
                    // "VAT" at 15 gives "VAT, 15". When no PropertyTax is set it shows an empty
                    // string.
                    AddEditor<WebControls.Controls.WebDxTextBox<string>>(__builder5, 985, (986, "LabelText", Resources.Tax), (987, "Value", Lease.PropertyTax != null ? $"{Lease.PropertyTax.Name}, {Lease.PropertyTaxPercentage}" : ""), (988, "ColSpanMd", 12), (989, "ReadOnly", true));
                    __builder5.AddMarkupContent(990, "\r\n                ");
                    AddEditor<WebControls.Controls.WebDxTextBox<decimal>>(__builder5, 991, (992, "LabelText", Resources.TaxRefund), (993, "Value", Lease.PropertyTaxRefund), (994, "ColSpanMd", 12), (995, "ReadOnly", true));
                }));
                __builder4.CloseComponent();
                __builder4.AddMarkupContent(996, "\r\n\r\n            ");
                __builder4.OpenComponent<DxFormLayoutGroup>(997);
                __builder4.AddComponentParameter(998, "Caption", Resources.ManagementTaxInformation);
                __builder4.AddComponentParameter(999, "ColSpanMd", 6);
                __builder4.AddAttribute(1000, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                    // Same display rule as the property tax field, using ManagementTax and its
                    // percentage.
                    AddEditor<WebControls.Controls.WebDxTextBox<string>>(__builder5, 1001, (1002, "LabelText", Resources.Tax), (1003, "Value", Lease.ManagementTax != null ? $"{Lease.ManagementTax.Name}, {Lease.ManagementTaxPercentage}" : ""), (1004, "ColSpanMd", 12), (1005, "ReadOnly", true));
                    __builder5.AddMarkupContent(1006, "\r\n                ");
                    AddEditor<WebControls.Controls.WebDxTextBox<decimal>>(__builder5, 1007, (1008, "LabelText", Resources.TaxRefund), (1009, "Value", Lease.ManagementTaxRefund), (1010, "ColSpanMd", 12), (1011, "ReadOnly", true));
                }));
                __builder4.CloseComponent();
                // The voucher group is emitted only when a check-out voucher is attached. The Code
                // and VoucherDate reads inside it depend on this check, because they do not test
                // for null themselves.
                if (Lease.EntryVoucherCheckOut != null) {
                    __builder4.OpenComponent<DxFormLayoutGroup>(1012);
                    __builder4.AddComponentParameter(1013, "Caption", Resources.EntryVoucher);
                    __builder4.AddComponentParameter(1014, "ColSpanMd", 12);
                    __builder4.AddAttribute(1015, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                        AddEditor<WebControls.Controls.WebDxTextBox<int>>(__builder5, 1016, (1017, "LabelText", Resources.CheckOut), (1018, "Value", Lease.EntryVoucherCheckOut.Code), (1019, "ColSpanMd", 6), (1020, "ReadOnly", true));
                        __builder5.AddMarkupContent(1021, "\r\n                    ");
                        // The voucher date is formatted with ToShortDateString, which follows the
                        // current culture, and is shown in a string editor.
                        AddEditor<WebControls.Controls.WebDxTextBox<string>>(__builder5, 1022, (1023, "LabelText", Resources.VoucherDate), (1024, "Value", Lease.EntryVoucherCheckOut.VoucherDate.ToShortDateString()), (1025, "ColSpanMd", 6), (1026, "ReadOnly", true));
                        __builder5.AddMarkupContent(1027, "\r\n\r\n                    ");
                        __builder5.OpenComponent<DxFormLayoutItem>(1028);
                        __builder5.AddComponentParameter(1029, "ColSpanMd", 12);
                        __builder5.AddComponentParameter(1030, "Caption", " ");
                        // The layout item's content is a RenderFragment taking a context object,
                        // which this fragment does not use.
                        __builder5.AddAttribute(1031, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<System.Object>)((context) => (__builder6) => {
                            __builder6.OpenComponent<DxButton>(1032);
                            __builder6.AddComponentParameter(1033, "RenderStyle", DevExpress.Blazor.ButtonRenderStyle.Info);
                            __builder6.AddComponentParameter(1034, "RenderStyleMode", ButtonRenderStyleMode.Outline);
                            __builder6.AddComponentParameter(1035, "IconCssClass", "fa-jelly fa-solid fa-eye");
                            __builder6.AddComponentParameter(1036, "Text", Resources.View);
                            // View is enabled only for a saved lease (non-empty Id) whose status
                            // is Running.
                            __builder6.AddComponentParameter(1037, "Enabled", Lease != null && Lease.Id != Guid.Empty && Lease.Status == Data.VO.RealEstate.LeaseVO.Statuses.Running);
                            // Clicking the button calls ShowVoucherDetails, and only while the
                            // Enabled rule above holds.
                            __builder6.AddComponentParameter(1038, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, ShowVoucherDetails));
                            __builder6.CloseComponent();
                        }));
                        __builder5.CloseComponent();
                    }));
                    __builder4.CloseComponent();
                }
            }));
            __builder3.CloseComponent();
        }
        #endregion

        #region Conditions
        /// <summary>
        /// Hands Lease.Conditions to the reusable condition component. When that component reports
        /// a changed list, the callback replaces Lease.Conditions with the list it receives.
        /// </summary>
        private void RenderConditions(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder3) {
            __builder3.OpenComponent<WebCommon.Components.Reusable.WebCondition>(1044);
            __builder3.AddComponentParameter(1045, "ConditionList", Lease.Conditions);
            __builder3.AddComponentParameter(1046, "ConditionListChanged", EventCallback.Factory.Create<IList<ConditionVO>>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Lease.Conditions = __value, Lease.Conditions)));
            __builder3.CloseComponent();
        }
        #endregion

        #region Installments
        /// <summary>
        /// Passes the whole Lease as Entity together with its installment list. A reported change
        /// replaces Lease.InstallmentList with the new list, so later reads of Lease see the
        /// component's edits.
        /// </summary>
        private void RenderInstallments(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder3) {
            __builder3.OpenComponent<WebCommon.Components.Reusable.WebInstallment>(1052);
            __builder3.AddComponentParameter(1053, "Entity", Lease);
            __builder3.AddComponentParameter(1054, "InstallmentList", Lease.InstallmentList);
            __builder3.AddComponentParameter(1055, "InstallmentListChanged", EventCallback.Factory.Create<IList<InstallmentVO>>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Lease.InstallmentList = __value, Lease.InstallmentList)));
            __builder3.CloseComponent();
        }
        #endregion
    }
}
