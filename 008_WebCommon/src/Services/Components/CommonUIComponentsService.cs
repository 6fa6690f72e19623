using System;
using WebCommon.Components.Dialog;
using WebCommon.Components.Layout;
using WebCommon.ReportBase;
using WebControls.Controls;
using WebControls.Services;

namespace WebCommon.Services.Components;

/// <summary>
/// Provides methods and properties for managing common UI components, including message boxes, file selectors, report dialogs, and translation dialogs.
/// </summary>
public class CommonUIComponentsService(ControlsUIComponentsService controlsUIComponentsService)
{
    /// <summary>
    /// Action used to open the translation dialog.
    /// </summary>
    public Action? OpenTranslateDialog;

    /// <summary>
    /// This is null until RegisterService runs; before that, the dialog properties throw, and only
    /// IsXSmallScreen guards against it.
    /// </summary>
    private CommonComponents CommonComponents { get; set; }

    /// <summary>
    /// Gets the message box component used for displaying messages and dialogs.
    /// </summary>
    public WebDxMessageBox MessageBox => controlsUIComponentsService.MessageBox;

    /// <summary>
    /// Gets the file selection component used for selecting files.
    /// </summary>
    public WebFileSelect FileSelect => controlsUIComponentsService.FileSelect;

    /// <summary>
    /// Gets the report dialog component used for displaying reports.
    /// </summary>
    public PopupReportList ReportDialog => CommonComponents.ReporDialog;

    /// <summary>
    /// Gets the translation dialog component used for displaying translation information.
    /// </summary>
    public TranslateDialog TranslateDialog => CommonComponents.TranslateDialog;

    /// <summary>
    /// Gets the dialog component used for item selection.
    /// </summary>
    public SelectionDialog SelectionDialog => CommonComponents.SelectionDialog;

    /// <summary>
    /// Gets the dialog component used for displaying contact information.
    /// </summary>
    public WebContactDialog ContactDialog => CommonComponents.ContactDialog;

    /// <summary>
    /// Gets a value indicating whether the screen is considered extra small.
    /// </summary>
    /// <returns>True if the screen size is extra small; otherwise, false.</returns>
    public bool IsXSmallScreen => CommonComponents?.IsXSmallScreen ?? false;

    /// <summary>
    /// Occurs when the screen size changes.
    /// </summary>
    /// <remarks>Subscribe to this event to receive notifications when the screen size changes.</remarks>
    public event Action? OnScreenSizeChange;
    
    /// <summary>
    /// Sets a function that checks if the translation list has any items.
    /// </summary>
    /// <value>A function that returns true if the translation list contains items; otherwise, false.</value>
    /// <remarks>This property is used by PageBase to inject the logic for checking translation availability.</remarks>
    public Func<bool>? CheckTranslateList { private get; set; }
    
    /// <summary>
    /// Gets a value indicating whether translations are available based on the current page.
    /// </summary>
    /// <returns>True when the translation list contains at least one item; otherwise, false.</returns> 
    public bool HasTranslate => CheckTranslateList?.Invoke() ?? false;

    /// <summary>
    /// Registers the service with the specified common UI components.
    /// </summary>
    /// <param name="commonComponents">The common UI components to register.</param>
    internal void RegisterService(CommonComponents commonComponents)
    {
        // The message box, file picker and report callback are handed to the controls layer, so
        // that layer can open these dialogs through this service.
        CommonComponents = commonComponents;
        controlsUIComponentsService.Register(
            CommonComponents.MessageBox,
            CommonComponents.FileSelect,
            ShowReportDialog
        );
    }

    /// <summary>
    /// Displays a report in a popup dialog.
    /// </summary>
    /// <param name="args">The arguments containing the report configuration and data.</param>
    /// <remarks>
    /// This method shows a popup dialog containing the specified report. Use this method to display reports to the user in a modal dialog.
    /// </remarks>
    public void ShowReportDialog(ReportArgs args)
    {
        ReportDialog.ShowPopUp(args);
    }

    /// <summary>
    /// Handles the screen size change event.
    /// </summary>
    /// <remarks>
    /// This method is called internally when the screen size changes. Use this method to trigger the <see cref="OnScreenSizeChange"/> event.
    /// </remarks>
    internal void HandleScreenSizeChange()
    {
        OnScreenSizeChange?.Invoke();
    }
}
