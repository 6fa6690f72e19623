// Stand-in for the UAE e-invoicing provider's server: the endpoints MimeRiaProvider calls under
// /api/v1/ae/, with the provider's checks of a sale invoice (required fields, dates, lines) and its
// VAT arithmetic (standard rate 5 %, zero for the Z, E and O categories). Invoices live in memory.
using System.Collections.Concurrent;
using System.Globalization;
using System.Text.Json;

namespace UAEInvoicing
{
    public class UAEInvoicingServer
    {
        public const string DefaultUrl = "http://127.0.0.1:5095";
        private const string DateFormat = "MM/dd/yyyy";

        private readonly ConcurrentDictionary<string, string> tokens = new();
        private readonly ConcurrentDictionary<Guid, Invoice> invoices = new();

        private record Line(Guid Id, int Sequence, string ItemName, string VatCategory, decimal UnitPrice, decimal Quantity,
            decimal LineDiscount, decimal VatRate, decimal AmountExclVAT, decimal VatAmount, decimal TotalAmount);

        private class Invoice
        {
            public Guid Id { get; init; }
            public string InvoiceNo { get; init; }
            public DateTime DocumentDate { get; init; }
            public DateTime PaymentDueDate { get; init; }
            public string CustomerName { get; init; }
            public string CustomerTRN { get; init; }
            public decimal CurrencyExchangeRate { get; init; }
            public List<Line> Lines { get; init; }
            public bool Cancelled { get; set; }
            public DateTime CreatedOn { get; init; } = DateTime.UtcNow;
            public DateTime ModifiedOn { get; set; } = DateTime.UtcNow;
        }

        public static async Task Main(string[] args)
        {
            await new UAEInvoicingServer().Build(args.FirstOrDefault() ?? DefaultUrl).RunAsync();
        }

        /// <summary>The server listening on the url (e.g. http://127.0.0.1:0 for a free port).</summary>
        public WebApplication Build(string url)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.WebHost.UseUrls(url);
            builder.Logging.ClearProviders();
            var app = builder.Build();
            var api = app.MapGroup("/api/v1/ae");

            api.MapPost("/auth/token/outbound", (JsonElement body) =>
            {
                if (new[] { "clientId", "clientSecret", "clientUUID" }.Any(name => string.IsNullOrWhiteSpace(Text(body, name))))
                    return Results.Json(new { success = false, message = "Invalid client credentials.", details = "clientId, clientSecret and clientUUID are required." }, statusCode: 401);
                var token = Convert.ToHexString(Guid.NewGuid().ToByteArray()) + Convert.ToHexString(Guid.NewGuid().ToByteArray());
                tokens[token] = Text(body, "clientId");
                return Results.Json(new { success = true, token, expiresIn = 3600, tokenType = "Bearer" });
            });

            api.MapPost("/outbound", (HttpRequest request, JsonElement body) =>
            {
                if (!Authorized(request)) return Unauthorized();
                var errors = Check(body, out var invoice);
                if (errors.Count > 0)
                    return Results.Json(new { success = false, message = string.Join(" ", errors) }, statusCode: 400);
                invoices[invoice.Id] = invoice;
                return Results.Json(new
                {
                    success = true,
                    header = new { id = invoice.Id, success = true },
                    lines = new
                    {
                        total = invoice.Lines.Count,
                        successful = invoice.Lines.Count,
                        failed = 0,
                        details = invoice.Lines.Select(l => new
                        {
                            success = true,
                            lineSequence = l.Sequence,
                            id = l.Id,
                            data = new
                            {
                                itemName = l.ItemName, vatCategory = l.VatCategory, unitPrice = l.UnitPrice, quantity = l.Quantity,
                                lineDiscount = l.LineDiscount, vatRate = l.VatRate, amountExclVAT = l.AmountExclVAT, netAmount = l.AmountExclVAT,
                                totalNetAmount = l.AmountExclVAT, vatAmount = l.VatAmount, totalAmount = l.TotalAmount
                            }
                        })
                    },
                    attachments = new { total = 0, successful = 0, failed = 0, details = Array.Empty<string>() }
                });
            });

            api.MapGet("/outbound/{id:guid}", (HttpRequest request, Guid id) =>
            {
                if (!Authorized(request)) return Unauthorized();
                if (!invoices.TryGetValue(id, out var invoice))
                    return Results.Json(new { success = false }, statusCode: 404);
                return Results.Json(new
                {
                    success = true,
                    data = new
                    {
                        header = new
                        {
                            id = invoice.Id.ToString(), invoiceNo = invoice.InvoiceNo, documentDate = invoice.DocumentDate, paymentDueDate = invoice.PaymentDueDate,
                            status = invoice.Cancelled ? 3 : 1, statusDesc = invoice.Cancelled ? "Cancelled" : "Submitted",
                            customerName = invoice.CustomerName, customerTRN = invoice.CustomerTRN, currencyExchangeRate = invoice.CurrencyExchangeRate,
                            totalExclVAT = invoice.Lines.Sum(l => l.AmountExclVAT), totalTaxAmount = invoice.Lines.Sum(l => l.VatAmount),
                            totalInclTax = invoice.Lines.Sum(l => l.TotalAmount), createdOn = invoice.CreatedOn, modifiedOn = invoice.ModifiedOn
                        },
                        lines = invoice.Lines.Select(l => new
                        {
                            id = l.Id.ToString(), itemName = l.ItemName, unitPrice = l.UnitPrice, quantity = l.Quantity, vatRate = l.VatRate,
                            lineDiscount = l.LineDiscount, netAmount = l.AmountExclVAT, amountExclVAT = l.AmountExclVAT, vatAmount = l.VatAmount,
                            totalNetAmount = l.AmountExclVAT, totalAmount = l.TotalAmount
                        }),
                        attachments = Array.Empty<object>()
                    }
                });
            });

            api.MapPost("/outbound/validate", (HttpRequest request, JsonElement body) =>
            {
                if (!Authorized(request)) return Unauthorized();
                var errors = Check(body, out _);
                return Results.Json(new { validated = errors.Count == 0, validationErrors = errors });
            });

            api.MapPost("/invoices", (HttpRequest request, JsonElement body) =>
            {
                if (!Authorized(request)) return Unauthorized();
                var errors = Check(body, out var invoice);
                if (errors.Count > 0)
                    return Results.Json(new { error = "validation_failed", message = string.Join(" ", errors) }, statusCode: 400);
                invoices[invoice.Id] = invoice;
                return Results.Json(new { id = invoice.Id.ToString(), referenceId = invoice.InvoiceNo, status = "Submitted" });
            });

            api.MapPost("/invoices/cancel", (HttpRequest request, JsonElement body) =>
            {
                if (!Authorized(request)) return Unauthorized();
                if (!Guid.TryParse(Text(body, "invoiceId"), out var id) || !invoices.TryGetValue(id, out var invoice))
                    return Results.Json(new { error = "not_found", message = $"Invoice {Text(body, "invoiceId")} was not submitted." }, statusCode: 404);
                if (invoice.Cancelled)
                    return Results.Json(new { error = "already_cancelled", message = $"Invoice {invoice.InvoiceNo} is already cancelled." }, statusCode: 409);
                invoice.Cancelled = true;
                invoice.ModifiedOn = DateTime.UtcNow;
                return Results.Json(new { id = invoice.Id.ToString(), referenceId = invoice.InvoiceNo, status = "Cancelled", code = Text(body, "typeCode") });
            });
            return app;
        }

        private bool Authorized(HttpRequest request)
        {
            var header = request.Headers.Authorization.ToString();
            return header.StartsWith("Bearer ") && tokens.ContainsKey(header["Bearer ".Length..]);
        }

        private static IResult Unauthorized()
            => Results.Json(new { success = false, message = "Missing or unknown access token." }, statusCode: 401);

        /// <summary>The provider's checks of a sale invoice; with none failing, the invoice with its VAT worked out.</summary>
        private List<string> Check(JsonElement body, out Invoice invoice)
        {
            invoice = null;
            var errors = new List<string>();
            foreach (var name in new[] { "invoiceNo", "documentType", "transactionType", "paymentType", "currency" })
                if (string.IsNullOrWhiteSpace(Text(body, name)))
                    errors.Add($"{name} is required.");
            if (!DateTime.TryParseExact(Text(body, "documentDate"), DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var documentDate))
                errors.Add($"documentDate must be a date as {DateFormat}.");
            if (!DateTime.TryParseExact(Text(body, "paymentDueDate"), DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dueDate))
                errors.Add($"paymentDueDate must be a date as {DateFormat}.");
            var rate = Number(body, "currencyExchangeRate");
            if (rate <= 0)
                errors.Add("currencyExchangeRate must be greater than zero.");
            var invoiceNo = Text(body, "invoiceNo");
            if (invoices.Values.Any(i => i.InvoiceNo == invoiceNo && !i.Cancelled))
                errors.Add($"Invoice {invoiceNo} was already submitted.");

            var lines = new List<Line>();
            var lineElements = Property(body, "invoiceLines") is { ValueKind: JsonValueKind.Array } array ? array.EnumerateArray().ToList() : new List<JsonElement>();
            if (lineElements.Count == 0)
                errors.Add("invoiceLines must hold at least one line.");
            foreach (var (line, index) in lineElements.Select((l, i) => (l, i + 1)))
            {
                var quantity = Number(line, "quantity");
                var unitPrice = Number(line, "unitPrice");
                var discount = Number(line, "lineDiscount");
                if (string.IsNullOrWhiteSpace(Text(line, "itemName"))) errors.Add($"Line {index}: itemName is required.");
                if (quantity <= 0) errors.Add($"Line {index}: quantity must be greater than zero.");
                if (unitPrice < 0) errors.Add($"Line {index}: unitPrice must not be negative.");
                var category = string.IsNullOrWhiteSpace(Text(line, "vatCategory")) ? "S" : Text(line, "vatCategory");
                var vatRate = category is "Z" or "E" or "O" ? 0m : 5m;
                var exclVat = Math.Round(unitPrice * quantity - discount, 2);
                var vat = Math.Round(exclVat * vatRate / 100, 2);
                lines.Add(new Line(Guid.NewGuid(), index, Text(line, "itemName"), category, unitPrice, quantity, discount, vatRate, exclVat, vat, exclVat + vat));
            }
            if (errors.Count == 0)
                invoice = new Invoice
                {
                    Id = Guid.NewGuid(), InvoiceNo = invoiceNo, DocumentDate = documentDate, PaymentDueDate = dueDate,
                    CustomerName = Text(body, "customerName"), CustomerTRN = Text(body, "customerTRN"), CurrencyExchangeRate = rate, Lines = lines
                };
            return errors;
        }

        private static JsonElement? Property(JsonElement element, string name)
        {
            if (element.ValueKind != JsonValueKind.Object) return null;
            foreach (var property in element.EnumerateObject())
                if (string.Equals(property.Name, name, StringComparison.OrdinalIgnoreCase))
                    return property.Value;
            return null;
        }

        private static string Text(JsonElement element, string name)
            => Property(element, name) is { } value && value.ValueKind != JsonValueKind.Null ? (value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText()) : null;

        private static decimal Number(JsonElement element, string name)
            => Property(element, name) is { ValueKind: JsonValueKind.Number } value ? value.GetDecimal()
                : decimal.TryParse(Text(element, name), NumberStyles.Number, CultureInfo.InvariantCulture, out var parsed) ? parsed : 0;
    }
}
