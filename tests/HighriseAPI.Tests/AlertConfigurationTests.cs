using Xunit;
using static HighriseAPI.Tests.ApiFixture;

namespace HighriseAPI.Tests
{
    [Collection("api")]
    public class AlertConfigurationTests
    {
        private readonly ApiFixture api;
        public AlertConfigurationTests(ApiFixture fixture) { api = fixture; }

        [Fact]
        public void EventConfiguration_SavedTwoWays_IsReadBack_AndListsGiveTheRows()
        {
            var client = api.Client();
            var user = NewUser();
            int guid = user.Guid;
            Sql($"INSERT INTO admintool.Companies VALUES (1, {guid}, 'Acme'); INSERT INTO admintool.Projects VALUES (10, {guid}, 1, 'Tower A'); INSERT INTO admintool.UserRightItems VALUES ({guid}, {guid}, 1)");

            Assert.True(Post(client, "Alerts/InitEvents", new { GUID = guid, Module_Id = 7 }).GetProperty("isSuccess").GetBoolean());
            Post(client, "Alerts/InitEvents", new { GUID = guid, Module_Id = 7 });
            var events = Data(Post(client, "Alerts/GetEventList", new { GUID = guid, Module_Id = 7 }));
            Assert.Equal(2, events.GetArrayLength());
            int EventId(string code) => events.EnumerateArray().First(e => e.GetProperty("Event_Code").GetString() == code).GetProperty("Event_Id").GetInt32();
            int created = EventId("SO_CREATE"), approved = EventId("SO_APPROVE");

            var config = new Dictionary<string, object> { ["GUID"] = guid, ["Config_Id"] = 0, ["Event_Id"] = created, ["Module_Id"] = 7, ["Company_Id"] = 1, ["Project_Id"] = 10,
                ["Template_Id"] = 0, ["Recipients"] = guid.ToString(), ["Is_Email"] = true, ["Is_SMS"] = false, ["Is_WhatsApp"] = false, ["Is_Active"] = true, ["User_Name"] = "admin" };
            Assert.Equal("1", Post(client, "Alerts/SaveEventConfig", config).GetProperty("data").GetString());
            config["Event_Id"] = approved;
            config["Is_SMS"] = null;
            Assert.True(Post(client, "Alerts/SaveConfiguration", config).GetProperty("isSuccess").GetBoolean());

            var configFor = Data(Post(client, "Alerts/GetConfig_For", new { GUID = guid, Event_Id = created }));
            Assert.Equal("Sales Order Created", configFor.GetProperty("Table")[0].GetProperty("Event_Name").GetString());
            Assert.Equal(10, configFor.GetProperty("Table1")[0].GetProperty("Project_Id").GetInt32());
            var all = Data(Post(client, "Alerts/GetConfiguration", new { GUID = guid, Module_Id = 7 }));
            Assert.Equal(new[] { created, approved }, all.EnumerateArray().Select(c => c.GetProperty("Event_Id").GetInt32()));
            Assert.Single(Data(Post(client, "Alerts/GetEventConfigurationData", new { GUID = guid, Event_Id = approved })).EnumerateArray());

            Assert.Equal(approved, Data(Post(client, "Alerts/GetEventListFilter", new { GUID = guid, Module_Id = 7, Entity_Name = "", Search = "Approved" }))[0].GetProperty("Event_Id").GetInt32());
            Assert.Equal("Sales Order", Data(Post(client, "Alerts/GetEntityList", new { GUID = guid, Module_Id = 7 }))[0].GetProperty("Entity_Name").GetString());
            Assert.Equal("Acme", Data(Post(client, "Alerts/GetCompanyList", new { GUID = guid, UserId = user.UserId }))[0].GetProperty("Company_Name").GetString());
            Assert.Equal("Acme", Data(Post(client, "Alerts/GetCompanyListByConfiguration", new { GUID = guid, Event_Id = created }))[0].GetProperty("Company_Name").GetString());
            Assert.Equal("Tower A", Data(Post(client, "Alerts/GetProjectListByConfiguration", new { GUID = guid, Event_Id = created, Company_Id = 1 }))[0].GetProperty("Project_Name").GetString());
            Assert.Equal("Manager", Data(Post(client, "Alerts/GetRecipientsMaster", new { GUID = guid }))[0].GetProperty("RoleName").GetString());
            Assert.Equal("Sales", Data(Post(client, "Alerts/AlertConfigMaster", new { GUID = guid }))[0].GetProperty("Module_Name").GetString());
            Assert.Equal("Sales", Data(Post(client, "Alerts/GetMasterDropDownList", new { GUID = guid }))[0].GetProperty("Module_Name").GetString());
        }

        [Fact]
        public void Trigger_IsAddedChangedAndDeleted()
        {
            var client = api.Client();
            int guid = NewGuid();
            var trigger = new Dictionary<string, object> { ["GUID"] = guid, ["Trigger_Id"] = 0, ["Event_Id"] = 5, ["Frequency_Id"] = 2, ["Schedule_Time"] = "09:00", ["Start_Date"] = "2026-12-10", ["Recipients"] = "1", ["Is_Active"] = true };
            Assert.False(Post(client, "Alerts/SaveTrigger", new Dictionary<string, object>(trigger) { ["Start_Date"] = "31/12/2026" }).GetProperty("isSuccess").GetBoolean());
            Assert.Equal("1", Post(client, "Alerts/SaveTrigger", trigger).GetProperty("data").GetString());
            var saved = Assert.Single(Data(Post(client, "Alerts/GetTriggers", new { GUID = guid, Event_Id = 5 })).GetProperty("Table").EnumerateArray());
            Assert.Equal("Daily", saved.GetProperty("Frequency_Name").GetString());

            trigger["Trigger_Id"] = saved.GetProperty("Trigger_Id").GetInt32();
            trigger["Frequency_Id"] = 3;
            Post(client, "Alerts/SaveTrigger", trigger);
            Assert.Equal("Weekly", Assert.Single(Data(Post(client, "Alerts/GetTriggers", new { GUID = guid, Event_Id = 5 })).GetProperty("Table").EnumerateArray()).GetProperty("Frequency_Name").GetString());

            Assert.False(Post(client, "Alerts/DeleteTrigger", new { GUID = guid, Trigger_Id = "first" }).GetProperty("isSuccess").GetBoolean());
            Assert.Equal("1", Post(client, "Alerts/DeleteTrigger", new { GUID = guid, Trigger_Id = trigger["Trigger_Id"] }).GetProperty("data").GetString());
            Assert.Empty(Data(Post(client, "Alerts/GetTriggers", new { GUID = guid, Event_Id = 5 })).GetProperty("Table").EnumerateArray());
            Assert.Equal(4, Data(Post(client, "Alerts/GetFrequencyMaster", new { })).GetArrayLength());
        }

        [Fact]
        public void WhatsappParameters_SavedAreReadBack()
        {
            var client = api.Client();
            int guid = NewGuid();
            Sql($@"INSERT INTO highrisealerts.WATemplates VALUES (3, {guid}, 1, 'order_update', 'Order {{{{1}}}} is {{{{2}}}}');
                INSERT INTO highrisealerts.WATemplateParameterDefs VALUES ({guid}, 3, 1, 'Order No'), ({guid}, 3, 2, 'Status');
                INSERT INTO highrisealerts.WhatsappAccounts VALUES (1, {guid}, 'Main', '+910000000000', 'http://127.0.0.1:5071/wa')");
            Assert.Equal(2, Data(Post(client, "Alerts/BindWTPareameters", new { GUID = guid, Template_Id = 3 })).GetArrayLength());
            Assert.Equal("Main", Data(Post(client, "Alerts/GetWhatsappAccountlist", new { GUID = guid }))[0].GetProperty("Account_Name").GetString());
            Assert.Equal(3, Data(Post(client, "Alerts/GetWhatsappTemplateType", new { })).GetArrayLength());

            Post(client, "Alerts/SaveWhatsappParameters", new { GUID = guid, Event_Id = 9, Template_Id = 3, Parameter_No = 1, Parameter_Value = "Order_No" });
            Post(client, "Alerts/SaveWhatsappParameters", new { GUID = guid, Event_Id = 9, Template_Id = 3, Parameter_No = 2, Parameter_Value = "Status" });
            var values = Data(Post(client, "Alerts/GetWTParameters", new { GUID = guid, Event_Id = 9, Template_Id = 3 }));
            Assert.Equal(new[] { "Order_No", "Status" }, values.EnumerateArray().Select(v => v.GetProperty("Parameter_Value").GetString()));
        }

        [Fact]
        public void EmailAndSmsAccountsAndTemplates_AreListed_AndAnEventWithoutTemplateSaysSo()
        {
            var client = api.Client();
            var user = NewUser();
            int guid = user.Guid;
            Sql($@"INSERT INTO highrisealerts.EmailAccounts VALUES (1, {guid}, 'alerts@highrise.example', 'pw', 'smtp.example', 25, FALSE, FALSE, 'Network', NULL);
                INSERT INTO highrisealerts.EmailTemplates VALUES (4, {guid}, 11, 'Order mail', 'Order placed', '<p>Hello</p>');
                INSERT INTO highrisealerts.Accounts VALUES (2, {guid}, 2, 'Gateway', 'http://127.0.0.1:5071/sms/send', 'u', 'p', 'to=#to&text=#message');
                INSERT INTO highrisealerts.EventConfig (GUID, Event_Id, Project_Id, Recipients, Is_Email) VALUES ({guid}, 11, 10, '{guid}', TRUE);
                UPDATE admintool.Users SET Email = 'manager@highrise.example' WHERE UserId = {guid}");
            Assert.Equal("alerts@highrise.example", Data(Post(client, "Alerts/GetEmailAccountlist", new { GUID = guid }))[0].GetProperty("Email_Id").GetString());
            Assert.Equal("Order mail", Data(Post(client, "Alerts/GetEmailTemplateDropdown", new { GUID = guid, Event_Id = 11 }))[0].GetProperty("Template_Name").GetString());
            Assert.Equal("Order placed", Data(Post(client, "Alerts/LoadEmailTemplateDetails", new { GUID = guid, Template_Id = 4 }))[0].GetProperty("Subject").GetString());
            Assert.Equal("Gateway", Data(Post(client, "Alerts/GetAccountlist", new { GUID = guid, Type = 2 }))[0].GetProperty("Account_Name").GetString());
            Assert.Equal("manager@highrise.example", Data(Post(client, "Alerts/GetToEmailAccountlist", new { GUID = guid, Event_Id = 11, Project_Id = 10 }))[0].GetProperty("Email_Id").GetString());

            var none = Post(client, "Alerts/GetEmailTemplateDropdown", new { GUID = guid, Event_Id = 12 });
            Assert.False(none.GetProperty("isSuccess").GetBoolean());
            Assert.Equal("Email Not Configure for this event", none.GetProperty("clientMessage").GetString());
        }
    }
}
