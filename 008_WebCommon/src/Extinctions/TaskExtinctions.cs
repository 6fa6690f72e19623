/*
 * Wraps a task so a loading indicator shows while it is awaited. ShowProcessing hands off to the
 * page's LoadingService. ShowLoading calls the JS function appLoading.show before the await and
 * appLoading.hide after it, with hide in a finally so it runs even if the task faults. The JS
 * calls are skipped when the runtime is null or not yet initialized, and they swallow disconnects,
 * JS errors and cancellations.
 */
using Microsoft.JSInterop;
using WebCommon.Base;
using WebControls.Extinctions;

namespace WebCommon.Extinctions;

public static class TaskExtinctions
{
    private const string LoadingShowMethod = "appLoading.show";
    private const string LoadingHideMethod = "appLoading.hide";

    public static Task ShowProcessing(this Task task, PageBase pageBase, string? title = "Processing",
        string? subText = "Please wait...")
    {
        return task.ShowProcessing(pageBase.LoadingService, title, subText);
    }

    public static Task<T> ShowProcessing<T>(this Task<T> task, PageBase pageBase, string? title = "Processing",
        string? subText = "Please wait...")
    {
        return task.ShowProcessing(pageBase.LoadingService, title, subText);
    }

    public static Task ShowLoading(this Task task, PageBase pageBase)
    {
        return ShowLoading(task, pageBase.JS);
    }

    public static Task ShowLoading(this Task task, IJSRuntime jsRuntime)
    {
        // The non-generic task is adapted to the generic helper by returning a placeholder true.
        return ExecuteWithLoadingAsync<Task, bool>(task, jsRuntime, async t =>
        {
            await t;
            return true;
        });
    }

    public static Task<T> ShowLoading<T>(this Task<T> task, PageBase pageBase)
    {
        return ShowLoading(task, pageBase.JS);
    }

    public static Task<T> ShowLoading<T>(this Task<T> task, IJSRuntime jsRuntime)
    {
        return ExecuteWithLoadingAsync<Task<T>, T>(task, jsRuntime, async t =>
        {
            var result = await t;
            return await Task.FromResult(result);
        });
    }

    private static async Task<T> ExecuteWithLoadingAsync<TTask, T>(
        TTask task, IJSRuntime jsRuntime,
        Func<TTask, Task<T>> executor)
        where TTask : Task
    {
        // The indicator is shown before the task is awaited; any exception from the task still
        // reaches the caller after hide has run.
        await SafeInvokeJSRuntimeAsync(jsRuntime, LoadingShowMethod);

        try
        {
            return await executor(task);
        }
        finally
        {
            await SafeInvokeJSRuntimeAsync(jsRuntime, LoadingHideMethod);
        }
    }

    private static async Task SafeInvokeJSRuntimeAsync(this IJSRuntime jsRuntime, string method)
    {
        if (jsRuntime == null) return;

        try
        {
            if (jsRuntime.CanInvokeJSRuntime())
            {
                await jsRuntime.InvokeVoidAsync(method);
            }
        }
        catch (JSDisconnectedException)
        {
        }
        catch (JSException)
        {
        }
        catch (TaskCanceledException)
        {
        }
    }

    private static bool CanInvokeJSRuntime(this IJSRuntime? jsRuntime)
    {
        // Specific to Blazor Server as prerendered components cannot access the JSRuntime
        var type = jsRuntime.GetType();

        // Any runtime other than the Blazor Server remote one is treated as always callable.
        if (type.FullName != "Microsoft.AspNetCore.Components.Server.Circuits.RemoteJSRuntime")
        {
            return true;
        }

        // IsInitialized is read by reflection, whether public or not; a missing property or a null
        // value counts as not ready, so the call is skipped.
        var prop = type.GetProperty("IsInitialized",
            System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance |
            System.Reflection.BindingFlags.NonPublic);
        return prop != null && (bool)(prop.GetValue(jsRuntime) ?? false);
    }
}
