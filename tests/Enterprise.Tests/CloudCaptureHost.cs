using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Threading;
using System.Windows.Forms;
using Fenbeto.Econtent.Ecm.Library.Capture;
using Fenbeto.EContent.Systray.Helper;
using Fenbeto.EContent.Systray.Helper.Intercaces;
using Newtonsoft.Json.Linq;

namespace Enterprise.Tests
{
    /// <summary>
    /// The CloudCapture service as the tray program hosts it (a hidden form's UI thread, WebServiceHost over WebHttpBinding),
    /// on a free port of 127.0.0.1, with a fresh USERPROFILE and the folder scanner's folder.
    /// </summary>
    internal sealed class CloudCaptureHost : IDisposable
    {
        public readonly string Root, Scanner = ProgramRunner.NewFolder();
        public readonly Thread UiThread;
        private Form form;
        private readonly WebServiceHost host;

        public CloudCaptureHost()
        {
            Environment.SetEnvironmentVariable("USERPROFILE", ProgramRunner.NewFolder());
            Environment.SetEnvironmentVariable("TWAIN_SCANNER_FOLDER", Scanner);
            var ready = new ManualResetEvent(false);
            UiThread = new Thread(() => { form = new Form(); form.Load += (s, e) => ready.Set(); Application.Run(form); }) { IsBackground = true };
            UiThread.SetApartmentState(ApartmentState.STA);
            UiThread.Start();
            if (!ready.WaitOne(60000)) throw new TimeoutException("UI thread");
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Root = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
            listener.Stop();
            host = new WebServiceHost(new CloudCapture(form), new Uri(Root));
            host.AddServiceEndpoint(typeof(ICloudCapture), new WebHttpBinding(), "");
            host.Open();
        }

        /// <summary>A white 600x800 page in the scanner's folder, with a Code 128 barcode when one is given.</summary>
        public void Page(string name, string barcode)
        {
            using (var bmp = new Bitmap(600, 800, PixelFormat.Format24bppRgb))
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                if (barcode != null)
                    using (var code = new GenerateBarcode().Code128(barcode, 400, 120))
                        g.DrawImage(code, 100, 100, code.Width, code.Height);
                bmp.Save(Path.Combine(Scanner, name), ImageFormat.Png);
            }
        }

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

        /// <summary>Polls LoadBatchFiles until the batch holds <paramref name="count"/> files on disk that match (Task operations run in the background).</summary>
        public JArray Files(string identifier, int count, Func<JArray, bool> done = null)
        {
            for (var wait = DateTime.Now.AddMinutes(2); ; Thread.Sleep(200))
            {
                var files = JArray.Parse(Json("LoadBatchFiles?identifier=" + identifier));
                if (files.Count == count && (done == null || done(files)) && files.All(f => File.Exists((string)f["Full_Path"]))) return files;
                if (DateTime.Now > wait) throw new TimeoutException(files.ToString());
            }
        }

        public void Dispose()
        {
            host.Close();
            if (UiThread.IsAlive) form.BeginInvoke(new Action(form.Close));
            UiThread.Join(10000);
        }
    }
}
