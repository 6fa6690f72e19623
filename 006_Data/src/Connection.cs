using Data.DAO;
using Data.VO.Store;

namespace Data
{
    /// <summary>
    /// The settings of one database connection (read from a program's appsettings.json "Connection"
    /// section or from config.xml) and the session factory built from them.
    /// </summary>
    [Serializable]
    public class Connection
    {
        public enum DataBaseKinds
        {
            SQLServer,
            PostgreSQL
        }

        /// <summary>The connection the program works on, set when a session connects.</summary>
        public static Connection CurrentConnection { get; set; }

        public string DBType { get; set; }
        public DataBaseKinds DataBaseKind { get; set; }
        public string Server { get; set; }
        public string DataBaseName { get; set; }
        public string DataBaseCode { get; set; }
        public string DataBaseFile { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public string UserName { get; set; }
        public bool IntegratedSecurity { get; set; }
        public string ConnectionString { get; set; }
        public string ConnectionStringWithoutDB { get; set; }
        public string Dialect { get; set; }
        public string Driver { get; set; }
        public bool IsAudited { get; set; }
        public bool IsReadOnly { get; set; }
        public bool UseSecondLevelCache { get; set; }
        public bool UseSlidingExpiration { get; set; }
        public string DefaultExpiration { get; set; }
        public int command_timeout { get; set; }
        public ItemPriceChangeVO.CronExprission CronExprission { get; set; } = ItemPriceChangeVO.CronExprission.Hourly;
        public string IPAddress { get; set; }
        public int MachinePort { get; set; } = 4370;

        /// <summary>
        /// The connection string as given, else built from server, database, user and password for
        /// the database kind.
        /// </summary>
        public string GetConnectionString()
        {
            if (!string.IsNullOrEmpty(ConnectionString))
                return ConnectionString;
            if (DataBaseKind == DataBaseKinds.PostgreSQL)
                return $"Host={Server};Database={DataBaseName};Username={User};Password={Password}";
            var withoutDb = string.IsNullOrEmpty(User)
                ? $"Data Source={Server}"
                : $"Data Source={Server};User ID={User};Password={Password}";
            if (IntegratedSecurity)
                withoutDb += ";Integrated Security=True";
            return withoutDb + $";Initial Catalog={DataBaseName}";
        }

        /// <summary>Makes this the current connection and builds its session factory.</summary>
        public void SessionConnect_Login()
        {
            // The DAOs' shared session belongs to the factory being replaced.
            RepositoryBase.SharedSessionDispose();
            CurrentConnection = this;
            SessionFactoryGenerator.Build(this);
        }

        /// <summary>Connects the shared session of the DAOs to this database.</summary>
        public Task SessionConnect()
        {
            if (CurrentConnection != this || SessionFactoryGenerator.SessionFactory == null)
                SessionConnect_Login();
            RepositoryBase.SessionClear();
            return Task.CompletedTask;
        }

        /// <summary>Creates or updates the tables of every mapped entity (NHibernate schema update).</summary>
        public static Task DataBaseUpdate(Connection connection)
        {
            return new NHibernate.Tool.hbm2ddl.SchemaUpdate(SessionFactoryGenerator.BuildConfiguration(connection))
                .ExecuteAsync(false, true);
        }
    }
}
