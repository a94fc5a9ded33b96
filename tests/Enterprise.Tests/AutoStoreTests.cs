using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using System.Xml.Linq;
using EContentServices;
using Fenbeto.Security.Criptography;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>006, the AutoStore hook, run as the scan device runs it (mono Fenbeto.Econtent.AutoStore.exe ...) for a user
    /// profile the test makes (USERPROFILE), against stubs/EContentServices (SilentLogin and DesktopIntegration) on 127.0.0.1.
    /// The program's event log messages are read from Mono's local event log (MONO_EVENTLOG_TYPE).</summary>
    [Collection("USERPROFILE")]
    public class AutoStoreTests : IDisposable
    {
        private readonly string _profile, _scan, _events, _address;
        private readonly string[] _saved;
        private static readonly string[] Variables = { "USERPROFILE", "LANG", "MONO_EVENTLOG_TYPE" };
        private readonly AppDomain _server;

        public AutoStoreTests()
        {
            _saved = Variables.Select(Environment.GetEnvironmentVariable).ToArray();
            _profile = ProgramRunner.NewFolder();
            _scan = ProgramRunner.NewFolder();
            _events = ProgramRunner.NewFolder();
            Environment.SetEnvironmentVariable("USERPROFILE", _profile);
            Environment.SetEnvironmentVariable("LANG", "pt_BR.UTF-8");
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + _events);

            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            _address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // The stand-in server in a domain configured as its App.config (014's UserLoggedEntity reads CriptografyKey from there);
            // the domain is not unloaded: Mono crashes unloading a domain that hosted WCF.
            var config = Path.Combine(_events, "server.config");
            File.WriteAllText(config, "<configuration><appSettings><add key=\"users\" value=\"maria:maria123\" /><add key=\"IntegrationCriptografyKey\" " +
                "value=\"integration-key\" /><add key=\"CriptografyKey\" value=\"server-key\" /></appSettings></configuration>");
            _server = AppDomain.CreateDomain(Path.GetRandomFileName(), null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            _server.SetData("address", _address + "/");
            _server.DoCallBack(StartServer);
        }

        private static EContentServer _running;

        private static void StartServer() => _running = new EContentServer((string)AppDomain.CurrentDomain.GetData("address"), ConfigurationManager.AppSettings);

        private static void StopServer() => _running.Dispose();

        /// <summary>What the server kept of each pre-index: "protocol application user field,field".</summary>
        private static void ReadPreIndexes() => AppDomain.CurrentDomain.SetData("preIndexes", _running.SilentLogin.PreIndexes.Select(p => $"{p.Key} " +
            $"{p.Value.Attribute("application").Value} {p.Value.Attribute("user").Value} {string.Join(",", p.Value.Descendants("field").Select(f => f.Attribute("name").Value))}").ToArray());

        private string[] PreIndexes()
        {
            _server.DoCallBack(ReadPreIndexes);
            return (string[])_server.GetData("preIndexes");
        }

        public void Dispose()
        {
            _server.DoCallBack(StopServer);
            for (int i = 0; i < Variables.Length; i++)
                Environment.SetEnvironmentVariable(Variables[i], _saved[i]);
        }

        private string ZeevDocs => Path.Combine(_profile, "Zeev Docs");

        /// <summary>maria's token, as the desktop integration got it when she logged in.</summary>
        private string Login()
        {
            var key = new TripleDESText("integration-key");
            var service = ChannelFactory<IDesktopIntegration>.CreateChannel(new BasicHttpBinding(), new EndpointAddress(_address + "/Services/DesktopIntegration.svc"));
            return XElement.Parse(service.Authenticate(key.Encrypt("maria"), key.Encrypt("maria123"), "")).Element("token").Value;
        }

        private void Profile(string name, string token, bool oneDocPerFile, bool preIndex)
        {
            Directory.CreateDirectory(Path.Combine(ZeevDocs, "Profiles"));
            new XElement("profile", new XElement("server", new XAttribute("name", _address),
                new XElement("user", new XAttribute("login", "maria"), new XAttribute("id", 1), new XElement("token", token),
                    new XElement("application", new XAttribute("code", "CONTRATOS"), new XAttribute("alias", "Contratos"), new XAttribute("id", 2),
                        new XAttribute("oneDocPerFile", oneDocPerFile), new XAttribute("preIndex", preIndex), new XAttribute("type", "default"),
                        new XElement("field", new XAttribute("name", "NOME"), new XAttribute("value", "Acme"), new XAttribute("display", "Acme")),
                        new XElement("field", new XAttribute("name", "IDXQUEUE_ID"), new XAttribute("value", "4"), new XAttribute("display", "Fila"))))))
                .Save(Path.Combine(ZeevDocs, "Profiles", name));
        }

        /// <summary>A file scanned before the batch, then the batch's files (AutoStore names the first).</summary>
        private string[] Scan(params string[] names)
        {
            File.WriteAllText(Path.Combine(_scan, "older.pdf"), "older");
            Thread.Sleep(50);
            foreach (var name in names)
                File.WriteAllText(Path.Combine(_scan, name), name);
            return names.Select(n => Path.Combine(_scan, n)).ToArray();
        }

        private XElement[] Documents() => Directory.Exists(Path.Combine(ZeevDocs, "TransmissionFiles"))
            ? Directory.GetFiles(Path.Combine(ZeevDocs, "TransmissionFiles"), "*.xml").Select(f => XDocument.Load(f).Descendants("document").Single()).ToArray()
            : new XElement[0];

        private string[] Events() => Directory.Exists(Path.Combine(_events, "OrquestraECM"))
            ? Directory.GetFiles(Path.Combine(_events, "OrquestraECM"), "*.log").OrderBy(f => int.Parse(Path.GetFileNameWithoutExtension(f)))
                .Select(f => string.Join("\n", File.ReadAllLines(f).SkipWhile(l => !l.StartsWith("ReplacementStrings:")).Skip(1)).TrimEnd('\0').Trim()).ToArray()
            : new string[0];

        [Fact]
        public void Send_PreIndexesEachFileAndClosesItsDocument_ThenDeletesTheFiles()
        {
            Profile("contratos.profile", Login(), oneDocPerFile: true, preIndex: true);
            var files = Scan("a.pdf", "b.pdf");

            ProgramRunner.Run("Fenbeto.Econtent.AutoStore.exe", "/send", "contratos.profile", files[0]);

            var documents = Documents();
            Assert.Equal(2, documents.Length);
            // Each document has its own protocol, kept by the server with all the profile's fields (the queue too), under maria's token;
            // the closed documents carry the fields less the queue.
            var kept = PreIndexes();
            Assert.Equal(documents.Select(d => d.Attribute("indid").Value + " CONTRATOS maria NOME,IDXQUEUE_ID").OrderBy(i => i), kept.OrderBy(i => i));
            Assert.Equal(2, kept.Length);
            Assert.All(documents, d => Assert.Equal("AutoStore CONTRATOS false 1 NOME", $"{d.Attribute("source").Value} {d.Attribute("appcode").Value} " +
                $"{d.Attribute("appPool").Value} {d.Descendants("attach").Count()} {string.Join(",", d.Descendants("field").Select(f => f.Attribute("name").Value))}"));
            Assert.Equal(new[] { "older.pdf" }, Directory.GetFiles(_scan).Select(Path.GetFileName));
            Assert.Empty(Events());
        }

        [Fact]
        public void Send_WithoutPreIndex_ClosesAllFilesInOneDocument()
        {
            Profile("contratos.profile", "", oneDocPerFile: false, preIndex: false);
            var files = Scan("a.pdf", "b.pdf");

            ProgramRunner.Run("Fenbeto.Econtent.AutoStore.exe", "/send", "contratos.profile", files[0]);

            var document = Documents().Single();
            Assert.Equal("0 2 http://127.0.0.1:8086/webscan/services/upload.asmx",
                $"{document.Attribute("indid").Value} {document.Descendants("attach").Count()} {document.Descendants("server").Single().Value}");
            Assert.Empty(PreIndexes());
            Assert.Equal(new[] { "older.pdf" }, Directory.GetFiles(_scan).Select(Path.GetFileName));
        }

        [Fact]
        public void Send_PreIndexRefused_LogsTheErrorAndClosesTheDocumentWithoutProtocol()
        {
            Profile("contratos.profile", "not-a-token", oneDocPerFile: false, preIndex: true);
            var files = Scan("a.pdf");

            ProgramRunner.Run("Fenbeto.Econtent.AutoStore.exe", "/send", "contratos.profile", files[0]);

            Assert.StartsWith("Zeev AutoStore: Erro ao gerar preIndex - System.FormatException", Events().Single());
            Assert.Equal("0", Documents().Single().Attribute("indid").Value);
            Assert.False(File.Exists(files[0]));
        }

        [Fact]
        public void Send_EndingFails_LogsTheErrorAndKeepsTheFiles()
        {
            Profile("contratos.profile", "", oneDocPerFile: false, preIndex: false);
            var files = Scan("a.pdf");
            File.WriteAllText(Path.Combine(ZeevDocs, "TransmissionFiles"), ""); // a file where the folder should be: the document cannot be closed

            ProgramRunner.Run("Fenbeto.Econtent.AutoStore.exe", "/send", "contratos.profile", files[0]);

            Assert.StartsWith("Zeev AutoStore: Erro ao encerrar documento", Events().Single());
            Assert.True(File.Exists(files[0]));
        }

        [Fact]
        public void Send_MissingOrMalformedProfile_EndsWithItsMessageAndKeepsTheFiles()
        {
            Directory.CreateDirectory(Path.Combine(ZeevDocs, "Profiles"));
            new XElement("profile", new XElement("server", new XAttribute("name", _address), new XElement("user", new XAttribute("login", "maria"))))
                .Save(Path.Combine(ZeevDocs, "Profiles", "incompleto.profile"));
            var files = Scan("a.pdf");

            ProgramRunner.Run("Fenbeto.Econtent.AutoStore.exe", "/send", "nenhum.profile", files[0]);
            ProgramRunner.Run("Fenbeto.Econtent.AutoStore.exe", "/send", "incompleto.profile", files[0]);

            Assert.Equal(new[] { "Zeev AutoStore: XML de configuração do profile não encontrado",
                "Zeev AutoStore: Erro ao ler o xml, estrutura do xml não está correta ou existem valores incorretos! Nota: Case sensitive, não usar characteres especiais, UTF8 encoding" },
                Events());
            Assert.Empty(Documents());
            Assert.True(File.Exists(files[0]));
        }

        [Fact]
        public void DesktopIntegration_StartsTheIntegrationProgramWithTheFiles()
        {
            var files = Scan("a.pdf", "b.pdf");

            // Not through ProgramRunner: the started program keeps the redirected output open.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono", "Fenbeto.Econtent.AutoStore.exe /desktopintegration \"" + files[0] + "\"")
                { UseShellExecute = false, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory }).WaitForExit();

            // The program's window stays open: find it by its command line, then close it.
            string[] started = null;
            int pid = 0;
            for (int i = 0; i < 300 && started == null; i++, Thread.Sleep(100))
                foreach (var process in Directory.GetDirectories("/proc").Where(d => Path.GetFileName(d).All(char.IsDigit)))
                {
                    string[] args;
                    try { args = File.ReadAllText(Path.Combine(process, "cmdline")).Split('\0'); }
                    catch (IOException) { continue; }
                    catch (UnauthorizedAccessException) { continue; }
                    if (args.Any(a => a.EndsWith("Fenbeto.EContent.Integration.exe")) && args.Contains(files[0]))
                    {
                        started = args.SkipWhile(a => !a.EndsWith("Fenbeto.EContent.Integration.exe")).Skip(1).Where(a => a != "").ToArray();
                        pid = int.Parse(Path.GetFileName(process));
                    }
                }
            Assert.NotNull(started);
            System.Diagnostics.Process.GetProcessById(pid).Kill();
            Assert.Equal(new[] { "/send" }.Concat(files.OrderBy(f => f)), new[] { started[0] }.Concat(started.Skip(1).OrderBy(f => f)));
        }
    }
}
