/*
 * Holds one process-wide SQL Server connection in static fields, which SqlReader, SqlWriter and
 * SqlModifier use through sqlConn. Each ConnectDB overload builds or takes a connection string,
 * opens a new connection and sets connected. When opening fails, it returns false instead of
 * throwing. DisconnectDB closes and disposes the connection only while connected is set.
 */
using System.Data.SqlClient;

namespace Spider.SqlWorker
{
    public class SqlConn
    {
        static bool _dbConnected;
        static SqlConnection _sqlCon;
        static string _conStr;


        public static bool connected
        {
            get
            {
                return _dbConnected;
            }
        }

        public static SqlConnection sqlConn
        {
            get
            {
                return _sqlCon;
            }
        }

        public static bool ConnectDB(string server, string db, string user, string pwd)
        {
            SqlConnectionStringBuilder conBuilder = new SqlConnectionStringBuilder();
            // Null parts become empty strings, since SqlConnectionStringBuilder rejects null for
            // these properties.
            conBuilder.UserID = user ?? "";
            conBuilder.Password = pwd ?? "";
            conBuilder.InitialCatalog = db ?? "";
            conBuilder.DataSource = server ?? "";
            _conStr = conBuilder.ConnectionString;

            try
            {
                _sqlCon = new SqlConnection(_conStr);
                _sqlCon.Open();
                _dbConnected = true;

                return true;
            }
            catch
            {
                // _sqlCon still holds the unopened connection, so sqlConn is not null even though
                // connected is false.
                _dbConnected = false;

                return false;
            }
        }

        /// <summary>
        /// Same as the four-string overload, with the parts taken from dbInfo; a null dbInfo throws
        /// before the try.
        /// </summary>
        public static bool ConnectDB(DBInformation dbInfo)
        {
            SqlConnectionStringBuilder conBuilder = new SqlConnectionStringBuilder();
            conBuilder.UserID = dbInfo.userName ?? "";
            conBuilder.Password = dbInfo.passWord ?? "";
            conBuilder.InitialCatalog = dbInfo.dbName ?? "";
            conBuilder.DataSource = dbInfo.serverName ?? "";
            _conStr = conBuilder.ConnectionString;
            
            try
            {
                _sqlCon = new SqlConnection(_conStr);
                _sqlCon.Open();
                _dbConnected = true;

                return true;
            }
            catch
            {
                _dbConnected = false;

                return false;
            }
        }

        /// <summary>
        /// Uses the connection string as given; a malformed one makes the constructor throw inside
        /// the try, which gives false.
        /// </summary>
        public static bool ConnectDB(string conStr)
        {
            _conStr = conStr;
            
            try
            {
                _sqlCon = new SqlConnection(_conStr);
                _sqlCon.Open();
                _dbConnected = true;

                return true;
            }
            catch
            {
                _dbConnected = false;

                return false;
            }
        }

        public static void DisconnectDB()
        {
            if (_dbConnected)
            {
                _sqlCon.Close();
                _sqlCon.Dispose();

                _dbConnected = false;
            }
        }
    }
}
