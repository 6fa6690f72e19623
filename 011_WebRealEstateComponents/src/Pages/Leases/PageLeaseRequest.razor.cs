/*
 * Renders and drives a server-interactive form for one lease request, reached at
 * /RealEstate/LeaseRequest/{Id} with an optional Unit query value. On initialization BeginEdit
 * loads either an existing request or a new one into the LeaseRequest field. The new one may be
 * prefilled with a unit. Every render method then reads that field and every editor callback
 * writes back into it. The render tree is built by hand: a title and heading, a tool strip whose
 * Delete, New and Save buttons route to ToolStrip_ButtonClick, a convert-to-lease button, and two
 * tabs holding the form and the attachments. AddTextBox and AddDateEdit wrap the repeated editor
 * markup, and the Enabled flag, cleared when an existing Id is opened, disables the editors that
 * receive it.
 */
using Data.CommonMethods;
using Data.VO.Online;
using DevExpress.Blazor;
using DevExpress.Data.Filtering;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WebCommon.Base;
using WebCommon.Services;
using WebCommon.Controls;
using WebCommon.Services.Page;
using WebControls.Controls;

namespace WebRealEstate.Components.Pages.Leases
{
    [PageInfo(WebMenuVO.PageRoutes.LeaseRequest)]
    [Route("/RealEstate/LeaseRequest/{Id}")]
    [InteractiveServerWithoutPrerender]
    public class PageLeaseRequest : PageBase
    {
        /// <summary>
        /// Handed to the tenant editors and most request editors as their enabled state; BeginEdit
        /// sets it to false as soon as a non-empty Id is found, so an opened request is only
        /// displayed.
        /// </summary>
        public bool Enabled { get; set; } = true;

        /// <summary>
        /// Read from the query string and used only when no Id is given: a value that parses to a
        /// non-empty Guid preloads that unit onto the new request, any other non-empty value sends
        /// the user away.
        /// </summary>
        [SupplyParameterFromQuery]
        public string Unit { get; set; }

        FDM.RealEstate.LeaseRequestFDM FDM = new FDM.RealEstate.LeaseRequestFDM();

        /// <summary>
        /// Starts as an empty instance so that renders happening while BeginEdit is still awaiting
        /// have non-null properties to read; BeginEdit then replaces it with the loaded or new
        /// request.
        /// </summary>
        private Data.VO.RealEstate.LeaseRequestVO LeaseRequest = new Data.VO.RealEstate.LeaseRequestVO();

        public PageLeaseRequest() : base()
        {
            FormID = "frmLeaseRequest";
        }
        protected override async Task OnInitializedAsync()
        {
            try
            {
                // Loading happens before the explicit StateHasChanged, which asks for a render
                // once LeaseRequest holds the loaded or new request.
                await BeginEdit();
                StateHasChanged();
            }
            catch (Exception e)
            {
                await Task.Delay(50);
                ShowException(e, "Error");
            }
        }

        private async Task BeginEdit()
        {
            // A null or Guid.Empty result means the page is creating a request; any other value
            // selects the existing-request branch.
            var Id = GetEntityId();
            if (Id != null && Id != Guid.Empty)
            {
                // Cleared before the session check, so the redirect path below also leaves Enabled
                // false.
                Enabled = false;
                // An existing request is loaded only for a session that exists and belongs to a
                // RealEstateTenant user; otherwise the page navigates to a fresh lease request
                // route and LeaseRequest stays the empty instance.
                if (!OnlineUserSessionManager.IskeyExist || OnlineUserSessionManager.CurrentOnlineUser.UserKind != Data.VO.Online.OnlineUserVO.OnlineUserKind.RealEstateTenant)
                {
                    NavigateToNew(WebMenuVO.PageRoutes.LeaseRequest);
                    return;
                }
                LeaseRequest = await FDM.GetLeaseRequestBy(Id.Value);

            }
            else
            {
                LeaseRequest = await FDM.GetNewLeaseRequest();

                if (string.IsNullOrEmpty(Unit) == false)
                {
                    // Example: Unit set to "abc" fails TryParse, and Unit equal to Guid.Empty
                    // fails the second test; both go to the RealEstate route, while a valid
                    // non-empty Guid fetches the unit through RealEstateUnitFDM.
                    if (Guid.TryParse(Unit, out Guid unitID) && unitID != Guid.Empty)
                    {
                        LeaseRequest.RealEstateUnit = await new FDM.RealEstate.RealEstateUnitFDM().GetById(unitID);
                    }
                    else
                    {
                        NavigateTo(WebMenuVO.PageRoutes.RealEstate);
                    }
                }
            }
        }

        private async Task ToolStrip_ButtonClick(WebControls.Controls.ToolStrip.ToolStripButtonClickEventArgs e)
        {
            try
            {
                // Button types other than Delete, New and Save are ignored; exceptions from Save
                // are shown by the catch below.
                switch (e.ButtonType)
                {
                    case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Delete:
                        Delete();
                        break;
                    case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.New:
                        // New does not reset the form here; it only hands the current request
                        // object back to the tool strip through the event args.
                        e.DataSource = LeaseRequest;
                        break;
                    case WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType.Save:
                        {
                            // Persist returns the text shown to the user; LeaseRequest is not
                            // reassigned, so the form keeps editing the same instance after
                            // saving.
                            var message = await FDM.Persist(LeaseRequest);
                            ShowMessage(message, "Confirmation");

                            break;
                        }


                }
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        private async void Delete()
        {
            try
            {
                // A request that has never been saved still has an empty Id, so there is nothing
                // to delete and the method returns without a message.
                if (LeaseRequest.Id == Guid.Empty)
                    return;

                var message = await FDM.Delete(LeaseRequest);
                ShowMessage(message, "Confirmation");
                // After a successful delete the page navigates to the lease request route so the
                // removed record is no longer on screen.
                NavigateTo(WebMenuVO.PageRoutes.LeaseRequest);
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        private async Task btnConvertToLease_Click(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            try
            {
                // The request Id travels as the LeaseRequest query value; the button that triggers
                // this is only visible when that Id is non-empty.
                NavigateToNewWithQuery(WebMenuVO.PageRoutes.Lease, new Dictionary<string,string> { { "LeaseRequest", LeaseRequest?.Id.ToString() } });
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        /// <summary>
        /// Each call site uses its own fixed sequence number so Blazor's diffing can match frames
        /// between renders; the nested fragments below keep their own numbers.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, Data.Localization.Resources.LeaseRequest)));
            builder.CloseComponent();

            builder.OpenElement(4, "h3");
            builder.AddContent(5, Data.Localization.Resources.LeaseRequest);
            builder.AddContent(6, " ");
            // Example: with Code "A1" the heading reads the resource text, a space, then "- A1";
            // with a null or empty Code only the resource text and the space are written.
            builder.AddContent(7, LeaseRequest != null && !string.IsNullOrEmpty(LeaseRequest.Code) ? "- " + LeaseRequest.Code : string.Empty);
            builder.CloseElement();

            builder.OpenComponent<WebControls.Controls.ToolStrip.WebToolStripItem>(9);
            builder.AddComponentParameter(10, "Code", LeaseRequest.Code);
            builder.AddComponentParameter(11, "OnButtonClick", EventCallback.Factory.Create<WebControls.Controls.ToolStrip.ToolStripButtonClickEventArgs>(this, ToolStrip_ButtonClick));
            // The convert-to-lease button is supplied as a fragment so the tool strip can place it
            // among its own buttons.
            builder.AddAttribute(12, "ExtraButton", (RenderFragment)BuildExtraButton);
            // After rendering, the created tool strip instance is stored in ToolStripCard for
            // later use.
            builder.AddComponentReferenceCapture(20, value => ToolStripCard = (WebControls.Controls.ToolStrip.WebToolStripItem)value);
            builder.CloseComponent();

            builder.OpenComponent<DxTabs>(22);
            builder.AddAttribute(23, "ChildContent", (RenderFragment)BuildTabs);
            builder.CloseComponent();
        }

        private void BuildExtraButton(RenderTreeBuilder builder)
        {
            // The button shows only for a tenant session viewing a request with a non-empty Id,
            // which matches the existing-request path of BeginEdit.
            bool visible = OnlineUserSessionManager.IskeyExist
                && OnlineUserSessionManager.CurrentOnlineUser.UserKind == Data.VO.Online.OnlineUserVO.OnlineUserKind.RealEstateTenant
                && LeaseRequest?.Id != Guid.Empty;

            builder.OpenComponent<DxButton>(13);
            builder.AddComponentParameter(14, "Text", Data.Localization.Resources.ConvertToLease);
            builder.AddComponentParameter(15, "RenderStyle", ButtonRenderStyle.Info);
            builder.AddComponentParameter(16, "RenderStyleMode", ButtonRenderStyleMode.Outline);
            builder.AddComponentParameter(17, "IconCssClass", "fa-jelly fa-regular fa-plus");
            builder.AddComponentParameter(18, "Visible", visible);
            builder.AddComponentParameter(19, "Click", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, btnConvertToLease_Click));
            builder.CloseComponent();
        }

        private void BuildTabs(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DxTabPage>(24);
            builder.AddComponentParameter(25, "Text", Data.Localization.Resources.LeaseRequest);
            builder.AddComponentParameter(26, "TabIconCssClass", "tabs-icon-user tabs-icon");
            builder.AddAttribute(27, "ChildContent", (RenderFragment)BuildLeaseRequestTab);
            builder.CloseComponent();

            // Numbering continues above 177, the highest sequence number used inside the first
            // tab's content.
            builder.OpenComponent<DxTabPage>(179);
            builder.AddComponentParameter(180, "Text", Data.Localization.Resources.Attachments);
            builder.AddComponentParameter(181, "TabIconCssClass", "tabs-icon-paperclip tabs-icon");
            // Attachments are tied to a saved request, so the tab stays disabled while the Id is
            // still Guid.Empty.
            builder.AddComponentParameter(182, "Enabled", LeaseRequest.Id != Guid.Empty);
            builder.AddAttribute(183, "ChildContent", (RenderFragment)BuildAttachmentsTab);
            builder.CloseComponent();
        }

        private void BuildLeaseRequestTab(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DxFormLayout>(28);
            builder.AddComponentParameter(29, "CssClass", "w-100");
            builder.AddAttribute(30, "ChildContent", (RenderFragment)BuildTenantGroup);
            builder.CloseComponent();

            builder.OpenComponent<DxFormLayout>(56);
            builder.AddComponentParameter(57, "CssClass", "w-100");
            builder.AddAttribute(58, "ChildContent", (RenderFragment)BuildUnitGroup);
            builder.CloseComponent();

            builder.OpenComponent<DxFormLayout>(120);
            builder.AddComponentParameter(121, "CssClass", "w-100");
            builder.AddAttribute(122, "ChildContent", (RenderFragment)BuildRequestGroup);
            builder.CloseComponent();
        }

        private void BuildTenantGroup(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DxFormLayoutGroup>(31);
            builder.AddComponentParameter(32, "Caption", Data.Localization.Resources.TenantDetails);
            builder.AddComponentParameter(33, "ColSpanMd", 12);
            builder.AddAttribute(34, "ChildContent", (RenderFragment)(group =>
            {
                // Each tenant field passes a setter lambda, so typing writes straight into
                // LeaseRequest without a separate copy of the values.
                AddTextBox(group, 35, Data.Localization.Resources.TenantName, 6, Enabled, LeaseRequest.TenantName, value => LeaseRequest.TenantName = value);
                AddTextBox(group, 42, Data.Localization.Resources.CellPhone, 6, Enabled, LeaseRequest.TenantCellPhone, value => LeaseRequest.TenantCellPhone = value);
                AddTextBox(group, 49, Data.Localization.Resources.Email, 12, Enabled, LeaseRequest.TenantEmail, value => LeaseRequest.TenantEmail = value);
            }));
            builder.CloseComponent();
        }

        private void BuildUnitGroup(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DxFormLayoutGroup>(59);
            builder.AddComponentParameter(60, "Caption", Data.Localization.Resources.PropertyUnit);
            builder.AddComponentParameter(61, "ColSpanMd", 12);
            builder.AddAttribute(62, "ChildContent", (RenderFragment)BuildUnitFields);
            builder.CloseComponent();
        }

        private void BuildUnitFields(RenderTreeBuilder builder)
        {
            builder.OpenComponent<WebDxButtonSelect<Data.VO.RealEstate.RealEstateUnitVO>>(63);
            builder.AddComponentParameter(64, "LabelText", Data.Localization.Resources.Unit);
            builder.AddComponentParameter(65, "SearchKind", Data.VO.Commons.SearchKinds.RealEstateUnitSub);
            builder.AddComponentParameter(66, "ColSpanMd", 6);
            builder.AddComponentParameter(67, "Model", LeaseRequest.RealEstateUnit);
            // Picking a unit replaces LeaseRequest.RealEstateUnit; the read-only fields below read
            // from that property, so they show the new unit's details on the next render.
            builder.AddComponentParameter(68, "ModelChanged", EventCallback.Factory.Create<Data.VO.RealEstate.RealEstateUnitVO>(this, value => LeaseRequest.RealEstateUnit = value));
            builder.CloseComponent();

            // These fields are always disabled and reach the unit and its building through
            // null-conditional chains, so they show empty values until a unit is chosen or when
            // the unit has no building.
            AddTextBox(builder, 70, Data.Localization.Resources.PropertyUnit, 6, false, LeaseRequest.RealEstateUnit?.Name);
            AddTextBox(builder, 76, Data.Localization.Resources.Building, 6, false, LeaseRequest.RealEstateUnit?.RealEstate?.Name);
            AddTextBox(builder, 82, Data.Localization.Resources.PropertyZone, 6, false, LeaseRequest.RealEstateUnit?.RealEstate?.PropertyZone);

            // The kind is nullable because the chain above yields null when no unit or building is
            // present.
            builder.OpenComponent<WebDxComboBox<Data.VO.RealEstate.RealEstateVO.Kinds?>>(88);
            builder.AddComponentParameter(89, "Caption", Data.Localization.Resources.Kind);
            builder.AddComponentParameter(90, "TextFieldName", "Value");
            builder.AddComponentParameter(91, "Data", CommonMethod.GetEnumClassList<Data.VO.RealEstate.RealEstateVO.Kinds>());
            builder.AddComponentParameter(92, "Value", LeaseRequest.RealEstateUnit?.RealEstate?.Kind);
            builder.AddComponentParameter(93, "ColSpanMd", 6);
            builder.AddComponentParameter(94, "Enabled", false);
            builder.CloseComponent();

            AddTextBox(builder, 96, Data.Localization.Resources.PropertySector, 6, false, LeaseRequest.RealEstateUnit?.RealEstate?.PropertySector);
            AddTextBox(builder, 102, Data.Localization.Resources.StreetName, 6, false, LeaseRequest.RealEstateUnit?.RealEstate?.StreetName);
            AddTextBox(builder, 108, Data.Localization.Resources.PlotNumber, 6, false, LeaseRequest.RealEstateUnit?.RealEstate?.PlotNumber);
            AddTextBox(builder, 114, Data.Localization.Resources.PropertyNumber, 6, false, LeaseRequest.RealEstateUnit?.RealEstate?.PropertyNumber);
        }

        private void BuildRequestGroup(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DxFormLayoutGroup>(123);
            builder.AddComponentParameter(124, "Caption", Data.Localization.Resources.RequestInformation);
            builder.AddComponentParameter(125, "ColSpanMd", 12);
            builder.AddAttribute(126, "ChildContent", (RenderFragment)(group =>
            {
                // Code and Number get no change callback, so even when enabled, edits to them are
                // not written into the request.
                AddTextBox(group, 127, Data.Localization.Resources.Code, 6, Enabled, LeaseRequest.Code);
                AddTextBox(group, 133, Data.Localization.Resources.Number, 6, Enabled, LeaseRequest.Number);
                AddDateEdit(group, 139, Data.Localization.Resources.StartDate, Enabled, LeaseRequest.StartDate, value => LeaseRequest.StartDate = value);
                // The end date editor stays disabled until a start date exists.
                AddDateEdit(group, 146, Data.Localization.Resources.EndDate, Enabled && LeaseRequest.StartDate.HasValue, LeaseRequest.EndDate, value => LeaseRequest.EndDate = value);
                // The time editors bind to the same StartDate and EndDate properties as the date
                // editors, so both editors of a pair read and write one DateTime value; the
                // ShortTime mask limits this one to the time.
                AddDateEdit(group, 153, Data.Localization.Resources.TimeIn, Enabled && LeaseRequest.StartDate.HasValue, LeaseRequest.StartDate, value => LeaseRequest.StartDate = value, DateTimeMask.ShortTime);
                AddDateEdit(group, 162, Data.Localization.Resources.TimeOut, Enabled && LeaseRequest.EndDate.HasValue, LeaseRequest.EndDate, value => LeaseRequest.EndDate = value, DateTimeMask.ShortTime);

                group.OpenComponent<WebDxComboBox<Data.VO.RealEstate.RentPriceVO.RentalKinds>>(171);
                group.AddComponentParameter(172, "Caption", Data.Localization.Resources.Kind);
                group.AddComponentParameter(173, "TextFieldName", "Value");
                group.AddComponentParameter(174, "Data", CommonMethod.GetEnumClassList<Data.VO.RealEstate.RentPriceVO.RentalKinds>());
                group.AddComponentParameter(175, "ColSpanMd", 6);
                // No Enabled parameter is passed, so this combo does not follow the Enabled flag;
                // its callback writes the chosen rental kind into the request.
                group.AddComponentParameter(176, "Value", LeaseRequest.RentalKind);
                group.AddComponentParameter(177, "ValueChanged", EventCallback.Factory.Create<Data.VO.RealEstate.RentPriceVO.RentalKinds>(this, value => LeaseRequest.RentalKind = value));
                group.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildAttachmentsTab(RenderTreeBuilder builder)
        {
            builder.OpenComponent<WebCommon.Components.Reusable.WebAttachments>(184);
            // The whole request object is passed as the owner whose attachments the component
            // lists.
            builder.AddComponentParameter(185, "OwnerClass", LeaseRequest);
            builder.CloseComponent();
        }

        /// <summary>
        /// Claims sequence numbers sequence through sequence+5; for example 35 uses 35 to 40. When
        /// valueChanged is null no ValueChanged is wired, so the box only displays the value.
        /// </summary>
        private void AddTextBox<T>(RenderTreeBuilder builder, int sequence, string caption, int colSpan, bool enabled, T value, Action<T> valueChanged = null)
        {
            builder.OpenComponent<WebDxTextBox<T>>(sequence);
            builder.AddComponentParameter(sequence + 1, "Caption", caption);
            builder.AddComponentParameter(sequence + 2, "ColSpanMd", colSpan);
            builder.AddComponentParameter(sequence + 3, "Enabled", enabled);
            builder.AddComponentParameter(sequence + 4, "Value", value);
            if (valueChanged != null)
                builder.AddComponentParameter(sequence + 5, "ValueChanged", EventCallback.Factory.Create<T>(this, valueChanged));
            builder.CloseComponent();
        }

        /// <summary>
        /// Claims numbers sequence through sequence+7 with a fixed column span of 6. With a mask,
        /// +4 and +5 add the mask and hide the clear button; without one those numbers are skipped,
        /// which is valid because sequence numbers only need to rise.
        /// </summary>
        private void AddDateEdit(RenderTreeBuilder builder, int sequence, string caption, bool enabled, DateTime? value, Action<DateTime?> valueChanged, string mask = null)
        {
            builder.OpenComponent<WebDxDateEdit<DateTime?>>(sequence);
            builder.AddComponentParameter(sequence + 1, "Caption", caption);
            builder.AddComponentParameter(sequence + 2, "ColSpanMd", 6);
            builder.AddComponentParameter(sequence + 3, "Enabled", enabled);
            if (mask != null)
            {
                builder.AddComponentParameter(sequence + 4, "Mask", mask);
                builder.AddComponentParameter(sequence + 5, "ClearButtonDisplayMode", DataEditorClearButtonDisplayMode.Never);
            }
            builder.AddComponentParameter(sequence + 6, "Value", value);
            builder.AddComponentParameter(sequence + 7, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, valueChanged));
            builder.CloseComponent();
        }

        /// <summary>
        /// Applied to this page as InteractiveServerWithoutPrerender: it selects interactive server
        /// rendering with prerendering turned off, so the component is not first rendered
        /// statically.
        /// </summary>
        private sealed class InteractiveServerWithoutPrerenderAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
        }
    }



}
