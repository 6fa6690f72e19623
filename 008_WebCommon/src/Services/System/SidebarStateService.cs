using System;

namespace WebCommon.Services.System;

/// <summary>
/// Provides global state for the application sidebar container and notifies subscribed components when its visibility changes.
/// </summary>
public sealed class SidebarStateService
{
    /// <summary>
    /// Occurs when the sidebar container open state changes.
    /// </summary>
    public event Action<bool>? Changed;

    /// <summary>
    /// Gets a value indicating whether the sidebar container is currently open.
    /// </summary>
    public bool IsOpen { get; private set; }

    /// <summary>
    /// Sets the open state of the sidebar container.
    /// </summary>
    /// <param name="isOpen">True to open the sidebar container; otherwise, false to close it.</param>
    public void SetOpen(bool isOpen)
    {
        // Setting the same state again is a no-op, so subscribers are notified only on a real
        // open/closed transition.
        if (IsOpen == isOpen)
        {
            return;
        }

        IsOpen = isOpen;
        // The event receives the new state, so handlers need not read IsOpen back.
        Changed?.Invoke(IsOpen);
    }

    /// <summary>
    /// Toggles the current open state of the sidebar container.
    /// </summary>
    public void Toggle()
        => SetOpen(!IsOpen);
}
