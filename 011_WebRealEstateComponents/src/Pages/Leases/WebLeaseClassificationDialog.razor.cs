/*
 * Shows a modal popup where the user picks a classification for one lease and saves it, while the
 * caller awaits ShowPopUp until the popup closes. ShowPopUp loads the lease, makes the popup
 * visible and holds the caller on a TaskCompletionSource. The popup's Shown event then loads the
 * classification templates for the combo box. Save sends the lease with its chosen classification
 * to the FDM, shows the returned message and releases the caller. Cancel, the close button and a
 * self-hide release the caller without saving.
 */
using Data.VO.Commons;
using Data.VO.RealEstate;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using FDM.RealEstate;
using WebCommon.Services.Components;
using WebControls.Controls;
using WebControls.Extinctions;
using WebControls.Services.Page;
using static Data.VO.Commons.TemplateVO;

namespace WebRealEstate.Components.Pages.Leases
{
    public class WebLeaseClassificationDialog: ComponentBase
    {
        [Inject]
        public LoadingService LoadingService { get; set; }

        [Inject]
        CommonUIComponentsService CommonUIComponentsService { get; set; }

        /// <summary>
        /// Resolves through the shared UI service on each access, so it is null when that service
        /// is absent and the error paths then show nothing.
        /// </summary>
        private WebDxMessageBox MessageBox => CommonUIComponentsService?.MessageBox;

        /// <summary>
        /// One FDM instance serves lease loading, template loading and saving for the life of the
        /// component.
        /// </summary>
        private LeaseFDM _fdm = new LeaseFDM();
        /// <summary>
        /// Starts as an empty lease so the render tree can read Lease.Classification before
        /// ShowPopUp has loaded anything.
        /// </summary>
        private LeaseVO Lease = new LeaseVO();
        /// <summary>
        /// Null until the popup's Shown event has loaded the templates, so the combo box first
        /// renders with no data.
        /// </summary>
        private IList<TemplateVO> ClassificationList;
        private bool IsVisible { get; set; }
        /// <summary>
        /// Created anew on each ShowPopUp call, and the close paths complete whichever instance is
        /// current.
        /// </summary>
        private TaskCompletionSource _tcs;
        public async Task ShowPopUp(Guid leaseId)
        {
            try
            {
                // The lease loads before the popup appears, so a failed load goes to the catch and
                // the popup never opens.
                Lease = await _fdm.GetLeaseBy(leaseId).ShowProcessing(LoadingService);
                IsVisible = true;
                // InvokeAsync runs the re-render on the renderer's synchronization context even
                // when this method is called from outside the component's own event handlers.
                await InvokeAsync(StateHasChanged);

                _tcs = new TaskCompletionSource();
                // The caller's task stays pending here until Save succeeds, Cancel is pressed or
                // the popup hides itself, since only those paths complete _tcs.
                await _tcs.Task; // Wait until popup is closed

                return;
            }
            catch(Exception e)
            {
                // Errors are shown rather than rethrown, so the caller's await completes normally
                // whether or not loading worked.
                MessageBox?.ShowException(e);
            }
        }

        private async Task DxPopup_Shown(PopupShownEventArgs args)
        {
            try
            {
                // Templates load each time the popup is shown, so a reopened dialog lists the
                // current classifications.
                ClassificationList = await _fdm.GetTemplateBy(Kinds.LeaseClassification).ShowProcessing(LoadingService);
                await InvokeAsync(StateHasChanged);
            }
            catch(Exception ex)
            {
                MessageBox?.ShowException(ex);
            }
        }

        private async Task HandleSave()
        {
            try
            {
                // The popup hides and the caller is released only after the update returns; on
                // failure the popup stays open and keeps the user's choice for another try.
                var result = await _fdm.LeaseUpdateClassification(Lease);
                IsVisible = false;
                // The text returned by the update is shown as it is in the confirmation box.
                MessageBox?.ShowMessage(result, "Confirmation");
                _tcs?.SetResult();
                return;
            }
            catch(Exception e)
            {
                MessageBox?.ShowException(e);
            }
        }
        /// <summary>
        /// Closes without calling the update; the selected classification stays on Lease in memory
        /// until the next ShowPopUp replaces Lease with a freshly loaded one.
        /// </summary>
        private void HandleCancel()
        {
            IsVisible = false;
            _tcs?.SetResult();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DxPopup>(0);
            builder.AddAttribute(1, "HeaderText", "Lease Classification");
            builder.AddAttribute(2, "CssClass", "responsive-popup");
            builder.AddAttribute(3, "Width", "450px");
            builder.AddAttribute(4, "AllowDrag", true);
            // Outside clicks are disabled; every other close releases the waiting caller, through
            // the buttons or VisibleChanged.
            builder.AddAttribute(5, "CloseOnOutsideClick", false);
            builder.AddAttribute(6, "ShowCloseButton", true);
            builder.AddAttribute(7, "ShowFooter", true);
            builder.AddAttribute(8, "Shown", EventCallback.Factory.Create<PopupShownEventArgs>(this, DxPopup_Shown));
            // The header close button takes the same path as Cancel, so it never saves.
            builder.AddAttribute(9, "CloseButtonClick", EventCallback.Factory.Create(this, HandleCancel));
            builder.AddAttribute(10, "Visible", IsVisible);
            // Writes the popup's own visibility changes back so the next render does not push a
            // stale Visible value, and releases the waiting caller when the popup hides itself.
            builder.AddAttribute(11, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) =>
            {
                IsVisible = value;
                if (!value)
                {
                    _tcs?.TrySetResult();
                }
            }));
            // The body is a form layout with one combo box over ClassificationList, showing each
            // template's Name and using Id as its value field.
            builder.AddAttribute(12, "BodyTemplate", (RenderFragment<IPopupElementInfo>)(popupContext => bodyBuilder =>
            {
                bodyBuilder.OpenElement(13, "div");
                bodyBuilder.AddAttribute(14, "class", "p-3");
                bodyBuilder.OpenComponent<DxFormLayout>(15);
                bodyBuilder.AddAttribute(16, "ChildContent", (RenderFragment)(layoutBuilder =>
                {
                    layoutBuilder.OpenComponent<WebDxComboBox<TemplateVO>>(17);
                    layoutBuilder.AddAttribute(18, "Caption", "Classification");
                    layoutBuilder.AddAttribute(19, "ColSpanMd", 12);
                    layoutBuilder.AddAttribute(20, "Data", ClassificationList);
                    layoutBuilder.AddAttribute(21, "TextFieldName", "Name");
                    layoutBuilder.AddAttribute(22, "ValueFieldName", "Id");
                    layoutBuilder.AddAttribute(23, "Value", Lease.Classification);
                    // Each selection is written straight into the loaded Lease, which is the
                    // object HandleSave sends.
                    layoutBuilder.AddAttribute(24, "ValueChanged", EventCallback.Factory.Create<TemplateVO>(this, (TemplateVO value) => Lease.Classification = value));
                    layoutBuilder.CloseComponent();
                }));
                bodyBuilder.CloseComponent();
                bodyBuilder.CloseElement();
            }));
            // The footer holds Cancel and then Save, aligned right, and both go through the
            // handlers above.
            builder.AddAttribute(25, "FooterTemplate", (RenderFragment<IPopupElementInfo>)(context => footerBuilder =>
            {
                footerBuilder.OpenElement(26, "div");
                footerBuilder.AddAttribute(27, "class", "d-flex w-100 justify-content-end p-3");
                footerBuilder.OpenComponent<DxButton>(28);
                footerBuilder.AddAttribute(29, "Text", "Cancel");
                footerBuilder.AddAttribute(30, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCancel));
                footerBuilder.AddAttribute(31, "RenderStyle", ButtonRenderStyle.Secondary);
                footerBuilder.AddAttribute(32, "CssClass", "me-2");
                footerBuilder.CloseComponent();
                footerBuilder.AddMarkupContent(33, "\r\n            ");
                footerBuilder.OpenComponent<DxButton>(34);
                footerBuilder.AddAttribute(35, "Text", "Save");
                footerBuilder.AddAttribute(36, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, HandleSave));
                footerBuilder.AddAttribute(37, "RenderStyle", ButtonRenderStyle.Primary);
                footerBuilder.CloseComponent();
                footerBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
}
