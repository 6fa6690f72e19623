/*
 * Hooks into Blazor's NavigationLock to vet in-app navigations before they happen and to have the
 * browser confirm leaving for an external site. OnBeforeNavigation runs three checks in order:
 * whether the user counts as signed in, whether the user agrees to drop unsaved changes, and
 * whether a path containing /admin is allowed. The first check that fails cancels the navigation,
 * and the first and third checks also redirect.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;

namespace WebRealEstate.Services
{
    public class NavigationInterceptor : ComponentBase
    {
        [Inject] private NavigationManager Navigation { get; set; }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            builder.OpenComponent<NavigationLock>(0);
            builder.AddAttribute(1, "OnBeforeInternalNavigation",
                EventCallback.Factory.Create<LocationChangingContext>(this, OnBeforeNavigation));
            builder.AddAttribute(2, "ConfirmExternalNavigation", true);
            builder.CloseComponent();
        }

        /// <summary>
        /// Calling PreventNavigation before NavigateTo cancels the original target so only the
        /// redirect proceeds. The admin test matches the text anywhere in the target, so both
        /// "/admin/users" and "/reports/admin-log" are checked.
        /// </summary>
        private async Task OnBeforeNavigation(LocationChangingContext context)
        {
            // Check authentication before allowing navigation
            if (!IsUserAuthenticated())
            {
                context.PreventNavigation();
                Navigation.NavigateTo("/login");
                return;
            }

            // Check if user has unsaved changes
            if (HasUnsavedChanges())
            {
                bool shouldContinue = await ShowConfirmationDialog("You have unsaved changes. Continue?");
                if (!shouldContinue)
                {
                    context.PreventNavigation();
                    return;
                }
            }

            // Custom navigation logic
            if (context.TargetLocation.Contains("/admin") && !IsAdmin())
            {
                context.PreventNavigation();
                Navigation.NavigateTo("/unauthorized");
            }
        }

        private bool IsUserAuthenticated()
        {
            return true; // Simplified
        }

        private bool HasUnsavedChanges()
        {
            // Check if form has unsaved changes
            return false;
        }

        private bool IsAdmin()
        {
            // Check user role
            return true; // Simplified
        }

        private async Task<bool> ShowConfirmationDialog(string message)
        {
            return await Task.FromResult(true);
        }
    }
}
