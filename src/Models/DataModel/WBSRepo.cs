using HighriseAPI.Models.DataModel.Interface;
using Microsoft.Extensions.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace HighriseAPI.Models.DataModel
{
    public class WBSRepo : IWBSRepo
    {
        public WBSRepo(IConfiguration _config)
        {
            Config = _config;
        }
        public IConfiguration Config { get; }

        public DataTable GetTaskListFromTaskTb(Dictionary<string, object> objData) => GetDataTable("SP_GetTaskListFromTaskTb", objData);
        public DataTable GetRequirementForTaskAndLibrary(Dictionary<string, object> objData) => GetDataTable("SP_GetRequirementForTaskAndLibrary", objData);
        public DataTable TaskSearchTree(Dictionary<string, object> objData) => GetDataTable("SP_TaskSearchTree", objData);
        public DataTable GetWBSTaskList_Search(Dictionary<string, object> objData) => GetDataTable("SP_GetWBSTaskList_Search", objData);

        private DataTable GetDataTable(string procedure, Dictionary<string, object> objData)
        {
            var proc = DatabaseNames.HighriseEngineering + ".." + procedure;
            DataSet ds = new DataSet();
            using (var Conn = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    Conn.Open();
                    using (var cmd = Conn.CreateCommand())
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandTimeout = 180;
                        cmd.CommandText = proc;
                        cmd.Parameters.Clear();
                        foreach (var item in objData)
                            cmd.Parameters.AddWithValue("@" + item.Key, item.Value?.ToString() ?? (object)DBNull.Value);
                        using (var adpt = new SqlDataAdapter(cmd))
                        {
                            adpt.Fill(ds);
                        }
                    }
                }
                catch (Exception) { throw; }
                finally { Conn.Close(); }
            }
            return ds.Tables[0];
        }
    }
}
