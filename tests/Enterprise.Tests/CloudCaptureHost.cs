using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Enterprise.Tests
{
    /// <summary>
    /// The tray program started as its users start it (mono Fenbeto.EContent.Systray.exe), serving CloudCapture on
    /// http://127.0.0.1:CloudCapturePort/, with a fresh USERPROFILE and the folder scanner's folder.
    /// One process per test: a second WebServiceHost in one Mono process loses requests.
    /// </summary>
    internal sealed class CloudCaptureHost : IDisposable
    {
        public readonly string Root, Scanner = ProgramRunner.NewFolder(), Profile = ProgramRunner.NewFolder();
        public readonly Process Tray;

        public CloudCaptureHost()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Fenbeto.EContent.Systray.exe");
            var port = ConfigurationManager.OpenExeConfiguration(exe).AppSettings.Settings["CloudCapturePort"].Value;
            Root = "http://127.0.0.1:" + port + "/";
            var info = new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            info.EnvironmentVariables["USERPROFILE"] = Profile;
            info.EnvironmentVariables["TWAIN_SCANNER_FOLDER"] = Scanner;
            info.EnvironmentVariables["LANG"] = "pt_BR.UTF-8";
            for (var attempt = 1; ; attempt++)
            {
                Tray = Process.Start(info);
                var output = new System.Text.StringBuilder();
                Tray.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                Tray.BeginOutputReadLine();
                Tray.BeginErrorReadLine();
                for (var wait = DateTime.Now.AddMinutes(1); ; Thread.Sleep(200))
                {
                    try { Get("HasInstalled?version=0"); return; }
                    catch (WebException) when (DateTime.Now < wait && !Tray.HasExited) { }
                    catch (WebException e)
                    {
                        Tray.WaitForExit();
                        // under a busy machine Xvfb now and then refuses a new client ("Could not open display"): the program is started again
                        lock (output) if (attempt == 3 || !output.ToString().Contains("Could not open display")) throw new InvalidOperationException(output.ToString(), e);
                        break;
                    }
                }
            }
        }

        /// <summary>A page in the scanner's folder (CaptureTests.Page), with a Code 128 barcode when one is given.</summary>
        public void Page(string name, string barcode) => CaptureTests.Page(Scanner, name, barcode);

        public byte[] Data(string path)
        {
            using (var web = new WebClient()) return web.DownloadData(Root + path);
        }

        public string Get(string path)
        {
            using (var web = new WebClient()) return web.DownloadString(Root + path);
        }

        /// <summary>An operation's JSON string answer.</summary>
        public string Json(string path) => JToken.Parse(Get(path)).ToString();

        /// <summary>
        /// Polls LoadBatchFiles until the batch holds <paramref name="count"/> files on disk that match: under Mono the Task
        /// operations answer at once and work in the background, so a poll may meet the file list while it changes (a fault).
        /// </summary>
        public JArray Files(string identifier, int count, Func<JArray, bool> done = null)
        {
            for (var wait = DateTime.Now.AddMinutes(2); ; Thread.Sleep(200))
            {
                JArray files;
                try { files = JArray.Parse(Json("LoadBatchFiles?identifier=" + identifier)); }
                catch (WebException) when (DateTime.Now < wait) { continue; }
                if (files.Count == count && (done == null || done(files)) && files.All(f => File.Exists((string)f["Full_Path"]))) return files;
                if (DateTime.Now > wait) throw new TimeoutException(files.ToString());
            }
        }

        /// <summary>The scan's pages all treated (CaptureActions saves a treated page as "F-" + its name): a next call would race the treatment.</summary>
        public static bool Scanned(JArray files) => files.All(f => ((string)f["File"])?.StartsWith("F-") == true); // a page just acquired has no name yet

        public void Dispose()
        {
            if (!Tray.WaitForExit(0)) Tray.Kill();
            Tray.WaitForExit();
            Tray.Dispose();
        }
    }
}
