/*
 * Wraps the stored procedures behind login, session handling, module and menu lists, license
 * activation and login notifications. Each method opens its own SqlConnection from the
 * "HighriseConnectionString" setting in Config and builds a database..procedure name. It then runs
 * a 180-second stored-procedure command and either fills a DataTable or DataSet with the results
 * or calls ExecuteNonQuery for an affected-row count. Methods that take a Dictionary turn each key
 * into an "@key" parameter; the others bind named parameters from their arguments or an SPCall.
 * Only the configuration is shared between calls, so the methods need no particular call order.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.Cors;
using HighriseAPI.Models.Entity;
using HighriseAPI.Models.DataModel.Interface;
using System.Data.SqlClient;

namespace HighriseAPI.Models.DataModel
{
    /// <summary>
    /// Keeps no per-call data in fields; everything a method needs comes from its arguments and the
    /// connection string looked up on that call.
    /// </summary>
    public class AuthenticationRepo : IAuthenticationRepo
    {
        /// <summary>
        /// The connection string is looked up on every call rather than stored here, so each method
        /// reads whatever the configuration holds at that moment.
        /// </summary>
        public AuthenticationRepo(IConfiguration _config)
        {
            Config = _config;
        }
        /// <summary>
        /// Read-only after construction; every method reads it only to get the connection string.
        /// </summary>
        public IConfiguration Config { get; }

        #region GetUser
        /// <summary>
        /// Runs the login procedure with the ten fields of objLogin and returns its first result
        /// set; no outcome is decided here, so the caller must read the rows to learn whether the
        /// login matched.
        /// </summary>
        public DataTable GetUser(Login objLogin)
        {
            // The empty schema between the two dots makes SQL Server look the procedure up in the
            // caller's default schema of the named database.
            var credentialCall = "Admintool" + ".." + "SP_Web_Login";
            DataTable dt = new DataTable();
            // Reads the same connection string that the next line reads again for the connection
            // itself.
            var con = Config.GetConnectionString("HighriseConnectionString");
            // The using block disposes the connection even when Open or Fill throws, which returns
            // it to the pool.
            using (var Conn = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    // Opened explicitly; Fill leaves a connection it did not open still open, and
                    // the using block closes it.
                    Conn.Open();
                    using (var cmd = Conn.CreateCommand())
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        // Raises the limit from the 30-second SqlCommand default to 180 seconds; a
                        // longer run ends in a SqlException timeout.
                        cmd.CommandTimeout = 180;
                        cmd.CommandText = credentialCall;
                        cmd.Parameters.Clear();
                        // Each value's SQL type is inferred from its runtime type. A null property
                        // leaves the parameter with no value, which SQL Server treats as not
                        // supplied, so the call fails unless the procedure declares a default.
                        cmd.Parameters.AddWithValue("@UserName", objLogin.UserName);
                        cmd.Parameters.AddWithValue("@OrgCode", objLogin.OrgCode);
                        cmd.Parameters.AddWithValue("@AuthKey", objLogin.AuthKey);
                        cmd.Parameters.AddWithValue("@SessionUserId", objLogin.SessionUserId);
                        cmd.Parameters.AddWithValue("@SessionLogId", objLogin.SessionLogId);
                        cmd.Parameters.AddWithValue("@ModuleId", objLogin.ModuleId);
                        cmd.Parameters.AddWithValue("@IPAddress", objLogin.IPAddress);
                        cmd.Parameters.AddWithValue("@MachineName", objLogin.MachineName);
                        cmd.Parameters.AddWithValue("@Browser", objLogin.Browser);
                        cmd.Parameters.AddWithValue("@Password", objLogin.Password);
                        using (var adpt = new SqlDataAdapter(cmd))
                        {
                            // Fill into a DataTable loads only the first result set; any further
                            // result sets from the procedure are dropped.
                            adpt.Fill(dt);
                        }
                    }
                }
                catch (Exception)
                {
                    // A bare throw keeps the original stack trace, so callers see the SqlException
                    // from Open, the timeout or the procedure unchanged.
                    throw;
                }
                finally
                {
                    // Runs before the using block's Dispose; either one alone closes the
                    // connection and returns it to the pool.
                    Conn.Close();
                }
            }
            // Returns an empty table with no columns if the procedure produced no result set.
            return dt;
        }

        #endregion
        #region GetModuleList
        /// <summary>
        /// Runs the module-list procedure with caller-chosen parameters and returns its first
        /// result set.
        /// </summary>
        public DataTable GetModuleList(Dictionary<string, object> objData)
        {
            var proc = "Admintool" + ".." + "SP_Web_GetModules";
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
                        // Each entry becomes a parameter named "@" + key holding the value's
                        // ToString(), so every value travels as a string; for example {"UserId":
                        // 42} binds @UserId = "42". A null value throws NullReferenceException
                        // before the call, an empty dictionary sends no parameters, and keys must
                        // match the procedure's parameter names.
                        foreach (var item in objData)
                            cmd.Parameters.AddWithValue("@" + item.Key, item.Value.ToString());
                        using (var adpt = new SqlDataAdapter(cmd))
                            adpt.Fill(ds);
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
            // Only the first table is returned; if the procedure returns no result set, Tables[0]
            // throws IndexOutOfRangeException.
            return ds.Tables[0];
        }
        #endregion
        #region GetSubscribedMenuList
        /// <summary>
        /// Loads the module-wise menu list using the same dictionary binding as GetModuleList and
        /// returns only the first result set.
        /// </summary>
        public DataTable GetSubscribedMenuList(Dictionary<string, object> objData)
        {
            var proc = "Admintool" + ".." + "sp_Web_LoadModuleWiseMenu";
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
                        // Same "@" + key string binding as GetModuleList, with the same null-value
                        // and name-matching rules.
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
            // Throws IndexOutOfRangeException when the procedure returns no result set.
            return ds.Tables[0];
        }
        #endregion
        #region GetSubscribedModuleList
        /// <summary>
        /// Loads the modules subscribed by a user, bound from the dictionary, and returns only the
        /// first result set.
        /// </summary>
        public DataTable GetSubscribedModuleList(Dictionary<string, object> objData)
        {
            var proc = "Admintool" + ".." + "SP_Web_LoadSubscribedModulesByUserId";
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
                        using (var adpt = new SqlDataAdapter(cmd))
                        {
                            adpt.Fill(ds);
                        }
                    }
                }
                catch (Exception)  { throw; }
                finally { Conn.Close(); }
            }
            // Throws IndexOutOfRangeException when the procedure returns no result set.
            return ds.Tables[0];
        }
        #endregion
        #region License_Activation_InsertUpdate
        /// <summary>
        /// Sends a license key and its activation details to the activation procedure and returns
        /// the first result set as a DataTable.
        /// </summary>
        public DataTable License_Activation_InsertUpdate(string License_Key, string Activation_Details)
        {
            // Names a different database from the AdminTool methods but goes through the same
            // connection string, so that login must be able to reach both databases.
            var proc = "TeldarexAdmin" + ".." + "Sp_License_Activation_InsertUpdate";
            DataTable dt = new DataTable();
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
                        cmd.Parameters.AddWithValue("@License_Key", License_Key);
                        cmd.Parameters.AddWithValue("@Activation_Details", Activation_Details);
                        using (var adpt = new SqlDataAdapter(cmd))
                        {
                            adpt.Fill(dt);
                        }
                    }
                }
                catch (Exception) { throw; }
                finally { Conn.Close(); }
            }
            return dt;
        }
        #endregion
        #region License_MenuSubcription_InsertUpdate
        /// <summary>
        /// Writes a license's menu subscriptions in one round trip by sending dt as a table-valued
        /// parameter, and returns the affected-row count.
        /// </summary>
        public int License_MenuSubcription_InsertUpdate(string License_Key, DataTable dt)
        {
            // Stays 0 only if ExecuteNonQuery is never reached; a failure before that throws
            // instead of returning.
            int returnVal = 0;
            var proc = "AdminTool" + ".." + "SP_Web_MenuSubcriptionInsertNew1";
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
                        cmd.Parameters.AddWithValue("@LicenseKey", License_Key);
                        // AddWithValue with a DataTable infers SqlDbType.Structured, so dt is sent
                        // as a table-valued parameter; its columns must match the procedure's
                        // table type in count, order and compatible types.
                        cmd.Parameters.AddWithValue("@Typ_MS", dt);
                        // ExecuteNonQuery returns the rows affected, summed over the procedure's
                        // statements, or -1 when the procedure sets NOCOUNT ON; a result of 0 or
                        // -1 therefore does not by itself signal failure.
                        returnVal = cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception) { throw; }
                finally { Conn.Close(); }
            }
            return returnVal;
        }

        #endregion
        #region GetModuleListByUserId
        /// <summary>
        /// Looks up the modules for one user and right id, both bound as strings, and returns the
        /// first result set.
        /// </summary>
        public DataTable GetModuleListByUserId(string UserId, string RightId)
        {
            var proc = "Admintool" + ".." + "SP_Web_GetModuleList_ByUserId";
            DataTable dt = new DataTable();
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
                        cmd.Parameters.AddWithValue("@UserId", UserId);
                        // The parameter name includes an underscore even though the method
                        // argument does not.
                        cmd.Parameters.AddWithValue("@Right_Id", RightId);
                        using (var adpt = new SqlDataAdapter(cmd))
                        {
                            adpt.Fill(dt);
                        }
                    }
                }
                catch (Exception) { throw; }
                finally { Conn.Close(); }
            }
            return dt;
        }
        #endregion

        #region License_Usage_Type1
        /// <summary>
        /// Returns the whole DataSet so the caller can read every result set the usage procedure
        /// produces, for example ds.Tables[1] for a second one.
        /// </summary>
        public DataSet License_Usage_Type1(string License_Key, string User_Name, string IPAddress, string BrowserFingerPrintKey)
        {
            var proc = "AdminTool" + ".." + "SP_Web_License_Usage_Type1";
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
                        cmd.Parameters.AddWithValue("@License_Key", License_Key);
                        cmd.Parameters.AddWithValue("@User_Name", User_Name);
                        cmd.Parameters.AddWithValue("@IPAddress", IPAddress);
                        cmd.Parameters.AddWithValue("@BrowserFingerPrintKey", BrowserFingerPrintKey);
                        using (var adpt = new SqlDataAdapter(cmd))
                        {
                            adpt.Fill(ds);
                        }
                    }
                }
                catch (Exception) { throw; }
                finally { Conn.Close(); }
            }
            // The DataSet has no tables if the procedure returned no result set; callers must
            // check Tables.Count before indexing.
            return ds;
        }
        #endregion
        #region KillOldSession
        /// <summary>
        /// Runs the old-session procedure with dictionary-built string parameters and returns the
        /// first result set; any later result sets are dropped by Fill.
        /// </summary>
        public DataTable KillOldSession(Dictionary<string, object> objData)
        {
            var proc = "Admintool" + ".." + "SP_Web_KillOldSession";
            DataTable dt = new DataTable();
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
                        using (var adpt = new SqlDataAdapter(cmd))
                        {
                            adpt.Fill(dt);
                        }
                    }
                }
                catch { throw; }
                finally { Conn.Close(); }
            }
            return dt;
        }
        #endregion
        #region UpdateLoginStatus
        /// <summary>
        /// Runs the login-status update with dictionary-built string parameters and returns
        /// whatever first result set the procedure selects.
        /// </summary>
        public DataTable UpdateLoginStatus(Dictionary<string, object> objData)
        {
            var proc = "Admintool" + ".." + "SP_Web_UpdateLogin";
            DataTable dt = new DataTable();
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
                        using (var adpt = new SqlDataAdapter(cmd))
                        {
                            adpt.Fill(dt);
                        }
                    }
                }
                catch (Exception) { throw; }
                finally { Conn.Close(); }
            }
            return dt;
        }
        #endregion

        #region Getlicactivationdetails
        /// <summary>
        /// Reads the activation details stored for one license key and returns the first result
        /// set.
        /// </summary>
        public DataTable Getlicactivationdetails(string License_Key)
        {
            var proc = "TELDAREXAdmin" + ".." + "SP_Web_GetLicense_ActivationDetails";
            DataTable dt = new DataTable();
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
                        cmd.Parameters.AddWithValue("@License_Key", License_Key);
                        using (var adpt = new SqlDataAdapter(cmd))
                        {
                            adpt.Fill(dt);
                        }
                    }
                }
                catch (Exception) { throw; }
                finally { Conn.Close(); }
            }
            return dt;
        }
        #endregion

        #region Membership_UpdateUserInfo
        /// <summary>
        /// Passes one login attempt's outcome and lockout settings to the membership update
        /// procedure and returns the affected-row count.
        /// </summary>
        public int Membership_UpdateUserInfo(string ApplicationName, string UserName, bool IsPasswordCorrect, bool UpdateLastLoginActivityDate, int MaxInvalidPasswordAttempts, int PasswordAttemptWindow, DateTime CurrentTimeUtc, DateTime LastLoginDate, DateTime LastActivityDate)
        {
            int returnVal = 0;
            var proc = "Admintool" + ".." + "aspnet_Membership_UpdateUserInfo";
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
                        cmd.Parameters.AddWithValue("@ApplicationName", ApplicationName);
                        cmd.Parameters.AddWithValue("@UserName", UserName);
                        // Booleans are sent as bit values, 1 for true and 0 for false.
                        cmd.Parameters.AddWithValue("@IsPasswordCorrect", IsPasswordCorrect);
                        cmd.Parameters.AddWithValue("@UpdateLastLoginActivityDate", UpdateLastLoginActivityDate);
                        // Sent as an int; this method applies no lockout rule itself and passes
                        // the limit and window unchanged.
                        cmd.Parameters.AddWithValue("@MaxInvalidPasswordAttempts", MaxInvalidPasswordAttempts);
                        cmd.Parameters.AddWithValue("@PasswordAttemptWindow", PasswordAttemptWindow);
                        // AddWithValue maps DateTime to SqlDbType.DateTime, whose range excludes
                        // DateTime.MinValue, so an unset date fails with an overflow error before
                        // the procedure runs.
                        cmd.Parameters.AddWithValue("@CurrentTimeUtc", CurrentTimeUtc);
                        cmd.Parameters.AddWithValue("@LastLoginDate", LastLoginDate);
                        cmd.Parameters.AddWithValue("@LastActivityDate", LastActivityDate);
                        // Same count meaning as in License_MenuSubcription_InsertUpdate: -1 is
                        // possible under NOCOUNT ON.
                        returnVal = cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception) { throw; }
                finally { Conn.Close(); }
            }
            return returnVal;
        }
        #endregion

        #region GetProcessList_ByUserId
        /// <summary>
        /// Loads the process list for a user with dictionary-built string parameters and returns
        /// the first result set.
        /// </summary>
        public DataTable GetProcessList_ByUserId(Dictionary<string, object> objData)
        {
            // The database part of the name comes from DatabaseNames.AdminTool instead of a
            // literal.
            var proc = DatabaseNames.AdminTool + ".." + "SP_Web_GetProcessList_ByUserId";
            DataTable dt = new DataTable();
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

                        using (var adpt = new SqlDataAdapter(cmd))
                        {
                            adpt.Fill(dt);
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                finally { Conn.Close(); }
            }
            return dt;
        }
        #endregion

        #region GetPageSecurity_ByUserId
        /// <summary>
        /// Loads page security settings for a user with dictionary-built string parameters and
        /// returns the first result set.
        /// </summary>
        public DataTable GetPageSecurity_ByUserId(Dictionary<string, object> objData)
        {
            var proc = DatabaseNames.AdminTool + ".." + "SP_Web_GetPageSecurity_ByUserId";
            DataTable dt = new DataTable();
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
                        using (var adpt = new SqlDataAdapter(cmd))
                        {
                            adpt.Fill(dt);
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                finally { Conn.Close(); }
            }
            return dt;
        }
        #endregion

        #region UpdateLicenseKey
        /// <summary>
        /// Runs the license-key update with dictionary-built string parameters and returns the
        /// affected-row count, which can be -1 under NOCOUNT ON.
        /// </summary>
        public int UpdateLicenseKey(Dictionary<string, object> objData)
        {
            int returnVal = 0;
            var proc = DatabaseNames.AdminTool + ".." + "SP_Web_UpdateLicenseKey";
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
                        returnVal = cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception) { throw; }
                finally { Conn.Close(); }
            }
            return returnVal;
        }
        #endregion

        #region SaveLoginNotification
        /// <summary>
        /// Inserts a login notification from an SPCall. It returns the ExecuteNonQuery count, or -1
        /// when any exception occurs, including a failed connection.
        /// </summary>
        public int SaveLoginNotification(SPCall objData)
        {
            var SP = DatabaseNames.AdminTool + ".." + "SP_HighriseERP_Notification_Insert";
            // Holds the affected-row count rather than an inserted identity; it stays -1 when
            // something throws before ExecuteNonQuery returns.
            int ID = -1;
            try
            {
                using (var conn = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
                {
                    conn.Open();
                    using (var cmd = conn.CreateCommand())
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandTimeout = 180;
                        cmd.CommandText = SP;
                        // Parameter names and values come entirely from
                        // objData.PrepareSqlParameters(); no Clear is needed because the command
                        // is new.
                        cmd.Parameters.AddRange(objData.PrepareSqlParameters());
                        ID = cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                // The message is read and discarded and the exception is not rethrown, so the
                // caller sees only the -1 result.
                e.Message.ToString();
            }
            return ID;
        }
        #endregion

        #region GetLoginNotificationList
        /// <summary>
        /// Returns every result set of the notification dashboard procedure as one DataSet, bound
        /// from the dictionary.
        /// </summary>
        public DataSet GetLoginNotificationList(Dictionary<string, object> objData)
        {
            var proc = DatabaseNames.AdminTool + ".." + "SP_HighriseERP_Notification_Dashbord";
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

                        using (var adpt = new SqlDataAdapter(cmd))
                        {
                            adpt.Fill(ds);
                        }
                    }
                }
                catch (Exception) { throw; }
                finally { Conn.Close(); }
            }
            // Contains no tables if the procedure returns no result set.
            return ds;
        }
        #endregion


        #region SaveLoginNotificationLog
        /// <summary>
        /// Inserts a notification action record in the same way as SaveLoginNotification, returning
        /// the affected-row count or -1 on any exception.
        /// </summary>
        public int SaveLoginNotificationLog(SPCall objData)
        {
            var SP = DatabaseNames.AdminTool + ".." + "SP_HighriseERP_Notification_Action_Insert";
            int ID = -1;
            try
            {
                using (var conn = new SqlConnection(Config.GetConnectionString("HighriseConnectionString")))
                {
                    conn.Open();
                    using (var cmd = conn.CreateCommand())
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandTimeout = 180;
                        cmd.CommandText = SP;
                        cmd.Parameters.AddRange(objData.PrepareSqlParameters());
                        ID = cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                // Swallows the exception as in SaveLoginNotification, so failures surface only as
                // -1.
                e.Message.ToString();
            }
            return ID;
        }
        #endregion
    }
}
