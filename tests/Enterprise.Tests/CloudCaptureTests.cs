using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using EContentServices;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Enterprise.Tests
{
    [Collection("USERPROFILE")]
    public class CloudCaptureTests
    {
        internal const string Settings = "<settings><saveFile extension=\"jpg\" bitsPixel=\"24\" format=\"8\" dither=\"0\" palette=\"0\"><additionalSetting/></saveFile>" +
            "<import applyFilter=\"1\" multi=\"1\"/><filters/><barcodeSetting><barcodes><barcode name=\"code128\"/></barcodes><frames choosenFrames=\"ALL\"/>" +
            "<rules><rule order=\"1\" searchType=\"StartWith\" argument=\"DOC\" exception=\"False\"><fields><field name=\"kind\" value=\"contract\" description=\"Kind\"/></fields></rule></rules></barcodeSetting></settings>";

        internal const string Scan = "&factor=1&direction=TOPDOWN&firstStop=false&jumpStart=1&jumpEnd=1&breakByFileQuantity=0&coverEnable=false";

        [Fact]
        public void TheCapturePageScansReadsBarcodesViewsRotatesAndRemovesPagesOverHttp()
        {
            using (var host = new CloudCaptureHost())
            {
                host.Page("p1.png", "DOC-001");
                host.Page("p2.png", null);
                Assert.Equal("Folder Scanner", host.Json("GetDriverScanners"));
                Assert.Contains("success", host.Json("ConstructXmlSetting?countIndex=0&xml=" + System.Uri.EscapeDataString(Settings)));
                Assert.Equal("[]", host.Json("Initialize?identifier=lote1&isNewBatch=true"));

                // Task<string> operations: the work runs, but Mono's WCF answers the Task itself ({}), not its string
                Assert.Equal("{}", host.Get("JustAcquireImage?identifier=lote1&quantityAcquire=0" + Scan));
                var files = host.Files("lote1", 2, CloudCaptureHost.Scanned);
                host.Get("JustReadBarcode?identifier=lote1" + Scan);
                files = host.Files("lote1", 2, f => (string)f[0]["WithBarcode"] == "DOC-001");

                string id = (string)files[0]["Id"];
                using (var page = Image.FromStream(new MemoryStream(host.Data("ViewImage/" + id + "/1/0"))))
                    Assert.Equal(new Size(600, 800), page.Size);
                using (var page = Image.FromStream(new MemoryStream(host.Data("RotateImage/" + id + "/1/90/0"))))
                    Assert.Equal(new Size(800, 600), page.Size);

                Assert.Contains("success", host.Json("RemoveFile?fileId=" + id));
                Assert.Equal((string)files[1]["Id"], (string)host.Files("lote1", 1)[0]["Id"]);
                Assert.Contains("success", host.Json("Shutdown"));
                Assert.True(host.Tray.WaitForExit(30000));
            }
        }

        [Fact]
        public void GetScannerInfoAnswersTheScannersCapabilitiesOverHttp()
        {
            using (var host = new CloudCaptureHost())
            {
                var capabilities = JArray.Parse(host.Json("GetScannerInfo?onlySupported=true&scanner=Folder%20Scanner"));
                Assert.Equal(5, capabilities.Count);
                Assert.Equal("200", (string)capabilities.Single(c => (string)c["Capability"] == "ICAP_XRESOLUTION")["CurrentValue"]);
            }
        }

        private static EContentServer server;

        // The stand-in server in a domain of its own, as the other tests run it (Mono's WCF host left later tests of this domain a completed TransactionScope)
        private static void Serve() => server = new EContentServer("http://127.0.0.1:8085/", ConfigurationManager.AppSettings);

        private static void Stop() => server.Dispose();

        [Fact]
        public void DownloadToEditSavesTheServersFileForTheUserOverHttp()
        {
            var held = ProgramRunner.NewFolder();
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(held, "CONTRATOS")).FullName, "5"), "contrato 5");
            var domain = HelperTests.RunWithAppSettings(Serve, "EditFiles", held);
            try
            {
                using (var host = new CloudCaptureHost())
                {
                    var path = (string)JObject.Parse(host.Json("DownloadToEdit?urlServer=127.0.0.1:8085&indexId=7&fileId=5&applicationId=2&applicationCode=CONTRATOS&isVersion=false&userToken=t&action=edit"))["path"];
                    Assert.StartsWith(host.Profile, path);
                    Assert.Equal("contrato 5", File.ReadAllText(path));
                }
            }
            finally
            {
                domain.DoCallBack(Stop);
            }
        }
    }
}
