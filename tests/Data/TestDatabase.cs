using Data;

// The DAOs share one static session, which must not be used by two tests at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests.Data;

/// <summary>
/// The PostgreSQL database that .ci/postgres.sh starts, connected once for all tests the way the
/// programs connect: schema update from the mappings, then the DAOs' session.
/// </summary>
public static class TestDatabase
{
    private static readonly Lazy<Connection> connection = new(() =>
    {
        var c = new Connection
        {
            DataBaseKind = Connection.DataBaseKinds.PostgreSQL,
            Server = "127.0.0.1",
            DataBaseName = Environment.GetEnvironmentVariable("TEST_DATABASE") ?? "enterprise",
            User = "enterprise",
            Password = "enterprise",
            Dialect = "NHibernate.Dialect.PostgreSQL83Dialect",
            Driver = "NHibernate.Driver.NpgsqlDriver"
        };
        Connection.DataBaseUpdate(c).GetAwaiter().GetResult();
        c.SessionConnect().GetAwaiter().GetResult();
        return c;
    });

    public static Connection Connect() => connection.Value;
}
