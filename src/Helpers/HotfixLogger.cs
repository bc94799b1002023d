/*
 * Appends timestamped info lines to a per-day log file under the host's content root and creates
 * the AppLog folder on first use. Log reads that root from the IWebHostEnvironment given to the
 * constructor. One static lock guards both the lazy Logger instance and the file writes.
 */
using System;
using System.IO;
using Microsoft.AspNetCore.Hosting;
namespace HighriseAPI.Helpers
{
    /// <summary>
    /// Singleton class to generate logs
    /// </summary>
    public sealed class HotfixLogger
    {
        /// <summary>
        /// Become true if loger is active
        /// </summary>
        public bool IsTrackActive = false;
        /// <summary>
        /// Set only by the one-argument constructor; Log reads its ContentRootPath.
        /// </summary>
        readonly IWebHostEnvironment _hostingEnvironment;

        /// <summary>
        /// Initializes a new instance of the <see cref="HotfixLogger"/> class.
        /// </summary>
        public HotfixLogger()
        {
            
        }
        public HotfixLogger(IWebHostEnvironment hostingEnvironment)
        {
            _hostingEnvironment = hostingEnvironment;
        }
        private static Logger logInstance = null;
        private static readonly object padlock = new object();

        public static Logger GetInstance
        {
            get
            {
                // Every read takes the lock, so two first callers cannot both create a Logger.
                lock (padlock)
                {
                    if (logInstance == null)
                    {
                        logInstance = new Logger();
                    }
                    return logInstance;
                }
            }
        }
        public void Log(string strContent)
        {
            string SubPath = _hostingEnvironment.ContentRootPath + "/AppLog";
            bool exists = System.IO.Directory.Exists(SubPath);
            if (!exists)
                System.IO.Directory.CreateDirectory(SubPath);

            // The local date in the file name starts a new file each day. Each line reads as the
            // timestamp, " __ info : ", then the content.
            String fileName = SubPath + "/" + string.Format("{0:yyyy-MM-dd}", DateTime.Now) + "_LogHighriseHotFix.log";
            var output = string.Format("{0:yyyy-MM-dd HH:mm:ss}" + " __ " + "{1}", DateTime.Now, "info" + " : " + strContent);
            // Holding the lock across the existence check and the write keeps concurrent requests
            // in this process from interleaving lines or racing to create the file.
            lock (padlock)
            {
                if (!File.Exists(fileName))
                {
                    // Create a file to write to.
                    using (StreamWriter sw = File.CreateText(fileName))
                        sw.WriteLine(output);
                }
                else
                {
                    using (StreamWriter sw = File.AppendText(fileName))
                        sw.WriteLine(output);
                }
            }
        }
    }
}
