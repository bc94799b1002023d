using System.Text.Json;

namespace HighriseAPI.Helpers
{
    public static class Extensions
    {
        /// <summary>
        /// JsonElement values (System.Text.Json binding) to plain .NET values
        /// </summary>
        public static Dictionary<string, object> ConvertJsonElements(Dictionary<string, object> objData)
        {
            // Returns a new dictionary, and values that are not JsonElement pass through
            // unchanged. A null objData throws.
            return objData.ToDictionary(item => item.Key, item => item.Value is JsonElement json ? ToValue(json) : item.Value);
        }

        private static object ToValue(JsonElement json)
        {
            switch (json.ValueKind)
            {
                case JsonValueKind.String: return json.GetString();
                // Whole numbers that fit a long become long; others become double. Example: 42
                // becomes 42L, 42.5 stays 42.5, and 1e20 becomes a double.
                case JsonValueKind.Number: return json.TryGetInt64(out long l) ? (object)l : json.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Array: return json.EnumerateArray().Select(ToValue).ToList();
                case JsonValueKind.Object: return json.EnumerateObject().ToDictionary(p => p.Name, p => ToValue(p.Value));
                // Null and Undefined both map to null.
                default: return null;
            }
        }
    }
}
