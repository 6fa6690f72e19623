/*
 * Turns the callback-driven SelectionDialog into awaitable calls. Each method sets the dialog's
 * search kind or rows and its mode, assigns a selection callback that completes a
 * TaskCompletionSource, opens the dialog and awaits that task. The task stays pending until the
 * dialog invokes the assigned callback. Because SetResult succeeds only once, a second invocation
 * of the same callback would throw.
 */
using System.Collections;
using Microsoft.AspNetCore.Components;
using Data.VO.Commons;
using WebCommon.Components.Dialog;

namespace WebCommon.Extinctions;

public static class SelectionDialogExtensions
{
    public static async Task<T> OpenSelectionAsync<T>(this SelectionDialog selectionDialog,SearchKinds searchKind, bool isMultiSelect = false)
        where T : class
    {
        var tcs = new TaskCompletionSource<T>();
        T selectedModel = null!;

     
        selectionDialog.SearchKind = searchKind;
        selectionDialog.IsMultiSelect = isMultiSelect;

        if (isMultiSelect)
        {
            selectionDialog.OnMultipleSelection = EventCallback.Factory.Create<IEnumerable>(selectionDialog, selections =>
            {
                // In multi-select mode only the first picked item is returned; a null selection
                // yields null.
                selectedModel = selections?.Cast<T>().FirstOrDefault()!;
                tcs.SetResult(selectedModel);
            });
        }
        else
        {
            selectionDialog.OnSingleSelection = EventCallback.Factory.Create<object>(selectionDialog, selection =>
            {
                // A selection that is not a T gives null rather than an exception.
                selectedModel = selection as T;
                tcs.SetResult(selectedModel);
            });
        }

        selectionDialog.OpenSelection();
        return await tcs.Task;
    }
    /// <summary>Lets the user pick one of the given rows; the task ends with the row picked.</summary>
    public static async Task<T> OpenSingleSelectionAsync<T>(this SelectionDialog selectionDialog, IList<T> rows)
        where T : class
    {
        var tcs = new TaskCompletionSource<T>();
        // Rows are supplied directly here instead of a SearchKind being set.
        selectionDialog.Data = rows;
        selectionDialog.IsMultiSelect = false;
        selectionDialog.OnSingleSelection = EventCallback.Factory.Create<object>(selectionDialog, selection => tcs.SetResult(selection as T));
        selectionDialog.OpenSelection();
        return await tcs.Task;
    }

    public static async Task<IList<T>> OpenMultiSelectionAsync<T>(this SelectionDialog selectionDialog,SearchKinds searchKind)
        where T : class
    {
        var tcs = new TaskCompletionSource<IList<T>>();
        IList<T> selectedModels = new List<T>();

        selectionDialog.SearchKind = searchKind;
        selectionDialog.IsMultiSelect = true;

        selectionDialog.OnMultipleSelection = EventCallback.Factory.Create<IEnumerable>(selectionDialog, selections =>
        {
            // A null selection becomes an empty list, so the result is never null.
            selectedModels = selections?.Cast<T>().ToList() ?? new List<T>();
            tcs.SetResult(selectedModels);
        });

        selectionDialog.OpenSelection();
        return await tcs.Task;
    }
    
    /// <summary>
    /// This variant is not generic: the result is an IEnumerable in multi-select mode and the raw
    /// selected object otherwise.
    /// </summary>
    public static async Task<object> OpenSelectionAsync(this SelectionDialog selectionDialog,SearchKinds searchKind, bool isMultiSelect = false)
    {
        var tcs = new TaskCompletionSource<object>(); // ให้ Task คืนค่า object

        selectionDialog.SearchKind = searchKind;
        selectionDialog.IsMultiSelect = isMultiSelect;

        if (isMultiSelect)
        {
            // The IEnumerable itself becomes the result, so callers cast the object back to a
            // sequence.
            selectionDialog.OnMultipleSelection =
                EventCallback.Factory.Create<IEnumerable>(selectionDialog, tcs.SetResult); // ส่งค่า IEnumerable
        }
        else
        {
            selectionDialog.OnSingleSelection =
                EventCallback.Factory.Create<object>(selectionDialog, selection => tcs.SetResult(selection)); // ส่งค่า object
        }

        selectionDialog.OpenSelection();
        return await tcs.Task; // คืนค่าเป็น object
    }

}
