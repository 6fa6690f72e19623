/*
 * Shows a contact-editing popup built in code from DevExpress Blazor components, and lets a caller
 * await the user's choice. ShowPopUp loads the contact, shows the popup and waits on a
 * TaskCompletionSource. HandleSave, HandleCancel or the popup's VisibleChanged callback completes
 * that task. Each editor writes straight into Contact through a setter delegate built by
 * AddEditorItem. IsSave is reset when the popup is shown and set only after validation and OnSave
 * succeed, and it decides whether the caller gets the edited contact or null.
 */
using System.Linq.Expressions;
using Business.Commons;
using Data;
using Data.Localization;
using Data.VO.Commons;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using WebCommon.Services.Components;

namespace WebCommon.Components.Dialog;

public class WebContactDialog : ComponentBase
{
    [Inject] private CommonUIComponentsService CommonUIComponentsService { get; set; }

    /// <summary>
    /// Is null when the injected service is unset, and the null-conditional calls below then skip
    /// showing errors.
    /// </summary>
    private WebControls.Controls.WebDxMessageBox MessageBox => CommonUIComponentsService?.MessageBox;

    /// <summary>
    /// 儲存事件回調，提供外部處理儲存邏輯
    /// </summary>
    [Parameter] public EventCallback<ContactVO> OnSave { get; set; }

    private bool IsVisible { get; set; }
    /// <summary>
    /// The working contact that every editor reads and writes, replaced on each ShowPopUp call.
    /// </summary>
    private ContactVO Contact { get; set; } = new();
    /// <summary>
    /// Used by HandleSave before OnSave runs, so a throw from validate stops the save.
    /// </summary>
    private FDM.Commons.ContactFDM _fdm = new();
    /// <summary>
    /// Created fresh on each ShowPopUp call and completed by save, cancel or the popup hiding
    /// itself.
    /// </summary>
    private TaskCompletionSource _tcs;

    /// <summary>
    /// 儲存中屬性
    /// </summary>
    private bool IsSave { get; set; }

    public async Task<ContactVO> ShowPopUp(ContactVO contact = null)
    {
        // A null argument starts from a new, empty ContactVO; otherwise the editors work on
        // whatever EntityClone returns.
        Contact = contact?.EntityClone() ?? new();
        IsVisible = true;
        // InvokeAsync lets callers outside the renderer's context request the re-render that shows
        // the popup.
        await InvokeAsync(StateHasChanged);
        _tcs = new TaskCompletionSource();
        await _tcs.Task; // ← 真的等 Popup 按鈕

        // IsSave is true only when HandleSave got past validation and the OnSave callback, so
        // cancel or close yields null.
        if (IsSave)
        {
            return Contact;
        }

        return null;
    }

    /// <summary>
    ///  Popup 顯示後事件處理
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    private async Task DxPopup_Shown(PopupShownEventArgs args)
    {
        try
        {
            // Reset on every opening so a save in an earlier showing cannot make a later cancel
            // return the contact.
            IsSave = false;
        }
        catch (Exception ex)
        {
            MessageBox?.ShowException(ex, "Error");
        }
    }
    
    /// <summary>
    /// 處理儲存按鈕的點擊事件
    /// </summary>
    /// <returns></returns>
    private async Task HandleSave()
    {
        try
        {
            // If this throws, the catch shows the error and the popup stays open with the awaited
            // task still pending.
            _fdm.validate(Contact);
            
            if (OnSave.HasDelegate)
            {
                // Awaited before IsSave is set, so an exception from the handler keeps the dialog
                // open and the caller waiting.
                await OnSave.InvokeAsync(Contact);
            }
            IsSave = true;

            // 關閉視窗
            IsVisible = false;
            // No explicit StateHasChanged is needed because the button's EventCallback targets
            // this component, which re-renders after the handler.
            _tcs?.SetResult();
        }
        catch (Exception ex)
        {
            MessageBox?.ShowException(ex, "Error");
        }
    }

    private void HandleCancel()
    {
        IsVisible = false;
        // Called from the close button and the footer Cancel button alike, neither of which sets
        // IsSave.
        StateHasChanged();
        _tcs?.SetResult();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DxPopup>(0);
        builder.AddComponentParameter(1, "HeaderText", Resources.Contact);
        builder.AddComponentParameter(2, "Width", "600px");
        builder.AddComponentParameter(3, "AllowDrag", true);
        // Outside clicks would hide the popup without completing the pending task. Every other close
        // must complete the pending task, through HandleSave, HandleCancel or VisibleChanged.
        builder.AddComponentParameter(4, "CloseOnOutsideClick", false);
        builder.AddComponentParameter(5, "ShowCloseButton", true);
        builder.AddComponentParameter(6, "ShowFooter", true);
        builder.AddComponentParameter(7, "Shown", EventCallback.Factory.Create<PopupShownEventArgs>(this, DxPopup_Shown));
        builder.AddComponentParameter(8, "CloseButtonClick", EventCallback.Factory.Create(this, HandleCancel));
        // One-way value; VisibleChanged below carries changes made by the popup itself back into
        // IsVisible.
        builder.AddComponentParameter(9, "Visible", IsVisible);
        // Keeps IsVisible in step when the popup changes its own visibility, and releases the
        // awaiting caller when the popup hides itself.
        builder.AddComponentParameter(10, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value =>
        {
            IsVisible = value;
            if (!value)
            {
                // TrySetResult is used because HandleSave or HandleCancel may already have
                // completed the task, and a second SetResult would throw.
                _tcs?.TrySetResult();
            }
        }));
        // Sequence numbers restart inside each nested fragment because it builds its own frame
        // list.
        builder.AddAttribute(11, "BodyTemplate", (RenderFragment<IPopupElementInfo>)(popupContext => body =>
        {
            body.OpenElement(0, "div");
            body.AddAttribute(1, "class", "p-3");
            body.OpenComponent<DxFormLayout>(2);
            body.AddAttribute(3, "ChildContent", (RenderFragment)(layout =>
            {
                // A ColSpanMd of 6 puts two fields on a row, 12 a full row; each call gets its own
                // region sequence from 10 to 19.
                AddEditorItem(layout, 10, Resources.LocalName, 6, 0, Contact.LocalName, value => Contact.LocalName = value, () => Contact.LocalName);
                AddEditorItem(layout, 11, Resources.EnglishName, 6, 0, Contact.EnglishName, value => Contact.EnglishName = value, () => Contact.EnglishName);
                AddEditorItem(layout, 12, Resources.LandPhone, 6, 0, Contact.LandPhone, value => Contact.LandPhone = value, () => Contact.LandPhone);
                AddEditorItem(layout, 13, Resources.CellPhone, 6, 0, Contact.CellPhone, value => Contact.CellPhone = value, () => Contact.CellPhone);
                AddEditorItem(layout, 14, Resources.Fax, 6, 0, Contact.Fax, value => Contact.Fax = value, () => Contact.Fax);
                AddEditorItem(layout, 15, Resources.Email, 6, 0, Contact.Email, value => Contact.Email = value, () => Contact.Email);
                AddEditorItem(layout, 16, Resources.WebSite, 12, 0, Contact.WebSite, value => Contact.WebSite = value, () => Contact.WebSite);
                // A memoRows of 2 renders the address fields as two-line memos instead of text
                // boxes.
                AddEditorItem(layout, 17, Resources.HomeAdrees, 12, 2, Contact.HomeAdrees, value => Contact.HomeAdrees = value, () => Contact.HomeAdrees);
                AddEditorItem(layout, 18, Resources.WorkAdrees, 12, 2, Contact.WorkAdrees, value => Contact.WorkAdrees = value, () => Contact.WorkAdrees);
                AddEditorItem(layout, 19, Resources.PostCode, 6, 0, Contact.PostCode, value => Contact.PostCode = value, () => Contact.PostCode);
            }));
            body.CloseComponent();
            body.CloseElement();
        }));
        builder.AddAttribute(12, "FooterTemplate", (RenderFragment<IPopupElementInfo>)(context => footer =>
        {
            footer.OpenElement(0, "div");
            footer.AddAttribute(1, "class", "d-flex w-100 justify-content-end p-3");
            footer.OpenComponent<DxButton>(2);
            footer.AddComponentParameter(3, "Text", Resources.Cancel);
            footer.AddComponentParameter(4, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCancel));
            footer.AddComponentParameter(5, "RenderStyle", ButtonRenderStyle.Secondary);
            footer.AddComponentParameter(6, "CssClass", "me-2");
            footer.CloseComponent();
            footer.OpenComponent<DxButton>(7);
            footer.AddComponentParameter(8, "Text", Resources.Save);
            footer.AddComponentParameter(9, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, HandleSave));
            footer.AddComponentParameter(10, "RenderStyle", ButtonRenderStyle.Primary);
            footer.CloseComponent();
            footer.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// 加入一個表單欄位，memoRows 大於 0 時使用多行輸入框
    /// </summary>
    private void AddEditorItem(RenderTreeBuilder builder, int sequence, string caption, int colSpanMd, int memoRows,
        string value, Action<string> setter, Expression<Func<string>> expression)
    {
        // The region gives each item its own sequence space, so the inner numbers 0 to 5 can
        // repeat across the ten items.
        builder.OpenRegion(sequence);
        builder.OpenComponent<DxFormLayoutItem>(0);
        builder.AddComponentParameter(1, "Caption", caption);
        builder.AddComponentParameter(2, "ColSpanMd", colSpanMd);
        builder.AddAttribute(3, "ChildContent", (RenderFragment<object>)(context => editor =>
        {
            // For example, HomeAdrees passes 2 and gets a DxMemo with Rows 2, while PostCode
            // passes 0 and gets a DxTextBox.
            if (memoRows > 0)
            {
                editor.OpenComponent<DxMemo>(0);
                editor.AddComponentParameter(1, "Rows", memoRows);
            }
            else
            {
                // A different sequence number from DxMemo keeps the renderer's diff from treating
                // the two component types as the same frame.
                editor.OpenComponent<DxTextBox>(2);
            }
            // The value is captured when the tree is built; the re-render after TextChanged
            // supplies the updated one.
            editor.AddComponentParameter(3, "Text", value);
            editor.AddComponentParameter(4, "TextChanged", EventCallback.Factory.Create<string>(this, setter));
            // The expression tells the editor which Contact property it is bound to, for form
            // validation.
            editor.AddComponentParameter(5, "TextExpression", expression);
            editor.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
