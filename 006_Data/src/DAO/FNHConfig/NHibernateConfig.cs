/*
 * Builds an NHibernate session factory for SQL Server 2012 from a connection string. The factory
 * logs generated SQL, loads fluent mappings from the assembly that contains UserVO, and has
 * second-level and query caching switched on with SysCache2 as the cache provider.
 */
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using NHibernate;

namespace Data.DAO.FNHConfig
{
    public class NHibernateConfig
    {
        public static ISessionFactory CreateSessionFactory(string connectionString)
        {
            return Fluently.Configure()
                .Database(MsSqlConfiguration.MsSql2012
                    .ConnectionString(connectionString)
                    .ShowSql())
                .Mappings(m => m.FluentMappings.AddFromAssemblyOf<UserVO>())
                .ExposeConfiguration(cfg =>
                {
                    // Enable second-level caching
                    cfg.SetProperty("cache.use_second_level_cache", "true");
                    // The query cache depends on the second-level cache enabled on the line above,
                    // and a query still has to mark itself cacheable before its results are
                    // stored.
                    cfg.SetProperty("cache.use_query_cache", "true");

                    // Specify a cache provider (e.g., SysCache2)
                    cfg.SetProperty("cache.provider_class", "NHibernate.Cache.SysCache2.SysCacheProvider, NHibernate.Cache.SysCache2");
                })
                .BuildSessionFactory();
        }
    }
}
