using HighriseAPI.Models.DataModel.Interface;
using Microsoft.Extensions.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace HighriseAPI.Models.DataModel
{
    public class ThemeRepo : IThemeRepo
    {
        public ThemeRepo(IConfiguration _config)
        {
            Config = _config;
        }
        public IConfiguration Config { get; }

        public Task<int> SaveDisplayTheme(Dictionary<string, object> objData) => Save("SP_SaveDisplayTheme", objData);
        public Task<int> SaveDisplayThemeUser(Dictionary<string, object> objData) => Save("SP_SaveDisplayThemeUser", objData);
        public DataSet GetDisplayTheme(Dictionary<string, object> objData) => GetDataSet("SP_GetDisplayTheme", objData);
        public DataTable GetDisplayThemeUser(Dictionary<string, object> objData) => GetDataSet("SP_GetDisplayThemeUser", objData).Tables[0];

        private SqlCommand CreateCommand(SqlConnection connection, string procedure, Dictionary<string, object> objData)
        {
            SqlCommand cmd = connection.CreateCommand();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandTimeout = 180;
            cmd.CommandText = DatabaseNames.AdminTool + ".." + procedure;
            cmd.Parameters.Clear();
            foreach (KeyValuePair<string, object> keyValues in objData)
                cmd.Parameters.AddWithValue("@" + keyValues.Key, keyValues.Value?.ToString() ?? (object)DBNull.Value);
            return cmd;
        }

        private async Task<int> Save(string procedure, Dictionary<string, object> objData)
        {
            using (SqlConnection connection = new SqlConnection(this.Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand cmd = CreateCommand(connection, procedure, objData))
                        return await cmd.ExecuteNonQueryAsync();
                }
                catch (Exception) { throw; }
                finally { connection.Close(); }
            }
        }

        private DataSet GetDataSet(string procedure, Dictionary<string, object> objData)
        {
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(this.Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand cmd = CreateCommand(connection, procedure, objData))
                    using (var adpt = new SqlDataAdapter(cmd))
                        adpt.Fill(ds);
                }
                catch (Exception) { throw; }
                finally { connection.Close(); }
            }
            return ds;
        }
    }
}
