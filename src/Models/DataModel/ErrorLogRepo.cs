/*
 * Writes and reads entries of an error-message log through two stored procedures in the Admintool
 * database. Each call builds a fresh connection from the "HighriseConnectionString" configuration
 * entry. InsertUpdateErrorLog maps the fields of one ErrorMessage onto fixed parameters and
 * returns the row count. GetErrorLogDetails passes filter fields from an ErrorMessageDetails and
 * returns the matching rows. Parameter names are fixed here, and values keep their own CLR types
 * instead of being turned into strings.
 */
using System;
using System.Data;
using HighriseAPI.Models.DataModel.Interface;
using Microsoft.Extensions.Configuration;
using System.Data.SqlClient;
using HighriseAPI.Models.Entity;

namespace HighriseAPI.Models.DataModel
{
    public class ErrorLogRepo: IErrorLogRepo
    {
        public ErrorLogRepo(IConfiguration _config)
        {
            Config = _config;
        }
        public IConfiguration Config { get; }

        /// <summary>
        /// The procedure decides whether to insert or update. The method returns the row count from
        /// ExecuteNonQuery, or -1 when the procedure sets NOCOUNT ON.
        /// </summary>
        public int InsertUpdateErrorLog(ErrorMessage objErrorMessage)
        {
            int result = 0;
            string StoreProcedure = "Admintool..SP_InsertUpdate_ErrorMessage";

            using (SqlConnection connection = new SqlConnection(this.Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand cmd = connection.CreateCommand())
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandTimeout = 180;
                        cmd.CommandText = StoreProcedure;
                        cmd.Parameters.Clear();

                        // AddWithValue infers each SQL type from the property's runtime type, so a
                        // DateTime goes as datetime rather than as text. When a property is null,
                        // SqlClient sends no value for that parameter, and the procedure then uses
                        // its default or raises an error.
                        cmd.Parameters.AddWithValue("@ErrorMessageID", objErrorMessage.ErrorMessageID);
                        cmd.Parameters.AddWithValue("@ErrorMessageDescription", objErrorMessage.ErrorMessageDescription);
                        cmd.Parameters.AddWithValue("@ProductName", objErrorMessage.ProductName);
                        cmd.Parameters.AddWithValue("@ProductVersion", objErrorMessage.ProductVersion);
                        cmd.Parameters.AddWithValue("@ModuleName", objErrorMessage.ModuleName);
                        cmd.Parameters.AddWithValue("@ModuleVersion", objErrorMessage.ModuleVersion);
                        cmd.Parameters.AddWithValue("@ErrorHostAddress", objErrorMessage.ErrorHostAddress);
                        cmd.Parameters.AddWithValue("@ErrorMessageDate", objErrorMessage.ErrorMessageDate);

                        result = cmd.ExecuteNonQuery();
                        
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }

            return result;
        }
        /// <summary>
        /// Fills a DataTable directly rather than a DataSet, so only the first result set is kept.
        /// If the procedure yields no rows, an empty table is returned rather than null.
        /// </summary>
        public DataTable GetErrorLogDetails(ErrorMessageDetails objErrorMessageDetails)
        {
          
            string StoreProcedure = "Admintool..SP_GetErrorLog";
            DataTable dt = new DataTable();

            using (SqlConnection connection = new SqlConnection(this.Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand cmd = connection.CreateCommand())
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandTimeout = 180;
                        cmd.CommandText = StoreProcedure;
                        cmd.Parameters.Clear();

                        // Each filter field maps one-to-one onto a procedure parameter; how the
                        // from and to dates bound the range is decided inside the procedure.
                        cmd.Parameters.AddWithValue("@ModuleName", objErrorMessageDetails.moduleName);
                        cmd.Parameters.AddWithValue("@ErrorMessageID", objErrorMessageDetails.ErrorMessageID);
                        cmd.Parameters.AddWithValue("@FromDate", objErrorMessageDetails.fromdate);
                        cmd.Parameters.AddWithValue("@ToDate", objErrorMessageDetails.todate);
                        cmd.Parameters.AddWithValue("@ModuleVersion", objErrorMessageDetails.moduleVersion);
                        cmd.Parameters.AddWithValue("@ErrorMessage", objErrorMessageDetails.ErrorMessage);

                       

                        using (var da = new SqlDataAdapter(cmd))
                        {
                            da.Fill(dt);
                        }

                    }
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }

            return dt;
        }
    }
}
