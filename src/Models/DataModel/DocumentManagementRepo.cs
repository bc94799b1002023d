/*
 * Wraps SQL Server stored procedures for document types, sub-types, document logs, document paths
 * and process lists, with one public method per procedure. Each method builds its own connection
 * from the "HighriseConnectionString" configuration entry, runs its procedure with a 180-second
 * timeout and closes the connection before returning. No connection or command is shared between
 * calls, so the methods can be called in any order. All methods but SaveDocumentData turn each
 * dictionary entry into a parameter named "@" plus its key; SaveDocumentData sends a whole list as
 * one table parameter. Readers return the first result table; writers return an affected-row count
 * or nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using System.Data.SqlClient;
using HighriseAPI.Models.Common;
using HighriseAPI.Models.DataModel.Interface;
using HighriseAPI.Models.Entity;

namespace HighriseAPI.Models.DataModel
{
    /// <summary>
    /// Keeps no per-call state in fields; the only member is the configuration, which is read for
    /// the connection string on every call.
    /// </summary>
    public class DocumentManagementRepo : IDocumentManagementRepo
    {
        public DocumentManagementRepo(IConfiguration _config)
        {
            Config = _config;
        }

        public IConfiguration Config { get; }

        public DataTable GetDocSubTypesList(Dictionary<string, object> objData)
        {
                       
            // The ".." form names the procedure in the default schema of the database whose name
            // DatabaseNames.TeldarexAdmin holds.
            string StoreProcedure = Models.Common.DatabaseNames.TeldarexAdmin + "..SP_Web_SubDocumentTypeList";

            DataSet ds = new DataSet();
            // A new SqlConnection on each call draws from the ADO.NET connection pool, so opening
            // one per method is cheap, and disposing it returns it to the pool.
            using (SqlConnection connection = new SqlConnection(this.Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand cmd = connection.CreateCommand())
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        // Allows up to 180 seconds instead of the ADO.NET default of 30; running
                        // past that limit raises a SqlException.
                        cmd.CommandTimeout = 180;
                        cmd.CommandText = StoreProcedure;

                        cmd.Parameters.Clear();
                        foreach (KeyValuePair<string, object> keyValues in objData)
                        {
                            // Every value is sent as a string through ToString, so each value must
                            // be non-null. The server converts the string to the procedure's
                            // declared type: 5 goes as "5", and a DateTime goes as its
                            // culture-dependent text.
                            cmd.Parameters.AddWithValue("@" + keyValues.Key, keyValues.Value.ToString());
                        }
                        using (var da = new SqlDataAdapter(cmd))
                        {
                            // Because the connection is already open, Fill uses it as it is and
                            // leaves it open. Each result set the procedure returns becomes one
                            // table in ds.
                            da.Fill(ds);
                        }
                        // Only the first result set is returned; if the procedure yields no result
                        // set, Tables[0] throws IndexOutOfRangeException.
                        return ds.Tables[0];
                    }
                }
                catch (Exception ex)
                {
                    // Rethrows with the original stack trace, and the finally block still closes
                    // the connection first.
                    throw;
                }
                finally
                {
                    // Close runs even when Open, Fill or the procedure throws, so the pooled
                    // connection is released on every path.
                    connection.Close();
                }
            }

        }
        /// <summary>
        /// Follows the same steps as GetDocSubTypesList against the document-details procedure and
        /// returns that procedure's first result set.
        /// </summary>
        public DataTable GetDocumentLogDetails(Dictionary<string, object> objData)
        {
            
            string StoreProcedure = Models.Common.DatabaseNames.TeldarexAdmin + "..SP_Web_GetDocumentDetails";


            DataSet ds = new DataSet();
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
                        foreach (KeyValuePair<string, object> keyValues in objData)
                        {
                            cmd.Parameters.AddWithValue("@" + keyValues.Key, keyValues.Value.ToString());
                        }
                        using (var da = new SqlDataAdapter(cmd))
                        {
                            da.Fill(ds);
                        }
                        return ds.Tables[0];
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }


        }
        /// <summary>
        /// This procedure lives in the database named by DatabaseNames.AdminTool rather than
        /// TeldarexAdmin, but it is reached through the same connection string.
        /// </summary>
        public DataTable GetProcessListByUserId(Dictionary<string, object> objData)
        {
           
            string StoreProcedure = Models.Common.DatabaseNames.AdminTool + "..SP_Web_GetProcessList_ByUserId";
    
            DataSet ds = new DataSet();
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
                        foreach (KeyValuePair<string, object> keyValues in objData)
                        {
                            cmd.Parameters.AddWithValue("@" + keyValues.Key, keyValues.Value.ToString());
                        }
                        using (var da = new SqlDataAdapter(cmd))
                        {
                            da.Fill(ds);
                        }
                        return ds.Tables[0];
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }

        }
        /// <summary>
        /// Unlike the other readers, this method takes the table only after the using block has
        /// closed the connection. The DataSet keeps its filled tables after the connection is
        /// closed.
        /// </summary>
        public DataTable GetDocumentPath(Dictionary<string, object> objData)
        {
           
            string StoreProcedure = Models.Common.DatabaseNames.TeldarexAdmin + "..SP_GetDocumentPath";


            DataSet ds = new DataSet();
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
                        foreach (KeyValuePair<string, object> keyValues in objData)
                        {
                            cmd.Parameters.AddWithValue("@" + keyValues.Key, keyValues.Value.ToString());
                        }
                        using (var da = new SqlDataAdapter(cmd))
                        {
                            da.Fill(ds);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }

            if (ds != null)
                return ds.Tables[0];

            return null;
        }
        /// <summary>
        /// Returns the count that ExecuteNonQuery reports: the rows affected by the delete
        /// procedure, or -1 when the procedure runs with NOCOUNT ON. A failure is rethrown, so a
        /// returned 0 means the reported count was 0.
        /// </summary>
        public int RemoveDocument(Dictionary<string, object> objData)
        {
            int result = 0;
            
            string StoreProcedure = Models.Common.DatabaseNames.TeldarexAdmin + "..Sp_web_DocumentDelete";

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
                        foreach (KeyValuePair<string, object> keyValues in objData)
                        {
                            cmd.Parameters.AddWithValue("@" + keyValues.Key, keyValues.Value.ToString());
                        }

                        result = cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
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
        /// Saves the whole list in one round trip as a table-valued parameter and returns the first
        /// result set the save procedure produces.
        /// </summary>
        public DataTable SaveDocumentData(List<DocumentLog> lstDocumentLog)
        {
           

            string StoreProcedure = Models.Common.DatabaseNames.TeldarexAdmin + "..SP_Web_BulkDocUpload_Save";

            ListToDataTable listToDataTable = new ListToDataTable();
            // SQL Server matches the columns of a table-valued parameter by position. The column
            // order of the table built by ListToDataTable therefore has to line up with the table
            // type behind @Typ_BulkDocUpload.
            DataTable dt = listToDataTable.ToDataTable(lstDocumentLog);

            DataSet ds = new DataSet();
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
                        // When AddWithValue is given a DataTable, it infers SqlDbType.Structured.
                        // For a stored procedure call no TypeName is needed, because the server
                        // takes the table type from the procedure's declaration.
                        cmd.Parameters.AddWithValue("@Typ_BulkDocUpload", dt);
                        using (var da = new SqlDataAdapter(cmd))
                        {
                            da.Fill(ds);
                        }
                        return ds.Tables[0];
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
        }
        /// <summary>
        /// Reads the document path list, building parameters from the dictionary in the same way as
        /// the other readers, and returns the first result set.
        /// </summary>
        public DataTable GetDocumentPathList(Dictionary<string, object> objData)
        {
           
            string StoreProcedure = Models.Common.DatabaseNames.TeldarexAdmin + "..SP_Web_GetDocumentPathList";
            DataSet ds = new DataSet();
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
                        foreach (KeyValuePair<string, object> keyValues in objData)
                        {
                            cmd.Parameters.AddWithValue("@" + keyValues.Key, keyValues.Value.ToString());
                        }
                        using (var da = new SqlDataAdapter(cmd))
                        {
                            da.Fill(ds);
                        }
                        return ds.Tables[0];
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }

        }

        /// <summary>
        /// Only the procedure's execution is awaited; Open runs synchronously on the calling
        /// thread. The task's result is the count that ExecuteNonQueryAsync reports.
        /// </summary>
        public async Task<int> SaveSubDocumentConfig(Dictionary<string, object> objData)
        {

            string StoreProcedure = Models.Common.DatabaseNames.TeldarexAdmin + "..SP_Web_Doc_Sub_Types_InsertUpdate";

            // The -1 is always replaced before the method returns, since any failure rethrows
            // instead of falling through.
            int result = -1;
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
                        foreach (KeyValuePair<string, object> keyValues in objData)
                        {
                            cmd.Parameters.AddWithValue("@" + keyValues.Key, keyValues.Value.ToString());
                        }

                        // The count is the number of rows affected, or -1 when the procedure runs
                        // with NOCOUNT ON, so a -1 here does not by itself signal a failure.
                        result = await cmd.ExecuteNonQueryAsync();

                        return result;
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }

        }
        /// <summary>
        /// Runs the type-initialisation procedure only for its effects on the database and discards
        /// the count that ExecuteNonQuery reports.
        /// </summary>
        public void InitDocumentTypes(Dictionary<string, object> objData)
        {
          
            string StoreProcedure = Models.Common.DatabaseNames.TeldarexAdmin + "..SP_Init_DocumentTypes";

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
                        foreach (KeyValuePair<string, object> keyValues in objData)
                        {
                            cmd.Parameters.AddWithValue("@" + keyValues.Key, keyValues.Value.ToString());
                        }

                        cmd.ExecuteNonQuery();
                        return;
                    }
                }
                catch
                {
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Unlike RemoveDocument, this method reports no count back to the caller. A delete that
        /// matched no row therefore looks the same as one that removed rows.
        /// </summary>
        public void Doc_Sub_Types_Delete(Dictionary<string, object> objData)
        {

            string StoreProcedure = Models.Common.DatabaseNames.TeldarexAdmin + "..SP_Web_Doc_Sub_Types_Delete";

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
                        foreach (KeyValuePair<string, object> keyValues in objData)
                        {
                            cmd.Parameters.AddWithValue("@" + keyValues.Key, keyValues.Value.ToString());
                        }

                        cmd.ExecuteNonQuery();
                        return;
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
        }
        /// <summary>
        /// Has the same shape as SaveSubDocumentConfig, but its insert-or-update procedure lives in
        /// the database named by DatabaseNames.AdminTool.
        /// </summary>
        public async Task<int> SaveDocumentConfig(Dictionary<string, object> objData)
        {
            
            string StoreProcedure = Models.Common.DatabaseNames.AdminTool + "..SP_Web_DocTypes_InsertUpdate";

            int result = -1;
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
                        foreach (KeyValuePair<string, object> keyValues in objData)
                        {
                            cmd.Parameters.AddWithValue("@" + keyValues.Key, keyValues.Value.ToString());
                        }

                        result = await cmd.ExecuteNonQueryAsync();

                        return result;
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
        }        
    }
}
