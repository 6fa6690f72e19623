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
using WebCommon.Services;
using static Tests.Business.BusinessSession;

namespace Tests.Web;

/// <summary>
/// What the web pages' tests share: the program's services in a bUnit context, a visitor's request with a
/// session of its own, a manager logged in on it, and the helpers that find and wait for what a page shows.
/// </summary>
public abstract class WebPageTests : IDisposable
{
    protected readonly BunitContext ctx = new();
    protected SessionService Session => ctx.Services.GetRequiredService<SessionService>();
    protected NavigationManager Navigation => ctx.Services.GetRequiredService<NavigationManager>();

    protected WebPageTests()
    {
        Start.AddServices(ctx.Services);
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        // The pages read the database between renders: a busy machine needs more than the 1 s default.
        BunitContext.DefaultWaitTimeout = TimeSpan.FromSeconds(10);
    }

    /// <summary>The visitors' requests: none ends, so the database session the program opens for each is closed
    /// when a test ends. A page load still running then would fall back to the shared session that the next test
    /// uses: the request is left without one, so that load opens another, which a later test's end closes.</summary>
    static readonly List<HttpContext> requests = new();

    public virtual void Dispose()
    {
        ctx.Dispose();
        foreach (var http in requests)
        {
            // A page load still running keeps the connection busy, and the session can't close it.
            try { http.Features.Get<NHibernate.ISession>()?.Dispose(); }
            catch (NHibernate.ADOException) { }
            finally { http.Features.Set<NHibernate.ISession>(null); }
        }
    }

    /// <summary>A visitor's request with a session of its own. Set synchronously (this is no async method), so
    /// it stays the calling test's.</summary>
    protected void NewRequest()
    {
        var http = new DefaultHttpContext();
        requests.Add(http);
        var cache = new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions()));
        http.Features.Set<ISessionFeature>(new SessionFeature { Session = new DistributedSession(cache, Unique("s"), TimeSpan.FromMinutes(20), TimeSpan.FromMinutes(1), () => true, NullLoggerFactory.Instance, true) });
        new HttpContextAccessor().HttpContext = http;
    }

    /// <summary>A visitor's first request: a session of its own, signed in as the public user.</summary>
    protected Task Visit()
    {
        NewRequest();
        return AsPublicUser();
        async Task AsPublicUser()
        {
            await NewUser();
            await Session.LoginAsPublicUser();
            Session.SendOnlineUserKeyToBackEnd();
        }
    }

    /// <summary>A manager logged in on a visitor's request of its own (set synchronously, so it stays the
    /// calling test's), then what the class does once it is signed in.</summary>
    protected Task<UserVO> SignIn()
    {
        NewRequest();
        return LoggedIn();
        async Task<UserVO> LoggedIn()
        {
            await NewUser();
            var manager = await LogIn();
            await SignedIn();
            return manager;
        }
    }

    /// <summary>What the class does once its manager is signed in (the shared dialogs, rendered): nothing here.</summary>
    protected virtual Task SignedIn() => Task.CompletedTask;

    /// <summary>A manager with a web login, saved the way the setup saves the first user.</summary>
    protected static async Task<UserVO> NewManager(UserVO.UserTypes type = UserVO.UserTypes.Admin)
    {
        var user = await new UserFDM().GetNewUser();
        (user.UserName, user.Password, user.LocalName, user.UserType) = (Unique("web"), Unique("pw"), Unique("Manager "), type);
        user.OnlineUser = new OnlineUserVO { UserName = user.UserName, Password = user.Password, Management = user, UserKind = OnlineUserVO.OnlineUserKind.Management, EnableLogIn = CommonVO.ToggleOption.Enable };
        await new SetupFDM().AdminPersist(user);
        return user;
    }

    /// <summary>A new manager logged in on the visitor's session, as the login page does it.</summary>
    protected async Task<UserVO> LogIn(UserVO.UserTypes type = UserVO.UserTypes.Admin)
    {
        var manager = await NewManager(type);
        await Session.SetOnlineUserSessionAsync(await new OnlineUserFDM().LogIn(manager.UserName, manager.Password));
        Session.SendOnlineUserKeyToBackEnd();
        return manager;
    }

    /// <summary>The shared dialogs the layout hosts, where the pages show their messages.</summary>
    protected IRenderedComponent<CommonComponents> Dialogs() => ctx.Render<CommonComponents>();

    /// <summary>The editor of the form item captioned with the label.</summary>
    protected static IElement Field<T>(IRenderedComponent<T> cut, string label) where T : IComponent =>
        cut.FindAll("label").First(l => l.TextContent.Trim() == label).ParentElement!.QuerySelector("input,textarea,select")!;

    /// <summary>The text the page shows (not its inputs' values).</summary>
    protected static string Text<T>(IRenderedComponent<T> page) where T : IComponent => string.Concat(page.Nodes.Select(n => n.TextContent));

    /// <summary>Renders the page until it shows what the check expects. A page's parts load at the same time
    /// through the one database session the DAOs share, and a load that meets another's fails and leaves its
    /// part empty (a limit the README names), so the page is opened again, three times at most.</summary>
    protected IRenderedComponent<T> Open<T>(Action<IRenderedComponent<T>> loaded, Action<ComponentParameterCollectionBuilder<T>> parameters = null) where T : IComponent
    {
        for (var attempt = 1; ; attempt++)
        {
            var cut = ctx.Render(parameters ?? (_ => { }));
            try { cut.WaitForAssertion(() => loaded(cut), TimeSpan.FromSeconds(5)); return cut; }
            catch (Exception) when (attempt < 3) { }
        }
    }
}
