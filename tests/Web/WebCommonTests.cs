using AngleSharp.Dom;
using Bunit;
using Data;
using Data.VO.Commons;
using Data.VO.Online;
using FDM;
using FDM.Commons;
using FDM.Online;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Session;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using WebCommon;
using WebCommon.Components.Layout;
using WebCommon.Components.Pages;
using WebCommon.Services;
using static Tests.Business.BusinessSession;

namespace Tests.Web;

/// <summary>
/// The web part's jobs through its pages and services as the start joins them: the program's
/// services, a visitor's request with its own session and the keys it carries, the test database.
/// </summary>
public class WebCommonTests : IDisposable
{
    readonly BunitContext ctx = new();
    SessionService Session => ctx.Services.GetRequiredService<SessionService>();
    NavigationManager Navigation => ctx.Services.GetRequiredService<NavigationManager>();

    public WebCommonTests()
    {
        Start.AddServices(ctx.Services);
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
    }

    public void Dispose() => ctx.Dispose();

    /// <summary>A visitor's first request: a session of its own, signed in as the public user. The request is
    /// set synchronously, so it stays the calling test's.</summary>
    Task Visit()
    {
        var http = new DefaultHttpContext();
        var cache = new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions()));
        http.Features.Set<ISessionFeature>(new SessionFeature { Session = new DistributedSession(cache, Unique("s"), TimeSpan.FromMinutes(20), TimeSpan.FromMinutes(1), () => true, NullLoggerFactory.Instance, true) });
        new HttpContextAccessor().HttpContext = http;
        return SignIn();
        async Task SignIn()
        {
            await NewUser();
            await Session.LoginAsPublicUser();
            Session.SendOnlineUserKeyToBackEnd();
        }
    }

    /// <summary>A manager with a web login, saved the way the setup saves the first user.</summary>
    static async Task<(string UserName, string Password)> NewManager()
    {
        var user = await new UserFDM().GetNewUser();
        (user.UserName, user.Password, user.LocalName, user.UserType) = (Unique("web"), Unique("pw"), Unique("Manager "), UserVO.UserTypes.Admin);
        user.OnlineUser = new OnlineUserVO { UserName = user.UserName, Password = user.Password, Management = user, UserKind = OnlineUserVO.OnlineUserKind.Management, EnableLogIn = CommonVO.ToggleOption.Enable };
        await new SetupFDM().AdminPersist(user);
        return (user.UserName, user.Password);
    }

    /// <summary>The shared dialogs the layout hosts, where the pages show their messages.</summary>
    IRenderedComponent<CommonComponents> Dialogs() => ctx.Render<CommonComponents>();

    static void Type(IRenderedComponent<IComponent> cut, string selector, string value) => cut.Find(selector).Change(value);

    [Fact]
    public async Task Log_in_shows_the_message_for_a_wrong_password_lands_on_the_dashboard_and_log_out_returns_to_the_public_user()
    {
        await Visit();
        var (name, password) = await NewManager();
        var dialogs = Dialogs();
        var login = ctx.Render<PageLogIn>();

        login.Find("input[type=text]").Change(name);
        login.Find("input[type=password]").Change("wrong");
        login.Find("button[type=submit]").Click();
        login.WaitForAssertion(() => Assert.Contains("An error occurred during login. Please try again.", login.Markup));
        Assert.True(Session.IsPublicUser);

        login.Find("input[type=password]").Change(password);
        login.Find("button[type=submit]").Click();
        login.WaitForAssertion(() => Assert.EndsWith("/Dashboard", Navigation.Uri));
        Assert.True(Session.IsManagement);

        ctx.Render<PageLogOut>();
        await Task.Delay(1000);
        Assert.True(Session.IsPublicUser);
    }
}
