namespace HighriseAPI.Models.Common
{
    public static class DatabaseNames
    {
        public const string AdminTool = "Admintool";
        public const string TeldarexAdmin = "TeldarexAdmin";
        public const string HighriseAlerts = "HighriseAlerts";
        public const string HighriseCustom = "HighriseCustom";
        public const string HighriseEngineering = "HighriseEngineering";
    }
}
