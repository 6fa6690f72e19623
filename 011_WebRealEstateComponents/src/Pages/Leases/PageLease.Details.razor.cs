/*
 * Renders the lease details form by writing Blazor render-tree frames directly, each with a fixed
 * sequence number. Every editor takes its shown value from the page's Lease when the form renders,
 * and reports edits in one of two ways. Some use a plain callback that assigns the typed value
 * back to the same Lease property. Others call a page handler such as LeaseDates_DateChanged,
 * cbRentalKind_ValueChanged, tbDaysNumber_ValueChanged, tbDailyRentalFee_ValueChanged or
 * CalculateDailyRentalFeeCompletedAsync, which decides what to store and what to recompute.
 * IsCheckOut is the shared flag that gates editing, and AddEditor is the helper this form and the
 * check-out form use to emit one editor with its parameters.
 */
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Data;
using Data.CommonMethods;
using Data.Localization;
using Data.VO;
using Data.VO.Commons;
using Data.VO.RealEstate;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Web;
using WebCommon.Services.Page;
using Data.VO.Accounts;
using WebCommon.Services;

namespace WebRealEstate.Components.Pages.Leases
{
    public partial class PageLease : WebCommon.Base.PageBase
    {
        /// <summary>
        /// Builds the lease form in four groups: lease details, fee and total figures, property tax
        /// and management tax. Every editable field takes !IsCheckOut as its enabled flag, so the
        /// form locks once the tenant has checked out. The figure fields get no change callback, so
        /// they only ever display values.
        /// </summary>
        private void RenderLeaseDetails(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder3)
        {
            // Blazor diffs the render tree by these sequence numbers and matches old and new nodes
            // by position. Each call site needs its own constant number, never shared with another
            // site or computed at run time.
            __builder3.OpenComponent<global::DevExpress.Blazor.DxFormLayout>(225);
            // The check-out form's layout gets the same CSS class, so the two forms size alike.
            __builder3.AddComponentParameter(226, "CssClass", "w-100");
            // The lambda is a RenderFragment, so it runs when DxFormLayout renders its content,
            // not here, and it reads Lease and IsCheckOut afresh on every render. Lease must be
            // non-null at that point, because the editors below dereference it without a null
            // check.
            __builder3.AddAttribute(227, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) =>
            {
                // The first group holds the lease's identity, dates, rental kind, day counts,
                // status and note.
                __builder4.OpenComponent<global::DevExpress.Blazor.DxFormLayoutGroup>(228);
                // TypeCheck only pins the argument's static type at compile time; at run time it
                // returns its input unchanged.
                __builder4.AddComponentParameter(229, "Caption", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(global::Data.Localization.Resources.LeaseInformation));
                // Widths use a 12-column grid: 12 fills a row and 6 takes half. The two tax groups
                // use 6 each so they sit side by side, and the boxes inside them use 12 of their
                // group's width.
                __builder4.AddComponentParameter(230, "ColSpanMd", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(12));
                // Frames added in this fragment become the group's items in the order they are
                // added, two to a row wherever ColSpanMd is 6.
                __builder4.AddAttribute(231, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) =>
                {
                    // This is a two-way binding: the inferred callback writes the typed value
                    // straight into Lease.Code. Number, note, insurance, other fee, management
                    // revenue and the tax percentages and amounts are bound the same way.
                    AddEditor<WebControls.Controls.WebDxTextBox<global::System.String>>(__builder5, 232, (233, "LabelText", global::Data.Localization.Resources.Code), (234, "Enabled", !IsCheckOut), (235, "ColSpanMd", 6), (236, "Value", Lease.Code), (237, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Lease.Code = __value, Lease.Code))));
                    // These markup strings are only whitespace between controls, but each still
                    // holds a sequence number. Removing one is fine as long as the remaining
                    // numbers stay unique.
                    __builder5.AddMarkupContent(238, "\r\n                ");
                    // The Int32 type argument makes the box parse and return whole numbers, and
                    // the callback stores them in Lease.Number as they arrive.
                    AddEditor<WebControls.Controls.WebDxTextBox<global::System.Int32>>(__builder5, 239, (240, "LabelText", global::Data.Localization.Resources.Number), (241, "Enabled", !IsCheckOut), (242, "ColSpanMd", 6), (243, "Value", Lease.Number), (244, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Int32>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Lease.Number = __value, Lease.Number))));
                    __builder5.AddMarkupContent(245, "\r\n\r\n                ");
                    // These date editors use a non-nullable DateTime, unlike the nullable
                    // check-out date, so the contract, start and end dates cannot be cleared to
                    // null through this form.
                    __builder5.OpenComponent<global::WebControls.Controls.WebDxDateEdit<global::System.DateTime>>(246);
                    __builder5.AddComponentParameter(247, "LabelText", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(global::Data.Localization.Resources.ContractDate));
                    // The shown date is read from Lease at render time, so a handler that changes
                    // ContractDate shows up here the next time the form renders.
                    __builder5.AddComponentParameter(248, "Date", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.DateTime>(Lease.ContractDate));
                    // The new date is stored on Lease before LeaseDates_DateChanged is awaited, so
                    // the handler sees the edited value. The contract, start and end dates and
                    // both time boxes all funnel into this one handler.
                    __builder5.AddComponentParameter(249, "DateChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<global::System.DateTime>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.DateTime>(this, async x => { Lease.ContractDate = x; await LeaseDates_DateChanged(); })));
                    // A checked-out lease disables the box but still shows its value.
                    __builder5.AddComponentParameter(250, "Enabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(!IsCheckOut));
                    __builder5.AddComponentParameter(251, "ColSpanMd", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(6));
                    __builder5.CloseComponent();
                    __builder5.AddMarkupContent(252, "\r\n                ");
                    // The type argument must match Lease.RentalKind and the handler's parameter,
                    // because the Value and ValueChanged parameters below are typed RentalKinds.
                    __builder5.OpenComponent<global::WebControls.Controls.WebDxComboBox<global::Data.VO.RealEstate.RentPriceVO.RentalKinds>>(253);
                    __builder5.AddComponentParameter(254, "LabelText", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(global::Data.Localization.Resources.RentalKind));
                    // The choices come from GetEnumClassList over RentalKinds. ValueFieldName
                    // "Value" names the item property whose value is compared with
                    // Lease.RentalKind.
                    __builder5.AddComponentParameter(255, "Data", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Collections.IEnumerable>(global::Data.CommonMethods.CommonMethod.GetEnumClassList<global::Data.VO.RealEstate.RentPriceVO.RentalKinds>()));
                    __builder5.AddComponentParameter(256, "ValueFieldName", "Value");
                    // Because the callback does not assign Lease.RentalKind, the value sent here
                    // on the next render is whatever cbRentalKind_ValueChanged has left in Lease.
                    __builder5.AddComponentParameter(257, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Data.VO.RealEstate.RentPriceVO.RentalKinds>(Lease.RentalKind));
                    // The selected rental kind is not written to Lease here. It goes only to
                    // cbRentalKind_ValueChanged.
                    __builder5.AddComponentParameter(258, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<global::Data.VO.RealEstate.RentPriceVO.RentalKinds>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Data.VO.RealEstate.RentPriceVO.RentalKinds>(this, cbRentalKind_ValueChanged)));
                    __builder5.AddComponentParameter(259, "Enabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(!IsCheckOut));
                    __builder5.AddComponentParameter(260, "ColSpanMd", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(6));
                    __builder5.CloseComponent();
                    __builder5.AddMarkupContent(261, "\r\n\r\n                ");
                    // The start date follows the contract date pattern: store first, then await
                    // the shared handler. LeaseDates_DateChanged therefore runs with the dates as
                    // they now stand.
                    __builder5.OpenComponent<global::WebControls.Controls.WebDxDateEdit<global::System.DateTime>>(262);
                    __builder5.AddComponentParameter(263, "LabelText", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(global::Data.Localization.Resources.StartDate));
                    __builder5.AddComponentParameter(264, "Date", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.DateTime>(Lease.StartDate));
                    // Lease.StartDate already holds the new value before LeaseDates_DateChanged
                    // starts, whatever that handler then does.
                    __builder5.AddComponentParameter(265, "DateChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<global::System.DateTime>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.DateTime>(this, async x => { Lease.StartDate = x; await LeaseDates_DateChanged(); })));
                    __builder5.AddComponentParameter(266, "Enabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(!IsCheckOut));
                    __builder5.AddComponentParameter(267, "ColSpanMd", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(6));
                    __builder5.CloseComponent();
                    __builder5.AddMarkupContent(268, "\r\n                ");
                    // The end date feeds the same handler as the start date, so
                    // LeaseDates_DateChanged runs once for each edit of either end, each time with
                    // both dates current.
                    __builder5.OpenComponent<global::WebControls.Controls.WebDxDateEdit<global::System.DateTime>>(269);
                    __builder5.AddComponentParameter(270, "LabelText", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(global::Data.Localization.Resources.EndDate));
                    __builder5.AddComponentParameter(271, "Date", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.DateTime>(Lease.EndDate));
                    // For example, picking a new end date stores it in Lease.EndDate and then runs
                    // the handler. The time out box reads the same Lease.EndDate, so it shows the
                    // new value whenever the form next renders.
                    __builder5.AddComponentParameter(272, "DateChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<global::System.DateTime>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.DateTime>(this, async x => { Lease.EndDate = x; await LeaseDates_DateChanged(); })));
                    __builder5.AddComponentParameter(273, "Enabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(!IsCheckOut));
                    __builder5.AddComponentParameter(274, "ColSpanMd", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(6));
                    __builder5.CloseComponent();
                    __builder5.AddMarkupContent(275, "\r\n\r\n                ");
                    // The time in box keeps the same two-way shape as the start date box, with its
                    // own sequence numbers.
                    __builder5.OpenComponent<global::WebControls.Controls.WebDxDateEdit<global::System.DateTime>>(276);
                    __builder5.AddComponentParameter(277, "LabelText", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(global::Data.Localization.Resources.TimeIn));
                    // This time box binds to Lease.StartDate, the same value the start date box
                    // above edits, shown with a short-time mask. Date and time are one DateTime,
                    // so editing either replaces the whole value and runs the same
                    // LeaseDates_DateChanged step.
                    __builder5.AddComponentParameter(278, "Date", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.DateTime>(Lease.StartDate));
                    // This callback is the same as the start date's, so an edit from either box
                    // takes the same path. Lease.StartDate ends up holding the last value picked
                    // in either one.
                    __builder5.AddComponentParameter(279, "DateChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<global::System.DateTime>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.DateTime>(this, async x => { Lease.StartDate = x; await LeaseDates_DateChanged(); })));
                    __builder5.AddComponentParameter(280, "Enabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(!IsCheckOut));
                    __builder5.AddComponentParameter(281, "ColSpanMd", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(6));
                    // ShortTime limits what the box shows and edits to hours and minutes, which is
                    // what sets it apart from the start date box bound to the same value.
                    __builder5.AddComponentParameter(282, "Mask", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(DevExpress.Blazor.DateTimeMask.ShortTime));
                    __builder5.CloseComponent();
                    __builder5.AddMarkupContent(283, "\r\n                ");
                    __builder5.OpenComponent<global::WebControls.Controls.WebDxDateEdit<global::System.DateTime>>(284);
                    __builder5.AddComponentParameter(285, "LabelText", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(global::Data.Localization.Resources.TimeOut));
                    // The end side works the same way as the time-in box: the end date and time
                    // out are one Lease.EndDate shown by two controls.
                    __builder5.AddComponentParameter(286, "Date", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.DateTime>(Lease.EndDate));
                    // This mirrors the end date box's callback, so an edit to time out and an edit
                    // to the end date both end in LeaseDates_DateChanged.
                    __builder5.AddComponentParameter(287, "DateChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<global::System.DateTime>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.DateTime>(this, async x => { Lease.EndDate = x; await LeaseDates_DateChanged(); })));
                    __builder5.AddComponentParameter(288, "Enabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(!IsCheckOut));
                    __builder5.AddComponentParameter(289, "ColSpanMd", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(6));
                    // This is the same mask as the time in box, so both time boxes show only the
                    // time of day of their DateTime.
                    __builder5.AddComponentParameter(290, "Mask", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(DevExpress.Blazor.DateTimeMask.ShortTime));
                    __builder5.CloseComponent();
                    __builder5.AddMarkupContent(291, "\r\n\r\n                ");
                    // This box is written out frame by frame instead of through AddEditor. Both
                    // produce the same open, parameter and close frames, so either form works as
                    // long as its sequence numbers stay unchanged.
                    __builder5.OpenComponent<global::WebControls.Controls.WebDxTextBox<global::System.Int32>>(292);
                    __builder5.AddComponentParameter(293, "LabelText", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(global::Data.Localization.Resources.DaysNumber));
                    // The count shown is Lease.DaysNumber as it stands at render time, so whatever
                    // tbDaysNumber_ValueChanged stores appears on the next render.
                    __builder5.AddComponentParameter(294, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Int32>(Lease.DaysNumber));
                    // Unlike the plain bound boxes, this one does not assign Lease.DaysNumber
                    // here. The typed value goes only to tbDaysNumber_ValueChanged.
                    __builder5.AddComponentParameter(295, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<global::System.Int32>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.Int32>(this, tbDaysNumber_ValueChanged)));
                    __builder5.AddComponentParameter(296, "Enabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(!IsCheckOut));
                    __builder5.AddComponentParameter(297, "ColSpanMd", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(6));
                    __builder5.CloseComponent();
                    __builder5.AddMarkupContent(298, "\r\n                ");
                    // Days left gets no change callback, so it only shows Lease.DaysLeft as it
                    // stood at render time.
                    AddEditor<WebControls.Controls.WebDxTextBox<global::System.Int32>>(__builder5, 299, (300, "LabelText", global::Data.Localization.Resources.DaysLeft), (301, "Value", Lease.DaysLeft), (302, "ColSpanMd", 6), (303, "ReadOnly", true));
                    // The check-out form shows Lease.DaysNumberActual under its days label
                    // instead, so the two forms read different day properties.
                    __builder5.AddMarkupContent(304, "\r\n\r\n                ");
                    // The status combo gets no change callback and no enabled flag, so a pick here
                    // is not written to Lease.Status.
                    AddEditor<WebControls.Controls.WebDxComboBox<global::Data.VO.RealEstate.LeaseVO.Statuses>>(__builder5, 305, (306, "LabelText", global::Data.Localization.Resources.LeaseStatus), (307, "Data", global::Data.CommonMethods.CommonMethod.GetEnumClassList<global::Data.VO.RealEstate.LeaseVO.Statuses>()), (308, "ValueFieldName", "Value"), (309, "Value", Lease.Status), (310, "ColSpanMd", 6));
                    // The note memo spans the full row at ColSpanMd 12. It binds to Lease.Note, a
                    // separate property from the CheckOutNote the check-out form edits.
                    __builder5.AddMarkupContent(311, "\r\n\r\n                ");
                    __builder5.OpenComponent<global::WebControls.Controls.WebDxMemo>(312);
                    __builder5.AddComponentParameter(313, "LabelText", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(global::Data.Localization.Resources.Note));
                    // Enabled is added before Text here. Parameter order within one component does
                    // not matter to it, as long as the sequence numbers stay unique.
                    __builder5.AddComponentParameter(314, "Enabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(!IsCheckOut));
                    __builder5.AddComponentParameter(315, "ColSpanMd", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(12));
                    __builder5.AddComponentParameter(316, "Text", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(Lease.Note));
                    __builder5.AddComponentParameter(317, "TextChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Lease.Note = __value, Lease.Note))));
                    __builder5.CloseComponent();
                }
                ));
                // Each OpenComponent needs a CloseComponent at the same nesting. Dropping this one
                // would nest every following group inside the first.
                __builder4.CloseComponent();
                __builder4.AddMarkupContent(318, "\r\n            ");
                // The second group carries the money figures: the editable fees first, then the
                // display-only totals.
                __builder4.OpenComponent<global::DevExpress.Blazor.DxFormLayoutGroup>(319);
                __builder4.AddComponentParameter(320, "Caption", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(global::Data.Localization.Resources.LeaseInformation));
                __builder4.AddComponentParameter(321, "ColSpanMd", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(12));
                // The items pair up at half width: daily fee beside rental value, insurance beside
                // management revenue, other fee beside final total, tax-inclusive total beside
                // payment total, and actual rental beside remaining balance.
                __builder4.AddAttribute(322, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) =>
                {
                    // A decimal box keeps the fractional part of amounts. The check-out form shows
                    // the same Lease.DailyRentalFee read-only.
                    __builder5.OpenComponent<global::WebControls.Controls.WebDxTextBox<global::System.Decimal>>(323);
                    __builder5.AddComponentParameter(324, "LabelText", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(global::Data.Localization.Resources.DailyFee));
                    // For example, with Lease.DailyRentalFee at 150 the box opens showing 150. A
                    // typed 175 goes to tbDailyRentalFee_ValueChanged, and the box then shows
                    // whatever Lease holds after that handler.
                    __builder5.AddComponentParameter(325, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Decimal>(Lease.DailyRentalFee));
                    // The daily fee and the rental value route through their own handlers,
                    // tbDailyRentalFee_ValueChanged and CalculateDailyRentalFeeCompletedAsync. Insurance and
                    // other fee below instead assign Lease directly.
                    __builder5.AddComponentParameter(326, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<decimal>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<decimal>(this, tbDailyRentalFee_ValueChanged)));
                    __builder5.AddComponentParameter(327, "Enabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(!IsCheckOut));
                    __builder5.AddComponentParameter(328, "ColSpanMd", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(6));
                    __builder5.CloseComponent();
                    __builder5.AddMarkupContent(329, "\r\n                ");
                    // The rental value box also hands its edit to a method instead of assigning
                    // it; that method stores the value itself before recalculating.
                    __builder5.OpenComponent<global::WebControls.Controls.WebDxTextBox<global::System.Decimal>>(330);
                    __builder5.AddComponentParameter(331, "LabelText", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(global::Data.Localization.Resources.RentalValue));
                    __builder5.AddComponentParameter(332, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Decimal>(Lease.RentalValue));
                    // For example, typing 3000 sets Lease.RentalValue to 3000, and then the
                    // calculator rewrites Lease by ref, possibly as a new object. The daily fee
                    // box above reads the new DailyRentalFee when the form next renders.
                    __builder5.AddComponentParameter(333, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<decimal>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<decimal>(this, CalculateDailyRentalFeeCompletedAsync)));
                    __builder5.AddComponentParameter(334, "Enabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(!IsCheckOut));
                    __builder5.AddComponentParameter(335, "ColSpanMd", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(6));
                    __builder5.CloseComponent();
                    __builder5.AddMarkupContent(336, "\r\n\r\n                ");
                    // Insurance is stored exactly as typed. Nothing in this callback touches the
                    // totals below, so they keep their values until Lease itself changes them.
                    AddEditor<WebControls.Controls.WebDxTextBox<global::System.Decimal>>(__builder5, 337, (338, "LabelText", global::Data.Localization.Resources.Insurance), (339, "Enabled", !IsCheckOut), (340, "ColSpanMd", 6), (341, "Value", Lease.Insurance), (342, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Decimal>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Lease.Insurance = __value, Lease.Insurance))));
                    __builder5.AddMarkupContent(343, "\r\n                ");
                    // A fixed management revenue (the real estate's Fixed kind) is read-only. Each
                    // ?. step yields null when Lease, its RealEstateUnit or that unit's RealEstate
                    // is null, which is not Fixed, so a lease with no linked real estate gives false.
                    AddEditor<WebControls.Controls.WebDxTextBox<System.Decimal>>(__builder5, 344, (345, "LabelText", global::Data.Localization.Resources.ManagementRevenue), (346, "Enabled", !IsCheckOut), (347, "ReadOnly", Lease?.RealEstateUnit?.RealEstate?.ManagementRevenueKind == RealEstateVO.ManagementRevenueKinds.Fixed), (348, "ColSpanMd", 6), (349, "Value", Lease.ManagementRevenueValue), (350, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Decimal>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Lease.ManagementRevenueValue = __value, Lease.ManagementRevenueValue))));
                    __builder5.AddMarkupContent(351, "\r\n\r\n                ");
                    // Like insurance, other fee is a plain assignment, and the display-only totals
                    // below are left as they were.
                    AddEditor<WebControls.Controls.WebDxTextBox<global::System.Decimal>>(__builder5, 352, (353, "LabelText", global::Data.Localization.Resources.OtherFee), (354, "Enabled", !IsCheckOut), (355, "ColSpanMd", 6), (356, "Value", Lease.OtherFee), (357, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Decimal>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Lease.OtherFee = __value, Lease.OtherFee))));
                    __builder5.AddMarkupContent(358, "\r\n                ");
                    // The final total through the remaining balance are display-only. None has a
                    // change callback, so they show whatever Lease holds when the form renders.
                    AddEditor<WebControls.Controls.WebDxTextBox<global::System.Decimal>>(__builder5, 359, (360, "LabelText", global::Data.Localization.Resources.FinalTotal), (361, "Value", Lease.FinalTotal), (362, "ColSpanMd", 6), (363, "ReadOnly", true));
                    __builder5.AddMarkupContent(364, "\r\n\r\n                ");
                    // The two tax groups below only assign their own Lease properties, so editing
                    // a tax amount leaves this tax-inclusive total unchanged until Lease's figures
                    // are recomputed.
                    AddEditor<WebControls.Controls.WebDxTextBox<global::System.Decimal>>(__builder5, 365, (366, "LabelText", global::Data.Localization.Resources.TotalIncTax), (367, "Value", Lease.FinalTotalIncludingTax), (368, "ColSpanMd", 6), (369, "ReadOnly", true));
                    __builder5.AddMarkupContent(370, "\r\n                ");
                    // The payment total is shown as Lease holds it, and nothing in this form
                    // writes it.
                    AddEditor<WebControls.Controls.WebDxTextBox<global::System.Decimal>>(__builder5, 371, (372, "LabelText", global::Data.Localization.Resources.PaymentTotal), (373, "Value", Lease.PaymentTotal), (374, "ColSpanMd", 6), (375, "ReadOnly", true));
                    __builder5.AddMarkupContent(376, "\r\n\r\n                ");
                    // Actual rental and the remaining balance are separate properties from
                    // ActualTotalRental and the check-out balances, so this form and the check-out
                    // form can show different amounts.
                    AddEditor<WebControls.Controls.WebDxTextBox<global::System.Decimal>>(__builder5, 377, (378, "LabelText", global::Data.Localization.Resources.ActualRental), (379, "Value", Lease.ActualRentalValue), (380, "ColSpanMd", 6), (381, "ReadOnly", true));
                    __builder5.AddMarkupContent(382, "\r\n                ");
                    AddEditor<WebControls.Controls.WebDxTextBox<global::System.Decimal>>(__builder5, 383, (384, "LabelText", global::Data.Localization.Resources.RemainingBalance), (385, "Value", Lease.BalanceRemaining), (386, "ColSpanMd", 6), (387, "ReadOnly", true));
                }
                ));
                __builder4.CloseComponent();
                __builder4.AddMarkupContent(388, "\r\n            ");
                // This group is opened at the same nesting as the figures group, so it sits beside
                // the management tax group instead of inside the figures.
                __builder4.OpenComponent<global::DevExpress.Blazor.DxFormLayoutGroup>(389);
                __builder4.AddComponentParameter(390, "Caption", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(global::Data.Localization.Resources.PropertyTax));
                __builder4.AddComponentParameter(391, "ColSpanMd", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(6));
                __builder4.AddAttribute(392, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) =>
                {
                    // The property tax selector is enabled only before check-out and when the unit
                    // type's TaxKind is not IRP. If RealEstateUnit or UnitType is null, the
                    // comparison is null != IRP, which is true, so the selector stays enabled.
                    AddEditor<WebCommon.Controls.WebDxButtonSelect<global::Data.VO.Accounts.TaxVO>>(__builder5, 393, (394, "LabelText", global::Data.Localization.Resources.Tax), (395, "SearchKind", global::Data.VO.Commons.SearchKinds.Vat), (396, "Model", Lease.PropertyTax), (397, "Enabled", !IsCheckOut && Lease.RealEstateUnit?.UnitType?.TaxKind != Data.VO.RealEstate.RealEstateTemplateVO.TaxKinds.IRP), (398, "ColSpanMd", 12));
                    // The selector above gets no change callback, so this form writes no picked
                    // tax back to Lease itself; it only hands Lease.PropertyTax to the selector as
                    // its Model.
                    __builder5.AddMarkupContent(399, "\r\n                ");
                    // This box uses the same enable rule as the selector above. Keep the two
                    // conditions in step when changing either one.
                    AddEditor<WebControls.Controls.WebDxTextBox<global::System.Decimal>>(__builder5, 400, (401, "LabelText", global::Data.Localization.Resources.TaxPercentage), (402, "Enabled", !IsCheckOut && Lease.RealEstateUnit?.UnitType?.TaxKind != Data.VO.RealEstate.RealEstateTemplateVO.TaxKinds.IRP), (403, "ColSpanMd", 12), (404, "Value", Lease.PropertyTaxPercentage), (405, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Decimal>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Lease.PropertyTaxPercentage = __value, Lease.PropertyTaxPercentage))));
                    // For example, with UnitType.TaxKind set to IRP before check-out, the selector
                    // and percentage above are disabled while the amount below stays editable.
                    // After check-out, all three are disabled.
                    __builder5.AddMarkupContent(406, "\r\n                ");
                    // The amount box checks only IsCheckOut and not TaxKind, so it follows a
                    // different enable rule from the selector and percentage above it.
                    AddEditor<WebControls.Controls.WebDxTextBox<global::System.Decimal>>(__builder5, 407, (408, "LabelText", global::Data.Localization.Resources.TaxAmount), (409, "Enabled", !IsCheckOut), (410, "ColSpanMd", 12), (411, "Value", Lease.PropertyTaxAmount), (412, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Decimal>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Lease.PropertyTaxAmount = __value, Lease.PropertyTaxAmount))));
                }
                ));
                // This closes the property tax group before the management tax group opens,
                // keeping the two as siblings at half width each.
                __builder4.CloseComponent();
                __builder4.AddMarkupContent(413, "\r\n            ");
                __builder4.OpenComponent<global::DevExpress.Blazor.DxFormLayoutGroup>(414);
                __builder4.AddComponentParameter(415, "Caption", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(global::Data.Localization.Resources.ManagementTax));
                __builder4.AddComponentParameter(416, "ColSpanMd", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(6));
                __builder4.AddAttribute(417, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) =>
                {
                    // Management tax has no TaxKind rule: its selector, percentage and amount
                    // follow only IsCheckOut.
                    AddEditor<WebCommon.Controls.WebDxButtonSelect<global::Data.VO.Accounts.TaxVO>>(__builder5, 418, (419, "LabelText", global::Data.Localization.Resources.Tax), (420, "SearchKind", global::Data.VO.Commons.SearchKinds.Vat), (421, "Model", Lease.ManagementTax), (422, "Enabled", !IsCheckOut), (423, "ColSpanMd", 12));
                    // The management tax selector above also gets no change callback;
                    // Lease.ManagementTax is only passed in as its Model.
                    __builder5.AddMarkupContent(424, "\r\n                ");
                    // Percentage and amount are independent plain assignments. Editing the
                    // percentage does not recompute the amount in this form, and editing the
                    // amount does not recompute the percentage.
                    AddEditor<WebControls.Controls.WebDxTextBox<global::System.Decimal>>(__builder5, 425, (426, "LabelText", global::Data.Localization.Resources.TaxPercentage), (427, "Enabled", !IsCheckOut), (428, "ColSpanMd", 12), (429, "Value", Lease.ManagementTaxPercentage), (430, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Decimal>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Lease.ManagementTaxPercentage = __value, Lease.ManagementTaxPercentage))));
                    __builder5.AddMarkupContent(431, "\r\n                ");
                    // The check-out form shows ManagementTaxPercentage beside the tax name, and it
                    // shows ManagementTaxRefund, not this amount.
                    AddEditor<WebControls.Controls.WebDxTextBox<global::System.Decimal>>(__builder5, 432, (433, "LabelText", global::Data.Localization.Resources.TaxAmount), (434, "Enabled", !IsCheckOut), (435, "ColSpanMd", 12), (436, "Value", Lease.ManagementTaxAmount), (437, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Decimal>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Lease.ManagementTaxAmount = __value, Lease.ManagementTaxAmount))));
                }
                ));
                // Closing the last group ends the layout's content, so nothing more is added
                // inside the form layout.
                __builder4.CloseComponent();
            }
            ));
            // This balances the first OpenComponent of the method, so whatever the caller renders
            // next lands beside the form, not inside it.
            __builder3.CloseComponent();
        }

        /// <summary>
        /// Adds one editor of the lease forms with its parameters, each given with its own fixed
        /// sequence number, in the order the form lists them.
        /// </summary>
        private static void AddEditor<TComponent>(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder, int sequence, params (int Sequence, string Name, object Value)[] parameters) where TComponent : IComponent
        {
            // Opening at the given sequence lets Blazor pair this component with the one at the
            // same sequence from the previous render, so the editor keeps its state instead of
            // being rebuilt. Each call site passes its own constant.
            builder.OpenComponent<TComponent>(sequence);
            // Parameters are added in array order, one frame each. The values travel as object, so
            // a value whose type does not fit the component's parameter still compiles and fails
            // only when Blazor assigns the parameters at run time, unlike the TypeCheck-wrapped
            // calls above. An empty list yields a component with no parameters.
            foreach (var (parameterSequence, name, value) in parameters)
                builder.AddComponentParameter(parameterSequence, name, value);
            // Closing here keeps the frames balanced, so the caller's next sibling is added beside
            // this editor and not inside it.
            builder.CloseComponent();
        }
    }
}
