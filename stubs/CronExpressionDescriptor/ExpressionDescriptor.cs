// Stand-in for the CronExpressionDescriptor library: turns a cron expression of five fields (minute
// hour day month weekday) or six (seconds first) into an English sentence.
using System.Globalization;

namespace CronExpressionDescriptor
{
    public class Options
    {
        public bool Use24HourTimeFormat { get; set; }
        /// <summary>
        /// This stub never reads Locale and always writes English, whereas the library describes
        /// the expression in the language of the given locale.
        /// </summary>
        public string Locale { get; set; } = "en";
    }

    public static class ExpressionDescriptor
    {
        public static string GetDescription(string expression, Options options = null)
        {
            options ??= new Options();
            var fields = expression.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (fields.Length == 5)
                fields = new[] { "0" }.Concat(fields).ToArray();
            // Fields after the sixth are ignored here, whereas the library reads a seventh field
            // as the year.
            if (fields.Length < 6)
                throw new FormatException($"'{expression}' is not a cron expression of five or six fields.");
            string second = fields[0], minute = fields[1], hour = fields[2], day = fields[3], month = fields[4], weekday = fields[5];

            var parts = new List<string>();
            if (IsNumber(minute) && IsNumber(hour) && (second == "0" || IsNumber(second)))
                parts.Add("At " + Time(int.Parse(hour), int.Parse(minute), int.Parse(second), options.Use24HourTimeFormat));
            else
            {
                if (second != "0" && second != "*") parts.Add(Field(second, "second", null));
                parts.Add(minute == "*" ? "Every minute" : Field(minute, "minute", null));
                if (hour != "*") parts.Add(Field(hour, "hour", null));
            }
            if (day != "*" && day != "?") parts.Add(Field(day, "day", null) + " of the month");
            if (weekday != "*" && weekday != "?") parts.Add("only on " + Field(weekday, "day of the week", CultureInfo.InvariantCulture.DateTimeFormat.DayNames));
            if (month != "*") parts.Add("only in " + Field(month, "month", CultureInfo.InvariantCulture.DateTimeFormat.MonthNames.Prepend("").ToArray()));
            return string.Join(", ", parts);
        }

        private static bool IsNumber(string field) => field.All(char.IsDigit);

        private static string Time(int hour, int minute, int second, bool use24Hour)
        {
            var time = new DateTime(1, 1, 1, hour, minute, second);
            return time.ToString(use24Hour ? (second == 0 ? "HH:mm" : "HH:mm:ss") : (second == 0 ? "hh:mm tt" : "hh:mm:ss tt"), CultureInfo.InvariantCulture);
        }

        /// <summary>Describes one field: a list, a range, a step or single values, named where names are given.</summary>
        private static string Field(string field, string unit, string[] names)
        {
            string Name(string value) => names != null && int.TryParse(value, out var n) && n >= 0 && n < names.Length ? names[n] : value;
            if (field.Contains('/'))
            {
                var step = field.Split('/');
                var from = step[0] is "*" or "0" ? "" : $", starting at {unit} {Name(step[0])}";
                return $"every {step[1]} {unit}s{from}";
            }
            // Special characters such as L, W and # are written back as they stand, whereas the
            // library describes them in words.
            var items = field.Split(',').Select(item => item.Contains('-')
                ? $"{Name(item.Split('-')[0])} through {Name(item.Split('-')[1])}"
                : Name(item)).ToList();
            var list = items.Count == 1 ? items[0] : string.Join(", ", items.Take(items.Count - 1)) + " and " + items[^1];
            return names != null ? list : $"at {unit} {list}";
        }
    }
}
