using Microsoft.Extensions.Caching.Memory;

namespace HighriseAPI.Helpers
{
    public static class Constants
    {
        public static string ConnectionString { get; set; }
        public static IMemoryCache cache { get; set; }
    }

    public class JwtGlobalSetting
    {
        public static JwtGlobalSetting Settings { get; set; } = new JwtGlobalSetting();
        public string Key { get; set; }
        public string IssuerKey { get; set; }
        public string AudienceKey { get; set; }
        public string SubjectKey { get; set; }
    }
}
