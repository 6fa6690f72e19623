using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using WebControls.Services;

namespace WebControls.Controls.Card
{
    public interface IWebCardView
    {
        /// <summary>The item whose details button was clicked last.</summary>
        dynamic GetClickedItem();
    }

    /// <summary>What a card's templates get: the card's item.</summary>
    public class WebCardViewContext
    {
        public object DataItem { get; init; }
        public int VisibleIndex { get; init; }
    }

    /// <summary>A captioned value of a card: Value as it is, Decimal as an amount, DateTime as a date.</summary>
    public class DataRow : ComponentBase
    {
        [Parameter] public string Caption { get; set; }
        [Parameter] public object Value { get; set; }
        [Parameter] public decimal? Decimal { get; set; }
        [Parameter] public DateTime? DateTime { get; set; }
        [Parameter] public string Icon { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "d-flex gap-2");
            if (Icon != null) b.AddMarkupContent(2, $"<span class=\"{Icon} text-muted\"></span>");
            b.AddMarkupContent(3, $"<span class=\"text-muted\">{System.Net.WebUtility.HtmlEncode(Caption)}</span>");
            b.OpenElement(4, "span");
            b.AddAttribute(5, "class", "ms-auto fw-bold");
            b.AddContent(6, Decimal is { } d ? WebHelper.Text(d, WebHelper.FractionDigitShowZeroShowNegative) : DateTime is { } t ? WebHelper.Text(t, WebHelper.FormatDate) : WebHelper.Text(Value));
            b.CloseElement();
            b.CloseElement();
        }
    }

    /// <summary>A card's status badge.</summary>
    public class Status : ComponentBase
    {
        [Parameter] public string Caption { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b) =>
            b.AddMarkupContent(0, $"<span class=\"badge bg-secondary\">{System.Net.WebUtility.HtmlEncode(Caption)}</span>");
    }

    /// <summary>A total in the card view's footer; shown while the footer is collapsed only with ShowInCollapse.</summary>
    public class FooterItem : ComponentBase
    {
        [CascadingParameter(Name = "FooterExpanded")] bool Expanded { get; set; }
        [Parameter] public string Label { get; set; }
        [Parameter] public object Value { get; set; }
        [Parameter] public decimal? Decimal { get; set; }
        [Parameter] public bool ShowInCollapse { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (!Expanded && !ShowInCollapse) return;
            b.OpenComponent<DataRow>(0);
            b.AddComponentParameter(1, "Caption", Label);
            b.AddComponentParameter(2, "Value", Value);
            b.AddComponentParameter(3, "Decimal", Decimal);
            b.CloseComponent();
        }
    }
}
