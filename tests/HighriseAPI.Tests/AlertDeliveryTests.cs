using System.Text;
using Xunit;
using static HighriseAPI.Tests.ApiFixture;

namespace HighriseAPI.Tests
{
    [Collection("api")]
    public class AlertDeliveryTests
    {
        private readonly ApiFixture api;
        public AlertDeliveryTests(ApiFixture fixture) { api = fixture; }

        [Fact]
        public void AlertTray_ListsMarksReadAndDeletes_VerifyAndOtp()
        {
            var client = api.Client();
            var user = NewUser();
            int guid = user.Guid;
            var alert = new { GUID = guid, User_Id = user.UserId, Event_Id = 5, Ref_Id = "SO-1", Subject = "Order placed", Message = "SO-1 placed" };
            Assert.Single(Data(Post(client, "Alerts/SaveEventTransaction", alert)).EnumerateArray());
            Post(client, "Alerts/SaveEventTransaction", alert with { Ref_Id = "SO-2", Message = "SO-2 placed" });
            var tray = Data(Post(client, "Alerts/GetAlertTray", new { GUID = guid, User_Id = user.UserId }));
            Assert.Equal(2, tray.GetProperty("Table").GetArrayLength());
            Assert.Equal(2, tray.GetProperty("Table1")[0].GetProperty("Unread_Count").GetInt32());

            int first = tray.GetProperty("Table")[0].GetProperty("Tray_Id").GetInt32();
            Post(client, "Alerts/MarkRead_Notification", new { GUID = guid, Tray_Id = first });
            Assert.Equal(1, Data(Post(client, "Alerts/GetAlertTray", new { GUID = guid, User_Id = user.UserId })).GetProperty("Table1")[0].GetProperty("Unread_Count").GetInt32());
            Post(client, "Alerts/AllMarkRead_Notification", new { GUID = guid, User_Id = user.UserId });
            Assert.Equal(0, Data(Post(client, "Alerts/GetAlertTray", new { GUID = guid, User_Id = user.UserId })).GetProperty("Table1")[0].GetProperty("Unread_Count").GetInt32());
            Assert.Equal("1", Post(client, "Alerts/Tray_Delete", new { GUID = guid, Tray_Id = first }).GetProperty("data").GetString());
            Assert.Single(Data(Post(client, "Alerts/GetAlertTray", new { GUID = guid, User_Id = user.UserId })).GetProperty("Table").EnumerateArray());

            Sql($"INSERT INTO highrisealerts.Event_Transaction_Log (GUID, Alert_Type, Ref_Id1, Status) VALUES ({guid}, 1, 'SO-1', 1), ({guid}, 1, 'SO-3', 2)");
            Assert.True(Post(client, "Alerts/VerifyAlertSend", new { GUID = guid, Ref_Id1 = "SO-1" }).GetProperty("isSuccess").GetBoolean());
            Assert.False(Post(client, "Alerts/VerifyAlertSend", new { GUID = guid, Ref_Id1 = "SO-3" }).GetProperty("isSuccess").GetBoolean());

            Sql($"INSERT INTO highrisealerts.OTP (GUID, User_Id, OTP, Expires_On) VALUES ({guid}, {user.UserId}, '482913', NOW() + INTERVAL 10 MINUTE), ({guid}, {user.UserId}, '111111', NOW() - INTERVAL 1 MINUTE)");
            Assert.Equal(1, Data(Post(client, "Alerts/OTP_Validate", new { GUID = guid, User_Id = user.UserId, OTP = "482913" }))[0].GetProperty("Status").GetInt32());
            Assert.Equal(2, Data(Post(client, "Alerts/OTP_Validate", new { GUID = guid, User_Id = user.UserId, OTP = "111111" }))[0].GetProperty("Status").GetInt32());
            Assert.Equal(0, Data(Post(client, "Alerts/OTP_Validate", new { GUID = guid, User_Id = user.UserId, OTP = "000000" }))[0].GetProperty("Status").GetInt32());
        }

        [Fact]
        public void InstanceEmail_LandsInThePickupFolder_IsLogged_AndAnUnknownAccountFails()
        {
            var client = api.Client();
            var user = NewUser();
            int guid = user.Guid;
            string folder = Directory.CreateTempSubdirectory("pickup").FullName;
            Sql($@"INSERT INTO highrisealerts.EmailAccounts VALUES (3, {guid}, 'alerts@highrise.example', '', '', 0, FALSE, TRUE, 'SpecifiedPickupDirectory', '{folder}');
                INSERT INTO highrisealerts.EventConfig (GUID, Event_Id, Recipients) VALUES ({guid}, 21, '{guid}')");
            string body = Convert.ToBase64String(Encoding.UTF8.GetBytes("<p>Your order SO-9 is ready</p>")).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            string attached = Path.Combine(Directory.CreateDirectory("Attachments").FullName, "invoice-" + guid + ".pdf"), elsewhere = Path.Combine(folder, "..", "private-" + guid + ".pdf");
            File.WriteAllText(attached, "invoice");
            File.WriteAllText(elsewhere, "private");
            string attachments = Convert.ToBase64String(Encoding.UTF8.GetBytes(attached + "#" + elsewhere));
            var mail = new { MessageBody = body, AccountId = 3, ToSend = "buyer@highrise.example", Subject = "Order ready", GUID = guid, User_Name = "admin", Ref_Id1 = "SO-9", Attachmentfile = attachments };
            var sent = Post(client, "Alerts/SendInstanceEmail", mail);
            Assert.True(sent.GetProperty("isSuccess").GetBoolean(), sent.GetProperty("clientMessage").GetString());

            var message = Assert.Single(Directory.GetFiles(folder, "*.eml"));
            string eml = File.ReadAllText(message);
            Assert.Contains("Subject: Order ready", eml);
            Assert.Contains("buyer@highrise.example", eml);
            Assert.Contains("<p>Your order SO-9 is ready</p>", eml);
            Assert.Contains(Path.GetFileName(attached), eml);
            Assert.DoesNotContain(Path.GetFileName(elsewhere), eml);

            var log = Data(Post(client, "Alerts/GeAlert_Log", new { GUID = guid }))[0];
            Assert.Equal("Email Send Successfully", log.GetProperty("Remark").GetString());
            Assert.Equal("buyer@highrise.example", log.GetProperty("Alert_To").GetString());
            Assert.False(Post(client, "Alerts/GeAlert_Log", new { GUID = guid, From_Date = "31/12/2026" }).GetProperty("isSuccess").GetBoolean());
            Assert.True(Post(client, "Alerts/VerifyAlertSend", new { GUID = guid, Ref_Id1 = "SO-9" }).GetProperty("isSuccess").GetBoolean());
            int transaction = Data(Post(client, "Alerts/GetTransactionAlert", new { GUID = guid, Alert_Type = 1 }))[0].GetProperty("Transaction_Id").GetInt32();
            Assert.Equal("Order ready", Data(Post(client, "Alerts/GetTransactionAlertDetails", new { GUID = guid, Transaction_Id = transaction }))[0].GetProperty("Subject").GetString());
            Assert.Equal(user.UserName, Data(Post(client, "Alerts/GetAudiunce", new { GUID = guid, Event_Id = 21 })).GetProperty("Table1")[0].GetProperty("UserName").GetString());
            Assert.Equal("Manager", Data(Post(client, "Alerts/GetAudiunceMasterData", new { GUID = guid })).GetProperty("Table")[0].GetProperty("RoleName").GetString());

            Assert.False(Post(client, "Alerts/SendInstanceEmail", mail with { AccountId = 99 }).GetProperty("isSuccess").GetBoolean());
        }

        [Fact]
        public void InstanceSms_ReachesTheGatewayOutbox_AndIsLogged()
        {
            var client = api.Client();
            int guid = NewGuid();
            Sql($"INSERT INTO highrisealerts.Accounts VALUES (4, {guid}, 2, 'Gateway', 'http://127.0.0.1:5071/sms/send', 'u', 'p', 'to=#to&text=#message&template=#templateid')");
            string number = "98" + guid;
            var sms = new { MessageBody = Convert.ToBase64String(Encoding.UTF8.GetBytes("Order SO-7 dispatched & packed")), AccountId = 4, ToSend = number, SMSTemplate_Id = "T1", GUID = guid, Ref_Id1 = "SO-7" };
            var sent = Post(client, "Alerts/SendInstanceSMS", sms);
            Assert.Equal("SMS Send Successfully", sent.GetProperty("clientMessage").GetString());
            string outbox = Path.Combine(Path.GetTempPath(), "highrise-sms-outbox.txt");
            Assert.Contains(number + "\tOrder SO-7 dispatched & packed", File.ReadAllLines(outbox));
            Assert.Equal("SMS Send Successfully", Data(Post(client, "Alerts/GeAlert_Log", new { GUID = guid }))[0].GetProperty("Remark").GetString());
        }
    }
}
