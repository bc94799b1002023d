/*
 * Fetches item specification rows from the HighriseEngineering database through one stored
 * procedure, using the connection from SqlConnectionManager.Instance instead of reading
 * configuration. Dictionary entries become "@"-prefixed parameters, with null values sent as SQL
 * NULL. The blocking fill runs on the thread pool, and the method returns the first result set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using HighriseAPI.Models.Entity;
using HighriseAPI.Helpers;
using HighriseAPI.Models.Common;
using HighriseAPI.Models.DataModel.Interface;

namespace HighriseAPI.Models.DataModel
{
    public class SpecificationRepo : ISpecificationRepo
    {
        public async Task<DataTable> GetSpecification(Dictionary<string, object> objData)
        {

            string SP = DatabaseNames.HighriseEngineering + "..SP_Get_ItemSpecification";
            DataSet ds = new DataSet();
            try
            {
                using (SqlConnection connection = SqlConnectionManager.Instance)
                using (SqlCommand cmd = connection.CreateCommand())
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandTimeout = 180;
                    cmd.CommandText = SP;

                    foreach (KeyValuePair<string, object> keyValues in objData)
                    {
                        // The ?. and ?? operators turn a null entry into DBNull.Value, since a
                        // plain null parameter value would be sent as no value at all. For
                        // example, {"ItemId": null} becomes @ItemId = NULL, while 7 becomes "7".
                        cmd.Parameters.AddWithValue("@" + keyValues.Key, keyValues.Value?.ToString() ?? (object)DBNull.Value);
                    }

                    using (var sda = new SqlDataAdapter(cmd))
                    {
                        // Fill is blocking, so we run it on a background thread
                        await Task.Run(() => sda.Fill(ds));
                    }
                }
            }
            catch (SqlException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }

            return (ds == null) ? null : ds.Tables[0];
        }
    }
}
