namespace HighriseAPI.Models.Entity
{
    public class DocumentLog
    {
        public int Sr_No { get; set; }
        public int Entity_Type { get; set; }
        public int Entity_Id { get; set; }
        public string Remark { get; set; }
        public string Original_File_Name { get; set; }
        public string Uploaded_File_Name { get; set; }
        public string Uploaded_By { get; set; }
        public int Status { get; set; }
        public string Document_Type { get; set; }
        public string Comp_Name { get; set; }
        public int GUID { get; set; }
        public int Upload_Status_id { get; set; }
        public string Upload_Status { get; set; }
        public int DocSubType_Id { get; set; }
    }
}
