using BrilliantAPI.Commons;
using Data;
using Data.CommonMethods;
using FastEndpoints;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddFastEndpoints().AddDistributedMemoryCache().AddSession().AddHttpContextAccessor();
var app = builder.Build();

// The database of appsettings.json "Connection" (Connection__DataBaseName etc. override it): schema, then the DAOs' session.
var connection = app.Configuration.GetSection("Connection").Get<Connection>();
await Connection.DataBaseUpdate(connection);
await connection.SessionConnect();

app.UseSession();
app.Use((context, next) =>
{
    var userSessionKey = context.Session.GetObject<Guid?>(APIHelperName.UserSessionKey);
    if (userSessionKey != null)
        UserSessionManager.SetUserSessionKey(userSessionKey.Value);
    return next();
});
app.UseDefaultExceptionHandler().UseFastEndpoints(c => c.Endpoints.RoutePrefix = "api");
app.Run();
