using HighriseAPI.Helpers;
using HighriseAPI.Models.DataModel.Interface;
using System.Data;
using System.Data.SqlClient;
using HighriseAPI.Models.Entity;
using Microsoft.Extensions.Configuration;
using System.Text;
using Newtonsoft.Json;
using static HighriseAPI.Models.Entity.BaseResponse;


namespace HighriseAPI.Models.DataModel
{
    /// <summary>
    /// Data access for the alert stored procedures. Each method opens its own connection and runs
    /// one procedure, so no per-call state is kept on the object.
    /// </summary>
    public class AlertRepo : IAlertRepo
    {
        public AlertRepo(IConfiguration _config)
        {
            Config = _config;
        }
        public IConfiguration Config { get; }

        /// <summary>
        /// Returns every result set, which the adapter names Table, Table1 and so on; callers pick
        /// them by index. The connection string comes from Constants, not configuration.
        /// </summary>
        public DataSet GetConfig_For(Dictionary<string, object> objData)
        {
            // The empty schema part in database..procedure lets the server resolve the procedure
            // in the default schema.
            string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_Web_Config_For";
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(Constants.ConnectionString))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        // Allows up to 180 seconds; the client default is 30.
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            // Each key becomes a parameter named @key, so keys must match the
                            // procedure's parameter names, and an unknown key makes the server
                            // reject the call. Values go as strings, and a null value throws
                            // NullReferenceException before anything runs. Example: {"UserId": 5}
                            // sends @UserId = "5".
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
                        }
                    }
                }
                catch (SqlException)
                {
                    // Rethrown unchanged, so callers see the original exception and stack, and the
                    // finally still runs.
                    throw;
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
            return ds;
        }

        /// <summary>
        /// Same pattern as GetConfig_For: the full DataSet is returned and the connection string
        /// comes from Constants.
        /// </summary>
        public DataSet GetAlertTray(Dictionary<string, object> objData)
        {
            string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_Web_GetAlertTray";
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(Constants.ConnectionString))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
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
                finally
                {
                    connection.Close();
                }
            }
            return ds;
        }
        /// <summary>
        /// Full DataSet through Constants.ConnectionString; every result set is kept for the
        /// caller.
        /// </summary>
        public DataSet GetAudiunceMasterData(Dictionary<string, object> objData)
        {
            string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_Web_GetAudiunceMasterData";
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(Constants.ConnectionString))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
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
                finally
                {
                    connection.Close();
                }
            }
            return ds;
        }
        /// <summary>
        /// Full DataSet through Constants.ConnectionString, with keys mapped to string parameters
        /// as above.
        /// </summary>
        public DataSet GetAudiunce(Dictionary<string, object> objData)
        {
            string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_Web_GetAudiunce";
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(Constants.ConnectionString))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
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
                finally
                {
                    connection.Close();
                }
            }
            return ds;
        }
        /// <summary>
        /// Returns the count from ExecuteNonQuery: rows touched by the procedure, or -1 when it
        /// runs with NOCOUNT ON. Uses the configured HighriseConnectionString rather than
        /// Constants.
        /// </summary>
        public int Tray_Delete(Dictionary<string, object> objData)
        {
            string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_Web_Tray_Delete";
            int intContchk = 1;
            using (SqlConnection connection = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        intContchk = command.ExecuteNonQuery();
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
                finally
                {
                    connection.Close();
                }
            }
            return intContchk;
        }
        /// <summary>
        /// Uses Constants.ConnectionString and returns only the first result set. A procedure that
        /// returns none makes Tables[0] throw IndexOutOfRangeException.
        /// </summary>
        public DataTable OTP_Validate(Dictionary<string, object> objData)
        {
            string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_OTP_Validate";
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(Constants.ConnectionString))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        command.ExecuteNonQuery();
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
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
            return ds.Tables[0];
        }
        /// <summary>
        /// Returns the first result set produced by the insert procedure. Callers depend on it
        /// existing, since Tables[0] throws when none comes back.
        /// </summary>
        public DataTable SaveEventTransaction(Dictionary<string, object> objData)
        {
            string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_web_AlertTray_Insert";
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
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
            return ds.Tables[0];
        }

        /// <summary>
        /// First result set only. An empty result set gives an empty table, while no result set at
        /// all throws at Tables[0].
        /// </summary>
        public DataTable VerifyAlertSend(Dictionary<string, object> objData)
        {
            string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_Web_VerifyAlertSend";
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        command.ExecuteNonQuery();
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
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
            return ds.Tables[0];
        }

        /// <summary>
        /// Runs in the AdminTool database, not HighriseAlerts, over the same configured connection.
        /// </summary>
        public DataTable GetMasterDropDownList(Dictionary<string, object> objData)
        {
            string strSP = DatabaseNames.AdminTool + ".." + "SP_Web_GetModules";
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        command.ExecuteNonQuery();
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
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
            return ds.Tables[0];
        }
        /// <summary>
        /// First result set of the HighriseAlerts procedure, over the configured
        /// HighriseConnectionString.
        /// </summary>
        public DataTable GetEventConfigurationData(Dictionary<string, object> objData)
        {
            string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_Web_GetEventConfigurationData";
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        command.ExecuteNonQuery();
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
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
            return ds.Tables[0];
        }
        /// <summary>
        /// Unlike the other methods, failures do not propagate. Any exception, including a failed
        /// Open, comes back as IsSuccess false carrying the exception message.
        /// </summary>
        public BaseResponse InitEvents(Dictionary<string, object> objData)
        {
            string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_WEB_Init_Events";       
            BaseResponse response = new BaseResponse();    
            using (SqlConnection connection = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        int result = command.ExecuteNonQuery(); // Execute without returning data
                        response.IsSuccess = true; // Assume success if no exception
                    }
                }
                catch (Exception ex)
                {
                    //Return a BaseResponse with failure details
                    response.IsSuccess = false;
                    response.ClientMessage = ex.Message.ToString();
                    
                }
                finally
                {
                    connection.Close();
                }
            }
            return response;
        }
        /// <summary>
        /// First result set only. A null value in objData throws before the procedure runs and is
        /// rethrown to the caller.
        /// </summary>
        public DataTable GetTransactionAlertDetails(Dictionary<string, object> objData)
        {
            string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_web_GetTransactionAlertDetails";
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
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
            return ds.Tables[0];
        }

        /// <summary>
        /// First result set only, through the configured connection string. Errors are rethrown.
        /// </summary>
        public DataTable GetTransactionAlert(Dictionary<string, object> objData)
        {
            string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_web_GetTransactionAlert";
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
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
            return ds.Tables[0];
        }

        /// <summary>
        /// SendInstanceSMS calls this with GUID and Type 2 and reads Account_Id, URL, User_Name,
        /// Password and Parameters from the rows. Those column names must stay stable.
        /// </summary>
        public DataTable GetAccountlist(Dictionary<string, object> objData)
        {
            string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_Web_GetAccountList";
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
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
            return ds.Tables[0];
        }

        /// <summary>
        /// Returns every result set of the procedure, not just the first.
        /// </summary>
        public DataSet GetTriggers(Dictionary<string, object> objData)
        {
            string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_TR_GetEventConfigList";
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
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
            return ds;
        }

        /// <summary>
        /// First result set only, through the configured connection string.
        /// </summary>
        public DataTable GetFrequencyMaster(Dictionary<string, object> objData)
        {
            string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_TR_GetFrrequencyList";
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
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
            return ds.Tables[0];
        }

        /// <summary>
        /// Runs in the AdminTool database; only the first result set is returned.
        /// </summary>
        public DataTable GetRecipientsMaster(Dictionary<string, object> objData)
        {
            string strSP = DatabaseNames.AdminTool + ".." + "SP_Web_GetAllRoles";
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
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
            return ds.Tables[0];
        }

        /// <summary>
        /// Opens synchronously and only executes asynchronously. Returns rows affected, or -1 under
        /// NOCOUNT ON; errors propagate.
        /// </summary>
        public async Task<int> DeleteTrigger(Dictionary<string, object> objData)
        {
            string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_TR_EventConfig_Delete";
            int result = 1;
            using (SqlConnection connection = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        result = await command.ExecuteNonQueryAsync();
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
        /// Same as DeleteTrigger: the connection is opened synchronously and the execution is
        /// awaited. The returned count is rows affected, or -1 under NOCOUNT ON.
        /// </summary>
        public async Task<int> SaveTrigger(Dictionary<string, object> objData)
        {
            string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_TR_EventConfig_InsertUpdate";
            int result = 1;
            using (SqlConnection connection = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        result = await command.ExecuteNonQueryAsync();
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
        /// First result set only, through the configured connection string.
        /// </summary>
        public DataTable GetEntityList(Dictionary<string, object> objData)
        {
            string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_Web_GetEventEntityList";
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        using (SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(command))
                        {
                            sqlDataAdapter.Fill(ds);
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
            return ds.Tables[0];
        }

        /// <summary>
        /// Runs in the AdminTool database; only the first result set is returned.
        /// </summary>
        public DataTable GetCompanyList(Dictionary<string, object> objData)
        {
            string strSP = DatabaseNames.AdminTool + ".." + "SP_Web_GetRightItems";
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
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
            return ds.Tables[0];
        }

        /// <summary>
        /// First result set only; a procedure returning no result set throws at Tables[0].
        /// </summary>
        public DataTable GetProjectListByConfiguration(Dictionary<string, object> objData)
        {
            string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_Web_GetProjectListByConfiguration";
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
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
            return ds.Tables[0];
        }

        /// <summary>
        /// First result set only, through the configured connection string.
        /// </summary>
        public DataTable GetCompanyListByConfiguration(Dictionary<string, object> objData)
        {
            string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_Web_GetCompanylist";
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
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
            return ds.Tables[0];
        }

        /// <summary>
        /// First result set only, through the configured connection string.
        /// </summary>
        public DataTable GetEventListFilter(Dictionary<string, object> objData)
        {
            string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_Web_GetEventListFilter";
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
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
            return ds.Tables[0];
        }

        /// <summary>
        /// First result set only, through the configured connection string.
        /// </summary>
        public DataTable GetEventList(Dictionary<string, object> objData)
        {
            string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_Web_GetEventList";
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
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
            return ds.Tables[0];
        }

        /// <summary>
        /// First result set only; errors are rethrown to the caller.
        /// </summary>
        public DataTable GetConfiguration(Dictionary<string, object> objData)
        {
            string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_Web_GetConfiguration";
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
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
            return ds.Tables[0];
        }

        //#WhatsApp Templates Start.
        public DataTable GetWhatsappTemplateType(Dictionary<string, object> objData)
        {
            // First result set only; every key in objData becomes an @key string parameter.
            string strSP = DatabaseNames.HighriseAlerts + ".." + "sp_GetWATemplateTypes";
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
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
            return ds.Tables[0];
        }
        public DataTable GetWhatsappAccountlist(Dictionary<string, object> objData)
        {
            // First result set only, through the configured connection string.
            string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_GetWhatsappAccounts";
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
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
            return ds.Tables[0];
        }
        public DataTable BindWTPareameters(Dictionary<string, object> objData)
        {
            // First result set only, through the configured connection string.
            string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_Web_GetParameterDetailsTemplate";
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;
                        
                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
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
            return ds.Tables[0];
        }

        public DataTable GetWTParameters(Dictionary<string, object> objData)
        {
            // First result set only, through the configured connection string.
            string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_Web_GetWTParameters";
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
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
            return ds.Tables[0];
        }
        //#WhatsApp Templates End.


        //#EventConfigurationUsingUI Start.
        public int SaveEventConfig(SPCall objData)
        {         
            // Parameters come from SPCall.PrepareSqlParameters instead of the key-to-string loop,
            // so their names, types and nulls are decided there. Returns rows affected, or -1
            // under NOCOUNT ON.
            int result = -1;
                string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_Save_EventConfig_NewUI";
          
                        try
            {

                // Instance returns an already open connection. The using disposes it, which hands
                // it back to the pool.
                using (SqlConnection connection = SqlConnectionManager.Instance)
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandTimeout = 180;
                    command.CommandText = strSP;

                    command.Parameters.AddRange(objData.PrepareSqlParameters());

                    result = command.ExecuteNonQuery();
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

            return result;
         
        }
        /// <summary>
        /// Same shape as SaveEventConfig, with parameters built by SPCall. Returns rows affected,
        /// or -1 under NOCOUNT ON.
        /// </summary>
        public int SaveWhatsappParameters(SPCall objData)
        {
            int result = -1;
            string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_WATemplateParameters_InsertUpdate";

            try
            {

                using (SqlConnection connection = SqlConnectionManager.Instance)
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandTimeout = 180;
                    command.CommandText = strSP;

                    command.Parameters.AddRange(objData.PrepareSqlParameters());

                    result = command.ExecuteNonQuery();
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

            return result;

        }
        /// <summary>
        /// First result set only, through the configured connection string.
        /// </summary>
        public DataTable GetEmailTemplateDropdown(Dictionary<string, object> objData)
        {
            string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_Web_GetSiteDPREmailTemplate";
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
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
            return ds.Tables[0];
        }

        /// <summary>
        /// First result set only, through the configured connection string.
        /// </summary>
        public DataTable LoadEmailTemplateDetails(Dictionary<string, object> objData)
        {
            string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_Web_GetTemplateDetails";
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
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
            return ds.Tables[0];
        }

        /// <summary>
        /// SendInstanceEmail reads these columns from the rows: Account_Id, Email_Id, Password,
        /// Server_Name, Server_Port, SSL_Enable, DefaultCredinatial, Delivery_Method and
        /// Pickup_Directory. The procedure must keep those names.
        /// </summary>
        public DataTable GetEmailAccountlist(Dictionary<string, object> objData)
        {
            string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_Web_GetEmailAccounts";
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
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
            return ds.Tables[0];
        }

        /// <summary>
        /// Runs in the AdminTool database; only the first result set is returned.
        /// </summary>
        public DataTable GetToEmailAccountlist(Dictionary<string, object> objData)
        {
            string strSP = DatabaseNames.AdminTool + ".." + "SP_Web_GetEventwiseProjectwiseEmailIds";
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
                        {
                            da.Fill(ds);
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
            return ds.Tables[0];
        }

        /// <summary>
        /// Unlike the other methods, null values are accepted here. Returns rows affected, or -1
        /// under NOCOUNT ON, and errors propagate.
        /// </summary>
        public int SaveConfiguration(Dictionary<string, object> objData)
        {

            int retVal = -1;
            string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_Save_EventConfig";
            try
            {

                using (SqlConnection connection = SqlConnectionManager.Instance)
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandTimeout = 180;
                    command.CommandText = strSP;

                    command.Parameters.Clear();
                    foreach (var kvp in objData)
                    {
                        // Null becomes DBNull so the procedure receives SQL NULL rather than a
                        // missing parameter. Other values are still sent as strings.
                        object Value = kvp.Value != null ? kvp.Value.ToString() : DBNull.Value;
                        command.Parameters.AddWithValue("@" + kvp.Key, Value);
                    }
                    retVal = command.ExecuteNonQuery();
                }
            }
            catch
            {
                throw;
            }
            return retVal;
        }

        /// <summary>
        /// Sends one email through either the built-in sender (AccountId -1) or each configured
        /// account whose Account_Id matches. Every exception becomes IsSuccess false with no
        /// message. Only the configured-account path writes a transaction log row.
        /// </summary>
        public BaseResponse SendInstanceEmail(SendInstanceAlert objFilter)
        {
            BaseResponse response = new BaseResponse();


            try
            {

                // MessageBody must be URL-safe base64 of UTF-8 text. Anything else throws
                // FormatException, which is caught below.
                byte[] bodydata = DecodeUrlBase64(objFilter.MessageBody);
                string messagebody = System.Text.Encoding.UTF8.GetString(bodydata);
                objFilter.MessageBody = messagebody;


                if (!string.IsNullOrEmpty(objFilter.Attachmentfile))
                {
                    // Attachmentfile uses standard base64, not the URL-safe form, and decodes to
                    // '#'-separated file paths. Null or "" is left unchanged.
                    byte[] attachmentdata = Convert.FromBase64String(objFilter.Attachmentfile);
                    string attachment = System.Text.Encoding.UTF8.GetString(attachmentdata);
                    objFilter.Attachmentfile = attachment;
                }

                // -1 selects the built-in sender, whose password comes from the
                // DefaultEmailPassword setting. This path adds no attachments and writes no log
                // row.
                if (objFilter.AccountId == -1)
                {
                    string? sSite_Email_Id = "alerts@sender.example";
                    string? sSite_Email_Pswd = Config["DefaultEmailPassword"];
                    string? sSite_Smtp_Server = "smtp.gmail.com";
                    int iSite_Smtp_Port = 587;
                    bool SSL_Enable = true;
                    bool bDefaultCred = true;
                    EmailHelper objEmailHelper = new EmailHelper(sSite_Smtp_Server,
                       iSite_Smtp_Port,
                       sSite_Email_Id,
                       sSite_Email_Pswd,
                       SSL_Enable,
                       bDefaultCred,
                       "Network", "");
                    objEmailHelper.FromAddress = new System.Net.Mail.MailAddress(sSite_Email_Id);

                    // ToSend may hold several recipients separated by ',' or ';'. The empty CC and
                    // BCC calls add nothing.
                    objEmailHelper.AddToAddress(objFilter.ToSend, null);
                    objEmailHelper.AddCcAddress("", null);
                    objEmailHelper.AddBccAddress("", null);
                    objEmailHelper.Body = objFilter.MessageBody;
                    objEmailHelper.Subject = objFilter.Subject;
                    response = objEmailHelper.SendMail();

                }
                else
                {
                    Dictionary<string, object> objData = new Dictionary<string, object>();
                    objData.Add("GUID", objFilter.GUID);
                    DataTable dt = GetEmailAccountlist(objData);

                    // Every row whose Account_Id matches sends its own mail, so duplicate rows
                    // mean duplicate emails. With no match, nothing is sent and the response keeps
                    // its initial state.
                    if (dt.Rows.Count > 0)
                    {
                        for (int iCnt = 0; iCnt < dt.Rows.Count; iCnt++)
                        {
                            if (Convert.ToInt32(dt.Rows[iCnt]["Account_Id"]) == objFilter.AccountId)
                            {
                                string sSite_Email_Id = dt.Rows[iCnt]["Email_Id"].ToString();
                                string sSite_Email_Pswd = dt.Rows[iCnt]["Password"].ToString();
                                string sSite_Smtp_Server = dt.Rows[iCnt]["Server_Name"].ToString();
                                // A DBNull port throws InvalidCastException, which is caught
                                // below. A port of 0 leaves SmtpClient's default port in place.
                                int iSite_Smtp_Port = Convert.ToInt32(dt.Rows[iCnt]["Server_Port"]);

                                bool SSL_Enable = Convert.ToBoolean(dt.Rows[iCnt]["SSL_Enable"]);
                                bool bDefaultCred = Convert.ToBoolean(dt.Rows[iCnt]["DefaultCredinatial"]);
                                EmailHelper objEmailHelper = new EmailHelper(sSite_Smtp_Server,
                                    iSite_Smtp_Port,
                                    sSite_Email_Id,
                                    sSite_Email_Pswd,
                                    SSL_Enable,
                                    bDefaultCred,
                                    dt.Rows[iCnt]["Delivery_Method"].ToString(), dt.Rows[iCnt]["Pickup_Directory"].ToString());
                                objEmailHelper.FromAddress = new System.Net.Mail.MailAddress(sSite_Email_Id);
                                objEmailHelper.AddToAddress(objFilter.ToSend, null);
                                objEmailHelper.AddCcAddress("", null);
                                objEmailHelper.AddBccAddress("", null);

                                StringBuilder sb = new StringBuilder();
                                if (objFilter.Attachmentfile != null)
                                {
                                    string[] arrAttachmentName = objFilter.Attachmentfile.Split('#');
                                    // The trailing separator makes the prefix test match whole
                                    // folder names. Example: with folder /data/att/,
                                    // /data/att/a.pdf passes and /data/attx/a.pdf fails. A missing
                                    // setting makes GetFullPath throw.
                                    string attachmentFolder = Path.GetFullPath(Config["AlertAttachmentFolder"]) + Path.DirectorySeparatorChar;

                                    foreach (string strAttach in arrAttachmentName)
                                    {
                                        if (!string.IsNullOrEmpty(strAttach))
                                        {
                                            FileInfo info = new FileInfo(strAttach);
                                            // FullName is normalized, so a path whose ".."
                                            // segments leave the folder fails the prefix test. The
                                            // comparison is ordinal and therefore case-sensitive.
                                            // Missing or outside files are skipped silently, and
                                            // the mail is still sent.
                                            if (info.Exists && info.FullName.StartsWith(attachmentFolder, StringComparison.Ordinal))
                                            {
                                                objEmailHelper.AddAttachment(strAttach, EmailHelper.GetFileMimeType(strAttach));
                                                sb.Append(strAttach + "|" + info.Length.ToString() + ";");
                                            }
                                        }

                                    }
                                    objEmailHelper.Body = objFilter.MessageBody;
                                }
                                else
                                    objEmailHelper.Body = objFilter.MessageBody;

                                objEmailHelper.Subject = objFilter.Subject;
                                response = objEmailHelper.SendMail();
                                if (response.IsSuccess)
                                {
                                    // Alert type 1 marks email; status 1 is success and 2 is
                                    // failure. A failure of the log write itself is ignored.
                                    SaveTransactionLog(objFilter, 1, 1, "Email Send Successfully");
                                }
                                else
                                {
                                    SaveTransactionLog(objFilter, 1, 2, response.ClientMessage);
                                }
                            }
                        }
                    }
                }
            }
            catch (SqlException)
            {
                // Errors are reduced to IsSuccess false with no ClientMessage, so the cause is not
                // reported to the caller.
                response.IsSuccess = false;
            }
            catch (Exception)
            {
                response.IsSuccess = false;
            }
            return response;
        }

        /// <summary>
        /// Sends one SMS through the built-in gateway (AccountId -1) or through each configured
        /// account whose Account_Id matches. Every exception becomes IsSuccess false with no
        /// message.
        /// </summary>
        public BaseResponse SendInstanceSMS(SendInstanceAlert objFilter)
        {

            BaseResponse response = new BaseResponse();

            try
            {
                Dictionary<string, object> objData = new Dictionary<string, object>();
                objData.Add("GUID", objFilter.GUID);
                objData.Add("Type", 2);
                // The account list is read before the -1 check, so a database failure also aborts
                // the built-in gateway path.
                DataTable dt = GetAccountlist(objData);

                if (objFilter.AccountId == -1)
                {
                    // Contacts and message are URL-escaped so commas, spaces or '&' cannot break
                    // the query string. The key comes from the SmsApiKey setting.
                    string smsUrl = "https://text.smschilly.in/app/smsapi/index.php??&key=" + Config["SmsApiKey"] + "&campaign=<SMS_CAMPAIGN_ID>&routeid=<SMS_ROUTE_ID>&type=unicode&contacts=" + Uri.EscapeDataString(objFilter.ToSend) + "&senderid=HIRISE&msg=" + Uri.EscapeDataString(objFilter.MessageBody);

                    string webresponse = MakeWebRequest(smsUrl);

                    // Success requires "Sent Successfully" in the first response line. Otherwise
                    // the response keeps its initial state and nothing is logged.
                    if (webresponse.Contains("Sent Successfully"))
                    {
                        response.IsSuccess = true;
                        response.ClientMessage = "SMS Send Successfully";
                    }
                }

                string preurl = "";
                if (dt.Rows.Count > 0)
                {

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {

                        if (Convert.ToInt32(dt.Rows[i]["Account_Id"]) == objFilter.AccountId)
                        {
                            if (preurl == dt.Rows[i]["URL"].ToString())
                            {
                                string URLSppend = "";
                                string webresponse = "";

                                URLSppend = "?CheckUserValidityAndBalance=1&UserName=" + dt.Rows[i]["User_Name"].ToString() + "&Password=" + dt.Rows[i]["Password"].ToString();

                                URLSppend = dt.Rows[i]["URL"].ToString() + URLSppend;
                                webresponse = MakeWebRequest(URLSppend);
                                // The balance reply is read by position as ';'-separated key=value
                                // pairs at indices 1 to 10. A reply with fewer than 11 segments
                                // throws IndexOutOfRangeException, which is caught below as a
                                // plain failure.
                                string[] strArray = webresponse.Split(';');


                                string ReplyCode = "";
                                string CustomParam = "";
                                string Balance = "";
                                string Expires_On = "";
                                string Limit = "";
                                int Balance_Left = 0;
                                int Balance_Utilized = 0;
                                if (strArray.Length > 0)
                                {
                                    ReplyCode = strArray[1].Split('=')[1];
                                    CustomParam = strArray[2].Split('=')[1];
                                    Balance = strArray[3].Split('=')[1];
                                    Expires_On = strArray[5].Split('=')[1];
                                    Limit = strArray[6].Split('=')[1];
                                    Balance_Left = Convert.ToInt32(strArray[7].Split('=')[1]);
                                    Balance_Utilized = Convert.ToInt32(strArray[8].Split('=')[1]);
                                    string Created_On = strArray[9].Split('=')[1];
                                    string Created_By = strArray[10].Split('=')[1];
                                    // A zero balance stops the send and reports the balance, and
                                    // no log row is written.
                                    if (Balance_Left == 0)
                                    {
                                        response.IsSuccess = false;
                                        response.ClientMessage = "Your current SMS Balance is " + Balance_Left.ToString() + ",Which is expiring on " + Created_By + ",kindly contact at support@vendor.example";
                                    }
                                    else
                                    {
                                        string parameter = dt.Rows[i]["Parameters"].ToString();
                                        // Placeholders are filled in this order. Escaping ToSend
                                        // and the message also turns '#' into %23, so their text
                                        // cannot be matched by a later Replace. Template id and
                                        // GUID go in unescaped.
                                        parameter = parameter.Replace("#to", Uri.EscapeDataString(objFilter.ToSend.ToString().Trim())).Replace("#message", Uri.EscapeDataString(objFilter.MessageBody)).Replace("#templateid", objFilter.SMSTemplate_Id).Replace("#GUID", objFilter.GUID.ToString());
                                        URLSppend = "";
                                        URLSppend = dt.Rows[i]["URL"].ToString() + "?" + parameter;
                                        webresponse = MakeWebRequest(URLSppend);
                                        if (webresponse.Contains("MessageSent"))
                                        {
                                            response.IsSuccess = true;
                                            response.ClientMessage = "SMS Send Successfully";
                                            // Alert type 2 marks SMS; status 1 is success and 2 is
                                            // failure.
                                            SaveTransactionLog(objFilter, 2, 1, response.ClientMessage);
                                        }
                                        else
                                        {
                                            response.IsSuccess = false;
                                            response.ClientMessage = "Some Issue in SMS sending .Please check SMS configuration and SMS Template";
                                            SaveTransactionLog(objFilter, 2, 2, response.ClientMessage);
                                        }
                                    }

                                }
                            }
                            else
                            {

                                // Here the body is standard base64 of UTF-8, unlike the URL-safe
                                // form SendInstanceEmail expects.
                                byte[] bodydata = Convert.FromBase64String(objFilter.MessageBody);
                                string messagebody = System.Text.Encoding.UTF8.GetString(bodydata);
                                objFilter.MessageBody = messagebody;

                                string parameter = dt.Rows[i]["Parameters"].ToString();
                                parameter = parameter.Replace("#to", Uri.EscapeDataString(objFilter.ToSend.ToString().Trim())).Replace("#message", Uri.EscapeDataString(objFilter.MessageBody)).Replace("#templateid", objFilter.SMSTemplate_Id);
                                string URLSppend = "";
                                URLSppend = dt.Rows[i]["URL"].ToString() + "?" + parameter;

                                string webresponse = MakeWebRequest(URLSppend);
                                // Any of the three provider markers counts as success. With none,
                                // nothing is logged and the response keeps its earlier state.
                                if (webresponse.Contains("MessageSent") || webresponse.Contains("success") || webresponse.Contains("SUBMIT_ACCEPTED"))
                                {
                                    response.IsSuccess = true;
                                    response.ClientMessage = "SMS Send Successfully";
                                    SaveTransactionLog(objFilter, 2, 1, "SMS Send Successfully");
                                }
                            }
                        }
                    }
                }


            }
            catch (SqlException)
            {
                // Errors are reduced to IsSuccess false with no ClientMessage.
                response.IsSuccess = false;
            }
            catch (Exception)
            {
                response.IsSuccess = false;
            }
            return response;
        }

        /// <summary>
        /// Converts URL-safe base64 to the standard alphabet and pads the length to a multiple of
        /// four. Example: "-_8" becomes "+/8", padded to 4*((3+3)/4) = 4 characters as "+/8=". A
        /// null input throws.
        /// </summary>
        public static byte[] DecodeUrlBase64(string s)
        {
            s = s.Replace('-', '+').Replace('_', '/').PadRight(4 * ((s.Length + 3) / 4), '=');
            return Convert.FromBase64String(s);
        }
        /// <summary>
        /// Writes one log row. The procedure name has no database prefix, so it resolves in the
        /// default database of Constants' connection. Keys already carry '@' and are used as given.
        /// </summary>
        private int SaveTransactionLog(SendInstanceAlert objFilter, int _Alert_Type, int _Status, string _Remark)
        {
            string strSP = "SP_Event_Transaction_Insert_log";
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("@Transaction_Id", 0);
            data.Add("@GUID", objFilter.GUID);
            data.Add("@Schedule_Date", DBNull.Value);
            data.Add("@Event_Id", 0);
            data.Add("@Template_Id", 0);
            // Null strings become "" because a parameter whose value is null is not sent at all,
            // and the procedure would then report it as not supplied.
            data.Add("@Subject", string.IsNullOrEmpty(objFilter.Subject) ? "" : objFilter.Subject);
            data.Add("@Message", objFilter.MessageBody);
            data.Add("@Alert_Type", _Alert_Type);
            data.Add("@Alert_From", objFilter.AccountId.ToString());
            data.Add("@Alert_To", string.IsNullOrEmpty(objFilter.ToSend) ? "" : objFilter.ToSend);
            data.Add("@Alert_CC", "");
            data.Add("@Alert_BCC", "");
            data.Add("@User_Name", objFilter.User_Name);
            data.Add("@Ref_Id1", objFilter.Ref_Id1);
            data.Add("@Ref_Id2", objFilter.Ref_Id2);
            data.Add("@AttacheFileName", string.IsNullOrEmpty(objFilter.Attachmentfile) ? "" : objFilter.Attachmentfile);
            data.Add("@TrayId", 0);
            data.Add("@Status", _Status);
            data.Add("@Remark", _Remark);
            int result = 0;
            try
            {

                using (SqlConnection connection = SqlConnectionManager.Instance)
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandTimeout = 180;
                    command.CommandText = strSP;

                    foreach (var key in data.Keys)
                    {
                        command.Parameters.AddWithValue(key, data[key]);
                    }

                    result = command.ExecuteNonQuery();
                }
            }
            catch (SqlException)
            {
                // Any failure is reduced to -1, so a logging error never changes the outcome the
                // calling send reports.
                result = -1;
            }
            catch
            {
                result = -1;
            }

            return result;
        }

        /// <summary>
        /// POSTs an empty form body; all data travels in the query string of strURL. Only the first
        /// response line is returned, or null for an empty body. A non-success HTTP status throws
        /// WebException, which the callers catch.
        /// </summary>
        public static string? MakeWebRequest(string strURL)
        {
            string strResponse = "";
            string strPostData = "";
            StreamWriter myWriter = null;
            Uri url = new Uri(strURL);
            string BaseURL = url.AbsoluteUri;

            System.Net.WebRequest objRequest = System.Net.HttpWebRequest.Create(strURL) as System.Net.HttpWebRequest;
            objRequest.Method = "POST";
            objRequest.ContentType = "application/x-www-form-urlencoded";
            myWriter = new StreamWriter(objRequest.GetRequestStream());
            myWriter.Write(strPostData);
            myWriter.Close();
            System.Net.WebResponse objResponse = objRequest.GetResponse();
            using (StreamReader sr =
               new StreamReader(objResponse.GetResponseStream()))
            {
                strResponse = sr.ReadLine();
                sr.Close();
            }
            return strResponse;
        }

        /// <summary>
        /// Returns nothing; failures propagate to the caller.
        /// </summary>
        public void AllMarkRead_Notification(Dictionary<string, object> objData)
        {
            string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_Web_AllMarkRead_Notification";
            using (SqlConnection connection = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        command.ExecuteNonQuery();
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
        }
        /// <summary>
        /// Returns nothing; failures propagate to the caller.
        /// </summary>
        public void MarkRead_Notification(Dictionary<string, object> objData)
        {
            string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_Web_MarkRead_Notification";
            using (SqlConnection connection = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        command.ExecuteNonQuery();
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
        }
        /// <summary>
        /// Fills a DataTable directly, so only the first result set is kept. A procedure with no
        /// result set yields an empty table instead of throwing.
        /// </summary>
        public DataTable GeAlert_Log(Dictionary<string, object> objData)
        {
            string strSP = DatabaseNames.HighriseAlerts + ".." + "SP_Web_GeAlert_Log";

            DataTable dt = new DataTable();

            using (SqlConnection connection = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.CommandTimeout = 180;
                        command.CommandText = strSP;

                        command.Parameters.Clear();
                        foreach (var kvp in objData)
                        {
                            command.Parameters.AddWithValue("@" + kvp.Key, kvp.Value.ToString());
                        }
                        using (SqlDataAdapter da = new SqlDataAdapter(command))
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
