/*
 * Serves WBS task queries by forwarding each request dictionary to the injected IWBSRepo and
 * returning the resulting DataTable as JSON text in a BaseResponse. The controller requires
 * authentication, except for the two actions that read the task list and requirements, which allow
 * anonymous callers. The two search actions in the task list region turn an empty result into a
 * "No Record Found" failure, while the other two report success even with no rows. Exceptions
 * never escape; their message goes to ClientMessage.
 */
using HighriseAPI.Models.Common;
using HighriseAPI.Models.DataModel;
using HighriseAPI.Models.DataModel.Interface;
using HighriseAPI.Models.Entity;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using System.Data;
using System.Data.SqlClient;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;

namespace HighriseAPI.Controllers
{
    /// <summary>
    /// AllowAnonymous on individual actions below overrides this class-level Authorize, so those
    /// endpoints accept requests without credentials.
    /// </summary>
    [Route("[controller]/[action]")]
    [ApiController]
    [Authorize]
    public class WBSController : ControllerBase
    {
        public WBSController(IWBSRepo _WBSRepo)
        {
            WBSRepo = _WBSRepo;
        }

        /// <summary>
        /// Set once by the constructor through dependency injection; all actions share it, and the
        /// controller keeps no other state.
        /// </summary>
        public IWBSRepo WBSRepo { get; }

        [HttpPost]
        [AllowAnonymous]
        public BaseResponse GetTaskListFromTaskTb(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;
            try
            {
                // An empty table still yields IsSuccess true with Data "[]", because this action
                // does not check the row count.
                DataTable result = WBSRepo.GetTaskListFromTaskTb(objData);
                resp.IsSuccess = true;
                resp.Data = JsonConvert.SerializeObject(result);
            }
            catch (SqlException sqlEx)
            {
                resp.ClientMessage = sqlEx.Message;
            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }
            return resp;
        }
        [HttpPost]
        [AllowAnonymous]
        public BaseResponse GetRequirementForTaskAndLibrary(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;
            try
            {
                // Mirrors GetTaskListFromTaskTb and differs only in the repository method it
                // calls.
                DataTable result = WBSRepo.GetRequirementForTaskAndLibrary(objData);
                resp.IsSuccess = true;
                resp.Data = JsonConvert.SerializeObject(result);
            }
            catch (SqlException sqlEx)
            {
                resp.ClientMessage = sqlEx.Message;
            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }
            return resp;
        }

        #region -----  WBS Task List  ----
        [HttpPost]
        public BaseResponse TaskSearchTree(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;
            try
            {
                DataTable result = WBSRepo.TaskSearchTree(objData);
                // Zero rows is treated as failure: IsSuccess stays false and ClientMessage reads
                // "No Record Found", so callers can tell an empty search from an error only by
                // that text. A null table would throw here and end in the general catch.
                if (result.Rows.Count > 0)
                {
                    resp.IsSuccess = true;
                    resp.Data = JsonConvert.SerializeObject(result);
                }
                else
                    resp.ClientMessage = "No Record Found";
            }
            catch (SqlException sqlEx)
            {
                resp.ClientMessage = sqlEx.Message;
            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }
            return resp;
        }

        [HttpPost]
        public BaseResponse GetWBSTaskList_Search(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;
            try
            {
                DataTable result = WBSRepo.GetWBSTaskList_Search(objData);
                // Uses the same empty-result rule as TaskSearchTree. For example, a search
                // matching 3 rows returns them as a JSON array of 3 objects, while a search
                // matching none returns "No Record Found" and leaves Data unset.
                if (result.Rows.Count > 0)
                {
                    resp.IsSuccess = true;
                    resp.Data = JsonConvert.SerializeObject(result);
                }
                else
                    resp.ClientMessage = "No Record Found";
            }
            catch (SqlException sqlEx)
            {
                resp.ClientMessage = sqlEx.Message;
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
