using System.Collections;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace WebCommon.Controls.Grid;

/// <summary>A grid cell's drop-down: the rows of Data by name, Value chosen; the row picked goes to
/// SelectedDataItemChanged.</summary>
public class CellDropDownBox : ComponentBase
{
    [Parameter] public object Value { get; set; }
    [Parameter] public IEnumerable Data { get; set; }
    [Parameter] public IGrid Grid { get; set; }
    [Parameter] public EventCallback<object> SelectedDataItemChanged { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var items = Data?.Cast<object>().ToList() ?? new List<object>();
        builder.OpenElement(0, "select");
        builder.AddAttribute(1, "class", "form-select form-select-sm");
        builder.AddAttribute(2, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
            int.TryParse(e.Value as string, out var i) && i >= 0 && i < items.Count ? Select(items[i]) : Select(null)));
        builder.OpenElement(3, "option");
        builder.AddAttribute(4, "value", "-1");
        builder.CloseElement();
        for (int i = 0; i < items.Count; i++)
        {
            builder.OpenElement(5, "option");
            builder.AddAttribute(6, "value", i.ToString());
            builder.AddAttribute(7, "selected", Equals(items[i], Value));
            builder.AddContent(8, (items[i] as Data.AppBaseEntity)?.Name ?? items[i]?.ToString());
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    async Task Select(object item)
    {
        Value = item;
        await SelectedDataItemChanged.InvokeAsync(item);
    }
}

/// <summary>A grid cell's photo: the image of Photo's bytes, nothing when there are none.</summary>
public class CellImageDisplay : ComponentBase
{
    [Parameter] public byte[] Photo { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Photo is not { Length: > 0 }) return;
        builder.OpenElement(0, "img");
        builder.AddAttribute(1, "src", $"data:image;base64,{Convert.ToBase64String(Photo)}");
        builder.AddAttribute(2, "style", "max-height:40px");
        builder.CloseElement();
    }
}
