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
using Xunit;

namespace Enterprise.Tests
{
    [Collection("USERPROFILE")]
    public class CloudCaptureTests
    {
        private static void Page(string folder, string name, string barcode)
        {
            using (var bmp = new Bitmap(600, 800, PixelFormat.Format24bppRgb))
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                if (barcode != null)
                    using (var code = new GenerateBarcode().Code128(barcode, 400, 120))
                        g.DrawImage(code, 100, 100, code.Width, code.Height);
                bmp.Save(Path.Combine(folder, name), ImageFormat.Png);
            }
        }

        private const string Settings = "<settings><saveFile extension=\"jpg\" bitsPixel=\"24\" format=\"8\" dither=\"0\" palette=\"0\"><additionalSetting/></saveFile>" +
            "<import applyFilter=\"1\" multi=\"1\"/><filters/><barcodeSetting><barcodes><barcode name=\"code128\"/></barcodes><frames choosenFrames=\"ALL\"/>" +
            "<rules><rule order=\"1\" searchType=\"StartWith\" argument=\"DOC\" exception=\"False\"><fields><field name=\"kind\" value=\"contract\" description=\"Kind\"/></fields></rule></rules></barcodeSetting></settings>";

        private static string Get(string url)
        {
            using (var web = new WebClient()) return web.DownloadString(url);
        }

        // An operation's JSON string answer
        private static string Json(string url) => JToken.Parse(Get(url)).ToString();

        private static JArray Files(string root, int count)
        {
            for (int i = 0; i < 300; i++)
            {
                var files = JArray.Parse(Json(root + "LoadBatchFiles?identifier=lote1"));
                if (files.Count == count && files.All(f => File.Exists((string)f["Full_Path"]))) return files;
                Thread.Sleep(100);
            }
            throw new TimeoutException();
        }

        [Fact]
        public void TheCapturePageDrivesABatchOverHttp()
        {
            string scanner = ProgramRunner.NewFolder();
            Environment.SetEnvironmentVariable("USERPROFILE", ProgramRunner.NewFolder());
            Environment.SetEnvironmentVariable("TWAIN_SCANNER_FOLDER", scanner);
            Page(scanner, "p1.png", "DOC-001");
            Page(scanner, "p2.png", null);
            Form form = null;
            var ready = new ManualResetEvent(false);
            var ui = new Thread(() => { form = new Form(); form.Load += (s, e) => ready.Set(); Application.Run(form); }) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            ready.WaitOne();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string root = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
            listener.Stop();
            var host = new WebServiceHost(new CloudCapture(form), new Uri(root));
            host.AddServiceEndpoint(typeof(ICloudCapture), new WebHttpBinding(), "");
            host.Open();
            try
            {
                Assert.Equal("Folder Scanner", Json(root + "GetDriverScanners"));
                Assert.Contains("success", Json(root + "ConstructXmlSetting?countIndex=0&xml=" + Uri.EscapeDataString(Settings)));
                Assert.Equal("[]", Json(root + "Initialize?identifier=lote1&isNewBatch=true"));

                // Task<string> operations: the work runs, but Mono's WCF answers the Task itself ({}), not its string
                Assert.Equal("{}", Get(root + "JustAcquireImage?identifier=lote1&factor=1&direction=TOPDOWN&firstStop=false&jumpStart=1&jumpEnd=1&quantityAcquire=0&breakByFileQuantity=0&coverEnable=false"));
                var files = Files(root, 2);
                Get(root + "JustReadBarcode?identifier=lote1&factor=1&direction=TOPDOWN&firstStop=false&jumpStart=1&jumpEnd=1&breakByFileQuantity=0&coverEnable=false");
                for (int i = 0; i < 300 && (string)files[0]["WithBarcode"] != "DOC-001"; i++) { Thread.Sleep(100); files = Files(root, 2); }
                Assert.Equal("DOC-001", (string)files[0]["WithBarcode"]);

                string id = (string)files[0]["Id"];
                using (var page = Image.FromStream(new MemoryStream(new WebClient().DownloadData(root + "ViewImage/" + id + "/1/0"))))
                    Assert.Equal(new Size(600, 800), page.Size);
                using (var page = Image.FromStream(new MemoryStream(new WebClient().DownloadData(root + "RotateImage/" + id + "/1/90/0"))))
                    Assert.Equal(new Size(800, 600), page.Size);

                Assert.Contains("success", Json(root + "RemoveFile?fileId=" + id));
                Assert.Equal((string)files[1]["Id"], (string)Files(root, 1)[0]["Id"]);
                Assert.Contains("success", Json(root + "Shutdown"));
                Assert.True(ui.Join(10000));
            }
            finally
            {
                host.Close();
            }
        }
    }
}
