using HighriseAPI.Models.Entity;
using System.Net;
using System.Net.Mail;

namespace HighriseAPI.Helpers
{
    /// <summary>
    /// Single-use. SendMail disposes both the message and the client, so each mail needs a new
    /// helper.
    /// </summary>
    public class EmailHelper
    {
        private readonly SmtpClient smtpClient = new SmtpClient();
        private readonly MailMessage mailMessage = new MailMessage();

        public EmailHelper(string smtpServer, int port, string emailId, string password, bool sslEnable, bool defaultCredentials, string deliveryMethod, string pickupDirectory)
        {
            // An empty host or a non-positive port leaves SmtpClient's own defaults in place.
            if (!string.IsNullOrEmpty(smtpServer)) smtpClient.Host = smtpServer;
            if (port > 0) smtpClient.Port = port;
            smtpClient.EnableSsl = sslEnable;
            smtpClient.UseDefaultCredentials = defaultCredentials;
            // Explicit credentials are set only when defaultCredentials is false. Otherwise
            // emailId and password are ignored.
            if (!defaultCredentials) smtpClient.Credentials = new NetworkCredential(emailId, password);
            // Parsing ignores case. When it fails, method keeps its default value, Network, so the
            // pickup directory is applied only for a parsed SpecifiedPickupDirectory.
            if (Enum.TryParse(deliveryMethod, true, out SmtpDeliveryMethod method)) smtpClient.DeliveryMethod = method;
            if (method == SmtpDeliveryMethod.SpecifiedPickupDirectory) smtpClient.PickupDirectoryLocation = pickupDirectory;
        }

        public MailAddress FromAddress { get => mailMessage.From; set => mailMessage.From = value; }
        public string Body { get; set; }
        public string Subject { get; set; }

        public void AddToAddress(string address, string displayName) => AddAddresses(mailMessage.To, address, displayName);
        public void AddCcAddress(string address, string displayName) => AddAddresses(mailMessage.CC, address, displayName);
        public void AddBccAddress(string address, string displayName) => AddAddresses(mailMessage.Bcc, address, displayName);

        private static void AddAddresses(MailAddressCollection collection, string address, string displayName)
        {
            foreach (string item in (address ?? "").Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
                collection.Add(new MailAddress(item.Trim(), displayName));
        }

        public void AddAttachment(string path, string mimeType) => mailMessage.Attachments.Add(new Attachment(path, mimeType));

        public static string GetFileMimeType(string path)
        {
            // Extensions match case-insensitively. No extension or an unknown one gives
            // application/octet-stream, and a null path throws.
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".pdf": return "application/pdf";
                case ".txt": return "text/plain";
                case ".htm": case ".html": return "text/html";
                case ".jpg": case ".jpeg": return "image/jpeg";
                case ".png": return "image/png";
                case ".gif": return "image/gif";
                case ".zip": return "application/zip";
                case ".doc": return "application/msword";
                case ".docx": return "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                case ".xls": return "application/vnd.ms-excel";
                case ".xlsx": return "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                default: return "application/octet-stream";
            }
        }

        public BaseResponse SendMail()
        {
            BaseResponse response = new BaseResponse();
            try
            {
                // Subject and Body are copied only at send time, so they can be set in any order
                // beforehand. The body is always sent as HTML.
                mailMessage.Subject = Subject;
                mailMessage.Body = Body;
                mailMessage.IsBodyHtml = true;
                smtpClient.Send(mailMessage);
                response.IsSuccess = true;
                response.ClientMessage = "Email Send Successfully";
            }
            catch (Exception ex)
            {
                response.IsSuccess = false;
                response.ClientMessage = ex.Message;
            }
            finally
            {
                // This runs even on failure. A second SendMail on the same instance fails and is
                // reported as IsSuccess false.
                mailMessage.Dispose();
                smtpClient.Dispose();
            }
            return response;
        }
    }
}
