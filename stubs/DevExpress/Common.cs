// Stand-in for the DevExpress Blazor components and the XtraReports / DevExpress.Data types that the
// web parts (007-012) use. DevExpress's packages are not served here, so this library holds only the
// components, parameters, methods and events those files call, written from their callers. Each
// component renders plain HTML that does its job (a grid lists its rows, an editor binds its value, a
// popup shows its content...) with no styling beyond what makes it usable.
using System.Collections;
using System.Globalization;
using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DevExpress.Blazor
{
    /// <summary>Base of the components: a CSS class and the caller's other attributes (class, style,
    /// id, aria-*, onkeydown...), both put on the root element.</summary>
    public abstract class DxComponent : ComponentBase
    {
        [Parameter] public string CssClass { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public IReadOnlyDictionary<string, object> Attributes { get; set; }

        /// <summary>Opens the root element; the caller closes it.</summary>
        protected void Open(RenderTreeBuilder b, string tag, string cls, string style = null)
        {
            b.OpenElement(0, tag);
            b.AddAttribute(1, "class", string.Join(" ", new[] { cls, CssClass }.Where(s => !string.IsNullOrEmpty(s))));
            if (style != null) b.AddAttribute(2, "style", style);
            b.AddMultipleAttributes(3, Attributes);
        }

        /// <summary>The root element around the content.</summary>
        protected void Wrap(RenderTreeBuilder b, string tag, string cls, string style, RenderFragment content)
        {
            Open(b, tag, cls, style);
            b.AddContent(10, content);
            b.CloseElement();
        }

        protected static void Button(RenderTreeBuilder b, string text, EventCallback onclick, string cls = "btn btn-sm btn-secondary")
        {
            b.OpenElement(0, "button");
            b.AddAttribute(1, "type", "button");
            b.AddAttribute(2, "class", cls);
            b.AddAttribute(3, "onclick", onclick);
            b.AddContent(4, text);
            b.CloseElement();
        }
    }

    /// <summary>Reads, writes, formats and converts the values the components show and edit. Field
    /// names are property paths ("Bank.Name"); a null along the path reads as null.</summary>
    internal static class DxData
    {
        /// <summary>Hands value to the components in content (columns, tab pages, nodes...) that register with it.</summary>
        public static void Cascade<T>(RenderTreeBuilder b, T value, RenderFragment content)
        {
            b.OpenComponent<CascadingValue<T>>(100);
            b.AddComponentParameter(101, "Value", value);
            b.AddComponentParameter(102, "IsFixed", true);
            b.AddComponentParameter(103, "ChildContent", content);
            b.CloseComponent();
        }

        public static List<object> Items(object data) =>
            data is IEnumerable e && data is not string ? e.Cast<object>().ToList() : new List<object>();

        static PropertyInfo Prop(Type t, string name) => t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);

        public static object Get(object item, string path)
        {
            if (string.IsNullOrEmpty(path)) return item;
            foreach (var part in path.Split('.'))
            {
                if (item == null) return null;
                var p = Prop(item.GetType(), part);
                if (p == null) return null;
                item = p.GetValue(item);
            }
            return item;
        }

        public static Type TypeOf(object item, string path)
        {
            Type t = item?.GetType();
            foreach (var part in (path ?? "").Split('.', StringSplitOptions.RemoveEmptyEntries))
                t = t == null ? null : Prop(t, part)?.PropertyType;
            return t;
        }

        public static void Set(object item, string path, object value)
        {
            var dot = path.LastIndexOf('.');
            var owner = dot < 0 ? item : Get(item, path[..dot]);
            var p = owner == null ? null : Prop(owner.GetType(), path[(dot + 1)..]);
            if (p?.CanWrite == true) p.SetValue(owner, Convert(value, p.PropertyType));
        }

        public static string Format(object value, string format)
        {
            if (value == null) return "";
            if (string.IsNullOrEmpty(format)) return System.Convert.ToString(value, CultureInfo.CurrentCulture);
            if (format.Contains("{0")) return string.Format(CultureInfo.CurrentCulture, format, value);
            return value is IFormattable f ? f.ToString(format, CultureInfo.CurrentCulture) : value.ToString();
        }

        /// <summary>Converts an editor's value (mostly its text) to the bound type; empty text gives
        /// the type's default. Throws FormatException on text that does not parse.</summary>
        public static object Convert(object value, Type type)
        {
            var t = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || value is string { Length: 0 } && t != typeof(string))
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            if (t.IsInstanceOfType(value)) return value;
            var s = System.Convert.ToString(value, CultureInfo.CurrentCulture);
            if (t.IsEnum) return Enum.Parse(t, s);
            if (t == typeof(Guid)) return Guid.Parse(s);
            if (t == typeof(DateTimeOffset)) return DateTimeOffset.Parse(s, CultureInfo.CurrentCulture);
            if (t == typeof(DateOnly)) return DateOnly.FromDateTime(DateTime.Parse(s, CultureInfo.CurrentCulture));
            if (t == typeof(TimeSpan)) return TimeSpan.Parse(s, CultureInfo.CurrentCulture);
            return System.Convert.ChangeType(s, t, CultureInfo.CurrentCulture);
        }

        /// <summary>A copy of a row to edit; the row itself changes only when the copy is saved back.</summary>
        public static object Clone(object item) =>
            item == null ? null : typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(item, null);

        public static void CopyTo(object from, object to)
        {
            if (from == null || to == null || ReferenceEquals(from, to)) return;
            foreach (var p in from.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && p.DeclaringType!.IsInstanceOfType(to))
                    p.SetValue(to, p.GetValue(from));
        }

        /// <summary>A new row of the type the data holds (IEnumerable&lt;T&gt;), or of its first row's type.</summary>
        public static object NewItem(object data)
        {
            var t = data?.GetType().GetInterfaces().Append(data.GetType())
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))?.GetGenericArguments()[0];
            if (t == null || t.IsAbstract || t == typeof(object)) t = Items(data).FirstOrDefault()?.GetType();
            return t == null || t.IsAbstract || t.GetConstructor(Type.EmptyTypes) == null && !t.IsValueType ? null : Activator.CreateInstance(t);
        }

        public static bool IsNumber(Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            return t != null && (t.IsPrimitive && t != typeof(bool) && t != typeof(char) || t == typeof(decimal));
        }

        public static decimal ToDecimal(object v) => v == null ? 0 : System.Convert.ToDecimal(v, CultureInfo.CurrentCulture);
    }

    public enum ButtonRenderStyle { None, Primary, Secondary, Info, Link, Success, Warning, Danger, Dark, Light }
    public enum ButtonRenderStyleMode { Contained, Outline, Text }
    public enum ButtonType { Button, Submit, Reset }
    public enum ButtonIconPosition { BeforeText, AfterText }
    public enum SizeMode { Small, Medium, Large }
    public enum ThemeColor { None, Primary }
    public enum GridSelectionMode { Single, Multiple }
    public enum GridEditMode { EditForm, PopupEditForm, EditRow, EditCell }
    public enum GridColumnResizeMode { Disabled, NextColumn, ColumnsContainer }
    public enum GridDetailRowDisplayMode { Never, Auto, Always }
    public enum GridEditNewRowPosition { Top, FixedOnTop, Bottom }
    public enum GridEnterKeyDirection { None, Column, Row }
    public enum GridTextAlignment { Auto, Left, Center, Right }
    public enum GridSummaryItemType { None, Sum, Min, Max, Avg, Count }
    public enum GridElementType { DataRow }
    public enum TreeListSelectionMode { Single, Multiple }
    public enum TreeListEditMode { EditForm, Inline }
    public enum DataEditorClearButtonDisplayMode { Auto, Never }
    public enum BindValueMode { OnLostFocus, OnInput, OnDelayedInput }
    public enum DeviceSize { XSmall, Small, Medium, Large }
    public enum DrawerMode { Shrink, Overlap }
    public enum ToolbarItemAlignment { Left, Right }
    public enum PagerNavigationMode { Auto, StepByStep }
    public enum LayoutAnimationType { None, Slide }
    public enum GroupExpandButtonDisplayMode { None, Auto }
    public enum AccordionExpandMode { Single, SingleOrNone, Multiple }
    public enum AccordionExpandButtonDisplayMode { None, Start, End }
    public enum AccordionExpandCollapseAction { HeaderClick }
    public enum NavigationSelectionMode { None, Single }
    public enum TreeViewNodeExpandCollapseAction { HeaderClick }
    public enum Orientation { Horizontal, Vertical }
    public enum CaptionPosition { Horizontal, Vertical }
    public enum RelativePosition { Inside, Outside }

    /// <summary>Date edit masks (format strings).</summary>
    public static class DateTimeMask
    {
        public const string ShortTime = "t";
    }
}

// Namespaces the files import with nothing of them called; each needs one type to be importable.
namespace DevExpress.Blazor.Internal { internal static class Imported { } }
namespace DevExpress.Blazor.PivotTable.v25 { internal static class Imported { } }
namespace DevExpress.Data { internal static class Imported { } }
namespace DevExpress.Data.Filtering { internal static class Imported { } }
namespace DevExpress.Data.Async { internal static class Imported { } }
namespace DevExpress.Data.Async.Helpers { internal static class Imported { } }
namespace DevExpress.DataProcessing.InMemoryDataProcessor.WhatIfAnalysis { internal static class Imported { } }
namespace DevExpress.Printing.Native { internal static class Imported { } }
namespace DevExpress.XtraPrinting.Native { internal static class Imported { } }
namespace DevExpress.XtraPrinting.Shape.Native { internal static class Imported { } }
namespace DevExpress.XtraReports.Serialization { internal static class Imported { } }
