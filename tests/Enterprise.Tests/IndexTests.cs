using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Fenbeto.Connection.Enums;
using Fenbeto.Connection.Helpers;
using Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using Fenbeto.Econtent.Ecm.Library.Index.Entities.Index.Entities;
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Index.Helpers;
using Fenbeto.Econtent.Ecm.Library.IO.Business;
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
            app.SetReturnsDefault(new Fenbeto.Econtent.Ecm.Library.Application.Entities.ApplicationDetailsEntity { Name = "Contratos", Alias = "Contratos", ApplicationTypeId = 1, VersionControl = true });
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
            foreach (var part in new[] { "Application Code: CTR", "New Application Code: NEW", "Contratos", "'O''Cpf'", "/storage/NEW", "STOR_NEW", "CREATE TABLE [dbo].[NEW_DATA]", "CREATE TABLE [dbo].[NEW_FILES_VERSION]", "[dbo].[spSave_NEW_IdxSystem]" })
                Assert.Contains(part, script);
            Assert.DoesNotMatch(@"\{[A-Za-z0-9_]+\}", script);
        }
    }
}
