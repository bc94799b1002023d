/*
 * Fetches token transactions for a data studio view by running one stored procedure in the
 * database named by DatabaseNames.HighriseCustom. Parameters come from a caller's dictionary, and
 * the method returns the first result set. The only state is the injected configuration, read for
 * the connection string on each call.
 */
using HighriseAPI.Models.DataModel.Interface;
using HighriseAPI.Models.Entity;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;

namespace HighriseAPI.Models.DataModel
{
    public class DataStudioRepo : IDataStudioRepo
    {
        public DataStudioRepo(IConfiguration _config)
        {
            Config = _config;
        }
        public IConfiguration Config { get; }

        #region GetDetailForDataStudio
        /// <summary>
        /// Each entry becomes "@" + key holding the value's ToString(); a null value throws
        /// NullReferenceException, and an empty dictionary sends no parameters.
        /// </summary>
        public DataTable GetDetailForDataStudio(Dictionary<string, object> objData)
        {
            var proc = DatabaseNames.HighriseCustom + ".." + "SP_DS_GetTokenTransactions";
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
                            cmd.Parameters.AddWithValue("@" + item.Key, item.Value.ToString());
                        cmd.ExecuteNonQuery();

                        using (var adpt = new SqlDataAdapter(cmd))
                        {
                            // Filling the DataSet adds one table per result set the procedure
                            // returns.
                            adpt.Fill(ds);
                        }
                        
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    Conn.Close();
                }
            }
            // Only the first table is returned; Tables[0] throws IndexOutOfRangeException when
            // there is no result set.
            return ds.Tables[0];
        }
        #endregion
    }
}
