using System.Net;
using System.Text.Json;
using Xunit;
using static HighriseAPI.Tests.ApiFixture;

namespace HighriseAPI.Tests
{
    [Collection("api")]
    public class BasicJobsTests
    {
        private readonly ApiFixture api;
        public BasicJobsTests(ApiFixture fixture) { api = fixture; }

        [Fact]
        public void Captcha_GivesSixDigitsAndGif_HexForType1()
        {
            var client = api.CreateClient();
            var plain = JsonDocument.Parse(client.GetStringAsync("HighriseCaptcha/GetCaptcha").Result).RootElement;
            var captcha = plain.GetProperty("lstCaptcha")[0];
            Assert.True(plain.GetProperty("isSuccess").GetBoolean());
            Assert.Matches("^[0-9]{6}$", captcha.GetProperty("captchaCode").GetString());
            byte[] image = Convert.FromBase64String(captcha.GetProperty("captchaBase64string").GetString());
            Assert.Equal("GIF", System.Text.Encoding.ASCII.GetString(image, 0, 3));

            var hex = JsonDocument.Parse(client.GetStringAsync("HighriseCaptcha/GetCaptcha?CaptchaType=1").Result).RootElement;
            // CaptchaType 1 gives five or six upper-case hex characters instead.
            Assert.Matches("^[0-9A-F]{5,6}$", hex.GetProperty("lstCaptcha")[0].GetProperty("captchaCode").GetString());
        }

        [Fact]
        public void RegeneratedToken_IsAccepted_AndNoTokenIsRefused()
        {
            var regenerated = api.CreateClient();
            // A token from ReGenerateToken must be accepted as a bearer token.
            regenerated.DefaultRequestHeaders.Authorization = new("Bearer", Post(api.Client(), "Authentication/ReGenerateToken", new { UserId = "1" }).GetProperty("clientMessage").GetString());
            Assert.True(Post(regenerated, "Authentication/ValidateAccessToken", new { }).GetProperty("isSuccess").GetBoolean());
            // Each of these must answer 401 to a request with no token, whatever the body.
            foreach (string action in new[] { "Authentication/ValidateAccessToken", "Authentication/ReGenerateToken", "Authentication/Logout", "Authentication/BlackListActiveTokens",
                "Alerts/SaveConfiguration", "Alerts/GeAlert_Log", "Documents/Doc_Sub_Types_Delete", "Patch/ExecutePatch", "Patch/TestPatchUpdation_AuthAPI", "Patch/TestPatchUpdation_ModuleAPI" })
            {
                var response = api.CreateClient().PostAsync(action, new StringContent("{\"UserID\":\"1\",\"GUID\":\"1\"}", null, "application/json")).Result;
                Assert.True(response.StatusCode == HttpStatusCode.Unauthorized, action + " answered " + (int)response.StatusCode);
            }
        }

        [Fact]
        public void AttachFileInfo_GivesNameSizeAndIcon()
        {
            // 1536 bytes / 1024 = 1.5, which the action must format as "1.5 KB".
            string path = Path.Combine(Path.GetTempPath(), "attach-" + NewGuid() + ".pdf");
            File.WriteAllBytes(path, new byte[1536]);
            File.WriteAllBytes(path + ".png", new byte[10]);
            Assert.False(Post(api.Client(), "Alerts/GetAttachfileinfo", new { file = path + ".missing" }).GetProperty("isSuccess").GetBoolean());
            // The empty value is skipped, leaving two entries, in the order the properties are
            // sent.
            var files = Data(Post(api.Client(), "Alerts/GetAttachfileinfo", new { file = path, photo = path + ".png", empty = "" }));
            Assert.Equal(2, files.GetArrayLength());
            Assert.Equal(Path.GetFileName(path) + ".png", files[1].GetProperty("attachfilename").GetString());
            var info = files[0];
            Assert.Equal(Path.GetFileName(path), info.GetProperty("attachfilename").GetString());
            Assert.Equal("1.5 KB", info.GetProperty("attachFileSize").GetString());
            // The icon class follows the .pdf extension.
            Assert.Equal("fa-file-pdf-o", info.GetProperty("attachfileicon").GetString());
        }

        [Fact]
        public void Swagger_ListsTheControllersActions()
        {
            string swagger = api.CreateClient().GetStringAsync("swagger/v1/swagger.json").Result;
            // A plain substring check: one route from each controller proves that controller is
            // exposed in the document.
            foreach (string action in new[] { "/Authentication/Login", "/Alerts/SendInstanceEmail", "/Documents/DocumentUpload", "/Patch/ExecutePatch", "/WBS/TaskSearchTree", "/Theme/GetDisplayTheme", "/TermsAndConditions/TAndC_Header_Get", "/HighriseCaptcha/GetCaptcha" })
                Assert.Contains(action, swagger);
        }
    }
}
