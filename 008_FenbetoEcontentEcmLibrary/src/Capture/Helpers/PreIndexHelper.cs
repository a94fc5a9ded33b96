using System;
using System.Diagnostics;
using System.IO;
using System.Net;

namespace Fenbeto.Econtent.Ecm.Library.Capture.Helpers
{
    public static class PreIndexHelper
    {
        // Baixa o documento e o envia ao spooler da impressora escolhida
        public static void SendToPrint(string url, string printerName)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + Path.GetExtension(new Uri(url).AbsolutePath));
            using (var client = new WebClient())
                client.DownloadFile(url, file);
            var start = Environment.OSVersion.Platform == PlatformID.Win32NT
                ? new ProcessStartInfo(file) { Verb = "printto", Arguments = "\"" + printerName + "\"" }
                : new ProcessStartInfo("lp", "-d \"" + printerName + "\" \"" + file + "\"") { UseShellExecute = false };
            using (var process = System.Diagnostics.Process.Start(start))
                if (process != null) process.WaitForExit();
        }
    }
}
