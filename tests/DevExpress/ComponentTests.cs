/*
 * Renders the DevExpress Blazor grid, combo box and popup with bUnit and checks their markup and
 * callbacks. For the grid these are header text, formatted cells, a CSS class set per row, the row
 * click, saving from the edit form, and totals over filtered rows. For the combo box they are the
 * options and the value bound both ways, and for the popup its visibility and events. The
 * constructor fixes the invariant culture, so N2 gives "1,234.50". xUnit makes a new instance for
 * each test, so each test has its own BunitContext and disposes it.
 */
using System.Globalization;
using Bunit;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;

namespace Tests.DevExpress;

/// <summary>The behaviour of the DevExpress stand-in that the pages rest on.</summary>
public class ComponentTests : IDisposable
{
    /// <summary>
    /// The data item: a text column and a decimal column.
    /// </summary>
    public class Row
    {
        public string Name { get; set; }
        public decimal Amount { get; set; }
    }

    readonly BunitContext ctx = new();
    /// <summary>
    /// Ann's amount is above 100 and Bob's below, which the CSS class and filter checks rely on.
    /// </summary>
    readonly List<Row> rows = new() { new() { Name = "Ann", Amount = 1234.5m }, new() { Name = "Bob", Amount = 20m } };

    /// <summary>
    /// With the invariant culture, separators are a comma for thousands and a point for decimals
    /// whatever the machine's culture.
    /// </summary>
    public ComponentTests() => CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
    public void Dispose() => ctx.Dispose();

    /// <summary>
    /// Builds one DxGridDataColumn with its field name and optional display format; with no format,
    /// null is passed.
    /// </summary>
    static RenderFragment Column(string field, string format = null) => b =>
    {
        b.OpenComponent<DxGridDataColumn>(0);
        b.AddComponentParameter(1, "FieldName", field);
        b.AddComponentParameter(2, "DisplayFormat", format);
        b.CloseComponent();
    };

    /// <summary>
    /// Name unformatted, then Amount in N2, in the order the headers show.
    /// </summary>
    static readonly RenderFragment Columns = b => { b.AddContent(0, Column("Name")); b.AddContent(1, Column("Amount", "N2")); };

    [Fact]
    public void Grid_lists_rows_formatted_and_raises_row_click_with_the_row()
    {
        GridRowClickEventArgs clicked = null;
        // CustomizeElement adds the class big only to data rows whose Amount exceeds 100, which is
        // Ann's row alone.
        var cut = ctx.Render<DxGrid>(p => p.Add(g => g.Data, rows).Add(g => g.Columns, Columns)
            .Add(g => g.RowClick, e => clicked = e)
            .Add(g => g.CustomizeElement, e => { if (e.ElementType == GridElementType.DataRow && ((Row)e.Grid.GetDataItem(e.VisibleIndex)).Amount > 100) e.CssClass = "big"; }));

        Assert.Equal(new[] { "Name", "Amount" }, cut.FindAll("thead th").Select(th => th.TextContent));
        var cells = cut.FindAll("tbody tr").Select(tr => tr.QuerySelectorAll("td").Select(td => td.TextContent).ToArray()).ToList();
        // N2 turns 1234.5 into 1,234.50 and 20 into 20.00.
        Assert.Equal(new[] { new[] { "Ann", "1,234.50" }, new[] { "Bob", "20.00" } }, cells);
        Assert.Contains("big", cut.FindAll("tbody tr")[0].ClassList);

        cut.FindAll("tbody tr")[1].Click();
        // The click event identifies the row through VisibleIndex, which leads back to the very
        // Bob object.
        Assert.Same(rows[1], clicked.Grid.GetDataItem(clicked.VisibleIndex));
    }

    [Fact]
    public async Task Grid_edit_form_saves_the_edited_copy_of_the_row()
    {
        GridEditModelSavingEventArgs saving = null;
        var cut = ctx.Render<DxGrid>(p => p.Add(g => g.Data, rows).Add(g => g.Columns, Columns)
            .Add(g => g.EditModelSaving, e => { saving = e; e.CopyChangesToDataItem(); }));

        // Edits row index 1, Bob.
        await cut.InvokeAsync(() => cut.Instance.StartEditRowAsync(1));
        cut.FindAll(".dx-edit-form input")[0].Change("Bobby");
        // Typing in the form does not change the row before Save, because the form edits a copy.
        Assert.Equal("Bob", rows[1].Name);
        cut.FindAll("button").Single(b => b.TextContent == "Save").Click();

        // The saving event keeps the original row as DataItem and marks it as not new.
        Assert.Same(rows[1], saving.DataItem);
        Assert.False(saving.IsNew);
        Assert.Equal("Bobby", ((Row)saving.EditModel).Name);
        // CopyChangesToDataItem in the handler wrote the edited name back into the row, and the
        // form closed after saving.
        Assert.Equal("Bobby", rows[1].Name);
        Assert.Empty(cut.FindAll(".dx-edit-form"));
    }

    [Fact]
    public void Grid_total_summary_covers_the_filtered_rows_in_the_column_format()
    {
        var cut = ctx.Render<DxGrid>(p => p.Add(g => g.Data, rows).Add(g => g.Columns, Columns).Add(g => g.ShowFilterRow, true)
            .Add(g => g.TotalSummary, b =>
            {
                b.OpenComponent<DxGridSummaryItem>(0);
                b.AddComponentParameter(1, "FieldName", "Amount");
                b.AddComponentParameter(2, "SummaryType", GridSummaryItemType.Sum);
                b.CloseComponent();
                b.OpenComponent<DxGridSummaryItem>(3);
                b.AddComponentParameter(4, "FieldName", "Name");
                b.AddComponentParameter(5, "SummaryType", GridSummaryItemType.Count);
                b.CloseComponent();
            }));

        // Footer cells follow the column order, Name then Amount, not the order the summary items
        // are declared; the sum is 1234.5 + 20 = 1254.50.
        Assert.Equal(new[] { "Count: 2", "Sum: 1,254.50" }, cut.FindAll("tfoot td").Select(td => td.TextContent));
        // Typing an into the Name filter keeps Ann regardless of case and drops Bob, so both
        // totals cover that one row.
        cut.FindAll("thead input")[0].Input("an");
        Assert.Single(cut.FindAll("tbody tr"));
        Assert.Equal(new[] { "Count: 1", "Sum: 1,234.50" }, cut.FindAll("tfoot td").Select(td => td.TextContent));
    }

    public record Item(int Id, string Name);

    [Fact]
    public void ComboBox_binds_the_chosen_items_value_and_shows_the_bound_one()
    {
        var items = new[] { new Item(1, "One"), new Item(2, "Two") };
        int? value = null;
        // Text comes from Name and the value from Id; the bound value starts as null.
        var cut = ctx.Render<DxComboBox<Item, int?>>(p => p.Add(c => c.Data, items).Add(c => c.TextFieldName, "Name")
            .Add(c => c.ValueFieldName, "Id").Add(c => c.Value, value).Add(c => c.ValueChanged, v => value = v));

        // A leading empty option stands for no value.
        Assert.Equal(new[] { "", "One", "Two" }, cut.FindAll("option").Select(o => o.TextContent));
        // The select sends the item's position, not its Id: "1" picks the second item, whose Id 2
        // reaches ValueChanged.
        cut.Find("select").Change("1");
        Assert.Equal(2, value);

        cut.Render(p => p.Add(c => c.Value, 1));
        // Binding the value 1 from outside marks the option One as selected.
        Assert.Equal("One", cut.FindAll("option").Single(o => o.HasAttribute("selected")).TextContent);
    }

    [Fact]
    public void Popup_shows_its_body_while_visible_and_the_close_button_hides_it()
    {
        bool? visible = null;
        int shown = 0, closeClicks = 0;
        // visible stays null until VisibleChanged fires; shown and closeClicks count the Shown and
        // CloseButtonClick events.
        var cut = ctx.Render<DxPopup>(p => p.Add(x => x.Visible, true).Add(x => x.HeaderText, "Title").Add(x => x.ShowCloseButton, true)
            .Add(x => x.VisibleChanged, v => visible = v).Add(x => x.Shown, _ => shown++).Add(x => x.CloseButtonClick, () => closeClicks++)
            .Add(x => x.BodyContentTemplate, _ => "<p>Body</p>"));

        Assert.Equal("Body", cut.Find("p").TextContent);
        // Rendering while visible raises Shown once.
        Assert.Equal(1, shown);

        cut.Find(".btn-close").Click();
        // The close button reports false through VisibleChanged and raises CloseButtonClick once,
        // and the body leaves the markup.
        Assert.Equal((false, 1), (visible, closeClicks));
        Assert.Empty(cut.FindAll("p"));

        cut.Render(p => p.Add(x => x.Visible, true));
        // Setting Visible to true again raises Shown a second time.
        Assert.Equal(2, shown);
    }
}
