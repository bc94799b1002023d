/*
 * Keeps revoked tokens in an IMemoryCache keyed by the raw token string, with each entry expiring
 * two hours after it is added, and answers whether a token is still listed. _cachedKeys tracks
 * only the keys added through this instance.
 */
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json.Linq;

namespace HighriseAPI.Helpers
{
    public class TokenBlacklistHelper
    {
        private readonly IMemoryCache _cache;
        private readonly List<string> _cachedKeys;

        public TokenBlacklistHelper(IMemoryCache cache)
        {
            _cache = cache;
            _cachedKeys = new List<string>();
        }

        public void AddToBlacklist(string token)
        {
            RemoveExpiredTokens();
            var cacheEntryOption = DateTimeOffset.Now.AddHours(2);

            // The cache drops the entry itself at the absolute expiry, and TryGetValue then
            // reports the token as not blacklisted.
            _cache.Set(token, true, cacheEntryOption);
            _cachedKeys.Add(token);
        }

        public bool IsTokenBlacklisted(string token)
        {
            RemoveExpiredTokens();
            return _cache.TryGetValue(token, out var tokenBlacklist);
        }

        public void RemoveExpiredTokens()
        {
            DateTimeOffset now = DateTimeOffset.Now;
            // Iterating a copy allows removing from _cachedKeys inside the loop. Only entries
            // whose cached value is a DateTimeOffset at or before now are removed.
            foreach (var key in _cachedKeys.ToArray())
            {
                if (_cache.Get(key) is DateTimeOffset expirationTime && expirationTime <= now)
                {
                    _cache.Remove(key);
                    _cachedKeys.Remove(key);
                }
            }
        }
    }
}
