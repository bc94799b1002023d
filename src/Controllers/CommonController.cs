/*
 * Reports whether a posted access token is on the blacklist kept in the shared memory cache, and
 * IsSuccess carries that answer rather than whether the request worked.
 */
using HighriseAPI.Helpers;
using HighriseAPI.Models.Entity;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;

namespace HighriseAPI.Controllers
{
    [Route("[controller]/[action]")]
    [ApiController]
    public class CommonController : ControllerBase
    {
        [HttpPost]
        public BaseResponse IsTokenBlacklisted(Dictionary<string, object> objData)
        {
            BaseResponse response = new BaseResponse();
            response.IsSuccess = false;
            // A body without an "accessToken" key throws KeyNotFoundException. An empty token
            // skips the lookup and returns IsSuccess false, which reads as not blacklisted.
            string jwtToken = objData["accessToken"].ToString();

            if (!string.IsNullOrEmpty(jwtToken))
            {
                TokenBlacklistHelper tokenBlacklistHelper = new TokenBlacklistHelper(Constants.cache);
                response.IsSuccess = tokenBlacklistHelper.IsTokenBlacklisted(jwtToken);
            }

            return response;
        }

     
    }
}
