using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Enterprise.Tests
{
    [Collection("USERPROFILE")]
    public class CloudCaptureEditTests
    {
        private static Size Picture(byte[] data)
        {
            using (var image = Image.FromStream(new MemoryStream(data))) return image.Size;
        }

        [Fact]
        public void TheCapturePageInsertsAPageCropsAndReappliesFiltersOverHttp()
        {
            using (var host = new CloudCaptureHost())
            {
                host.Page("p1.png", null);
                host.Page("p2.png", null);
                host.Json("ConstructXmlSetting?countIndex=0&xml=" + Uri.EscapeDataString(CloudCaptureTests.Settings));
                host.Json("Initialize?identifier=lote1&isNewBatch=true");
                host.Get("JustAcquireImage?identifier=lote1&quantityAcquire=0" + CloudCaptureTests.Scan);
                var files = host.Files("lote1", 2, CloudCaptureHost.Scanned);
                string p1 = (string)files[0]["Id"], p2 = (string)files[1]["Id"];

                // AddPage: a página 400x300 que o scanner dá agora entra antes da segunda
                foreach (var page in Directory.GetFiles(host.Scanner)) File.Delete(page);
                using (var bmp = new Bitmap(400, 300)) bmp.Save(Path.Combine(host.Scanner, "p3.png"), ImageFormat.Png);
                Assert.Equal("{}", host.Get("AddPage?identifier=lote1&beforeFileId=" + p2 + CloudCaptureTests.Scan));
                files = host.Files("lote1", 3, f => (int)f[1]["Width"] == 400);
                Assert.Equal(new[] { p1, p2 }, new[] { (string)files[0]["Id"], (string)files[2]["Id"] });

                // Recorte na escala da tela (300 de largura para 600 reais), inserido depois da página de origem
                Assert.Equal(new Size(100, 200), Picture(host.Data("ViewCroppedImage/" + p1 + "/10/20/100/50/300/1/0")));
                var added = JArray.Parse(host.Json("AddNewCroppedImage?identifier=lote1&fileId=" + p1));
                files = host.Files("lote1", 4);
                Assert.Equal((string)added[0]["ID"], (string)files[1]["Id"]);
                Assert.Equal(new Size(100, 200), new Size((int)files[1]["Width"], (int)files[1]["Height"]));

                // Recorte que substitui a página (o arquivo antigo sai do disco)
                Assert.Equal(new Size(300, 400), Picture(host.Data("ViewCroppedImage/" + p2 + "/0/0/400/300/600/1/0")));
                var old = (string)files[3]["Full_Path"];
                var replaced = JObject.Parse(host.Json("ReplaceCroppedImage?fileId=" + p2));
                files = host.Files("lote1", 4);
                Assert.Equal((string)replaced["ID"], (string)files[3]["Id"]);
                Assert.Equal(300, (int)files[3]["Width"]);
                Assert.False(File.Exists(old));

                // Filtros novos (rotação de 90°) aplicados de novo à primeira página
                Assert.Contains("success", host.Json("ReloadFilters?filtersJSON=" + Uri.EscapeDataString("[{\"id\":1,\"type\":\"ROTATION\",\"enabled\":\"1\"}]") +
                    "&filtersSettingsJSON=" + Uri.EscapeDataString("[{\"filterId\":1,\"name\":\"angle\",\"value\":\"90\"}]")));
                Assert.Equal(new Size(800, 600), Picture(host.Data("ApplyFilters/" + p1 + "/0")));
                Assert.Equal(800, (int)host.Files("lote1", 4)[0]["Width"]);

                Assert.Equal("{}", host.Get("StopCapture"));
            }
        }

        [Fact]
        public void AddPageKeepsTheDocumentSplitOverHttp()
        {
            using (var host = new CloudCaptureHost())
            {
                host.Page("p1.png", "DOC-001");
                host.Page("p2.png", null);
                host.Page("p3.png", "DOC-002");
                host.Json("ConstructXmlSetting?countIndex=0&xml=" + Uri.EscapeDataString(CloudCaptureTests.Settings));
                host.Get("JustAcquireImage?identifier=lote1&quantityAcquire=0" + CloudCaptureTests.Scan);
                var ids = host.Files("lote1", 3, f => CloudCaptureHost.Scanned(f) && (string)f[0]["WithBarcode"] == "DOC-001" && (string)f[2]["WithBarcode"] == "DOC-002").Select(f => (string)f["Id"]).ToList();

                // a página nova entra antes da segunda, no primeiro documento; a terceira segue abrindo o segundo
                foreach (var page in Directory.GetFiles(host.Scanner)) File.Delete(page);
                host.Page("p4.png", null);
                host.Get("AddPage?identifier=lote1&beforeFileId=" + ids[1] + CloudCaptureTests.Scan);
                var files = host.Files("lote1", 4, f => !ids.Contains((string)f[1]["Id"]) && (string)f[3]["WithBarcode"] == "DOC-002");
                Assert.Equal(new[] { "DOC-001", "", "", "DOC-002" }, files.Select(f => (string)f["WithBarcode"]));
                Assert.Equal(new[] { ids[0], ids[1], ids[2] }, new[] { (string)files[0]["Id"], (string)files[2]["Id"], (string)files[3]["Id"] });
            }
        }

        [Fact]
        public void ApplyFiltersWithNoFilterKeepsThePageOverHttp()
        {
            using (var host = new CloudCaptureHost())
            {
                host.Page("p1.png", null);
                host.Json("ConstructXmlSetting?countIndex=0&xml=" + Uri.EscapeDataString(CloudCaptureTests.Settings));
                host.Get("JustAcquireImage?identifier=lote1&quantityAcquire=0" + CloudCaptureTests.Scan);
                var id = (string)host.Files("lote1", 1, CloudCaptureHost.Scanned)[0]["Id"];
                Assert.Equal(new Size(600, 800), Picture(host.Data("ApplyFilters/" + id + "/0")));
                Assert.True(File.Exists((string)JArray.Parse(host.Json("LoadBatchFiles?identifier=lote1"))[0]["Full_Path"]));
            }
        }
    }
}
