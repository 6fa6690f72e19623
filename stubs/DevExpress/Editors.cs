/*
 * Imitates DevExpress Blazor buttons and editors with plain HTML inputs, a checkbox and a native
 * select. Each editor converts the entered text through DxData, stores the result and then invokes
 * its Changed callback.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DevExpress.Blazor
{
    public enum CheckType { Checkbox, Switch }

    /// <summary>A button: icon and text (or ChildContent, given the default content), raising Click.</summary>
    public class DxButton : DxComponent
    {
        [Parameter] public string Text { get; set; }
        [Parameter] public string Title { get; set; }
        [Parameter] public string IconCssClass { get; set; }
        [Parameter] public ButtonIconPosition IconPosition { get; set; }
        [Parameter] public ButtonRenderStyle RenderStyle { get; set; } = ButtonRenderStyle.Primary;
        [Parameter] public ButtonRenderStyleMode RenderStyleMode { get; set; }
        [Parameter] public ButtonType Type { get; set; }
        [Parameter] public SizeMode SizeMode { get; set; } = SizeMode.Medium;
        [Parameter] public ThemeColor ThemeColor { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public bool Visible { get; set; } = true;
        [Parameter] public RenderFragment<RenderFragment> ChildContent { get; set; }
        [Parameter] public EventCallback<MouseEventArgs> Click { get; set; }
        /// <summary>Raised with Click: an EventCallback or a delegate, as the callers hand it.</summary>
        [Parameter] public object OnClick { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (!Visible) return;
            var style = RenderStyle == ButtonRenderStyle.None ? "" : RenderStyle == ButtonRenderStyle.Link || RenderStyleMode == ButtonRenderStyleMode.Text ? " btn-link"
                : $" btn-{(RenderStyleMode == ButtonRenderStyleMode.Outline ? "outline-" : "")}{RenderStyle.ToString().ToLowerInvariant()}";
            Open(b, "button", "btn" + style + (SizeMode == SizeMode.Large ? " btn-lg" : SizeMode == SizeMode.Small ? " btn-sm" : ""));
            b.AddAttribute(4, "type", Type.ToString().ToLowerInvariant());
            b.AddAttribute(5, "title", Title);
            b.AddAttribute(6, "disabled", !Enabled);
            b.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async m =>
            {
                await Click.InvokeAsync(m);
                if (OnClick is EventCallback<MouseEventArgs> c) await c.InvokeAsync(m);
                else if (OnClick is MulticastDelegate d) await new EventCallback(this, d).InvokeAsync(m);
            }));
            RenderFragment content = c =>
            {
                if (IconCssClass != null && IconPosition == ButtonIconPosition.BeforeText) c.AddMarkupContent(0, $"<span class=\"{IconCssClass} me-1\"></span>");
                c.AddContent(1, Text);
                if (IconCssClass != null && IconPosition == ButtonIconPosition.AfterText) c.AddMarkupContent(2, $"<span class=\"{IconCssClass} ms-1\"></span>");
            };
            b.AddContent(8, ChildContent == null ? content : ChildContent(content));
            b.CloseElement();
        }
    }

    /// <summary>Base of the editors: an input element showing a text and raising onchange (or oninput
    /// with BindValueMode.OnInput / OnDelayedInput) with the new text.</summary>
    public abstract class DxEditorBase : DxComponent
    {
        [Parameter] public bool ReadOnly { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public string NullText { get; set; }
        [Parameter] public string InputId { get; set; }
        /// <summary>
        /// Ignored here, so no clear button is drawn, unlike DevExpress editors, which show one
        /// according to this mode.
        /// </summary>
        [Parameter] public DataEditorClearButtonDisplayMode ClearButtonDisplayMode { get; set; }
        [Parameter] public BindValueMode BindValueMode { get; set; }
        [Parameter] public int InputDelay { get; set; }
        [Parameter] public bool ValidationEnabled { get; set; } = true;
        protected ElementReference input;

        public ValueTask FocusAsync() => input.FocusAsync();

        protected void Input(RenderTreeBuilder b, string type, string text, Func<string, Task> changed, int rows = 0, string pattern = null)
        {
            Open(b, rows > 0 ? "textarea" : "input", "form-control");
            if (rows > 0) b.AddAttribute(10, "rows", rows); else b.AddAttribute(11, "type", type);
            b.AddAttribute(12, "id", InputId);
            b.AddAttribute(13, "placeholder", NullText);
            b.AddAttribute(14, "readonly", ReadOnly);
            b.AddAttribute(15, "disabled", !Enabled);
            b.AddAttribute(16, "pattern", pattern);
            b.AddAttribute(17, "value", text);
            // InputDelay is ignored: any mode other than OnLostFocus raises on every keystroke,
            // where DevExpress waits InputDelay milliseconds before raising for OnDelayedInput.
            b.AddAttribute(18, BindValueMode == BindValueMode.OnLostFocus ? "onchange" : "oninput",
                EventCallback.Factory.Create<ChangeEventArgs>(this, e => changed(e.Value as string ?? "")));
            b.AddElementReferenceCapture(19, r => input = r);
            b.CloseElement();
        }

        /// <summary>The text converted to T; text that does not parse leaves the value as it was.</summary>
        protected static bool TryConvert<T>(string text, out T value)
        {
            try { value = (T)DxData.Convert(text, typeof(T)); return true; }
            catch (Exception e) when (e is FormatException or OverflowException or ArgumentException) { value = default; return false; }
        }
    }

    public class DxTextBox : DxEditorBase
    {
        [Parameter] public string Text { get; set; }
        [Parameter] public EventCallback<string> TextChanged { get; set; }
        [Parameter] public Expression<Func<string>> TextExpression { get; set; }
        [Parameter] public bool Password { get; set; }
        /// <summary>A pattern the text must match (the input's pattern attribute).</summary>
        [Parameter] public string Mask { get; set; }

        protected virtual string InputType => Password ? "password" : "text";
        protected virtual int TextRows => 0;

        protected override void BuildRenderTree(RenderTreeBuilder b) =>
            Input(b, InputType, Text, async text => { Text = text; await TextChanged.InvokeAsync(text); }, TextRows, Mask);
    }

    public class DxSearchBox : DxTextBox
    {
        protected override string InputType => "search";
    }

    public class DxMemo : DxTextBox
    {
        [Parameter] public int Rows { get; set; } = 2;
        protected override int TextRows => Rows;
    }

    /// <summary>A number editor; shows the value with DisplayFormat while read-only.</summary>
    public class DxSpinEdit<T> : DxEditorBase
    {
        [Parameter] public T Value { get; set; }
        [Parameter] public EventCallback<T> ValueChanged { get; set; }
        [Parameter] public Expression<Func<T>> ValueExpression { get; set; }
        [Parameter] public string DisplayFormat { get; set; }
        /// <summary>
        /// Not applied here, and no spin buttons are drawn. A typed value outside MinValue and
        /// MaxValue is kept, whereas the DevExpress spin editor holds the value within that range.
        /// </summary>
        [Parameter] public T MinValue { get; set; }
        [Parameter] public T MaxValue { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b) =>
            Input(b, "text", ReadOnly ? DxData.Format(Value, DisplayFormat) : DxData.Format(Value, null), async text =>
            {
                if (!TryConvert<T>(text, out var v)) return;
                Value = v;
                await ValueChanged.InvokeAsync(v);
            });
    }

    /// <summary>A date editor: a date input, or a text input in the Mask format ("t" for times).</summary>
    public class DxDateEdit<T> : DxEditorBase
    {
        [Parameter] public T Date { get; set; }
        [Parameter] public EventCallback<T> DateChanged { get; set; }
        [Parameter] public Expression<Func<T>> DateExpression { get; set; }
        [Parameter] public string Mask { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.AddContent(0, ChildContent);
            Input(b, Mask == null ? "date" : "text", DxData.Format(Date, Mask ?? "yyyy-MM-dd"), async text =>
            {
                T v;
                if (Mask != null && DateTime.TryParseExact(text, Mask, null, System.Globalization.DateTimeStyles.None, out var exact))
                    v = (T)DxData.Convert(typeof(T) == typeof(DateTimeOffset) || typeof(T) == typeof(DateTimeOffset?) ? new DateTimeOffset(exact) : exact, typeof(T));
                else if (!TryConvert(text, out v)) return;
                Date = v;
                await DateChanged.InvokeAsync(v);
            });
        }
    }

    /// <summary>Mask settings of a date editor bound to DateTimeOffset; the text input keeps the offset.</summary>
    public class DxDateTimeOffsetMaskProperties : ComponentBase { }

    public class DxCheckBox<T> : DxComponent
    {
        [Parameter] public T Checked { get; set; }
        [Parameter] public EventCallback<T> CheckedChanged { get; set; }
        [Parameter] public bool ReadOnly { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public bool ValidationEnabled { get; set; } = true;
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            Open(b, "label", "form-check-label");
            b.OpenElement(10, "input");
            b.AddAttribute(11, "type", "checkbox");
            b.AddAttribute(12, "class", "form-check-input me-1");
            b.AddAttribute(13, "checked", Checked is true);
            b.AddAttribute(14, "disabled", ReadOnly || !Enabled);
            b.AddAttribute(15, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, async e =>
            {
                Checked = (T)DxData.Convert(e.Value is true, typeof(T));
                await CheckedChanged.InvokeAsync(Checked);
            }));
            b.CloseElement();
            b.AddContent(16, ChildContent);
            b.CloseElement();
        }
    }

    /// <summary>A select of Data's items showing TextFieldName; the chosen item's ValueFieldName value
    /// (or the item itself) becomes Value and its text becomes Text.</summary>
    public class DxComboBox<TData, TValue> : DxEditorBase
    {
        [Parameter] public IEnumerable<TData> Data { get; set; }
        [Parameter] public TValue Value { get; set; }
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
        [Parameter] public Expression<Func<TValue>> ValueExpression { get; set; }
        [Parameter] public string Text { get; set; }
        [Parameter] public EventCallback<string> TextChanged { get; set; }
        [Parameter] public string TextFieldName { get; set; }
        [Parameter] public string ValueFieldName { get; set; }
        [Parameter] public string Placeholder { get; set; }
        /// <summary>
        /// Ignored here, because a native select accepts no typed text; in DevExpress this lets the
        /// user type a value that is not in the list.
        /// </summary>
        [Parameter] public bool AllowUserInput { get; set; }

        object ValueOf(TData item) => ValueFieldName == null ? item : DxData.Get(item, ValueFieldName);
        string TextOf(TData item) => TextFieldName == null ? item?.ToString() : DxData.Format(DxData.Get(item, TextFieldName), null);

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            var items = Data?.ToList() ?? new List<TData>();
            int selected = items.FindIndex(i => Value != null ? Equals(ValueOf(i), Value) : Text != null && TextOf(i) == Text);
            Open(b, "select", "form-select");
            b.AddAttribute(10, "id", InputId);
            b.AddAttribute(11, "disabled", ReadOnly || !Enabled);
            b.AddAttribute(12, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, async e =>
            {
                var k = int.Parse((string)e.Value!);
                Value = k < 0 ? default : (TValue)DxData.Convert(ValueOf(items[k]), typeof(TValue));
                Text = k < 0 ? null : TextOf(items[k]);
                await ValueChanged.InvokeAsync(Value);
                await TextChanged.InvokeAsync(Text);
            }));
            b.OpenElement(13, "option");
            b.AddAttribute(14, "value", -1);
            b.AddContent(15, Placeholder ?? NullText);
            b.CloseElement();
            for (int k = 0; k < items.Count; k++)
            {
                b.OpenElement(16, "option");
                b.AddAttribute(17, "value", k);
                b.AddAttribute(18, "selected", k == selected);
                b.AddContent(19, TextOf(items[k]));
                b.CloseElement();
            }
            b.CloseElement();
        }
    }
}
