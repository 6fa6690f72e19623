using BrilliantAPI.Commons;
using Data;
using Data.CommonMethods;
using FastEndpoints;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddFastEndpoints().AddDistributedMemoryCache().AddSession().AddHttpContextAccessor();
var app = builder.Build();
UserSessionManager.RuntimePlatform = RuntimePlatforms.API;

// The database of appsettings.json "Connection" (overridable, e.g. Connection__DataBaseName):
// the DAOs' session, then the schema and message catalogue update.
var connection = app.Configuration.GetSection("Connection").Get<Connection>();
await connection.SessionConnect();
await new Business.Commons.DataBaseBE().UpdateDataBase(connection);

app.UseSession();
// Each request runs as the user its session logged in; the DAOs' shared session is cleared after it.
app.Use(async (context, next) =>
{
    var userSessionKey = context.Session.GetObject<Guid?>(APIHelperName.UserSessionKey);
    if (userSessionKey != null)
        UserSessionManager.SetUserSessionKey(userSessionKey.Value);
    try { await next(); }
    finally { Data.DAO.RepositoryBase.SessionClear(); }
});
app.UseDefaultExceptionHandler().UseFastEndpoints(c => c.Endpoints.RoutePrefix = "api");
app.Run();
