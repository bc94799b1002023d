using System;
using System.Data.SqlClient;

namespace HighriseAPI.Helpers
{
    public sealed class SqlConnectionManager
    {
        private static readonly Lazy<SqlConnection> _instance = new Lazy<SqlConnection>(() =>
        {
            var connection = new SqlConnection(Constants.ConnectionString);
            connection.Open();
            return connection;
        });

        public static SqlConnection Instance
        {
            get { return _instance.Value; }
        }

        private SqlConnectionManager()
        {
        }
    }
}
