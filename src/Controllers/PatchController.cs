/*
 * Applies downloaded patches to the application folders that sit beside this service's own folder,
 * in step with a remote update server. Most endpoints forward the caller's request to that server
 * as JSON over WebClient and return its BaseResponse. ExecutePatch asks the server for a patch's
 * status, then runs ExecutePatchDetails, which downloads the patch zip and unpacks it. It then
 * reads the HighrisePatch.xml manifest, backs up and replaces application files, and runs SQL
 * scripts. Finally ExecutePatch reports the outcome back through UpdateHighrisePatchStatus. The
 * patch steps write progress through HotfixLogMessage to a daily log file, and their failures
 * become numbered messages instead of thrown exceptions.
 */
using HighriseAPI.Filters;
using HighriseAPI.Helpers;
using HighriseAPI.Models.DataModel.Interface;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Threading.Tasks;
using System.Net;
using Newtonsoft.Json;
using HighriseAPI.Models.Entity;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.Xml;

namespace HighriseAPI.Controllers
{
    /// <summary>
    /// Actions are reached at Patch/&lt;method name&gt;; [AllowAnonymous] on an action lifts the
    /// [Authorize] requirement for that action.
    /// </summary>
    [Route("[controller]/[action]")]
    [ApiController]
    [Authorize]
    [CustomAuthorize]
    public class PatchController : ControllerBase
    {
        /// <summary>
        /// Static, so all controller instances share it, and each constructor call replaces it with
        /// a new HotfixLogger. Only InstallationDetails logs through it; the patch steps log
        /// through HotfixLogMessage.
        /// </summary>
        private static HotfixLogger _logger;
        private readonly IConfiguration configuration;
        /// <summary>
        /// Sent as PatchVersion by GetHighrisePatches, overwriting any value the caller supplied.
        /// </summary>
        private readonly string GlobalPatchVersion = "33.0.0";
        /// <summary>
        /// Its ContentRootPath anchors the AppLog folder. The parent of that root holds the patch
        /// work area and the module folders that get patched.
        /// </summary>
        private readonly Microsoft.AspNetCore.Hosting.IWebHostEnvironment _webHostEnvironment;

        public PatchController(IPatchRepo _PatchRepo, IConfiguration _configuration, Microsoft.AspNetCore.Hosting.IWebHostEnvironment webHostEnvironment)
        {
            PatchRepo = _PatchRepo;
            configuration = _configuration;
            this._webHostEnvironment = webHostEnvironment;
            _logger = new HotfixLogger(this._webHostEnvironment);
        }

        public IPatchRepo PatchRepo { get; }


        #region Patch Method

        /// <summary>
        /// Gets an access token for this installation from the update server, but only after the
        /// Installation_Id setting matches the first row of the installation table. A missing
        /// setting converts to 0 and fails the check, while a non-numeric one throws and is caught
        /// below as #1052. For example, setting 7 and stored 7 forward the request. Setting 7 and
        /// stored 8 return the fixed #1052 message with no server call.
        /// </summary>
        [HttpPost]
        [AllowAnonymous]
        public async Task<BaseResponse> InstallationDetails(Dictionary<string, string> objData)
        {
            BaseResponse response = new BaseResponse();

            int CurrentInstallationID = 0;
            try
            {
                CurrentInstallationID = Convert.ToInt32(configuration.GetSection("Installation_Id").Value);
                if (CurrentInstallationID > 0)
                {
                    Dictionary<string, object> objParameters = new Dictionary<string, object>();
                    // The repository gets an empty parameter set, and only column Installation_Id
                    // of row 0 is compared; any further rows are ignored.
                    DataTable objDT = PatchRepo.GetInstallationDetails(objParameters);

                    if (objDT.Rows.Count > 0)
                    {
                        int InstallationID = Convert.ToInt32(objDT.Rows[0]["Installation_Id"]);


                        if (CurrentInstallationID == InstallationID)
                        {
                            // The caller's whole dictionary is forwarded with this key added or
                            // overwritten, so the server sees the ID the table confirmed. This key
                            // is spelled InstallationId, while ExecutePatch reads Installation_Id.
                            objData["InstallationId"] = Convert.ToString(CurrentInstallationID);

                            
                            // Every server call builds on this base and appends its own endpoint
                            // name; a configured value ending in a slash yields a double slash
                            // here.
                            string highrisepatchserver = configuration["HighriseUpdateServer"] + "/CoreAPI/Patch";

                            using (WebClient client = new WebClient())
                            {
                                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                                client.Encoding = Encoding.UTF8;

                                try
                                {
                                    // UploadString sends a POST and blocks until the reply
                                    // arrives. The server's JSON reply becomes the whole response,
                                    // so IsSuccess, Data and ClientMessage are all the server's.
                                    string resp = client.UploadString(highrisepatchserver+"/GetHighrisePatchAccessToken", JsonConvert.SerializeObject(objData));
                                    response = JsonConvert.DeserializeObject<BaseResponse>(resp);
                                }
                                catch (Exception ex)
                                {
                                    // Network, HTTP and JSON errors from the server call end here
                                    // as #1051. The outer catch covers local errors such as a
                                    // non-numeric setting or a failed database read.
                                    response.IsSuccess = false;
                                    response.ClientMessage = ErrorHandlingResponse(ex, "1051");
                                    
                                }
                            }
                            
                        }
                        else
                        {
                            response.IsSuccess = false;
                            response.ClientMessage = "[#1052] Something Went Wrong,Please contact System Administrator.";
                           
                        }
                    }
                    else
                    {
                        response.IsSuccess = false;
                        response.ClientMessage = "[#1052] Something Went Wrong,Please contact System Administrator.";
                        
                    }
                }
                else
                {
                    response.IsSuccess = false;
                    response.ClientMessage = "[#1052] Something Went Wrong,Please contact System Administrator.";
                    
                }
            }
            catch (Exception ex)
            {
                // ErrorHandlingResponse may pass a SQL Server message through as text for errors
                // numbered 50000 or above; other errors become #1052.
                _logger.Log("InstallationDetails Exception :- " + ex.Message.ToString());
                response.IsSuccess = false;
                response.ClientMessage = ErrorHandlingResponse(ex, "1052");
            }
            return response;
        }

        /// <summary>
        /// Forwards the caller's request to the server's patch list endpoint with PatchVersion
        /// forced, and returns the server's reply. No installation check is made here, unlike
        /// InstallationDetails. Any failure, remote or local, gives the #1053 message.
        /// </summary>
        [HttpPost]
        [AllowAnonymous]
        public async Task<BaseResponse> GetHighrisePatches(Dictionary<string, object> objData)
        {
            BaseResponse response = new BaseResponse();
            try
            {
                string highrisepatchserver = configuration["HighriseUpdateServer"] + "/CoreAPI/Patch";



                // Assigned, not added, so an existing PatchVersion key from the caller is replaced
                // rather than causing a duplicate-key error.
                objData["PatchVersion"] = GlobalPatchVersion;

                using (WebClient client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    client.Encoding = Encoding.UTF8;


                    try
                    {
                        
                        string resp = client.UploadString(highrisepatchserver+"/GetHighrisePatches",
                                                    JsonConvert.SerializeObject(Extensions.ConvertJsonElements(objData)));

                        response = JsonConvert.DeserializeObject<BaseResponse>(resp);
                        
                       
                    }
                    catch (Exception ex)
                    {
                        response.IsSuccess = false;
                        response.ClientMessage = ErrorHandlingResponse(ex, "1053");
                        
                    }

                }
            }
            catch (Exception ex)
            {
                response.IsSuccess = false;
                response.ClientMessage = ErrorHandlingResponse(ex, "1053");
            }

            return response;
        }

        /// <summary>
        /// Applies one named patch end to end: asks the server for its status, applies it locally
        /// if the status allows, then reports the local result back. The keys Patch_Name,
        /// AccessToken, Installation_Id, UserName and GUID are read before the try block. A missing
        /// key or a null value therefore throws out of the action instead of becoming a
        /// BaseResponse.
        /// </summary>
        [HttpPost]
        public async Task<BaseResponse> ExecutePatch(Dictionary<string, object> objData)
        {
            string Patch_Name = objData["Patch_Name"].ToString();
            string AccessToken = objData["AccessToken"].ToString();
            string InstallationId = objData["Installation_Id"].ToString();
            string CreatedBy = objData["UserName"].ToString();
            string Guid = objData["GUID"].ToString();

            // Start and end banners bracket each run in the daily log, so one run's lines can be
            // found by patch name.
            HotfixLogMessage("-------------------------------------------------------PatchExecution Start [" + Patch_Name + "]---------------------------------");

            BaseResponse response = new BaseResponse();
            try
            {
                string highrisepatchserver = configuration["HighriseUpdateServer"] + "/CoreAPI/Patch";


                
                using (WebClient client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    client.Encoding = Encoding.UTF8;


                    try
                    {
                        Dictionary<string, object> objPatch = new Dictionary<string, object>();
                        objPatch.Add("AccessToken", AccessToken);
                        objPatch.Add("Installation_Id", InstallationId);
                        objPatch.Add("Patch_Name", Patch_Name);

                        // The status request carries only the token, installation ID and patch
                        // name; the reply's Data field holds the status as a string.
                        string resp = client.UploadString(highrisepatchserver+"/GetHighrisePatchStatus",
                                                    JsonConvert.SerializeObject(Extensions.ConvertJsonElements(objPatch)));

                        response = JsonConvert.DeserializeObject<BaseResponse>(resp);

                        // If the server answers with IsSuccess false, none of the branches below
                        // run and the server's reply is returned as it came.
                        if (response.IsSuccess)
                        {
                            // Status values: "0" applies fresh, "1" refuses as already applied,
                            // and "2" reapplies after clearing the earlier extracted folder. Any
                            // other value, including null, ends with #1055 and no local work.
                            if (response.Data == "0")
                            {
                                //0-Pending
                                HotfixLogMessage("HighrisePatch Status [0-New Patch]");

                                // Flag 0 makes ExecutePatchDetails create the work folder without
                                // deleting anything from an earlier extraction.
                                response = ExecutePatchDetails(Patch_Name, 0);

                                Dictionary<string, object> objPatchStatus = new Dictionary<string, object>();
                                objPatchStatus.Add("AccessToken", AccessToken);
                                objPatchStatus.Add("Installation_Id", InstallationId);
                                objPatchStatus.Add("Patch_Name", Patch_Name);
                                objPatchStatus.Add("Created_By", CreatedBy);
                                objPatchStatus.Add("GUID", Guid);

                                // The step-specific message from ExecutePatchDetails, such as
                                // [1056] for a failed download, is replaced by a generic one here
                                // and survives only in the log file. The server is told Status 1
                                // on success and 2 on failure.
                                if (response.IsSuccess)
                                {
                                    objPatchStatus.Add("Message", "Patch Updated Successfully");
                                    objPatchStatus.Add("Status", 1);
                                    // Reporting failures are only logged inside
                                    // UpdateHighrisePatchStatus, so the local result below is
                                    // returned whether or not the server recorded it.
                                    UpdateHighrisePatchStatus(objPatchStatus);
                                    response.IsSuccess = true;
                                    response.ClientMessage = "Patch Updated Successfully";
                                }
                                else
                                {
                                    objPatchStatus.Add("Message", "Error While Updating Patch");
                                    objPatchStatus.Add("Status", 2);
                                    UpdateHighrisePatchStatus(objPatchStatus);
                                    response.IsSuccess = false;
                                    response.ClientMessage = "Error While Updating Patch";
                                   
                                }



                            }
                            else if (response.Data == "1")
                            {
                                //1- Already Applied
                                HotfixLogMessage("HighrisePatch Status [1-Patch already Applied]");

                                // Returned with IsSuccess false, and nothing on disk or in the
                                // database is touched.
                                response.IsSuccess = false;
                                response.ClientMessage = "Patch Already Updated....";
                                
                            }
                            else if (response.Data == "2")
                            {
                                //2-Pending Reapply
                                HotfixLogMessage("HighrisePatch Status [2-Reapply Patch]");

                                // Flag 1 deletes the earlier extracted patch folder, including its
                                // HighrisePatchBackup, before downloading again. The backup taken
                                // in this run then reflects the files as they are now. Reporting
                                // then follows the same rules as the new-patch branch.
                                response = ExecutePatchDetails(Patch_Name, 1);

                                Dictionary<string, object> objPatchStatus = new Dictionary<string, object>();
                                objPatchStatus.Add("AccessToken", AccessToken);
                                objPatchStatus.Add("Installation_Id", InstallationId);
                                objPatchStatus.Add("Patch_Name", Patch_Name);
                                objPatchStatus.Add("Created_By", CreatedBy);
                                objPatchStatus.Add("GUID", Guid);

                               
                                if (response.IsSuccess)
                                {
                                    objPatchStatus.Add("Message", "Patch Updated Successfully");
                                    objPatchStatus.Add("Status", 1);
                                    UpdateHighrisePatchStatus(objPatchStatus);
                                    response.IsSuccess = true;
                                    response.ClientMessage = "Patch Updated Successfully";

                                }
                                else
                                {
                                    objPatchStatus.Add("Message", "Error While Updating Patch");
                                    objPatchStatus.Add("Status", 2);
                                    UpdateHighrisePatchStatus(objPatchStatus);
                                    response.IsSuccess = false;
                                    response.ClientMessage = "Error While Updating Patch";
                                   
                                }


                            }
                            else
                            {
                                //3-Expired
                                HotfixLogMessage("HighrisePatch Status [else-Subscription expired]");

                                // This case sends no status report to the server.
                                response.IsSuccess = false;
                                response.ClientMessage = "[#1055] Something Went Wrong,Please contact System Administrator.";
                                

                            }
                        }
                        
                    }
                    catch (Exception ex)
                    {
                        // Errors from the status call or from parsing its reply end here as #1054.
                        // ExecutePatchDetails catches its own errors, so its failures arrive as a
                        // returned response instead.
                        HotfixLogMessage("Getting HighrisePatch Status Exception :-" + ex.Message.ToString());
                        response.IsSuccess = false;
                        response.ClientMessage = ErrorHandlingResponse(ex, "1054");
                        
                    }

                }
            }
            catch (Exception ex)
            {
                HotfixLogMessage("Getting HighrisePatch [ExecutePatch] Exception :-" + ex.Message.ToString());
                response.IsSuccess = false;
                response.ClientMessage = ErrorHandlingResponse(ex, "1054");
            }

            HotfixLogMessage("-------------------------------------------------------PatchExecution End [" + Patch_Name + "]---------------------------------");

            return response;
        }


        /// <summary>
        /// Posts a patch run's outcome to the server's status endpoint. Exceptions are only written
        /// to the log, so a failed report never changes the result ExecutePatch returns.
        /// [NonAction] keeps this public method from being routed as an endpoint.
        /// </summary>
        [NonAction]
        public void UpdateHighrisePatchStatus(Dictionary<string, object> objData)
        {
            string highrisepatchserver = configuration["HighriseUpdateServer"] + "/CoreAPI/Patch";

            using (WebClient client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                client.Encoding = Encoding.UTF8;


                try
                {
                    string resp = client.UploadString(highrisepatchserver+"/UpdateHighrisePatchStatus", 
                                                JsonConvert.SerializeObject(Extensions.ConvertJsonElements(objData)));

                }
                catch (Exception ex)
                {
                    HotfixLogMessage("UpdateHighrisePatchStatus Exception :-" + ex.Message.ToString());
                }

            }


            
        }

        /// <summary>
        /// Removes a folder tree bottom-up: files first, then each subfolder recursively, then the
        /// folder itself. Directory.Delete without the recursive flag only removes an empty folder,
        /// so this order is required. A missing path is a no-op. A file that cannot be deleted
        /// throws and stops the removal partway.
        /// </summary>
        [NonAction]
        public static void DeleteexistingPatchDirectory(string path)
        {
            if (Directory.Exists(path))
            {
                //Delete all files from the Directory
                foreach (string file in Directory.GetFiles(path))
                {
                    System.IO.File.Delete(file);
                }
                //Delete all child Directories
                foreach (string directory in Directory.GetDirectories(path))
                {
                    DeleteexistingPatchDirectory(directory);
                }
                //Delete a Directory
                Directory.Delete(path);
            }
        }


        /// <summary>
        /// Does the local work of a patch in fixed steps, and a failure at any step returns its own
        /// numbered message. The steps are: prepare the work folder [1058], download the zip
        /// [1056], unpack it [1057], read the manifest [1059] and reject an empty one [1060]. Then
        /// it backs up the files to be replaced [1061], copies in the new files [1062] and runs the
        /// SQL scripts [1063]. Earlier steps are not undone, so a failure while copying leaves some
        /// files replaced, with originals kept in the patch's HighrisePatchBackup folder.
        /// </summary>
        [NonAction]
        public BaseResponse ExecutePatchDetails(string patch, int reapplyflag)
        {
            string ApplicationRootPath = _webHostEnvironment.ContentRootPath;

            // The trailing separator must go: GetDirectoryName of C:\sites\app\ is C:\sites\app
            // itself, while for C:\sites\app it is C:\sites. That parent folder holds the
            // HighriseUpdateBuild work area and the module folders being patched.
            string batchProcessesFilePath = ApplicationRootPath.TrimEnd(System.IO.Path.DirectorySeparatorChar);
            string batchProcessesInputDirectoryPath = System.IO.Path.GetDirectoryName(batchProcessesFilePath);


            HotfixLogMessage("ApplicationRootPath:- " + ApplicationRootPath);
            HotfixLogMessage("Buildpath:- " + batchProcessesInputDirectoryPath);


            BaseResponse response = new BaseResponse();
            try
            {
                try
                {
                    // A flag other than 0 or 1 runs neither branch. Flag 1 does not create
                    // HighriseUpdateBuild, so the download below needs that folder to exist from
                    // an earlier run.
                    if (reapplyflag == 1)
                    {
                        HotfixLogMessage("Reapply Flag Dileting Patch directory start :- " + batchProcessesInputDirectoryPath + "/HighriseUpdateBuild/" + patch);
                        DeleteexistingPatchDirectory(batchProcessesInputDirectoryPath + "/HighriseUpdateBuild/" + patch);
                        HotfixLogMessage("Reapply Flag Dileting Patch directory end");
                    }
                    if (reapplyflag == 0)
                    {
                        System.IO.Directory.CreateDirectory(batchProcessesInputDirectoryPath + "/HighriseUpdateBuild");
                    }

                }
                catch (Exception ex)
                {
                    HotfixLogMessage("ExecutePatchDetails directory Creation Exception :- " + ex.Message.ToString());
                    response.IsSuccess = false;
                    response.ClientMessage = "[1058] Something went wrong,Please contact System Administrator.";
                    return response;
                }



                //Getting Zip
                HotfixLogMessage("getting zip start");
                // The zip comes from <server>/Patches/<patch>.zip and is saved as
                // <parent>/HighriseUpdateBuild/<patch>.zip.
                string patchfile = patch + ".zip";
                string fileUrl = configuration["HighriseUpdateServer"] + "/Patches/" + patchfile;

                try
                {
                    using WebClient webClient = new WebClient();

                    webClient.DownloadFile(fileUrl, batchProcessesInputDirectoryPath + "/HighriseUpdateBuild/" + patchfile);

                }
                catch (Exception ex)
                {
                    HotfixLogMessage("ExecutePatchDetails Patch Download Exception :- " + ex.Message.ToString());
                    response.IsSuccess = false;
                    response.ClientMessage = "[1056] Something went wrong,Please contact System Administrator.";
                    return response;
                }
                HotfixLogMessage("getting zip end");

                //Create Zip Folder
                HotfixLogMessage("creating unzip start");
                try
                {
                    // Extracts into HighriseUpdateBuild by each entry's own path. The zip must
                    // therefore hold a top-level folder named after the patch, containing
                    // HighrisePatch.xml, the module folders and Database/Scripts. The zip itself
                    // is deleted after extraction.
                    UnZipFiles(batchProcessesInputDirectoryPath + "/HighriseUpdateBuild/" + patchfile, batchProcessesInputDirectoryPath + "/HighriseUpdateBuild", "<ZIP_PASSWORD>", true);
                }
                catch (Exception ex)
                {
                    HotfixLogMessage("ExecutePatchDetails Patch Unzip Exception :- " + ex.Message.ToString());
                    response.IsSuccess = false;
                    response.ClientMessage = "[1057] Something went wrong,Please contact System Administrator.";
                    return response;
                }
                HotfixLogMessage("creating unzip end");

                //Read XML
                HotfixLogMessage("Reading XML start");

                DataTable dt = new DataTable();
                try
                {
                    dt = ReadXMLData(batchProcessesInputDirectoryPath + "/HighriseUpdateBuild/" + patch + "/HighrisePatch.xml");
                }
                catch (Exception ex)
                {
                    HotfixLogMessage("ExecutePatchDetails Patch Reading XML Exception :- " + ex.Message.ToString());
                    response.IsSuccess = false;
                    response.ClientMessage = "[1059] Something went wrong,Please contact System Administrator.";
                    return response;
                }
                HotfixLogMessage("Reading XML end");

                // A manifest yielding no Application or Database rows fails with [1060] before any
                // file or script is touched.
                if (dt.Rows.Count > 0)
                {
                    #region Build Section
                    //Backup
                    DataView dv = new DataView(dt);
                    // The Application rows are walked twice through this same view. Every original
                    // is backed up before any file is replaced, so if copying stops partway, all
                    // the originals are already saved.
                    dv.RowFilter = "Type='Application'";

                    //Backup All Application files Directory
                    HotfixLogMessage("Type='Application' backup start");
                    foreach (DataRowView dvrow in dv)
                    {
                        string dir = dvrow["Directory"].ToString();
                        string fileName = dvrow["FileName"].ToString();

                        // Directory is joined straight to FileName, so it must end with a
                        // separator or be empty. For example, Module M, Directory lib/ and
                        // FileName a.dll give <parent>/M/lib/a.dll.
                        string sourceFilePath = batchProcessesInputDirectoryPath + @"/" + dvrow["Module"].ToString() + @"/" + dir + fileName;
                        // Files the patch adds rather than replaces do not exist yet and are
                        // skipped, so they get no backup.
                        if (System.IO.File.Exists(sourceFilePath)) // Check File Available or Not
                        {
                            try
                            {
                                // Backups mirror the module layout under
                                // <parent>/HighriseUpdateBuild/<patch>/HighrisePatchBackup/.
                                // File.Copy below does not overwrite, so an existing backup file
                                // throws and stops with [1061].
                                string destinationPatchPath = batchProcessesInputDirectoryPath + @"/HighriseUpdateBuild/" + patch + @"/HighrisePatchBackup/" + dvrow["Module"].ToString() + @"/" + dir;


                                if (!Directory.Exists(destinationPatchPath))
                                {
                                    Directory.CreateDirectory(destinationPatchPath);
                                }
                                System.IO.File.Copy(sourceFilePath, destinationPatchPath + fileName);
                            }
                            catch (Exception ex)
                            {
                                HotfixLogMessage("ExecutePatchDetails Patch Backup Build Files Exception :- " + ex.Message.ToString());
                                response.IsSuccess = false;
                                response.ClientMessage = "[1061] Something went wrong,Please contact System Administrator.";
                                return response;
                            }
                        }
                    }
                    HotfixLogMessage("Type='Application' backup end");
                    //Update
                    HotfixLogMessage("Type='Application' update start");
                    foreach (DataRowView dvrow in dv)
                    {
                        string dir = dvrow["Directory"].ToString();
                        string fileName = dvrow["FileName"].ToString();


                        try
                        {
                            // The source is the extracted copy inside the patch folder and the
                            // destination is the live module folder; UpdateBuild joins both to
                            // fileName.
                            string sourceFilePath = batchProcessesInputDirectoryPath + @"/HighriseUpdateBuild/" + patch + @"/" + dvrow["Module"].ToString() + @"/" + dir;

                            string destinationPatchPath = batchProcessesInputDirectoryPath + @"/" + dvrow["Module"].ToString() + @"/" + dir;

                            UpdateBuild(sourceFilePath, destinationPatchPath, fileName);
                        }
                        catch (Exception ex)
                        {
                            HotfixLogMessage("ExecutePatchDetails Patch Update Build Exception :- " + ex.Message.ToString());
                            response.IsSuccess = false;
                            response.ClientMessage = "[1062] Something went wrong,Please contact System Administrator.";
                            return response;
                        }
                    }
                    HotfixLogMessage("Type='Application' update end");


                    HotfixLogMessage("Type='Database' start");
                    DataView dv1 = new DataView(dt);
                    // Database rows run only after every file update, one script per row, from
                    // <parent>/HighriseUpdateBuild/<patch>/Database/Scripts. The loop stops at the
                    // first failing script.
                    dv1.RowFilter = "Type='Database'";
                    foreach (DataRowView dvrow in dv1)
                    {
                        try
                        {
                            string sqlscriptsfilepath = batchProcessesInputDirectoryPath + @"/HighriseUpdateBuild/" + patch + @"/Database/Scripts";

                            PatchRepo.ExecuteSQL(sqlscriptsfilepath, dvrow["Filename"].ToString());
                        }
                        catch (SqlException sqlerr)
                        {
                            HotfixLogMessage("ExecutePatchDetails Patch ExecuteSQL Exception :- " + dvrow["Filename"].ToString() + "---" + sqlerr.Message.ToString());
                            HotfixLogMessage("ExecutePatchDetails Patch ExecuteSQL Exception :- " + dvrow["Filename"].ToString() + "---" + sqlerr.InnerException?.ToString());
                            response.IsSuccess = false;
                            response.ClientMessage = "[1063] Something went wrong,Please contact System Administrator.";
                            return response;
                        }

                    }
                    HotfixLogMessage("Type='Database' end");

                    #endregion

                }
                else
                {
                    HotfixLogMessage("ExecutePatchDetails Patch No Content in XML File");
                    response.IsSuccess = false;
                    response.ClientMessage = "[1060] Something went wrong,Please contact System Administrator.";
                    return response;
                }
                // Reached only when every step ran without returning early.
                response.IsSuccess = true;
            }
            catch (Exception ex)
            {
                // Unlike the numbered step failures, this returns the exception's own message to
                // the caller.
                HotfixLogMessage("ExecutePatchDetails Patch Exception :- " + ex.Message.ToString());
                response.IsSuccess = false;
                response.ClientMessage = ex.Message.ToString();
                return response;
            }

            return response;
        }

        /// <summary>
        /// Copies one file from Sourcepath into DestinationPath, creating the destination folder
        /// and overwriting an existing file. Both paths are joined to FileName by plain
        /// concatenation, so each must end with a separator.
        /// </summary>
        [NonAction]
        public static void UpdateBuild(string Sourcepath, string DestinationPath, string FileName)
        {
            //Copy Files to Actual Build
            if (!Directory.Exists(DestinationPath))
            {
                Directory.CreateDirectory(DestinationPath);
            }

            //Check File Available in Destination
            string tagetfile = DestinationPath + FileName;
            // An existing read-only or hidden target is reset to Normal first so the overwriting
            // copy is not refused. A file that is both takes the first branch, and Normal clears
            // both flags.
            if (System.IO.File.Exists(tagetfile))
            {
                FileInfo info = new FileInfo(tagetfile);
                if (info.IsReadOnly)
                {
                    System.IO.File.SetAttributes(tagetfile, FileAttributes.Normal);
                }
                else if ((info.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                {
                    System.IO.File.SetAttributes(tagetfile, FileAttributes.Normal);
                }
            }

            //File Copy
            System.IO.File.Copy(Sourcepath + FileName, DestinationPath + FileName, true);
        }

        /// <summary>
        /// Flattens the patch manifest into rows of Type, FileName, Directory and Module. The
        /// expected shape is a root HighriseReleaseNote with Application/Module elements (Title
        /// attribute) holding File elements (Name and Directory attributes), plus Database/File
        /// elements (Name attribute). Application rows always come before Database rows.
        /// </summary>
        [NonAction]
        public DataTable ReadXMLData(string XMLFilePath)
        {
            XmlDocument doc = new XmlDocument();
            // A null resolver keeps Load from fetching external entities or DTDs that the file
            // refers to.
            doc.XmlResolver = null;
            doc.Load(XMLFilePath);

            //LogData
            DataTable logdata = new DataTable();
            logdata.Columns.Add("Type");
            logdata.Columns.Add("FileName");
            logdata.Columns.Add("Directory");
            logdata.Columns.Add("Module");

            //Application FIle Details
            if (doc.SelectSingleNode("//Application") != null)
            {
                XmlNodeList xmlnl_apps = doc.DocumentElement.SelectNodes("/HighriseReleaseNote/Application/Module");
                foreach (XmlNode node in xmlnl_apps)
                {
                    // A missing Title, Name or Directory attribute gives a null node and a
                    // NullReferenceException, which ExecutePatchDetails reports as [1059].
                    string modulename = node.Attributes["Title"].Value;


                    XmlNodeList xmlnl_File = node.SelectNodes("./File");

                    if (xmlnl_File != null)
                    {
                        foreach (XmlNode node1 in xmlnl_File)
                        {
                            DataRow dtRow = logdata.NewRow();
                            dtRow["Type"] = "Application";
                            dtRow["FileName"] = node1.Attributes["Name"].Value;
                            dtRow["Directory"] = node1.Attributes["Directory"].Value;
                            dtRow["Module"] = modulename;
                            logdata.Rows.Add(dtRow);
                        }
                    }
                }
            }

            if (doc.SelectSingleNode("//Database") != null)
            {
                XmlNodeList xmlnl_Database = doc.DocumentElement.SelectNodes("/HighriseReleaseNote/Database/File");

                foreach (XmlNode node in xmlnl_Database)
                {
                    DataRow dtRow = logdata.NewRow();
                    dtRow["Type"] = "Database";
                    dtRow["FileName"] = node.Attributes["Name"].Value;
                    // Database rows leave Directory and Module empty; only FileName is used for
                    // them.
                    dtRow["Directory"] = "";
                    dtRow["Module"] = "";
                    logdata.Rows.Add(dtRow);
                }
            }

            return logdata;
        }

        /// <summary>
        /// Extracts every entry of the zip under outputFolder, keeping each entry's relative path,
        /// and sets the password only when one is given. Folder entries and entries whose names
        /// contain .ini are not written. With deleteZipFile set, the zip is removed afterwards.
        /// </summary>
        [NonAction]
        public  void UnZipFiles(string zipPathAndFile, string outputFolder, string password, bool deleteZipFile)
        {
            // Registers the legacy code pages with .NET so the zip reader can decode entry names
            // stored in a non-UTF-8 encoding.
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
            
            using (ZipInputStream zipStream = new ZipInputStream(System.IO.File.OpenRead(zipPathAndFile)))
            {
                if (!string.IsNullOrEmpty(password))
                {
                    zipStream.Password = password;
                }
                ZipEntry entry;

                while ((entry = zipStream.GetNextEntry()) != null)
                {
                    string directory = outputFolder;
                    string file = Path.GetFileName(entry.Name);

                    // Runs for every entry; CreateDirectory does nothing when the folder already
                    // exists.
                    if (!string.IsNullOrEmpty(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }

                    // An empty file name marks a folder entry, such as a name ending in a slash;
                    // its folders are made when the files inside it are written. The .ini test
                    // matches anywhere in the name and ignores case, so a/b.INI and a/x.ini.bak
                    // are both skipped.
                    if (!string.IsNullOrEmpty(file) && entry.Name.IndexOf(".ini", StringComparison.OrdinalIgnoreCase) < 0)
                    {
                        string filePathAndName = Path.Combine(directory, entry.Name);

                        // Removes a space that follows a backslash, so dir\ file.txt becomes
                        // dir\file.txt.
                        filePathAndName = filePathAndName.Replace(@"\ ", @"\"); //will fail at create directory otherwise - some .zip files seem to have odd names in them

                        string filePath = Path.GetDirectoryName(filePathAndName); //will fail at create file otherwise
                        if (!Directory.Exists(filePath))
                        {
                            Directory.CreateDirectory(filePath);
                        }
                        // File.Create replaces an existing file of the same name. The loop copies
                        // the current entry in 2048-byte chunks until Read returns 0, which ends
                        // that entry, not the whole zip.
                        using (FileStream streamWriter = System.IO.File.Create(filePathAndName))
                        {
                            int size = 2048;
                            byte[] data = new byte[2048];
                            while (true)
                            {
                                size = zipStream.Read(data, 0, data.Length);

                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                };

                            }
                        }

                    }
                }
            }

            // The zip is deleted only after the using block has closed its stream, since the file
            // is open inside it. If extraction throws, the zip is kept.
            if (deleteZipFile)
            {
                System.IO.File.Delete(zipPathAndFile);
            }
        }


        /// <summary>
        /// Turns an exception into a client message. SQL Server errors numbered 50000 or above, the
        /// range for user-raised messages, pass through as their own text. Anything else becomes
        /// the generic text tagged with ErrorNo; for example, 1053 gives "[#1053]Something Went
        /// Wrong,...", without the space that the fixed messages above have.
        /// </summary>
        [NonAction]
        public string ErrorHandlingResponse(Exception ex,string ErrorNo)
        {
            string strErrorMsg = "";
            // The type is matched by name. An exception class called SqlException from another
            // namespace passes this test, but the cast below then yields null and the generic
            // message is used.
            if (ex.GetType().Name.Trim().ToUpper() == "SQLEXCEPTION")
            {
                SqlException sqlEx = ex as SqlException;
                if (sqlEx != null)
                {
                    if (sqlEx.Number >= 50000)
                    {
                        // With several errors in one exception, only the first error's text is
                        // used; a single error uses the exception's whole message.
                        if (sqlEx.Errors.Count > 1)
                        {
                            strErrorMsg = sqlEx.Errors[0].Message.ToString().Trim();
                        }
                        else
                        {
                            strErrorMsg = sqlEx.Message.Trim();
                        }
                    }
                    else
                    {
                        strErrorMsg = "[#" + ErrorNo + "]Something Went Wrong,Please contact System Administrator.";
                    }

                }
                else
                {
                    strErrorMsg = "[#" + ErrorNo + "]Something Went Wrong,Please contact System Administrator.";
                }
            }
            else
            {
                strErrorMsg = "[#" + ErrorNo + "]Something Went Wrong,Please contact System Administrator.";
            }

            return strErrorMsg;
        }


        /// <summary>
        /// Appends one line, "yyyy-MM-dd HH:mm:ss __ info : &lt;text&gt;", to &lt;content
        /// root&gt;/AppLog/&lt;yyyy-MM-dd&gt;_LogHighriseHotFix.log, giving one file per local
        /// date. Every exception is swallowed, so logging cannot interrupt a patch step, and a line
        /// that fails to write is lost.
        /// </summary>
        [NonAction]
        public void HotfixLogMessage(string strContent)
        {
            try
            {
                string currentPath = _webHostEnvironment.ContentRootPath;

                currentPath = currentPath + @"/AppLog";
                if (!System.IO.Directory.Exists(currentPath))
                {
                    System.IO.Directory.CreateDirectory(currentPath);
                }
                var error_file = currentPath + "/" + string.Format("{0:yyyy-MM-dd}", DateTime.Now) + "_" + "LogHighriseHotFix.log";


                var contents = string.Format("{0:yyyy-MM-dd HH:mm:ss} __ {1}", DateTime.Now, "info : " + strContent);
                if (!System.IO.File.Exists(error_file))
                {
                   
                    using (StreamWriter writer = System.IO.File.CreateText(error_file))
                    {
                        writer.WriteLine(contents);
                    }
                }
                else
                {
                    using (StreamWriter writer = System.IO.File.AppendText(error_file))
                    {
                        writer.WriteLine(contents);
                    }
                }


               
            }
            catch (Exception ee)
            { }
        }

        /// <summary>
        /// Copies a fixed list of seven files from Patchtestsource\AuthAPI under a fixed root
        /// folder into HighriseAuthAPI there, overwriting each. The copies run in order and the
        /// first failure stops the rest, leaving earlier copies in place; the raw exception message
        /// is returned. objData is not read.
        /// </summary>
        [HttpPost]
        public async Task<BaseResponse> TestPatchUpdation_AuthAPI(Dictionary<string, string> objData)
        {
            //Testsource

            string appdirectorypath = @"C:\inetpub\wwwroot\DorraRex2K24\";

            BaseResponse response = new BaseResponse();
            //File - AuthAPI
            string testsource_authapi_file1 = appdirectorypath + @"Patchtestsource\AuthAPI\appsettings.json";
            string testsource_authapi_file2 = appdirectorypath + @"Patchtestsource\AuthAPI\HighriseAPI.dll";
            string testsource_authapi_file3 = appdirectorypath + @"Patchtestsource\AuthAPI\HighriseAPI.exe";
            string testsource_authapi_file4 = appdirectorypath + @"Patchtestsource\AuthAPI\Microsoft.OpenApi.dll";
            string testsource_authapi_file5 = appdirectorypath + @"Patchtestsource\AuthAPI\Newtonsoft.Json.dll";
            string testsource_authapi_file6 = appdirectorypath + @"Patchtestsource\AuthAPI\System.Data.SqlClient.dll";
            string testsource_authapi_file7 = appdirectorypath + @"Patchtestsource\AuthAPI\testauthapi.txt";


            try
            {
                //appsettings.json
                string testsource_authapi_file_sourcefile_path_appsettings = testsource_authapi_file1;
                string testsource_authapi_file_destinationfile_path_appsettings = appdirectorypath + @"HighriseAuthAPI\appsettings.json";
                System.IO.File.Copy(testsource_authapi_file_sourcefile_path_appsettings, testsource_authapi_file_destinationfile_path_appsettings, true);

                //HighriseAPI.dll
                string testsource_authapi_file_sourcefile_path_dll = testsource_authapi_file2;
                string testsource_authapi_file_destinationfile_path_dll = appdirectorypath + @"HighriseAuthAPI\HighriseAPI.dll";
                System.IO.File.Copy(testsource_authapi_file_sourcefile_path_dll, testsource_authapi_file_destinationfile_path_dll, true);

                //HighriseAPI.exe
                string testsource_authapi_file_sourcefile_path_exe = testsource_authapi_file3;
                string testsource_authapi_file_destinationfile_path_exe = appdirectorypath + @"HighriseAuthAPI\HighriseAPI.exe";
                System.IO.File.Copy(testsource_authapi_file_sourcefile_path_exe, testsource_authapi_file_destinationfile_path_exe, true);

                //Microsoft.OpenApi.dll
                string testsource_authapi_file_sourcefile_path_msfdll = testsource_authapi_file4;
                string testsource_authapi_file_destinationfile_path_msfdll = appdirectorypath + @"HighriseAuthAPI\Microsoft.OpenApi.dll";
                System.IO.File.Copy(testsource_authapi_file_sourcefile_path_msfdll, testsource_authapi_file_destinationfile_path_msfdll, true);


                //Newtonsoft.Json.dll
                string testsource_authapi_file_sourcefile_path_newtondll = testsource_authapi_file5;
                string testsource_authapi_file_destinationfile_path_newtondll = appdirectorypath + @"HighriseAuthAPI\Newtonsoft.Json.dll";
                System.IO.File.Copy(testsource_authapi_file_sourcefile_path_newtondll, testsource_authapi_file_destinationfile_path_newtondll, true);


                //System.Data.SqlClient.dll
                string testsource_authapi_file_sourcefile_path_sysdll = testsource_authapi_file6;
                string testsource_authapi_file_destinationfile_path_sysdll = appdirectorypath + @"HighriseAuthAPI\System.Data.SqlClient.dll";
                System.IO.File.Copy(testsource_authapi_file_sourcefile_path_sysdll, testsource_authapi_file_destinationfile_path_sysdll, true);

                //testauthapi.txt
                string testsource_authapi_file_sourcefile_path_txt = testsource_authapi_file7;
                string testsource_authapi_file_destinationfile_path_txt = appdirectorypath + @"HighriseAuthAPI\testauthapi.txt";
                System.IO.File.Copy(testsource_authapi_file_sourcefile_path_txt, testsource_authapi_file_destinationfile_path_txt, true);




                response.IsSuccess = true;
                response.ClientMessage = "Success 1111111111111111";
            }
            catch (Exception ex)
            {
                response.IsSuccess = false;
                response.ClientMessage = ex.Message.ToString();
            }


            return response;
        }

        /// <summary>
        /// Does the same for six files from Patchtestsource\ModulesAPI into HighriseModulesAPI
        /// under the same fixed root. The first failure stops the remaining copies and returns the
        /// raw exception message.
        /// </summary>
        [HttpPost]
        public async Task<BaseResponse> TestPatchUpdation_ModuleAPI(Dictionary<string, string> objData)
        {
            //Testsource

            string appdirectorypath = @"C:\inetpub\wwwroot\DorraRex2K24\";

            BaseResponse response = new BaseResponse();
            //File - ModulesAPI
            string testsource_moduleapi_file1 = appdirectorypath + @"Patchtestsource\ModulesAPI\appsettings.json";
            string testsource_moduleapi_file2 = appdirectorypath + @"Patchtestsource\ModulesAPI\HighriseModulesAPI.dll";
            string testsource_moduleapi_file3 = appdirectorypath + @"Patchtestsource\ModulesAPI\HighriseModulesAPI.exe";
            string testsource_moduleapi_file4 = appdirectorypath + @"Patchtestsource\ModulesAPI\Newtonsoft.Json.dll";
            string testsource_moduleapi_file5 = appdirectorypath + @"Patchtestsource\ModulesAPI\System.Data.SqlClient.dll";
            string testsource_moduleapi_file6 = appdirectorypath + @"Patchtestsource\ModulesAPI\testmoduleapi.txt";


            try
            {
                //appsettings.json
                string testsource_moduleapi_file_sourcefile_path_appsettings = testsource_moduleapi_file1;
                string testsource_moduleapi_file_destinationfile_path_appsettings = appdirectorypath + @"HighriseModulesAPI\appsettings.json";
                System.IO.File.Copy(testsource_moduleapi_file_sourcefile_path_appsettings, testsource_moduleapi_file_destinationfile_path_appsettings, true);

                //HighriseModulesAPI.dll
                string testsource_moduleapi_file_sourcefile_path_dll = testsource_moduleapi_file2;
                string testsource_moduleapi_file_destinationfile_path_dll = appdirectorypath + @"HighriseModulesAPI\HighriseModulesAPI.dll";
                System.IO.File.Copy(testsource_moduleapi_file_sourcefile_path_dll, testsource_moduleapi_file_destinationfile_path_dll, true);

                //HighriseModulesAPI.exe
                string testsource_moduleapi_file_sourcefile_path_exe = testsource_moduleapi_file3;
                string testsource_moduleapi_file_destinationfile_path_exe = appdirectorypath + @"HighriseModulesAPI\HighriseModulesAPI.exe";
                System.IO.File.Copy(testsource_moduleapi_file_sourcefile_path_exe, testsource_moduleapi_file_destinationfile_path_exe, true);

                //Newtonsoft.Json.dll
                string testsource_moduleapi_file_sourcefile_path_newtondll = testsource_moduleapi_file4;
                string testsource_moduleapi_file_destinationfile_path_newtondll = appdirectorypath + @"HighriseModulesAPI\Newtonsoft.Json.dll";
                System.IO.File.Copy(testsource_moduleapi_file_sourcefile_path_newtondll, testsource_moduleapi_file_destinationfile_path_newtondll, true);

                //System.Data.SqlClient.dll
                string testsource_moduleapi_file_sourcefile_path_sysdll = testsource_moduleapi_file5;
                string testsource_moduleapi_file_destinationfile_path_sysdll = appdirectorypath + @"HighriseModulesAPI\System.Data.SqlClient.dll";
                System.IO.File.Copy(testsource_moduleapi_file_sourcefile_path_sysdll, testsource_moduleapi_file_destinationfile_path_sysdll, true);

                //testmoduleapi.txt
                string testsource_moduleapi_file_sourcefile_path_txt = testsource_moduleapi_file6;
                string testsource_moduleapi_file_destinationfile_path_txt = appdirectorypath + @"HighriseModulesAPI\testmoduleapi.txt";
                System.IO.File.Copy(testsource_moduleapi_file_sourcefile_path_txt, testsource_moduleapi_file_destinationfile_path_txt, true);




                response.IsSuccess = true;
                response.ClientMessage = "Success 222222222222222222";
            }
            catch (Exception ex)
            {
                response.IsSuccess = false;
                response.ClientMessage = ex.Message.ToString();
            }


            return response;
        }

        [HttpPost]
        [AllowAnonymous]
        public async Task<BaseResponse> ExecutePatchApplicationPath(Dictionary<string, object> objData)
        {
            BaseResponse response = new BaseResponse();

            string ApplicationRootPath = _webHostEnvironment.ContentRootPath;

            string batchProcessesFilePath = ApplicationRootPath.TrimEnd(System.IO.Path.DirectorySeparatorChar);
            string batchProcessesInputDirectoryPath = System.IO.Path.GetDirectoryName(batchProcessesFilePath);

            return response;
        }


        #endregion
    }
}
