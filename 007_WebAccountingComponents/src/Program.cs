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
        // both assemblies.
        ComponentAssemblyRegistry.Initialize(new[] { typeof(Program).Assembly, typeof(CompanySetting).Assembly });
        await Start.RunAsync(args, app =>
        {
            // AllowAnonymous drops endpoint authorization for every page mapped here.
            app.MapRazorComponents<App>()
            .AddInteractiveServerRenderMode()
            .AddAdditionalAssemblies(ComponentAssemblyRegistry.Assemblies.ToArray())
            .AllowAnonymous();
            ComponentAssemblyRegistry.AddDefaultComponents();
        });
    }
}
