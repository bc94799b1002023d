/*
 * Defines three log categories, Info, Message and Exception, numbered 0, 1 and 2 by default.
 */
using HighriseAPI.Models.Entity;
using Microsoft.AspNetCore.Http;
using Microsoft.IdentityModel.Tokens;
using System;
using System.IdentityModel.Tokens.Jwt;
using HighriseAPI.Models.DataModel.Interface;

namespace HighriseAPI.Helpers
{
    public enum LogType { Info, Message, Exception }
}
