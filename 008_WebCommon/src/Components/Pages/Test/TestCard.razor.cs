/*
 * A test page at /TestCard that renders three date editors, each bound to its own nullable date
 * field: two hold DateTimeOffset values and one holds DateTime. Every editor gets a Date value, a
 * DateChanged callback that writes the field back, and a DateExpression that names the bound
 * member. The two DateTimeOffset editors also get mask properties as child content. Sample
 * transactions, a status-colour lookup and detail-click handlers are kept beside them, and the
 * page runs interactively on the server without prerendering.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using WebCommon.Services.Page;
using WebCommon.Base;

namespace WebCommon.Components.Pages.Test;

[PageInfo(true)]
[Route("/TestCard")]
[TestCard.ServerRenderMode]
public class TestCard : PageBase
{
    /// <summary>
    /// Controls whether the two debug headings are written above the editors.
    /// </summary>
    private bool IsDebug = false;

    /// <summary>
    /// Starts at the local time with the machine's local offset.
    /// </summary>
    private DateTimeOffset? Date = DateTimeOffset.Now;
    /// <summary>
    /// Starts at the current UTC time, with DateTimeKind.Utc.
    /// </summary>
    private DateTime? Date1 = DateTime.UtcNow;
    /// <summary>
    /// The DateTime is converted implicitly, and for a local DateTime that conversion takes the
    /// machine's local offset.
    /// </summary>
    private DateTimeOffset? Date2 = DateTime.Now;

    /// <summary>
    /// A single sample transaction, used by the MouseEventArgs overload of OnDetailsClicked.
    /// </summary>
    private Transaction transaction = new()
    {
        Code = "2",
        CustomerName = "Maple Grove Institute - Eastport",
        Date = new DateTime(2025, 9, 11),
        Amount = 0.00m,
        Currency = "AED",
        Status = "None"
    };

    /// <summary>
    /// Two sample rows with Id 1 and 2; the second is the only one with status "Completed" and a
    /// non-zero amount.
    /// </summary>
    private List<Transaction> transactions = new()
    {
        new Transaction
        {
            Id = 1,
            Code = "2",
            CustomerName = "Maple Grove Institute - Eastport",
            Date = new DateTime(2025, 9, 11),
            Amount = 0.00m,
            Currency = "AED",
            Status = "None"
        },
        new Transaction
        {
            Id = 2,
            Code = "3",
            CustomerName = "Harborview College",
            Date = new DateTime(2025, 9, 12),
            Amount = 1500.00m,
            Currency = "AED",
            Status = "Completed"
        }
        
    };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (IsDebug)
        {
            builder.AddMarkupContent(0, "<h3>Internal Debug Tools</h3>");
            builder.AddMarkupContent(1, "<p>This page is only visible in Debug mode.</p>");
        }
        builder.AddMarkupContent(2, "<h3>Transaction List</h3>");

        builder.OpenComponent<DxDateEdit<DateTimeOffset?>>(3);
        // The zzz part displays the UTC offset, for instance +04:00.
        builder.AddComponentParameter(4, "Mask", "yyyy-MM-dd HH:mm zzz");
        builder.AddComponentParameter(5, "ClearButtonDisplayMode", DataEditorClearButtonDisplayMode.Auto);
        builder.AddComponentParameter(6, "Date", Date);
        builder.AddComponentParameter(7, "DateChanged",
            EventCallback.Factory.Create<DateTimeOffset?>(this, value => Date = value));
        // Tells the editor which field it is bound to, which an enclosing edit context needs to
        // match validation messages to it.
        builder.AddComponentParameter(8, "DateExpression", () => Date);
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(mask =>
        {
            // Adds DateTimeOffset mask settings as child content; the DateTime editor below has no
            // such child.
            mask.OpenComponent<DxDateTimeOffsetMaskProperties>(10);
            mask.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<DxDateEdit<DateTime?>>(12);
        builder.AddComponentParameter(13, "Mask", "yyyy-MM-dd HH:mm zzz");
        builder.AddComponentParameter(14, "ClearButtonDisplayMode", DataEditorClearButtonDisplayMode.Auto);
        builder.AddComponentParameter(15, "Date", Date1);
        builder.AddComponentParameter(16, "DateChanged",
            EventCallback.Factory.Create<DateTime?>(this, value => Date1 = value));
        // Same pattern as the first editor but typed DateTime?, so DateChanged and DateExpression
        // must use DateTime? to match.
        builder.AddComponentParameter(17, "DateExpression", () => Date1);
        builder.CloseComponent();

        builder.OpenComponent<DxDateEdit<DateTimeOffset?>>(19);
        builder.AddComponentParameter(20, "Mask", "yyyy-MM-dd HH:mm zzz");
        builder.AddComponentParameter(21, "ClearButtonDisplayMode", DataEditorClearButtonDisplayMode.Auto);
        builder.AddComponentParameter(22, "Date", Date2);
        builder.AddComponentParameter(23, "DateChanged",
            EventCallback.Factory.Create<DateTimeOffset?>(this, value => Date2 = value));
        builder.AddComponentParameter(24, "DateExpression", () => Date2);
        builder.AddAttribute(25, "ChildContent", (RenderFragment)(mask =>
        {
            mask.OpenComponent<DxDateTimeOffsetMaskProperties>(26);
            mask.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        
    }

    /// <summary>
    /// Writes the given transaction's code to the console and returns a completed task, which fits
    /// a callback that expects a Task.
    /// </summary>
    private Task OnDetailsClicked(Transaction item)
    {
        Console.WriteLine($"Details clicked for: {item.Code}");
        return Task.CompletedTask;
    }

    /// <summary>
    /// Maps a status to a background colour string. Matching is exact and case-sensitive, so
    /// "completed" or null falls through to "#f3f4f6".
    /// </summary>
    private string GetStatusColor(string status)
    {
        return status switch
        {
            "Completed" => "#d1fae5",
            "Pending" => "#fef3c7",
            "Failed" => "#fee2e2",
            _ => "#f3f4f6"
        };
    }

    /// <summary>
    /// Writes the code of the single transaction field rather than of a clicked row.
    /// </summary>
    private void OnDetailsClicked(MouseEventArgs e)
    {
        Console.WriteLine($"Details clicked for: {transaction.Code}");
    }

    public async Task TestClick()
    {
        
    }

    /// <summary>
    /// Strings default to empty or fixed values, so a Transaction built without initializers has
    /// Currency "AED" and Status "None".
    /// </summary>
    public class Transaction
    {
        public int Id { get; set; }
        public string Code { get; set; } = string.Empty;
        public string CustomerName { get; set; } = string.Empty;
        public DateTime Date { get; set; }
        public decimal Amount { get; set; }
        public string Currency { get; set; } = "AED";
        public string Status { get; set; } = "None";
    }

    private sealed class ServerRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
    }
}
