using AngleSharp.Dom;
using Bunit;
using Data;
using Data.Localization;
using Data.VO.Commons;
using Data.VO.HR;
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
using WebCommon.Controls;
using WebCommon.Services;
using WebHR.Components.Pages;
using static Tests.Business.BusinessSession;

namespace Tests.Web.HR;

/// <summary>The HR pages as the web program runs them: its services, a visitor's session in which a
/// manager of its own has signed in, the shared dialogs the layout hosts, the tests' database.</summary>
public class HRPagesTests : IDisposable
{
    readonly BunitContext ctx = new();
    readonly IRenderedComponent<CommonComponents> dialogs;

    public HRPagesTests()
    {
        NewUser().GetAwaiter().GetResult();
        var http = new DefaultHttpContext();
        http.Features.Set<ISessionFeature>(new SessionFeature
        {
            Session = new DistributedSession(new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions())), Unique("s"),
                TimeSpan.FromHours(1), TimeSpan.FromMinutes(1), () => true, NullLoggerFactory.Instance, true)
        });
        new HttpContextAccessor().HttpContext = http;
        Start.AddServices(ctx.Services).AddLogging();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        LogIn().GetAwaiter().GetResult();
        dialogs = ctx.Render<CommonComponents>();
    }

    public void Dispose() => ctx.Dispose();

    /// <summary>A manager with a web login, saved the way the setup saves the first user, logged in.</summary>
    async Task LogIn()
    {
        var user = await new UserFDM().GetNewUser();
        (user.UserName, user.Password, user.UserType) = (Unique("web"), Unique("pw"), UserVO.UserTypes.Admin);
        user.OnlineUser = new OnlineUserVO { UserName = user.UserName, Password = user.Password, Management = user, UserKind = OnlineUserVO.OnlineUserKind.Management, EnableLogIn = CommonVO.ToggleOption.Enable };
        await new SetupFDM().AdminPersist(user);
        var session = ctx.Services.GetRequiredService<SessionService>();
        await session.SetOnlineUserSessionAsync(await new OnlineUserFDM().LogIn(user.UserName, user.Password));
        session.SendOnlineUserKeyToBackEnd();
    }

    /// <summary>The editor of the form item captioned with the label.</summary>
    static IElement Field(IRenderedComponent<IComponent> page, string label) =>
        page.FindAll("label").First(l => l.TextContent.Trim() == label).ParentElement.QuerySelector("input, textarea");

    static void Click(IRenderedComponent<IComponent> page, string text) =>
        page.FindAll("button").First(b => b.TextContent.Trim() == text).Click();

    /// <summary>Picks the model in the selector captioned with the label, as the selection dialog hands it on.</summary>
    static Task Choose<T>(IRenderedComponent<IComponent> page, string label, T model) where T : AppBaseEntity, new() =>
        page.InvokeAsync(() => page.FindComponents<WebDxButtonSelect<T>>().First(s => s.Instance.LabelText == label).Instance.ModelChanged.InvokeAsync(model));

    static async Task<HRDictionaryVO> NewDepartment()
    {
        var department = new HRDictionaryVO { EntityKind = HRDictionaryVO.EntityKinds.Department, Code = Unique("D"), LocalName = Unique("Department "), EnglishName = Unique("Department ") };
        await new global::Data.DAO.HR.HRDictionaryDAO().PersistAsync(department);
        return department;
    }

    [Fact]
    public async Task Employee_without_a_name_is_refused_and_with_its_name_is_saved()
    {
        IRenderedComponent<IComponent> page = ctx.Render<PageEmployee>();
        page.WaitForAssertion(() => Assert.NotEmpty(Field(page, Resources.Code).GetAttribute("value")));
        var code = Unique("E");
        await Choose(page, Resources.Department, await NewDepartment());
        Field(page, Resources.Code).Change(code);
        Click(page, "Save");
        dialogs.WaitForAssertion(() => Assert.Contains("Error", dialogs.Markup));
        Assert.Empty(await new FDM.HR.EmployeeFDM().GetEmployeeListBy(code, null, EmployeeVO.EmployeeStatuses.All));

        Field(page, Resources.LocalName).Change("Employee " + code);
        Field(page, Resources.EnglishName).Change("Employee " + code);
        Click(page, "Save");
        dialogs.WaitForAssertion(() => Assert.Contains("Confirmation", dialogs.Markup));
        Assert.Equal("Employee " + code, (await new FDM.HR.EmployeeFDM().GetEmployeeListBy(code, null, EmployeeVO.EmployeeStatuses.All)).Single().EnglishName);
    }
}
