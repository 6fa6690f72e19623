using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;

namespace WebCommon.Components.Helpers
{
    /// <summary>
    /// Provides extension methods that wrap event callbacks with exception handling
    /// to catch and log EventCallback<T> parameter mismatches.
    /// 
    /// This is the PROPER Blazor solution for catching EventCallback parameter errors
    /// like: InvalidOperationException: EventCallback<MouseEventArgs> != EventCallback<EventArgs>
    /// </summary>
    public static class EventCallbackSafetyExtensions
    {
        /// <summary>
        /// Safely invoke a mouse event callback with proper error handling.
        /// Catches and logs InvalidOperationException that results from parameter type mismatch.
        /// </summary>
        /// <param name="e">The mouse event arguments from the event</param>
        /// <param name="handler">The actual event handler to invoke</param>
        /// <param name="handlerName">Name of handler for error reporting</param>
        /// <returns>A task that completes when the handler is invoked</returns>
        public static async Task SafeClickAsync(MouseEventArgs e, Func<MouseEventArgs, Task> handler, 
            string handlerName = "ClickHandler")
        {
            try
            {
                // Only parameter mismatch errors are logged here; every other exception passes
                // through unchanged.
                await handler(e);
            }
            catch (InvalidOperationException ex) when (ex.Message.Contains("EventCallback") && ex.Message.Contains("!="))
            {
                LogParameterMismatch(handlerName, ex);
                // Logging never swallows the error; the caller still receives the original
                // exception with its stack trace.
                throw; // Re-throw so it shows in debugger
            }
        }

        /// <summary>
        /// Safely invoke a change event callback with proper error handling.
        /// Catches and logs InvalidOperationException that results from parameter type mismatch.
        /// </summary>
        /// <param name="e">The change event arguments from the event</param>
        /// <param name="handler">The actual event handler to invoke</param>
        /// <param name="handlerName">Name of handler for error reporting</param>
        /// <returns>A task that completes when the handler is invoked</returns>
        public static async Task SafeChangeAsync(ChangeEventArgs e, Func<ChangeEventArgs, Task> handler, 
            string handlerName = "ChangeHandler")
        {
            try
            {
                // Same handling as SafeClickAsync, for change events.
                await handler(e);
            }
            catch (InvalidOperationException ex) when (ex.Message.Contains("EventCallback") && ex.Message.Contains("!="))
            {
                LogParameterMismatch(handlerName, ex);
                throw; // Re-throw so it shows in debugger
            }
        }

        /// <summary>
        /// Safely invoke a generic event callback with proper error handling.
        /// Catches and logs InvalidOperationException that results from parameter type mismatch.
        /// </summary>
        /// <param name="handler">The actual event handler to invoke</param>
        /// <param name="handlerName">Name of handler for error reporting</param>
        /// <returns>A task that completes when the handler is invoked</returns>
        public static async Task SafeInvokeAsync(Func<Task> handler, string handlerName = "EventHandler")
        {
            try
            {
                // Same handling for handlers that take no event arguments.
                await handler();
            }
            catch (InvalidOperationException ex) when (ex.Message.Contains("EventCallback") && ex.Message.Contains("!="))
            {
                LogParameterMismatch(handlerName, ex);
                throw; // Re-throw so it shows in debugger
            }
        }

        /// <summary>
        /// Log a parameter mismatch with helpful information.
        /// </summary>
        private static void LogParameterMismatch(string handlerName, Exception ex)
        {
            // Try to log if logger is available, but DON'T swallow the exception
            // The throw happens in the catch block after this method returns
            _logger?.LogError(ex, 
                "🚨 EVENT PARAMETER MISMATCH in {HandlerName}. Check event handler signature. " +
                "Example: @onclick=\"@((e) => HandlerAsync(e))\" or @onclick=\"@(_ => HandlerAsync())\"",
                handlerName);
        }

        // Static logger fallback - can be set via SetLogger() if needed
        private static Microsoft.Extensions.Logging.ILogger? _logger;

        /// <summary>
        /// Optionally configure a logger for EventCallback safety wrapper
        /// </summary>
        public static void SetLogger(Microsoft.Extensions.Logging.ILogger logger)
        {
            // The logger is a single static shared by every caller in the process; a later call
            // replaces the earlier one.
            _logger = logger;
        }
    }
}
