using System.Data.SqlClient;
using System.Text.Json;

namespace HighriseAPI.Models.Entity
{
    /// <summary>
    /// The posted name/value pairs of a stored procedure call
    /// </summary>
    public class SPCall : Dictionary<string, object>
    {
        public SqlParameter[] PrepareSqlParameters()
        {
            return this.Select(item => new SqlParameter("@" + item.Key,
                item.Value == null || (item.Value is JsonElement json && json.ValueKind == JsonValueKind.Null)
                    ? DBNull.Value : (object)item.Value.ToString())).ToArray();
        }
    }
}
