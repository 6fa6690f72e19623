using System.Net.Http.Json;
using System.Reflection;
using System.Text.Json;
using Data;
using Data.CommonMethods;
using Data.DAO;
using Data.DAO.Accounts;
using Data.DAO.Commons;
using Data.DAO.Settings;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Settings;
using Data.Validation;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;

namespace Tests.Api;

/// <summary>
/// The REST API's own host (Program.cs) on the test database (TEST_DATABASE), with one client that
/// logged in through User/Login as a super administrator, so the managers' permission checks pass.
/// </summary>
public class ApiHost : WebApplicationFactory<BrilliantAPI.Commons.APIHelperName>
{
    private static readonly Lazy<ApiHost> host = new(() =>
    {
        // The platform is set once a process, by the program: the host sets its own (API) and the
        // business tests of this process keep theirs when they set it first.
        var before = Platform.GetValue(null);
        Platform.SetValue(null, null);
        var started = new ApiHost();
        _ = started.Server;
        if (before != null)
            Platform.SetValue(null, before);
        return started;
    });
    private static readonly FieldInfo Platform = typeof(UserSessionManager).GetField("_currentPlatform", BindingFlags.NonPublic | BindingFlags.Static)!;
    private static readonly Lazy<HttpClient> client = new(() =>
    {
        var http = LogIn(host.Value.CreateClient(), UserVO.UserTypes.SuperAdmin);
        Setup().GetAwaiter().GetResult();
        return http;
    });

    /// <summary>A client whose session belongs to a logged-in super administrator.</summary>
    public static HttpClient Client => client.Value;

    /// <summary>A client of the same host that has not logged in.</summary>
    public static HttpClient Anonymous() => host.Value.CreateClient();

    protected override void ConfigureWebHost(IWebHostBuilder builder) =>
        builder.ConfigureAppConfiguration((_, config) => config.AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["Connection:DataBaseName"] = Environment.GetEnvironmentVariable("TEST_DATABASE") ?? "enterprise"
        }));

    /// <summary>
    /// What the settings pages save once for a company: the company itself (a branch of type
    /// Company), the customer and invoice settings, the default sale and purchase taxes and the
    /// local and main currencies.
    /// </summary>
    private static async Task Setup()
    {
        var dao = new RepositoryBase();
        if ((await new BranchDAO().GetCompanyName()).LocalName == null)
            await dao.PersistAsync(new BranchVO { Code = Unique("CO"), LocalName = "Company", EnglishName = "Company", Type = BranchVO.Types.Company });
        if (await new CustomerSupplierSettingDAO().GetCustomerSupplierSetting() == null)
            await dao.PersistAsync(new CustomerSupplierSettingVO());
        if (await new InvoiceSettingsDAO().GetInvoiceSettings() == null)
            await dao.PersistAsync(new InvoiceSettingsVO());
        foreach (var kind in new[] { TaxVO.TaxKinds.SaleTax, TaxVO.TaxKinds.PurchaseTax })
            if ((await new TaxDAO().GetDefaultTax(kind)).Id == Guid.Empty)
            {
                var account = new AccountVO { Code = Random.Shared.NextInt64(1_000_000_000, 2_000_000_000), LocalName = Unique("VAT "), EnglishName = Unique("VAT "), AccountLevel = 2 };
                await dao.PersistAsync(account);
                await dao.PersistAsync(new TaxVO { Code = Unique("T"), LocalName = kind.ToString(), EnglishName = kind.ToString(), TaxKind = kind, PercentageTax = 15, IsDefault = true, IsActive = true, AccountTax = account });
            }
        foreach (var type in new[] { CurrencyVO.Types.Local, CurrencyVO.Types.Main })
            if (await new CurrencyDAO().GetCurrencyBy(type) == null)
                await dao.PersistAsync(new CurrencyVO { Code = Unique("C"), LocalName = type.ToString(), EnglishName = type.ToString(), Type = type, Price = 1, Fraction = 2, Number = Random.Shared.Next(1_000_000, int.MaxValue) });
        RepositoryBase.SessionClear();
    }

    /// <summary>Saves a new user of the type and logs the client in as that user.</summary>
    public static HttpClient LogIn(HttpClient http, UserVO.UserTypes type)
    {
        var dao = new UserDAO();
        var user = dao.GetNewUser().GetAwaiter().GetResult();
        user.LocalName = user.EnglishName = user.UserName = Unique("api");
        user.PasswordEncrypt = DataEncryptor.EncryptString("secret");
        user.UserType = type;
        dao.PersistAsync(user).GetAwaiter().GetResult();
        RepositoryBase.SessionClear();
        var (status, body) = Post(http, "User/Login", new { user.UserName, Password = "secret" }).GetAwaiter().GetResult();
        Assert.True(status == 200, body.ToString());
        return http;
    }

    /// <summary>Saves the records through the DAOs' session that the host connected.</summary>
    public static async Task Persist(params object[] entities)
    {
        _ = Client;
        foreach (var entity in entities)
            await new RepositoryBase().PersistAsync(entity);
        RepositoryBase.SessionClear();
    }

    public static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N")[..10];

    /// <summary>Posts the body as JSON under /api and gives the status and the JSON answer.</summary>
    public static async Task<(int Status, JsonElement Body)> Post(HttpClient http, string route, object? body = null)
    {
        // The API answers as the API, whatever platform the other programs' tests of this process set.
        var before = Platform.GetValue(null);
        Platform.SetValue(null, RuntimePlatforms.API);
        try
        {
            var response = await http.PostAsJsonAsync("/api/" + route, body ?? new { });
            var text = await response.Content.ReadAsStringAsync();
            return ((int)response.StatusCode, text.Length == 0 ? default : JsonDocument.Parse(text).RootElement.Clone());
        }
        finally { Platform.SetValue(null, before); }
    }

    public static Task<(int Status, JsonElement Body)> Post(string route, object? body = null) => Post(Client, route, body);
}
