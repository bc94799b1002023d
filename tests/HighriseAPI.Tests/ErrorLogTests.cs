using System.Data.SqlClient;
using Xunit;
using static HighriseAPI.Tests.ApiFixture;

namespace HighriseAPI.Tests
{
    [Collection("api")]
    public class ErrorLogTests
    {
        private readonly ApiFixture api;
        public ErrorLogTests(ApiFixture fixture) { api = fixture; }

        [Fact]
        public void WrittenErrors_AreFoundByModuleAndDateRange()
        {
            var client = api.Client();
            // NewGuid() suffixes keep module names unique, so earlier rows cannot match.
            string first = "ModuleA" + NewGuid(), second = "ModuleB" + NewGuid();
            Post(client, "ErrorLog/WriteErrorLog", new { ErrorMessageDescription = "first failure", ModuleName = first, ModuleVersion = "1.0", ErrorMessageDate = "2026-01-10T10:00:00" });
            Post(client, "ErrorLog/WriteErrorLog", new { ErrorMessageDescription = "second failure", ModuleName = second, ModuleVersion = "1.0", ErrorMessageDate = "2026-03-10T10:00:00" });

            var byModule = Data(Post(client, "ErrorLog/GetErrorLogDetails", new { moduleName = first }));
            Assert.Equal(1, byModule.GetArrayLength());
            Assert.Equal("first failure", byModule[0].GetProperty("ErrorMessageDescription").GetString());

            // Other tests may log errors in the same range, so only presence and absence are
            // checked, not a count.
            var byDate = Data(Post(client, "ErrorLog/GetErrorLogDetails", new { fromdate = "2026-03-01T00:00:00", todate = "2026-03-31T00:00:00", ErrorMessage = "second failure" }));
            Assert.Contains(byDate.EnumerateArray(), row => row.GetProperty("ModuleName").GetString() == second);
            Assert.DoesNotContain(byDate.EnumerateArray(), row => row.GetProperty("ModuleName").GetString() == first);

            // An unknown module gives an empty list, not a failure.
            Assert.Equal(0, Data(Post(client, "ErrorLog/GetErrorLogDetails", new { moduleName = "NoSuchModule" + NewGuid() })).GetArrayLength());
        }

        [Fact]
        public void StandIn_ReportsUnknownProcedureAndParameter_AsSqlServerDoes()
        {
            using var connection = new SqlConnection(ConnectionString);
            connection.Open();
            var missing = new SqlCommand("Admintool..SP_NoSuchProcedure", connection) { CommandType = System.Data.CommandType.StoredProcedure };
            // 2812 and 8145 are the numbers SQL Server raises for an unknown stored procedure and
            // an unknown parameter. Code that branches on SqlException.Number relies on them.
            Assert.Equal(2812, Assert.Throws<SqlException>(() => missing.ExecuteNonQuery()).Number);
            var wrongParameter = new SqlCommand("Admintool..SP_GetErrorLog", connection) { CommandType = System.Data.CommandType.StoredProcedure };
            wrongParameter.Parameters.AddWithValue("@NoSuchParameter", "x");
            var error = Assert.Throws<SqlException>(() => wrongParameter.ExecuteNonQuery());
            Assert.Equal(8145, error.Number);
            Assert.Contains("@NoSuchParameter is not a parameter", error.Message);
        }
    }
}
