/*
 * Backs up a SQL Server database to a .bak file in a chosen folder, creating the folder when it
 * does not exist, and returns a confirmation message.
 */
using Data;
using Microsoft.Data.SqlClient;
using System;
using System.IO;

namespace Business.Commons.SQLMaintenance
{
    public class SQLHelper
    {
        public string SQLDatabaseBackUp(Connection _connection, string selectedPath, string dataBaseName)
        {

            // A null, empty or whitespace path throws before any folder or connection is touched.
            if (String.IsNullOrWhiteSpace(selectedPath))
            {
                throw new Exception("Please selected The Path ");
            }

            if (!Directory.Exists(selectedPath))
            {
                Directory.CreateDirectory(selectedPath);
            }
            // TrustServerCertificate=True is appended to the connection string so the server's
            // certificate is accepted without validation.
            using (SqlConnection myConn = new SqlConnection(_connection.ConnectionString + ";TrustServerCertificate=True;"))
            {
                // The database name and the disk path are both sent as parameters. The path is
                // resolved on the SQL Server machine, and the file is named from dataBaseName:
                // folder "D:\bk" with "Shop" gives "D:\bk\Shop.bak".
                string query = "BACKUP DATABASE @dataBaseName TO DISK=@backupPath";
                using (SqlCommand myCommand = new SqlCommand(query, myConn))
                {
                    myCommand.Parameters.AddWithValue("@dataBaseName", _connection.DataBaseName);
                    myCommand.Parameters.AddWithValue("@backupPath", selectedPath + "\\" + dataBaseName + ".bak");
                    myConn.Open();
                    myCommand.ExecuteNonQuery();

                }
            }

            return "Data base " + dataBaseName + " has been backup to " + selectedPath;

        }
    }
    }
