using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Fenbeto.Connection.Enums;
using Fenbeto.Connection.Helpers;
using Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Index.Business;
using Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using Fenbeto.Econtent.Ecm.Library.Index.Entities.Index.Entities;
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Index.Helpers;
using Fenbeto.Econtent.Ecm.Library.IO.Business;
using Fenbeto.Econtent.Ecm.Library.Process.PublishXmlEntities;
using Moq;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>Desktop capture closing: the transmission XML that the upload service sends, in the user's TransmissionFiles.</summary>
    [Collection("USERPROFILE")]
    public class IndexEndDocumentTests : IDisposable
    {
        private readonly string _savedProfile = Environment.GetEnvironmentVariable("USERPROFILE");
        private readonly string _profile = ProgramRunner.NewFolder();

        private readonly System.Globalization.CultureInfo _savedCulture = System.Threading.Thread.CurrentThread.CurrentCulture;

        // the closing date comes from the pt-BR date formats (GetDateTimeFormats()[48])
        public IndexEndDocumentTests() { Environment.SetEnvironmentVariable("USERPROFILE", _profile); System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("pt-BR"); }

        public void Dispose() { Environment.SetEnvironmentVariable("USERPROFILE", _savedProfile); System.Threading.Thread.CurrentThread.CurrentCulture = _savedCulture; }

        private string Transmission => Path.Combine(_profile, "Zeev Docs", "TransmissionFiles");

        [Fact]
        public void CaptureEndDocument_WritesOneTransmissionXmlPerDocument_WithFieldsUploadSettingsAndEmbeddedFiles()
        {
            var source = ProgramRunner.NewFolder();
            var pages = new[] { "a.tif", "b.tif", "c.tif" }.Select((n, i) => { var p = Path.Combine(source, n); File.WriteAllBytes(p, Enumerable.Repeat((byte)(i + 1), 100).ToArray()); return p; }).ToArray();
            var fields = new IndexFieldDataCollection { new IndexFieldDataEntity("CPF", "123", "123") };
            var id = EndDocumentHelper.GenerateIndentification(false);

            var protocols = new EndDocumentHelper(null, "/backup", 5000, 2, 3).CaptureEndDocument(id, fields, pages, "http://127.0.0.1/upload.asmx", "ana", 7,
                42, true, 3, "APP", "Application", "1", "FullTime", 2, false, new[] { "<barcode value=\"X1\"/>", null, null }, false);

            Assert.Equal(2, protocols.Length);
            var xmls = Directory.GetFiles(Transmission, "*.xml").Select(XDocument.Load).Select(x => x.Root.Element("document")).ToList();
            Assert.Equal(protocols.OrderBy(p => p), xmls.Select(d => (string)d.Attribute("protocol")).OrderBy(p => p));
            var first = xmls.Single(d => d.Element("attachments").Elements("attach").Count() == 2);
            Assert.Equal(id, (string)first.Attribute("id"));
            Assert.Equal("42", (string)first.Attribute("indid"));
            Assert.Equal("APP", (string)first.Attribute("appcode"));
            Assert.Equal("123", (string)first.Element("fields").Element("field").Attribute("value"));
            var upload = first.Element("closure").Element("upload");
            Assert.Equal("http://127.0.0.1/upload.asmx", (string)upload.Element("server"));
            Assert.Equal("5000", (string)upload.Element("bufferSize"));
            Assert.Equal("1", (string)upload.Element("backup").Attribute("enabled"));
            Assert.Equal("X1", (string)first.Element("attachments").Elements("attach").First().Element("barcode").Attribute("value"));
            // the files travel inside the XML; the copies and the working XML are gone
            Assert.All(first.Element("attachments").Elements("attach"), a => Assert.NotEmpty((string)a.Element("file")));
            Assert.Empty(Directory.GetFiles(Transmission).Where(f => !f.EndsWith(".xml")));
            Assert.True(File.Exists(pages[0]));
        }

        [Fact]
        public void EndDocument_FromServerAddress_OneDocumentPerFileWhenAsked_AndUniqueNamesForRepeatedFiles()
        {
            var source = ProgramRunner.NewFolder();
            var page = Path.Combine(source, "page.pdf");
            File.WriteAllText(page, "%PDF");
            var helper = new EndDocumentHelper("{0}/webscan/services/upload.asmx", null, 50000, 1, 3);

            helper.EndDocument(new IndexFieldDataCollection(), new[] { page, page }, "http://127.0.0.1", "ana", 7, 3, "APP", "Application", null, "AutoStore", true, false, null);
            helper.EndDocument(new IndexFieldDataCollection(), new[] { page, page }, "http://127.0.0.1", "ana", 7, 3, "APP", "Application", null, "AutoStore", false, true, null);

            var docs = Directory.GetFiles(Transmission, "*.xml").Select(f => XDocument.Load(f).Root.Element("document")).ToList();
            Assert.Equal(3, docs.Count);
            Assert.All(docs, d => Assert.Equal("http://127.0.0.1/webscan/services/upload.asmx", (string)d.Element("closure").Element("upload").Element("server")));
            Assert.All(docs, d => Assert.Equal("0", (string)d.Attribute("indid")));
            var joined = docs.Single(d => d.Element("attachments").Elements("attach").Count() == 2);
            Assert.Equal("true", (string)joined.Attribute("appPool"));
            Assert.Equal(new[] { "page(1).pdf", "page.pdf" }, joined.Element("attachments").Elements("attach").Select(a => (string)a.Attribute("path")).OrderBy(p => p));
            Assert.Equal("0", (string)joined.Element("closure").Element("upload").Element("backup").Attribute("enabled"));
        }

        [Fact]
        public void EndDocumentXml_UpdatesFieldsInPlace_NumbersAttachments_AndRefusesAClosedTransmission()
        {
            var folder = ProgramRunner.NewFolder();
            var users = new SolraFen.ConnectUsers();
            var scan = Path.Combine(ProgramRunner.NewFolder(), "scan.tif");
            File.WriteAllText(scan, "tif");
            File.WriteAllText(Path.Combine(folder, "capa.pdf"), "pdf");
            var xml = new EndDocumentXmlHelper { Id = "DOC1", IndId = "", AppCode = "APP", AppAlias = "", Source = "", AppPool = "false", ExistDocument = "false", AttachMode = "1", UserName = "ana" };
            xml.PathXML = Path.Combine(folder, "CWD_APP_DOC1.XML");

            xml.setField(new IndexFieldDataCollection { new IndexFieldDataEntity("CPF", "1", "1") });
            xml.setField(new IndexFieldDataCollection { new IndexFieldDataEntity("cpf", "2", null), new IndexFieldDataEntity("UF", null) });
            Assert.Equal(0, xml.AttachAdd("capa.pdf", "", "Capa"));
            xml.AttachAdd(new System.Collections.Generic.List<Tuple<string, string>> { Tuple.Create(scan, "Fujitsu") }, folder, users, null);
            xml.AttachAdd(new[] { scan }, folder, users, new[] { "<barcode value=\"B\"/>" });
            File.WriteAllText(Path.Combine(folder, "CWD_APP_DOC1.xml"), "<cvgwebscan/>");
            var protocol = xml.EndDocument(folder, null, 0, false, null, 0, 0);

            var sent = Path.Combine(folder, "CWD_APP_DOC1(0).xml");
            var doc = XDocument.Load(sent).Root.Element("document");
            Assert.Equal(protocol, (string)doc.Attribute("protocol"));
            Assert.Equal(new[] { "CPF=2/", "UF=/" }, doc.Element("fields").Elements().Select(f => (string)f.Attribute("name") + "=" + (string)f.Attribute("value") + "/" + (string)f.Attribute("display")));
            Assert.Equal(new[] { "0 1 capa.pdf Capa", "1 2 scan.tif scan.tif Fujitsu", "2 3 scan(1).tif scan.tif B" }, doc.Element("attachments").Elements("attach")
                .Select(a => string.Join(" ", a.Attribute("index").Value, a.Attribute("alias").Value, a.Attribute("path").Value, a.Attribute("name").Value, (string)a.Element("barcode")?.Attribute("value") ?? (string)a.Attribute("scanner"))).Select(t => t.TrimEnd()));
            // the attachments travel inside the XML: copies and working XML are gone, an earlier transmission is kept
            Assert.Equal(new[] { "CWD_APP_DOC1(0).xml", "CWD_APP_DOC1.xml" }, Directory.GetFileSystemEntries(folder).Select(Path.GetFileName).OrderBy(n => n));
            var reopened = new EndDocumentXmlHelper();
            Assert.Contains("Arquivo já foi encerrado.", Assert.Throws<Exception>(() => reopened.PathXML = sent).Message);
        }
    }

    public class IndexAnonymousAccessTests
    {
        [Fact]
        public void AnonymousLink_TokenIsTheHashOfTheStoredRow_RefusedWhenTheRowDiffersOrExpired()
        {
            Fenbeto.Econtent.Ecm.Library.Index.Entities.AnonymousAccessEntity saved = null;
            var data = new Mock<IAnonymousAccessData>();
            data.Setup(d => d.Insert(It.IsAny<Fenbeto.Econtent.Ecm.Library.Index.Entities.AnonymousAccessEntity>())).Callback<Fenbeto.Econtent.Ecm.Library.Index.Entities.AnonymousAccessEntity>(a => saved = a);
            var biz = new AnonymousAccessBiz(data.Object);
            DataTable Row(DateTime? expires, int userId)
            {
                var t = new DataTable();
                foreach (var c in "ANAC_ID ANAC_TOKEN ANAC_KEY APP_ID APP_CODE IND_ID IDXIMG_ID IDXIMG_ORDER ANAC_EXPIRESDATE ANAC_INSERTDATE USER_ID".Split(' ')) t.Columns.Add(c, c.EndsWith("DATE") ? typeof(DateTime) : typeof(string));
                t.Rows.Add("1", saved.Token, saved.Key.ToString(), "3", "APP", "42", "5", "1", (object)expires ?? DBNull.Value, saved.InsertDate, userId.ToString());
                return t;
            }

            var token = biz.Add(3, "APP", 42, 5, 1, null, 7);
            Assert.Equal(128, token.Length);
            data.Setup(d => d.Get(token)).Returns(() => Row(null, 7));
            Assert.Equal(42, biz.Get(token).IndexId);
            data.Setup(d => d.Get(token)).Returns(() => Row(null, 8));
            Assert.Equal(0, biz.Get(token).Id);
            data.Setup(d => d.Get(token)).Returns(() => Row(DateTime.Now.AddMinutes(-1), 7));
            Assert.Equal(0, biz.Get(token).Id);
            Assert.NotEqual(token, biz.Add(3, "APP", 42, 5, 1, null, 7));
        }
    }

    public class IndexScriptTests
    {
        private static string Templates => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "010_FenbetoEcontentEcmLibraryIndex", "Templates", "SqlServer");

        private static (IndexScriptHelpers helper, IndexFieldCollection fields) NewHelper(Mock<IFieldBiz> fieldBiz)
        {
            var connection = new Mock<IConnectionHelper>();
            connection.Setup(c => c.ProviderType).Returns(DataProvider.SqlServer);
            var indexData = new Mock<IIndexDataAccess>();
            indexData.Setup(d => d.GetDbType(It.IsAny<int>())).Returns<int>(t => t == 3 ? DbType.Int32 : t == 7 ? DbType.DateTime : DbType.String);
            var helper = new IndexScriptHelpers(fieldBiz.Object, indexData.Object, connection.Object, new FileStorageBiz());
            helper.SetupTemplatesPath(Templates, null);
            var fields = new IndexFieldCollection(connection.Object);
            return (helper, fields);
        }

        [Fact]
        public void CreateIndexScript_NewDefaultApplication_WritesTablesProceduresVersionAndFulltextFromTheTemplates()
        {
            var fieldBiz = new Mock<IFieldBiz>();
            var (helper, fields) = NewHelper(fieldBiz);
            var indexData = new Mock<IIndexDataAccess>();
            indexData.Setup(d => d.GetDbType(It.IsAny<int>())).Returns<int>(t => t == 3 ? DbType.Int32 : DbType.String);
            fields.Add("CPF", "Cpf", 200, 20, 0, 0, ComparisonOperatorTypes.equal, true, false, false, null, null, null, indexData.Object);
            fields.Add("NUM", "Numero", 3, 0, 0, 0, ComparisonOperatorTypes.equal, true, false, false, null, null, null, indexData.Object);
            var folder = ProgramRunner.NewFolder();

            helper.CreateIndexScript("APP", folder, fields, false, true, true, ApplicationType.Default, true);

            var script = File.ReadAllText(Path.Combine(folder, helper.ScriptFileName));
            Assert.Matches(@"^APP_\d{8}_\d{4}_SQL_IndexScript\.sql$", helper.ScriptFileName);
            Assert.DoesNotMatch(@"\{[A-Za-z0-9_]+\}", script);
            foreach (var part in new[] { "CREATE TABLE [dbo].[APP_SYSTEM]", "[IDXQUEUE_ID] [int] NOT NULL", "CREATE TABLE [dbo].[APP_DATA]", "CPF", "CREATE TABLE [dbo].[APP_FILES_VERSION]",
                "APP_DATA_CATALOG", "[vw_APP_FullText]", "spSave_APP_IdxSystem", "spSave_APP_IdxFieldData", "@pCPF", "spGet_APP_DocumentFulltext", "' Cpf: ' + ISNULL(CPF, '')" })
                Assert.Contains(part, script);
            Assert.DoesNotContain("spSave_APP_IndexPool", script);
            // every per-application procedure that 010's DataAccess classes call for a default application
            foreach (var proc in ("Idx IndexFieldData IndexFieldDataById IndexFieldDataService IndexFieldDataId IndexByPermission IndexSystem IndexData IndexesDeleted BlockedUser IndexesStatus " +
                "DocumentFreetext DocumentFulltext IdxFileVersion FilesCover").Split(' ').Select(n => "spGet_APP_" + n)
                .Concat("spSave_APP_IdxSystem spSave_APP_IdxFieldData spUpd_APP_IdxStatus spBlockUnBlock_APP_System spSave_APP_IdxFile spIns_APP_IndexFilesData spSave_APP_IdxFileVersion spSave_APP_IdxFileRollbackVersion spIns_APP_IndexLog spIns_APP_Flow spUpd_APP_FlowCodFlowExecute spIns_APP_FilesCover spUpd_APP_FilesCover spDel_APP_FilesCover spDel_APP_PhysicalFileCover".Split(' ')))
                Assert.Contains("[dbo].[" + proc + "]", script);
        }

        [Fact]
        public void CreateIndexScript_PoolApplication_FillsTheDirectoryLevels()
        {
            var fieldBiz = new Mock<IFieldBiz>();
            var (helper, fields) = NewHelper(fieldBiz);
            var indexData = new Mock<IIndexDataAccess>();
            indexData.Setup(d => d.GetDbType(It.IsAny<int>())).Returns(DbType.String);
            fields.Add("DirectoryLevel_1", "Nivel 1", 200, 100, 0, 0, ComparisonOperatorTypes.equal, true, false, false, null, null, null, indexData.Object);
            fields.Add("DirectoryLevel_2", "Nivel 2", 200, 100, 0, 0, ComparisonOperatorTypes.equal, true, false, false, null, null, null, indexData.Object);
            fields.Add("FILENAME", "Arquivo", 200, 100, 0, 0, ComparisonOperatorTypes.equal, true, false, false, null, null, null, indexData.Object);
            var folder = ProgramRunner.NewFolder();

            helper.CreateIndexScript("POOL", folder, fields, false, false, false, ApplicationType.Pool, false);
            var script = File.ReadAllText(Path.Combine(folder, helper.ScriptFileName));
            Assert.Contains("[OWNER_ID] [int] NOT NULL", script);
            Assert.Contains("spSave_POOL_IndexPool", script);
            Assert.Contains("ISNULL( DirectoryLevel_1, '') + ISNULL('\\' + DirectoryLevel_2, '')", script);
            Assert.Contains("@pDirectoryLevel_2 IS NULL", script);
            foreach (var proc in ("spGet_POOL_IndexByDirectory spGet_POOL_IndexPool spGet_POOL_Recents spGet_POOL_IndexPoolInfo spGet_POOL_Deleted spGet_POOL_TotalFiles spGet_POOL_AllFileByPath spGet_POOL_AllContentByPath " +
                "spCheck_POOL_Level spDel_POOL_MyDocuments spRestore_POOL_MyDocuments spSave_POOL_Path spSave_POOL_PathFolder spDel_POOL_MyDocumentsFolder spUpd_POOL_RenameMyDocument spSave_POOL_IndexOwner " +
                "spSave_POOL_PathOwner spSave_POOL_Observation spRestore_POOL_Path spGet_POOL_MyDocumentFulltext spGet_POOL_MyDocumentFreetext spSave_POOL_IdxFile spIns_POOL_IndexLog").Split(' '))
                Assert.Contains("[dbo].[" + proc + "]", script);
            Assert.DoesNotContain("POOL_SYSTEM] SET IDXQUEUE_ID", script);
            Assert.DoesNotMatch(@"\{[A-Za-z0-9_]+\}", script);
        }
    
        [Fact]
        public void CreateWatcherProcedureScript_FiltersByFieldDaysOrDocumentTypeTemporality()
        {
            var (helper, _) = NewHelper(new Mock<IFieldBiz>());
            var folder = ProgramRunner.NewFolder();
            var watched = new WatcherFieldCollection { new WatcherFieldEntity { FieldName = "VENC", FieldAlias = "Vencimento", Operator = "=" },
                new WatcherFieldEntity { FieldName = "IND_INSERTDATE", Operator = "<=", ByDocType = true } };

            helper.CreateWatcherProcedureScript("APP", folder, watched, 12, 5, "DESC");

            var script = File.ReadAllText(Path.Combine(folder, helper.ScriptFileName));
            Assert.Contains("[dbo].[spGet_APP_Documents12]", script);
            Assert.Contains("@pVENC", script.Substring(0, script.IndexOf("AS\n")));
            Assert.Contains("(VENC >= DATEADD(dd, (-1 *  ' +CONVERT(VARCHAR(30),@pVENC) +N' ), ' + CONVERT(VARCHAR(30),@currentDate) + N')  + '00:00:00' AND VENC <= DATEADD(dd,", script);
            Assert.Contains("IND_INSERTDATE <= DATEADD(dd, (-1 * DOCTYPE.DOCTYPE_TEMPORALITY_DAY), GETDATE()) AND  S.IND_DELETED = 0 ORDER BY S.IND_INSERTDATE DESC", script);
            Assert.Contains("SELECT TOP(5) S.IND_ID", script);
            Assert.DoesNotContain("@pIND_INSERTDATE", script);
            Assert.DoesNotMatch(@"\{[A-Za-z0-9_]+\}", script);

            helper.CreateWatcherProcedureScript("APP", folder, new WatcherFieldCollection(), 13, null, null);
            script = File.ReadAllText(Path.Combine(folder, helper.ScriptFileName));
            Assert.Contains("SELECT  S.IND_ID, NOFIELDUSER FROM", script);
            Assert.Contains("S.IND_DELETED = 0 ';", script);
        }

        [Fact]
        public void CreateApplicationMigrateScript_CopiesTheApplicationAsInsertsAndItsStructure_IntoScriptDbCopy()
        {
            var content = ProgramRunner.NewFolder() + "/";
            var templates = Path.GetFullPath(Path.Combine(Templates, ".."));
            foreach (var file in Directory.GetFiles(templates, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(content, "Templates", file.Substring(templates.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            var field = new DataTable();
            foreach (var c in "FLD_ID FLD_NAME FLD_ALIAS FLD_DESCRIPTION FLD_DATATYPE FLD_LENGTH FLD_PRECISION FLD_SERIALIZEFILE FLD_SCALE FLD_ZOOMACTIVATED FLD_POSITION_BOTTOM FLD_POSITION_TOP FLD_POSITION_LEFT FLD_POSITION_RIGHT FLD_ORDER PICKLIST_ID FLD_MASK FLD_SAVEMASK FLD_WIDTH FLD_OPERATOR FLD_IGNORESYMBOLS PICK_IDFIELD PICK_DISPFIELD PICK_SELECTSTRING PICK_SELECTTYPE".Split(' '))
                field.Columns.Add(c);
            field.Rows.Add("1", "CPF", "O'Cpf", "doc", "200", "20", "0", "0", "0", "0", "0", "0", "0", "0", "1", null, null, "0", "100", "1", "0", null, null, null, "0");
            var connection = new Mock<IConnectionHelper>();
            connection.Setup(c => c.ProviderType).Returns(DataProvider.SqlServer);
            var db = new Mock<Fenbeto.Connection.IFenbetoConnection>();
            db.Setup(c => c.Execute(It.IsAny<DataTable>(), It.IsAny<string>())).Returns<DataTable, string>((d, q) => q.Contains("FROM FIELD") ? field : null);
            connection.Setup(c => c.FenbetoConnection).Returns(db.Object);
            var indexData = new Mock<IIndexDataAccess>();
            indexData.Setup(d => d.GetDbType(It.IsAny<int>())).Returns(DbType.String);
            var app = new Mock<IApplicationBiz>();
            app.SetReturnsDefault(new Fenbeto.Econtent.Ecm.Library.Application.Entities.ApplicationEntity { Id = 5 });
            app.SetReturnsDefault(new Fenbeto.Econtent.Ecm.Library.Application.Entities.ApplicationDetailsEntity { Name = "Contratos", Alias = "Contratos", ApplicationTypeId = 1, VersionControl = true, Fulltext = true });
            var storage = new Mock<Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces.IStorageBiz>();
            storage.SetReturnsDefault(new Fenbeto.Econtent.Ecm.Library.Application.Entities.StorageCollection());
            var parameters = new Mock<Fenbeto.Econtent.Ecm.Library.Parameter.Helpers.Interfaces.IParameterHelper>();
            parameters.Setup(p => p.StorageDefaultPath).Returns("/storage");
            T Empty<T, TC>() where T : class where TC : new() { var m = new Mock<T>(); m.SetReturnsDefault(new TC()); return m.Object; }
            var helper = new ApplicationScriptHelper(app.Object, storage.Object, Mock.Of<Fenbeto.Econtent.Ecm.Library.PickList.Business.Interfaces.IPickListAutoFilterBiz>(),
                Mock.Of<Fenbeto.Econtent.Ecm.Library.PickList.Business.Interfaces.IPickListQueryFieldBiz>(), Mock.Of<Fenbeto.Econtent.Ecm.Library.PickList.Business.Interfaces.IPickListQueryBiz>(),
                Empty<IDocumentGroupBiz, Fenbeto.Econtent.Ecm.Library.Application.Entities.DocumentGroupCollection>(), Mock.Of<IDocumentTypeBiz>(),
                Empty<IQueueBiz, Fenbeto.Econtent.Ecm.Library.Application.Entities.QueueCollection>(), Empty<ISituationDocumentBiz, Fenbeto.Econtent.Ecm.Library.Application.Entities.SituationDocumentCollection>(),
                Empty<IPendencyBiz, Fenbeto.Econtent.Ecm.Library.Application.Entities.PendencyCollection>(), Empty<Fenbeto.Econtent.Ecm.Library.Process.Business.Interfaces.IProcessBiz, Fenbeto.Econtent.Ecm.Library.Process.Entities.ProcessCollection>(),
                Mock.Of<Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces.IProcessProfileBiz>(), Mock.Of<Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces.IProfileBiz>(),
                Empty<Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces.IAccessGroupBiz, Fenbeto.Econtent.Ecm.Library.User.Entities.AccessGroupCollection>(), connection.Object, indexData.Object,
                new IndexScriptHelpers(new Mock<IFieldBiz>().Object, indexData.Object, connection.Object, new FileStorageBiz()), parameters.Object);

            helper.Load("CTR", "NEW", 2, 3, 4, 7, "ana", content);
            var script = helper.CreateApplicationMigrateScript(false);

            var copies = Directory.GetFiles(Path.Combine(content, "Application", "NEW", "ScriptDB", "Copy"));
            Assert.Equal(2, copies.Length);
            Assert.All(copies, f => Assert.Equal(script, File.ReadAllText(f)));
            Assert.Single(Directory.GetFiles(Path.Combine(content, "Application", "NEW", "ScriptDB"), "NEW_*_SQL_IndexScript.sql"));
            foreach (var part in new[] { "Application Code: CTR", "New Application Code: NEW", "Contratos", "'O''Cpf'", "/storage/NEW", "STOR_NEW", "CREATE TABLE [dbo].[NEW_DATA]", "CREATE TABLE [dbo].[NEW_FILES_VERSION]", "[dbo].[spSave_NEW_IdxSystem]", "[vw_NEW_FullText]" })
                Assert.Contains(part, script);
            Assert.DoesNotMatch(@"\{[A-Za-z0-9_]+\}", script);
        }
    }

    /// <summary>Audit-log XML: what a save changed against the stored data, and the file/move logs.</summary>
    public class IndexLogXmlTests
    {
        [Fact]
        public void GenerateXml_MarksChangedValuesWithStar_UsingTheApplicationFieldAliasesAndTypes()
        {
            // the web site's default path Content\Application\{code}\XML\fenbetoGeneral.xml: on Linux File.Exists takes it as one name and
            // XDocument.Load reads \ as /, so the file is made at both
            var site = ProgramRunner.NewFolder() + "/";
            Directory.CreateDirectory(site + "Content/Application/APP/XML");
            File.WriteAllText(site + "Content/Application/APP/XML/fenbetoGeneral.xml", "<eContent><structure><fields>" +
                "<field name=\"NOME\" alias=\"Nome\" dataType=\"string\"/><field name=\"VENC\" alias=\"Vencimento\" dataType=\"datetime\"/>" +
                "<field name=\"ATIVO\" alias=\"Ativo\" dataType=\"bool\"/><field name=\"PAGO\" alias=\"Pago\" dataType=\"bool\"/></fields></structure></eContent>");
            File.Copy(site + "Content/Application/APP/XML/fenbetoGeneral.xml", site + @"Content\Application\APP\XML\fenbetoGeneral.xml");
            var domain = HelperTests.RunWithAppSettings(BuildSaveLog, "site", site);
            var xml = XElement.Parse((string)domain.GetData("xml"));
            AppDomain.Unload(domain);

            Assert.Equal(new[] { "Nome=ana", "Vencimento=25/12/2020", "*Ativo=Não", "Pago=Sim", "*OUTRO=x" },
                xml.Element("fields").Elements().Select(f => (string)f.Attribute("alias") + "=" + (string)f.Attribute("value")));
            Assert.Equal("a.pdf|/s/a.pdf|10", string.Join("|", xml.Element("files").Element("file").Attributes().Select(a => a.Value)));
            Assert.Equal("sistema 1.0", (string)xml.Element("singleMessage"));

            // the Windows service (a token in its settings) doesn't read the site's field list: names, and values compared as text
            domain = HelperTests.RunWithAppSettings(BuildSaveLog, "site", site, "token", "servico");
            xml = XElement.Parse((string)domain.GetData("xml"));
            AppDomain.Unload(domain);
            Assert.Equal(new[] { "NOME", "*VENC", "*ATIVO", "*PAGO", "*OUTRO" }, xml.Element("fields").Elements().Select(f => (string)f.Attribute("alias")));
        }

        private static void BuildSaveLog()
        {
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appPath", System.Configuration.ConfigurationManager.AppSettings["site"]);
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("pt-BR");
            var old = new DataTable();
            foreach (var c in "NOME ATIVO PAGO OUTRO".Split(' ')) old.Columns.Add(c);
            old.Columns.Add("VENC", typeof(DateTime));
            old.Rows.Add("ANA", "sim", "Sim", "y", new DateTime(2020, 12, 25));
            var input = new IndexSystemInputEntity { ApplicationCode = "APP" };
            input.SetFieldDataCollection(new IndexFieldDataCollection { new IndexFieldDataEntity("NOME", "ana"), new IndexFieldDataEntity("VENC", "25/12/2020"),
                new IndexFieldDataEntity("ATIVO", "0"), new IndexFieldDataEntity("PAGO", "1"), new IndexFieldDataEntity("OUTRO", "x") });
            var files = new IndexSourceFileCollection();
            files.Add("/s/a.pdf", "a.pdf", 10, "ana", 1, null);
            input.SetSourceFileCollection(files);
            AppDomain.CurrentDomain.SetData("xml", new IndexLogXmlHelper().GenerateXml(null, input, old, "sistema 1.0"));
        }

        [Fact]
        public void FileSearchAndMoveLogs_KeepTheirRules()
        {
            var log = new IndexLogXmlHelper();
            var search = XElement.Parse(log.GenerateSearchDocumentXml(new IndexFieldDataCollection { new IndexFieldDataEntity("UF", "SP"), new IndexFieldDataEntity("CID", "1", "Santos") }));
            Assert.Equal(new[] { "SP", "Santos" }, search.Elements("filter").Select(f => (string)f.Attribute("display")));

            var current = new IndexSourceFileCollection();
            current.Add("/s/a2.pdf", "a.pdf", 20, "ana", 1, 2);
            var returned = new IndexSourceFileCollection();
            returned.Add("/s/a1.pdf", "a.pdf", 10, "ana", 1, 1);
            var rollback = XElement.Parse(log.GenerateVersionRollbackControlXml(current, returned, 1));
            Assert.Equal("/s/a2.pdf", (string)rollback.Element("currentFiles").Element("file").Attribute("path"));
            Assert.Equal("1", (string)rollback.Element("returnedFiles").Element("file").Attribute("fileVersion"));
            Assert.Equal("2", (string)XElement.Parse(log.GenerateVersionControlXml(current, returned)).Element("currentFiles").Element("file").Attribute("version"));

            var download = XElement.Parse(log.GenerateDownloadMyDocumentFileXml(new[] { "a.pdf|10", "b.txt|3" }, "Baixar"));
            Assert.Equal(new[] { "a.pdf:10", "b.txt:3" }, download.Element("files").Elements().Select(f => (string)f.Attribute("aliasFile") + ":" + (string)f.Attribute("fileSize")));

            // a received item has no old path; a folder moved to another user is named as a folder
            Assert.Null(XElement.Parse(log.GenerateMoveXml("/ana/a", "/bia/a", true)).Element("oldPath"));
            Assert.Equal("/ana/a", (string)XElement.Parse(log.GenerateMoveXml("/ana/a", "/bia/a", false)).Element("oldPath"));
            var moved = XElement.Parse(log.GenerateMoveToUserXml("Contratos", new Fenbeto.Econtent.Ecm.Library.User.Entities.UserLoggedEntity(null) { Name = "Ana", LogOn = "ana" },
                new Fenbeto.Econtent.Ecm.Library.User.Entities.UserEntity { Name = "Bia", LogOn = "bia" }, true));
            Assert.Equal(new[] { "folderName:Contratos", "user:Ana (ana)", "newOwner:Bia (bia)" }, moved.Elements().Select(e => e.Name + ":" + e.Value));

            var mail = XElement.Parse(log.GenerateSendMailXml(new[] { "a@x", "b@x" }, null, false, null));
            Assert.Equal("a@x, b@x", (string)mail.Element("to"));
            Assert.Null(mail.Element("mailFiles"));
        }

        [Fact]
        public void GenerateIndexRestoreXml_ListsTheDocumentsFilesDeletedOnesIncluded()
        {
            var files = new DataTable();
            foreach (var c in "IDXIMG_ALIASFILE IDXIMG_CHILDPATH IDXIMG_FILESIZE".Split(' ')) files.Columns.Add(c);
            files.Rows.Add("a.pdf", "/s/1/a.pdf", "10");
            files.Rows.Add("b.pdf", "/s/1/b.pdf", "20");
            int? count;
            var data = new Mock<IIndexFileDataAccess>();
            data.Setup(d => d.Get(null, 42, null, "APP", Fenbeto.Econtent.Ecm.Library.ResultType.Full, true, out count, null)).Returns(files);

            var xml = XElement.Parse(new IndexRestoreXmlHelper(data.Object).GenerateIndexRestoreXml(42, 3, "APP", null));

            Assert.Equal(new[] { "a.pdf /s/1/a.pdf 10", "b.pdf /s/1/b.pdf 20" }, xml.Element("files").Elements("file").Select(f => string.Join(" ", f.Attributes().Select(a => a.Value))));
        }
    }
}
