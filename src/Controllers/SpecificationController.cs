/*
 * Exposes one authenticated POST action, Specification/GetSpecification, which passes the request
 * dictionary unchanged to the specification repository. The resulting table is returned serialized
 * as JSON in BaseResponse.Data.
 */
using HighriseAPI.Models.DataModel.Interface;
using HighriseAPI.Models.Entity;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using System.Net.Http;
using System.Data.Common;
namespace HighriseAPI.Controllers
{
    [Route("[controller]/[action]")]
    [ApiController]
    [Authorize]
    public class SpecificationController : ControllerBase
    {
        private readonly IConfiguration configuration;
        public SpecificationController(ISpecificationRepo _SpecificationRepo, IConfiguration _configuration)
        {
            SpecificationRepo = _SpecificationRepo;
            configuration = _configuration;
        }

        public ISpecificationRepo SpecificationRepo { get; }



        [HttpPost]
        public async Task<BaseResponse> GetSpecification(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            try
            {
                // Newtonsoft writes a DataTable as an array of objects keyed by column name. On
                // either kind of exception only ClientMessage is set, to the raw error text, and
                // IsSuccess keeps whatever value BaseResponse starts with.
                DataTable dt = await SpecificationRepo.GetSpecification(objData);
                resp.Data = JsonConvert.SerializeObject(dt);
                resp.IsSuccess = true;
            }
            catch (SqlException sqlex)
            {
                resp.ClientMessage = sqlex.Message;
            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }
            return resp;
        }
    }
}
