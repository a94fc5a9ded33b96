using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using Fenbeto.Econtent.Ecm.Library.Index.Helpers;
using UploadService;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>023, the upload service, run by mono-service as its users run it, on a user profile the test makes, sending the
    /// documents that 010's EndDocumentHelper closes to stubs/UploadService (the eContent Upload web service).</summary>
    [Collection("USERPROFILE")]
    public class BelnoDorTests : IDisposable
    {
        private const int BufferSize = 16384;
        private readonly string _savedProfile = Environment.GetEnvironmentVariable("USERPROFILE");
        private readonly string _profile = ProgramRunner.NewFolder();
        private readonly string _received = ProgramRunner.NewFolder();
        private readonly string _address;

        public BelnoDorTests()
        {
            Environment.SetEnvironmentVariable("USERPROFILE", _profile);
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            _address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }

        public void Dispose() => Environment.SetEnvironmentVariable("USERPROFILE", _savedProfile);

        private string TransmissionFiles => Path.Combine(_profile, "Zeev Docs", "TransmissionFiles");

        private string History => Path.Combine(TransmissionFiles, "LOG", DateTime.Now.ToString("yyyyMMdd"), "fenbetoUploadLog.xml");

        private string[] ServerLog => File.Exists(Path.Combine(_received, "upload.log")) ? File.ReadAllLines(Path.Combine(_received, "upload.log")) : new string[0];

        /// <summary>Closes a document of one file of the given size (16 KB chunks, two threads, three error attempts); returns the transmission file.</summary>
        private string CloseDocument(int size)
        {
            var page = Path.Combine(ProgramRunner.NewFolder(), "page.bin");
            var bytes = new byte[size];
            new Random(size).NextBytes(bytes);
            File.WriteAllBytes(page, bytes);

            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
            try
            {
                new EndDocumentHelper("{0}/webscan/services/upload.asmx", null, BufferSize, 2, 3).EndDocument(new IndexFieldDataCollection(), new[] { page },
                    _address, "ana", 7, 3, "APP", "Aplicacao", null, "AutoStore", false, false, null);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            return Directory.GetFiles(TransmissionFiles, "*.xml").Single();
        }

        private static string Protocol(string file) => (string)XDocument.Load(file).Root.Element("document").Attribute("protocol");

        private Process StartService()
        {
            var info = new ProcessStartInfo("mono-service", "--no-daemon -l:" + Path.Combine(_received, "service.lock") + " -d:" + _received + " " +
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BelnoDor.exe")) { UseShellExecute = false };
            info.EnvironmentVariables["USERPROFILE"] = _profile;
            info.EnvironmentVariables["LANG"] = "pt_BR.UTF-8";
            return Process.Start(info);
        }

        /// <summary>Ends the service as mono-service is told to (SIGTERM: OnStop waits for the cycle in progress).</summary>
        private static void Stop(Process service)
        {
            Process.Start("kill", service.Id.ToString()).WaitForExit();
            var ended = service.WaitForExit(60000);
            if (!ended)
                service.Kill();
            Assert.True(ended);
        }

        private static bool WaitFor(Func<bool> condition, int seconds)
        {
            for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(100))
                if (condition())
                    return true;
            return false;
        }

        private int[] SavedChunks(string protocol) => ServerLog.Where(l => l.Contains(" SaveFile " + protocol + " "))
            .Select(l => int.Parse(l.Split(' ')[4].Split('/')[0])).ToArray();

        [Fact]
        public void Service_SendsAClosedDocumentInChunks_AndTheServerKeepsItWhole()
        {
            using (new UploadServer(_address, _received))
            {
                var file = CloseDocument(100000);
                var sent = File.ReadAllBytes(file);
                var protocol = Protocol(file);

                var service = StartService();
                try
                {
                    Assert.True(WaitFor(() => ServerLog.Any(l => l.Contains("Completed " + protocol)), 90));
                }
                finally
                {
                    Stop(service);
                }

                Assert.Contains(ServerLog, l => l.EndsWith("Completed " + protocol + " ok"));
                Assert.Equal(sent, File.ReadAllBytes(Path.Combine(_received, protocol, protocol + ".XML")));
                var chunks = (sent.Length + BufferSize - 1) / BufferSize;
                Assert.True(chunks > 1);
                Assert.Equal(Enumerable.Range(0, chunks), SavedChunks(protocol).OrderBy(i => i));
                // sent: the file and its control files leave the queue; the history says TRANSMITED
                Assert.Empty(Directory.GetFiles(TransmissionFiles));
                Assert.Contains("protocol='" + protocol + "'", File.ReadAllText(History));
                Assert.Contains(">TRANSMITED</state>", File.ReadAllText(History));
            }
        }

        [Fact]
        public void Service_KilledMidSend_ResumesFromTheChunksMarkedInSuccess()
        {
            using (new UploadServer(_address, _received))
            {
                var file = CloseDocument(450000);
                var sent = File.ReadAllBytes(file);
                var protocol = Protocol(file);
                var success = Path.ChangeExtension(file, ".success");

                var service = StartService();
                try
                {
                    Assert.True(WaitFor(() => File.Exists(success) && File.ReadAllText(success).Count(c => c == '1') >= 2, 90));
                }
                finally
                {
                    service.Kill();
                    service.WaitForExit();
                }
                // mono-service refuses to start while the lock file of the killed one is there
                File.Delete(Path.Combine(_received, "service.lock"));
                var marked = File.ReadAllText(success);
                Assert.Contains('0', marked);

                service = StartService();
                try
                {
                    Assert.True(WaitFor(() => ServerLog.Any(l => l.Contains("Completed " + protocol)), 90));
                }
                finally
                {
                    Stop(service);
                }

                Assert.Contains(ServerLog, l => l.EndsWith("Completed " + protocol + " ok"));
                Assert.Equal(sent, File.ReadAllBytes(Path.Combine(_received, protocol, protocol + ".XML")));
                // one transmission; the chunks marked sent before the kill were not sent again
                Assert.Single(ServerLog, l => l.Contains("StartTransmission " + protocol));
                var saved = SavedChunks(protocol);
                Assert.All(Enumerable.Range(0, marked.Length).Where(i => marked[i] == '1'), i => Assert.Single(saved, i));
            }
        }

        [Fact]
        public void Service_ResumingATransmissionTheServerNeverStarted_IsRefused_AndAbortedIntoTheLogAfterTheErrorAttempts()
        {
            using (new UploadServer(_address, _received))
            {
                var file = CloseDocument(100000);
                var protocol = Protocol(file);
                // the control file of an earlier run: the service resumes, the server knows no such transmission
                File.WriteAllText(Path.ChangeExtension(file, ".upl"), "[DOCUMENT]\nSTATUS=TRANSMITING\n");
                var aborted = Path.Combine(Path.GetDirectoryName(History), Path.GetFileName(file));

                var service = StartService();
                try
                {
                    Assert.True(WaitFor(() => File.Exists(History) && File.ReadAllText(History).Contains(">ABORTED</state>"), 90));
                }
                finally
                {
                    Stop(service);
                }

                Assert.Contains(ServerLog, l => l.Contains("SaveFile " + protocol) && l.EndsWith(" refused"));
                Assert.DoesNotContain(ServerLog, l => l.Contains("Completed " + protocol));
                Assert.False(File.Exists(file));
                Assert.True(File.Exists(aborted));
                var control = File.ReadAllText(Path.ChangeExtension(aborted, ".upl"));
                Assert.Contains("STATUS=ABORTED", control);
                Assert.Contains("ATTEMPT=3", control);
                Assert.Contains("pacote não foi enviado", control);
            }
        }
    }
}
