/*
 * Hosts the application-wide dialogs and helpers in one render tree: a message box, a file picker,
 * a report list, translate, selection and contact dialogs, a global loading indicator and an
 * extra-small screen breakpoint. The instance of each rendered dialog is captured into a public
 * property. The component hands itself to CommonUIComponentsService during initialization, so
 * other code can reach those instances through the service. Reference captures are filled only
 * after rendering, so the properties are still null at registration and become usable once the
 * first render completes. Breakpoint changes come back through XSmall_IsActiveChanged, which
 * updates IsXSmallScreen and notifies the service.
 */
using DevExpress.Blazor;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using WebCommon.Services.Components;
using WebControls.Controls;
using WebCommon.ReportBase;
using WebCommon.Components.Dialog;
using WebControls.Controls.Global;

namespace WebCommon.Components.Layout
{
    /// <summary>
    /// Uses the nested attribute below, which selects interactive server rendering with
    /// prerendering turned off.
    /// </summary>
    [InteractiveServerMode]
    public class CommonComponents : ComponentBase
    {
        [Inject] public CommonUIComponentsService CommonUIComponentsService { get; set; }


        public WebDxMessageBox MessageBox { get; private set; }
        public WebFileSelect FileSelect { get; private set; }
        public PopupReportList ReporDialog { get; private set; }
        public TranslateDialog TranslateDialog { get; private set; }
        public SelectionDialog SelectionDialog { get; private set; }
        public WebContactDialog ContactDialog { get; private set; }

        /// <summary>
        /// Starts false and is passed back into the breakpoint's IsActive parameter on every
        /// render.
        /// </summary>
        public bool IsXSmallScreen { get; private set; } = false;

        protected override async Task OnInitializedAsync()
        {
            try
            {
                StateHasChanged();
                CommonUIComponentsService.RegisterService(this);
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Returns early when the reported state matches the stored one, so the service is notified
        /// only on real transitions, for example from false to true when the viewport shrinks to
        /// the extra-small size.
        /// </summary>
        private void XSmall_IsActiveChanged(bool isXSmallScreen)
        {
            if (isXSmallScreen == IsXSmallScreen)
                return;

            IsXSmallScreen = isXSmallScreen;
            CommonUIComponentsService?.HandleScreenSizeChange();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<WebDxMessageBox>(0);
            // The lambda runs after rendering, so MessageBox stays null until the first render has
            // finished; the same holds for every other captured dialog.
            builder.AddComponentReferenceCapture(1, value => MessageBox = (WebDxMessageBox)value);
            builder.CloseComponent();

            builder.OpenComponent<WebFileSelect>(2);
            builder.AddComponentReferenceCapture(3, value => FileSelect = (WebFileSelect)value);
            builder.CloseComponent();

            builder.OpenComponent<PopupReportList>(4);
            builder.AddComponentReferenceCapture(5, value => ReporDialog = (PopupReportList)value);
            builder.CloseComponent();

            builder.OpenComponent<TranslateDialog>(6);
            builder.AddComponentReferenceCapture(7, value => TranslateDialog = (TranslateDialog)value);
            builder.CloseComponent();

            builder.OpenComponent<SelectionDialog>(8);
            builder.AddComponentReferenceCapture(9, value => SelectionDialog = (SelectionDialog)value);
            builder.CloseComponent();

            builder.OpenComponent<GlobalLoading>(10);
            builder.CloseComponent();

            builder.OpenComponent<DxLayoutBreakpoint>(11);
            builder.AddComponentParameter(12, "DeviceSize", DeviceSize.XSmall);
            builder.AddComponentParameter(13, "IsActive", IsXSmallScreen);
            builder.AddComponentParameter(14, "IsActiveChanged", EventCallback.Factory.Create<bool>(this, XSmall_IsActiveChanged));
            builder.CloseComponent();

            builder.OpenComponent<WebContactDialog>(15);
            builder.AddComponentReferenceCapture(16, value => ContactDialog = (WebContactDialog)value);
            builder.CloseComponent();
        }

        private sealed class InteractiveServerModeAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
        }
    }
}
