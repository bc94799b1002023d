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

        public DataSet TAndC_Details_Get(Dictionary<string, object> objData) => GetDataSet("SP_TAndC_Details_Get", ToParameters(objData));
        public DataSet TAndC_Master_Save(Dictionary<string, object> objData) => GetDataSet("SP_TAndC_Master_Save", ToParameters(objData));
        public DataSet TAndC_Header_Delete(Dictionary<string, object> objData) => GetDataSet("SP_TAndC_Header_Delete", ToParameters(objData));
        public DataSet TAndC_Header_InsertUpdate(Dictionary<string, object> objData) => GetDataSet("SP_TAndC_Header_InsertUpdate", ToParameters(objData));
        public DataSet TAndC_Header_Get(Dictionary<string, object> objData) => GetDataSet("SP_TAndC_Header_Get", ToParameters(objData));

        public DataSet TAndC_Detail_InsertUpdate(SPCall objData) => GetDataSet("SP_TAndC_Detail_InsertUpdate", objData.PrepareSqlParameters());

        private static SqlParameter[] ToParameters(Dictionary<string, object> objData) =>
            objData.Select(item => new SqlParameter("@" + item.Key, item.Value?.ToString() ?? (object)DBNull.Value)).ToArray();

        private DataSet GetDataSet(string procedure, SqlParameter[] parameters)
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
                        cmd.Parameters.AddRange(parameters);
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
