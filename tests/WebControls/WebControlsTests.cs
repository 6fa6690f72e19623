/*
 * Renders the WebControls components in a bUnit context and drives them as a user would, then
 * checks the events, values and callbacks they raise. One ControlsUIComponentsService instance
 * links the components to the test: the test registers a print callback on it, and reads back the
 * message box that registers itself there.
 */
using System.Globalization;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using WebControls.Controls;
using WebControls.Controls.ToolStrip;
using WebControls.Services;
using static WebControls.Controls.ToolStrip.ToolStrip;

namespace Tests.WebControls;

/// <summary>The WebControls behaviour the pages rest on: the tool strip's clicks, the editors' binding, the message box's answers.</summary>
public class WebControlsTests : IDisposable
{
    readonly BunitContext ctx = new();
    readonly ControlsUIComponentsService controls = new();

    public WebControlsTests()
    {
        // Fixes number parsing and formatting, so "42" converts and 5 renders as "5" on any
        // machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        ctx.Services.AddSingleton(controls);
    }

    public void Dispose() => ctx.Dispose();

    [Fact]
    public void Tool_strip_raises_the_clicked_button_and_prints_what_the_handler_gives_unless_it_cancels()
    {
        ReportArgs printed = null;
        // Only the third callback is given, and it keeps the last ReportArgs a print produces.
        controls.Register(null, null, args => printed = args);
        var clicks = new List<ToolStripButtonType>();
        var data = new[] { "row" };
        var cut = ctx.Render<WebToolStripFilters>(p => p.Add(t => t.FormID, "frmList")
            .Add(t => t.OnButtonClick, e => { clicks.Add(e.ButtonType); e.DataSource = data; e.Mode = "A4"; e.Cancel = e.ButtonType == ToolStripButtonType.Edit; }));
        void Click(string text) => cut.FindAll("button").Single(b => b.TextContent.Trim() == text).Click();

        Click("New");
        Click("Edit");
        // New and Edit both reach the handler but print nothing, and only Print reaches the
        // callback.
        Assert.Null(printed);
        Click("Print");

        Assert.Equal(new[] { ToolStripButtonType.Add, ToolStripButtonType.Edit, ToolStripButtonType.Print }, clicks);
        // The print carries the form ID, plus the mode and the data the handler set on that click.
        Assert.Equal(new ReportArgs("frmList", "A4", data), printed);
        cut.Instance[ToolStripButtonType.Delete].Hide();
        Assert.DoesNotContain(cut.FindAll("button"), b => b.TextContent.Trim() == "Delete");
    }

    [Fact]
    public void Text_box_binds_typed_text_converted_to_its_value_and_keeps_the_value_on_text_that_does_not_convert()
    {
        var values = new List<int>();
        var cut = ctx.Render<WebDxTextBox<int>>(p => p.Add(t => t.Value, 5).Add(t => t.ValueChanged, v => values.Add(v)).Add(t => t.LabelText, "Code"));

        Assert.Contains("Code", cut.Find("label").TextContent);
        Assert.Equal("5", cut.Find("input").GetAttribute("value"));
        // Text that converts raises ValueChanged with 42. "abc" fails to convert and raises
        // nothing, so the list holds a single value.
        cut.Find("input").Change("42");
        cut.Find("input").Change("abc");
        Assert.Equal(new[] { 42 }, values);
    }

    [Fact]
    public async Task Message_box_answers_a_delete_with_the_reason_and_a_question_no_when_closed_by_another()
    {
        var cut = ctx.Render<WebDxMessageBox>();
        Assert.Same(cut.Instance, controls.MessageBox);

        Task<bool> question = null;
        Task<DeleteResponse> delete = null;
        // InvokeAsync runs each call on the renderer's dispatcher. Opening the delete box while
        // the question still waits closes the question with false.
        await cut.InvokeAsync(() => { question = cut.Instance.ShowWarningConfirmationAsync("Save first?"); });
        await cut.InvokeAsync(() => { delete = cut.Instance.ShowDeleteResponseAsync("17"); });
        Assert.False(await question);
        Assert.Contains("17", cut.Markup);
        cut.Find("textarea").Input("duplicate");
        // The typed reason comes back with the confirmed answer.
        cut.FindAll("button").Single(b => b.TextContent.Trim() == "Delete").Click();

        var response = await delete;
        Assert.True(response.IsConfirmed);
        Assert.Equal("duplicate", response.Reason);
    }
}
