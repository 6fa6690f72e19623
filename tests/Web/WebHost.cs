using System.Reflection;
using Data.CommonMethods;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using static Tests.Business.BusinessSession;

namespace Tests.Web;

/// <summary>
/// The web program as it starts (Program.Main, Start.RunAsync) on the test database (TEST_DATABASE), served in
/// memory. It starts on a database that has an administrator (so its first start makes nothing) and with no
/// platform set, so the platform is the one its start sets (set once a process).
/// </summary>
public class WebHost : WebApplicationFactory<WebAccounting.Components._Imports>
{
    private static readonly Lazy<WebHost> host = new(() =>
    {
        NewUser().GetAwaiter().GetResult();
        typeof(UserSessionManager).GetField("_currentPlatform", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, null);
        var started = new WebHost();
        // The program is the entry assembly while it starts: the web menu it updates follows the program's name.
        var entry = Assembly.GetEntryAssembly();
        Assembly.SetEntryAssembly(typeof(WebAccounting.Components._Imports).Assembly);
        try { _ = started.Server; }
        finally { Assembly.SetEntryAssembly(entry); }
        return started;
    });

    /// <summary>A client of the started program that does not follow redirects.</summary>
    public static HttpClient Client() => host.Value.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

    protected override void ConfigureWebHost(IWebHostBuilder builder) =>
        builder.ConfigureAppConfiguration((_, config) => config.AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["Connection:DataBaseName"] = Environment.GetEnvironmentVariable("TEST_DATABASE") ?? "enterprise"
        }));
}
