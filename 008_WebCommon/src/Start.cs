using Data;
using Data.CommonMethods;
using Data.DAO;
using Data.VO.Commons;
using Data.VO.Online;
using FDM;
using FDM.Commons;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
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
        AddServices(builder.Services);
        builder.Services.AddRazorComponents().AddInteractiveServerComponents();
        var app = builder.Build();
        var accessor = app.Services.GetRequiredService<IHttpContextAccessor>();
        UserSessionManager.SetHttpContextAccessor(accessor);
        OnlineUserSessionManager.SetHttpContextAccessor(accessor);
        await ConnectAsync(builder.Configuration);
        app.UseRequestLocalization(o => o.AddSupportedCultures(SupportedCultures.EN, SupportedCultures.AR)
            .AddSupportedUICultures(SupportedCultures.EN, SupportedCultures.AR).SetDefaultCulture(SupportedCultures.EN));
        app.UseStaticFiles();
        app.UseSession();
        // A visitor without the session keys is signed in as the public user on a plain request, so the
        // session cookie exists before a page's circuit (whose response has started) writes to the session.
        app.Use(async (context, next) =>
        {
            var session = context.RequestServices.GetRequiredService<SessionService>();
            if (!session.HasValidSessionKeys) await session.LoginAsPublicUser();
            await next();
        });
        app.UseAntiforgery();
        map(app);
        await app.RunAsync();
    }

    /// <summary>The services the pages inject (per circuit) and the HTTP context and session they read.</summary>
    public static IServiceCollection AddServices(IServiceCollection services) =>
        services.AddHttpContextAccessor().AddDistributedMemoryCache().AddSession().AddLocalization()
            .AddScoped<SessionService>().AddScoped<PageInfoService>().AddScoped<PermissionService>()
            .AddScoped<ControlsUIComponentsService>().AddScoped<CommonUIComponentsService>().AddScoped<LoadingService>()
            .AddSingleton<WeatherForecastService>();

    /// <summary>Connects the DAOs to the settings' database and updates its schema and messages; a database
    /// with no administrator gets the settings' "FirstUser" (UserName, Password) as its administrator and
    /// management web user, saved the way the setup saves it.</summary>
    public static async Task ConnectAsync(IConfiguration configuration)
    {
        var connection = configuration.GetSection("Connection").Get<Connection>();
        await connection.SessionConnect();
        await new DataBaseFDM().UpdateDataBase(connection);
        var first = configuration.GetSection("FirstUser");
        if (await new UserDAO().GetUserAdmin() != null || first["UserName"] == null) return;
        var admin = await new UserFDM().GetNewUser();
        admin.UserName = first["UserName"];
        admin.Password = first["Password"];
        admin.UserType = UserVO.UserTypes.Admin;
        admin.OnlineUser = new OnlineUserVO
        {
            UserName = admin.UserName, Password = admin.Password, Management = admin,
            UserKind = OnlineUserVO.OnlineUserKind.Management, EnableLogIn = CommonVO.ToggleOption.Enable
        };
        await new SetupFDM().AdminPersist(admin);
    }
}
