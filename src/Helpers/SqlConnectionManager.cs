using System;
using System.Data.SqlClient;

namespace HighriseAPI.Helpers
{
    public sealed class SqlConnectionManager
    {
        /// <summary>
        /// A new open connection for each caller to dispose; the connection pool shares them
        /// </summary>
        public static SqlConnection Instance
        {
            get
            {
                // Every read opens a new connection that the caller owns and must dispose. Open
                // throws if the server cannot be reached.
                var connection = new SqlConnection(Constants.ConnectionString);
                connection.Open();
                return connection;
            }
        }

        private SqlConnectionManager()
        {
        }
    }
}
