namespace HighriseAPI.Models.Entity
{
    public class CaptchaEntity
    {
        public string CaptchaCode { get; set; }
        public string CaptchaBase64string { get; set; }
    }

    public class CaptchaResponse : BaseResponse
    {
        public List<CaptchaEntity> lstCaptcha { get; set; }
    }

    public class PreviewResponse : BaseResponse
    {
    }

    public class FileExistResponse : BaseResponse
    {
        public bool IsFileExist { get; set; }
    }

    public class BulkUploadFileResponse : BaseResponse
    {
        public int TotalFileList { get; set; }
    }

    public class EventConfigurationFileinfo
    {
        public string attachFileSize { get; set; }
        public string attachfileicon { get; set; }
        public string attachfilename { get; set; }
    }
}
