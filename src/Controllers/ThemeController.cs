/*
 * Lets authenticated callers save and read display themes, both a general theme and a per-user
 * one, through the injected IThemeRepo. The two save actions are asynchronous and treat the
 * repository's integer result as a status: zero or more counts as success and is returned as text,
 * while a negative value becomes a generic failure message. The two read actions return the
 * repository's DataSet or DataTable serialized as JSON. All four catch any exception and report
 * its message in ClientMessage instead of throwing.
 */
using HighriseAPI.Models.DataModel.Interface;
using HighriseAPI.Models.Entity;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System.Data;

namespace HighriseAPI.Controllers
{
    /// <summary>
    /// Authorize on the class means every action here requires an authenticated caller. Routes
    /// follow the pattern Theme/{action}.
    /// </summary>
    [Route("[controller]/[action]")]
    [ApiController]
    [Authorize]
    public class ThemeController : ControllerBase
    {
        private readonly IConfiguration configuration;

        public IThemeRepo ThemeRepo { get; }

        public ThemeController(IThemeRepo _ThemeRepo, IConfiguration _configuration)
        {
            ThemeRepo = _ThemeRepo;
            configuration = _configuration;
        }

        /// <summary>
        /// Insert theme
        /// </summary>
        [HttpPost]
        public async Task<BaseResponse> SaveDisplayTheme(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;
            try
            {
                // The await frees the request thread while the repository saves, and the integer
                // it returns decides the outcome below.
                int result = await ThemeRepo.SaveDisplayTheme(objData);
                // For example, a result of 0 gives IsSuccess true with Data "0", while -1 gives
                // IsSuccess false and the fixed message "Something went wrong".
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
            catch (Exception ex)
            {
                // There is a single catch here, so SQL errors and all other exceptions are
                // reported alike, as message text in ClientMessage.
                resp.ClientMessage = ex.Message.ToString();
            }
            return resp;
        }
        /// <summary>
        /// Insert theme for the user
        /// </summary>
        [HttpPost]
        public async Task<BaseResponse> SaveDisplayThemeUser(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;
            try
            {
                // This uses the same status rule as SaveDisplayTheme: a negative result means
                // failure, and anything else is returned as the number's text.
                int result = await ThemeRepo.SaveDisplayThemeUser(objData);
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
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }
            return resp;
        }
        /// <summary>
        /// Get theme details
        /// </summary>
        [HttpPost]
        public BaseResponse GetDisplayTheme(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;
            try
            {
                // There is no row check, so an empty DataSet still counts as success.
                DataSet theme = ThemeRepo.GetDisplayTheme(objData);                
                resp.IsSuccess = true;
                resp.Data = JsonConvert.SerializeObject(theme);
            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }
            return resp;
        }
        /// <summary>
        /// Get theme details for the user
        /// </summary>
        [HttpPost]
        public BaseResponse GetDisplayThemeUser(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;
            try
            {
                // This per-user read gets a single DataTable, which Newtonsoft writes as a bare
                // JSON array of row objects rather than as an object keyed by table name.
                DataTable theme = ThemeRepo.GetDisplayThemeUser(objData);
                resp.IsSuccess = true;
                resp.Data = JsonConvert.SerializeObject(theme);
            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }
            return resp;
        }
    }
}
