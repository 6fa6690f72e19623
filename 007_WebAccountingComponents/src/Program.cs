/*
 * Entry point for the web app. It registers the assemblies whose components it serves, then hands
 * startup to Start.RunAsync. The callback maps the root App component with interactive server
 * rendering, those extra assemblies and anonymous access, then adds the default components.
 */
using WebCommon.Services.System;
using WebAccounting.Components;
using WebControls;
using WebCommon;
using WebCommon.Components;
using WebSettings.Components.Pages;

internal class Program
{
    private static async Task Main(string[] args)
    {
        // Must run before RunAsync, because the mapping below reads Assemblies to find pages in
        // every page assembly.
        ComponentAssemblyRegistry.Initialize(new[] { typeof(Program).Assembly, typeof(CompanySetting).Assembly,
            typeof(WebHR.Components.Pages._Imports).Assembly, typeof(WebMaintenance.Components.Pages._Imports).Assembly,
            typeof(WebRealEstate.Components.Pages.Home2).Assembly });
        await Start.RunAsync(args, app =>
        {
            app.MapRazorComponents<App>()
            .AddInteractiveServerRenderMode()
            .AddAdditionalAssemblies(ComponentAssemblyRegistry.Assemblies.ToArray())
            .AllowAnonymous();
            // This runs inside the callback after the mapping, so it acts on the configured app
            // rather than before startup.
            ComponentAssemblyRegistry.AddDefaultComponents();
        });
    }
}
