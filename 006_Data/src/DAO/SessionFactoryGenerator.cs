using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using FluentNHibernate.Conventions;
using FluentNHibernate.Conventions.AcceptanceCriteria;
using FluentNHibernate.Conventions.Inspections;
using FluentNHibernate.Conventions.Instances;
using NHibernate;
using NHibernate.Cfg;

namespace Data.DAO
{
    /// <summary>Builds the NHibernate session factory from a connection's settings and the Fluent maps of Data.</summary>
    public static class SessionFactoryGenerator
    {
        public static ISessionFactory SessionFactory { get; private set; }

        public static Configuration BuildConfiguration(Connection connection)
        {
            var database = new DatabaseConfiguration()
                .Dialect(connection.Dialect)
                .Driver(connection.Driver)
                .ConnectionString(connection.GetConnectionString());
            if (connection.command_timeout > 0)
                database.Raw(NHibernate.Cfg.Environment.CommandTimeout, connection.command_timeout.ToString());
            var configuration = Fluently.Configure()
                .Database(database)
                .Mappings(m => m.FluentMappings.AddFromAssemblyOf<UserVO>().Conventions.Add<EnumAsIntegerConvention>())
                // Table and column names such as Order or User are quoted where the database reserves them.
                .ExposeConfiguration(cfg => cfg.SetProperty(NHibernate.Cfg.Environment.Hbm2ddlKeyWords, "auto-quote")
                    // A session's callers may overlap (a web circuit's pages): it runs one command at a time.
                    .SetProperty(NHibernate.Cfg.Environment.BatchStrategy, typeof(OneCommandAtATimeBatcherFactory).AssemblyQualifiedName))
                .BuildConfiguration();
            ShareKeyColumnsWithParentCollections(configuration);
            // The listener keeps the id of the last saved invoice, order, voucher... for the business classes.
            configuration.SetInterceptor(new Commons.NHListener.AuditableListener());
            return configuration;
        }

        /// <summary>
        /// A child whose parent's list writes the key column (not inverse, key not null) leaves that
        /// column to the list: its own reference on the same column is read-only, so the column is
        /// written once.
        /// </summary>
        private static void ShareKeyColumnsWithParentCollections(Configuration configuration)
        {
            configuration.BuildMappings();
            foreach (var collection in configuration.CollectionMappings)
            {
                if (collection.IsInverse || collection.Key.IsNullable || collection.Element is not NHibernate.Mapping.OneToMany oneToMany)
                    continue;
                var keyColumns = collection.Key.ColumnIterator.Select(c => c.Text).ToList();
                foreach (var property in oneToMany.AssociatedClass.PropertyClosureIterator)
                {
                    if (property.Value is NHibernate.Mapping.ManyToOne && property.ColumnIterator.Select(c => c.Text).SequenceEqual(keyColumns))
                    {
                        property.IsInsertable = false;
                        property.IsUpdateable = false;
                    }
                }
            }
        }

        public static ISessionFactory Build(Connection connection)
        {
            SessionFactory?.Dispose();
            return SessionFactory = BuildConfiguration(connection).BuildSessionFactory();
        }

        /// <summary>Enums are stored as their integer value, as the queries compare them with numbers.</summary>
        private sealed class EnumAsIntegerConvention : IPropertyConvention, IPropertyConventionAcceptance
        {
            public void Accept(IAcceptanceCriteria<IPropertyInspector> criteria)
                => criteria.Expect(x => (Nullable.GetUnderlyingType(x.Property.PropertyType) ?? x.Property.PropertyType).IsEnum);

            public void Apply(IPropertyInstance instance) => instance.CustomType(instance.Property.PropertyType);
        }

        private sealed class DatabaseConfiguration : PersistenceConfiguration<DatabaseConfiguration>
        {
        }
    }
}
