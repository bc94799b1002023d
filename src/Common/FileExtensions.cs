namespace HighriseAPI.Common
{
    public static class FileExtensions
    {
        private static readonly string[] Units = { "Bytes", "KB", "MB", "GB", "TB" };

        /// <summary>
        /// A size as text, such as "1.5 KB", rounded to the given decimals
        /// </summary>
        public static string formatFileSize(long bytes, int decimals)
        {
            if (bytes <= 0) return "0 Bytes";
            int unit = Math.Min((int)Math.Floor(Math.Log(bytes, 1024)), Units.Length - 1);
            return Math.Round(bytes / Math.Pow(1024, unit), decimals) + " " + Units[unit];
        }

        /// <summary>
        /// The icon name for a file extension
        /// </summary>
        public static string getextension(string extension)
        {
            switch ((extension ?? "").ToLowerInvariant())
            {
                case "pdf": return "fa-file-pdf-o";
                case "doc": case "docx": return "fa-file-word-o";
                case "xls": case "xlsx": case "csv": return "fa-file-excel-o";
                case "ppt": case "pptx": return "fa-file-powerpoint-o";
                case "jpg": case "jpeg": case "png": case "gif": case "bmp": return "fa-file-image-o";
                case "zip": case "rar": case "7z": return "fa-file-archive-o";
                case "txt": return "fa-file-text-o";
                default: return "fa-file-o";
            }
        }
    }
}
