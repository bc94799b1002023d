using Xunit;
using static HighriseAPI.Tests.ApiFixture;

namespace HighriseAPI.Tests
{
    [Collection("api")]
    public class AuthenticationTests
    {
        private readonly ApiFixture api;
        public AuthenticationTests(ApiFixture fixture) { api = fixture; }

        /// <summary>
        /// Response bodies carry the user-facing text under clientMessage; some actions also return
        /// a value there, such as ReGenerateToken's token.
        /// </summary>
        private static string Message(System.Text.Json.JsonElement response) => response.GetProperty("clientMessage").GetString();

        /// <summary>
        /// LogID "0" asks UpdateLoginStatus for a new LoginLog row, so calling this twice for one
        /// user opens two separate sessions.
        /// </summary>
        private static Dictionary<string, object> OpenSession((int Guid, int UserId, string UserName) user) => new()
        {
            ["UserID"] = user.UserId.ToString(), ["LoggedIn"] = "1", ["GUID"] = user.Guid.ToString(), ["IPAddress"] = "127.0.0.1",
            ["MachineName"] = "pc", ["Browser"] = "test", ["OperatingSystem"] = "fp", ["Remarks"] = "", ["LogID"] = "0", ["ModuleId"] = "7"
        };

        [Fact]
        public void Login_RightPasswordEndsAtTheLicenceCheck_WrongOnesCountAndLock()
        {
            var client = api.CreateClient();
            var user = NewUser();
            var login = new { UserName = user.UserName, Password = "secret", ModuleId = "7", IPAddress = "127.0.0.1", AuthKey = "fp" };
            // The right password gets past the credential check and stops at the missing
            // activation details, not at "Invalid Username or Password".
            Assert.Equal("Activation Details not found. Please Contact Administrator.", Message(Post(client, "Authentication/Login", login)));

            // Comparison is case-sensitive and trailing spaces are not trimmed: both variants
            // count as failures.
            Assert.Equal("Invalid Username or Password", Message(Post(client, "Authentication/Login", login with { Password = "SECRET" })));
            Assert.Equal("1", Scalar($"SELECT FailedPasswordAttemptCount FROM admintool.Users WHERE UserId = {user.UserId}"));
            Assert.Equal("Invalid Username or Password", Message(Post(client, "Authentication/Login", login with { Password = "secret  " })));
            Assert.Equal("2", Scalar($"SELECT FailedPasswordAttemptCount FROM admintool.Users WHERE UserId = {user.UserId}"));
            // Together with the two failures above this makes five, which must set IsLockedOut.
            for (int i = 0; i < 3; i++)
                Post(client, "Authentication/Login", login with { Password = "wrong" });
            Assert.Equal("True", Scalar($"SELECT IsLockedOut FROM admintool.Users WHERE UserId = {user.UserId}"));
            // Once locked, even the right password is refused with the same message a wrong one
            // gets.
            Assert.Equal("Invalid Username or Password", Message(Post(client, "Authentication/Login", login)));
        }

        [Fact]
        public void Sessions_LoginStatusLogoutAndKill()
        {
            // Logout and BlackListActiveTokens answer 401 without a bearer token (see
            // BasicJobsTests), so this uses Client() rather than a bare CreateClient().
            var client = api.Client();
            var user = NewUser();
            var status = OpenSession(user);
            string logId = Post(client, "Authentication/UpdateLoginStatus", status).GetProperty("data").GetString();
            Assert.Equal(user.UserId.ToString(), Scalar($"SELECT UserID FROM admintool.LoginLog WHERE LogID = {logId}"));

            string token = Post(client, "Authentication/ReGenerateToken", new { UserId = user.UserId.ToString() }).GetProperty("clientMessage").GetString();
            Assert.False(Post(client, "Common/IsTokenBlacklisted", new { accessToken = token }).GetProperty("isSuccess").GetBoolean());
            var logout = new { AccessToken = token, UserId = user.UserId.ToString(), LoginStatus = "0", GUID = user.Guid.ToString(), IPAddress = "127.0.0.1",
                MachineName = "pc", Browser = "test", OperatingSystem = "fp", Remark = "Logout", LogID = logId, MODULE_ID = "7" };
            // A token stays usable until Logout; only then is it blacklisted and the LoginLog row
            // marked logged out.
            Assert.True(Post(client, "Authentication/Logout", logout).GetProperty("isSuccess").GetBoolean());
            Assert.Equal("False", Scalar($"SELECT LoggedIn FROM admintool.LoginLog WHERE LogID = {logId}"));
            Assert.True(Post(client, "Common/IsTokenBlacklisted", new { accessToken = token }).GetProperty("isSuccess").GetBoolean());

            string open = Post(client, "Authentication/UpdateLoginStatus", status).GetProperty("data").GetString();
            // The first session is already logged out, so blacklisting must return exactly the one
            // session opened after it.
            var killed = Data(Post(client, "Authentication/BlackListActiveTokens", new { UserID = user.UserId.ToString(), AccessToken = token }));
            Assert.Equal(int.Parse(open), Assert.Single(killed.EnumerateArray()).GetProperty("LogID").GetInt32());
            Assert.Equal("0", Scalar($"SELECT COUNT(*) FROM admintool.LoginLog WHERE UserID = '{user.UserId}' AND LoggedIn"));
        }

        [Fact]
        public void Licence_UsageFromItsThreeSets_KeyChange_AndNoLicensingServer()
        {
            var client = api.Client();
            var user = NewUser();
            var usage = new { License_Key = "KEY-" + user.Guid, User_Name = user.UserName, IPAddress = "127.0.0.1", BrowserFingerPrintKey = "fp" };
            // Fails until a Licenses row exists for the key. With a seat count of 1 it succeeds,
            // and fails again once another active login from a different machine holds that seat.
            Assert.False(Post(client, "Authentication/License_Usage_Type1", usage).GetProperty("isSuccess").GetBoolean());
            Sql($"INSERT INTO admintool.Licenses VALUES ('KEY-{user.Guid}', 'Concurrent', 1)");
            Assert.True(Post(client, "Authentication/License_Usage_Type1", usage).GetProperty("isSuccess").GetBoolean());
            Sql($"INSERT INTO admintool.LoginLog (UserID, GUID, LoggedIn, IPAddress, OperatingSystem) VALUES ('{user.UserId}', '{user.Guid}', TRUE, '10.0.0.9', 'other')");
            Assert.False(Post(client, "Authentication/License_Usage_Type1", usage).GetProperty("isSuccess").GetBoolean());

            Assert.True(Post(client, "Authentication/UpdateLicenseKey", new { GUID = user.Guid.ToString(), UserId = user.UserId.ToString(), LicenseKey = "NEW-" + user.Guid }).GetProperty("isSuccess").GetBoolean());
            Assert.Equal("NEW-" + user.Guid, Scalar($"SELECT LicenseKey FROM admintool.Users WHERE UserId = {user.UserId}"));

            // No licensing server is reachable from the tests, so this lookup must fail.
            Assert.False(Post(client, $"Authentication/GetLicencingFaith?LicenseKey=NEW-{user.Guid}&GUID={user.Guid}&InstallationId=1001", new { }).GetProperty("isSuccess").GetBoolean());
            // This action answers with a bare body rather than the JSON envelope, so it is read
            // directly instead of through Post.
            Assert.Equal("0", client.PostAsync($"Authentication/GetLicensed_ModuleMenu?LicenceKey=NEW-{user.Guid}", null).Result.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void ModulesMenusAndRights_AreListed_AndNoModuleRightLogsOut()
        {
            var client = api.Client();
            var user = NewUser();
            // NewUser() gives the user the Sales module, its Orders menu and the Add right; the
            // lookups below depend on that.
            Assert.Equal("Sales", Data(Post(client, "Authentication/ModuleList", new { GUID = user.Guid.ToString() }))[0].GetProperty("Module_Name").GetString());
            Assert.Equal("Orders", Data(Post(client, "Authentication/GetSubscribedMenuList", new { GUID = user.Guid.ToString(), UserId = user.UserId.ToString(), ModuleId = "7" }))[0].GetProperty("Menu_Name").GetString());
            Assert.Equal("Sales", Data(Post(client, "Authentication/GetSubscribedModuleList", new { GUID = user.Guid.ToString(), UserId = user.UserId.ToString() }))[0].GetProperty("Module_Name").GetString());
            var process = Data(Post(client, "Authentication/GetProcessList_ByUserId", new { GUID = user.Guid.ToString(), UserId = user.UserId.ToString(), ModuleId = "7" }))[0];
            Assert.Equal("Orders", process.GetProperty("Process_Name").GetString());
            Assert.True(process.GetProperty("Is_Add").GetBoolean());
            // A missing ModuleId or PageSecurityName must fail the request instead of returning an
            // empty list.
            Assert.False(Post(client, "Authentication/GetProcessList_ByUserId", new { GUID = user.Guid.ToString(), UserId = user.UserId.ToString(), ModuleId = (string)null }).GetProperty("isSuccess").GetBoolean());

            var page = new { UserId = user.UserId.ToString(), RightType = "Add", PageSecurityName = "SalesOrder", GUID = user.Guid.ToString(), IPAddress = "127.0.0.1", MachineName = "pc", Browser = "test", BrowserFingerPrintKey = "fp", MODULE_ID = "7" };
            var security = Post(client, "Authentication/GetPageSecurity_ByUserId", page);
            Assert.Equal(1, security.GetProperty("moduleRight").GetInt32());
            Assert.Equal(1, security.GetProperty("menuRight").GetInt32());
            Assert.False(Post(client, "Authentication/GetPageSecurity_ByUserId", page with { PageSecurityName = (string)null }).GetProperty("isSuccess").GetBoolean());

            // A user without module rights who has an open session is logged out the moment page
            // security is checked.
            var noRights = NewUser(rights: false);
            string logId = Post(client, "Authentication/UpdateLoginStatus", OpenSession(noRights)).GetProperty("data").GetString();
            var denied = Post(client, "Authentication/GetPageSecurity_ByUserId", new { UserId = noRights.UserId.ToString(), RightType = "View", PageSecurityName = "SalesOrder", GUID = noRights.Guid.ToString(), IPAddress = "127.0.0.1", MachineName = "pc", Browser = "test", BrowserFingerPrintKey = "fp", MODULE_ID = "7" });
            Assert.Equal(0, denied.GetProperty("moduleRight").GetInt32());
            Assert.Equal("Due ModuleRight Logout", Scalar($"SELECT Remarks FROM admintool.LoginLog WHERE LogID = {logId} AND NOT LoggedIn AND LogoutTime IS NOT NULL"));
            // The count covers every LoginLog row of this user carrying the remark, not only the
            // session opened above, and must be two.
            Assert.Equal("2", Scalar($"SELECT COUNT(*) FROM admintool.LoginLog WHERE UserID = '{noRights.UserId}' AND Remarks = 'Due ModuleRight Logout'"));
        }

        [Fact]
        public void LoginNotification_IsListed_AndItsActionRecorded()
        {
            var client = api.Client();
            // A fresh GUID keeps other tests' notifications out, so Assert.Single holds.
            int guid = NewGuid();
            // Notification_Id 0 inserts a new notification.
            var saved = Post(client, "Authentication/SaveLoginNotification", new { GUID = guid, Notification_Id = 0, Title = "Maintenance", Message = "Down at noon", From_Date = (string)null, To_Date = (string)null, Is_Active = true, Created_By = "admin" });
            Assert.Equal("1", saved.GetProperty("data").GetString());
            var list = Data(Post(client, "Authentication/GetLoginNotificationList", new { GUID = guid.ToString(), UserId = "5" }));
            var notification = Assert.Single(list.GetProperty("Table").EnumerateArray());
            Assert.Equal("Maintenance", notification.GetProperty("Title").GetString());

            int id = notification.GetProperty("Notification_Id").GetInt32();
            Assert.True(Post(client, "Authentication/SaveLoginNotificationLog", new { GUID = guid, Notification_Id = id, UserId = "5", Action = "Read" }).GetProperty("isSuccess").GetBoolean());
            list = Data(Post(client, "Authentication/GetLoginNotificationList", new { GUID = guid.ToString(), UserId = "5" }));
            Assert.Equal("Read", list.GetProperty("Table")[0].GetProperty("User_Action").GetString());
        }
    }
}
