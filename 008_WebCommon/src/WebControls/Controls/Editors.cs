/*
 * Wraps DevExpress Blazor editors in components that share one layout path.
 * WebDxEditorBase.BuildRenderTree renders nothing, the editor alone, or the editor inside a
 * DxFormLayoutItem, and each subclass supplies the editor through BuildEditor. Most subclasses
 * start the inner component with Open, which adds the caller's pass-through attributes and the
 * shared lock, enabled and input-id state; they then add their own parameters and close it. On a
 * change, each editor first stores the new value in its own parameter so the next render shows it,
 * then raises the matching Changed callback for two-way binding. The text box and date editor
 * accept their value under two names and record in SetParametersAsync which one the parent passed.
 */
using System.ComponentModel;
using System.Globalization;
using System.Linq.Expressions;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using WebControls.Services;

namespace WebControls.Controls
{
    /// <summary>A selector whose value a page sets or reads through its base (the current user, branch...).</summary>
    public interface IWebDxButtonSelect
    {
        /// <summary>
        /// A page sets this to preselect the selector's value or reads it back after the user
        /// chooses.
        /// </summary>
        object Value { get; set; }
        bool Enabled { get; set; }
    }

    /// <summary>
    /// Like IWebDxButtonSelect but exposes only the value, with no enabled state.
    /// </summary>
    public interface IWebDxButtonSelection
    {
        object Value { get; set; }
    }

    /// <summary>Base of the editors: the editor in a form layout item captioned LabelText (or Caption,
    /// Label) over ColSpanMd/Lg/Xl columns, or the editor alone with IsForm false. The caller's other
    /// attributes (maxlength, min...) go on the editor.</summary>
    public abstract class WebDxEditorBase : ComponentBase
    {
        [Parameter] public string LabelText { get; set; }
        [Parameter] public string Caption { get; set; }
        [Parameter] public string Label { get; set; }
        [Parameter] public bool ShowLabel { get; set; } = true;
        [Parameter] public int ColSpan { get; set; }
        [Parameter] public int ColSpanMd { get; set; }
        [Parameter] public int ColSpanLg { get; set; }
        [Parameter] public int ColSpanXl { get; set; }
        [Parameter] public int ColSpanXxl { get; set; }
        [Parameter] public int LabelColSpanSm { get; set; }
        [Parameter] public bool IsForm { get; set; } = true;
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public bool Visible { get; set; } = true;
        [Parameter] public bool ReadOnly { get; set; }
        [Parameter] public string CssClass { get; set; }
        [Parameter] public string InputId { get; set; }
        /// <summary>
        /// Any attribute the caller writes that matches no parameter lands here and is passed to
        /// the inner editor by Open.
        /// </summary>
        [Parameter(CaptureUnmatchedValues = true)] public IReadOnlyDictionary<string, object> Attributes { get; set; }

        protected abstract void BuildEditor(RenderTreeBuilder b);
        /// <summary>
        /// Subclasses widen this, e.g. the text box also locks on IsReadOnly.
        /// </summary>
        protected virtual bool IsLocked => ReadOnly;

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            // Hidden editors render nothing, not even their layout item, so the form's columns
            // close up.
            if (!Visible) return;
            if (!IsForm) { BuildEditor(b); return; }
            b.OpenComponent<DxFormLayoutItem>(0);
            // The caption comes from LabelText first, then Caption, then Label; ShowLabel false
            // drops it whatever is set.
            b.AddComponentParameter(1, "Caption", ShowLabel ? LabelText ?? Caption ?? Label : null);
            // ColSpan stands in for the medium width only when ColSpanMd is 0 or less.
            b.AddComponentParameter(2, "ColSpanMd", ColSpanMd > 0 ? ColSpanMd : ColSpan);
            b.AddComponentParameter(3, "ColSpanLg", ColSpanLg);
            b.AddComponentParameter(4, "ColSpanXl", ColSpanXl);
            // ColSpanXxl becomes a class: CssClass null with ColSpanXxl 3 gives "col-xxl-3"; both
            // unset join to " ", which Trim turns into "".
            b.AddComponentParameter(5, "CssClass", string.Join(" ", CssClass, ColSpanXxl > 0 ? $"col-xxl-{ColSpanXxl}" : null).Trim());
            // The template ignores its context and renders BuildEditor, so the same editor appears
            // inside the layout item as it would alone.
            b.AddComponentParameter(6, "ChildContent", (RenderFragment<object>)(_ => BuildEditor));
            b.CloseComponent();
        }

        /// <summary>Opens the editor (T) with the common settings and the caller's attributes.</summary>
        protected void Open<T>(RenderTreeBuilder b, IDictionary<string, object> attributes = null) where T : Microsoft.AspNetCore.Components.IComponent
        {
            // Editor content starts at sequence 10 so it stays apart from the layout item's 0–6;
            // subclasses add their parameters from 20.
            b.OpenComponent<T>(10);
            // The caller's attributes come first and the subclass's own follow; when the caller
            // gave none, only the subclass's dictionary is passed, which may be null.
            b.AddMultipleAttributes(11, Attributes?.Concat(attributes ?? new Dictionary<string, object>()) ?? attributes);
            // Only DevExpress editors receive the lock, enabled and input-id parameters; other
            // components get just the attributes.
            if (typeof(DxEditorBase).IsAssignableFrom(typeof(T)))
            {
                b.AddComponentParameter(12, "ReadOnly", IsLocked);
                b.AddComponentParameter(13, "Enabled", Enabled);
                b.AddComponentParameter(14, "InputId", InputId);
            }
        }

        /// <summary>The text converted to T; false for text that does not convert.</summary>
        protected static bool TryParse<T>(string text, out T value)
        {
            // Converts in the current culture, e.g. "12,5" becomes 12.5 for decimal under a
            // comma-decimal culture. The filter catches the exceptions converters raise for bad
            // text, including wrappers whose inner exception is a FormatException or
            // OverflowException; any other exception propagates.
            try { value = (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(null, CultureInfo.CurrentCulture, text); return true; }
            catch (Exception e) when (e is FormatException or NotSupportedException or ArgumentException || e.InnerException is FormatException or OverflowException)
            { value = default; return false; }
        }
    }

    /// <summary>A text box bound to a value of any type, under the name Value or Text
    /// (@bind-Value, @bind-Text): typed text that does not convert leaves the value as it was.</summary>
    public class WebDxTextBox<TData> : WebDxEditorBase
    {
        [Parameter] public TData Value { get; set; }
        [Parameter] public EventCallback<TData> ValueChanged { get; set; }
        [Parameter] public Expression<Func<TData>> ValueExpression { get; set; }
        [Parameter] public TData Text { get; set; }
        [Parameter] public EventCallback<TData> TextChanged { get; set; }
        [Parameter] public Expression<Func<TData>> TextExpression { get; set; }
        [Parameter] public bool IsReadOnly { get; set; }
        [Parameter] public bool Password { get; set; }
        [Parameter] public string NullText { get; set; }
        [Parameter] public int MaxLength { get; set; }
        [Parameter] public bool Mandatory { get; set; }
        [Parameter] public bool IsNumeric { get; set; }
        [Parameter] public bool TextAlignStart { get; set; }
        [Parameter] public bool SelectAllTextOnFocus { get; set; } = true;
        [Parameter] public bool BindOnInput { get; set; }
        [Parameter] public BindValueMode BindValueMode { get; set; }
        /// <summary>
        /// True when the parent bound Text rather than Value; it decides which one is shown and
        /// which callback a change raises.
        /// </summary>
        bool byText;
        protected override bool IsLocked => ReadOnly || IsReadOnly;

        public override Task SetParametersAsync(ParameterView parameters)
        {
            // Recomputed on every parameter update, before the base assigns the parameters.
            byText = parameters.TryGetValue<TData>(nameof(Text), out _);
            return base.SetParametersAsync(parameters);
        }

        async Task Change(string text)
        {
            // Text that does not convert is dropped, e.g. "abc" for an int: no callback is raised
            // and the next render shows the old value.
            if (!TryParse<TData>(text, out var value)) return;
            // The local copy is set before the callback so the box keeps the new value even if the
            // parent does not rebind.
            if (byText) { Text = value; await TextChanged.InvokeAsync(value); }
            else { Value = value; await ValueChanged.InvokeAsync(value); }
        }

        protected override void BuildEditor(RenderTreeBuilder b)
        {
            // Each HTML attribute is added only when its option is set; MaxLength 0 adds no
            // maxlength.
            var attributes = new Dictionary<string, object>();
            if (MaxLength > 0) attributes["maxlength"] = MaxLength;
            if (Mandatory) attributes["required"] = true;
            if (IsNumeric) attributes["inputmode"] = "decimal";
            if (TextAlignStart) attributes["style"] = "text-align:start";
            if (SelectAllTextOnFocus) attributes["onfocus"] = "this.select()";
            Open<DxTextBox>(b, attributes);
            // The DevExpress box works on text, so the bound value of any type is turned into a
            // string here and converted back in Change.
            b.AddComponentParameter(21, "Text", WebHelper.Text(byText ? Text : Value));
            b.AddComponentParameter(22, "TextChanged", EventCallback.Factory.Create<string>(this, Change));
            b.AddComponentParameter(23, "Password", Password);
            b.AddComponentParameter(24, "NullText", NullText);
            // BindOnInput forces per-keystroke binding and overrides the BindValueMode passed in.
            b.AddComponentParameter(25, "BindValueMode", BindOnInput ? BindValueMode.OnInput : BindValueMode);
            b.CloseComponent();
        }
    }

    /// <summary>
    /// A multi-line text editor bound through Text, two rows high unless Rows says otherwise.
    /// </summary>
    public class WebDxMemo : WebDxEditorBase
    {
        [Parameter] public string Text { get; set; }
        [Parameter] public EventCallback<string> TextChanged { get; set; }
        [Parameter] public Expression<Func<string>> TextExpression { get; set; }
        [Parameter] public int Rows { get; set; } = 2;

        protected override void BuildEditor(RenderTreeBuilder b)
        {
            Open<DxMemo>(b);
            b.AddComponentParameter(20, "Text", Text);
            // Stores the text locally before raising TextChanged, as the other editors do.
            b.AddComponentParameter(21, "TextChanged", EventCallback.Factory.Create<string>(this, async text => { Text = text; await TextChanged.InvokeAsync(text); }));
            b.AddComponentParameter(22, "Rows", Rows);
            b.CloseComponent();
        }
    }

    /// <summary>A date editor bound under the name Date or Value.</summary>
    public class WebDxDateEdit<T> : WebDxEditorBase
    {
        [Parameter] public T Date { get; set; }
        [Parameter] public EventCallback<T> DateChanged { get; set; }
        [Parameter] public Expression<Func<T>> DateExpression { get; set; }
        [Parameter] public T Value { get; set; }
        [Parameter] public EventCallback<T> ValueChanged { get; set; }
        [Parameter] public Expression<Func<T>> ValueExpression { get; set; }
        [Parameter] public string Mask { get; set; }
        [Parameter] public DataEditorClearButtonDisplayMode ClearButtonDisplayMode { get; set; }
        /// <summary>
        /// True when the parent bound Value; otherwise the editor reads and writes Date.
        /// </summary>
        bool byValue;

        public override Task SetParametersAsync(ParameterView parameters)
        {
            byValue = parameters.TryGetValue<T>(nameof(Value), out _);
            return base.SetParametersAsync(parameters);
        }

        /// <summary>
        /// Returns the picked date through whichever parameter the parent bound.
        /// </summary>
        async Task Change(T date)
        {
            if (byValue) { Value = date; await ValueChanged.InvokeAsync(date); }
            else { Date = date; await DateChanged.InvokeAsync(date); }
        }

        protected override void BuildEditor(RenderTreeBuilder b)
        {
            Open<DxDateEdit<T>>(b);
            b.AddComponentParameter(20, "Date", byValue ? Value : Date);
            b.AddComponentParameter(21, "DateChanged", EventCallback.Factory.Create<T>(this, Change));
            b.AddComponentParameter(22, "Mask", Mask);
            b.AddComponentParameter(23, "ClearButtonDisplayMode", ClearButtonDisplayMode);
            b.CloseComponent();
        }
    }

    /// <summary>
    /// A check box bound through Checked.
    /// </summary>
    public class WebDxCheckBox : WebDxEditorBase
    {
        [Parameter] public bool Checked { get; set; }
        [Parameter] public EventCallback<bool> CheckedChanged { get; set; }
        [Parameter] public Expression<Func<bool>> CheckedExpression { get; set; }

        protected override void BuildEditor(RenderTreeBuilder b)
        {
            Open<DxCheckBox<bool>>(b);
            b.AddComponentParameter(20, "Checked", Checked);
            b.AddComponentParameter(21, "CheckedChanged", EventCallback.Factory.Create<bool>(this, async value => { Checked = value; await CheckedChanged.InvokeAsync(value); }));
            b.AddComponentParameter(22, "ReadOnly", ReadOnly);
            b.AddComponentParameter(23, "Enabled", Enabled);
            b.CloseComponent();
        }
    }

    /// <summary>A select of Data's items showing TextFieldName (records with none: their Name); the chosen item's ValueFieldName value
    /// (or the item itself) is the value. With no Data it lists the values of the Enum's type (or of
    /// TData when it is an enum). KeyName matches an item value to its item by that field.</summary>
    public class WebDxComboBox<TData> : WebDxEditorBase
    {
        [Parameter] public System.Collections.IEnumerable Data { get; set; }
        [Parameter] public TData Value { get; set; }
        [Parameter] public EventCallback<TData> ValueChanged { get; set; }
        [Parameter] public Expression<Func<TData>> ValueExpression { get; set; }
        [Parameter] public string Text { get; set; }
        [Parameter] public EventCallback<string> TextChanged { get; set; }
        [Parameter] public string TextFieldName { get; set; }
        [Parameter] public string ValueFieldName { get; set; }
        [Parameter] public string KeyName { get; set; }
        [Parameter] public Enum Enum { get; set; }
        [Parameter] public string NullText { get; set; }
        [Parameter] public bool ClearButtonDisplayMode { get; set; } = true;

        IEnumerable<object> Items()
        {
            // Data, when given, wins over any enum listing.
            if (Data != null) return Data.Cast<object>();
            // The enum type is taken from Enum's runtime type, else from the type under a nullable
            // TData, else from TData itself. For a nullable enum TData this lists that enum's
            // values; for a string TData with no Data the list is empty.
            var type = Enum?.GetType() ?? Nullable.GetUnderlyingType(typeof(TData)) ?? typeof(TData);
            return type.IsEnum ? System.Enum.GetValues(type).Cast<object>() : Array.Empty<object>();
        }

        protected override void BuildEditor(RenderTreeBuilder b)
        {
            var items = Items().ToList();
            object value = Value;
            // With KeyName, the item whose KeyName field equals Value's is passed instead of
            // Value, so a separately loaded object with the same key shows as selected. With no
            // match, Value stays as it is.
            if (KeyName != null && value != null)
                value = items.FirstOrDefault(i => Equals(WebHelper.Field(i, KeyName), WebHelper.Field(Value, KeyName))) ?? value;
            Open<DxComboBox<object, TData>>(b);
            b.AddComponentParameter(20, "Data", items);
            // A value that is not a TData, such as null, is passed as TData's default.
            b.AddComponentParameter(21, "Value", value is TData v ? v : default);
            b.AddComponentParameter(22, "ValueChanged", EventCallback.Factory.Create<TData>(this, async v => { Value = v; await ValueChanged.InvokeAsync(v); }));
            b.AddComponentParameter(23, "Text", Text);
            b.AddComponentParameter(24, "TextChanged", EventCallback.Factory.Create<string>(this, async t => { Text = t; await TextChanged.InvokeAsync(t); }));
            // With no TextFieldName, the items show their Name when the first item has a Name
            // property; an empty list gets none.
            b.AddComponentParameter(25, "TextFieldName", TextFieldName ?? (items.FirstOrDefault()?.GetType().GetProperty("Name") != null ? "Name" : null)); // records show their name
            // An enum list (EnumClass items) chooses by its value unless the page names another field.
            b.AddComponentParameter(26, "ValueFieldName", ValueFieldName ?? (items.FirstOrDefault() is global::Data.CommonMethods.IEnumClass ? "Value" : null));
            b.AddComponentParameter(27, "NullText", NullText);
            // The bool maps to the DevExpress clear-button mode: true shows it automatically,
            // false never.
            b.AddComponentParameter(28, "ClearButtonDisplayMode", ClearButtonDisplayMode ? DataEditorClearButtonDisplayMode.Auto : DataEditorClearButtonDisplayMode.Never);
            b.CloseComponent();
        }
    }

    /// <summary>A list of check boxes, one for each item (its Name), bound to the Ids of the checked items.
    /// The items come from Data or, once, from DataAsync.</summary>
    public class WebDxDropDownListBox<TItem> : WebDxEditorBase
    {
        [Parameter] public IEnumerable<TItem> Data { get; set; }
        [Parameter] public Func<Task<IEnumerable<TItem>>> DataAsync { get; set; }
        [Parameter] public IList<Guid> IdList { get; set; }
        [Parameter] public EventCallback<IList<Guid>> IdListChanged { get; set; }
        /// <summary>
        /// Items fetched from DataAsync; Data still takes precedence when both are set.
        /// </summary>
        IEnumerable<TItem> loaded;

        protected override async Task OnInitializedAsync()
        {
            // Runs once at initialisation, so a later change of DataAsync is not reloaded.
            if (DataAsync != null) loaded = await DataAsync();
        }

        async Task Toggle(Guid id, bool on)
        {
            // Removing the id first keeps it from appearing twice, and every toggle builds a new
            // list. For example, [A,B] unchecking A gives [B], and checking C then gives [B,C].
            var ids = (IdList ?? new List<Guid>()).Where(x => x != id).ToList();
            if (on) ids.Add(id);
            IdList = ids;
            await IdListChanged.InvokeAsync(ids);
        }

        protected override void BuildEditor(RenderTreeBuilder b)
        {
            b.OpenElement(10, "div");
            b.AddAttribute(11, "class", "form-control");
            b.AddAttribute(12, "style", "max-height:12em;overflow:auto");
            b.AddMultipleAttributes(13, Attributes);
            foreach (var item in Data ?? loaded ?? Enumerable.Empty<TItem>())
            {
                // Items whose Id field is not a Guid are not listed at all.
                if (WebHelper.Field(item, "Id") is not Guid id) continue;
                b.OpenElement(14, "label");
                b.AddAttribute(15, "class", "d-block");
                b.OpenElement(16, "input");
                b.AddAttribute(17, "type", "checkbox");
                b.AddAttribute(18, "class", "form-check-input me-1");
                // With IdList null, every box starts unchecked.
                b.AddAttribute(19, "checked", IdList?.Contains(id) == true);
                b.AddAttribute(20, "disabled", ReadOnly || !Enabled);
                // The browser's change event carries the new checked state as a bool.
                b.AddAttribute(21, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => Toggle(id, e.Value is true)));
                b.CloseElement();
                b.AddContent(22, WebHelper.Text(WebHelper.Field(item, "Name")));
                b.CloseElement();
            }
            b.CloseElement();
        }
    }

    /// <summary>A quantity between Min and Max, typed or stepped by one.</summary>
    public class WebCounter : WebDxEditorBase
    {
        [Parameter] public decimal Value { get; set; }
        [Parameter] public EventCallback<decimal> ValueChanged { get; set; }
        /// <summary>
        /// The defaults cover the whole decimal range, so clamping has no effect until Min or Max
        /// is set.
        /// </summary>
        [Parameter] public decimal Min { get; set; } = decimal.MinValue;
        [Parameter] public decimal Max { get; set; } = decimal.MaxValue;

        async Task Set(decimal value)
        {
            // Every change is clamped: with Min 0, Max 10 and Value 10, pressing + gives 11,
            // stored as 10.
            Value = Math.Clamp(value, Min, Max);
            await ValueChanged.InvokeAsync(Value);
        }

        void Step(RenderTreeBuilder b, string text, int step)
        {
            b.OpenComponent<DxButton>(30);
            b.AddComponentParameter(31, "Text", text);
            b.AddComponentParameter(32, "Enabled", Enabled && !ReadOnly);
            // Value is read when the button is clicked, so steps build on the latest value.
            b.AddComponentParameter(33, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => Set(Value + step)));
            b.CloseComponent();
        }

        protected override void BuildEditor(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "d-flex gap-1");
            Step(b, "-", -1);
            Open<DxSpinEdit<decimal>>(b);
            b.AddComponentParameter(20, "Value", Value);
            // Typed values also go through Set, so they are clamped the same way as steps.
            b.AddComponentParameter(21, "ValueChanged", EventCallback.Factory.Create<decimal>(this, Set));
            b.CloseComponent();
            Step(b, "+", 1);
            b.CloseElement();
        }
    }

    /// <summary>A photo and, while editable, a file input that replaces it.</summary>
    public class WebPicture : WebDxEditorBase
    {
        [Parameter] public byte[] Photo { get; set; }
        [Parameter] public EventCallback<byte[]> PhotoChanged { get; set; }

        async Task Load(InputFileChangeEventArgs e)
        {
            using var data = new MemoryStream();
            // The read is limited to 10 MB; a larger file makes it fail before Photo changes.
            await e.File.OpenReadStream(10 * 1024 * 1024).CopyToAsync(data);
            Photo = data.ToArray();
            await PhotoChanged.InvokeAsync(Photo);
        }

        protected override void BuildEditor(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddMultipleAttributes(1, Attributes);
            // The bytes are shown as a base64 data address marked JPEG, whatever the file format
            // was.
            if (Photo is { Length: > 0 })
                b.AddMarkupContent(2, $"<img class=\"img-thumbnail d-block mb-1\" style=\"max-height:12em\" src=\"data:image/jpeg;base64,{Convert.ToBase64String(Photo)}\" />");
            // The file input appears only while the editor is enabled and not read-only.
            if (Enabled && !ReadOnly)
            {
                b.OpenComponent<InputFile>(3);
                b.AddComponentParameter(4, "accept", "image/*");
                b.AddComponentParameter(5, "class", "form-control");
                b.AddComponentParameter(6, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, Load));
                b.CloseComponent();
            }
            b.CloseElement();
        }
    }

    /// <summary>A read-only text with a button that opens a selection (OnButtonClick, or Enter in the
    /// box with the typed text through OnKeyDown) and a button that clears it (OnButtonClear).</summary>
    public class WebDxButtonEdit : WebDxEditorBase
    {
        [Parameter] public string Text { get; set; }
        [Parameter] public EventCallback<(KeyboardEventArgs, string)> OnKeyDown { get; set; }
        [Parameter] public EventCallback<string> OnButtonClick { get; set; }
        [Parameter] public EventCallback OnButtonClear { get; set; }
        /// <summary>
        /// The last text typed into the box; Text itself changes only when the page sets it.
        /// </summary>
        string typed;

        void Button(RenderTreeBuilder b, string icon, Func<Task> click)
        {
            b.OpenComponent<DxButton>(30);
            b.AddComponentParameter(31, "IconCssClass", icon);
            b.AddComponentParameter(32, "RenderStyleMode", ButtonRenderStyleMode.Outline);
            b.AddComponentParameter(33, "Enabled", Enabled && !ReadOnly);
            b.AddComponentParameter(34, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, click));
            b.CloseComponent();
        }

        protected override void BuildEditor(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "input-group");
            // Each keydown passes the event and the typed text (or Text, when nothing has been
            // typed) to OnKeyDown, which decides what Enter does.
            Open<DxTextBox>(b, new Dictionary<string, object>
            {
                ["onkeydown"] = EventCallback.Factory.Create<KeyboardEventArgs>(this, e => OnKeyDown.InvokeAsync((e, typed ?? Text))),
            });
            b.AddComponentParameter(20, "Text", Text);
            b.AddComponentParameter(21, "TextChanged", EventCallback.Factory.Create<string>(this, t => typed = t));
            // Per-keystroke binding keeps typed current for the keydown handler.
            b.AddComponentParameter(22, "BindValueMode", BindValueMode.OnInput);
            b.CloseComponent();
            // The selection button passes Text, not the typed text.
            Button(b, "fa-solid fa-ellipsis", () => OnButtonClick.InvokeAsync(Text));
            // Clearing forgets the typed text, so later keydowns fall back to Text; the component
            // itself is passed as the callback argument.
            Button(b, "fa-solid fa-xmark", () => { typed = null; return OnButtonClear.InvokeAsync(this); });
            b.CloseElement();
        }
    }
}
