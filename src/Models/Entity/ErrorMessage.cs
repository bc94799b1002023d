namespace HighriseAPI.Models.Entity
{
    public class ErrorMessage
    {
        public int ErrorMessageID { get; set; }
        public string ErrorMessageDescription { get; set; }
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
        public string ModuleName { get; set; }
        public string ModuleVersion { get; set; }
        public string ErrorHostAddress { get; set; }
        public DateTime ErrorMessageDate { get; set; } = DateTime.Now;
    }

    public class ErrorMessageDetails
    {
        public string moduleName { get; set; }
        public int? ErrorMessageID { get; set; }
        public DateTime? fromdate { get; set; }
        public DateTime? todate { get; set; }
        public string moduleVersion { get; set; }
        public string ErrorMessage { get; set; }
    }
}
