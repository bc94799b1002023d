/*
 * Passes a posted key-value body straight to the data studio repository and returns the resulting
 * table as JSON, for authenticated callers only. An empty table or any exception yields IsSuccess
 * false with a message in ClientMessage.
 */
using HighriseAPI.Helpers;
using HighriseAPI.Models.DataModel.Interface;
using HighriseAPI.Models.Entity;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using System;
using System.Data;

namespace HighriseAPI.Controllers
{
    [Route("[controller]/[action]")]
    [ApiController]
    [Authorize]
    public class HighriseDataStudioController : ControllerBase
    {
        private readonly IConfiguration configuration;

        public HighriseDataStudioController(IDataStudioRepo _DataStudioRepo, IConfiguration _configuration)
        {
            DataStudioRepo = _DataStudioRepo;
            configuration = _configuration;
        }
        public IDataStudioRepo DataStudioRepo { get; }
        [HttpPost]
        public BaseResponse GetDetailForDataStudio(Dictionary<string, object> objData)
        {
            BaseResponse response = new BaseResponse();
            response.IsSuccess = false;
            try
            {
                // The dictionary is forwarded unchanged, so the repository decides which keys it
                // needs. A null table makes the Rows access throw into the catch.
                DataTable Result = DataStudioRepo.GetDetailForDataStudio(objData);
                if (Result.Rows.Count > 0)
                {
                    response.IsSuccess = true;
                    // Newtonsoft serializes a DataTable as an array with one object per row, keyed
                    // by column name.
                    response.Data = JsonConvert.SerializeObject(Result);
                }
                else
                {
                    response.ClientMessage = "No Record Found";
                }
            }
            catch (Exception EX)
            {
                response.ClientMessage = EX.Message.ToString();
            }
            return response;
        }
    }
}
