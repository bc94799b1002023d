using HighriseAPI.Models.DataModel.Interface;
using HighriseAPI.Models.Entity;
using Microsoft.Extensions.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace HighriseAPI.Models.DataModel
{
    public class TermsAndConditionsRepo : ITermsAndConditionsRepo
    {
        public TermsAndConditionsRepo(IConfiguration _config)
        {
            Config = _config;
        }
        public IConfiguration Config { get; }

        public DataSet TAndC_Details_Get(Dictionary<string, object> objData) => GetDataSet("SP_TAndC_Details_Get", objData);
        public DataSet TAndC_Master_Save(Dictionary<string, object> objData) => GetDataSet("SP_TAndC_Master_Save", objData);
        public DataSet TAndC_Header_Delete(Dictionary<string, object> objData) => GetDataSet("SP_TAndC_Header_Delete", objData);
        public DataSet TAndC_Header_InsertUpdate(Dictionary<string, object> objData) => GetDataSet("SP_TAndC_Header_InsertUpdate", objData);
        public DataSet TAndC_Header_Get(Dictionary<string, object> objData) => GetDataSet("SP_TAndC_Header_Get", objData);

        public DataSet TAndC_Detail_InsertUpdate(SPCall objData)
        {
            return GetDataSet("SP_TAndC_Detail_InsertUpdate", objData.ToDictionary(item => item.Key, item => item.Value), objData.PrepareSqlParameters());
        }

        private DataSet GetDataSet(string procedure, Dictionary<string, object> objData, SqlParameter[] parameters = null)
        {
            var proc = DatabaseNames.AdminTool + ".." + procedure;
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
                        if (parameters != null)
                            cmd.Parameters.AddRange(parameters);
                        else
                            foreach (var item in objData)
                                cmd.Parameters.AddWithValue("@" + item.Key, item.Value.ToString());
                        using (var adpt = new SqlDataAdapter(cmd))
                        {
                            adpt.Fill(ds);
                        }
                    }
                }
                catch (Exception) { throw; }
                finally { Conn.Close(); }
            }
            return ds;
        }
    }
}
