using Microsoft.AspNetCore.Hosting;
using Xunit;
using static HighriseAPI.Tests.ApiFixture;

namespace HighriseAPI.Tests
{
    [Collection("api")]
    public class OtherJobsTests
    {
        private readonly ApiFixture api;
        public OtherJobsTests(ApiFixture fixture) { api = fixture; }

        [Fact]
        public void Patches_ReachTheUpdateServer_WhichRefuses()
        {
            var client = api.CreateClient();
            var details = Post(client, "Patch/InstallationDetails", new { UserName = "admin" });
            // Installation 1001 reaches the update server, which refuses it with this exact
            // message.
            Assert.False(details.GetProperty("isSuccess").GetBoolean());
            Assert.Equal("Subscription expired", details.GetProperty("clientMessage").GetString());

            // WithWebHostBuilder builds a separate host with its own Installation_Id, leaving the
            // shared fixture's settings unchanged.
            var other = api.WithWebHostBuilder(b => b.UseSetting("Installation_Id", "2002")).CreateClient();
            Assert.StartsWith("[#1052]", Post(other, "Patch/InstallationDetails", new { UserName = "admin" }).GetProperty("clientMessage").GetString());

            // The access token is not valid, so the patch must stop with the generic [#1055]
            // message.
            var patch = new { Patch_Name = "HighrisePatch_33_1", AccessToken = "none", Installation_Id = "1001", UserName = "admin", GUID = "1" };
            Assert.Equal("[#1055] Something Went Wrong,Please contact System Administrator.", Post(api.Client(), "Patch/ExecutePatch", patch).GetProperty("clientMessage").GetString());
            Assert.Equal("Subscription expired", Post(client, "Patch/GetHighrisePatches", new { Installation_Id = "1001" }).GetProperty("clientMessage").GetString());
        }

        [Fact]
        public void Specification_ReturnsTheItemsRows()
        {
            int guid = NewGuid();
            // Item 45's row must be left out; the rest come back in insertion order.
            Sql($"INSERT INTO highriseengineering.ItemSpecifications (GUID, Item_Id, Spec_Name, Spec_Value, Unit) VALUES ({guid}, 44, 'Grade', 'Fe500', NULL), ({guid}, 44, 'Diameter', '12', 'mm'), ({guid}, 45, 'Grade', 'M25', NULL)");
            var rows = Data(Post(api.Client(), "Specification/GetSpecification", new { GUID = guid, Item_Id = 44 }));
            Assert.Equal(new[] { "Fe500", "12" }, rows.EnumerateArray().Select(r => r.GetProperty("Spec_Value").GetString()));
        }

        [Fact]
        public void DataStudio_ReturnsRowsInRange_AndSaysWhenThereAreNone()
        {
            var client = api.Client();
            int guid = NewGuid();
            // T-3 lies outside the requested range. Amounts must keep their decimals: 250.5, not
            // 250 or 251.
            Sql($"INSERT INTO highrisecustom.TokenTransactions (GUID, Token_No, Amount, Transaction_Date) VALUES ({guid}, 'T-1', 100, '2026-11-05 10:00'), ({guid}, 'T-2', 250.5, '2026-11-20 16:00'), ({guid}, 'T-3', 75, '2026-12-02 09:00')");
            var rows = Data(Post(client, "HighriseDataStudio/GetDetailForDataStudio", new { GUID = guid, From_Date = "2026-11-01", To_Date = "2026-11-30" }));
            Assert.Equal(new[] { "T-1", "T-2" }, rows.EnumerateArray().Select(r => r.GetProperty("Token_No").GetString()));
            Assert.Equal(250.5m, rows[1].GetProperty("Amount").GetDecimal());
            var none = Post(client, "HighriseDataStudio/GetDetailForDataStudio", new { GUID = guid, From_Date = "2025-01-01", To_Date = "2025-01-31" });
            Assert.Equal("No Record Found", none.GetProperty("clientMessage").GetString());
            // A day-first date that cannot be parsed is rejected, and the message names the
            // offending value.
            Assert.Contains("31/12/2026", Post(client, "HighriseDataStudio/GetDetailForDataStudio", new { GUID = guid, From_Date = "31/12/2026", To_Date = "2026-11-30" }).GetProperty("clientMessage").GetString());
        }

        [Fact]
        public void TermsAndConditions_HeaderAndLinesSavedReadBack_DeletedHeaderIsGone()
        {
            var client = api.CreateClient();
            int guid = NewGuid();
            // Header_Id 0 inserts a header and returns it with its new id.
            var header = Data(Post(client, "TermsAndConditions/TAndC_Header_InsertUpdate", new { GUID = guid, Header_Id = 0, Title = "Supply terms", Module_Id = 2, Is_Active = true, User_Name = "admin" }));
            int headerId = header.GetProperty("Table")[0].GetProperty("Header_Id").GetInt32();
            Post(client, "TermsAndConditions/TAndC_Detail_InsertUpdate", new { GUID = guid, Detail_Id = 0, Header_Id = headerId, Sr_No = 1, Description = "Delivery within 15 days" });
            // Each detail save returns every line of the header, so after the second save there
            // are two.
            var lines = Data(Post(client, "TermsAndConditions/TAndC_Detail_InsertUpdate", new { GUID = guid, Detail_Id = 0, Header_Id = headerId, Sr_No = 2, Description = "Payment in 30 days" }));
            Assert.Equal(2, lines.GetProperty("Table").GetArrayLength());

            var details = Data(Post(client, "TermsAndConditions/TAndC_Details_Get", new { GUID = guid, Header_Id = headerId })).GetProperty("Table");
            Assert.Equal(new[] { "Delivery within 15 days", "Payment in 30 days" }, details.EnumerateArray().Select(d => d.GetProperty("Description").GetString()));
            Assert.Equal("Supply terms", Data(Post(client, "TermsAndConditions/TAndC_Header_Get", new { GUID = guid, Header_Id = headerId })).GetProperty("Table")[0].GetProperty("Title").GetString());
            Assert.Equal(2, Data(Post(client, "TermsAndConditions/TAndC_Master_Save", new { GUID = guid, Ref_Type = "PO", Ref_Id = 88, Header_Id = headerId })).GetProperty("Table").GetArrayLength());

            // Deleting returns an empty table. Afterwards, listing with Header_Id 0 must find no
            // header under this GUID.
            Assert.Empty(Data(Post(client, "TermsAndConditions/TAndC_Header_Delete", new { GUID = guid, Header_Id = headerId })).GetProperty("Table").EnumerateArray());
            Assert.Empty(Data(Post(client, "TermsAndConditions/TAndC_Header_Get", new { GUID = guid, Header_Id = 0 })).GetProperty("Table").EnumerateArray());
        }

        [Fact]
        public void Themes_SavedForTheGuidAndTheUser_AreReadBack()
        {
            var client = api.Client();
            int guid = NewGuid();
            Assert.Equal("1", Post(client, "Theme/SaveDisplayTheme", new { GUID = guid, Theme_Id = 1, Theme_Name = "Light", Primary_Color = "#ffffff", Secondary_Color = "#333333", Font_Family = "Arial", Font_Size = "12px", Is_Default = true }).GetProperty("data").GetString());
            Post(client, "Theme/SaveDisplayTheme", new { GUID = guid, Theme_Id = 2, Theme_Name = "Dark", Primary_Color = "#000000", Secondary_Color = "#cccccc", Font_Family = "Verdana", Font_Size = "13px", Is_Default = false });
            // Table lists the GUID's themes and Table1 holds the user's theme. Until the user
            // picks one, that is the theme saved with Is_Default true.
            var themes = Data(Post(client, "Theme/GetDisplayTheme", new { GUID = guid, UserId = 9 }));
            Assert.Equal(2, themes.GetProperty("Table").GetArrayLength());
            Assert.Equal("Light", themes.GetProperty("Table1")[0].GetProperty("Theme_Name").GetString());

            Assert.Equal("1", Post(client, "Theme/SaveDisplayThemeUser", new { GUID = guid, UserId = 9, Theme_Id = 2 }).GetProperty("data").GetString());
            Assert.Equal("#000000", Data(Post(client, "Theme/GetDisplayThemeUser", new { GUID = guid, UserId = 9 }))[0].GetProperty("Primary_Color").GetString());
            Assert.Equal("Dark", Data(Post(client, "Theme/GetDisplayTheme", new { GUID = guid, UserId = 9 })).GetProperty("Table1")[0].GetProperty("Theme_Name").GetString());
        }

        [Fact]
        public void WbsTasks_AreListedAndSearched_AndNoMatchSaysSo()
        {
            var client = api.Client();
            int guid = NewGuid();
            // The WBSTasks insert has no column list, so values follow the table's column order.
            // The fourth value is the parent task id: Excavation sits under Foundation.
            Sql($@"INSERT INTO highriseengineering.WBSTasks VALUES (1, {guid}, 3, 0, '1', 'Foundation', '2026-01-01', '2026-02-01'),
                  (2, {guid}, 3, 1, '1.1', 'Excavation', '2026-01-01', '2026-01-10'), (3, {guid}, 3, 0, '2', 'Superstructure', '2026-02-01', '2026-06-01');
                INSERT INTO highriseengineering.WBSRequirements (GUID, Task_Id, Requirement_Name, Quantity, Unit) VALUES ({guid}, 2, 'Excavator', 1, 'No'), ({guid}, 0, 'Safety helmet', 10, 'No')");
            Assert.Equal(3, Data(Post(client, "WBS/GetTaskListFromTaskTb", new { GUID = guid, Project_Id = 3 })).GetArrayLength());
            // Requirements with Task_Id 0 belong to the library and are returned for every task
            // along with the task's own.
            Assert.Equal(new[] { "Excavator", "Safety helmet" }, Data(Post(client, "WBS/GetRequirementForTaskAndLibrary", new { GUID = guid, Task_Id = 2 })).EnumerateArray().Select(r => r.GetProperty("Requirement_Name").GetString()));
            var tree = Data(Post(client, "WBS/TaskSearchTree", new { GUID = guid, Project_Id = 3, Search = "Excav" }));
            // The tree search returns each match with its ancestors, so Foundation comes before
            // Excavation. The flat search below returns only the match.
            Assert.Equal(new[] { "Foundation", "Excavation" }, tree.EnumerateArray().Select(t => t.GetProperty("Task_Name").GetString()));
            Assert.Equal("Excavation", Assert.Single(Data(Post(client, "WBS/GetWBSTaskList_Search", new { GUID = guid, Project_Id = 3, Search = "Excav" })).EnumerateArray()).GetProperty("Task_Name").GetString());
            Assert.Equal("No Record Found", Post(client, "WBS/GetWBSTaskList_Search", new { GUID = guid, Project_Id = 3, Search = "Roofing" }).GetProperty("clientMessage").GetString());
            Assert.Equal("No Record Found", Post(client, "WBS/TaskSearchTree", new { GUID = guid, Project_Id = 3, Search = "Roofing" }).GetProperty("clientMessage").GetString());
        }
    }
}
