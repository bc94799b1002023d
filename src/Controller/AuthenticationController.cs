/*
 * Exposes authentication and licensing endpoints over the IAuthenticationRepo data layer. Most
 * actions build a parameter dictionary, call one repository method, and wrap the returned
 * DataTable or DataSet as JSON in a BaseResponse. Login is the main path, in this order: look up
 * the user, revalidate the license remotely when reachable, check the decrypted activation record
 * against the requested module, refresh licensed menus, check module rights, then apply
 * password-expiry and concurrent-use rules. It then records the login and issues a token.
 * GetLicencingFaith writes the encrypted activation record that Login reads back, and Logout and
 * GetPageSecurity_ByUserId record logouts through the same UpdateLoginStatus repository call. Most
 * actions catch every exception and report failure through IsSuccess and ClientMessage rather than
 * through HTTP status codes.
 */
using HighriseAPI.Helpers;
using HighriseAPI.Models.Common;
using HighriseAPI.Models.DataModel.Interface;
using HighriseAPI.Models.Entity;
using HighriseAPI.Resources;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.ComponentModel.DataAnnotations;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Schema;

namespace HighriseAPI.Controller
{
    /// <summary>
    /// Each action is reached at Authentication/{ActionName}. The class-level Authorize attribute
    /// applies to every action except those marked AllowAnonymous: Login, ModuleList and the
    /// dictionary overload of License_Usage_Type1.
    /// </summary>
    [Route("[controller]/[action]")]
    [ApiController]
    [Authorize]
    public class AuthenticationController : ControllerBase
    {
        /// <summary>
        /// Repository behind every data call in this controller. It is supplied through constructor
        /// injection and shared by all actions for the lifetime of the controller instance.
        /// </summary>
        public IAuthenticationRepo AuthRepo { get; }
        /// <summary>
        /// Application configuration. It is read only for keys under the LoginKeys section:
        /// password-expiry days, warning days, and invalid-attempt settings.
        /// </summary>
        private readonly IConfiguration configuration;
        /// <summary>
        /// Both dependencies come from the dependency-injection container. Nothing here checks them
        /// for null, so a missing registration surfaces on first use.
        /// </summary>
        public AuthenticationController(IAuthenticationRepo _AuthRepo,IConfiguration _configuration)
        {
            AuthRepo = _AuthRepo;
            configuration = _configuration;
        }


        /// <summary>
        /// Anonymous because it is the entry point that issues tokens. Every outcome, including
        /// failure, is returned as a LoginResponse with IsSuccess and ClientMessage rather than as
        /// an error status.
        /// </summary>
        [AllowAnonymous]
        [HttpPost]
        public async Task<LoginResponse> Login(Login objLogin)
        {

            Logger logger = Logger.GetInstance;
            LoginResponse resp = new LoginResponse();
            // Starts as a failure so that any path that does not explicitly succeed reports
            // IsSuccess false.
            resp.IsSuccess = false;

            try
            {
                // A non-empty table means the user was found. Only the first row is read after
                // that, and a null or empty table is handled as an invalid login in the else
                // branch further down.
                DataTable dsUserDetails = AuthRepo.GetUser(objLogin);
                if (dsUserDetails != null && dsUserDetails.Rows.Count > 0)
                {
                        logger.Log(101, LogType.Info, "Login Succss");


                        // These four values drive everything that follows. LicenseKey and GUID go
                        // to remote validation and to the response, and UserId goes to
                        // module-rights and login-status calls.
                        string LicenceKey = dsUserDetails.Rows[0]["LicenseKey"].ToString();
                        string GUID = dsUserDetails.Rows[0]["GUID"].ToString();
                        string InstallationId = dsUserDetails.Rows[0]["InstallationId"].ToString();
                        string UserId = dsUserDetails.Rows[0]["UserId"].ToString();


                        // Remote validation runs only when the licensing service responds. When it
                        // cannot be reached, login continues using whatever activation record was
                        // stored by an earlier successful validation.
                        if (CheckForInternetConnection())
                        {
                            logger.Log(101, LogType.Info, "CheckForInternetConnection");
                            // GetLicencingFaith rewrites the stored encrypted activation record on
                            // success. It must run before Getlicactivationdetails below so that
                            // the record read back is the fresh one.
                            BaseResponse baseResponse1 = await GetLicencingFaith(LicenceKey, GUID, InstallationId);
                            if (!baseResponse1.IsSuccess)
                            {
                                resp.IsSuccess = false;
                                resp.ClientMessage = "License validation failed for the user!";
                                return resp;
                            }
                        }

                        // A null table here would throw and be reported through the outer catch.
                        // An empty table ends the login with the activation-not-found message.
                        DataTable dtlicactivationdetails = AuthRepo.Getlicactivationdetails(LicenceKey);
                        if (dtlicactivationdetails.Rows.Count > 0)
                        {
                            logger.Log(101, LogType.Info, "dtlicactivationdetails");

                            // The stored value is a single encrypted string of nine '#'-separated
                            // fields. Their order is fixed by the concatenation in
                            // GetLicencingFaith: key, modules, valid-till, valid flag, message,
                            // update date, license type, concurrency count, warning.
                            string? activateDetailsString = dtlicactivationdetails.Rows[0]["Activation_Details"].ToString();
                            string decryptedActivateDetails = Encryption.Decrypt(activateDetailsString);
                            // StringSplitOptions.None keeps empty fields, so positions stay
                            // aligned with the field order even when a value such as the message
                            // is empty.
                            string[] ActivateDetails = decryptedActivateDetails.Split("#", StringSplitOptions.None);

                            string? License_Key_AD_ = "";
                            string? Modules_AD_ = "";
                            string? Valid_Till_AD_ = "";
                            string? status_AD_ = "";
                            string? Message_AD_ = "";
                            string? Updated_On_AD_ = "";
                            string? LicenseType_AD_ = "";
                            string? ConcurrencyCount_AD_ = "";
                            bool? Warning_AD_ = false;

                            // The loop only guards against a short array. Each branch matches one
                            // ActivateDetailsIndex member and then reads its fixed position
                            // directly, 0 through 8, so fields beyond the array length are left at
                            // their empty defaults.
                            for (int rowsIndex = 0; rowsIndex < ActivateDetails.Length; rowsIndex++)
                            {
                                if (rowsIndex == (int)ActivateDetailsIndex.License_Key_AD)
                                {
                                    resp.AD_LicenseKey = ActivateDetails[0].ToString();
                                    License_Key_AD_ = ActivateDetails[0].ToString();
                                }
                                if (rowsIndex == (int)ActivateDetailsIndex.Modules_AD)
                                {
                                    resp.AD_Modules = ActivateDetails[1].ToString();
                                    Modules_AD_ = ActivateDetails[1].ToString();
                                }
                                if (rowsIndex == (int)ActivateDetailsIndex.Valid_Till_AD)
                                {
                                    resp.AD_Valid_Till = ActivateDetails[2].ToString();
                                    Valid_Till_AD_ = ActivateDetails[2].ToString();
                                }
                                if (rowsIndex == (int)ActivateDetailsIndex.status_AD)
                                {
                                    resp.AD_status = ActivateDetails[3].ToString();
                                    status_AD_ = ActivateDetails[3].ToString();
                                }
                                if (rowsIndex == (int)ActivateDetailsIndex.Message_AD)
                                {
                                    resp.AD_Message = ActivateDetails[4].ToString();
                                    Message_AD_ = ActivateDetails[4].ToString();
                                }
                                if (rowsIndex == (int)ActivateDetailsIndex.Updated_On_AD)
                                {
                                    // Normalises the update date, which GetLicencingFaith stores
                                    // as dd/MM/yyyy, into yyyy-MM-dd. For example, dd-MM-yyyy
                                    // hh:mm becomes dd/MM/yyyy hh:mm and splits into day, month
                                    // and "yyyy hh:mm". The first four characters of the third
                                    // part give the year, and the output is yyyy-MM-dd. Fewer than
                                    // three parts throws, and the outer catch reports it.
                                    string Updated_On_AD = ActivateDetails[5].Trim();
                                    Updated_On_AD = Updated_On_AD.Contains("-") ? Updated_On_AD.Replace("-", "/") : Updated_On_AD;
                                    string[] Dates = Updated_On_AD.Split('/');
                                    string Year = Dates[2].Substring(0, 4);
                                    string Month = Dates[1];
                                    string Day = Dates[0];

                                    resp.AD_Updated_On = Year + "-" + Month + "-" + Day;
                                    Updated_On_AD_ = Year + "-" + Month + "-" + Day;
                                }
                                if (rowsIndex == (int)ActivateDetailsIndex.LicenseType_AD)
                                {
                                    resp.AD_LicenseType = ActivateDetails[6].ToString();
                                    LicenseType_AD_ = ActivateDetails[6].ToString();
                                }
                                if (rowsIndex == (int)ActivateDetailsIndex.ConcurrencyCount_AD)
                                {
                                    resp.AD_ConcurrencyCount = ActivateDetails[7].ToString();
                                    ConcurrencyCount_AD_ = ActivateDetails[7].ToString();
                                }
                                if (rowsIndex == (int)ActivateDetailsIndex.Warning_AD)
                                {
                                    // The warning field is not read from the array; this branch
                                    // assigns false to both copies whenever position 8 exists.
                                    resp.AD_Warning = false;
                                    Warning_AD_ = false;
                                }
                            }

                            // Exact, case-sensitive comparison between the key inside the
                            // decrypted record and the key on the user row. Any difference stops
                            // the login.
                            if (License_Key_AD_ != LicenceKey)
                            {
                                resp.IsSuccess = false;
                                resp.ClientMessage = "License Key not matching with Activation Details. Please Contact Administrator.";
                                return resp;
                            }

                            // Modules is a ';'-separated list, and both sides are padded with ';'
                            // so only whole IDs match. With modules "1;3;7", ModuleId 3 gives
                            // ";3;", which is found in ";1;3;7;". ModuleId 13 would not match,
                            // even though "3" appears inside "13".
                            if (!(";" + Modules_AD_ + ";").Contains(";" + Convert.ToString(objLogin.ModuleId)
                                                                                                            + ";"))
                            {
                                resp.IsSuccess = false;
                                resp.ClientMessage = "Module not subscribed for this license!";
                                return resp;
                            }
                        }
                        else
                        {
                            resp.IsSuccess = false;
                            resp.ClientMessage = "Activation Details not found. Please Contact Administrator.";
                            return resp;
                        }

                        // Refreshes the licensed menu subscription from the remote service. Its
                        // return value is ignored, so a failed refresh does not block login.
                        await GetLicensed_ModuleMenu(LicenceKey);
                        logger.Log(101, LogType.Info, "GetLicensed_ModuleMenu");

                        // Rights are checked only after license and module subscription pass. An
                        // empty result means the user has no rights for the requested module.
                        DataTable dtmoduleRights = AuthRepo.GetModuleListByUserId(UserId, Convert.ToString(objLogin.ModuleId));
                        
                        if (dtmoduleRights.Rows.Count == 0)
                        {
                            resp.IsSuccess = false;
                            resp.ClientMessage = "You do not have rights for Selected Module";
                            return resp;
                        }
                        logger.Log(101, LogType.Info, "dtmoduleRights");

                        // Role and user fields are copied only at this point, so earlier failure
                        // responses carry none of them. Convert.ToInt32(GUID) throws on a
                        // non-numeric value, which the outer catch reports.
                        resp.RoleId = dsUserDetails.Rows[0]["RoleId"].ToString();
                        resp.RoleName = dsUserDetails.Rows[0]["RoleName"].ToString();
                        resp.GUID = Convert.ToInt32(GUID);
                        resp.UserId = UserId;
                        resp.UserName = dsUserDetails.Rows[0]["UserName"].ToString();
                        resp.LicenseKey = LicenceKey;
                        resp.Currency = dsUserDetails.Rows[0]["Currency"].ToString();


                        // Convert.ToBoolean on a string accepts only "True" or "False", in any
                        // case. Other text such as "1" throws and is reported through the outer
                        // catch. When it is false, the else branch returns a token with
                        // TermsConditions false and skips the expiry and usage checks.
                        if (Convert.ToBoolean(dsUserDetails.Rows[0]["TermsConditions"].ToString()))
                        {
                            resp.TermsConditions = true;
                            // The parse loop only ever assigns false to AD_Warning, so the expiry,
                            // usage and login-recording steps below are the path taken whenever
                            // the warning field was present.
                            if (!resp.AD_Warning)
                            {
                                // LoginKeys holds the warning window in days and LoginKeys1 holds
                                // the password lifetime in days. The expiry check below runs only
                                // when both are configured.
                                string? LoginKeys = configuration.GetSection("LoginKeys:PasswordExpiryintimationDays").Value;
                                string? LoginKeys1 = configuration.GetSection("LoginKeys:PasswordExpiryInDays").Value;

                                int DaysToExpire = 0;
                                resp.lnkYes = "";
                                if (!string.IsNullOrEmpty(LoginKeys) && !string.IsNullOrEmpty(LoginKeys1))
                                {
                                    // NDaysBeforeExpire is the password lifetime and
                                    // PasswordChangedInNday is the warning window. The deadline is
                                    // the last change date plus the lifetime, and DaysToExpire is
                                    // the time left rounded to the nearest whole day.
                                    int NDaysBeforeExpire = Convert.ToInt32(LoginKeys1);
                                    int PasswordChangedInNday = Convert.ToInt32(LoginKeys);
                                    DateTime LastPasswordChangedDate = Convert.ToDateTime(dsUserDetails.Rows[0]["LastPasswordChangedDate"]);
                                    LastPasswordChangedDate = LastPasswordChangedDate.AddDays(NDaysBeforeExpire);
                                    TimeSpan DaysRemains = LastPasswordChangedDate.Subtract(DateTime.Now);
                                    DaysToExpire = Convert.ToInt32(DaysRemains.TotalDays);

                                    // With a lifetime of 90 and a window of 10, a password changed
                                    // 85 days ago leaves 5 days, which returns a "Continue"
                                    // warning. One changed 95 days ago gives -5, which goes to the
                                    // else branch.
                                    if (DaysToExpire <= PasswordChangedInNday)
                                    {
                                        // Both warning and expiry responses report IsSuccess true
                                        // with LogID "0" and a token, but return before any login
                                        // status is recorded. The lnkYes value tells the client
                                        // which prompt to show.
                                        if (DaysToExpire > 0)
                                        {
                                            resp.lnkYes = "Continue";
                                            resp.ClientMessage = "Your password is going to expired  within " + DaysToExpire + " days .  Please change your password ";
                                            resp.IsSuccess = true;
                                            resp.LogID = "0";
                                            resp.AccessToken = JWTHelper.GenerateToken(null);
                                            return resp;
                                        }

                                        else
                                        {
                                            // Re-checks against the exact deadline instead of the
                                            // rounded day count. With 0.3 days left, DaysToExpire
                                            // rounds to 0 but the deadline has not passed, so
                                            // login falls through and continues.
                                            LastPasswordChangedDate = Convert.ToDateTime(dsUserDetails.Rows[0]["LastPasswordChangedDate"]);
                                            if (LastPasswordChangedDate.AddDays(NDaysBeforeExpire) < DateTime.Now)
                                            {
                                                resp.lnkYes = "Cancel";
                                                resp.ClientMessage = "Your password is expired. Please set new password";
                                                resp.IsSuccess = true;
                                                resp.LogID = "0";
                                                resp.AccessToken = JWTHelper.GenerateToken(null);
                                                return resp;
                                            }
                                        }
                                    }
                                }


                                logger.Log(101, LogType.Info, "License_Usage_Type1");
                                // False means the repository returned rows in either of its first
                                // two result tables. The response then still succeeds with a
                                // token, but is flagged License_Usage_Type1 false and no login
                                // status is recorded.
                                bool LicenseApplyCheck = await License_Usage_Type1(LicenceKey, objLogin.UserName, objLogin.IPAddress, objLogin.AuthKey);
                                if (LicenseApplyCheck == false)
                                {
                                    resp.IsSuccess = true;
                                    resp.LogID = "0";
                                    resp.AccessToken = JWTHelper.GenerateToken(null);
                                    resp.License_Usage_Type1 = false;
                                    return resp;
                                }
                                else
                                {
                                    resp.License_Usage_Type1 = true;
                                }
                                // Parameters for recording the login. LoggedIn is 1 and LogID "0"
                                // is sent in, and the OperatingSystem entry is filled from the
                                // request's AuthKey.
                                Dictionary<string, object> dataSet = new()
                                {
                                    { "UserID", UserId },
                                    { "LoggedIn", 1 },
                                    { "GUID", GUID },
                                    { "IPAddress", objLogin.IPAddress },
                                    { "MachineName", objLogin.MachineName },
                                    { "Browser", objLogin.Browser },
                                    { "OperatingSystem", objLogin.AuthKey },
                                    { "Remarks", "" },
                                    { "LogID", "0" },
                                    {"ModuleId", objLogin.ModuleId },

                                };
                                logger.Log(101, LogType.Info, "LogID");

                                // LogID stays "0" unless the update returns a row, whose first
                                // cell then replaces it.
                                resp.LogID = "0";
                                DataTable dtUpdateLoginStatus = AuthRepo.UpdateLoginStatus(dataSet);
                                logger.Log(101, LogType.Info, "dtUpdateLoginStatus-1");
                                logger.Log(101, LogType.Info, "dtUpdateLoginStatus-UserId " + UserId);

                                if (dtUpdateLoginStatus.Rows.Count > 0)
                                {
                                    logger.Log(101, LogType.Info, "dtUpdateLoginStatus-2");
                                    resp.IsSuccess = true;
                                    resp.AccessToken = JWTHelper.GenerateToken(null);
                                    logger.Log(101, LogType.Info, "dtUpdateLoginStatus-3");
                                    logger.Log(101, LogType.Info, "AccessToken 1 @@@: " + (string.IsNullOrEmpty(resp.AccessToken) ? "none" : "issued"));
                                    logger.Log(101, LogType.Info, "UserId 1 @@@: " + UserId);
                                    logger.Log(101, LogType.Info, "AccessToken 2 @@@: " + (string.IsNullOrEmpty(resp.AccessToken) ? "none" : "issued"));
                                    logger.Log(101, LogType.Info, "UserId 2 @@@: " + UserId);
                                    logger.Log(101, LogType.Info, "dtUpdateLoginStatus-4");

                                    // The first column of the first returned row is the identifier
                                    // Logout later passes back as LogID to close this session.
                                    resp.LogID = dtUpdateLoginStatus.Rows[0][0].ToString();
                                    logger.Log(101, LogType.Info, "LogID " + resp.LogID.ToString());
                                }

                            }
                            else
                            {
                                // Taken when AD_Warning is true. A token is issued without the
                                // expiry, usage or login-status steps.
                                resp.AccessToken = JWTHelper.GenerateToken(null);
                                resp.IsSuccess = true;
                                return resp;
                            }
                            logger.Log(101, LogType.Info, "after AccessToken : " + (string.IsNullOrEmpty(resp.AccessToken) ? "none" : "issued"));
                            return resp;
                        }
                        else
                        {
                            // Terms not accepted still yields a successful response with a token.
                            // TermsConditions false is what tells the client what to do next.
                            resp.TermsConditions = false;
                            resp.AccessToken = JWTHelper.GenerateToken(null);
                            resp.IsSuccess = true;
                        }
                        // Defaults LogID to "0" when no branch set it, so the response never
                        // carries an empty log identifier.
                        if(string.IsNullOrEmpty(resp.LogID))
                        {
                            resp.LogID = "0";
                        }
                        return resp;
                }
                else
                {
                        // The user lookup found nothing. The failed attempt is passed to the
                        // repository with the configured limits, and the response reports invalid
                        // credentials whether or not that call succeeds.
                        try
                        {
                            logger.Log(101, LogType.Info, "MaxInvalidPasswordAttempts");
                            // Convert.ToInt32 returns 0 for a missing (null) setting and throws on
                            // non-numeric text. A throw lands in the catch below and gives the
                            // same invalid-credentials response.
                            int MaxInvalidPasswordAttempts = Convert.ToInt32(configuration.GetSection("LoginKeys:MaxInvalidPasswordAttempts").Value);
                            int PasswordAttemptWindow = Convert.ToInt32(configuration.GetSection("LoginKeys:PasswordAttemptWindow").Value);
                            AuthRepo.Membership_UpdateUserInfo("/",
                                                    objLogin.UserName,
                                                    false,
                                                    true,
                                                    MaxInvalidPasswordAttempts, PasswordAttemptWindow,
                                                    objLogin.CurrentTimeUtc, objLogin.LastLoginDate, objLogin.LastActivityDate);
                        }
                        catch
                        {
                            resp.IsSuccess = false;
                            resp.ClientMessage = "Invalid Username or Password";
                            return resp;
                        }
                }
                // Reached only after the failed-attempt path above. Every successful or
                // license-related path returns earlier.
                resp.IsSuccess = false;
                resp.ClientMessage = "Invalid Username or Password";
            }
            catch (Exception ex)
            {
                // The log records the innermost available message, while the client receives the
                // outer exception's message as ClientMessage.
                logger.Log(101, LogType.Info, "Exception " + (ex.InnerException ?? ex).Message.ToString());
                resp.IsSuccess = false;
                resp.ClientMessage = ex.Message.ToString();

            }
            return resp;
        }

        [HttpPost]
        public BaseResponse UpdateLoginStatus(Dictionary<string, object> objData)
        {
            BaseResponse objBaseResponse = new BaseResponse();

            try
            {
                DataTable dtUpdateLoginStatus = AuthRepo.UpdateLoginStatus(objData);
                objBaseResponse.Data = "0";
                if (dtUpdateLoginStatus.Rows.Count > 0)
                {
                    objBaseResponse.Data = dtUpdateLoginStatus.Rows[0][0].ToString();
                }

                objBaseResponse.IsSuccess = true;
            }
            catch
            {
                objBaseResponse.IsSuccess = false;
                objBaseResponse.Data = "0";
            }



            return objBaseResponse;
        }

        [HttpPost]
        public BaseResponse Logout(UserLogoutStatus objData)
        {
            BaseResponse objBaseResponse = new BaseResponse();
            objBaseResponse.IsSuccess = false;
            string AccessToken = objData.AccessToken;
            try
            {
                if (!string.IsNullOrEmpty(AccessToken))
                {
                    // A helper is created per call over the shared Constants.cache, so the
                    // blacklist entry outlives this request.
                    TokenBlacklistHelper helper = new TokenBlacklistHelper(Constants.cache);
                    helper.AddToBlacklist(AccessToken);

                    // Field names match those used by Login, and LogID carries the identifier
                    // Login returned. The LoggedIn value comes from the caller's LoginStatus.
                    Dictionary<string, object> dataSet = new Dictionary<string, object>();
                    dataSet.Add("UserID", objData.UserId);
                    dataSet.Add("LoggedIn", objData.LoginStatus);
                    dataSet.Add("GUID", objData.GUID);
                    dataSet.Add("IPAddress", objData.IPAddress);
                    dataSet.Add("MachineName", objData.MachineName);
                    dataSet.Add("Browser", objData.Browser);
                    dataSet.Add("OperatingSystem", objData.OperatingSystem);
                    dataSet.Add("Remarks", objData.Remark);
                    dataSet.Add("LogID", objData.LogID);
                    dataSet.Add("ModuleId", objData.MODULE_ID);
                    // The returned table is not inspected. Reaching the next line without an
                    // exception is what counts as success.
                    DataTable dtUpdateLoginStatus = AuthRepo.UpdateLoginStatus(dataSet);

                    objBaseResponse.IsSuccess = true;
                }
            }
            catch (SqlException ex)
            {
                // Database errors return only their message, while any other exception returns its
                // full ToString text including the stack trace.
                objBaseResponse.ClientMessage = ex.Message;
            }
            catch (Exception ex)
            {
                objBaseResponse.ClientMessage = ex.ToString();
            }
            return objBaseResponse;
        }

        [HttpPost]
        public BaseResponse ValidateAccessToken(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = true;

            return resp;
        }

        [HttpPost]
        public BaseResponse BlackListActiveTokens(Dictionary<string, object> objData)
        {
            BaseResponse objBaseResponse = new BaseResponse();
            objBaseResponse.IsSuccess = false;

            try
            {
                string UserId = objData["UserID"].ToString();
                string AccessToken = objData["AccessToken"].ToString();

                DataTable dtKillOldSessions = AuthRepo.KillOldSession(objData);
                objBaseResponse.IsSuccess = true;

                objBaseResponse.Data = JsonConvert.SerializeObject(dtKillOldSessions);
            }
            catch (Exception ex)
            {
                objBaseResponse.ClientMessage = ex.ToString();
            }

            return objBaseResponse;
        }

        [HttpPost]
        public async Task<BaseResponse> GetLicencingFaith(string LicenseKey, string GUID, string InstallationId)
        {
            BaseResponse objBaseResponse = new BaseResponse();
            string apiUrl = "http://licensing.example/getfaith.asmx/CheckKey";
            int mode = 2; 

            using (HttpClient httpClient = new HttpClient())
            {
                try
                {
                    // The query values are interpolated without encoding, so the key, GUID and
                    // installation ID are sent exactly as stored.
                    string url = $"{apiUrl}?key={LicenseKey}&guid={GUID}&InstallationId={InstallationId}&Mode={mode}";

                    HttpResponseMessage response = await httpClient.GetAsync(url);

                    if (response.IsSuccessStatusCode)
                    {
                        string responseBody = await response.Content.ReadAsStringAsync();
                        // Parse xml data into json/ class
                        string xmlContent = responseBody;
                        XmlDocument xmlDocument = new XmlDocument();
                        xmlDocument.LoadXml(xmlContent);
                        // The service wraps its JSON payload as the text content of the root XML
                        // element. InnerText extracts it for deserialization into licresponse.
                        string jsonString = xmlDocument.DocumentElement.InnerText;
                        licresponse licmodel = JsonConvert.DeserializeObject<licresponse>(jsonString);

                        // Fields are joined with '#' in the order Login's parse loop expects.
                        // valid_till is reformatted as yyyy-MM-dd, and the update date is the
                        // current local date as dd/MM/yyyy, which Login later rewrites as
                        // yyyy-MM-dd.
                        if (licmodel.valid == true)
                        {
                            //For Login Details
                            string licresp = LicenseKey + "#" +
                                                licmodel.Modules + "#" +
                                                Convert.ToDateTime(licmodel.valid_till).ToString("yyyy-MM-dd") + "#" +
                                                licmodel.valid.ToString() + "#" +
                                                licmodel.message + "#" +
                                                DateTime.Now.ToString("dd/MM/yyyy") + "#" +
                                                licmodel.License_Type.ToString() + "#" +
                                                licmodel.ConcurrencyCount.ToString() + "#" +
                                                licmodel.warning.ToString();
                            // Insert-or-update keyed by license key, so each successful validation
                            // replaces the previous activation record.
                            AuthRepo.License_Activation_InsertUpdate(LicenseKey, Encryption.Encrypt(licresp));

                            objBaseResponse.IsSuccess = true;
                        }
                        else
                        {
                            objBaseResponse.IsSuccess = false;
                        }
                    }
                }
                catch
                {
                    objBaseResponse.IsSuccess = false;
                }
            }

            return objBaseResponse;
        }

        [HttpPost]
        public PageSecurity GetPageSecurity_ByUserId(Pagebase objData)
        {
            PageSecurity objBaseResponse = new PageSecurity();

            int ModuleRight = 0;
            int MenuRight = 0;
            try
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("UserId", objData.UserId);
                parameters.Add("Right_Type", objData.RightType);
                parameters.Add("PageSecurityName", objData.PageSecurityName);
                DataTable dtPageSecurity = AuthRepo.GetPageSecurity_ByUserId(parameters);

                try
                {
                    // Any failure reading the first row, including an empty table, is treated as
                    // no rights rather than as an error.
                    ModuleRight = Convert.ToInt32(dtPageSecurity.Rows[0]["Is_Module_Right"]);
                    MenuRight = Convert.ToInt32(dtPageSecurity.Rows[0]["Is_Menu_Right"]);
                }
                catch
                {
                    ModuleRight = 0;
                    MenuRight = 0;
                }


                #region[APPLY AUTO LOGOUT IF MODULERIGHT IS 0]
                try
                {
                    // The logout entry has LoggedIn 0 and a fixed remark. Errors while recording
                    // it are swallowed, so the rights are still returned.
                    if (ModuleRight == 0)
                    {
                        objBaseResponse.Data = "";

                        Dictionary<string, object> dataSet = new()
                    {
                        { "UserID", objData.UserId },
                        { "LoggedIn", 0 },
                        { "GUID", objData.GUID },
                        { "IPAddress", objData.IPAddress },
                        { "MachineName", objData.MachineName },
                        { "Browser", objData.Browser },
                        { "OperatingSystem", objData.BrowserFingerPrintKey },
                        { "Remarks", "Due ModuleRight Logout" },
                        { "LogID", "0" },
                        {"ModuleId", objData.MODULE_ID },

                    };

                        DataTable dtUpdateLoginStatus = AuthRepo.UpdateLoginStatus(dataSet);
                    }
                }
                catch
                {

                }
                #endregion


                // IsSuccess is true even when both rights are 0. Only a failure in the outer
                // lookup reports false.
                objBaseResponse.IsSuccess = true;
                objBaseResponse.ModuleRight = ModuleRight;
                objBaseResponse.MenuRight = MenuRight;
            }
            catch
            {
                objBaseResponse.IsSuccess = false;
            }


            return objBaseResponse;
        }

        /// <summary>
        /// Anonymous so the module list can be fetched before login. The numbered log lines only
        /// trace progress through the call.
        /// </summary>
        [AllowAnonymous]
        [HttpPost]
        public BaseResponse ModuleList(Dictionary<string, object> objData)
        {
            Logger logger = Logger.GetInstance;
            BaseResponse objBaseResponse = new BaseResponse();
            objBaseResponse.IsSuccess = false;

            logger.Log(101, LogType.Info, "module list called");
            try
            {
                logger.Log(101, LogType.Info, "1111");
                // The caller's dictionary is passed through unchanged, and the resulting table is
                // returned as a JSON string in Data.
                DataTable dtModuleList = AuthRepo.GetModuleList(objData);
                objBaseResponse.IsSuccess = true;
                logger.Log(101, LogType.Info, "2222");

                objBaseResponse.Data = JsonConvert.SerializeObject(dtModuleList);
                logger.Log(101, LogType.Info, "3333");
            }
            catch (Exception ex)
            {
                logger.Log(101, LogType.Info, "exception ---" + ex.ToString());
                objBaseResponse.ClientMessage = ex.Message.ToString();
            }

            return objBaseResponse;
        }

        [HttpPost]
        public BaseResponse GetSubscribedMenuList(Dictionary<string, object> objData)
        {
            BaseResponse objBaseResponse = new BaseResponse();
            objBaseResponse.IsSuccess = false;
            try
            {
                DataTable dtParentMenu = AuthRepo.GetSubscribedMenuList(objData);
                objBaseResponse.Data = JsonConvert.SerializeObject(dtParentMenu);
                objBaseResponse.IsSuccess = true;

            }
            catch (Exception ex)
            {
                objBaseResponse.ClientMessage = ex.Message.ToString();
            }

            return objBaseResponse;
        }

        [HttpPost]
        public BaseResponse GetSubscribedModuleList(Dictionary<string, object> objData)
        {
            BaseResponse objBaseResponse = new BaseResponse();
            objBaseResponse.IsSuccess = false;
            try
            {
                DataTable dtModuleList = AuthRepo.GetSubscribedModuleList(objData);
                objBaseResponse.Data = JsonConvert.SerializeObject(dtModuleList);
                objBaseResponse.IsSuccess = true;

            }
            catch (Exception ex)
            {
                objBaseResponse.ClientMessage = ex.Message.ToString();
            }

            return objBaseResponse;
        }

        [NonAction]
        public bool CheckForInternetConnection()
        {
            try
            {
                string url = "http://licensing.example/getfaith.asmx";
                using (WebClient wc = new WebClient())
                using (wc.OpenRead(url))
                    return true;
            }
            catch
            {

                return false;
            }
        }

        [HttpPost]
        public async Task<int> GetLicensed_ModuleMenu(string LicenceKey)
        {
            //  GET ALL MENU LIST BASED ON MODULE
            int menurecordcount = 0;
            licresponse model = new licresponse();
            model.valid = false;
            String apimodulewiseUrl = "http://licensing.example/getfaith.asmx/GetAllLicenseMenu" + "?Key=" + LicenceKey;
            using (HttpClient httpClient = new HttpClient())
            {
                try
                {
                    HttpResponseMessage response = await httpClient.GetAsync(apimodulewiseUrl);
                    if (response.IsSuccessStatusCode)
                    {
                        string responseBody = await response.Content.ReadAsStringAsync();
                        // Parse xml data into json/ class
                        string xmlContent = responseBody;
                        XmlDocument xmlDocument = new XmlDocument();
                        xmlDocument.LoadXml(xmlContent);
                        string jsonString = xmlDocument.DocumentElement.InnerText;
                        // The payload is a JSON array extracted from the root XML element's text,
                        // the same wrapping that GetLicencingFaith unpacks.
                        List<licMenus> licmenumodel = JsonConvert.DeserializeObject<List<licMenus>>(jsonString);

                        DataTable MenulistDt = new DataTable();
                        MenulistDt.Columns.Add("ModuleID");
                        MenulistDt.Columns.Add("MenuLevel");
                        MenulistDt.Columns.Add("Menu");
                        foreach (licMenus menu in licmenumodel)
                        {
                            if (menu.available)
                            {
                                // A menu string "a#b#c" becomes three rows with levels -1, 0 and
                                // 1, so the first segment always gets level -1. Each segment is
                                // stored encrypted.
                                string[] menuIds = menu.menu.Split('#');
                                int menulevel = -1;
                                foreach (string menuId in menuIds)
                                {
                                    MenulistDt.Rows.Add(menu.ModuleID, menulevel, Encryption.Encrypt(menuId));
                                    menulevel += 1;
                                }
                            }
                            // Counts every entry returned, whether available or not. The return
                            // value therefore reflects the size of the service response, not the
                            // number of rows stored.
                            menurecordcount += 1;
                        }
                        // Called even when no entry was available, in which case an empty table is
                        // passed for this key.
                        AuthRepo.License_MenuSubcription_InsertUpdate(LicenceKey, MenulistDt);
                    }
                }
                catch
                {
                    return 0;
                }

            }
            if (menurecordcount > 0)
            { return 1; }
            else { return 0; }
        }

        [HttpPost]
        public BaseResponse UpdateLicenseKey(Dictionary<string, object> objData)
        {
            BaseResponse objBaseResponse = new BaseResponse();
            int dtUpdateLoginStatus = 0;

            try
            {
                dtUpdateLoginStatus = AuthRepo.UpdateLicenseKey(objData);
                objBaseResponse.IsSuccess = true;
            }
            catch
            {
                objBaseResponse.IsSuccess = false;
                objBaseResponse.Data = "0";
            }
            return objBaseResponse;
        }

        [NonAction]
        public async Task<bool> License_Usage_Type1(string License_Key, string User_Name, String IPAddress, String BrowserFingerPrintKey)
        {
            bool returnValue = true;
            try
            {
                DataSet ds = AuthRepo.License_Usage_Type1(License_Key, User_Name, IPAddress, BrowserFingerPrintKey);
                if (ds != null && ds.Tables.Count > 1)
                {
                    if (ds.Tables[0].Rows.Count > 0 || ds.Tables[1].Rows.Count > 0)
                    {
                        returnValue = false;
                    }
                }
            }
            catch
            {
            }
            return returnValue;
        }

        [HttpPost]
        [AllowAnonymous]
        public BaseResponse License_Usage_Type1(Dictionary<string, object> objData)
        {
            BaseResponse objBaseResponse = new BaseResponse();
            objBaseResponse.IsSuccess = true;

            try
            {
                DataSet ds = AuthRepo.License_Usage_Type1(objData["License_Key"].ToString(), objData["User_Name"].ToString()
                    , objData["IPAddress"].ToString(), objData["BrowserFingerPrintKey"].ToString());

                if (ds.Tables[2].Rows.Count == 0)
                {
                    objBaseResponse.IsSuccess = false;
                    return objBaseResponse;
                }
                if (ds.Tables[0].Rows.Count > 0 || ds.Tables[1].Rows.Count > 0)
                {
                    objBaseResponse.IsSuccess = false;
                }
            }
            catch
            {
                objBaseResponse.IsSuccess = false;
            }

            return objBaseResponse;
        }

        [HttpPost]
        public BaseResponse GetProcessList_ByUserId(Dictionary<string, object> objData)
        {
            BaseResponse objBaseResponse = new BaseResponse();
            try
            {
                DataTable dtProcessList = AuthRepo.GetProcessList_ByUserId(objData);
                objBaseResponse.Data = JsonConvert.SerializeObject(dtProcessList);
                objBaseResponse.IsSuccess = true;
            }
            catch
            {
                objBaseResponse.IsSuccess = false;
                objBaseResponse.Data = "0";
            }
            return objBaseResponse;
        }

        [HttpPost]
        public BaseResponse SaveLoginNotification(SPCall objData)
        {
            BaseResponse objBaseResponse = new BaseResponse();
            try
            {
                int Result = AuthRepo.SaveLoginNotification(objData);
                if (Result >= 0)
                {
                    objBaseResponse.IsSuccess = true;
                    objBaseResponse.Data = Result.ToString();
                }
                else
                {
                    objBaseResponse.IsSuccess = false;
                    objBaseResponse.ClientMessage = "Something went wrong";
                    objBaseResponse.Data = "-1";
                }
            }
            catch (Exception ex)
            {
                objBaseResponse.IsSuccess = false;
                objBaseResponse.ClientMessage = ex.Message;
            }
            return objBaseResponse;
        }

        [HttpPost]
        public BaseResponse GetLoginNotificationList(Dictionary<string, object> objData)
        {
            BaseResponse objBaseResponse = new BaseResponse();
            objBaseResponse.IsSuccess = false;

            try
            {
                DataSet queryResult = AuthRepo.GetLoginNotificationList(objData);
                objBaseResponse.IsSuccess = true;

                objBaseResponse.Data = JsonConvert.SerializeObject(queryResult);
            }
            catch (Exception ex)
            {
                objBaseResponse.ClientMessage = ex.Message.ToString();
            }

            return objBaseResponse;
        }

        [HttpPost]
        public BaseResponse SaveLoginNotificationLog(SPCall objData)
        {
            BaseResponse objBaseResponse = new BaseResponse();
            try
            {
                int Result = AuthRepo.SaveLoginNotificationLog(objData);
                if (Result >= 0)
                {
                    objBaseResponse.IsSuccess = true;
                    objBaseResponse.Data = Result.ToString();
                }
                else
                {
                    objBaseResponse.IsSuccess = false;
                    objBaseResponse.ClientMessage = "Something went wrong";
                    objBaseResponse.Data = "-1";
                }
            }
            catch (Exception ex)
            {
                objBaseResponse.IsSuccess = false;
                objBaseResponse.ClientMessage = ex.Message;
            }
            return objBaseResponse;
        }

        [HttpPost]
        public BaseResponse ReGenerateToken(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = true;
            resp.ClientMessage = JWTHelper.GenerateToken(objData);
            return resp;
        }
    }
}
