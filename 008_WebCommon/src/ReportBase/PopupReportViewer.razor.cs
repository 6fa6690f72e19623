/*
 * Shows a report in a resizable, draggable popup that fills nearly the whole window. A caller
 * holding a reference to the component calls one of the public ShowPopUp overloads. The overload
 * loads the XtraReport into Report and sets PopupVisible, and the next render passes that report
 * to a DxReportViewer inside the popup body. Closing through the close button or the popup's own
 * visibility change resets PopupVisible.
 */
using Data;
using Data.VO.Commons;
using DevExpress.Blazor;
using DevExpress.Blazor.Reporting;
using DevExpress.XtraReports.Serialization;
using DevExpress.XtraReports.UI;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.IO;

namespace WebCommon.ReportBase
{
    /// <summary>
    /// Renders interactively on the server with prerendering turned off.
    /// </summary>
    [PopupReportViewer.ServerRenderMode]
    public class PopupReportViewer : ComponentBase
    {
        DxReportViewer ReportViewer { get; set; }
        XtraReport Report { get; set; }

        [Parameter]
        public string ReportName { get; set; }

        private bool PopupVisible { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DxPopup>(0);
            builder.AddComponentParameter(1, "HeaderText", "Report Viewer " + ReportName);
            builder.AddComponentParameter(2, "ShowFooter", true);
            builder.AddComponentParameter(3, "AllowResize", true);
            builder.AddComponentParameter(4, "AllowDrag", true);
            builder.AddComponentParameter(5, "Width", "99%");
            builder.AddComponentParameter(6, "Height", "99%");
            builder.AddComponentParameter(7, "CloseOnOutsideClick", false);
            builder.AddComponentParameter(8, "Shown", EventCallback.Factory.Create<PopupShownEventArgs>(this, Handle_Shown));
            builder.AddComponentParameter(9, "CloseButtonClick", EventCallback.Factory.Create(this, Handle_Cancel));
            builder.AddComponentParameter(10, "Scrollable", true);
            builder.AddComponentParameter(11, "ShowCloseButton", true);
            // Visible is bound to PopupVisible, so the popup only opens after a ShowPopUp call has
            // set the flag and the component has rendered again.
            builder.AddComponentParameter(12, "Visible", PopupVisible);
            // Keeps PopupVisible in step when the popup changes its own visibility, so the next
            // render does not reopen it.
            builder.AddComponentParameter(13, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => { PopupVisible = value; }));
            // The body is rebuilt on each render and reads Report at that time, so a newly loaded
            // report reaches the viewer on the next render.
            builder.AddAttribute(14, "BodyContentTemplate", (RenderFragment<IPopupElementInfo>)(context => body =>
            {
                body.OpenElement(15, "div");
                body.AddAttribute(16, "style", "height:100%; width:100%;");
                body.OpenComponent<DxReportViewer>(17);
                body.AddComponentParameter(18, "Report", Report);
                body.AddComponentParameter(19, "RootCssClasses", "w-100 h-100");
                body.AddComponentReferenceCapture(20, value => { ReportViewer = (DxReportViewer)value; });
                body.CloseComponent();
                body.CloseElement();
            }));
            builder.CloseComponent();
        }

        public void ShowPopUp(ReportVO report,object dataSource)
        {
            ReportName = report.LocalName;
            // The dynamic cast makes C# pick the ReportHelper.LoadReport overload at run time from
            // the actual type of dataSource.
            Report = ReportHelper.LoadReport(report, (dynamic)dataSource);
            ShowPopUp();
        }

        /// <summary>
        /// This overload leaves ReportName unchanged, so the header keeps the last name that was
        /// set.
        /// </summary>
        public void ShowPopUp(Stream xmlStream, object dataSource)
        {
            Report = ReportHelper.LoadReportFromStream(xmlStream,(dynamic)dataSource);
            ShowPopUp();
        }

        private void ShowPopUp()
        {
            if (Report == null)
                throw new InvalidOperationException("Report is not loaded.");
            PopupVisible = true;
            // This is reached through a method call from outside rather than from one of this
            // component's own events, so a render has to be requested explicitly.
            StateHasChanged();
        }

        void Handle_Shown(DevExpress.Blazor.PopupShownEventArgs args)
        {
        }

        void Handle_Cancel()
        {
            ClosePopup();
        }

        private void ClosePopup()
        {
            // No StateHasChanged is needed here because the EventCallback created with this
            // component as receiver re-renders it after the handler runs.
            PopupVisible = false;
        }

        private sealed class ServerRenderModeAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
        }
    }
}
