using HighriseAPI.Helpers;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace HighriseAPI.Filters
{
    /// <summary>
    /// Answers 401 to a request whose bearer token is on the blacklist
    /// </summary>
    public class CustomAuthorizeAttribute : Attribute, IAuthorizationFilter
    {
        public void OnAuthorization(AuthorizationFilterContext context)
        {
            string header = context.HttpContext.Request.Headers.Authorization.ToString();
            string token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : "";
            if (token != "" && new TokenBlacklistHelper(Constants.cache).IsTokenBlacklisted(token))
                context.Result = new UnauthorizedResult();
        }
    }
}
