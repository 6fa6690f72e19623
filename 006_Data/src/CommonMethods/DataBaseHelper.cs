/*
 * Tests a SQL Server connection string by opening and closing one connection; any failure comes
 * out as the exception Open throws.
 */
using System.Data.Common;
using System.Data.SqlClient;

namespace Data.CommonMethods
{
    public class DataBaseHelper
    {
        public void ConnectSQLServer(string connectionString)
        {
            DbConnection connection = new SqlConnection(connectionString);
            connection.Open();
            connection.Close();
        }
    }
}
