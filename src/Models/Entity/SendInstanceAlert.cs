namespace HighriseAPI.Models.Entity
{
    public class SendInstanceAlert
    {
        public string MessageBody { get; set; }
        public string Attachmentfile { get; set; }
        public int AccountId { get; set; }
        public string ToSend { get; set; }
        public string Subject { get; set; }
        public int GUID { get; set; }
        public string SMSTemplate_Id { get; set; }
        public string User_Name { get; set; }
        public string Ref_Id1 { get; set; }
        public string Ref_Id2 { get; set; }
    }
}
