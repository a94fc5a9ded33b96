using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Fenbeto.Econtent.Ecm.Library.Capture;
using Fenbeto.EContent.Systray.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Enterprise.Tests
{
    [Collection("USERPROFILE")]
    public class CloudCaptureBatchTests
    {
        private const string Fields = "[{\"Name\":\"NUMERO\",\"Value\":\"1=2\",\"Display\":\"1=2\",\"MultiSelect\":false}]";

        [Fact]
        public void TheCapturePageRenamesRestoresLocksAndClosesABatchOverHttp()
        {
            using (var host = new CloudCaptureHost())
            {
                host.Page("p1.png", "DOC-001");
                host.Page("p2.png", null);
                host.Page("p3.png", "DOC-002");
                string zeevDocs = Path.Combine(host.Profile, "Zeev Docs"), day = DateTime.Today.ToString("yyyyMMdd");
                string temp = Path.Combine(zeevDocs, "TempCapture", day), log = Path.Combine(zeevDocs, "Log", "EndDocument", day, "lote2_1.txt");
                host.Get("ConstructXmlSetting?countIndex=0&xml=" + Uri.EscapeDataString(CloudCaptureTests.Settings));
                Assert.Contains("success", host.Json("ConfigScannerInfo?scanner=Folder%20Scanner")); // the scanner chosen: the pages' source in the transmission XML
                host.Get("Initialize?identifier=lote1&isNewBatch=true");
                host.Get("CreateXmlBackup?identifier=lote1&type=batch&server=srv&appId=3&appCode=NOTAS&appAlias=Notas&userId=2&userName=maria&documentLimits=10&fileKindLimit=pdf&filesLimit=5");
                host.Get("JustAcquireImage?identifier=lote1&quantityAcquire=0" + CloudCaptureTests.Scan);
                host.Files("lote1", 3, CloudCaptureHost.Scanned);

                // EditBatch: the folder, the files and the restore XML take the new name and limits
                Assert.Contains("success", host.Json("EditBatch?sourceIdentifier=lote1&newIdentifier=lote2&documentLimit=2&fileKindLimit=tif&fileLimit=3"));
                Assert.False(Directory.Exists(Path.Combine(temp, "lote1")));
                var info = XElement.Load(Path.Combine(temp, "lote2", "lote2.xml")).Element("info");
                Assert.Equal("lote2 lote1 2 tif 3", $"{info.Attribute("identification").Value} {info.Element("replacedIdentifier").Value} {info.Element("limits").Element("document").Value} " +
                    $"{info.Element("limits").Element("files").Attribute("kind").Value} {info.Element("limits").Element("files").Value}");
                host.Get("JustReadBarcode?identifier=lote2" + CloudCaptureTests.Scan);
                var files = host.Files("lote2", 3, f => (string)f[0]["WithBarcode"] == "DOC-001" && (string)f[2]["WithBarcode"] == "DOC-002");

                // LockIdentifier: the closing's data in the lock file RestructureHelper reads (values with '=' kept whole)
                const string rules = "<rules><rule order=\"1\"/></rules>";
                Assert.Contains("success", host.Json("LockIdentifier?identifierList=lote2&appId=3&appCode=NOTAS&appAlias=Notas&userLogon=maria&userId=2&userAssumeId=0&documentTypeId=4" +
                    "&pendencyId=0&queueId=0&situationId=0&fields=" + Uri.EscapeDataString(Fields) + "&xmlRules=" + Uri.EscapeDataString(rules) + "&docPerFile=0&actionCover=3&source=Capture" +
                    "&exist=false&mode=0&serverAddress=http://127.0.0.1:1&serverUpload=http://127.0.0.1:8086/webscan/services/upload.asmx&bytesPerPacket=360000&uploadThreads=1&serverUploadBackup=&isBatch=true"));
                string lockFile = Path.Combine(temp, "lote2", "lock.oqtecm");
                var locked = JsonConvert.DeserializeObject<LockEntity>(File.ReadAllText(lockFile));
                Assert.Equal("lote2 True NOTAS 2 4 3 " + rules + " " + Fields, $"{locked.Identifier} {locked.IsBatch} {locked.AppCode} {locked.UserId} {locked.DocumentTypeId} {locked.ActionCover} {locked.Rules} {locked.Field}");

                // EndDocumentBach, one document per call: each break closes into a transmission XML with its index id, the rule's, the barcode's and the user's fields
                string end = "EndDocumentBach?identifiers=lote2&documentList=" + Uri.EscapeDataString("[{\"id\":1,\"i\":\"42\",\"b\":\"DOC-001\"},{\"id\":2,\"i\":\"43\",\"b\":\"DOC-002\"}]") +
                    "&userLogon=maria&userId=2&appId=3&appCode=NOTAS&appAlias=Notas&source=Capture&exist=false&mode=0&docPerFile=0&fields=" + Uri.EscapeDataString(Fields) +
                    "&serverUpload=http://127.0.0.1:8086/webscan/services/upload.asmx&bytesPerPacket=360000&uploadThreads=1&errorAttempt=3&serverUploadBackup=&batchesPriority=" +
                    "&serverAddress=http://127.0.0.1:1&batchToRemove=&actionCover=3&limitDocByLoop=1&fileLog=1";
                Assert.Equal(1, (int)JObject.Parse(host.Json(end))["remaining"]);
                Assert.False(File.Exists((string)files[0]["Full_Path"]) || File.Exists((string)files[1]["Full_Path"]));
                var pending = JsonConvert.DeserializeObject<EndProcessLogEntity>(File.ReadAllText(log));
                Assert.Equal("DOC-002 " + files[2]["Full_Path"], $"{pending.Content.Single().BreakByBarcode} {pending.Content.Single().FullPath}");
                Assert.True(File.Exists(lockFile));

                var answer = JObject.Parse(host.Json(end));
                Assert.Equal(0, (int)answer["remaining"]);
                Assert.False(File.Exists(log) || Directory.Exists(Path.Combine(temp, "lote2")));
                var documents = Directory.GetFiles(Path.Combine(zeevDocs, "TransmissionFiles"), "CWD_NOTAS_LOTE2*.xml").Select(f => XDocument.Load(f).Descendants("document").Single())
                    .OrderBy(d => d.Attribute("indid").Value).ToList();
                Func<XElement, string, string> field = (d, name) => d.Descendants("field").Single(f => f.Attribute("name").Value == name).Attribute("value").Value;
                Assert.Equal("42 2 DOC-001 contract 1=2 | 43 1 DOC-002 contract 1=2", string.Join(" | ", documents.Select(d =>
                    $"{d.Attribute("indid").Value} {d.Descendants("attach").Count()} {field(d, "IND_BARCODE")} {field(d, "kind")} {field(d, "NUMERO")}")));

                // ReallocateBatchCoverFiles: a batch cover (QR code) opens batch LOTE9; its restore XML takes the cover's limits (Task: polled)
                foreach (var page in Directory.GetFiles(host.Scanner)) File.Delete(page);
                using (var bmp = new Bitmap(600, 800, PixelFormat.Format24bppRgb))
                using (var g = Graphics.FromImage(bmp))
                using (var qr = new GenerateBarcode().QRCode("<c u=\"LOTCOVER\"><ac>LOTE9</ac><index>77</index><batch id=\"5\" ct=\"2\" qd=\"4\" qf=\"6\" r=\"0\"/></c>", 150, 150, Fenbeto.Econtent.Ecm.Library.Capture.ErrorCorrectionLevel.M))
                {
                    g.Clear(Color.White);
                    g.DrawImage(qr, 430, 5, qr.Width, qr.Height);
                    bmp.Save(Path.Combine(host.Scanner, "c1.png"), ImageFormat.Png);
                }
                host.Page("c2.png", null);
                string cover = CloudCaptureTests.Scan.Replace("coverEnable=false", "coverEnable=true");
                host.Get("JustAcquireImage?identifier=lote3&quantityAcquire=0" + cover);
                host.Files("LOTE9", 1, CloudCaptureHost.Scanned); // the cover, read while scanning, opens LOTE9; the next pages follow it when the barcodes are read
                host.Files("lote3", 1, CloudCaptureHost.Scanned);
                host.Get("JustReadBarcode?identifier=lote3" + cover);
                host.Files("LOTE9", 2);
                Assert.Equal("{}", host.Get("ReallocateBatchCoverFiles?server=srv&appId=3&appCode=NOTAS&appAlias=Notas&userId=2&userName=maria"));
                string coverXml = Path.Combine(temp, "LOTE9", "LOTE9.xml");
                for (var wait = DateTime.Now.AddMinutes(1); ; Thread.Sleep(200))
                {
                    try { info = XElement.Load(coverXml).Element("info"); break; }
                    catch (Exception e) when ((e is IOException || e is System.Xml.XmlException) && DateTime.Now < wait) { } // not yet written
                }
                Assert.Equal("LOTE9 4 6 NOTAS maria", $"{info.Attribute("identification").Value} {info.Element("limits").Element("document").Value} {info.Element("limits").Element("files").Value} " +
                    $"{info.Element("application").Attribute("code").Value} {info.Element("user").Value}");

                // RestoreByIdentifiers: the batch is read back from its folder (new entries, the same pages), without its XML
                var scanned = host.Files("LOTE9", 2);
                var restored = JArray.Parse(host.Json("RestoreByIdentifiers?identifiers=LOTE9&breakByFileQuantity=0"));
                Assert.Equal("LOTE9 4 maria", $"{restored.Single()["Info"]["Identification"]} {restored.Single()["Info"]["DocumentLimits"]} {restored.Single()["Info"]["UserName"]}");
                files = host.Files("LOTE9", 2);
                Assert.Equal(scanned.Select(f => (string)f["Full_Path"]).OrderBy(f => f), files.Select(f => (string)f["Full_Path"]).OrderBy(f => f));
                Assert.Empty(files.Select(f => (string)f["Id"]).Intersect(scanned.Select(f => (string)f["Id"])));
            }
        }
    }
}
