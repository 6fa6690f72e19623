using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using WebControls.Services;
using WebControls.Services.Page;

namespace WebControls.Extinctions
{
    public static class CommonExtinctions
    {
        /// <summary>Shows the processing overlay while the task runs.</summary>
        public static async Task ShowProcessing(this Task task, LoadingService loading, string title = "Processing", string subText = "Please wait...")
        {
            loading?.Show(title, subText);
            try { await task; }
            finally { loading?.Hide(); }
        }

        public static async Task<T> ShowProcessing<T>(this Task<T> task, LoadingService loading, string title = "Processing", string subText = "Please wait...")
        {
            await ((Task)task).ShowProcessing(loading, title, subText);
            return await task;
        }

        /// <summary>Opens the error page with the message and the address it came from.</summary>
        public static void NavigateToErroPage(this NavigationManager navigation, string errorMessage) =>
            navigation.NavigateTo($"/Error?ErrorMessage={Uri.EscapeDataString(errorMessage ?? "")}&SourceUrl={Uri.EscapeDataString(navigation.Uri)}");

        /// <summary>Hands a query parameter that holds a Guid to the setter; one that does not opens the error page.</summary>
        public static void ValidateQueryGuidParameter(this string value, NavigationManager navigation, string name, Action<Guid> set)
        {
            if (string.IsNullOrEmpty(value)) return;
            if (Guid.TryParse(value, out var id)) set(id);
            else navigation.NavigateToErroPage($"Invalid {name}: {value}");
        }

        /// <summary>Hands a query parameter that holds a number to the setter; one that does not opens the error page.</summary>
        public static void ValidateQueryDecimalParameter(this string value, NavigationManager navigation, string name, Action<decimal> set)
        {
            if (string.IsNullOrEmpty(value)) return;
            if (decimal.TryParse(value, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out var number)) set(number);
            else navigation.NavigateToErroPage($"Invalid {name}: {value}");
        }

        /// <summary>An image's data URL, or the fallback address when there is no image.</summary>
        public static string ToBase64ImageSource(this byte[] image, string contentType, string fallback) =>
            image is { Length: > 0 } ? $"data:{contentType};base64,{Convert.ToBase64String(image)}" : fallback;

        public static Task AutoFitColumnWithRefresh(this IGrid grid, Action refresh)
        {
            grid?.AutoFitColumnWidths();
            refresh?.Invoke();
            return Task.CompletedTask;
        }

        /// <summary>The DevExpress stand-in's views keep no column layout of their own (order, widths,
        /// sorting are their declarations), so there is no layout to save or restore per form.</summary>
        public static Task SaveAndLoadLayout(this DxComponent view, IJSRuntime js, string formId) => Task.CompletedTask;

        /// <summary>The export and print read the grid's columns when they run, so the grid needs no report settings of its own.</summary>
        public static void ReportSettings(this DxGrid grid) { }

        /// <summary>As many rows a page as the window's height below the top (in pixels) holds, at least minRows.</summary>
        public static async Task SetPageSizeByWindowHeightAsync(this DxGrid grid, IJSRuntime js, int top, int minRows)
        {
            try
            {
                var height = await js.InvokeAsync<int>("eval", "window.innerHeight");
                grid.PageSize = Math.Max(minRows, (height - top) / 32);
                grid.Reload();
            }
            catch (Exception e) when (e is JSException or JSDisconnectedException or InvalidOperationException) { }
        }

        /// <summary>The Ids of the node's item and of the items of all nodes under it.</summary>
        public static IList<Guid> TreeSelectionChanged_GetIdListwithChildren(this DxTreeView tree, TreeViewNodeEventArgs e)
        {
            var ids = new List<Guid>();
            void Add(ITreeViewNodeInfo node)
            {
                if (WebHelper.Field(node.DataItem, "Id") is Guid id) ids.Add(id);
                foreach (var child in node.Children) Add(child);
            }
            if (e?.NodeInfo != null) Add(e.NodeInfo);
            return ids;
        }
    }
}
