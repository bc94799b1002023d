/*
 * Exposes the alert module's HTTP POST endpoints. Each one hands the posted body to the injected
 * IAlertRepo and wraps the outcome in a BaseResponse envelope. Read actions serialize whatever the
 * repository returns into a JSON string placed in Data. Write actions get back an integer count
 * and treat any value of zero or more as success, and a few actions inspect a returned table's
 * rows before deciding. Most actions catch exceptions and copy the message into ClientMessage, so
 * a failure usually arrives as an ordinary response rather than an error status.
 */
using HighriseAPI.Common;
using HighriseAPI.Models.DataModel.Interface;
using HighriseAPI.Models.Entity;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System.Data.SqlClient;
using System.IO;

namespace HighriseAPI.Controller
{
    /// <summary>
    /// The route template maps the controller and action names, so GetAlertTray answers POST
    /// Alerts/GetAlertTray. ApiController binds complex parameters such as the dictionaries and
    /// SPCall from the request body and sends 400 automatically when model state is invalid.
    /// Authorize requires an authenticated user for every action except those marked
    /// AllowAnonymous.
    /// </summary>
    [Route("[controller]/[action]")]
    [ApiController]
    [Authorize]
    public class AlertsController : ControllerBase
    {
        #region Properties  
        /// <summary>
        /// The data-access dependency that every action except GetAttachfileinfo delegates to. It
        /// is get-only, so it stays fixed once the constructor assigns it.
        /// </summary>
        public IAlertRepo AlertRepo { get; }

        private readonly IConfiguration configuration;
        #endregion

        #region ...............Constructors ............    
        /// <summary>
        /// ASP.NET Core dependency injection supplies both arguments when a request creates the
        /// controller, so each request works with whatever repository instance the container
        /// resolves for it.
        /// </summary>
        public AlertsController(IAlertRepo _AlertRepo, IConfiguration _configuration)
        {
            AlertRepo = _AlertRepo;
            configuration = _configuration;
        }


        /// <summary>
        /// Takes an SPCall rather than a dictionary, so the body must bind to that type or
        /// ApiController rejects the request before this method runs.
        /// </summary>
        [HttpPost]
        public BaseResponse SaveEventConfig(SPCall objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;

            try
            {
                int count = AlertRepo.SaveEventConfig(objData);
                // Only the sign of the count decides the outcome. A count of 3 gives IsSuccess
                // true and Data "3", a count of 0 is still a success with Data "0", and -1 gives
                // the generic message.
                if (count >= 0)
                {
                    resp.IsSuccess = true;
                    resp.Data = count.ToString();
                }
                else
                {
                    resp.IsSuccess = false;
                    resp.ClientMessage = "Something went wrong";
                }
            }
            catch (SqlException ex)
            {
                // The SqlException catch must come before the general one, because C# rejects a
                // specific catch that follows a broader one. Both branches leave IsSuccess at the
                // false set above and return the raw exception text.
                resp.ClientMessage = ex.Message.ToString();
            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }

        /// <summary>
        /// IsSuccess is not preset here, so each path below, including both catches, assigns it
        /// explicitly.
        /// </summary>
        [HttpPost]
        public BaseResponse Tray_Delete(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            try
            {
                int count = AlertRepo.Tray_Delete(objData);
                // Same sign rule as SaveEventConfig: the number itself is only echoed back as text
                // in Data.
                if (count >= 0)
                {
                    resp.IsSuccess = true;
                    resp.Data = count.ToString();
                }
                else
                {
                    resp.IsSuccess = false;
                    resp.ClientMessage = "Something went wrong";
                }

            }
            catch (SqlException ex)
            {
                resp.IsSuccess = false;
                resp.ClientMessage = ex.Message.ToString();
            }
            catch (Exception ex)
            {
                resp.IsSuccess = false;
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }

        /// <summary>
        /// Any return from the repository counts as success, including an empty result. The payload
        /// arrives as a JSON string inside Data, so a client has to parse Data a second time after
        /// reading the envelope.
        /// </summary>
        [HttpPost]
        public BaseResponse GetAlertTray(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;

            try
            {
                var dt = AlertRepo.GetAlertTray(objData);
                resp.IsSuccess = true;
                // When the repository hands back a DataTable, Json.NET writes it as an array of
                // row objects keyed by column name. For example, one row with Id 5 and Name "A"
                // becomes [{"Id":5,"Name":"A"}].
                resp.Data = JsonConvert.SerializeObject(dt);

            }
            catch (SqlException ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }


        /// <summary>
        /// Same read pattern as GetAlertTray, forwarding the dictionary unchanged to the
        /// repository's GetConfig_For.
        /// </summary>
        [HttpPost]
        public BaseResponse GetConfig_For(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;

            try
            {
                var dt = AlertRepo.GetConfig_For(objData);
                resp.IsSuccess = true;
                resp.Data = JsonConvert.SerializeObject(dt);

            }
            catch (SqlException ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }
        #endregion

        #region ..............ALERT SERVICES..........
        /// <summary>
        /// Read pattern: the repository result for GetAudiunceMasterData is serialized into Data,
        /// and only an exception marks failure.
        /// </summary>
        [HttpPost]
        public BaseResponse GetAudiunceMasterData(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;

            try
            {
                var dt = AlertRepo.GetAudiunceMasterData(objData);
                resp.IsSuccess = true;
                resp.Data = JsonConvert.SerializeObject(dt);

            }
            catch (SqlException ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }
        /// <summary>
        /// Same shape as GetAudiunceMasterData, calling the repository's GetAudiunce with the
        /// posted dictionary.
        /// </summary>
        [HttpPost]
        public BaseResponse GetAudiunce(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;

            try
            {
                var dt = AlertRepo.GetAudiunce(objData);
                resp.IsSuccess = true;
                resp.Data = JsonConvert.SerializeObject(dt);

            }
            catch (SqlException ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }
        /// <summary>
        /// There is a single catch here, so SQL and other errors are reported the same way.
        /// IsSuccess true only means the repository call returned without throwing. Whether the OTP
        /// matched has to be read from the serialized Data by the caller.
        /// </summary>
        [HttpPost]
        public BaseResponse OTP_Validate(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;
            try
            {
                var dt = AlertRepo.OTP_Validate(objData);
                resp.IsSuccess = true;
                resp.Data = JsonConvert.SerializeObject(dt);

            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }
        /// <summary>
        /// Data is never set here. The whole answer is carried by IsSuccess, plus ClientMessage
        /// when an exception occurs.
        /// </summary>
        [HttpPost]
        public BaseResponse VerifyAlertSend(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;

            try
            {
                var dt = AlertRepo.VerifyAlertSend(objData);
                // The row-count test keeps Rows[0] from throwing on an empty table, which instead
                // yields IsSuccess false with no message. A Status of 1 passes, and 0, 2 or any
                // other number fails. A DBNull Status makes Convert.ToInt32 throw, and the catch
                // returns that message.
                if (dt.Rows.Count > 0 && Convert.ToInt32(dt.Rows[0]["Status"]) == 1)
                {
                    resp.IsSuccess = true;
                }
            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }
        /// <summary>
        /// Although the name suggests a write, this follows the read pattern. The repository result
        /// is serialized into Data rather than checked as a count, so success means only that
        /// nothing threw.
        /// </summary>
        [HttpPost]
        public BaseResponse SaveEventTransaction(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;
            try
            {
                var dt = AlertRepo.SaveEventTransaction(objData);
                resp.IsSuccess = true;
                resp.Data = JsonConvert.SerializeObject(dt);

            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }



        #endregion

        #region ........ALERT CONFIGURARTION............

        /// <summary>
        /// Calls the repository's GetMasterDropDownList, the same method the GetMasterDropDownList
        /// action uses, so both routes give the same response for the same body.
        /// </summary>
        [HttpPost]
        public BaseResponse AlertConfigMaster(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;

            try
            {
                var dt = AlertRepo.GetMasterDropDownList(objData);
                resp.IsSuccess = true;
                resp.Data = JsonConvert.SerializeObject(dt);

            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }
        /// <summary>
        /// Read pattern: whatever GetEventConfigurationData returns is serialized into Data without
        /// inspection.
        /// </summary>
        [HttpPost]
        public BaseResponse GetEventConfigurationData(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;

            try
            {
                var dt = AlertRepo.GetEventConfigurationData(objData);
                resp.IsSuccess = true;
                resp.Data = JsonConvert.SerializeObject(dt);

            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }
        /// <summary>
        /// Shares its repository call with AlertConfigMaster above, so changing the repository
        /// method changes both endpoints.
        /// </summary>
        [HttpPost]
        public BaseResponse GetMasterDropDownList(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;

            try
            {
                var dt = AlertRepo.GetMasterDropDownList(objData);
                resp.IsSuccess = true;
                resp.Data = JsonConvert.SerializeObject(dt);

            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }

        /// <summary>
        /// Data is left unset. The response carries only IsSuccess true, or the exception message
        /// when the repository call throws.
        /// </summary>
        [HttpPost]
        public BaseResponse InitEvents(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;
            try
            {
                var dt = AlertRepo.InitEvents(objData);
                resp.IsSuccess = true;

            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }



        /// <summary>
        /// Read pattern: the repository's GetTransactionAlertDetails result is serialized into
        /// Data, and an empty result still counts as success.
        /// </summary>
        [HttpPost]
        public BaseResponse GetTransactionAlertDetails(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;
            try
            {
                var dt = AlertRepo.GetTransactionAlertDetails(objData);
                resp.IsSuccess = true;
                resp.Data = JsonConvert.SerializeObject(dt);

            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }

        /// <summary>
        /// Same shape as GetTransactionAlertDetails, calling the repository's GetTransactionAlert.
        /// </summary>
        [HttpPost]
        public BaseResponse GetTransactionAlert(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;
            try
            {
                var dt = AlertRepo.GetTransactionAlert(objData);
                resp.IsSuccess = true;
                resp.Data = JsonConvert.SerializeObject(dt);

            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }
        #endregion

        #region ...Design Policy Alert...
        /// <summary>
        /// Read pattern: the account list from the repository is serialized into Data without
        /// checking for rows.
        /// </summary>
        [HttpPost]
        public BaseResponse GetAccountlist(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;

            try
            {
                var dt = AlertRepo.GetAccountlist(objData);
                resp.IsSuccess = true;
                resp.Data = JsonConvert.SerializeObject(dt);

            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }


        /// <summary>
        /// Read pattern: whatever GetFrequencyMaster returns is serialized into Data.
        /// </summary>
        [HttpPost]
        public BaseResponse GetFrequencyMaster(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;

            try
            {
                var dt = AlertRepo.GetFrequencyMaster(objData);
                resp.IsSuccess = true;
                resp.Data = JsonConvert.SerializeObject(dt);

            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }

        /// <summary>
        /// Read pattern: whatever GetRecipientsMaster returns is serialized into Data.
        /// </summary>
        [HttpPost]
        public BaseResponse GetRecipientsMaster(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;

            try
            {
                var dt = AlertRepo.GetRecipientsMaster(objData);
                resp.IsSuccess = true;
                resp.Data = JsonConvert.SerializeObject(dt);

            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }

        /// <summary>
        /// The repository call is awaited, so an exception from the task is rethrown at the await
        /// and lands in the catch. A failed delete therefore returns IsSuccess false with the
        /// message rather than a faulted request.
        /// </summary>
        [HttpPost]
        public async Task<BaseResponse> DeleteTrigger(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            try
            {
                int count = await AlertRepo.DeleteTrigger(objData);

                // A count of 0 still counts as success and is returned as "0". Only a negative
                // count, such as -1, produces "Something went wrong".
                if (count >= 0)
                {
                    resp.IsSuccess = true;
                    resp.Data = count.ToString();
                }
                else
                {
                    resp.IsSuccess = false;
                    resp.ClientMessage = "Something went wrong";
                }



            }
            catch (Exception ex)
            {
                resp.IsSuccess = false;
                resp.ClientMessage = ex.Message.ToString();
            }
            return resp;
        }



        /// <summary>
        /// Mirrors DeleteTrigger: the awaited count follows the same sign rule, and exceptions from
        /// the task are caught and returned as ClientMessage.
        /// </summary>
        [HttpPost]
        public async Task<BaseResponse> SaveTrigger(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            try
            {
                int count = await AlertRepo.SaveTrigger(objData);

                if (count >= 0)
                {
                    resp.IsSuccess = true;
                    resp.Data = count.ToString();
                }
                else
                {
                    resp.IsSuccess = false;
                    resp.ClientMessage = "Something went wrong";
                }



            }
            catch (Exception ex)
            {
                resp.IsSuccess = false;
                resp.ClientMessage = ex.Message.ToString();
            }
            return resp;
        }


        /// <summary>
        /// Read pattern: the repository's GetEntityList result is serialized into Data.
        /// </summary>
        [HttpPost]
        public BaseResponse GetEntityList(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;

            try
            {
                var dt = AlertRepo.GetEntityList(objData);
                resp.IsSuccess = true;
                resp.Data = JsonConvert.SerializeObject(dt);

            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }

        /// <summary>
        /// Read pattern: the repository's GetCompanyList result is serialized into Data.
        /// </summary>
        [HttpPost]
        public BaseResponse GetCompanyList(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;

            try
            {
                var dt = AlertRepo.GetCompanyList(objData);
                resp.IsSuccess = true;
                resp.Data = JsonConvert.SerializeObject(dt);

            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }
        /// <summary>
        /// Read pattern: the repository's GetProjectListByConfiguration result is serialized into
        /// Data unchanged.
        /// </summary>
        [HttpPost]
        public BaseResponse GetProjectListByConfiguration(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;

            try
            {
                var dt = AlertRepo.GetProjectListByConfiguration(objData);
                resp.IsSuccess = true;
                resp.Data = JsonConvert.SerializeObject(dt);

            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }

        /// <summary>
        /// Read pattern: the repository's GetCompanyListByConfiguration result is serialized into
        /// Data unchanged.
        /// </summary>
        [HttpPost]
        public BaseResponse GetCompanyListByConfiguration(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;

            try
            {
                var dt = AlertRepo.GetCompanyListByConfiguration(objData);
                resp.IsSuccess = true;
                resp.Data = JsonConvert.SerializeObject(dt);

            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }

        /// <summary>
        /// Read pattern: the filter values come back from the repository and are serialized into
        /// Data.
        /// </summary>
        [HttpPost]
        public BaseResponse GetEventListFilter(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;

            try
            {
                var dt = AlertRepo.GetEventListFilter(objData);
                resp.IsSuccess = true;
                resp.Data = JsonConvert.SerializeObject(dt);

            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }

        /// <summary>
        /// Read pattern: the repository's GetEventList result is serialized into Data, and empty
        /// results still succeed.
        /// </summary>
        [HttpPost]
        public BaseResponse GetEventList(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;

            try
            {
                var dt = AlertRepo.GetEventList(objData);
                resp.IsSuccess = true;
                resp.Data = JsonConvert.SerializeObject(dt);

            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }

        /// <summary>
        /// Read pattern: the repository's GetConfiguration result is serialized into Data.
        /// </summary>
        [HttpPost]
        public BaseResponse GetConfiguration(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;

            try
            {
                var dt = AlertRepo.GetConfiguration(objData);
                resp.IsSuccess = true;
                resp.Data = JsonConvert.SerializeObject(dt);

            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }

        [HttpPost]
        public BaseResponse GetTriggers(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;

            try
            {
                // Whatever object the repository returns is handed straight to Json.NET, so its
                // shape in Data follows that object's type.
                var ds = AlertRepo.GetTriggers(objData);
                resp.IsSuccess = true;
                resp.Data = JsonConvert.SerializeObject(ds);

            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }

        /// <summary>
        /// Makes no repository call. It treats each value in the posted dictionary as a path on the
        /// server, ignores the keys, and returns the formatted size, icon and file name for each
        /// non-empty path.
        /// </summary>
        [HttpPost]
        public BaseResponse GetAttachfileinfo(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;

            try
            {
                // IsSuccess is set up front. Any exception below, such as a missing file, sets it
                // back to false in the catch.
                resp.IsSuccess = true;
                List<EventConfigurationFileinfo> attachfileList = new List<EventConfigurationFileinfo>();
                foreach (KeyValuePair<string, object> kvp in objData)
                {
                    EventConfigurationFileinfo attachfile = new EventConfigurationFileinfo();

                    // A null value throws at ToString and ends the whole request in the catch.
                    // Empty strings are skipped without an entry, so the list can be shorter than
                    // the dictionary.
                    if (!string.IsNullOrEmpty(kvp.Value.ToString()))
                    {
                        // Constructing FileInfo does not require the file to exist, but reading
                        // Length does and throws FileNotFoundException for a missing path. One bad
                        // path therefore fails the whole response.
                        FileInfo fileInfo = new FileInfo(kvp.Value.ToString());
                        attachfile.attachFileSize = FileExtensions.formatFileSize(fileInfo.Length, 3);
                        // Extension includes the leading dot, so "report.pdf" gives ".pdf" and
                        // then "pdf" before the icon lookup.
                        attachfile.attachfileicon = FileExtensions.getextension(fileInfo.Extension.Replace(".", ""));
                        attachfile.attachfilename = fileInfo.Name;
                        attachfileList.Add(attachfile);
                    }
                    // Data is reassigned on every pass with the list built so far, so the last
                    // pass determines it. For an empty dictionary the loop body never runs and
                    // Data is never assigned, although IsSuccess is already true.
                    resp.Data = JsonConvert.SerializeObject(attachfileList);
                }
            }
            catch (Exception ex)
            {
                resp.IsSuccess = false;
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }
        #endregion ...Design Policy Alert...

        #region WhatsApp       
        /// <summary>
        /// Read pattern: the template types from the repository are serialized into Data.
        /// </summary>
        [HttpPost]
        public BaseResponse GetWhatsappTemplateType(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;
            try
            {
                var dt = AlertRepo.GetWhatsappTemplateType(objData);
                resp.IsSuccess = true;
                resp.Data = JsonConvert.SerializeObject(dt);

            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }
        /// <summary>
        /// Read pattern: whatever BindWTPareameters returns is serialized into Data.
        /// </summary>
        [HttpPost]
        public BaseResponse BindWTPareameters(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;
            try
            {
                var dt = AlertRepo.BindWTPareameters(objData);
                resp.IsSuccess = true;
                resp.Data = JsonConvert.SerializeObject(dt);

            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }
        /// <summary>
        /// Read pattern: whatever GetWTParameters returns is serialized into Data.
        /// </summary>
        [HttpPost]
        public BaseResponse GetWTParameters(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;

            try
            {
                var dt = AlertRepo.GetWTParameters(objData);
                resp.IsSuccess = true;
                resp.Data = JsonConvert.SerializeObject(dt);

            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }
        /// <summary>
        /// Read pattern: the repository's GetWhatsappAccountlist result is serialized into Data.
        /// </summary>
        [HttpPost]
        public BaseResponse GetWhatsappAccountlist(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;

            try
            {
                var dt = AlertRepo.GetWhatsappAccountlist(objData);
                resp.IsSuccess = true;
                resp.Data = JsonConvert.SerializeObject(dt);

            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }
        /// <summary>
        /// Same count rule as SaveEventConfig and the same SPCall body. Zero or more succeeds, a
        /// negative count gives the generic message, and exceptions leave IsSuccess false.
        /// </summary>
        [HttpPost]
        public BaseResponse SaveWhatsappParameters(SPCall objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;

            try
            {
                int count = AlertRepo.SaveWhatsappParameters(objData);
                if (count >= 0)
                {
                    resp.IsSuccess = true;
                    resp.Data = count.ToString();
                }
                else
                {
                    resp.IsSuccess = false;
                    resp.ClientMessage = "Something went wrong";
                }
            }
            catch (SqlException ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }
        #endregion

        #region EMAIL
        /// <summary>
        /// Unlike the plain reads, an empty table counts as failure with a fixed message. IsSuccess
        /// true therefore guarantees at least one row in Data.
        /// </summary>
        [HttpPost]
        public BaseResponse GetEmailTemplateDropdown(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;
            try
            {
                var dt = AlertRepo.GetEmailTemplateDropdown(objData);
                if (dt.Rows.Count > 0)
                {
                    resp.IsSuccess = true;
                    resp.Data = JsonConvert.SerializeObject(dt);
                }
                else
                {
                    resp.ClientMessage = "Email Not Configure for this event";
                }

            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }
        /// <summary>
        /// Same empty-table rule as GetEmailTemplateDropdown. A table with no rows gives IsSuccess
        /// false and the fixed message instead of an empty JSON array.
        /// </summary>
        [HttpPost]
        public BaseResponse LoadEmailTemplateDetails(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;
            try
            {
                var dt = AlertRepo.LoadEmailTemplateDetails(objData);
                if (dt.Rows.Count > 0)
                {
                    resp.IsSuccess = true;
                    resp.Data = JsonConvert.SerializeObject(dt);
                }
                else
                {
                    resp.ClientMessage = "Email Not Configure for this event";
                }

            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }
        /// <summary>
        /// Same empty-table rule. The message text is shared by all four email lookups, so a client
        /// cannot tell from the message alone which lookup came back empty.
        /// </summary>
        [HttpPost]
        public BaseResponse GetEmailAccountlist(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;

            try
            {
                var dt = AlertRepo.GetEmailAccountlist(objData);
                if (dt.Rows.Count > 0)
                {
                    resp.IsSuccess = true;
                    resp.Data = JsonConvert.SerializeObject(dt);
                }
                else
                {
                    resp.ClientMessage = "Email Not Configure for this event";
                }

            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }
        /// <summary>
        /// Same empty-table rule as the other email lookups, applied to the repository's
        /// GetToEmailAccountlist result.
        /// </summary>
        [HttpPost]
        public BaseResponse GetToEmailAccountlist(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;

            try
            {
                var dt = AlertRepo.GetToEmailAccountlist(objData);
                if (dt.Rows.Count > 0)
                {
                    resp.IsSuccess = true;
                    resp.Data = JsonConvert.SerializeObject(dt);
                }
                else
                {
                    resp.ClientMessage = "Email Not Configure for this event";
                }

            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }
        #endregion

        #region Custom Alert

        /// <summary>
        /// The envelope comes entirely from the repository's SendInstanceEmail. With no try/catch,
        /// an exception leaves the action and is handled by the ASP.NET Core pipeline instead of
        /// being folded into ClientMessage.
        /// </summary>
        [HttpPost]
        public BaseResponse SendInstanceEmail(SendInstanceAlert objData)
        {
            BaseResponse resp = new BaseResponse();
            resp = AlertRepo.SendInstanceEmail(objData);

            return resp;
        }

        /// <summary>
        /// Same as SendInstanceEmail but for SMS. The repository's BaseResponse is returned as is,
        /// and exceptions propagate out of the action.
        /// </summary>
        [HttpPost]
        public BaseResponse SendInstanceSMS(SendInstanceAlert objData)
        {
            BaseResponse resp = new BaseResponse();
            resp = AlertRepo.SendInstanceSMS(objData);
            return resp;

        }

        /// <summary>
        /// Each branch builds its own response. Nothing the repository returns is read, so success
        /// means only that SaveConfiguration finished without throwing.
        /// </summary>
        [HttpPost]
        public BaseResponse SaveConfiguration(Dictionary<string, object> objData)
        {
            try
            {
                BaseResponse resp = new BaseResponse();
                resp.IsSuccess = false;

                AlertRepo.SaveConfiguration(objData);

                resp.IsSuccess = true;
                return resp;
            }
            catch (SqlException ex)
            {
                BaseResponse resp = new BaseResponse();
                resp.IsSuccess = false;
                resp.ClientMessage = ex.Message.ToString();
                return resp;
            }
            catch (Exception ex)
            {
                BaseResponse resp = new BaseResponse();
                resp.IsSuccess = false;
                resp.ClientMessage = ex.Message.ToString();
                return resp;
            }
        }

        /// <summary>
        /// AllowAnonymous overrides the class-level Authorize, so this action runs without an
        /// authenticated user. Success means only that the repository call did not throw.
        /// </summary>
        [HttpPost]
        [AllowAnonymous]
        public BaseResponse AllMarkRead_Notification(Dictionary<string, object> objData)
        {
            try
            {
                BaseResponse resp = new BaseResponse();
                resp.IsSuccess = false;

                AlertRepo.AllMarkRead_Notification(objData);

                resp.IsSuccess = true;
                return resp;
            }

            catch (Exception ex)
            {
                BaseResponse resp = new BaseResponse();
                resp.IsSuccess = false;
                resp.ClientMessage = ex.Message.ToString();
                return resp;
            }
        }

        /// <summary>
        /// Also AllowAnonymous, so no authenticated user is needed. The response reports only
        /// whether the repository's MarkRead_Notification call completed without an exception.
        /// </summary>
        [HttpPost]
        [AllowAnonymous]
        public BaseResponse MarkRead_Notification(Dictionary<string, object> objData)
        {
            try
            {
                BaseResponse resp = new BaseResponse();
                resp.IsSuccess = false;

                AlertRepo.MarkRead_Notification(objData);

                resp.IsSuccess = true;
                return resp;
            }

            catch (Exception ex)
            {
                BaseResponse resp = new BaseResponse();
                resp.IsSuccess = false;
                resp.ClientMessage = ex.Message.ToString();
                return resp;
            }
        }

        [HttpPost]
        public BaseResponse GeAlert_Log(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            // Starts as an empty DataTable and is replaced by the repository result. Data is only
            // set after that call returns, so this initial table never reaches the response.
            var dt = new System.Data.DataTable();
            resp.IsSuccess = false;

            try
            {

                dt = AlertRepo.GeAlert_Log(objData);

                // Data is assigned before IsSuccess, so if the repository or serialization throws,
                // IsSuccess stays false and the exception message is returned.
                resp.Data = JsonConvert.SerializeObject(dt);
                resp.IsSuccess = true;

            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }

            return resp;
        }
        #endregion


    }
}
