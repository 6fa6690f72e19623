// Stand-in for the OCR service (another party's server), on this machine. POST /v1/ocr returns the
// document as one page of text (the document is read as UTF-8 text; it does not read pixels). POST
// /v1/chat/completions fills the JSON shape given in the system prompt from that text: a line
// "Name: value" fills the property of that name, and each other line with numbers becomes an
// element of the shape's list of rows (code, words, quantity, price). Address: the first argument,
// else http://127.0.0.1:5098; the AI setting's OCRAddress points the program at it.
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

var app = WebApplication.CreateBuilder().Build();
app.Urls.Add(args.FirstOrDefault() ?? "http://127.0.0.1:5098");

app.MapPost("/v1/ocr", (JsonObject body) =>
{
    var url = (string)body["document"]?["document_url"] ?? "";
    var text = Encoding.UTF8.GetString(Convert.FromBase64String(url[(url.IndexOf(',') + 1)..]));
    return new { pages = new[] { new { index = 0, markdown = text } } };
});

app.MapPost("/v1/chat/completions", (JsonObject body) =>
{
    var messages = body["messages"]!.AsArray();
    var prompt = (string)messages[0]!["content"]!;
    var text = (string)messages[^1]!["content"]!;
    var shape = JsonNode.Parse(Shape(prompt))!.AsObject();
    var lines = text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("---") && !l.StartsWith("PageCount hint")).ToList();
    return new { choices = new[] { new { message = new { role = "assistant", content = Fill(shape, lines).ToJsonString() } } } };
});

app.Run();

// The first balanced JSON object of the prompt that follows its schema heading.
static string Shape(string prompt)
{
    int start = prompt.IndexOf('{', Math.Max(0, prompt.IndexOf("schema", StringComparison.OrdinalIgnoreCase))), depth = 0;
    for (int i = start; i < prompt.Length; i++)
    {
        depth += prompt[i] == '{' ? 1 : prompt[i] == '}' ? -1 : 0;
        if (depth == 0) return prompt[start..(i + 1)];
    }
    throw new FormatException("The prompt holds no JSON shape.");
}

static JsonObject Fill(JsonObject shape, List<string> lines)
{
    var result = new JsonObject();
    var fields = lines.Select(l => Regex.Match(l, @"^([\p{L} _]+?)\s*:\s*(.+)$")).Where(m => m.Success)
        .GroupBy(m => Key(m.Groups[1].Value)).ToDictionary(g => g.Key, g => g.First().Groups[2].Value.Trim());
    var rows = lines.Where(l => !Regex.IsMatch(l, @"^[\p{L} _]+?\s*:") && Regex.IsMatch(l, @"\d")).ToList();
    foreach (var (name, placeholder) in shape)
    {
        if (placeholder is JsonArray list)
            result[name] = list.FirstOrDefault() is JsonObject row ? new JsonArray(rows.Select(r => (JsonNode)Row(row, r)).ToArray()) : new JsonArray();
        else if (placeholder is JsonObject nested)
            result[name] = Fill(nested, lines);
        else
            result[name] = fields.TryGetValue(Key(name), out var value) ? Value((string)placeholder, value) : null;
    }
    return result;
}

// A row: "CODE words ... QUANTITY PRICE"; a first token holding a digit is the code.
static JsonObject Row(JsonObject shape, string line)
{
    var tokens = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
    string code = tokens.Count > 2 && tokens[0].Any(char.IsDigit) ? tokens[0] : null;
    var numbers = tokens.Skip(code == null ? 0 : 1).Where(t => decimal.TryParse(t, NumberStyles.Number, CultureInfo.InvariantCulture, out _)).ToList();
    string price = numbers.Count > 0 ? numbers[^1] : null, quantity = numbers.Count > 1 ? numbers[^2] : null;
    var words = string.Join(' ', tokens.Where(t => t != code && !numbers.Contains(t)));
    var values = new Dictionary<string, string>
    {
        ["rawlinetext"] = line, ["code"] = code, ["barcode"] = code, ["description"] = words, ["itemname"] = words, ["note"] = null,
        ["quantity"] = quantity, ["itemprice"] = price, ["price"] = price, ["unitprice"] = price
    };
    var row = new JsonObject();
    foreach (var (name, placeholder) in shape)
        row[name] = placeholder is JsonArray ? new JsonArray() : values.TryGetValue(Key(name), out var value) && value != null ? Value((string)placeholder, value) : null;
    return row;
}

static string Key(string name) => name.Replace(" ", "").Replace("_", "").ToLowerInvariant();

// The placeholder names the type: "string|null", "Decimal|null", "DateTime|null", ...
static JsonNode Value(string placeholder, string value)
{
    var type = placeholder?.Split('|')[0];
    if (type is "Decimal" or "Double" or "Int32" or "number" && decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out var number))
        return JsonValue.Create(number);
    if (type is "DateTime" && DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
        return JsonValue.Create(date.ToString("yyyy-MM-dd"));
    return type is "string" or "yyyy-MM-dd" ? JsonValue.Create(value) : null;
}
