/*
 * Returns installation details and applies SQL script files to the database reached through the
 * "HighriseConnectionString" configuration entry. GetInstallationDetails runs a stored procedure
 * with dictionary parameters and returns its first result set. ExecuteSQL reads a script file,
 * cuts it into batches at lines that hold only GO, and runs each non-blank batch in file order on
 * one open connection. A failing batch rethrows and stops the run. No transaction wraps the
 * batches, so the batches that ran before the failure stay applied.
 */
using HighriseAPI.Models.DataModel.Interface;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace HighriseAPI.Models.DataModel
{
    public class PatchRepo : IPatchRepo
    {       
        public PatchRepo(IConfiguration _config)
        {
            Config = _config;
        }
        public IConfiguration Config { get; }
        public DataTable GetInstallationDetails(Dictionary<string, object> objData)
        {
          
            string StoreProcedure = "Admintool..SP_Web_GetInstallationDetails";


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
                            // Each value is passed as its string form under "@" plus its key, so
                            // the values must be non-null.
                            cmd.Parameters.AddWithValue("@" + keyValues.Key, keyValues.Value.ToString());
                        }

                        using (var da = new SqlDataAdapter(cmd))
                        {
                            da.Fill(ds);
                        }
                       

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
            return ds.Tables[0];
        }
        public void ExecuteSQL(string SourcePath, string filename)
        {
            using (SqlConnection connection = new SqlConnection(this.Config.GetConnectionString("HighriseConnectionString")))
            {
                try
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }

                    // Path.Combine joins the folder and the file name. ReadAllText honours a
                    // byte-order mark if one is present, and Encoding.Default decides how the text
                    // is read otherwise.
                    var SqlContent = File.ReadAllText(Path.Combine(SourcePath, filename), Encoding.Default);
                    
                    // GO is a batch separator understood by client tools, not by SQL Server, so
                    // the script is split on lines containing only GO, in any case and with
                    // surrounding spaces allowed. For example, "A\nGO\nB" yields the batches "A\n"
                    // and "\nB".
                    IEnumerable<string> commandStrings = Regex.Split(SqlContent, @"^\s*GO\s*$",RegexOptions.Multiline | RegexOptions.IgnoreCase);
                    foreach (string commandString in commandStrings)
                    {
                        // Blank pieces, such as the text after a trailing GO, are skipped because
                        // ExecuteNonQuery throws when CommandText is empty.
                        if (!string.IsNullOrWhiteSpace(commandString.Trim())) 
                        {
                            using (SqlCommand cmd = new SqlCommand(commandString, connection))
                            {
                                // Each batch runs with the default 30-second command timeout,
                                // because no CommandTimeout is set here.
                                cmd.ExecuteNonQuery();
                            }
                        }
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
    }
}
