using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using SolraFen;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>ConnectUsers on a user profile the test makes (USERPROFILE points at it).</summary>
    [Collection("USERPROFILE")]
    public class SolraFenTests : IDisposable
    {
        private readonly string _profile, _savedProfile, _savedProxy;
        private readonly ConnectUsers _users = new ConnectUsers();

        public SolraFenTests()
        {
            _savedProfile = Environment.GetEnvironmentVariable("USERPROFILE");
            _savedProxy = Environment.GetEnvironmentVariable("http_proxy");
            _profile = ProgramRunner.NewFolder();
            Environment.SetEnvironmentVariable("USERPROFILE", _profile);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("USERPROFILE", _savedProfile);
            Environment.SetEnvironmentVariable("http_proxy", _savedProxy);
        }

        private string ZeevDocs => Path.Combine(_profile, "Zeev Docs");
        private string Transmission => Path.Combine(ZeevDocs, "TransmissionFiles");

        private static string Folder(params string[] parts)
        {
            var path = Path.Combine(parts);
            Directory.CreateDirectory(path);
            return path;
        }

        [Fact]
        public void GetDirectoryUser_IsZeevDocsInTheProfile_AndMovesQueuedXmlsFromTheOldTransmissionPath()
        {
            var old = Folder(_profile, "old");
            File.WriteAllText(Path.Combine(old, "CWD_APP_1.XML"), "<document/>");
            Folder(Transmission);
            var config = Path.Combine(ZeevDocs, "IntegrationConfiguration.xml");
            new XDocument(new XElement("configuration", new XElement("transmissionPath", old))).Save(config);

            Assert.Equal(ZeevDocs, _users.GetDirectoryUser(false));
            Assert.Equal(ZeevDocs, _users.GetPathCurrentUser);
            Assert.Equal(Transmission, _users.GetDirectoryUser(true));

            Assert.True(File.Exists(Path.Combine(Transmission, "CWD_APP_1.XML")));
            Assert.Empty(Directory.GetFiles(old));
            Assert.Equal(Transmission, XDocument.Load(config).Descendants("transmissionPath").Single().Value);
        }

        [Fact]
        public void CheckUploadFile_MovesOnlyXmlsOfTheCustomPathsIntoTransmissionFiles()
        {
            var custom = Folder(_profile, "custom");
            File.WriteAllText(Path.Combine(custom, "CWD_APP_2.xml"), "<document/>");
            File.WriteAllText(Path.Combine(custom, "notes.txt"), "x");
            Folder(Transmission);
            new XDocument(new XElement("eContent", new XElement("paths",
                new XElement("path", new XAttribute("folder", custom)),
                new XElement("path", new XAttribute("folder", ""))))).Save(Path.Combine(ZeevDocs, "uploadPaths.xml"));

            Assert.Equal(Transmission, _users.CheckUploadFile(""));

            Assert.True(File.Exists(Path.Combine(Transmission, "CWD_APP_2.xml")));
            Assert.Equal(new[] { Path.Combine(custom, "notes.txt") }, Directory.GetFiles(custom));
        }

        [Fact]
        public void CreateXMLProxy_WritesTheSystemProxyOnce_AndTheGettersReadIt()
        {
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:3128");
            _users.CreateXMLProxy();
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:8080");
            _users.CreateXMLProxy();

            Assert.Equal("127.0.0.1", _users.GetProxyHost(ZeevDocs));
            Assert.Equal("3128", _users.GetProxyPort(ZeevDocs));
            Assert.Equal("0", _users.GetByPassOnLocal(ZeevDocs));
            Assert.NotNull(XDocument.Load(_users.ProxyPath(ZeevDocs)).Root.Element("paths"));
        }

        [Fact]
        public void GetNewFileName_NamesTheDocumentInTransmissionFiles_AndNumbersRepeats()
        {
            var first = _users.getNewFileName("7", "APP");
            Assert.Equal(Path.Combine(Transmission, "CWD_APP_7.XML"), Path.GetFullPath(first));
            File.WriteAllText(first, "<document/>");

            Assert.Equal(Path.Combine(Transmission, "CWD_APP_7(1).XML"), Path.GetFullPath(_users.getNewFileName("7", "APP")));
        }

        [Fact]
        public void GetUploadPoolCollection_ListsQueuedDocuments_WithErrorsAndProgressFromTheirUplControlFile()
        {
            Folder(Transmission);
            var queued = Path.Combine(Transmission, "CWD_APP_1.XML");
            File.WriteAllText(queued, "<document id='11' source='Desktop' appcode='APP' appalias='Contratos' appid='3' indid='900' protocol='P1'>" +
                "<closure date='01/02/2026 10:00:00' userid='5' username='ana'><computer><hostname>st1</hostname></computer>" +
                "<upload><server>http://127.0.0.1/webscan</server></upload></closure><attachments/></document>");
            File.WriteAllText(Path.ChangeExtension(queued, ".upl"), "[DOCUMENT]\r\nSTATUS=ERROR\r\nERROR=timeout. \r\nLASTBUFFER=2048\r\n[SERVER]\r\nERROR=refused\r\n");
            File.Copy(queued, Path.Combine(Transmission, "CWD_APP_2.XML"));

            var pool = JArray.Parse(_users.GetUploadPoolCollection(Transmission)).OrderBy(d => (string)d["fileName"]).ToList();

            Assert.Equal(2, pool.Count);
            Assert.Equal("P1", (string)pool[0]["protocol"]);
            Assert.Equal(900L, (long)pool[0]["indId"]);
            Assert.Equal("5 ana", $"{pool[0]["userId"]} {pool[0]["user"]}");
            Assert.Equal("st1", (string)pool[0]["station"]);
            Assert.Equal("http://127.0.0.1/webscan", (string)pool[0]["url"]);
            Assert.Equal("timeout.refused", (string)pool[0]["error"]);
            Assert.Equal(2048L, (long)pool[0]["length"]);
            Assert.Equal("", (string)pool[1]["error"]);
            Assert.Equal(0L, (long)pool[1]["length"]);
        }

        [Fact]
        public void DeleteUploadFile_RemovesTheDocumentAndItsControlFiles_AndTheHistoryShowsItDeleted()
        {
            Folder(Transmission);
            var queued = Path.Combine(Transmission, "CWD_APP_3.XML");
            foreach (var file in new[] { queued, Path.ChangeExtension(queued, ".upl"), Path.ChangeExtension(queued, ".success") })
            {
                File.WriteAllText(file, "x");
            }

            _users.DeleteUploadFile(queued, "P3", Transmission, "3", "APP", "Contratos", "Desktop", "11", "900", "5", "ana",
                "01/02/2026 10:00:00", "http://127.0.0.1/webscan", "st1", "1234", "CWD_APP_3.XML", "6", "bob", false);

            Assert.Equal(new[] { Path.Combine(Transmission, "LOG") }, Directory.GetFileSystemEntries(Transmission));
            var day = JArray.Parse(_users.GetUploadHistoryDate(Path.Combine(Transmission, "LOG"))).Single();
            Assert.Equal(DateTime.Today.ToString("yyyyMMdd"), (string)day["date"]);

            var history = JArray.Parse(_users.GetUploadHistoryCollection(Path.Combine((string)day["path"], "fenbetoUploadLog.xml"))).Single();
            Assert.Equal("P3", (string)history["protocol"]);
            Assert.Equal("DELETED", (string)history["state"]);
            Assert.Equal(1234L, (long)history["fileSize"]);
            Assert.Equal("http://127.0.0.1/webscan", (string)history["url"]);
        }

        [Fact]
        public void DeleteUploadFileByLog_OnlyMarksAnExistingHistoryRecord()
        {
            var log = Folder(Transmission, "LOG", DateTime.Today.ToString("yyyyMMdd"));
            var historyFile = Path.Combine(log, "fenbetoUploadLog.xml");

            _users.DeleteUploadFileByLog(Path.Combine(log, "CWD_APP_4.XML"), "P4", Transmission);
            Assert.False(File.Exists(historyFile));

            File.WriteAllText(historyFile, "<document protocol='P4'><file name='CWD_APP_4.XML' size='10'/><state date='01/02/2026 10:00:00'>ABORTED</state></document>\n");
            _users.DeleteUploadFileByLog(Path.Combine(log, "CWD_APP_4.XML"), "P4", Transmission);

            var states = JArray.Parse(_users.GetUploadHistoryCollection(historyFile)).Select(h => (string)h["state"]).ToArray();
            Assert.Equal(new[] { "ABORTED", "DELETED" }, states);
        }

        [Fact]
        public void RetransmitUpload_PutsAnAbortedDocumentBackInTheQueue_AndLogsIt()
        {
            Folder(Transmission);
            var log = Folder(Transmission, "LOG", "20260201");
            var aborted = Path.Combine(log, "CWD_APP_5.XML");
            File.WriteAllText(aborted, "<document/>");
            File.WriteAllText(Path.ChangeExtension(aborted, ".upl"), "[DOCUMENT]\r\nSTATUS=ABORTED\r\n");
            File.WriteAllText(Path.Combine(log, "fenbetoUploadLog.xml"), "<document protocol='P5'><file name='CWD_APP_5.XML' size='11'/><state>ABORTED</state></document>\n");

            _users.RetransmitUpload("P5", aborted, log, Transmission);

            Assert.Equal("<document/>", File.ReadAllText(Path.Combine(Transmission, "CWD_APP_5.XML")));
            Assert.Equal(new[] { Path.Combine(log, "fenbetoUploadLog.xml") }, Directory.GetFiles(log));
            var last = JArray.Parse(_users.GetUploadHistoryCollection(Path.Combine(log, "fenbetoUploadLog.xml"))).Last();
            Assert.Equal("RETRANSMITED", (string)last["state"]);
            Assert.Equal("", (string)last["file"]);
        }
    }
}
