namespace HighriseAPI.Models.Entity
{
    public class Login
    {
        public string UserName { get; set; }
        public string OrgCode { get; set; }
        public string AuthKey { get; set; }
        public string SessionUserId { get; set; }
        public string SessionLogId { get; set; }
        public string ModuleId { get; set; }
        public string IPAddress { get; set; }
        public string MachineName { get; set; }
        public string Browser { get; set; }
        public string Password { get; set; }
        public DateTime CurrentTimeUtc { get; set; } = DateTime.UtcNow;
        public DateTime LastLoginDate { get; set; } = DateTime.UtcNow;
        public DateTime LastActivityDate { get; set; } = DateTime.UtcNow;
    }

    public class LoginResponse : BaseResponse
    {
        public string AD_LicenseKey { get; set; }
        public string AD_Modules { get; set; }
        public string AD_Valid_Till { get; set; }
        public string AD_status { get; set; }
        public string AD_Message { get; set; }
        public string AD_Updated_On { get; set; }
        public string AD_LicenseType { get; set; }
        public string AD_ConcurrencyCount { get; set; }
        public bool AD_Warning { get; set; }
        public string RoleId { get; set; }
        public string RoleName { get; set; }
        public int GUID { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string LicenseKey { get; set; }
        public string Currency { get; set; }
        public bool TermsConditions { get; set; }
        public string lnkYes { get; set; }
        public string LogID { get; set; }
        public string AccessToken { get; set; }
        public bool License_Usage_Type1 { get; set; }
    }

    public class UserLogoutStatus
    {
        public string AccessToken { get; set; }
        public string UserId { get; set; }
        public string LoginStatus { get; set; }
        public string GUID { get; set; }
        public string IPAddress { get; set; }
        public string MachineName { get; set; }
        public string Browser { get; set; }
        public string OperatingSystem { get; set; }
        public string Remark { get; set; }
        public string LogID { get; set; }
        public string MODULE_ID { get; set; }
    }

    public class Pagebase
    {
        public string UserId { get; set; }
        public string RightType { get; set; }
        public string PageSecurityName { get; set; }
        public string GUID { get; set; }
        public string IPAddress { get; set; }
        public string MachineName { get; set; }
        public string Browser { get; set; }
        public string BrowserFingerPrintKey { get; set; }
        public string MODULE_ID { get; set; }
    }

    public class PageSecurity : BaseResponse
    {
        public int ModuleRight { get; set; }
        public int MenuRight { get; set; }
    }

    public class licresponse
    {
        public bool valid { get; set; }
        public string Modules { get; set; }
        public string valid_till { get; set; }
        public string message { get; set; }
        public string License_Type { get; set; }
        public string ConcurrencyCount { get; set; }
        public string warning { get; set; }
    }

    public class licMenus
    {
        public bool available { get; set; }
        public string menu { get; set; }
        public string ModuleID { get; set; }
    }

    public enum ActivateDetailsIndex
    {
        License_Key_AD = 0,
        Modules_AD = 1,
        Valid_Till_AD = 2,
        status_AD = 3,
        Message_AD = 4,
        Updated_On_AD = 5,
        LicenseType_AD = 6,
        ConcurrencyCount_AD = 7,
        Warning_AD = 8
    }
}
