/*
 * Builds SQL Server connection settings, runs database updates and checks connectivity.
 * CreateConnection accepts only the SQLServer kind and throws NotSupportedException otherwise.
 * SetSQLServerConnection fills a Connection through SetConnection, composes its connection strings
 * and passes the full string to DataBaseHelper.ConnectSQLServer. ReinitializeDatabaseSession logs
 * in before awaiting the session connect, and UpdateDataBase refreshes messages only after the
 * database update finishes.
 */
using Data;
using Data.VO.Commons;
using System;
using System.Threading.Tasks;
using static Data.Connection;

namespace Business.Commons
{
    /// <summary>
    /// This is business logic class for DataBase entity.
    /// The class creates, checks and updates database connections.
    /// </summary>
    public class DataBaseBE
    {
        private Connection SetSQLServerConnection(string server, string dbName, string user, string password, bool IsAudited)
        {
            // SetConnection stores the SQL Server 2005 dialect and SqlClient driver names on the
            // Connection.
            Connection connection = SetConnection(server, dbName, user, password,IsAudited,DataBaseKinds.SQLServer
                  , "NHibernate.Dialect.MsSql2005Dialect"
                  , "NHibernate.Driver.SqlClientDriver");

            // A null User throws here. Example: server srv, user sa, password x gives Data
            // Source=srv;User ID=sa;Password=x, while an empty user gives just Data Source=srv.
            if (connection.User.Length == 0)
            {
                connection.ConnectionStringWithoutDB = String.Format("Data Source={0}", connection.Server);
            }
            else
            {
                connection.ConnectionStringWithoutDB = String.Format("Data Source={0};User ID={1};Password={2}"
                      , connection.Server
                      , connection.User
                      , connection.Password);
            }
            // Integrated Security is appended after any credentials and the catalog comes last, so
            // ConnectionStringWithoutDB holds the same text minus the catalog. Example: Data
            // Source=srv;Integrated Security=True;Initial Catalog=Shop.
            if (connection.IntegratedSecurity)
            {
                connection.ConnectionStringWithoutDB += ";Integrated Security=True";
            }
            connection.ConnectionString = connection.ConnectionStringWithoutDB + String.Format(";Initial Catalog={0}", connection.DataBaseName);
            Data.CommonMethods.DataBaseHelper dataBaseHelper = new Data.CommonMethods.DataBaseHelper();
            // The helper gets the full string including the catalog; its result is not kept, and
            // the Connection is returned once the call comes back.
            dataBaseHelper.ConnectSQLServer(connection.ConnectionString);
            return connection;
        }

        private Connection SetConnection(string server, string dbName, string user, string password, bool IsAudited 
              , DataBaseKinds dataBaseKind, string dialect, string driver)
        {
            Connection connection = new Connection();
            connection.IsAudited = IsAudited;
            connection.Server = server;
            connection.DataBaseName = dbName;
            connection.User = user;
            connection.Password = password;
            connection.DataBaseKind = dataBaseKind;
            connection.Dialect = "NHibernate.Dialect.MsSql2005Dialect";
            connection.Driver = "NHibernate.Driver.SqlClientDriver";
            return connection;
        }

        public Connection CreateConnection(DataBaseVO dataBase)
        {
            return CreateConnection(dataBase.Server, dataBase.DataBaseName, dataBase.User, dataBase.Password,dataBase.IsAudited, dataBase.DataBaseKind);
        }
        public Connection CreateConnection(string server, string dbName, string user, string password,bool IsAudited, DataBaseKinds dataBaseKind)
        {
            Connection connection = null;
            if (dataBaseKind == DataBaseKinds.SQLServer)
            {
                connection = SetSQLServerConnection(server, dbName, user, password, IsAudited);
            }
            else
            {
                throw new NotSupportedException($"Database kind {dataBaseKind} is not supported.");
            }

            if (connection == null)
            {
                throw new InvalidOperationException("Failed to create database connection.");
            }

            return connection;
        }

        public async Task ReinitializeDatabaseSession(Connection connection)
        {
            // Login runs synchronously and finishes before the session connect is awaited.
            connection.SessionConnect_Login();
            await connection.SessionConnect();
        }
        public async Task<string> UpdateDataBase(Connection connection)
        {
            // Messages are refreshed only after the update completes; if DataBaseUpdate throws,
            // the refresh and the success text are skipped.
            await Data.Connection.DataBaseUpdate(connection);
            MessageBE messageBE = new MessageBE();
            await messageBE.UpdateMessages();
            return $"Database {connection.DataBaseName} on server {connection.Server} updated successfully.";
        }

        public string CheckDataBaseConnection(DataBaseVO dataBase)
        {
            // Success means CreateConnection returned without throwing. A blank or whitespace
            // Server is shown as (local) in the message.
            var connection = new DataBaseBE().CreateConnection(dataBase);
            if (connection != null)
            {
                string serverDisplay = string.IsNullOrWhiteSpace(dataBase.Server) ? "(local)" : dataBase.Server;
                return $"Successfully connected to database '{dataBase.DataBaseName}' on server '{serverDisplay}'.";
            }
            else
            {
                throw new InvalidOperationException($"Failed to connect to database '{dataBase.DataBaseName}'.");
            }
        }
    }
}
