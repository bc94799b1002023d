using System.Data.SqlClient;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using HighriseAPI.Helpers;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace HighriseAPI.Tests
{
    /// <summary>
    /// The program as it starts, over the running stack (MariaDB behind the SQL Server stand-in).
    /// </summary>
    public class ApiFixture : WebApplicationFactory<Program>
    {
        public const string ConnectionString = "Data Source=127.0.0.1,1433;Initial Catalog=Admintool;User ID=highrise;Password=highrise";
        private static readonly Random random = new Random();

        /// <summary>A client with a bearer token from the program's own JWTHelper, signed with the configured key</summary>
        public HttpClient Client()
        {
            HttpClient client = CreateClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", JWTHelper.GenerateToken(new() { ["UserId"] = "1" }));
            return client;
        }

        public static JsonElement Post(HttpClient client, string path, object body)
        {
            HttpResponseMessage response = client.PostAsJsonAsync(path, body, new JsonSerializerOptions()).Result;
            Assert.True(response.IsSuccessStatusCode, path + " answered " + (int)response.StatusCode);
            return JsonDocument.Parse(response.Content.ReadAsStringAsync().Result).RootElement.Clone();
        }

        /// <summary>The Data of a BaseResponse, parsed</summary>
        public static JsonElement Data(JsonElement response) => JsonDocument.Parse(response.GetProperty("data").GetString()).RootElement.Clone();

        public static int NewGuid() { lock (random) return random.Next(100000, int.MaxValue); }

        /// <summary>Runs SQL (MariaDB's dialect) through the stand-in, for rows that the API has no save for</summary>
        public static int Sql(string text)
        {
            using var connection = new SqlConnection(ConnectionString);
            connection.Open();
            using var command = new SqlCommand(text, connection);
            return command.ExecuteNonQuery();
        }

        public static string Scalar(string text)
        {
            using var connection = new SqlConnection(ConnectionString);
            connection.Open();
            return Convert.ToString(new SqlCommand(text, connection).ExecuteScalar());
        }

        /// <summary>A user with a role, a module with one page, and rights on both, under a GUID of its own</summary>
        public static (int Guid, int UserId, string UserName) NewUser(string password = "secret", bool rights = true)
        {
            int guid = NewGuid();
            string name = "user" + guid;
            Sql($@"INSERT INTO admintool.Roles VALUES ({guid}, {guid}, 'Manager');
                INSERT INTO admintool.Users (UserId, GUID, UserName, Password, RoleId, LicenseKey, InstallationId, Currency)
                  VALUES ({guid}, {guid}, '{name}', '{password}', {guid}, 'KEY-{guid}', '1001', 'INR');
                INSERT INTO admintool.Modules VALUES (7, {guid}, 'Sales', 1);
                INSERT INTO admintool.Menus VALUES (70, {guid}, 7, 0, 'Orders', 'SalesOrder', 1);
                INSERT INTO admintool.UserMenuRights VALUES ({guid}, {guid}, 70, TRUE, TRUE, FALSE, FALSE);");
            if (rights)
                Sql($"INSERT INTO admintool.UserModuleRights VALUES ({guid}, {guid}, 7)");
            return (guid, guid, name);
        }
    }

    [CollectionDefinition("api")]
    public class ApiCollection : ICollectionFixture<ApiFixture> { }
}
