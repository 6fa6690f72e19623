using Data;
using Data.CommonMethods;
using Data.DAO;
using Data.VO.Commons;
using Data.VO.Online;
using FDM;
using FDM.Commons;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using DevExpress.XtraReports.Web.Extensions;
using WebCommon.ReportBase;
using WebCommon.Services;
using WebCommon.Services.Components;
using WebCommon.Services.Page;
using WebControls.Services;
using WebControls.Services.Page;

namespace WebCommon;

/// <summary>The start of the web program: the services the pages inject, the database of the settings'
/// "Connection" (schema and messages brought up to date, a first user made in a database that has none),
/// each visitor's session and culture, then the components that <c>map</c> maps. Kestrel listens at the
/// settings' "Urls".</summary>
public static class Start
{
    public static async Task RunAsync(string[] args, Action<WebApplication> map)
    {
        var builder = WebApplication.CreateBuilder(args);
        // The web parts' static files (the framework's scripts among them), also when run from the build output.
        builder.WebHost.UseStaticWebAssets();
        AddServices(builder.Services);
        builder.Services.AddRazorComponents().AddInteractiveServerComponents();
        var app = builder.Build();
        UserSessionManager.RuntimePlatform = RuntimePlatforms.Web;
        var accessor = app.Services.GetRequiredService<IHttpContextAccessor>();
        UserSessionManager.SetHttpContextAccessor(accessor);
        OnlineUserSessionManager.SetHttpContextAccessor(accessor);
        await ConnectAsync(builder.Configuration);
        app.UseRequestLocalization(o => o.AddSupportedCultures(SupportedCultures.EN, SupportedCultures.AR)
            .AddSupportedUICultures(SupportedCultures.EN, SupportedCultures.AR).SetDefaultCulture(SupportedCultures.EN));
        app.UseSession();
        // A visitor without the session keys is signed in as the public user on a plain request, so the
        // session cookie exists before a page's circuit (whose response has started) writes to the session;
        // every request, a circuit's connection among them, carries the visitor's keys to the back end.
        app.Use(async (context, next) =>
        {
            var session = context.RequestServices.GetRequiredService<SessionService>();
            if (!session.HasValidSessionKeys) await session.LoginAsPublicUser();
            session.SendOnlineUserKeyToBackEnd();
            await next();
        });
        app.UseAntiforgery();
        app.MapStaticAssets();
        map(app);
        await app.RunAsync();
    }

    /// <summary>The services the pages inject (per circuit) and the HTTP context and session they read; each
    /// request, and each circuit (its connection's request), works on a database session of its own.</summary>
    public static IServiceCollection AddServices(IServiceCollection services)
    {
        var http = new HttpContextAccessor();
        RepositoryBase.SessionOfCaller = () => http.HttpContext is not { } context ? null
            : context.Features.Get<NHibernate.ISession>() ?? OpenSessionOf(context);
        return services.AddHttpContextAccessor().AddDistributedMemoryCache().AddSession().AddLocalization()
            .AddScoped<SessionService>().AddScoped<PageInfoService>().AddScoped<PermissionService>()
            .AddScoped<ControlsUIComponentsService>().AddScoped<CommonUIComponentsService>().AddScoped<LoadingService>()
            .AddScoped<ReportStorageWebExtension, CustomReportStorageWebExtension>().AddSingleton<WeatherForecastService>();
    }

    private static NHibernate.ISession OpenSessionOf(HttpContext context)
    {
        // The visitor's loads overlap (a page's, its tool strip's, its labels'): the session keeps its connection
        // until it is disposed, so none of them closes it under another.
        var session = SessionFactoryGenerator.SessionFactory?.WithOptions().ConnectionReleaseMode(NHibernate.ConnectionReleaseMode.OnClose).OpenSession();
        if (session == null) return null;
        context.Features.Set(session);
        context.Response.RegisterForDispose(session);
        return session;
    }

    /// <summary>Takes the outside services' addresses of the settings' "ServiceAddresses" (this machine's
    /// where none is given), connects the DAOs to the settings' database and updates its schema, messages and web menu
    /// (the entries the program builds that it lacks) and stores the Users page's form tab rows it lacks; a database with no administrator gets the settings'
    /// "FirstUser" (UserName, Password) as its administrator and management web user, saved the way the
    /// setup saves it, with the company, currency and settings rows the setup makes.</summary>
    public static async Task ConnectAsync(IConfiguration configuration)
    {
        foreach (var address in typeof(Business.Commons.ServiceAddresses).GetProperties())
            if (configuration.GetSection("ServiceAddresses")[address.Name] is { } value)
                address.SetValue(null, value);
        var connection = configuration.GetSection("Connection").Get<Connection>();
        await connection.SessionConnect();
        await new DataBaseFDM().UpdateDataBase(connection);
        await new FDM.Online.WebMenuFDM().UpdateWebMenu();
        // Stored here, so opening a user (whose page loads them) writes nothing beside the user the page holds.
        await new UserFDM().FormTabsLoad(new UserVO());
        var first = configuration.GetSection("FirstUser");
        if (await new UserDAO().GetUserAdmin() != null || first["UserName"] == null) return;
        var admin = await new UserFDM().GetNewUser();
        admin.UserName = first["UserName"];
        admin.Password = first["Password"];
        // Named after its user name: the pages that show a user (the follow-up's sender, the user tracker) read its name.
        admin.LocalName = admin.EnglishName = admin.UserName;
        admin.UserType = UserVO.UserTypes.Admin;
        admin.OnlineUser = new OnlineUserVO
        {
            UserName = admin.UserName, Password = admin.Password, Management = admin,
            UserKind = OnlineUserVO.OnlineUserKind.Management, EnableLogIn = CommonVO.ToggleOption.Enable
        };
        var setup = new SetupFDM();
        await setup.AdminPersist(admin);
        // What else the setup makes on a new database and no web page makes, in its plainest form: the company,
        // one currency that is both local and main (price 1), the real estate settings and the defaults the jobs read.
        await setup.CompanyPersist(new BranchVO { Code = "1", LocalName = "Company", EnglishName = "Company", Type = BranchVO.Types.Company });
        foreach (var type in new[] { Data.VO.Accounts.CurrencyVO.Types.Local, Data.VO.Accounts.CurrencyVO.Types.Main })
            await setup.CurrencyPersist(new Data.VO.Accounts.CurrencyVO { LocalName = type.ToString(), EnglishName = type.ToString(), Type = type, Price = 1, Fraction = 2 });
        await new FDM.Settings.SettingsFDM().PersistRealEstateSetting(new Data.VO.Settings.RealEstateSettingVO());
        await setup.DefaultsPersist();
    }
}
