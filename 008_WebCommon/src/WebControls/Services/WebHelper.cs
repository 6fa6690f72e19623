using System.Globalization;
using System.Reflection;

namespace WebControls.Services
{
    /// <summary>The display formats and names the pages share.</summary>
    public static class WebHelper
    {
        public const string FormatDate = "dd/MM/yyyy";
        public const string FormatTime = "HH:mm";
        public const string FormatNumber = "0";
        /// <summary>Two decimals, thousands grouped, negatives signed; zero shows as empty.</summary>
        public const string FractionDigitHideZeroShowNegative = "#,##0.00;-#,##0.00;#";
        /// <summary>Two decimals, thousands grouped, negatives signed; zero shows as 0.00.</summary>
        public const string FractionDigitShowZeroShowNegative = "#,##0.00;-#,##0.00;0.00";
        /// <summary>Prefix of the label keys of grid column captions (the rest is the resource name).</summary>
        public const string TranslationGridColumn = "GridColumn_";
        /// <summary>Grid column width in pixels.</summary>
        public const int DefaultGridColumnWidth = 100;
        /// <summary>How the pages' editable grids edit: the clicked cell, saved when another row is clicked.</summary>
        public const DevExpress.Blazor.GridEditMode GridEditMode = DevExpress.Blazor.GridEditMode.EditCell;

        /// <summary>The value at a property path ("Bank.Name") of an item; null along the path gives null.</summary>
        internal static object Field(object item, string path)
        {
            foreach (var name in (path ?? "").Split('.', StringSplitOptions.RemoveEmptyEntries))
                item = item?.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)?.GetValue(item);
            return item;
        }

        internal static string Text(object value, string format = null) =>
            value is IFormattable f ? f.ToString(format, CultureInfo.CurrentCulture) : value?.ToString() ?? "";
    }
}
