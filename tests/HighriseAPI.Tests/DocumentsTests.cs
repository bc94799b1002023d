using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using Xunit;
using static HighriseAPI.Tests.ApiFixture;

namespace HighriseAPI.Tests
{
    [Collection("api")]
    public class DocumentsTests
    {
        private readonly ApiFixture api;
        public DocumentsTests(ApiFixture fixture) { api = fixture; }

        /// <summary>
        /// DocRefID 501 and the DocTypeID become Entity_Id and Entity_Type when the logs are read
        /// back. Every file goes under the same form field "files".
        /// </summary>
        private static JsonElement Upload(HttpClient client, int guid, int docType, params (string Name, string Text)[] files)
        {
            var form = new MultipartFormDataContent();
            foreach (var (name, value) in new[] { ("DocTypeID", docType.ToString()), ("DocRefID", "501"), ("DocTypeName", "Invoice"), ("username", "admin"),
                ("compname", "Acme"), ("GUID", guid.ToString()), ("strRemark", "scanned"), ("DocSubTypeId", "0") })
                form.Add(new StringContent(value), name);
            foreach (var file in files)
            {
                var content = new ByteArrayContent(Encoding.UTF8.GetBytes(file.Text));
                content.Headers.ContentType = new MediaTypeHeaderValue("text/plain");
                form.Add(content, "files", file.Name);
            }
            var response = client.PostAsync("Documents/DocumentUpload", form).Result;
            // Clone() keeps the element valid after the parsed document is gone.
            return JsonDocument.Parse(response.Content.ReadAsStringAsync().Result).RootElement.Clone();
        }

        [Fact]
        public void DocumentTypesAndSubTypes_AreSavedListedAndDeleted()
        {
            var client = api.Client();
            int guid = NewGuid();
            // A fresh GUID gets four document path entries seeded.
            Post(client, "Documents/InitDocumentTypes", new { GUID = guid });
            Assert.Equal(4, Data(Post(client, "Documents/GetDocumentPathList", new { GUID = guid })).GetArrayLength());

            Assert.Equal("1", Post(client, "Documents/SaveDocumentConfig", new { GUID = guid, DocType_Id = 2, DocType_Name = "Invoice", Default_Location = "/srv/docs/", MaxFileSize = 2, Is_Active = true }).GetProperty("data").GetString());
            var type = Data(Post(client, "Documents/GetDocumentTypeDetails", new { GUID = guid, DocType_Id = 2 }))[0];
            Assert.Equal("/srv/docs/", type.GetProperty("Default_Location").GetString());
            Assert.Equal(2, type.GetProperty("MaxFileSize").GetInt32());

            // DocSubType_Id 0 inserts a new sub-type.
            Post(client, "Documents/SaveSubDocumentConfig", new { GUID = guid, DocSubType_Id = 0, DocType_Id = 2, DocSubType_Name = "Tax invoice" });
            var sub = Assert.Single(Data(Post(client, "Documents/GetDocSubTypesList", new { GUID = guid, DocType_Id = 2 })).EnumerateArray());
            Assert.Equal("Tax invoice", sub.GetProperty("DocSubType_Name").GetString());
            Post(client, "Documents/Doc_Sub_Types_Delete", new { GUID = guid, DocSubType_Id = sub.GetProperty("DocSubType_Id").GetInt32() });
            Assert.Empty(Data(Post(client, "Documents/GetDocSubTypesList", new { GUID = guid, DocType_Id = 2 })).EnumerateArray());
        }

        [Fact]
        public void Documents_UploadedListedFoundDownloadedPreviewedAndDeleted()
        {
            var client = api.Client();
            int guid = NewGuid();
            // The trailing slash is needed: the deletion check below joins folder and stored name
            // without a separator.
            string folder = Directory.CreateTempSubdirectory("docs").FullName + "/";
            Post(client, "Documents/SaveDocumentConfig", new { GUID = guid, DocType_Id = 2, DocType_Name = "Invoice", Default_Location = folder, MaxFileSize = 1, Is_Active = true });

            var uploaded = Upload(client, guid, 2, ("first.txt", "first invoice"), ("second.txt", "second invoice"));
            Assert.True(uploaded.GetProperty("isSuccess").GetBoolean(), uploaded.GetProperty("clientMessage").ToString());
            Assert.Equal(2, Directory.GetFiles(folder).Length);
            var logs = Data(Post(client, "Documents/getDocumentLogs", new { GUID = guid, Entity_Type = 2, Entity_Id = 501 }));
            // Logs come back in upload order; the stored file name differs from the original one.
            Assert.Equal(new[] { "first.txt", "second.txt" }, logs.EnumerateArray().Select(d => d.GetProperty("Original_File_Name").GetString()));
            string stored = logs[0].GetProperty("Uploaded_File_Name").GetString();
            int documentId = logs[0].GetProperty("Document_Id").GetInt32();

            var path = new { GUID = guid, DocType_Id = 2, File_Name = stored };
            Assert.True(Post(client, "Documents/FileExist", new[] { path }).GetProperty("isFileExist").GetBoolean());
            Assert.False(Post(client, "Documents/FileExist", new[] { path with { File_Name = "never.txt" } }).GetProperty("isFileExist").GetBoolean());
            Assert.Equal("first invoice", client.PostAsJsonAsync("Documents/DownloadDocument", new[] { path }, new JsonSerializerOptions()).Result.Content.ReadAsStringAsync().Result);
            Assert.True(Post(client, "Documents/GetFilePreview", new[] { path }).GetProperty("isSuccess").GetBoolean());
            string outside = Path.Combine(Path.GetDirectoryName(folder.TrimEnd('/')), "outside-" + guid + ".txt");
            File.WriteAllText(outside, "not a document");
            // A name that climbs out of the configured folder must be neither found nor served.
            var escape = path with { File_Name = "../" + Path.GetFileName(outside) };
            Assert.False(Post(client, "Documents/FileExist", new[] { escape }).GetProperty("isFileExist").GetBoolean());
            Assert.False(client.PostAsJsonAsync("Documents/DownloadDocument", new[] { escape }, new JsonSerializerOptions()).Result.Content.ReadAsStringAsync().Result.Contains("not a document"));
            var user = NewUser();
            // Only the seeded user holds a document right; user 1 under the fresh GUID holds none.
            var rights = Data(Post(client, "Documents/checkUserRightsDocument", new { GUID = user.Guid, user.UserId, ModuleId = 0 }));
            Assert.Equal("Orders", Assert.Single(rights.EnumerateArray()).GetProperty("Process_Name").GetString());
            Assert.Empty(Data(Post(client, "Documents/checkUserRightsDocument", new { GUID = guid, UserId = 1, ModuleId = 0 })).EnumerateArray());

            // DeleteDocument takes three objects: the document type, the document id and the file
            // name.
            var delete = new object[] { new { GUID = guid, DocType_Id = 2 }, new { GUID = guid, Document_Id = documentId }, new { File_Name = stored } };
            int second = logs[1].GetProperty("Document_Id").GetInt32();
            // Deleting by a climbing file name must leave the outside file in place.
            Post(client, "Documents/DeleteDocument", new object[] { delete[0], new { GUID = guid, Document_Id = second }, new { escape.File_Name } });
            Assert.True(File.Exists(outside));
            Assert.Equal("1 File Deleted", Post(client, "Documents/DeleteDocument", delete).GetProperty("clientMessage").GetString());
            Assert.False(File.Exists(folder + stored));
            // Deleting the same document again reports that the file is gone instead of failing.
            Assert.Equal("File Not Found", Post(client, "Documents/DeleteDocument", delete).GetProperty("clientMessage").GetString());

            // A file one byte over 4 MiB is not rejected outright; it is reported with
            // Upload_Status_id 1.
            var tooLarge = Data(Upload(client, guid, 2, ("large.txt", new string('x', 4 * 1048576 + 1))));
            Assert.Equal(1, Assert.Single(tooLarge.EnumerateArray()).GetProperty("Upload_Status_id").GetInt32());
            // Type 3 has no configuration under this GUID.
            Assert.Equal("Document path not set", Upload(client, guid, 3, ("third.txt", "x")).GetProperty("clientMessage").GetString());
        }
    }
}
