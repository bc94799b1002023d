/*
 * Authenticated endpoints that store a posted error message and query stored error logs through
 * the injected repository. Each action wraps its repository call, so any exception becomes
 * IsSuccess false with the exception message in ClientMessage instead of an error status.
 */
using HighriseAPI.Helpers;
using HighriseAPI.Models.DataModel.Interface;
using HighriseAPI.Models.Entity;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;

namespace HighriseAPI.Controllers
{
    [Route("[controller]/[action]")]
    [ApiController]
    [Authorize]


    public class ErrorLogController : ControllerBase
    {
        public ErrorLogController(IErrorLogRepo _ErrorRepo,IConfiguration _configuration)
        {
            ErrorLogRepo = _ErrorRepo;
            configuration = _configuration;
        }
        public IErrorLogRepo ErrorLogRepo { get; }

        private readonly IConfiguration configuration;
        [HttpPost]
        public BaseResponse WriteErrorLog(ErrorMessage objerrormessage)
        {
            BaseResponse response = new BaseResponse();
            try
            {
                // IsSuccess is set only after the repository call returns, so a throw leaves it
                // false.
                ErrorLogRepo.InsertUpdateErrorLog(objerrormessage);
                response.IsSuccess = true;
            }
            catch(Exception ex)
            {
                response.IsSuccess = false;
                response.ClientMessage = ex.Message;
            }
            return response;

        }

        [HttpPost]
        public BaseResponse GetErrorLogDetails(ErrorMessageDetails objerrormessagedetils)
        {
            BaseResponse response = new BaseResponse();
            try
            {
                var Result = ErrorLogRepo.GetErrorLogDetails(objerrormessagedetils);
               response.IsSuccess = true;
                // The repository result travels as an indented JSON string inside Data, so clients
                // parse Data a second time after reading the response body.
                response.Data = JsonConvert.SerializeObject(Result, Formatting.Indented);

            }
            catch(Exception ex)
            {
                response.IsSuccess = false;
                response.ClientMessage = ex.Message;
            }
            return response;
        }
    }


}
