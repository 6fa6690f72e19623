/*
 * Charts and a gauge drawn as plain HTML. Each series registers with its enclosing chart when
 * initialized, and the chart lists every series' points as rows of argument, bar and value. The
 * gauge's scale, label and ranges register with the gauge in the same way, and the gauge draws a
 * meter with a colored label. In this stub a chart is rows of text and bars, unlike DevExpress,
 * which draws a graphical chart.
 */
using System.Globalization;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DevExpress.Blazor
{
    /// <summary>Base of the charts: each series declared inside registers here and is drawn as a
    /// list of its points, argument and value, with a bar as long as the value's share.</summary>
    public abstract class DxChartBase : DxComponent
    {
        [Parameter] public string Height { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }
        internal readonly List<IChartSeries> series = new();
        internal abstract IEnumerable<object> Items { get; }
        /// <summary>Pie slices show their share of the total; bars, their share of the largest value.</summary>
        protected abstract bool Pie { get; }

        internal void Add(IChartSeries s) { series.Add(s); StateHasChanged(); }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            Open(b, "div", "dx-chart", Height == null ? null : $"min-height:{Height}");
            b.OpenElement(10, "div");
            b.AddAttribute(11, "hidden", true);
            DxData.Cascade<DxChartBase>(b, this, ChildContent);
            b.CloseElement();
            foreach (var s in series)
            {
                var points = s.Points(Items);
                var scale = Pie ? points.Sum(p => Math.Abs(p.Value)) : points.Select(p => Math.Abs(p.Value)).DefaultIfEmpty().Max();
                b.OpenElement(16, "div");
                b.AddAttribute(17, "class", "fw-bold");
                b.AddContent(18, s.Name);
                b.CloseElement();
                foreach (var (arg, value) in points)
                {
                    var share = scale == 0 ? 0 : Math.Abs(value) / scale * 100;
                    b.AddMarkupContent(19, $"<div class=\"d-flex align-items-center gap-2\"><span style=\"min-width:8em\">{System.Net.WebUtility.HtmlEncode(arg)}</span>"
                        + $"<div class=\"bg-primary\" style=\"height:1em;width:{share.ToString("0.#", CultureInfo.InvariantCulture)}%\"></div>"
                        + $"<span>{value.ToString("#,0.##", CultureInfo.CurrentCulture)}{(Pie ? $" ({share:0.#}%)" : "")}</span></div>");
                }
            }
            b.CloseElement();
        }
    }

    public class DxChart<T> : DxChartBase
    {
        [Parameter] public IEnumerable<T> Data { get; set; }
        internal override IEnumerable<object> Items => Data?.Cast<object>() ?? Enumerable.Empty<object>();
        protected override bool Pie => false;
    }

    public class DxPieChart<T> : DxChartBase
    {
        [Parameter] public IEnumerable<T> Data { get; set; }
        internal override IEnumerable<object> Items => Data?.Cast<object>() ?? Enumerable.Empty<object>();
        protected override bool Pie => true;
    }

    interface IChartSeries
    {
        string Name { get; }
        List<(string Argument, decimal Value)> Points(IEnumerable<object> items);
    }

    /// <summary>A series: the argument and value of each data item, read by the given fields.</summary>
    public abstract class DxChartSeriesBase<T, TArgument, TValue> : ComponentBase, IChartSeries
    {
        [CascadingParameter] internal DxChartBase Chart { get; set; }
        [Parameter] public string Name { get; set; }
        [Parameter] public Expression<Func<T, TArgument>> ArgumentField { get; set; }
        [Parameter] public Expression<Func<T, TValue>> ValueField { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void OnInitialized() => Chart?.Add(this);

        List<(string, decimal)> IChartSeries.Points(IEnumerable<object> items)
        {
            if (ArgumentField == null || ValueField == null) return new();
            var (arg, value) = (ArgumentField.Compile(), ValueField.Compile());
            return items.OfType<T>().Select(i => (DxData.Format(arg(i), null), DxData.ToDecimal(value(i)))).ToList();
        }
    }

    public class DxChartBarSeries<T, TArgument, TValue> : DxChartSeriesBase<T, TArgument, TValue> { }
    public class DxPieChartSeries<T, TArgument, TValue> : DxChartSeriesBase<T, TArgument, TValue> { }

    /// <summary>Holds the series declared in it.</summary>
    public class DxChartCommonSeries<T, TGroup, TValue, TArgument> : ComponentBase
    {
        /// <summary>
        /// In this stub only the series declared inside are shown, and the type parameters go
        /// unused; DevExpress's common series also builds series from the data itself, one per
        /// group.
        /// </summary>
        [Parameter] public RenderFragment ChildContent { get; set; }
        protected override void BuildRenderTree(RenderTreeBuilder b) => b.AddContent(0, ChildContent);
    }

    /// <summary>The chart's legend: each series is captioned with its name.</summary>
    public class DxChartLegend : ComponentBase
    {
        /// <summary>
        /// Position is ignored and nothing is rendered in this stub, unlike DevExpress, which draws
        /// a legend.
        /// </summary>
        [Parameter] public RelativePosition Position { get; set; }
    }

    /// <summary>A gauge: a meter of Value on its scale, with the label in the color of the range the
    /// value falls in.</summary>
    public class DxCircularGauge : DxComponent
    {
        [Parameter] public double Value { get; set; }
        [Parameter] public double Max { get; set; } = 100;
        [Parameter] public string Height { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }
        internal DxCircularGaugeScale Scale { get; set; }
        internal DxCircularGaugeLabel Label { get; set; }
        internal readonly List<DxCircularGaugeRange> ranges = new();

        internal void Changed() => StateHasChanged();

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            DxData.Cascade<DxCircularGauge>(b, this, ChildContent);
            var (min, max) = (Scale?.StartValue ?? 0, Scale?.EndValue ?? Max);
            var color = ranges.FirstOrDefault(r => Value >= r.StartValue && Value <= r.EndValue)?.Color;
            var text = (Label?.Format ?? "{V}").Replace("{V}", Value.ToString("0.#", CultureInfo.CurrentCulture));
            Open(b, "div", "dx-gauge", Height == null ? null : $"min-height:{Height}");
            b.OpenElement(10, "meter");
            b.AddAttribute(11, "min", min.ToString(CultureInfo.InvariantCulture));
            b.AddAttribute(12, "max", max.ToString(CultureInfo.InvariantCulture));
            b.AddAttribute(13, "value", Value.ToString(CultureInfo.InvariantCulture));
            b.AddAttribute(14, "class", "w-100");
            b.CloseElement();
            b.OpenElement(15, "div");
            b.AddAttribute(16, "style", color == null ? null : $"color:{color}");
            b.AddContent(17, text);
            b.CloseElement();
            b.CloseElement();
        }
    }

    public class DxCircularGaugeScale : ComponentBase
    {
        [CascadingParameter] internal DxCircularGauge Gauge { get; set; }
        [Parameter] public double StartValue { get; set; }
        [Parameter] public double EndValue { get; set; } = 100;
        protected override void OnInitialized() { if (Gauge == null) return; Gauge.Scale = this; Gauge.Changed(); }
    }

    public class DxCircularGaugeLabel : ComponentBase
    {
        [CascadingParameter] internal DxCircularGauge Gauge { get; set; }
        /// <summary>The label text; "{V}" stands for the value.</summary>
        [Parameter] public string Format { get; set; }
        protected override void OnInitialized() { if (Gauge == null) return; Gauge.Label = this; Gauge.Changed(); }
    }

    public class DxCircularGaugeRange : ComponentBase
    {
        [CascadingParameter] internal DxCircularGauge Gauge { get; set; }
        [Parameter] public double StartValue { get; set; }
        [Parameter] public double EndValue { get; set; }
        [Parameter] public string Color { get; set; }
        protected override void OnInitialized() { if (Gauge == null) return; Gauge.ranges.Add(this); Gauge.Changed(); }
    }
}
