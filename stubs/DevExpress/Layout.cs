/*
 * Imitates DevExpress Blazor layout, navigation and feedback components by writing plain HTML with
 * Bootstrap classes through the DxComponent helpers Open, Wrap and Button. DxTabs and DxGridLayout
 * learn their children by cascading themselves. Each DxTabPage reports itself on every parameter
 * set and on disposal, and the tabs re-render only when a page is new, removed, or its text, icon
 * or flags changed. Each DxGridLayoutRow adds itself once, on init. Two-way values, such as a
 * popup's Visible, the active tab index or the pager's page, are set locally first and then
 * reported through their Changed callbacks.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DevExpress.Blazor
{
    /// <summary>A form of groups and captioned items laid out in a bootstrap row by their ColSpan*.</summary>
    public class DxFormLayout : DxComponent
    {
        /// <summary>
        /// CaptionPosition is not read in this stub: each DxFormLayoutItem puts its caption as a
        /// label above its content. DevExpress can place captions beside the editors (Horizontal)
        /// or above them (Vertical).
        /// </summary>
        [Parameter] public CaptionPosition CaptionPosition { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b) => Wrap(b, "div", "row g-2", null, ChildContent);
    }

    public abstract class DxFormLayoutItemBase : DxComponent
    {
        [Parameter] public string Caption { get; set; }
        [Parameter] public int ColSpanSm { get; set; }
        [Parameter] public int ColSpanMd { get; set; }
        [Parameter] public int ColSpanLg { get; set; }
        [Parameter] public int ColSpanXl { get; set; }

        protected string ColClass =>
            string.Join(" ", new[] { ("sm", ColSpanSm), ("md", ColSpanMd), ("lg", ColSpanLg), ("xl", ColSpanXl) }.Where(x => x.Item2 > 0).Select(x => $"col-{x.Item1}-{x.Item2}").Prepend("col-12"));
    }

    /// <summary>A captioned fieldset; Enabled false disables the inputs in it; with an expand button
    /// (ExpandButtonDisplayMode.Auto) its caption toggles the content, starting as Expanded.</summary>
    public class DxFormLayoutGroup : DxFormLayoutItemBase
    {
        [Parameter] public string IconCssClass { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public bool Expanded { get; set; } = true;
        [Parameter] public GroupExpandButtonDisplayMode ExpandButtonDisplayMode { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }
        bool? open;

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            var expanded = open ?? Expanded;
            Open(b, "div", ColClass);
            b.OpenElement(10, "fieldset");
            b.AddAttribute(11, "class", "border rounded p-2");
            b.AddAttribute(12, "disabled", !Enabled);
            b.OpenElement(13, "legend");
            b.AddAttribute(14, "class", "fs-6 w-auto px-1");
            if (ExpandButtonDisplayMode != GroupExpandButtonDisplayMode.None)
                Button(b, expanded ? "▾" : "▸", EventCallback.Factory.Create(this, () => open = !expanded), "btn btn-sm btn-link p-0 me-1");
            if (IconCssClass != null) b.AddMarkupContent(15, $"<span class=\"{IconCssClass} me-1\"></span>");
            b.AddContent(16, Caption);
            b.CloseElement();
            if (expanded)
            {
                b.OpenElement(17, "div");
                b.AddAttribute(18, "class", "row g-2");
                b.AddContent(19, ChildContent);
                b.CloseElement();
            }
            b.CloseElement();
            b.CloseElement();
        }
    }

    public class DxFormLayoutItem : DxFormLayoutItemBase
    {
        [Parameter] public RenderFragment<object> ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            Open(b, "div", ColClass);
            if (Caption != null) b.AddMarkupContent(10, $"<label class=\"form-label mb-0\">{System.Net.WebUtility.HtmlEncode(Caption)}</label>");
            b.AddContent(11, ChildContent?.Invoke(null));
            b.CloseElement();
        }
    }

    /// <summary>Tabs: a header per visible DxTabPage; only the active page's content is rendered.</summary>
    public class DxTabs : DxComponent
    {
        [Parameter] public int ActiveTabIndex { get; set; }
        [Parameter] public EventCallback<int> ActiveTabIndexChanged { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }
        internal readonly List<DxTabPage> pages = new();
        readonly Dictionary<DxTabPage, string> signatures = new();

        internal void Changed(DxTabPage p, bool removed = false)
        {
            if (removed) { pages.Remove(p); signatures.Remove(p); }
            else if (signatures.TryGetValue(p, out var s) && s == p.Signature) return;
            else { if (!pages.Contains(p)) pages.Add(p); signatures[p] = p.Signature; }
            StateHasChanged();
        }

        internal bool IsActive(DxTabPage p) => pages.IndexOf(p) == ActiveTabIndex;

        async Task Select(int index)
        {
            await pages[index].Click.InvokeAsync(new TabClickEventArgs { TabIndex = index });
            if (index == ActiveTabIndex) return;
            ActiveTabIndex = index;
            await ActiveTabIndexChanged.InvokeAsync(index);
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            Open(b, "div", "dx-tabs");
            b.OpenElement(10, "ul");
            b.AddAttribute(11, "class", "nav nav-tabs");
            for (int i = 0; i < pages.Count; i++)
            {
                var (p, index) = (pages[i], i);
                if (!p.Visible) continue;
                b.OpenElement(12, "li");
                b.AddAttribute(13, "class", "nav-item");
                b.OpenElement(14, "button");
                b.AddAttribute(15, "type", "button");
                b.AddAttribute(16, "class", "nav-link" + (index == ActiveTabIndex ? " active" : ""));
                b.AddAttribute(17, "disabled", !p.Enabled);
                b.AddAttribute(18, "onclick", EventCallback.Factory.Create(this, () => Select(index)));
                if (p.TabIconCssClass != null) b.AddMarkupContent(19, $"<span class=\"{p.TabIconCssClass} me-1\"></span>");
                b.AddContent(20, p.Text);
                b.CloseElement();
                b.CloseElement();
            }
            b.CloseElement();
            b.OpenElement(21, "div");
            b.AddAttribute(22, "class", "pt-2");
            DxData.Cascade<DxTabs>(b, this, ChildContent);
            b.CloseElement();
            b.CloseElement();
        }
    }

    public class DxTabPage : ComponentBase, IDisposable
    {
        [CascadingParameter] internal DxTabs Tabs { get; set; }
        [Parameter] public string Text { get; set; }
        [Parameter] public string TabIconCssClass { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public bool Visible { get; set; } = true;
        [Parameter] public EventCallback<TabClickEventArgs> Click { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        internal string Signature => $"{Text}|{TabIconCssClass}|{Enabled}|{Visible}";
        protected override void OnParametersSet() => Tabs?.Changed(this);
        public void Dispose() => Tabs?.Changed(this, true);

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (Tabs == null || Tabs.IsActive(this)) b.AddContent(0, ChildContent);
        }
    }

    public class TabClickEventArgs
    {
        public int TabIndex { get; internal set; }
    }

    /// <summary>What a popup hands its templates: a callback that closes it.</summary>
    public interface IPopupElementInfo
    {
        EventCallback CloseCallback { get; }
    }

    sealed class PopupElementInfo : IPopupElementInfo
    {
        public EventCallback CloseCallback { get; init; }
    }

    public class PopupShownEventArgs { }

    /// <summary>A modal window shown while Visible: header text and close button, body, footer. The
    /// close button (and an outside click with CloseOnOutsideClick) hides it through VisibleChanged;
    /// Shown is raised once after each time it appears.</summary>
    public class DxPopup : DxComponent
    {
        [Parameter] public bool Visible { get; set; }
        [Parameter] public EventCallback<bool> VisibleChanged { get; set; }
        [Parameter] public string HeaderText { get; set; }
        [Parameter] public bool ShowHeader { get; set; } = true;
        [Parameter] public bool ShowCloseButton { get; set; }
        [Parameter] public bool ShowFooter { get; set; }
        [Parameter] public bool CloseOnOutsideClick { get; set; } = true;
        [Parameter] public RenderFragment ChildContent { get; set; }
        [Parameter] public RenderFragment<IPopupElementInfo> BodyTemplate { get; set; }
        [Parameter] public RenderFragment<IPopupElementInfo> BodyContentTemplate { get; set; }
        [Parameter] public RenderFragment<IPopupElementInfo> FooterTemplate { get; set; }
        [Parameter] public string Width { get; set; }
        [Parameter] public string Height { get; set; }
        [Parameter] public string MinWidth { get; set; }
        [Parameter] public string WidthSm { get; set; }
        [Parameter] public string WidthMd { get; set; }
        [Parameter] public string WidthXl { get; set; }
        [Parameter] public int? ZIndex { get; set; }
        /// <summary>
        /// Scrollable, AllowDrag and AllowResize are accepted but not read. Here the window always
        /// sits centred and cannot be dragged or resized, and its body always scrolls. In
        /// DevExpress, AllowDrag and AllowResize let users move and resize the popup.
        /// </summary>
        [Parameter] public bool Scrollable { get; set; }
        [Parameter] public bool AllowDrag { get; set; }
        [Parameter] public bool AllowResize { get; set; }
        [Parameter] public EventCallback<PopupShownEventArgs> Shown { get; set; }
        [Parameter] public EventCallback CloseButtonClick { get; set; }
        bool shown;
        IPopupElementInfo info;

        protected override void OnInitialized() => info = new PopupElementInfo { CloseCallback = EventCallback.Factory.Create(this, Close) };

        async Task Close()
        {
            Visible = false;
            await VisibleChanged.InvokeAsync(false);
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (Visible == shown) return;
            shown = Visible;
            if (Visible) await Shown.InvokeAsync(new PopupShownEventArgs());
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (!Visible) return;
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "dx-popup-overlay");
            b.AddAttribute(2, "style", $"position:fixed;inset:0;background:rgba(0,0,0,.3);z-index:{ZIndex ?? 1050};display:flex;align-items:center;justify-content:center");
            if (CloseOnOutsideClick) b.AddAttribute(3, "onclick", EventCallback.Factory.Create(this, Close));
            Open(b, "div", "dx-popup bg-white rounded shadow d-flex flex-column",
                $"width:{Width ?? WidthXl ?? WidthMd ?? WidthSm ?? "500px"};max-width:100%;min-width:{MinWidth ?? "auto"};height:{Height ?? "auto"};max-height:100%");
            b.AddEventStopPropagationAttribute(10, "onclick", true);
            if (ShowHeader)
            {
                b.OpenElement(11, "div");
                b.AddAttribute(12, "class", "d-flex align-items-center border-bottom p-2");
                b.OpenElement(13, "span");
                b.AddAttribute(14, "class", "flex-grow-1 fw-bold");
                b.AddContent(15, HeaderText);
                b.CloseElement();
                if (ShowCloseButton)
                    Button(b, "×", EventCallback.Factory.Create(this, async () => { await CloseButtonClick.InvokeAsync(); await Close(); }), "btn-close");
                b.CloseElement();
            }
            b.OpenElement(16, "div");
            b.AddAttribute(17, "class", "p-2 flex-grow-1");
            b.AddAttribute(18, "style", "overflow:auto");
            b.AddContent(19, BodyTemplate?.Invoke(info) ?? BodyContentTemplate?.Invoke(info) ?? ChildContent);
            b.CloseElement();
            if (ShowFooter && FooterTemplate != null)
            {
                b.OpenElement(20, "div");
                b.AddAttribute(21, "class", "border-top");
                b.AddContent(22, FooterTemplate(info));
                b.CloseElement();
            }
            b.CloseElement();
            b.CloseElement();
        }
    }

    /// <summary>A side panel (header, body, footer) beside or over the target content while IsOpen.</summary>
    public class DxDrawer : DxComponent
    {
        [Parameter] public bool IsOpen { get; set; }
        [Parameter] public DrawerMode Mode { get; set; }
        [Parameter] public string PanelWidth { get; set; }
        [Parameter] public string OpenCssClass { get; set; }
        [Parameter] public string ClosedCssClass { get; set; }
        /// <summary>
        /// ApplyBackgroundShading is not read here, so an overlapping panel never shades the target
        /// content. DevExpress shades it by default in overlap mode.
        /// </summary>
        [Parameter] public bool ApplyBackgroundShading { get; set; } = true;
        [Parameter] public RenderFragment HeaderTemplate { get; set; }
        [Parameter] public RenderFragment BodyTemplate { get; set; }
        [Parameter] public RenderFragment FooterTemplate { get; set; }
        [Parameter] public RenderFragment TargetContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            Open(b, "div", "dx-drawer d-flex position-relative " + (IsOpen ? OpenCssClass : ClosedCssClass));
            if (IsOpen)
            {
                b.OpenElement(10, "aside");
                b.AddAttribute(11, "class", "d-flex flex-column bg-light");
                b.AddAttribute(12, "style", $"width:{PanelWidth ?? "240px"};flex-shrink:0" + (Mode == DrawerMode.Overlap ? ";position:absolute;top:0;bottom:0;z-index:1000" : ""));
                b.AddContent(13, HeaderTemplate);
                b.OpenElement(14, "div");
                b.AddAttribute(15, "class", "flex-grow-1");
                b.AddContent(16, BodyTemplate);
                b.CloseElement();
                b.AddContent(17, FooterTemplate);
                b.CloseElement();
            }
            b.OpenElement(18, "div");
            b.AddAttribute(19, "class", "flex-grow-1");
            b.AddContent(20, TargetContent);
            b.CloseElement();
            b.CloseElement();
        }
    }

    public class DxToolbar : DxComponent
    {
        [Parameter] public RenderFragment Items { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b) => Wrap(b, "div", "d-flex align-items-center gap-2", null, Items);
    }

    public class DxToolbarItem : DxComponent
    {
        [Parameter] public ToolbarItemAlignment Alignment { get; set; }
        [Parameter] public RenderFragment Template { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b) => Wrap(b, "div", Alignment == ToolbarItemAlignment.Right ? "ms-auto" : null, null, Template);
    }

    /// <summary>A menu of links.</summary>
    public class DxMenu : DxComponent
    {
        [Parameter] public Orientation Orientation { get; set; }
        [Parameter] public RenderFragment Items { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b) => Wrap(b, "nav", Orientation == Orientation.Vertical ? "nav flex-column" : "nav", null, Items);
    }

    public class DxMenuItem : DxComponent
    {
        [Parameter] public string Text { get; set; }
        [Parameter] public string NavigateUrl { get; set; }
        [Parameter] public string IconCssClass { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            Open(b, "a", "nav-link");
            b.AddAttribute(10, "href", NavigateUrl);
            if (IconCssClass != null) b.AddMarkupContent(11, $"<span class=\"{IconCssClass} me-1\"></span>");
            b.AddContent(12, Text);
            b.CloseElement();
        }
    }

    /// <summary>Reports whether the browser window is of DeviceSize. Measuring the window is the
    /// browser's work: this stand-in renders nothing and reports a wide window (IsActive false).</summary>
    public class DxLayoutBreakpoint : ComponentBase
    {
        [Parameter] public DeviceSize DeviceSize { get; set; }
        [Parameter] public bool IsActive { get; set; }
        [Parameter] public EventCallback<bool> IsActiveChanged { get; set; }
    }

    /// <summary>A CSS grid: its DxGridLayoutRow's give the row heights and area names, each
    /// DxGridLayoutItem is placed in its Area.</summary>
    public class DxGridLayout : DxComponent
    {
        [Parameter] public string RowSpacing { get; set; }
        [Parameter] public RenderFragment Rows { get; set; }
        [Parameter] public RenderFragment Items { get; set; }
        internal readonly List<DxGridLayoutRow> rows = new();

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            DxData.Cascade<DxGridLayout>(b, this, Rows);
            Open(b, "div", "dx-gridlayout", $"display:grid;row-gap:{RowSpacing ?? "0"};grid-template-rows:{string.Join(" ", rows.Select(r => r.Height ?? "auto"))};"
                + $"grid-template-areas:{string.Join(" ", rows.Select(r => $"'{r.Areas}'"))}");
            b.AddContent(10, Items);
            b.CloseElement();
        }

        internal void Add(DxGridLayoutRow r) { rows.Add(r); StateHasChanged(); }
    }

    public class DxGridLayoutRow : ComponentBase
    {
        [CascadingParameter] internal DxGridLayout Layout { get; set; }
        [Parameter] public string Height { get; set; }
        [Parameter] public string Areas { get; set; }
        protected override void OnInitialized() => Layout?.Add(this);
    }

    public class DxGridLayoutItem : DxComponent
    {
        [Parameter] public string Area { get; set; }
        [Parameter] public RenderFragment Template { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b) => Wrap(b, "div", null, $"grid-area:{Area}", Template);
    }

    public class DxCard : DxComponent
    {
        [Parameter] public RenderFragment ChildContent { get; set; }
        [Parameter] public RenderFragment BodyTemplate { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b) => Wrap(b, "div", "card", null, BodyTemplate ?? ChildContent);
    }

    public class DxBadge : DxComponent
    {
        [Parameter] public string Text { get; set; }
        [Parameter] public string Color { get; set; }
        [Parameter] public string BackgroundColor { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            Open(b, "span", "badge", $"color:{Color};background-color:{BackgroundColor}");
            b.AddContent(10, Text);
            b.CloseElement();
        }
    }

    /// <summary>Page buttons (previous, each page, next) that raise ActivePageIndexChanged.</summary>
    public class DxPager : DxComponent
    {
        [Parameter] public int PageCount { get; set; }
        [Parameter] public int ActivePageIndex { get; set; }
        [Parameter] public EventCallback<int> ActivePageIndexChanged { get; set; }
        /// <summary>
        /// NavigationMode and PageSizeSelectorVisible are not read: this stub always shows one
        /// numbered button per page. DevExpress can show an input box for the page number instead
        /// (PagerNavigationMode.InputBox).
        /// </summary>
        [Parameter] public PagerNavigationMode NavigationMode { get; set; }
        [Parameter] public bool PageSizeSelectorVisible { get; set; }

        async Task Go(int index)
        {
            if (index < 0 || index >= PageCount || index == ActivePageIndex) return;
            ActivePageIndex = index;
            await ActivePageIndexChanged.InvokeAsync(index);
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            Open(b, "div", "d-flex gap-1");
            Button(b, "‹", EventCallback.Factory.Create(this, () => Go(ActivePageIndex - 1)));
            for (int i = 0; i < PageCount; i++)
            {
                var index = i;
                Button(b, (i + 1).ToString(), EventCallback.Factory.Create(this, () => Go(index)), i == ActivePageIndex ? "btn btn-sm btn-primary" : "btn btn-sm btn-outline-secondary");
            }
            Button(b, "›", EventCallback.Factory.Create(this, () => Go(ActivePageIndex + 1)));
            b.CloseElement();
        }
    }

    /// <summary>Its content, covered while Visible by a panel with Text that blocks clicks on it.</summary>
    public class DxLoadingPanel : DxComponent
    {
        [Parameter] public bool Visible { get; set; }
        [Parameter] public EventCallback<bool> VisibleChanged { get; set; }
        [Parameter] public string Text { get; set; } = "Loading...";
        /// <summary>
        /// IsContentBlocked, IndicatorAreaVisible and PositionTarget are not read. While Visible,
        /// the overlay always covers this component's own ChildContent and shows the spinner. In
        /// DevExpress, PositionTarget can name another element, by CSS selector, for the panel to
        /// cover.
        /// </summary>
        [Parameter] public bool IsContentBlocked { get; set; }
        [Parameter] public bool ApplyBackgroundShading { get; set; }
        [Parameter] public bool IndicatorAreaVisible { get; set; } = true;
        [Parameter] public string PositionTarget { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            Open(b, "div", "position-relative");
            b.AddContent(10, ChildContent);
            if (Visible)
                b.AddMarkupContent(11, "<div class=\"d-flex align-items-center justify-content-center\" style=\"position:absolute;inset:0;z-index:10;"
                    + (ApplyBackgroundShading ? "background:rgba(255,255,255,.6)" : "") + $"\"><span class=\"spinner-border spinner-border-sm me-2\"></span>{System.Net.WebUtility.HtmlEncode(Text)}</div>");
            b.CloseElement();
        }
    }

    public class DxWaitIndicator : DxComponent
    {
        [Parameter] public bool Visible { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (!Visible) return;
            Open(b, "span", "spinner-border spinner-border-sm");
            b.CloseElement();
        }
    }

    /// <summary>A progress bar from MinValue to MaxValue with Label (or the percentage).</summary>
    public class DxProgressBar : DxComponent
    {
        [Parameter] public double Value { get; set; }
        [Parameter] public double MinValue { get; set; }
        [Parameter] public double MaxValue { get; set; } = 100;
        [Parameter] public string Label { get; set; }
        [Parameter] public bool ShowLabel { get; set; } = true;
        [Parameter] public bool ShowIcon { get; set; }
        [Parameter] public string Width { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            var percent = MaxValue > MinValue ? Math.Clamp((Value - MinValue) / (MaxValue - MinValue) * 100, 0, 100) : 0;
            Open(b, "div", "d-flex align-items-center gap-2", Width == null ? null : $"width:{Width}");
            b.AddMarkupContent(10, $"<div class=\"progress flex-grow-1\"><div class=\"progress-bar\" style=\"width:{percent.ToString(System.Globalization.CultureInfo.InvariantCulture)}%\"></div></div>");
            if (ShowLabel) b.AddContent(11, Label ?? $"{percent:0.#}%");
            b.CloseElement();
        }
    }
}
