using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Fenbeto.Connection.Helpers.v2;
using Fenbeto.Econtent.Ecm.Library;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.IO.Business;
using Fenbeto.Econtent.Ecm.Library.Process.Business;
using Fenbeto.Econtent.Ecm.Library.Process.DataAccess;
using Fenbeto.Econtent.Ecm.Library.Process.Entities;
using Fenbeto.Econtent.Ecm.Library.Process.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Process.Helpers;
using Fenbeto.Econtent.Ecm.Library.Process.PublishXmlEntities;
using Fenbeto.Security.Criptography;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// 013 as its caller joins it: the Biz and DataAccess classes on ConnectionHelperSingleTenant, against the
    /// PostgreSQL that .ci/run starts (database/p_Process.sql and the other 013 packages).
    /// </summary>
    public class ProcessTests
    {
        private const int GlobalScript = 5, Import = 6;
        private static readonly ConnectionHelperSingleTenant Connection = new ConnectionHelperSingleTenant();
        private static readonly ProcessConfigurationLogBiz LogBiz = new ProcessConfigurationLogBiz(new ProcessConfigurationLogDataAccess(Connection));
        private static readonly ProcessBiz ProcessBiz = new ProcessBiz(new ProcessDataAccess(Connection, LogBiz));
        private static readonly Random Random = new Random();

        private static int NewApplication() => Random.Next(100000, int.MaxValue);

        private static int NewProcess(int appId, string name, int eventId = Import, int order = 1)
            => ProcessBiz.Save(null, name, name + " alias", "descrição " + name, order, true, 2, appId, eventId, "admin", null, "publicado", 7);

        private static int LogCount(int processId)
            => (int)(long)Connection.FenbetoConnection.Execute<object>(null, "select count(*) from process_configlog where proc_id = " + processId);

        [Fact]
        public void Process_SaveAndGet_LogsTheNewProcessInTheSameTransaction()
        {
            var appId = NewApplication();
            var id = NewProcess(appId, "importar");

            var details = ProcessBiz.Get(new ProcessDetailsEntity(), id);
            var simple = ProcessBiz.Get(new ProcessEntity(), id);

            Assert.Equal(new object[] { "importar", "importar alias", "Import", appId, true, (short)1, "publicado", "admin" },
                new object[] { details.Name, details.Alias, details.EventName, details.ApplicationId, details.Active, details.Order, details.PublishedFile, details.UserLogOn });
            Assert.Equal("importar", simple.Name);
            var log = LogBiz.Get(id);
            Assert.Equal(id, log.ProcessId);
            Assert.True(log.Active);

            ProcessBiz.Update(id, "importar2", "outro", null, 3, 1, appId, Import, "admin", null, null);
            Assert.Equal("importar2", ProcessBiz.Get(new ProcessDetailsEntity(), id).Name);
            Assert.Equal(1, LogCount(id));
        }

        [Fact]
        public void Example_SavesAProcessAndListsTheApplications()
        {
            var appId = NewApplication();

            var output = ProgramRunner.Run("Fenbeto.Econtent.Example.exe", appId.ToString());

            var process = ProcessBiz.GetByApplication(new ProcessCollection(), appId, null, null, ResultType.Detailed).Cast<ProcessDetailsEntity>().Single();
            Assert.Contains("Processos da aplicação " + appId, output);
            Assert.Contains(process.Id + " " + process.Name + " (evento Import, ativo True, fila 10 -> 11)", output);
            Assert.Contains("Log de configuração do processo " + process.Id, output);
        }

        [Fact]
        public void Process_Lists_ByApplicationFilteredAndPaged()
        {
            var appId = NewApplication();
            var first = NewProcess(appId, "primeiro", order: 1);
            var second = NewProcess(appId, "segundo", order: 2);
            NewProcess(NewApplication(), "de outra aplicação");

            var details = ProcessBiz.GetByApplication(new ProcessCollection(), appId, null, null, ResultType.Detailed);
            var simple = ProcessBiz.Get(new ProcessCollection(), new Filter(false), appId, ResultType.Simple);
            var named = ProcessBiz.Get(new ProcessCollection(), Named("segundo"), appId, ResultType.Simple);
            var page = ProcessBiz.GetByApplication(new ProcessCollection(), appId, new Filter(2, 2), out int? count);
            var table = ProcessBiz.GetByApplication((DataTable)null, appId, new Filter(false), "proc_name", "desc", ResultType.Detailed);

            Assert.Equal(new[] { first, second }, details.Select(p => p.Id));
            Assert.All(details, p => Assert.IsType<ProcessDetailsEntity>(p));
            Assert.Equal(new[] { first, second }, simple.Select(p => p.Id));
            Assert.All(simple, p => Assert.IsType<ProcessEntity>(p));
            Assert.Equal(second, named.Single().Id);
            Assert.Equal(2, count);
            Assert.Equal(second, page.Single().Id);
            Assert.Equal("segundo", table.Rows[0]["PROC_NAME"]);
        }

        private static Filter Named(string name)
        {
            var filter = new Filter(false);
            filter.Add("processName", name);
            return filter;
        }

        [Fact]
        public void Process_SwitchRoutingAndXmlSettings_AreSavedAndLogged()
        {
            var appId = NewApplication();
            var id = NewProcess(appId, "rotear");

            ProcessBiz.Save(id, false, 8);
            ProcessBiz.Save(id, "process", 11, 12, 13, 14, 15);
            ProcessBiz.Save(id, "sucess", null, null, 23, 24, 25);
            ProcessBiz.Save(id, "exception", null, null, 33, 34, 35);
            ProcessBiz.Save(id, "<settings><a/></settings>", "arquivo publicado", 4242, 8);

            var p = ProcessBiz.Get(new ProcessDetailsEntity(), id);
            Assert.Equal(new object[] { false, 11, 12, 13, 14, 15, 23, 24, 25, 33, 34, 35, "<settings><a/></settings>", "arquivo publicado", 4242 },
                new object[] { p.Active, p.GroupDocId, p.DocumentTypeId, p.QueueId, p.SituationDocumentId, p.PendencyId, p.NextQueueId,
                    p.NextSituationDocumentId, p.NextPendencyId, p.ErrorQueueId, p.ErrorSituationDocumentId, p.ErrorPendencyId, p.Setting, p.PublishedFile, p.HashCode });
            Assert.Equal(3, LogCount(id));
            Assert.Null(ProcessBiz.GetPublisheFile(id, null));
            Assert.Equal("<settings><a/></settings>", ProcessBiz.GetSetting(id, null)["PROC_SETTING"]);
            Assert.Throws<Fenbeto.CustomException.FenbetoCustomException>(() => ProcessBiz.Save(id, "outra", null, null, 1, 1, 1));

            ProcessBiz.Save(id, true, 8);
            Assert.Equal(id, ProcessBiz.GetPublisheFile("Import", appId, 13, 14, 15, 12, 11, null)["PROC_ID"]);
            Assert.Null(ProcessBiz.GetPublisheFile("Import", appId, 99, 14, 15, 12, 11, null));
            Assert.Equal("arquivo publicado", ProcessBiz.GetPublisheFile("rotear", null)["PROC_PUBLISHEDFILE"]);

            ProcessBiz.Delete(id);
            Assert.Equal(0, ProcessBiz.Get(new ProcessDetailsEntity(), id).Id);
        }

        [Fact]
        public void Process_SnapShots_SaveFindUpdateDelete()
        {
            var id = NewProcess(NewApplication(), "digitalizar");

            var snapshot = ProcessBiz.SaveSnapShot(null, id, 3, 9, true, "<scanner dpi=\"200\"/>");
            var found = ProcessBiz.SaveSnapShot(0, id, 3, 9, false, "<scanner dpi=\"300\"/>");

            Assert.Equal(snapshot, found);
            Assert.Equal("<scanner dpi=\"300\"/>", ProcessBiz.LoadSnapShot(snapshot, null, null, null));
            Assert.Equal("<scanner dpi=\"300\"/>", ProcessBiz.LoadSnapShot(0, id, 3, 9));
            ProcessBiz.DeleteSnapShot(snapshot);
            Assert.Equal(0, ProcessBiz.GetSnapShotInfo(null, id, null, null).Rows.Count);
        }

        [Fact]
        public void Process_LastExecutionDate_IsTheWatcherLogsLatest()
        {
            var appId = NewApplication();
            var id = NewProcess(appId, "vigiar");
            var watcherLog = new ServiceWatcherLogBiz(new ServiceWatcherLogDataAccess(Connection));
            var last = new DateTime(2024, 5, 6, 7, 8, 9);

            Assert.Equal(DateTime.MinValue, ProcessBiz.GetLastExecutionDate(id));
            watcherLog.InsertLog(id, appId, 501, XDocument.Parse("<doc id=\"501\"/>"), last.AddDays(-1));
            watcherLog.InsertLog(id, appId, 502, XDocument.Parse("<doc id=\"502\"/>"), last);

            Assert.Equal(last, ProcessBiz.GetLastExecutionDate(id));
            Assert.Equal("<doc id=\"502\" />", Connection.FenbetoConnection.Execute<object>(null,
                "select swl_xml from service_watcherlog where idx_id = 502 and proc_id = " + id));
        }

        [Fact]
        public void ConfigurationLog_SaveListAndDeactivate()
        {
            var appId = NewApplication();
            var first = NewProcess(appId, "um");
            var second = NewProcess(appId, "dois");

            LogBiz.Save(null, first, "configuração alterada", true);
            var list = LogBiz.Get(first + "," + second);
            LogBiz.Deactivate(first);

            Assert.Equal(3, list.Count);
            Assert.Contains(list, l => l.ProcessId == first && l.Message == "configuração alterada");
            Assert.False(LogBiz.Get(first).Active);
            Assert.True(LogBiz.Get(second).Active);
            Assert.Single(LogBiz.Get(first + "," + second));
        }

        [Fact]
        public void XmlSetting_SaveGetReplaceDelete()
        {
            var settings = new XmlSettingBiz(new XmlSettingDataAccess(Connection));
            var key = "chave" + Guid.NewGuid().ToString("N");

            var id = settings.Save(null, key, "APP1", "<a/>");
            var again = settings.Save(null, key, "APP1", "<b/>");

            Assert.Equal(id, again);
            Assert.Equal("<b/>", settings.Get(key, "APP1").Value);
            Assert.Null(settings.Get(key));
            settings.Delete(id);
            Assert.Null(settings.Get(key, "APP1"));
        }

        [Fact]
        public void Events_ByIdNamePoolAndPage()
        {
            var events = new EventBiz(new EventDataAccess(Connection));

            var import = events.Get(new EventEntity(), Import, null);
            var watcher = events.GetByName(new EventDetailsEntity(), "watcher", null);
            var pool = events.Get(new EventCollection(), null, true);
            var page = events.Get(new EventCollection(), new Filter(2, 3), out int? count);

            Assert.Equal("Import", import.Name);
            Assert.IsType<EventEntity>(import);
            Assert.Equal("Serviço de vigia de documentos", watcher.Description);
            Assert.Equal(new[] { "Import", "Convert", "Watcher", "DeleteIndex", "Cleanup" }, pool.Select(e => e.Name));
            Assert.Equal(new[] { 2, 3 }, page.Select(e => e.Id));
            Assert.Equal(10, count);
        }

        [Fact]
        public void Servers_SaveAssignServiceGetAndDelete()
        {
            var windowsServices = new WindowsServiceBiz(new WindowsServiceDataAccess(Connection));
            var servers = new ServerBiz(new ServerDataAccess(Connection), windowsServices);
            var name = "SRV" + Guid.NewGuid().ToString("N").Substring(0, 8);

            var id = servers.Save(null, name, "servidor de testes", "/tmp/log", "/tmp/temp", true, "admin");
            var assignment = (int)servers.SaveWinServiceSettings(id, 2, "admin");
            var withService = servers.GetServerWinServiceSettings(new ServerEntity(), name, "Fenbeto.Econtent.Service.Convert");
            var details = servers.Get(new ServerDetailsEntity(), id, out int? count, null);
            var all = servers.Get(new ServerCollection(), out int? total, new Filter(false));

            Assert.Equal(new object[] { id, true, "/tmp/log" }, new object[] { withService.Id, withService.CompleteLog, withService.LogPath });
            Assert.Equal(new object[] { assignment, 2, 1, 30000, id }, new object[] { withService.WindowsService.ServerWinServiceId,
                withService.WindowsService.Id, withService.WindowsService.Thread, withService.WindowsService.Interval, withService.WindowsService.ServerId });
            Assert.Equal("servidor de testes", details.Description);
            Assert.Equal(1, count);
            Assert.Contains(all, s => s.Name == name);
            Assert.Equal(all.Count, total);

            servers.Delete(id);
            Assert.Null(servers.GetServerbyName(new ServerEntity(), name));
        }

        [Fact]
        public void WindowsServices_ByIdPoolAndPage()
        {
            var windowsServices = new WindowsServiceBiz(new WindowsServiceDataAccess(Connection));

            var basic = windowsServices.Get(new WindowsServiceEntity(), 3, null);
            var details = windowsServices.Get(new WindowsServiceDetailsEntity(), 3, null);
            var pool = windowsServices.Get(new WindowsServiceCollection(), null, true);
            var page = windowsServices.Get(new WindowsServiceCollection(), new Filter(1, 2), out int? count);

            Assert.IsType<WindowsServiceEntity>(basic);
            Assert.Equal("Fenbeto.Econtent.Service.Watcher", basic.Namespace);
            Assert.Equal("Notifica documentos vencidos", details.Description);
            Assert.Equal(new[] { 1, 2, 3 }, pool.Select(w => w.Id));
            Assert.Equal(new[] { 1, 2 }, page.Select(w => w.Id));
            Assert.Equal(4, count);
        }

        [Fact]
        public void Tasks_ByIdAndPage()
        {
            var tasks = new TaskBiz(new TaskDataAccess(Connection));

            var task = tasks.Get(new TaskEntity(), 2);
            var page = tasks.Get(new TaskCollection(), new Filter(3, 4), out int? count);

            Assert.Equal(new object[] { (short)2, "Converter arquivos" }, new object[] { task.Id, task.Description });
            Assert.Equal(new short[] { 3, 4 }, page.Select(t => t.Id));
            Assert.Equal(4, count);
        }

        [Fact]
        public void LimitSizeRules_FromTheApplicationsGlobalScriptProcesses()
        {
            var appId = NewApplication();
            NewProcess(appId, "sem regras", GlobalScript, 1);
            var rulesProcess = NewProcess(appId, "regras", GlobalScript, 2);
            ProcessBiz.Save(rulesProcess, "<settings><limitRules OnlyListedExt=\"true\">" +
                "<sizeLimit extension=\"txt\" bitFormat=\"\" sizeLimit=\"10\" /><sizeLimit extension=\"TXT\" bitFormat=\"\" sizeLimit=\"20\" />" +
                "<sizeLimit extension=\"png\" bitFormat=\"24\" sizeLimit=\"100000\" /></limitRules></settings>", null, 1, 7);
            var folder = ProgramRunner.NewFolder();
            string File(string name, int size) { var path = Path.Combine(folder, name); System.IO.File.WriteAllBytes(path, new byte[size]); return path; }

            var rules = new LimitSizeRules(appId, 1, ProcessBiz);
            var storage = new FileStorageBiz();

            Assert.True(rules.Rules.AllowOnlyListedExtensions);
            Assert.Equal(10, rules.Rules.Single(r => r.Extension == "txt").SizeLimit);
            Assert.True(rules.CanAddFile(File("pequeno.txt", 10), storage));
            Assert.False(rules.CanAddFile(File("grande.txt", 11), storage));
            Assert.False(rules.CanAddFile(File("vazio.txt", 0), storage));
            Assert.False(rules.CanAddFile(File("outro.doc", 5), storage));
            using (var stream = new MemoryStream(new byte[5]))
                Assert.True(rules.CanAddFile(stream, "b.txt", 5));
        }

        [Fact]
        public void PublishXml_WatcherAndWebScanDocuments()
        {
            var biz = new PublishXmlBiz();
            var watcher = new WatcherXmlEntity("Watcher", "admin") { ApplicationCode = "APP1", SleepHours = 2, Order = "IDX_ID" };
            watcher.Cycle.DocumentNumber = 50;
            watcher.WatcherField.Add(new WatcherFieldEntity { FieldName = "VENCIMENTO", FieldAlias = "Vencimento", Operator = "<", Days = 30 });
            watcher.IgnoreQueues.Add(new WatcherIgnoreQueuesEntity { Id = 4, Name = "Arquivo" });
            watcher.AdHocUser = new WatcherUserEntity { Id = 9, Login = "maria", Enabled = true };
            watcher.Mail.Body = "Documento vencido";
            watcher.Mail.FieldNameInfo = "NOME";
            watcher.WebService.Result = "RETORNO";
            watcher.Mail.ToUsers.Add(new WatcherUserEntity { Id = 9, Login = "maria" });
            watcher.WebService.Parameters.Add(new WatcherWebServiceParameterEntity { Name = "id", DataType = "int" });
            var fields = new FieldXmlCollection();
            fields.Add("NOME", "string", 1, 1, 0);
            var webScan = new WebScanXmlEntity("WebScan", "admin", fields) { BatchDocument = new XElement("batch") };
            webScan.Scanners.Add(new WebScanScannerEntity { Id = 1, Name = "Scanner", UseScannerSettings = 2 });
            webScan.Scanners[0].Capabilities.Add(new ScannerCapabilitieEntity { Id = 4, Name = "dpi", Value = "300" });
            webScan.EndDocument.PreIndex.Enabled = 1;
            webScan.EndDocument.PreIndex.Queue = 7;
            webScan.TreeView.SizeTree = 0;

            var watcherXml = biz.CreateServiceWatcherXml(watcher).Root;
            var webScanXml = biz.CreateWebScanStructure(webScan, new ScriptEntity("vb", "MsgBox 1", "vbscript")).Root;

            Assert.Equal("APP1", (string)watcherXml.Element("header").Element("application").Attribute("code"));
            var w = watcherXml.Element("structure").Element("watcher");
            Assert.Equal(new[] { "2", "50", "VENCIMENTO", "30", "4", "maria", "Documento vencido", "maria", "id" },
                new[] { (string)w.Attribute("sleepHours"), (string)w.Attribute("docPerCycle"), (string)w.Descendants("field").First().Attribute("name"),
                    (string)w.Descendants("field").First().Attribute("days"), (string)w.Descendants("queue").Single().Attribute("id"),
                    (string)w.Descendants("adhocUser").Single().Attribute("userName"), w.Descendants("body").Single().Value,
                    (string)w.Descendants("sendTo").Single().Element("user").Attribute("name"), (string)w.Descendants("parameter").Single().Attribute("name") });
            var content = webScanXml.Element("structure").Element("content");
            Assert.Equal(new[] { "batch", "end", "existEnd", "delete", "scanners", "import", "saveFile", "filters", "upload", "treeView", "fields" },
                content.Elements().Select(e => e.Name.LocalName));
            Assert.Equal("300", (string)content.Descendants("capabilitie").Single().Attribute("value"));
            Assert.Equal("7", (string)content.Element("end").Element("preIndex").Attribute("queue"));
            Assert.Equal("0", (string)content.Element("treeView").Attribute("enabled"));
            Assert.Equal("MsgBox 1", webScanXml.Element("structure").Element("scripts").Value);
        }

        [Fact]
        public void PublishXml_ServiceDocuments_EncryptPasswords()
        {
            var biz = new PublishXmlBiz();
            var key = new TripleDESText(ConfigurationManager.AppSettings["CriptografyKey"] ?? string.Empty);
            var import = new ServiceImportXmlEntity("Import", "admin", "/entrada", new ImportExceptionEntity("/erro") { ReprocessEnabled = true, afterMinutes = 5 })
            {
                Authentication = new ImportAuthenticatonEntity(true) { LogonType = "newcredential", User = "svc", Password = "segredo", NewPassword = true },
                Script = new ImportScriptEntity("vb", "vbscript", null)
            };
            import.Settings.Add("folder", true).Groups.Add("grupo").Items.Add("mascara", "*.pdf");
            var convert = new ServiceConvertXmlEntity("Convert", "admin", ConvertTypes.Tiff) { ActionFile = ActionFileTypes.NewVersion, Settings = new ConvertSettingsEntity("tiff") };
            convert.Settings.Groups.Add("conexao").Items.Add(new ConvertSettingsItemEntity("senha", "s3nha", true));
            var button = new ButtonXmlEntity("salvar", "Salvar", 83, "S", null, 1, 1) { UpdateFieldCollection = new UpdateFieldCollection() };
            button.UpdateFieldCollection.Add("STATUS").Value = "OK";
            var module = new ModuleStructureXmlEntity("Index", "admin", new FieldXmlCollection()) { ButtonXmlCollection = new ButtonXmlCollection { button } };

            var importXml = biz.CreateServiceImportXml(import).Root.Element("structure").Element("directory");
            var convertXml = biz.CreateServiceConvertXml(convert).Root.Element("structure").Element("convert");
            var moduleXml = biz.CreateModuleStructure(module, null, 1).Root.Element("structure").Element("content");

            var password = (string)importXml.Descendants("credential").Single().Attribute("password");
            Assert.NotEqual("segredo", password);
            Assert.Equal("segredo", key.Decrypt(password));
            Assert.Equal("*.pdf", importXml.Descendants("item").Single().Value);
            Assert.Null(importXml.Element("scripts"));
            Assert.Equal(new[] { "Tiff", "NewVersion" }, new[] { (string)convertXml.Attribute("to"), (string)convertXml.Element("document").Attribute("actionFile") });
            Assert.Equal("s3nha", key.Decrypt(convertXml.Descendants("value").Single().Value));
            Assert.Equal("true", (string)moduleXml.Attribute("showBlockMessage"));
            Assert.Equal("OK", (string)moduleXml.Descendants("updateTo").Single().Element("item").Attribute("value"));
        }
    }
}
