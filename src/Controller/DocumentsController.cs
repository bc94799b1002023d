/*
 * Exposes document-management HTTP endpoints. Each one passes a posted dictionary, list or form to
 * the injected IDocumentManagementRepo and wraps the result in a response object. Lookup endpoints
 * serialize the repository's DataTable to a JSON string in Data. The file endpoints first call
 * GetDocumentPath, take Default_Location from its first row and append the last segment of the
 * client-supplied File_Name to reach a physical file. Upload writes each posted file under a
 * generated name, then passes one DocumentLog per file to SaveDocumentData in a single call. Every
 * action except DownloadDocument catches exceptions and reports them as IsSuccess false with the
 * exception message.
 */
using HighriseAPI.Models.DataModel.Interface;
using HighriseAPI.Models.Entity;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using System.Net.Mail;

namespace HighriseAPI.Controller
{
    /// <summary>
    /// Routes are the controller name plus the action name, so each method is reached at
    /// Documents/&lt;MethodName&gt;. The class-level Authorize requires an authenticated caller for
    /// every action.
    /// </summary>
    [Route("[controller]/[action]")]
    [ApiController]
    [Authorize]
    public class DocumentsController : ControllerBase
    {
        /// <summary>
        /// The constructor receives this repository through dependency injection; every action
        /// reads and writes its data only through it.
        /// </summary>
        private readonly IDocumentManagementRepo documentManagementRepo;
        public DocumentsController(IDocumentManagementRepo objIDoc)
        {
            documentManagementRepo = objIDoc;
        }

        /// <summary>
        /// Returns the repository's sub-type table as a JSON string in Data. On any exception
        /// IsSuccess is false and ClientMessage carries the exception message, and the other lookup
        /// actions follow the same pattern.
        /// </summary>
        [HttpPost]
        public BaseResponse GetDocSubTypesList([FromBody] Dictionary<string, dynamic> objData)
        {
            BaseResponse objBaseResponse = new BaseResponse();
            try
            {
                System.Data.DataTable dt = documentManagementRepo.GetDocSubTypesList(objData);

                objBaseResponse.IsSuccess = true;
                objBaseResponse.Data = Newtonsoft.Json.JsonConvert.SerializeObject(dt);
            }
            catch (Exception exp)
            {
                objBaseResponse.IsSuccess = false;
                objBaseResponse.ClientMessage = exp.Message;
            }
            return objBaseResponse;
        }

        /// <summary>
        /// Calls GetDocumentPath, so the caller receives the same document-type row, including
        /// Default_Location, that the file actions use to build physical paths.
        /// </summary>
        [HttpPost]
        public BaseResponse GetDocumentTypeDetails([FromBody] Dictionary<string, dynamic> objData)
        {
            BaseResponse objBaseResponse = new BaseResponse();
            try
            {
                System.Data.DataTable dt = documentManagementRepo.GetDocumentPath(objData);

                objBaseResponse.IsSuccess = true;
                objBaseResponse.Data = Newtonsoft.Json.JsonConvert.SerializeObject(dt);
            }
            catch (Exception exp)
            {
                objBaseResponse.IsSuccess = false;
                objBaseResponse.ClientMessage = exp.Message;
            }
            return objBaseResponse;
        }

        /// <summary>
        /// There is no FromBody attribute, but under ApiController a dictionary parameter is still
        /// inferred as coming from the request body.
        /// </summary>
        [HttpPost]
        public BaseResponse getDocumentLogs(Dictionary<string, dynamic> objData)
        {
            BaseResponse objBaseResponse = new BaseResponse();
            try
            {
                System.Data.DataTable dt = documentManagementRepo.GetDocumentLogDetails(objData);

                objBaseResponse.IsSuccess = true;
                objBaseResponse.Data = Newtonsoft.Json.JsonConvert.SerializeObject(dt);
            }
            catch (Exception exp)
            {
                objBaseResponse.IsSuccess = false;
                objBaseResponse.ClientMessage = exp.Message;
            }
            return objBaseResponse;
        }

        /// <summary>
        /// Unlike the other lookups, this action also sets ClientMessage to Success; Data holds the
        /// process list the repository returns for the given parameters.
        /// </summary>
        [HttpPost]
        public BaseResponse checkUserRightsDocument(Dictionary<string, dynamic> objData)
        {
            BaseResponse objBaseResponse = new BaseResponse();
            try
            {
                System.Data.DataTable dt = documentManagementRepo.GetProcessListByUserId(objData);
                objBaseResponse.Data = Newtonsoft.Json.JsonConvert.SerializeObject(dt);
                objBaseResponse.ClientMessage = "Success";
                objBaseResponse.IsSuccess = true;
            }
            catch (Exception exp)
            {
                objBaseResponse.IsSuccess = false;
                objBaseResponse.ClientMessage = exp.Message;
            }
            return objBaseResponse;
        }

        /// <summary>
        /// Gets  Path and removes file if 2 hour old
        /// </summary>

        [HttpPost]
        public PreviewResponse GetFilePreview([FromBody] List<Dictionary<string, dynamic>> objData)
        {
            // Only objData[0] is read; an empty list throws and is reported as a failure by the
            // catch block.
            PreviewResponse objPreviewResponse = new PreviewResponse();
            try
            {
                System.Data.DataTable dt = documentManagementRepo.GetDocumentPath(objData[0]);
                // When no row comes back the location is empty, so the path becomes the bare file
                // name, resolved against the process's current directory.
                string path = dt.Rows.Count > 0 ? dt.Rows[0]["Default_Location"]?.ToString() : "";

                // Path.GetFileName keeps only the last segment of File_Name, so any directory
                // parts sent by the client are dropped. The location is joined by plain
                // concatenation, so it must end with a directory separator to form a valid path.
                string sDocument_Path = path + Path.GetFileName(objData[0]["File_Name"].ToString().Trim());
                if (System.IO.File.Exists(sDocument_Path))
                {
                    // The preview folder under the system temp path is created if absent
                    // (CreateDirectory does nothing when it already exists) and then swept of
                    // stale files.
                    string tempPath = Path.Combine(Path.GetTempPath(), "HighrisePreview");
                    Directory.CreateDirectory(tempPath);
                    DirectoryInfo downloadedMessageInfo = new DirectoryInfo(tempPath);
                    foreach (FileInfo fi in downloadedMessageInfo.GetFiles())
                    {

                        DateTime creationTime = fi.CreationTime;
                        DateTime CurrentTime = DateTime.Now;
                        TimeSpan ts = CurrentTime - creationTime;
                        // The cast truncates: a file aged 2 h 59 min gives 2 and is kept, while
                        // one aged 3 h gives 3 and is deleted by the check below.
                        int diff = (int)ts.TotalHours;


                        if (diff > 2)
                        {
                            // A read-only file cannot be deleted, so its attributes are reset to
                            // Normal first.
                            if (fi.IsReadOnly)
                            {
                                fi.Attributes = FileAttributes.Normal;
                            }
                            fi.Delete();
                        }
                    }
                    // Success here means only that the source file exists and the sweep finished;
                    // nothing else on the response is set.
                    objPreviewResponse.IsSuccess = true;
                    objPreviewResponse.ClientMessage = "Success";
                }
                else
                {
                    objPreviewResponse.IsSuccess = false;
                    objPreviewResponse.ClientMessage = "The file is not exists in physical location";
                }


            }
            catch (Exception exp)
            {
                objPreviewResponse.IsSuccess = false;
                objPreviewResponse.ClientMessage = exp.Message;
            }
            return objPreviewResponse;
        }

        [HttpPost]
        public FileExistResponse FileExist([FromBody] List<Dictionary<string, dynamic>> objData)
        {
            // A missing file is not an error: IsSuccess stays true and IsFileExist reports false.
            // Only exceptions, such as an empty list or a missing File_Name key, yield IsSuccess
            // false.
            FileExistResponse objFileExistResponse = new FileExistResponse();
            try
            {
                System.Data.DataTable dt = documentManagementRepo.GetDocumentPath(objData[0]);
                string path = dt.Rows.Count > 0 ? dt.Rows[0]["Default_Location"]?.ToString() : "";
                string sDocument_Path = path + Path.GetFileName(objData[0]["File_Name"].ToString().Trim());
                if (System.IO.File.Exists(sDocument_Path))
                {
                    objFileExistResponse.IsFileExist = true;
                }
                else
                {
                    objFileExistResponse.IsFileExist = false;
                }
                objFileExistResponse.IsSuccess = true;
                objFileExistResponse.ClientMessage = "Success";
            }
            catch (Exception exp)
            {
                objFileExistResponse.IsSuccess = false;
                objFileExistResponse.ClientMessage = exp.Message;
            }
            return objFileExistResponse;
        }

        /// <summary>
        /// Gets  Physical Path and Downloads file
        /// </summary>

        [HttpPost]
        public System.IO.Stream DownloadDocument([FromBody] List<Dictionary<string, dynamic>> objData)
        {
            try
            {
                // Builds the path the same way as GetFilePreview and FileExist, from
                // Default_Location and the last segment of File_Name.
                System.Data.DataTable dt = documentManagementRepo.GetDocumentPath(objData[0]);
                string path = dt.Rows.Count > 0 ? dt.Rows[0]["Default_Location"]?.ToString() : "";
                string sDocument_Path = path + Path.GetFileName(objData[0]["File_Name"].ToString().Trim());
                var attachment = new Microsoft.Net.Http.Headers.ContentDispositionHeaderValue("attachment");
                // The download name is the trimmed File_Name as sent, not the last segment used
                // for the lookup; SetHttpFileName places it in the Content-Disposition header in
                // encoded form.
                attachment.SetHttpFileName((string)objData[0]["File_Name"].ToString().Trim());
                if (System.IO.File.Exists(sDocument_Path))
                {

                    // The header is set just before the open stream is returned, so the client
                    // receives the file as an attachment under the name above.
                    System.IO.FileStream fs = System.IO.File.OpenRead(sDocument_Path);
                    Response.Headers.ContentDisposition = attachment.ToString();
                    return fs;
                }
                else
                {
                    throw new Exception("File Not Found");
                }

            }
            catch (Exception exp)
            {
                // Any failure, including File Not Found, is rethrown as a new Exception that
                // carries only the message. The original exception type and stack trace are not
                // passed on, and the framework's error handling produces the response.
                throw new Exception(exp.Message);
            }
        }

        [HttpPost]
        public BaseResponse DeleteDocument([FromBody] List<Dictionary<string, dynamic>> objData)
        {
            // The list is positional: objData[0] selects the document type for the path lookup,
            // objData[1] goes to RemoveDocument and objData[2] supplies File_Name. A list with
            // fewer than three entries throws.
            BaseResponse objBaseResponse = new BaseResponse();
            try
            {

                string sDocument_Path = "";
                int intResult = 0;

                System.Data.DataTable dt = documentManagementRepo.GetDocumentPath(objData[0]);
                string path = dt.Rows.Count > 0 ? dt.Rows[0]["Default_Location"]?.ToString() : "";
                sDocument_Path = path + Path.GetFileName(objData[2]["File_Name"].ToString().Trim());
                // The record is removed before the file is touched, and the file is deleted only
                // when RemoveDocument reports at least one affected row; a result of 1, for
                // example, yields the message "1 File Deleted".
                intResult = documentManagementRepo.RemoveDocument(objData[1]);
                // IsSuccess is true even when nothing was removed; that case is signalled only by
                // the File Not Found message.
                objBaseResponse.IsSuccess = true;
                if (intResult > 0)
                {
                    if (System.IO.File.Exists(sDocument_Path))
                    {
                        System.IO.File.Delete(sDocument_Path);
                    }
                    objBaseResponse.ClientMessage = intResult.ToString() + " File Deleted";
                }
                else
                {
                    objBaseResponse.ClientMessage = "File Not Found";
                }


            }
            catch (Exception exp)
            {
                objBaseResponse.IsSuccess = false;
                objBaseResponse.ClientMessage = exp.Message;
            }
            return objBaseResponse;
        }

        [HttpPost]
        public BulkUploadFileResponse DocumentUpload()
        {
            // Reads a multipart form. DocTypeID, DocRefID, GUID and DocSubTypeId are converted to
            // integers, and a conversion failure aborts the whole upload before any file is
            // written. DocTypeName, username, compname and strRemark are copied into every log
            // entry.
            BulkUploadFileResponse objBulkUploadFileResponse = new BulkUploadFileResponse();
            try
            {

                string sPath = "";
                string sBaseFilename = "";
                string sFilename_New = "";

                int iFileUploadedCount = 0;
                int iFileUploadedFailCount = 0;
                // This fallback limit is replaced by MaxFileSize from the document-type row.
                int FMaxFileSize = 25;

                int intProcess = Convert.ToInt32(HttpContext.Request.Form["DocTypeID"]);
                int intEntity = Convert.ToInt32(HttpContext.Request.Form["DocRefID"]);

                string sDocumentType = HttpContext.Request.Form["DocTypeName"];

                string sUserID = HttpContext.Request.Form["username"].ToString();//User Name
                string sCompanyID = HttpContext.Request.Form["compname"].ToString();

                int iGuid = Convert.ToInt32(HttpContext.Request.Form["GUID"]);

                string documentRemarks = HttpContext.Request.Form["strRemark"];
                int documentSubtypeId = Convert.ToInt32(HttpContext.Request.Form["DocSubTypeId"]);

                Dictionary<string, dynamic> objData = new Dictionary<string, dynamic>();
                // The path lookup is keyed by DocType_Id and GUID only.
                objData.Add("DocType_Id", intProcess);
                objData.Add("GUID", iGuid);

                System.Data.DataTable dt = documentManagementRepo.GetDocumentPath(objData);
                // The upload stops before any file is written when there is no row, when the
                // location is empty, or when the directory does not exist.
                if (dt.Rows.Count == 0)
                {
                    throw new Exception("Document path not set");
                }

                sPath = Convert.ToString(dt.Rows[0]["Default_Location"]).Trim();
                FMaxFileSize = Convert.ToInt32(dt.Rows[0]["MaxFileSize"]);

                if (string.IsNullOrEmpty(sPath))
                {
                    throw new Exception("Document path is empty");
                }

                if (!System.IO.Directory.Exists(sPath.Trim()))
                {
                    throw new Exception("Document path not found or you do not have full permission --->" + sPath);
                }

                DocumentLog objDocumentLog = new DocumentLog();
                List<DocumentLog> lstDocumentLog = new List<DocumentLog>();

                // A stored limit of 0 falls back to 25.
                if (FMaxFileSize == 0)
                {
                    FMaxFileSize = 25;
                }
                // The stored figure is multiplied by 4 and by 1048576 bytes; with 25 the limit is
                // 25 × 4 × 1048576 = 104857600 bytes. A stored 512 gives 2^31, which wraps to a
                // negative limit under default unchecked arithmetic, and then every file counts as
                // too large.
                int maximumFileSize = (FMaxFileSize * 4) * 1048576;

                var files = HttpContext.Request.Form.Files;
                string sOriginalFileName = "";
                string sUploadFileName = "";
                string AlertMessage = "";
                int AlertStatus = 0;

                foreach (IFormFile file in files)
                {
                    sOriginalFileName = file.FileName;

                    // An oversized file is not written but still gets a log entry with status 1,
                    // the fixed alert text and an empty uploaded name.
                    if (file.Length > maximumFileSize)
                    {
                        AlertStatus = 1;
                        AlertMessage = "File is Too Large. Maximum 9 MB file is allowed";
                        sUploadFileName = "";
                    }
                    else
                    {
                        // The stored name is <DocTypeID>_<DocRefID>_<current ticks><original
                        // extension>, e.g. 5_120_<ticks>.pdf for DocTypeID 5, DocRefID 120 and a
                        // .pdf upload. Any commas, which can only come from the extension, become
                        // spaces.
                        sFilename_New = (intProcess.ToString() + "_" + intEntity.ToString() + "_" + System.DateTime.Now.Ticks.ToString() + Path.GetExtension(file.FileName)).Replace(",", " ");

                        sBaseFilename = sFilename_New;
                        sUploadFileName = sBaseFilename;
                        var filePath = Path.Combine(sPath, sUploadFileName);

                        try
                        {
                            // FileMode.Create overwrites an existing file of the same name, and
                            // the using block closes the stream before the success counter is
                            // updated.
                            using (var stream = new FileStream(filePath, FileMode.Create))
                            {
                                file.CopyTo(stream);
                            }

                            iFileUploadedCount++;

                            AlertStatus = 0;
                            AlertMessage = "Success";
                        }
                        catch (Exception ex)
                        {
                            // A write failure is recorded for that file alone, with the exception
                            // message as the status text, and the remaining files are still
                            // processed.
                            iFileUploadedFailCount++;
                            AlertStatus = 1;
                            AlertMessage = ex.Message;
                        }
                    }

                    // One DocumentLog is built for every posted file, written or not, and the
                    // status pair set above becomes Upload_Status_id and Upload_Status.
                    objDocumentLog = new DocumentLog();
                    objDocumentLog.Sr_No = 0;
                    objDocumentLog.Entity_Type = intProcess;
                    objDocumentLog.Entity_Id = intEntity;
                    objDocumentLog.Remark = documentRemarks;
                    objDocumentLog.Original_File_Name = sOriginalFileName;
                    objDocumentLog.Uploaded_File_Name = sUploadFileName;
                    objDocumentLog.Uploaded_By = sUserID;
                    objDocumentLog.Status = 0;
                    objDocumentLog.Document_Type = sDocumentType;
                    objDocumentLog.Comp_Name = sCompanyID;
                    objDocumentLog.GUID = iGuid;
                    objDocumentLog.Upload_Status_id = AlertStatus;
                    objDocumentLog.Upload_Status = AlertMessage;
                    objDocumentLog.DocSubType_Id = documentSubtypeId;

                    lstDocumentLog.Add(objDocumentLog);

                }

                // All log entries go to the repository in one call after the loop, and the table
                // it returns is what the caller sees in Data; with no files the list passed is
                // empty.
                System.Data.DataTable dtAlert = documentManagementRepo.SaveDocumentData(lstDocumentLog);

                objBulkUploadFileResponse.Data = Newtonsoft.Json.JsonConvert.SerializeObject(dtAlert);

                objBulkUploadFileResponse.IsSuccess = true;
            }

            catch (Exception exp)
            {
                objBulkUploadFileResponse.IsSuccess = false;
                objBulkUploadFileResponse.ClientMessage = exp.Message;
                objBulkUploadFileResponse.TotalFileList = 0;
            }
            return objBulkUploadFileResponse;

        }

        [HttpPost]
        public BaseResponse GetDocumentPathList([FromBody] Dictionary<string, dynamic> objData)
        {
            BaseResponse objBaseResponse = new BaseResponse();
            try
            {
                // Same wrapping as the other lookups, applied to the repository's
                // GetDocumentPathList table.
                System.Data.DataTable dt = documentManagementRepo.GetDocumentPathList(objData);

                objBaseResponse.IsSuccess = true;
                objBaseResponse.Data = Newtonsoft.Json.JsonConvert.SerializeObject(dt);
            }
            catch (Exception exp)
            {
                objBaseResponse.IsSuccess = false;
                objBaseResponse.ClientMessage = exp.Message;
            }
            return objBaseResponse;
        }


        [HttpPost]
        public async Task<BaseResponse> SaveSubDocumentConfig([FromBody] Dictionary<string, dynamic> objData)
        {
            BaseResponse resp = new BaseResponse();
            try
            {
                // The awaited repository count decides the outcome: zero or more is success, with
                // the number as a string in Data, and a negative value is reported as Something
                // went wrong.
                var result = await documentManagementRepo.SaveSubDocumentConfig(objData);
                if (result >= 0)
                {
                    resp.IsSuccess = true;
                    resp.Data = result.ToString();
                }
                else
                {
                    resp.IsSuccess = false;
                    resp.ClientMessage = "Something went wrong";
                }
            }
            catch (Exception exp)
            {
                resp.IsSuccess = false;
                resp.ClientMessage = exp.Message;
            }
            return resp;
        }

        [HttpPost]
        public BaseResponse InitDocumentTypes([FromBody] Dictionary<string, dynamic> objData)
        {
            BaseResponse resp = new BaseResponse();
            try
            {
                // The repository call returns nothing, so success only means it did not throw.
                documentManagementRepo.InitDocumentTypes(objData);
                resp.IsSuccess = true;
            }
            catch (Exception exp)
            {
                resp.IsSuccess = false;
                resp.ClientMessage = exp.Message;
            }
            return resp;
        }

        [HttpPost]
        public BaseResponse Doc_Sub_Types_Delete([FromBody] Dictionary<string, dynamic> objData)
        {
            BaseResponse resp = new BaseResponse();
            try
            {
                // As with InitDocumentTypes, success only means the void repository call did not
                // throw.
                documentManagementRepo.Doc_Sub_Types_Delete(objData);
                resp.IsSuccess = true;
            }
            catch (Exception exp)
            {
                resp.IsSuccess = false;
                resp.ClientMessage = exp.Message;
            }
            return resp;
        }
        [HttpPost]
        public async Task<BaseResponse> SaveDocumentConfig([FromBody] Dictionary<string, dynamic> objData)
        {
            BaseResponse resp = new BaseResponse();
            try
            {
                // Same outcome rules as SaveSubDocumentConfig, applied to the count from the
                // repository's SaveDocumentConfig.
                var result = await documentManagementRepo.SaveDocumentConfig(objData);
                if (result >= 0)
                {
                    resp.IsSuccess = true;
                    resp.Data = result.ToString();
                }
                else
                {
                    resp.IsSuccess = false;
                    resp.ClientMessage = "Something went wrong";
                }
            }
            catch (Exception exp)
            {
                resp.IsSuccess = false;
                resp.ClientMessage = exp.Message;
            }
            return resp;
        }
    }
}
