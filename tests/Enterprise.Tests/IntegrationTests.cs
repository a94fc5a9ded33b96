using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using EContentServices;
using Fenbeto.EContent.Integration.Helper;
using Fenbeto.EContent.Integration.Helper.Enums;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>015, the desktop integration helper, on a user profile the test makes (USERPROFILE points at it),
    /// against stubs/EContentServices (the eContent server's DesktopIntegration service).</summary>
    [Collection("USERPROFILE")]
    public class IntegrationTests : IDisposable
    {
        private readonly string _profile, _savedProfile;

        public IntegrationTests()
        {
            _savedProfile = Environment.GetEnvironmentVariable("USERPROFILE");
            _profile = ProgramRunner.NewFolder();
            Environment.SetEnvironmentVariable("USERPROFILE", _profile);
        }

        public void Dispose() => Environment.SetEnvironmentVariable("USERPROFILE", _savedProfile);

        private string ZeevDocs => Path.Combine(_profile, "Zeev Docs");

        /// <summary>The user's configuration as the program creates it from its template.</summary>
        private void NewConfiguration()
        {
            Directory.CreateDirectory(ZeevDocs);
            var document = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IntegrationConfiguration.xml"));
            document.Descendants("transmissionPath").Single().Value = Path.Combine(ZeevDocs, "TransmissionFiles");
            document.Save(Path.Combine(ZeevDocs, "IntegrationConfiguration.xml"));
        }

        /// <summary>Runs a callback in an application domain configured as the program's App.config (settings and WCF endpoint)
        /// and as the stand-in server's (users, keys, applications), the callback reading the data back from the domain.
        /// The domain is not unloaded: Mono crashes unloading a domain that hosted WCF.</summary>
        private static AppDomain RunAsProgram(CrossAppDomainDelegate callback)
        {
            var settings = new[] { "IntegrationCriptografyKey", "integration-test-key", "CriptografyKey", "server-key", "users", "admin:admin123,maria:maria123",
                "DesktopVersion", "4.3.2", "PoolId", "1", "PoolCode", "POOL", "PoolAlias", "Meus Documentos", "applications", "2:CONTRATOS:Contratos",
                "TransmissionLog", Path.Combine(ProgramRunner.NewFolder(), "log.xml") };
            var config = Path.Combine(ProgramRunner.NewFolder(), "app.config");
            File.WriteAllText(config, "<configuration><appSettings>" + string.Concat(Enumerable.Range(0, settings.Length / 2)
                .Select(i => "<add key=\"" + settings[2 * i] + "\" value=\"" + settings[2 * i + 1] + "\" />")) + "</appSettings>" +
                "<system.serviceModel><client><endpoint name=\"MetadataExchangeHttpBinding_IDesktopIntegration\" address=\"http://127.0.0.1/\" " +
                "binding=\"basicHttpBinding\" contract=\"DesktopIntegrationService.IDesktopIntegration\" /></client></system.serviceModel></configuration>");
            var domain = AppDomain.CreateDomain(Path.GetRandomFileName(), null,
                new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            domain.DoCallBack(callback);
            Assert.Null(domain.GetData("error"));
            return domain;
        }

        /// <summary>In the domain: starts the stand-in server on a free port of 127.0.0.1 and hands its address to the job.</summary>
        private static void AsProgram(Action<string> job)
        {
            try
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                var address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                AppDomain.CurrentDomain.SetData("server", address);
                using (new EContentServer(address + "/", ConfigurationManager.AppSettings))
                    job(address);
            }
            catch (Exception e)
            {
                AppDomain.CurrentDomain.SetData("error", e.ToString());
            }
        }

        [Fact]
        public void IntegrationConfiguration_KeepsServersUsersTokensAndPoolInTheUserFile()
        {
            NewConfiguration();
            var user = (UserLoggedEntity)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(UserLoggedEntity));
            user.Id = 7; user.Name = "Maria"; user.Token = "t1";

            new IntegrationConfigurationHelper().SaveAuthentication("http://srv", user, "maria", 3, "NOTAS", "Notas", true);
            var read = new IntegrationConfigurationHelper();
            Assert.Equal(new[] { "http://srv" }, read.LoadServerList());
            Assert.Equal(new[] { "maria" }, read.LoadUserList("http://srv"));
            Assert.Equal("t1", read.GetToken("http://srv", "MARIA"));
            Assert.Equal(7, read.GetUserId("http://srv", "maria"));
            Assert.Equal("NOTAS", read.GetApplicationPool("http://srv", "maria").Code);
            Assert.Equal("http://srv maria NOTAS", $"{read.DefaultAccess.Server} {read.DefaultAccess.Login} {read.DefaultAccess.Application}");

            // A new token whose pool is the default application keeps it the default.
            user.PoolId = 3; user.PoolCode = "NOTAS"; user.PoolAlias = "Notas";
            read.UpdateAuthentication("http://srv", user, "maria");
            read = new IntegrationConfigurationHelper();
            Assert.Equal("NOTAS", read.DefaultAccess.Application);

            // A new token without a pool empties the user's applications; the default application goes with it.
            user.Token = "t2"; user.PoolId = null;
            read.UpdateAuthentication("http://srv", user, "maria");
            read = new IntegrationConfigurationHelper();
            Assert.Equal("t2", read.GetToken("http://srv", "maria"));
            Assert.False(read.HasPool("http://srv", "maria"));
            Assert.Equal("", read.DefaultAccess.Application);

            // Removing the last user removes the server and the default access.
            read.RemoveAuthentication("http://srv", "maria", null);
            read = new IntegrationConfigurationHelper();
            Assert.Empty(read.LoadServerList());
            Assert.Equal("", read.DefaultAccess.Server);
        }

        [Fact]
        public void DesktopIntegrationServiceHelper_AuthenticatesAgainstTheServer()
        {
            var domain = RunAsProgram(Authenticate);
            Assert.Equal(true, domain.GetData("isEContent"));
            Assert.Equal("Usuário ou senha inválidos.", domain.GetData("refused"));
            Assert.Equal("maria 2", domain.GetData("user"));
            Assert.Equal("POOL", domain.GetData("pool"));
            Assert.Equal("sameVersion", domain.GetData("version"));
            Assert.Equal(false, domain.GetData("offline"));
        }

        private static void Authenticate() => AsProgram(server =>
        {
            AppDomain.CurrentDomain.SetData("isEContent", AddressHelper.IsEContent(server));
            AppDomain.CurrentDomain.SetData("refused", XElement.Parse(DesktopIntegrationServiceHelper.Authenticate(server, "maria", "wrong")).Value);

            var token = XElement.Parse(DesktopIntegrationServiceHelper.Authenticate(server, "maria", "maria123")).Element("token").Value;
            var user = DesktopIntegrationServiceHelper.GetUserUserLoggedEntity(server, token);
            AppDomain.CurrentDomain.SetData("user", user.LogOn + " " + user.Id);
            AppDomain.CurrentDomain.SetData("pool", DesktopIntegrationServiceHelper.GetUpdatedUserLogged(server, token).PoolCode);
            AppDomain.CurrentDomain.SetData("version", XElement.Parse(DesktopIntegrationServiceHelper.CheckUpdate(server, "maria")).Element("version").Value);
            AppDomain.CurrentDomain.SetData("offline", AddressHelper.IsEContent("http://127.0.0.1:1"));
        });

        [Fact]
        public void AuthenticateDesignHelper_FillsTheListsFromTheDefaultAccess()
        {
            NewConfiguration();
            var domain = RunAsProgram(FillLists);
            Assert.Equal("Novo Servidor|" + domain.GetData("server") + " / Novo Usuário|maria / Meus Documentos (Pool)|Procurar... / On-line", domain.GetData("lists"));
        }

        private static void FillLists() => AsProgram(server =>
        {
            var token = XElement.Parse(DesktopIntegrationServiceHelper.Authenticate(server, "maria", "maria123")).Element("token").Value;
            var user = DesktopIntegrationServiceHelper.GetUserUserLoggedEntity(server, token);
            new IntegrationConfigurationHelper().SaveAuthentication(server, user, "maria", 1, "POOL", "Meus Documentos", true);

            ComboBox servers = new ComboBox(), users = new ComboBox(), applications = new ComboBox();
            var status = new Label();
            new AuthenticateDesignHelper(servers, users, applications, status, new Label(), new Button(), Cursors.Default);
            Func<ComboBox, string> items = c => string.Join("|", c.Items.Cast<object>());
            AppDomain.CurrentDomain.SetData("lists", items(servers) + " / " + items(users) + " / " + items(applications) + " / " + status.Text);
        });

        [Fact]
        public void DocumentHelper_EndDocument_WritesOneTransmissionFilePerFile()
        {
            NewConfiguration();
            var folder = ProgramRunner.NewFolder();
            var files = new[] { "a.txt", "b.txt" }.Select(f => Path.Combine(folder, f)).ToArray();
            File.WriteAllText(files[0], "one");
            File.WriteAllText(files[1], "two");

            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
            try
            {
                DocumentHelper.EndDocument(new IndexFieldDataCollection(), files, "http://127.0.0.1", "maria", 2, 3, "NOTAS", "Notas", null, Source.Windows, true, false);
                DocumentHelper.EndDocument(new IndexFieldDataCollection(), files, "http://127.0.0.1", "maria", 2, 1, "POOL", "Pool", null, Source.AutoStore, false, null);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            var documents = Directory.GetFiles(Path.Combine(ZeevDocs, "TransmissionFiles"), "*.xml").Select(f => XDocument.Load(f).Descendants("document").Single()).ToList();
            var windows = documents.Where(d => (string)d.Attribute("source") == "MS-Windows").ToList();
            Assert.Equal(2, windows.Count);
            Assert.All(windows, d => Assert.Equal("NOTAS false 1", $"{d.Attribute("appcode").Value} {d.Attribute("appPool").Value} {d.Descendants("attach").Count()}"));
            Assert.Equal("http://127.0.0.1/webscan/services/upload.asmx", windows[0].Descendants("server").Single().Value);

            // No indId and no appPool: the documents go to the pool, both files in one document.
            var autoStore = documents.Single(d => (string)d.Attribute("source") == "AutoStore");
            Assert.Equal("POOL true 2", $"{autoStore.Attribute("appcode").Value} {autoStore.Attribute("appPool").Value} {autoStore.Descendants("attach").Count()}");
        }

        [Fact]
        public void Send_ClosesEachFileForTheUploadServiceOfTheProgramSettings()
        {
            NewConfiguration();
            var user = (UserLoggedEntity)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(UserLoggedEntity));
            user.Id = 2; user.Name = "maria"; user.Token = "t1";
            new IntegrationConfigurationHelper().SaveAuthentication("http://127.0.0.1:1", user, "maria", 1, "POOL", "Meus Documentos", true);
            var folder = ProgramRunner.NewFolder();
            var files = new[] { "a.txt", "b.txt" }.Select(f => Path.Combine(folder, f)).ToArray();
            foreach (var file in files)
                File.WriteAllText(file, file);

            // The program with its own App.config; its server off-line, the default user's pool is chosen.
            var domain = AppDomain.CreateDomain(Path.GetRandomFileName(), null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Fenbeto.EContent.Integration.exe.config") });
            domain.SetData("files", files);
            domain.DoCallBack(Send);
            Assert.Null(domain.GetData("error"));

            var documents = Directory.GetFiles(Path.Combine(ZeevDocs, "TransmissionFiles"), "*.xml").Select(f => XDocument.Load(f).Descendants("document").Single()).ToList();
            Assert.Equal(2, documents.Count);
            Assert.All(documents, d => Assert.Equal("POOL true http://127.0.0.1:8086/webscan/services/upload.asmx",
                $"{d.Attribute("appcode").Value} {d.Attribute("appPool").Value} {d.Descendants("server").Single().Value}"));
        }

        /// <summary>In the domain: the program's window made for the files, "Enviar" clicked.</summary>
        private static void Send()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
                var program = new Fenbeto.EContent.Integration.Program((string[])AppDomain.CurrentDomain.GetData("files"));
                typeof(Fenbeto.EContent.Integration.Program).GetMethod("Send_Click", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(program, new object[] { program, EventArgs.Empty });
            }
            catch (Exception e)
            {
                AppDomain.CurrentDomain.SetData("error", e.ToString());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void EventLogHelper_WritesEachMessageToADatedFileOfTheUser()
        {
            new EventLogHelper().Write("Zeev Send File - teste");

            var day = Path.Combine(ZeevDocs, "Integration Log", DateTime.Now.Year.ToString(), DateTime.Now.Month.ToString(), DateTime.Now.Day.ToString());
            Assert.Equal("Zeev Send File - teste", File.ReadAllText(Directory.GetFiles(day, "*.txt").Single()));
        }
    }
}
