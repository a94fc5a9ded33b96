using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Enterprise.Tests
{
    [Collection("USERPROFILE")]
    public class CloudCaptureUploadTests
    {
        private static string Q(string value) => Uri.EscapeDataString(value);

        [Fact]
        public void TheUploadPageListsDeletesAndRetransmitsTheClosedDocumentsOfTheQueueOverHttp()
        {
            using (var host = new CloudCaptureHost())
            {
                var computer = XElement.Parse(host.Json("GetSystemInfo"));
                Assert.Equal(Dns.GetHostName(), (string)computer.Element("hostname"));
                Assert.Equal(Environment.UserName, (string)computer.Element("username"));

                // dois documentos encerrados pela página (um por arquivo) vão para a fila de transmissão
                host.Page("p1.png", null);
                host.Page("p2.png", null);
                Assert.Equal("success", host.Json("ConfigScannerInfo?scanner=" + Q("Folder Scanner")));
                host.Get("ConstructXmlSetting?countIndex=0&xml=" + Q(CloudCaptureTests.Settings));
                host.Get("Initialize?identifier=lote1&isNewBatch=true");
                host.Get("JustAcquireImage?identifier=lote1&quantityAcquire=0" + CloudCaptureTests.Scan);
                host.Files("lote1", 2, CloudCaptureHost.Scanned);
                var protocols = JArray.Parse(host.Json("EndDocument?documentId=lote1&partilEnd=false&userLogon=ana&userId=7&appId=3&appCode=APP&appAlias=Contratos" +
                    "&indId=900&source=Desktop&exist=false&mode=FullTime&docPerFile=1&appPool=false&serverUpload=" + Q("http://127.0.0.1/upload.asmx") +
                    "&bytesPerPacket=5000&uploadThreads=1&errorAttempt=3")).Select(p => (string)p).ToArray();
                Assert.Equal(2, protocols.Length);

                var zeevDocs = Path.Combine(host.Profile, "Zeev Docs");
                var transmission = Path.Combine(zeevDocs, "TransmissionFiles");
                var queue = JArray.Parse(host.Json("GetUploadQueue")).OrderBy(d => Array.IndexOf(protocols, (string)d["protocol"])).ToList();
                Assert.Equal(protocols, queue.Select(d => (string)d["protocol"]));
                Assert.All(queue, d => Assert.Equal("APP", (string)d["appCode"]));
                Assert.All(queue, d => Assert.Equal(900L, (long)d["indId"]));
                Assert.All(queue, d => Assert.Equal("http://127.0.0.1/upload.asmx", (string)d["url"]));
                Assert.All(queue, d => Assert.Equal(transmission, Path.GetDirectoryName((string)d["path"])));
                string first = (string)queue[0]["path"], second = (string)queue[1]["path"];

                // a fila: o primeiro é excluído e fica no histórico do dia como DELETED
                Assert.Contains("success", host.Json("DeleteUploadFilePool?filePath=" + Q(first) + "&protocol=" + protocols[0] + "&appId=3&appCode=APP&appAlias=Contratos" +
                    "&source=Desktop&identifier=lote1&indId=900&closeUserId=7&closeUserName=ana&closeDate=" + Q((string)queue[0]["date"]) +
                    "&urlServer=" + Q("http://127.0.0.1/upload.asmx") + "&station=st1&fileSize=" + queue[0]["fileLength"] + "&fileName=" + Q((string)queue[0]["fileName"]) +
                    "&deleteUserId=8&deleteUserLogin=bob"));
                Assert.False(File.Exists(first));
                var day = JArray.Parse(host.Json("GetUploadHistoryDate")).Single();
                Assert.Equal(DateTime.Today.ToString("yyyyMMdd"), (string)day["date"]);
                var deleted = JArray.Parse(host.Json("GetUploadHistory?path=" + Q((string)day["path"]))).Single();
                Assert.Equal(protocols[0], (string)deleted["protocol"]);
                Assert.Equal("DELETED", (string)deleted["state"]);
                Assert.Equal((long)queue[0]["fileLength"], (long)deleted["fileSize"]);

                // o segundo, fechado noutra pasta de uploadPaths.xml, volta à fila
                var other = Path.Combine(zeevDocs, "outra");
                Directory.CreateDirectory(other);
                File.Move(second, Path.Combine(other, Path.GetFileName(second)));
                new XDocument(new XElement("eContent", new XElement("paths", new XElement("path", new XAttribute("folder", other))))).Save(Path.Combine(zeevDocs, "uploadPaths.xml"));
                Assert.Equal(transmission, (string)JObject.Parse(host.Json("VerifyUploadQueue"))["path"]);
                Assert.True(File.Exists(second));
                Assert.Empty(Directory.GetFiles(other));

                // abortado pelo Boomerang (vai para a pasta do dia com o registro ABORTED), é retransmitido
                var aborted = Path.Combine((string)day["path"], Path.GetFileName(second));
                File.Move(second, aborted);
                File.AppendAllText(Path.Combine((string)day["path"], "fenbetoUploadLog.xml"), "<document appCode='APP' identifier='lote1' indid='900' protocol='" + protocols[1] +
                    "'><file name='" + Path.GetFileName(second) + "' size='10'/><state date='01/02/2026 10:00:00'>ABORTED</state></document>\n");
                Assert.Equal("1", (string)JArray.Parse(host.Json("GetUploadHistory?path=" + Q((string)day["path"]))).Last()["file"]);
                Assert.Contains("success", host.Json("RetransmitUpload?protocol=" + protocols[1] + "&filePath=" + Q(aborted) + "&historyPath=" + Q((string)day["path"])));
                Assert.True(File.Exists(second));
                Assert.False(File.Exists(aborted));
                Assert.Equal(protocols[1], (string)JArray.Parse(host.Json("GetUploadQueue")).Single()["protocol"]);

                // excluído pela tela de histórico: sai da fila e o registro passa a DELETED
                Assert.Contains("success", host.Json("DeleteUploadFile?filePath=" + Q(second) + "&protocol=" + protocols[1]));
                Assert.False(File.Exists(second));
                Assert.Equal("[]", host.Json("GetUploadQueue"));
                var states = JArray.Parse(host.Json("GetUploadHistory?path=" + Q((string)day["path"]))).Where(h => (string)h["protocol"] == protocols[1]).Select(h => (string)h["state"]);
                Assert.Equal(new[] { "ABORTED", "RETRANSMITED", "DELETED" }, states);
            }
        }
    }
}
