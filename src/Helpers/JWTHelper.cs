/*
 * Issues HMAC-SHA256 signed JWTs that carry fixed subject, issuer and audience values plus any
 * claims the caller supplies, and reads claims back out of a token string. Both methods are
 * static. Their settings come from JwtGlobalSetting.Settings, which must be populated before
 * GenerateToken runs.
 */
using HighriseAPI.Models.Entity;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;

namespace HighriseAPI.Helpers
{
    public class JWTHelper
    {
        public static string GenerateToken(Dictionary<string, object> TokenData)
        {
            // A null dictionary is treated as empty, which produces a token with only the standard
            // claims.
            if (TokenData == null)
            {
                TokenData = new Dictionary<string, object>();
            }
            var utcNow = DateTime.UtcNow;
            // Tokens expire two hours after creation, and a fresh Jti GUID makes every token
            // string distinct.
            var expiryTime = DateTime.Now.AddHours(2);
            List<Claim> claims = new List<Claim>
            {
                new Claim(JwtRegisteredClaimNames.Sub,JwtGlobalSetting.Settings.SubjectKey),
                new Claim(JwtRegisteredClaimNames.Jti, Guid.NewGuid().ToString()),
                new Claim(JwtRegisteredClaimNames.Iat, EpochTime.GetIntDate(utcNow).ToString(), ClaimValueTypes.Integer64),
                new Claim(JwtRegisteredClaimNames.Iss,JwtGlobalSetting.Settings.IssuerKey),
                new Claim(JwtRegisteredClaimNames.Aud,JwtGlobalSetting.Settings.AudienceKey),
            };
            foreach (KeyValuePair<string, object> data in TokenData)
            {
                // Each value is stored as its ToString text, so the value's type is lost and a
                // null value throws.
                claims.Add(new Claim(data.Key.ToString(), data.Value.ToString()));
            }
            // The signing key is the UTF-8 bytes of the configured key string.
            var key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(JwtGlobalSetting.Settings.Key));
            var signingcreds = new SigningCredentials(key, SecurityAlgorithms.HmacSha256);

            var token = new JwtSecurityToken(
                issuer: JwtGlobalSetting.Settings.IssuerKey,
                audience: JwtGlobalSetting.Settings.AudienceKey,
                claims: claims,
                expires: expiryTime,
                signingCredentials: signingcreds
            );
            var securityToken = new JwtSecurityTokenHandler().WriteToken(token);
            return securityToken;
        }

        public static Dictionary<string, object> ExtractClaims(string token)
        {
            var handler = new JwtSecurityTokenHandler();
            // ReadToken only parses the token and does not check the signature, issuer or expiry.
            var jsonToken = handler.ReadToken(token) as JwtSecurityToken;
            var claims = new Dictionary<string, object>();
            if (jsonToken != null)
            {
                foreach (var claim in jsonToken.Claims)
                {
                    // Exclude audience claim
                    if (claim.Type != "aud")
                    {
                        // Dictionary.Add throws if a claim type other than aud repeats. Aud
                        // entries are left out of the result.
                        claims.Add(claim.Type, claim.Value);
                    }
                }
            }
            return claims;
        }
    }
}
