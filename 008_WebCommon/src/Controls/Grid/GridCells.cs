/*
 * Small render-tree components for grid cells. CellDropDownBox renders a native select whose
 * option values are list indices and reports the chosen item. CellImageDisplay shows image bytes.
 * GridMobileCard lays out Row label-value pairs with an Edit button.
 */
using System.Collections;
using Data;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace WebCommon.Controls.Grid
{
    /// <summary>A grid cell's editor that picks one of Data (shown by name): the chosen item goes to
    /// SelectedDataItemChanged, and the grid is reloaded to show it.</summary>
    public class CellDropDownBox : ComponentBase
    {
        [Parameter] public object Value { get; set; }
        [Parameter] public IEnumerable Data { get; set; }
        [Parameter] public IGrid Grid { get; set; }
        [Parameter] public EventCallback<object> SelectedDataItemChanged { get; set; }

        /// <summary>
        /// The list is rebuilt from Data on each read, so both render and Select index the order
        /// Data gives at that moment.
        /// </summary>
        List<object> Items => Data?.Cast<object>().ToList() ?? [];

        /// <summary>
        /// An entity shows its Name; any other item shows its ToString, and null shows nothing.
        /// </summary>
        static string Text(object item) => item is AppBaseEntity entity ? entity.Name : item?.ToString();

        async Task Select(ChangeEventArgs e)
        {
            var items = Items;
            // A value that is not a number or falls outside the list gives null. For example, "-1"
            // from the blank option clears the selection, while "2" with three items picks
            // items[2].
            var item = int.TryParse(e.Value?.ToString(), out var index) && index >= 0 && index < items.Count ? items[index] : null;
            await SelectedDataItemChanged.InvokeAsync(item);
            // The reload comes after the callback so the grid redraws with the newly assigned
            // item.
            Grid?.Reload();
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            var items = Items;
            b.OpenElement(0, "select");
            b.AddAttribute(1, "class", "form-select form-select-sm");
            b.AddAttribute(2, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, Select));
            b.OpenElement(3, "option");
            // The blank first option lets the user choose "nothing".
            b.AddAttribute(4, "value", "-1");
            b.CloseElement();
            for (int i = 0; i < items.Count; i++)
            {
                b.OpenElement(5, "option");
                b.AddAttribute(6, "value", i.ToString());
                // Object Equals is used, so an item matches Value only if its type's Equals says
                // so.
                b.AddAttribute(7, "selected", Equals(items[i], Value));
                b.AddContent(8, Text(items[i]));
                b.CloseElement();
            }
            b.CloseElement();
        }
    }

    /// <summary>A grid cell that shows a photo's bytes as an image.</summary>
    public class CellImageDisplay : ComponentBase
    {
        [Parameter] public byte[] Photo { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            // A null or empty photo renders no img element at all.
            if (Photo is not { Length: > 0 }) return;
            b.OpenElement(0, "img");
            // The bytes are embedded as a base64 data URI, with no image subtype given.
            b.AddAttribute(1, "src", "data:image;base64," + Convert.ToBase64String(Photo));
            b.AddAttribute(2, "style", "max-height:40px");
            b.CloseElement();
        }
    }

    /// <summary>A grid row shown as a card on a small screen: its Rows and an edit button.</summary>
    public class GridMobileCard : ComponentBase
    {
        [Parameter] public EventCallback OnEdit { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "card p-2");
            // The Rows passed as child content come before the Edit button.
            b.AddContent(2, ChildContent);
            b.OpenElement(3, "button");
            b.AddAttribute(4, "type", "button");
            b.AddAttribute(5, "class", "btn btn-link btn-sm");
            b.AddAttribute(6, "onclick", OnEdit);
            b.AddContent(7, "Edit");
            b.CloseElement();
            b.CloseElement();
        }
    }

    /// <summary>A labelled value of a GridMobileCard.</summary>
    public class Row : ComponentBase
    {
        [Parameter] public string Label { get; set; }
        [Parameter] public string Value { get; set; }
        [Parameter] public string CssClass { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            // A null or empty CssClass leaves just "d-flex gap-2", because the trailing space is
            // trimmed.
            b.AddAttribute(1, "class", ("d-flex gap-2 " + CssClass).Trim());
            b.OpenElement(2, "span");
            b.AddAttribute(3, "class", "text-muted");
            b.AddContent(4, Label);
            b.CloseElement();
            b.OpenElement(5, "span");
            b.AddContent(6, Value);
            b.CloseElement();
            b.CloseElement();
        }
    }
}
