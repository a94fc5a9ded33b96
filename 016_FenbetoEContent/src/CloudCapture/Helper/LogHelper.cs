/*
 * Writes plain-text diagnostic logs under a per-day folder, below the directory returned by
 * `SolraFen.ConnectUsers().GetDirectoryUser(false)`. The folder is worked out once, in the static
 * constructor, so every write in a process's lifetime goes to the day on which the type was first
 * used. I/O errors are caught and passed to `WriteEventViewerLog`, and logging never throws them
 * to callers.
 */
using System;
using System.IO;

namespace Fenbeto.EContent.CloudCapture.Helper
{
    public static class LogHelper
    {
        public static readonly string ApplicationPath;

        static LogHelper()
        {
            var path = new SolraFen.ConnectUsers().GetDirectoryUser(false);
            // Produces `<base>\Log\CloudCapture\yyyyMMdd`.
            ApplicationPath = Path.Combine(path, Path.Combine("Log\\CloudCapture", DateTime.Today.ToString("yyyyMMdd")));

            if (!Directory.Exists(ApplicationPath))
            {
                // Only `IOException` is caught here; other exceptions, such as access denied,
                // escape the static constructor.
                try
                {
                    Directory.CreateDirectory(ApplicationPath);
                }
                catch (IOException ex)
                {
                    WriteEventViewerLog("Error - Directory.CreateDirectory(ApplicationPath); " + Environment.NewLine + ex);
                }
            }
        }

        public static void WriteExceptionLog(string messageError)
        {
            // Each call gets its own file in an `Exception` subfolder, named down to the
            // millisecond. Two calls within the same millisecond append to the same file.
            string fileName = $"exception_{DateTime.Now:ddMMyyyy_HHmmss_fff}.txt";
            try
            {
                var pathInternal = Path.Combine(ApplicationPath, "Exception");
                if (!Directory.Exists(pathInternal)) Directory.CreateDirectory(pathInternal);

                File.AppendAllText(
                    Path.Combine(pathInternal, fileName),
                    messageError + Environment.NewLine + "DateTime - " + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss:fff"));
            }
            catch (IOException ex)
            {
                WriteEventViewerLog("Error - WriteExceptionLog() " + Environment.NewLine + ex);
            }
        }

        public static void WriteDebugInitializeService(string messageInit)
        {
            // Appends to one file per day, and each entry is followed by a blank line.
            string fileName = string.Format("Initialize_debug_{0}.txt", DateTime.Today.ToString("yyyyMMdd"));
            try
            {
                File.AppendAllText(
                    Path.Combine(ApplicationPath, fileName),
                    messageInit + Environment.NewLine + "DateTime - " +
                    DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss:fff") + Environment.NewLine + Environment.NewLine);
            }
            catch (IOException ex)
            {
                WriteEventViewerLog("Error - WriteDebugInitializeService() " + Environment.NewLine + ex);
            }
        }

        public static void WriteListen(bool isSSL, long listenId, string messageDebug)
        {
            // Keeps one file per listener, SSL flag and day, for example
            // `Listen_debug_SSL_42_yyyyMMdd.txt` for id 42 over SSL.
            string fileName = string.Format("Listen_debug{0}_{1}_{2}.txt", (isSSL ? "_SSL" : ""), listenId.ToString(),
                DateTime.Today.ToString("yyyyMMdd"));
            try
            {
                File.AppendAllText(
                    Path.Combine(ApplicationPath, fileName),
                    messageDebug + Environment.NewLine + "DateTime - " +
                    DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss:fff") + Environment.NewLine + Environment.NewLine);
            }
            catch (IOException ex)
            {
                WriteEventViewerLog("Error - WriteListen() " + Environment.NewLine + ex);
            }
        }

        public static void WriteEventViewerLog(string messageError)
        {
        }
    }
}
