using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Web;
using Fenbeto.Connection.Helpers.v2;
using Fenbeto.Econtent.Ecm.Library;
using Fenbeto.Econtent.Ecm.Library.Application.Business;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Index.Business;
using Fenbeto.Econtent.Ecm.Library.Index.DataAccess;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Index.Helpers;
using Fenbeto.Econtent.Ecm.Library.IO.Aspose;
using Fenbeto.Econtent.Ecm.Library.IO.Aspose.Interfaces;
using Fenbeto.Econtent.Ecm.Library.IO.Business;
using Fenbeto.Econtent.Ecm.Library.IO.Enums;
using Fenbeto.Econtent.Ecm.Library.IO.PdfSharp;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using Fenbeto.Security.Criptography;
using Moq;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// 010's jobs as its caller joins them, against the PostgreSQL that .ci/run starts: the seeded application DEF
    /// (fields NOME, VALOR, EMISSAO; its tables and per-application procedures made by create_index_application in
    /// database/tables_index.sql), files kept on disk through 007's StorageBiz.
    /// </summary>
    public class IndexDbTests : IDisposable
    {
        private static readonly ConnectionHelperSingleTenant Connection = new ConnectionHelperSingleTenant();
        private static readonly CommonLogInformation LogInfo = new CommonLogInformation(false, "estacao", "127.0.0.1", "http://localhost/");
        private static readonly IndexLogXmlHelper LogXml = new IndexLogXmlHelper();
        private static readonly IndexLogDataAccess LogDataAccess = new IndexLogDataAccess(Connection, LogXml);
        private static readonly IndexLogBiz LogBiz = new IndexLogBiz(LogDataAccess);
        private static readonly StorageBiz StorageBiz = new StorageBiz(new StorageDataAccess(Connection), new FileStorageBiz());
        private static readonly IndexFileDataAccess FileDataAccess = new IndexFileDataAccess(Connection, new IndexContentData(Connection), LogDataAccess, LogXml);
        private static readonly IndexFileBiz FileBiz = new IndexFileBiz(Connection, FileDataAccess, StorageBiz, null, LogXml, LogBiz,
            new FileStorageBiz(), new ImageBiz(new FileStorageBiz()), null, null, new PdfSharpDocument(), null);
        private static readonly IndexDataAccess IndexDataAccess = new IndexDataAccess(Connection, new FieldBiz(new FieldDataAccess(Connection)), LogDataAccess,
            new QueueBiz(new QueueDataAccess(Connection)), new SituationDocumentBiz(new SituationDocumentDataAccess(Connection)),
            new PendencyBiz(new PendencyDataAccess(Connection)), FileBiz, LogDataAccess, LogXml, new IndexRestoreXmlHelper(FileDataAccess));
        private static readonly IndexBiz IndexBiz = new IndexBiz(IndexDataAccess, null, FileBiz, LogXml, LogDataAccess, StorageBiz, Connection, FileDataAccess, LogBiz, null);

        public void Dispose() => HttpContext.Current = null;

        private static object Scalar(string sql) => Connection.FenbetoConnection.Execute<object>(null, sql);

        private static int AppId(string code) => Convert.ToInt32(Scalar($"select app_id from application where app_code = '{code}'"));

        /// <summary>A user of its own (in the seeded "Administradores" group) and a storage folder of its own for DEF (the
        /// last storage is the one files go to).</summary>
        private static UserLoggedEntity NewUser()
        {
            var login = "u" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var id = Convert.ToInt32(Scalar($"insert into users (user_login, user_name) values ('{login}', 'Usuário {login}') returning user_id"));
            Scalar($"insert into accessgroup_users select accgrp_id, {id} from access_group where accgrp_name = 'Administradores'");
            return new UserLoggedEntity(null) { Id = id, LogOn = login, Name = "Usuário " + login };
        }

        private static string NewStorage(int app)
        {
            var root = ProgramRunner.NewFolder();
            StorageBiz.Save(null, "Disco", "disco", null, root, "0001", 1, 100, 0, 0, true, false, null, app);
            return root;
        }

        private static string NewSource(string name, string text)
        {
            var path = Path.Combine(ProgramRunner.NewFolder(), name);
            File.WriteAllText(path, text);
            return path;
        }

        private static long SaveDocument(int app, UserLoggedEntity user, string nome, string valor, params string[] files)
        {
            var input = new IndexSystemInputEntity { DocumentTypeId = Convert.ToInt32(Scalar("select doctype_id from documenttype where doctype_name = 'Contrato'")),
                QueueId = Convert.ToInt32(Scalar("select min(idxqueue_id) from idxqueue")), SituationId = Convert.ToInt32(Scalar("select min(idxsitdoc_id) from idxsituationdoc")),
                PendencyId = Convert.ToInt32(Scalar("select min(pndrsn_id) from pendreason")), Machine = "estacao", RemoveSource = false };
            var fields = new IndexFieldDataCollection();
            fields.Add("NOME", nome);
            fields.Add("VALOR", valor);
            input.SetFieldDataCollection(fields);
            var sources = new IndexSourceFileCollection();
            foreach (var file in files)
                sources.Add(file, Path.GetFileName(file), new FileInfo(file).Length, user.LogOn, 1, null);
            input.SetSourceFileCollection(sources);
            return IndexBiz.Save(input, app, "DEF", user, LogTypes.ImportDocument, LogInfo);
        }

        [Fact]
        public void Documents_SaveWithFieldsAndFiles_Get_UpdateField_ChangeType_Lock_DeleteRestore()
        {
            var app = AppId("DEF");
            var user = NewUser();
            var root = NewStorage(app);
            var nome = "Contrato " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var id = SaveDocument(app, user, nome, "150.5", NewSource("a.txt", "primeiro"), NewSource("b.txt", "segundo"));

            var data = IndexBiz.GetFieldData(new DataTable(), id, app, "DEF", user);
            Assert.Equal(new object[] { nome, 150.5m, "Contrato", "estacao" },
                new[] { data.Rows[0]["NOME"], data.Rows[0]["VALOR"], data.Rows[0]["DOCTYPE_NAME"], data.Rows[0]["IND_MACHINE"] });
            var files = FileBiz.GetByIndex(new IndexFileCollection(), id, app, "DEF", ResultType.One);
            Assert.Equal(new[] { "a.txt", "b.txt" }, files.Cast<IndexFileEntity>().Select(f => f.AliasFile));
            Assert.Equal("segundo", File.ReadAllText(Path.Combine(root, files.Cast<IndexFileEntity>().Last().ChildPath)));

            IndexBiz.UpdateIndexField(id, "DEF", "VALOR", "99", "DECIMAL", user, LogTypes.EditDocument, LogInfo);
            IndexBiz.ChangeIndexType(id, 2, "DEF");
            data = IndexBiz.GetFieldData(new DataTable(), id, app, "DEF", user);
            Assert.Equal(new object[] { 99m, 2 }, new[] { data.Rows[0]["VALOR"], data.Rows[0]["INDTYPE_ID"] });

            int count;
            var search = new IndexFieldDataCollection();
            search.Add("NOME", nome.Substring(2));
            var found = IndexDataAccess.GetFieldData(search, null, app, "DEF", user.Id, null, false, null, null, new Filter(1, 10), null, null, null, null, out count, null);
            Assert.Equal(new object[] { 1, id }, new object[] { count, Convert.ToInt64(found.Rows[0]["IND_ID"]) });

            var owner = new UserEntity { Id = user.Id, Name = user.Name, LogOn = user.LogOn };
            IndexBiz.BlockDocument(id, "DEF", owner, user, LogInfo);
            Assert.True(IndexBiz.IsBlocked(id, "DEF"));
            Assert.Equal(user.LogOn, IndexBiz.GetBlockedUser(id, "DEF"));
            IndexBiz.UnBlockDocument(id, "DEF", owner, user, LogInfo);
            Assert.False(IndexBiz.IsBlocked(id, "DEF"));
            Assert.False(IndexBiz.IsBlocked(id, "DEF", user));

            IndexBiz.Delete(id, app, "DEF", user, false, LogTypes.RemovalDocumentLogic, LogInfo);
            Assert.Equal(0, IndexDataAccess.GetFieldData(search, null, app, "DEF", user.Id, null, false, null, null, new Filter(1, 10), null, null, null, null, out count, null).Rows.Count);
            Assert.Contains(id, IndexBiz.GetDeleted(0, 100, null, null, null, app, "DEF", user).Tables[0].Rows.Cast<DataRow>().Select(r => Convert.ToInt64(r["IND_ID"])));
            IndexBiz.Restore(id, app, "DEF", user, LogInfo);
            Assert.Equal(1, IndexDataAccess.GetFieldData(search, null, app, "DEF", user.Id, null, false, null, null, new Filter(1, 10), null, null, null, null, out count, null).Rows.Count);

            int? total;
            var log = LogBiz.Get(new IndexLogCollection(), id, null, null, null, null, new Filter(1, 50), app, "DEF", out total);
            Assert.True(total >= 5);
        }

        /// <summary>The user's token as the web layer holds it (HttpContext.Current.User.Identity.Name), which the
        /// DataAccess classes read back with UserLoggedEntity.</summary>
        private static void WebUser(UserLoggedEntity user)
        {
            var xml = $"<User><Id>{user.Id}</Id><Name>{user.Name}</Name><LogOn>{user.LogOn}</LogOn><DisplayLogon>{user.LogOn}</DisplayLogon>" +
                "<Active>true</Active><PermissionToken /><CompanyId>1</CompanyId><CompanyAlias>FENBETO</CompanyAlias></User>";
            UserTests.NewWebRequest();
            HttpContext.Current.User = new GenericPrincipal(new GenericIdentity(new TripleDESText(null).Encrypt(xml)), new string[0]);
        }

        private static IndexFileEntity[] Files(long id, int app) =>
            FileBiz.GetByIndex(new IndexFileCollection(), id, app, "DEF", ResultType.One).Cast<IndexFileEntity>().ToArray();

        private static string Pdf(int pages)
        {
            var path = Path.Combine(ProgramRunner.NewFolder(), "doc.pdf");
            using (var document = new PdfDocument())
            {
                for (var i = 0; i < pages; i++) document.AddPage();
                document.Save(path);
            }
            return path;
        }

        [Fact]
        public void Files_AddAtEndAndBefore_Reorder_Alias_NewVersionRollbackDiscard_Overwrite_Delete()
        {
            var app = AppId("DEF");
            var user = NewUser();
            NewStorage(app);
            var id = SaveDocument(app, user, "Arquivos", "1", NewSource("a.txt", "a1"), NewSource("b.txt", "b"));

            var cId = FileBiz.AddFile(id, NewSource("c.txt", "c"), false, "c.txt", 1, user.LogOn, 1, app, "DEF", user, LogTypes.AddFileDocument, null, "end", LogInfo);
            var before = new IndexSourceFileCollection();
            before.Add(NewSource("d.txt", "d"), "d.txt", 1, user.LogOn, 1, null);
            FileBiz.AddFilesBefore(id, before, app, "DEF", user, LogTypes.AddFileDocument, LogInfo);
            Assert.Equal(new[] { "d.txt", "a.txt", "b.txt", "c.txt" }, Files(id, app).Select(f => f.AliasFile));
            FileBiz.REOrder(id, new[] { cId }, 2, app, "DEF", user, LogTypes.ReorderDocument, LogInfo);
            Assert.Equal(new[] { "d.txt", "c.txt", "a.txt", "b.txt" }, Files(id, app).Select(f => f.AliasFile));
            Assert.Equal(4, FileBiz.GetIndexFileCount(id, "DEF"));

            WebUser(user);
            var a = Files(id, app)[2];
            FileBiz.UpdateFileAlias(id, a.Id, "DEF", "a.txt", "contrato.txt", LogInfo);

            // A new version of the file: the old one is kept behind it, comes back by rollback, and is discarded.
            var newer = new IndexSourceFileCollection();
            newer.Add(NewSource("a2.txt", "a2"), "a2.txt", 2, user.LogOn, 1, 2);
            var a2 = FileBiz.NewFileVersion(newer, a.Id.ToString(), id, false, false, app, "DEF", user, LogTypes.AddNewFileVersion, LogInfo).Single();
            var version = FileBiz.GetFileVerion(a2, "DEF").Rows.Cast<DataRow>().Single();
            Assert.Equal("contrato.txt", version["IDXIMG_ALIASFILE"]);
            Assert.Equal(new[] { "d.txt", "c.txt", "b.txt", "a2.txt" }, Files(id, app).Select(f => f.AliasFile));
            var versionId = Convert.ToInt64(version["IDXIMGVRS_ID"]);
            Assert.Equal("a1", File.ReadAllText(FileBiz.GetFileFullPath(versionId, app, "DEF", true)));
            FileBiz.RollbackFileVersion(a2.ToString(), versionId.ToString(), id, 1, 1, app, "DEF", "http://localhost/", user, LogInfo);
            var restored = Files(id, app).Single(f => f.AliasFile == "contrato.txt");
            Assert.Equal("a1", File.ReadAllText(FileBiz.GetFileFullPath(restored.Id, app, "DEF")));
            Assert.DoesNotContain(Files(id, app), f => f.Id == a2);
            FileBiz.DiscardFileVersion(versionId, "contrato.txt", 1, null, id, app, "DEF", "http://localhost/", user, LogInfo);
            Assert.Equal(0, FileBiz.GetFileVerion(a2, "DEF").Rows.Count);

            // Files replaced: the new ones in, those given out (removed from the storage too); one file deleted.
            var replacing = new IndexSourceFileCollection();
            replacing.Add(NewSource("e.txt", "e"), "e.txt", 1, user.LogOn, 1, null);
            var removed = FileBiz.GetFiles(id, app, "DEF").Where(f => f.AliasFile == "d.txt" || f.AliasFile == "c.txt").ToArray();
            var toRemove = new IndexFilePrintCollection();
            foreach (var f in removed) toRemove.Add(f);
            FileBiz.OverwriteFiles(id, replacing, toRemove, app, "DEF", user, "http://localhost/", LogTypes.ReplaceFiles, LogInfo);
            Assert.Equal(new[] { "b.txt", "contrato.txt", "e.txt" }, Files(id, app).Select(f => f.AliasFile).OrderBy(n => n));
            Assert.False(File.Exists(removed[0].FullPath));
            FileBiz.Delete(Files(id, app).Single(f => f.AliasFile == "b.txt").Id, app, "DEF", false, false, LogTypes.RemovalFileLogic, user, LogInfo);
            Assert.Equal(2, FileBiz.GetIndexFileCount(id, "DEF"));

            int? total;
            var logTypes = LogBiz.Get(new IndexLogCollection(), id, null, null, null, null, new Filter(1, 50), app, "DEF", out total)
                .Cast<IndexLogEntity>().Select(l => l.LogTypeId).ToList();
            Assert.Contains((int)LogTypes.RenameFileAlias, logTypes);
            Assert.Contains((int)LogTypes.RollbackFileVersion, logTypes);
        }

        private delegate Stream Merge((string, FileExtension, string)[] files, out int pages, string pageTranslated);

        /// <summary>Thumbnails (appSetting ThumbWidth, in a domain of their own), then a PDF's footer filled from the
        /// document's fields and the files merged for printing, through 011's converter (the footers it is handed are
        /// noted on the way).</summary>
        [Fact]
        public void Files_Thumbnails_PdfFooterFromFields_MergeToPrint()
        {
            var app = AppId("DEF");
            var user = NewUser();
            NewStorage(app);
            var png = Path.Combine(ProgramRunner.NewFolder(), "foto.png");
            using (var bitmap = new System.Drawing.Bitmap(200, 100)) bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            Environment.SetEnvironmentVariable("INDEX_THUMB_DOC", SaveDocument(app, user, "Miniatura", "1", png).ToString());
            Assert.Equal(40, (int)HelperTests.RunWithAppSettings(MakeThumbnails, "ThumbWidth", "40").GetData("width"));

            var id = SaveDocument(app, user, "Rodapé", "7.5", Pdf(2), NewSource("notas.xyz", "texto"));
            var footers = new List<string>();
            var real = new PdfAsposeFileConverter();
            var converter = new Mock<IPdfAsposeFileConverter>();
            converter.Setup(c => c.SetFooterPdf(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>()))
                .Returns((string path, string page, string footer) => { footers.Add(footer); return real.SetFooterPdf(path, page, footer); });
            converter.Setup(c => c.GetStreamPdfMergedSupportedFiles(It.IsAny<(string, FileExtension, string)[]>(), out It.Ref<int>.IsAny, It.IsAny<string>()))
                .Returns(new Merge(((string, FileExtension, string)[] files, out int pages, string page) => { footers.AddRange(files.Select(f => f.Item3)); return real.GetStreamPdfMergedSupportedFiles(files, out pages, page); }));
            var applications = new ApplicationBiz(new ApplicationDataAccess(Connection), null, null, null, new FileStorageBiz(), null);
            var fileBiz = new IndexFileBiz(Connection, FileDataAccess, StorageBiz, applications, LogXml, LogBiz, new FileStorageBiz(),
                new ImageBiz(new FileStorageBiz()), converter.Object, new DigitalSignatureBiz(new FileStorageBiz(), new PdfSharpDigitalSignatureBiz()), new PdfSharpDocument(), null);
            var files = fileBiz.GetFiles(id, app, "DEF");

            using (var footed = fileBiz.SetFooterPdf(files[0].FullPath, id, app, "DEF", "Documento {NOME} de {VALOR} {OUTRO}", user.Id, "Página", IndexBiz))
                Assert.Equal(2, PdfReader.Open(footed, PdfDocumentOpenMode.Import).PageCount);
            var printed = Path.Combine(ProgramRunner.NewFolder(), "impressao.pdf");
            var unsupported = fileBiz.MergeFilesToPrintPdf(files.ToArray(), printed, out var pages, out _, out var converted, app, "DEF",
                "Impresso: {NOME}", user.Id, "Página", IndexBiz).Item1;
            Assert.Equal(new[] { "Documento Rodapé de 7.5 ", "Impresso: Rodapé" }, footers.Where(f => f != null));
            Assert.Equal(new object[] { 2, 1, 2, "notas.xyz" }, new object[] { pages, converted, PdfReader.Open(printed, PdfDocumentOpenMode.Import).PageCount,
                unsupported.Single().GetType().GetProperty("FileName").GetValue(unsupported.Single()) });
            // Two files of the same document: each is printed with the footer.
            footers.Clear();
            fileBiz.MergeFilesToPrintPdf(new[] { files[0], files[0] }, printed, out pages, out _, out converted, app, "DEF", "Impresso: {NOME}", user.Id, "Página", IndexBiz);
            Assert.Equal(new[] { "Impresso: Rodapé", "Impresso: Rodapé" }, footers);
        }

        /// <summary>A page captured as 008 saves it (a JPEG written by System.Drawing, which libgdiplus reads back at 0 DPI),
        /// a PDF, a text and a Word file printed through 011's converter into one PDF: the page's size taken at 96 DPI, the
        /// text and Word files rendered to pages as 011 converts them to TIFF.</summary>
        [Fact]
        public void Files_CapturedJpegPdfTextAndWordFiles_PrintedIntoOnePdf()
        {
            var app = AppId("DEF");
            var user = NewUser();
            NewStorage(app);
            var jpg = Path.Combine(ProgramRunner.NewFolder(), "pagina.jpg");
            using (var bitmap = new System.Drawing.Bitmap(960, 480)) bitmap.Save(jpg, System.Drawing.Imaging.ImageFormat.Jpeg);
            var docx = Path.Combine(ProgramRunner.NewFolder(), "contrato.docx");
            FilesHelper.CreateZipFile(new Dictionary<string, string> {
                ["[Content_Types].xml"] = NewSource("t.xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>"
                    + "<Override PartName=\"/word/document.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml\"/></Types>"),
                ["_rels/.rels"] = NewSource("r.xml", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" "
                    + "Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"word/document.xml\"/></Relationships>"),
                ["word/document.xml"] = NewSource("d.xml", "<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body><w:p><w:r><w:t>Cláusula primeira</w:t></w:r></w:p></w:body></w:document>") }, docx);
            var id = SaveDocument(app, user, "Impressão", "1", jpg, Pdf(2), NewSource("notas.txt", "primeira linha\nsegunda linha"), docx);
            var fileBiz = new IndexFileBiz(Connection, FileDataAccess, StorageBiz, null, LogXml, LogBiz, new FileStorageBiz(), new ImageBiz(new FileStorageBiz()),
                new PdfAsposeFileConverter(), new DigitalSignatureBiz(new FileStorageBiz(), new PdfSharpDigitalSignatureBiz()), new PdfSharpDocument(), null);
            var printed = Path.Combine(ProgramRunner.NewFolder(), "impressao.pdf");

            var unsupported = fileBiz.MergeFilesToPrintPdf(fileBiz.GetFiles(id, app, "DEF").ToArray(), printed, out var pages, out _, out var converted, app, "DEF", null, user.Id, "Página", IndexBiz).Item1;

            var pdf = PdfReader.Open(printed, PdfDocumentOpenMode.Import);
            Assert.Equal((0, 4, 5, 5, 720.0, 360.0), (unsupported.Length, converted, pages, pdf.PageCount, pdf.Pages[0].Width.Point, pdf.Pages[0].Height.Point));
        }

        /// <summary>In a domain of its own: once System.Web is at work (IndexLogXmlHelper reads HttpRuntime when a
        /// document is saved) Mono reads the settings as a web application's, so the document is saved outside.</summary>
        private static void MakeThumbnails()
        {
            var fileBiz = new IndexFileBiz(Connection, FileDataAccess, StorageBiz, null, LogXml, LogBiz, new FileStorageBiz(),
                new ImageBiz(new FileStorageBiz()), null, null, new PdfSharpDocument(), new Fenbeto.Econtent.Ecm.Library.Parameter.Helpers.ParameterHelper());
            var thumbnail = fileBiz.GetThumbnails(long.Parse(Environment.GetEnvironmentVariable("INDEX_THUMB_DOC")), AppId("DEF"), "DEF").Single();
            using (var image = System.Drawing.Image.FromFile(thumbnail))
                AppDomain.CurrentDomain.SetData("width", image.Width);
        }

        [Fact]
        public void Flows_DocumentJoinedToAnExecution_ItsNumberSetByUid_Removed()
        {
            var app = AppId("DEF");
            var user = NewUser();
            NewStorage(app);
            var id = SaveDocument(app, user, "Fluxo", "1");
            var flows = new FlowBiz(new FlowDataAccess(Connection), IndexDataAccess);
            var execution = Guid.NewGuid();
            Func<object> number = () => Scalar($"select string_agg(codflowexecute::text, ',') from def_flow where codflowexecuteuid = '{execution}'");

            Assert.True(flows.Save(id, execution, null, Guid.NewGuid(), 3, "DEF", user, LogTypes.EditDocument, LogInfo));
            Assert.True(flows.UpdateCodFlowExecuteByUid(execution, "41", "DEF"));
            Assert.Equal("41", number());
            int count;
            var found = IndexDataAccess.GetFieldData(new IndexFieldDataCollection(), null, app, "DEF", user.Id, null, false, null, null, new Filter(1, 10), execution.ToString(), null, null, null, out count, null);
            Assert.Equal(new object[] { 1, id }, new object[] { count, Convert.ToInt64(found.Rows[0]["IND_ID"]) });
            Assert.Equal("CodFlowExecuteUidIsNull", Assert.Throws<Fenbeto.CustomException.FenbetoCustomException>(
                () => flows.Save(id, null, 1, null, null, "DEF", user, LogTypes.EditDocument, LogInfo)).Code);
            flows.Delete(id, user, LogTypes.EditDocument, LogInfo, execution);
            Assert.Null(number());
            Assert.False(flows.UpdateCodFlowExecuteByUid(execution, "42", "DEF"));
        }

        [Fact]
        public void Search_SignedFile_FlowTask_PageCount_OnlyTheMatchingDocument()
        {
            var app = AppId("DEF");
            var user = NewUser();
            NewStorage(app);
            var nome = "Critério " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var ids = new[] { SaveDocument(app, user, nome, "1", NewSource("a.txt", "a")), SaveDocument(app, user, nome, "2", NewSource("b.txt", "b")), SaveDocument(app, user, nome, "3") };
            FileBiz.AddFile(ids[0], NewSource("s.txt", "s"), false, "s.txt", 1, user.LogOn, 1, app, "DEF", user, LogTypes.AddFileDocument, null, "end", LogInfo, true);
            var task = Guid.NewGuid();
            new FlowBiz(new FlowDataAccess(Connection), IndexDataAccess).Save(ids[1], Guid.NewGuid(), null, task, 7, "DEF", user, LogTypes.EditDocument, LogInfo);
            Func<string, string, string, string, IEnumerable<long>> search = (name, value, taskUid, taskId) =>
            {
                var fields = new IndexFieldDataCollection();
                fields.Add("NOME", nome);
                if (name != null) fields.Add(name, value);
                int count;
                return IndexBiz.GetFieldData(new DataTable(), fields, null, app, "DEF", user, null, false, null, null, new Filter(1, 10), null, null, taskUid, taskId, out count)
                    .Rows.Cast<DataRow>().Select(r => Convert.ToInt64(r["IND_ID"])).ToArray();
            };
            Assert.Equal(new[] { ids[0] }, search("IDXIMG_SIGNED", "True", null, null));
            Assert.Equal(new[] { ids[1], ids[2] }, search("IDXIMG_SIGNED", "False", null, null));
            Assert.Equal(new[] { ids[1] }, search(null, null, task.ToString(), null));
            Assert.Equal(new[] { ids[1] }, search(null, null, null, "7"));
            var pages = new IndexFieldDataCollection();
            pages.Add("NOME", nome);
            pages.Add("IND_PAGECOUNT", "2");
            Assert.Equal(new[] { ids[0] }, IndexBiz.GetFieldDataId(pages, app, "DEF", user, 10));
        }

        [Fact]
        public void MyDocuments_FileSavedInAFolder_Listed_MovedToAnotherFolder_DeletedAndRestored()
        {
            var pool = AppId("POOL");
            var user = NewUser();
            user.PoolCode = "POOL";
            user.PoolId = pool;
            NewStorage(pool);
            var docs = new MyDocumentsBiz(new MyDocumentsDataAccess(Connection, new FieldBiz(new FieldDataAccess(Connection)), LogDataAccess, LogXml),
                FileDataAccess, Connection, FileBiz, LogXml, LogDataAccess, LogBiz, null, null, StorageBiz);
            Func<string, string[]> list = path => docs.Get(path, "POOL", user.Id, false, false).Rows.Cast<DataRow>()
                .Select(r => r["FILENAME"] == DBNull.Value ? r["IND_PATH"] + "\\" : r["FILENAME"].ToString()).ToArray();

            var id = docs.AddFile(@"Contratos\2024", "assinado", pool, "POOL", user.Id, "estacao", NewSource("recibo.txt", "recibo"), "recibo.txt", 6,
                IndexSources.MyDocumentEletronicSource, user, false, LogInfo);
            Assert.True(docs.CreateFullPath("Arquivo", null, pool, "POOL", user, user.Id, user.Id, "estacao", false, LogInfo));
            Assert.Equal(new[] { @"Arquivo\", @"Contratos\" }, list(""));
            Assert.Equal(new[] { @"Contratos\2024\" }, list("Contratos"));
            Assert.Equal(new[] { "recibo.txt" }, list(@"Contratos\2024"));
            var info = docs.GetIndexInfo(id, user.Id, "POOL").Rows[0];
            Assert.Equal(new object[] { @"Contratos\2024", "assinado" }, new[] { info["IND_PATH"], info["IND_OBSERVATION"] });
            Assert.Equal("recibo", File.ReadAllText(FileBiz.GetFiles(id, pool, "POOL")[0].FullPath));

            docs.MoveToDirectory(new[] { id }, @"Contratos\2024", "Arquivo", user.Id, "POOL", false, user, "http://localhost/", LogInfo);
            Assert.Empty(list(@"Contratos\2024"));
            Assert.Equal(new[] { "recibo.txt" }, list("Arquivo"));
            docs.CopyToDirectory(new[] { id }, "Arquivo", "Contratos", user, "estacao", "http://localhost/", LogInfo);
            var copy = Convert.ToInt64(docs.Get("Contratos", "POOL", user.Id, false, false).Rows.Cast<DataRow>().Single(r => r["FILENAME"].Equals("recibo.txt"))["IND_ID"]);
            Assert.NotEqual(FileBiz.GetFiles(id, pool, "POOL")[0].FullPath, FileBiz.GetFiles(copy, pool, "POOL")[0].FullPath);
            Assert.Equal("recibo", File.ReadAllText(FileBiz.GetFiles(copy, pool, "POOL")[0].FullPath));

            docs.Delete(new[] { id }, user.Id, "POOL", user, LogInfo);
            Assert.Empty(list("Arquivo"));
            Assert.Equal(new[] { id }, docs.GetDeleted(user.Id, "POOL").Rows.Cast<DataRow>().Select(r => Convert.ToInt64(r["IND_ID"])));
            docs.Restore(new[] { id }, user, "POOL", pool, "estacao", LogInfo);
            Assert.Equal(new[] { "recibo.txt" }, list("Arquivo"));
            int? total;
            Assert.Equal(new[] { (int)LogTypes.RestoreFile, (int)LogTypes.RemovalFileLogic, (int)LogTypes.CopyToDirectoryMyDocs, (int)LogTypes.MoveFilesToFolderMyDocs },
                LogBiz.Get(new IndexLogCollection(), id, null, null, null, null, new Filter(1, 10), pool, "POOL", out total).Cast<IndexLogEntity>().Select(l => l.LogTypeId));
        }

        [Fact]
        public void PreIndex_CoverSheetFileAdded_Updated_Used_PhysicallyRemoved_DocumentDeletedWithItsCover()
        {
            var app = AppId("DEF");
            var user = NewUser();
            NewStorage(app);
            var id = SaveDocument(app, user, "Pré-índice", "1");
            var pre = new PreIndexBiz(new PreIndexDataAccess(Connection), Connection, FileBiz, LogBiz, IndexBiz, LogXml);
            Func<long, DataRow> cover = file => pre.Get(new DataTable(), null, file, null, "DEF").Rows.Cast<DataRow>().SingleOrDefault();

            var fileId = pre.AddFileCover(id, Pdf(1), "capa.pdf", 100, 1, null, user.LogOn, app, "DEF", user, LogTypes.CreateDocumentPreIndex, null,
                System.Xml.Linq.XElement.Parse("<Capa><Lote>L1</Lote></Capa>"), LogInfo);
            var row = cover(fileId);
            Assert.Equal(new object[] { id, "<Capa><Lote>L1</Lote></Capa>", false }, new[] { row["IND_ID"], row["CVR_XML"], row["CVR_ISUSED"] });
            pre.FileCoverUpdate(Convert.ToInt64(row["CVR_ID"]), fileId, false, false, System.Xml.Linq.XElement.Parse("<Capa><Lote>L2</Lote></Capa>"), "DEF");
            pre.FileCoverUpdateUse("DEF", id);
            row = cover(fileId);
            Assert.Equal(new object[] { "L2", true, false }, new[] { System.Xml.Linq.XElement.Parse(row["CVR_XML"].ToString()).Element("Lote").Value, row["CVR_ISUSED"], row["CVR_REUSABLE"] });

            var second = FileBiz.AddFile(id, NewSource("verso.txt", "v"), false, "verso.txt", 1, user.LogOn, 1, app, "DEF", user, LogTypes.AddFileDocument, null, null, LogInfo);
            pre.AddFileCover(id, second, app, "DEF", user, LogTypes.CreateDocumentPreIndex, System.Xml.Linq.XElement.Parse("<Capa />"));
            pre.PhysicalDelete(Convert.ToInt64(cover(second)["CVR_ID"]), "DEF");
            Assert.Null(cover(second));

            pre.Delete(id, "DEF", app, false, LogTypes.DeleteDocumentPreIndex, user, LogInfo);
            Assert.Null(cover(fileId));
            Assert.Equal(0, FileBiz.GetIndexFileCount(id, "DEF"));
            Assert.Contains(id, IndexBiz.GetDeleted(0, 100, null, null, null, app, "DEF", user).Tables[0].Rows.Cast<DataRow>().Select(r => Convert.ToInt64(r["IND_ID"])));
            Assert.Equal("IndexWithoutCover", Assert.Throws<Exception>(() => pre.Delete(id, "DEF", app, false, LogTypes.DeleteDocumentPreIndex, user, LogInfo)).Message);
        }

        [Fact]
        public void Join_FilesOfOthersMovedToTheMain_JoinAsVersion_LogTypesByApplicationType()
        {
            var app = AppId("DEF");
            var user = NewUser();
            NewStorage(app);
            var main = SaveDocument(app, user, "Principal", "1", NewSource("p.txt", "p"));
            var other = SaveDocument(app, user, "Outro", "2", NewSource("o.txt", "o"));
            Func<long[]> deleted = () => IndexBiz.GetDeleted(0, 1000, null, null, null, app, "DEF", user).Tables[0].Rows.Cast<DataRow>().Select(r => Convert.ToInt64(r["IND_ID"])).ToArray();

            IndexBiz.Join(main, new[] { main, other }, app, "DEF", user, LogInfo);
            Assert.Equal(new[] { "p.txt", "o.txt" }, Files(main, app).Select(f => f.AliasFile));
            Assert.Equal("o", File.ReadAllText(FileBiz.GetFiles(main, app, "DEF")[1].FullPath));
            Assert.Equal(0, FileBiz.GetIndexFileCount(other, "DEF"));
            Assert.Contains(other, deleted());

            // The other document's files become the main one's, its own files kept behind them as their previous version.
            var third = SaveDocument(app, user, "Versão", "3", NewSource("v.txt", "v"));
            IndexBiz.JoinVersion(new Dictionary<string, bool> { { third.ToString(), true } }, main, app, "DEF", user, LogInfo);
            var joined = Files(main, app).Single();
            Assert.Equal(new object[] { "v.txt", 1 }, new object[] { joined.AliasFile, joined.Version });
            Assert.Equal(new[] { "p.txt", "o.txt" }, FileBiz.GetFileVerion(joined.Id, "DEF").Rows.Cast<DataRow>().Select(r => r["IDXIMG_ALIASFILE"]));
            Assert.Contains(third, deleted());
            // Into a document without files: the other's files become its own.
            var empty = SaveDocument(app, user, "Vazio", "6");
            IndexBiz.JoinVersion(new Dictionary<string, bool> { { SaveDocument(app, user, "Cheio", "7", NewSource("x.txt", "x")).ToString(), true } }, empty, app, "DEF", user, LogInfo);
            Assert.Equal(new[] { "x.txt" }, Files(empty, app).Select(f => f.AliasFile));

            // Join replacing: the main document's files give way to the other's.
            var target = SaveDocument(app, user, "Alvo", "4", NewSource("antigo.txt", "a"));
            var old = FileBiz.GetFiles(target, app, "DEF")[0].FullPath;
            NewStorage(app);
            var replacing = SaveDocument(app, user, "Origem", "5", NewSource("novo.txt", "n"));
            IndexBiz.JoinReplace(target, replacing, app, "DEF", user, LogInfo);
            Assert.Equal(new[] { "novo.txt" }, Files(target, app).Select(f => f.AliasFile));
            Assert.False(File.Exists(old));
            Assert.Contains(replacing, deleted());

            var logTypes = new IndexLogTypeBiz(new IndexLogTypeDataAccess(Connection));
            Func<int, long[]> ids = appType => logTypes.Get(new IndexLogTypeCollection(), appType).Select(t => t.Id).ToArray();
            Assert.Contains((long)LogTypes.JoinIndex, ids(1));
            Assert.DoesNotContain((long)LogTypes.MoveFilesToFolderMyDocs, ids(1));
            Assert.Contains((long)LogTypes.MoveFilesToFolderMyDocs, ids(2));
            Assert.Equal("Juntar índice", logTypes.Get(new DataTable(), null).Rows.Cast<DataRow>().Single(r => Convert.ToInt32(r["LOGTYPE_ID"]) == 6)["LOGTYPE_DESC"]);
        }

        [Fact]
        public void MyDocuments_FolderRenamedWithWhatItHolds_Observation_TotalsAndRecents_FolderDeleted()
        {
            var pool = AppId("POOL");
            var user = NewUser();
            user.PoolCode = "POOL";
            NewStorage(pool);
            var docs = new MyDocumentsBiz(new MyDocumentsDataAccess(Connection, new FieldBiz(new FieldDataAccess(Connection)), LogDataAccess, LogXml),
                FileDataAccess, Connection, FileBiz, LogXml, LogDataAccess, LogBiz, null, null, StorageBiz);
            Func<string, DataRow[]> list = path => docs.Get(path, "POOL", user.Id, false, false).Rows.Cast<DataRow>().ToArray();
            Func<string, string, long> add = (path, name) => docs.AddFile(path, null, pool, "POOL", user.Id, "estacao", NewSource(name, name), name, 2,
                IndexSources.MyDocumentEletronicSource, user, false, LogInfo);
            add(@"Notas\Jan", "n1.txt");
            add(@"Notas\Jan", "n2.txt");
            var n0 = add("Notas", "n0.txt");
            Assert.Equal(new[] { 3, 2 }, new[] { docs.GetTotalFiles(new[] { "Notas" }, user.Id, "POOL"), docs.GetTotalFiles(new[] { @"Notas\Jan" }, user.Id, "POOL") });
            Assert.Equal(new[] { "n2.txt" }, docs.Get("POOL", user.Id, new[] { "n", "2" }).Rows.Cast<DataRow>().Select(r => r["FILENAME"]));
            Assert.Equal(new[] { 4, 3 }, new[] { docs.GetAllContentInPath("Notas", user.Id, "POOL", 10, false).Rows.Count, docs.GetAllFilesInPath("Notas", user.Id, "POOL", 10, false).Rows.Count });

            var jan = Convert.ToInt64(list("Notas").Single(r => r["FILENAME"] == DBNull.Value)["IND_ID"]);
            docs.Rename("POOL", jan, 0, user.Id, "Jan", "Fev", false, 2, null, LogInfo);
            Assert.Equal(new[] { "n1.txt", "n2.txt" }, list(@"Notas\Fev").Select(r => r["FILENAME"]));
            Assert.Equal(new[] { @"Notas\Fev", "Notas" }, list("Notas").Select(r => r["IND_PATH"]));

            docs.UpdateObservation(new[] { n0 }, "conferido", user);
            Assert.Equal("conferido", docs.GetIndexInfo(n0, user.Id, "POOL").Rows[0]["IND_OBSERVATION"]);
            Assert.Equal(n0, Convert.ToInt64(docs.GetRecents("POOL", user.Id).Rows[0]["IND_ID"]));

            // A file given to another user: it leaves the sender's pool and is among the other's received files.
            var other = NewUser();
            var userLog = new Fenbeto.Econtent.Ecm.Library.User.DataAccess.UserLogDataAccess(Connection);
            var sending = new MyDocumentsBiz(new MyDocumentsDataAccess(Connection, new FieldBiz(new FieldDataAccess(Connection)), LogDataAccess, LogXml),
                FileDataAccess, Connection, FileBiz, LogXml, LogDataAccess, LogBiz,
                new Fenbeto.Econtent.Ecm.Library.User.Business.UserBiz(new Fenbeto.Econtent.Ecm.Library.User.DataAccess.UserDataAccess(Connection,
                    new Fenbeto.Econtent.Ecm.Library.User.Business.UserLogBiz(userLog), userLog), null), null, StorageBiz);
            sending.SetNewOwner(new[] { n0 }, other.Id, user.Id, "POOL", user, "http://localhost/", LogInfo);
            var given = docs.GetRecived("Notas", other.Id, "POOL").Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { "n0.txt", $"Arquivo enviado por: {user.Name}\r\nconferido" }, new[] { given["FILENAME"], given["IND_OBSERVATION"] });
            Assert.DoesNotContain(list("Notas"), r => Convert.ToInt64(r["IND_ID"]) == n0);

            var notas = Convert.ToInt64(list("").Single()["IND_ID"]);
            docs.DeleteFolder(new[] { notas }, user.Id, "POOL", user, LogInfo);
            Assert.Empty(list(""));
            Assert.Equal(4, docs.GetDeleted(user.Id, "POOL").Rows.Count);
        }

        [Fact]
        public void MyDocuments_FolderMovedIntoAnotherWithWhatItHolds_FolderGivenToAnotherUser()
        {
            var pool = AppId("POOL");
            var user = NewUser();
            user.PoolCode = "POOL";
            var other = NewUser();
            NewStorage(pool);
            var docs = PoolDocs();
            Func<string, string[]> list = path => docs.Get(path, "POOL", user.Id, false, false).Rows.Cast<DataRow>()
                .Select(r => r["FILENAME"] == DBNull.Value ? r["IND_PATH"] + "\\" : r["FILENAME"].ToString()).ToArray();
            docs.AddFile(@"Pasta\Sub", null, pool, "POOL", user.Id, "estacao", NewSource("b.txt", "b"), "b.txt", 1, IndexSources.MyDocumentEletronicSource, user, false, LogInfo);
            docs.AddFile("Pasta", null, pool, "POOL", user.Id, "estacao", NewSource("a.txt", "a"), "a.txt", 1, IndexSources.MyDocumentEletronicSource, user, false, LogInfo);
            Assert.True(docs.CreateFullPath("Destino", null, pool, "POOL", user, user.Id, user.Id, "estacao", false, LogInfo));
            var pasta = Convert.ToInt64(docs.Get("", "POOL", user.Id, false, false).Rows.Cast<DataRow>().Single(r => r["IND_PATH"].Equals("Pasta"))["IND_ID"]);
            Environment.SetEnvironmentVariable("POOL_FOLDER", string.Join(",", pasta, user.Id, other.Id, user.Name));
            AppDomain.Unload(HelperTests.RunWithAppSettings(MoveAndGiveFolder, "NumberLevelsPool", "5"));

            Assert.Equal(new[] { @"Destino\" }, list(""));
            Assert.Empty(list("Destino"));
            var given = docs.GetRecived("", other.Id, "POOL").Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { "Pasta", $"Arquivo enviado por: {user.Name}\r\n" }, new[] { given["IND_PATH"], given["IND_OBSERVATION"] });
            Assert.Equal(new object[] { @"Pasta\Sub", "a.txt" }, docs.GetRecived("Pasta", other.Id, "POOL").Rows.Cast<DataRow>().Select(r => r["FILENAME"] == DBNull.Value ? r["IND_PATH"] : r["FILENAME"]));
            Assert.Equal(new object[] { "b.txt" }, docs.GetRecived(@"Pasta\Sub", other.Id, "POOL").Rows.Cast<DataRow>().Select(r => r["FILENAME"]));
        }

        private static MyDocumentsBiz PoolDocs()
        {
            var userLog = new Fenbeto.Econtent.Ecm.Library.User.DataAccess.UserLogDataAccess(Connection);
            return new MyDocumentsBiz(new MyDocumentsDataAccess(Connection, new FieldBiz(new FieldDataAccess(Connection)), LogDataAccess, LogXml),
                FileDataAccess, Connection, FileBiz, LogXml, LogDataAccess, LogBiz,
                new Fenbeto.Econtent.Ecm.Library.User.Business.UserBiz(new Fenbeto.Econtent.Ecm.Library.User.DataAccess.UserDataAccess(Connection,
                    new Fenbeto.Econtent.Ecm.Library.User.Business.UserLogBiz(userLog), userLog), null), null, StorageBiz);
        }

        /// <summary>In a domain whose settings have NumberLevelsPool (folder moves are refused without it): the folder
        /// Pasta moved into Destino, then Destino\Pasta given to the other user.</summary>
        private static void MoveAndGiveFolder()
        {
            var ids = Environment.GetEnvironmentVariable("POOL_FOLDER").Split(',');
            var user = new UserLoggedEntity(null) { Id = int.Parse(ids[1]), Name = ids[3], PoolCode = "POOL" };
            var docs = PoolDocs();
            docs.MoveToDirectory(new[] { long.Parse(ids[0]) }, "", "Destino", user.Id, "POOL", false, user, "http://localhost/", LogInfo);
            docs.SetNewOwner(new[] { long.Parse(ids[0]) }, int.Parse(ids[2]), user.Id, "POOL", user, "http://localhost/", LogInfo);
        }

        [Fact]
        public void MyDocuments_DocumentFileSentToTheUsersPool_ReceivedWithItsDocumentType()
        {
            var app = AppId("DEF");
            var pool = AppId("POOL");
            var user = NewUser();
            user.PoolCode = "POOL";
            user.PoolId = pool;
            NewStorage(app);
            NewStorage(pool);
            var id = SaveDocument(app, user, "Enviar", "1", NewSource("enviado.txt", "conteúdo"));
            var docs = new MyDocumentsBiz(new MyDocumentsDataAccess(Connection, new FieldBiz(new FieldDataAccess(Connection)), LogDataAccess, LogXml),
                FileDataAccess, Connection, FileBiz, LogXml, LogDataAccess, LogBiz, null, new DocumentTypeBiz(new DocumentTypeDataAccess(Connection)), StorageBiz);

            docs.SendFileToPool(new long[0], new[] { Files(id, app)[0].Id }, "Recebidos", app, "DEF", "Documentos", "estacao", user, LogInfo, IndexBiz);
            var received = docs.Get("Recebidos", "POOL", user.Id, false, false).Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { "enviado.txt", "Tipo de documento Contrato da aplicação Documentos" }, new[] { received["FILENAME"], received["IND_OBSERVATION"] });
            Assert.Equal("conteúdo", File.ReadAllText(FileBiz.GetFiles(Convert.ToInt64(received["IND_ID"]), pool, "POOL")[0].FullPath));
            int? total;
            Assert.Equal((int)LogTypes.SendToPool, LogBiz.Get(new IndexLogCollection(), id, null, null, null, null, new Filter(1, 10), app, "DEF", out total)
                .Cast<IndexLogEntity>().First().LogTypeId);
        }

        [Fact]
        public void ContentQueue_FullTextSearchAndItsLog_SourcesTypes_TransmissionLog_AnonymousLinks()
        {
            var app = AppId("DEF");
            var user = NewUser();
            NewStorage(app);
            var word = "palavra" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var id = SaveDocument(app, user, "Busca", "1", NewSource("c.txt", "texto com " + word));

            var content = new IndexContentBiz(new IndexContentData(Connection));
            var queued = content.GetFile("DEF", 1000).Rows.Cast<DataRow>().Single(r => Convert.ToInt64(r["IND_ID"]) == id);
            var fileId = Convert.ToInt64(queued["IDXIMG_ID"]);
            content.InsertFileContent("DEF", id, fileId, File.ReadAllText(Path.Combine(queued["STR_PARENTPATH"].ToString(), new Fenbeto.Security.Criptography.TripleDESText(null).Decrypt(queued["IDXIMG_CHILDPATH"].ToString()))));
            content.UpdateFileToIndexed("DEF", fileId);
            Assert.DoesNotContain(content.GetFile("DEF", 1000).Rows.Cast<DataRow>(), r => Convert.ToInt64(r["IND_ID"]) == id);
            Assert.Contains(word, content.GetFileContent("DEF", id, 1, 10).Rows[0]["FC_CONTENT"].ToString());

            var dataAccess = new ApplicationDataAccess(Connection);
            var indexBiz = new IndexBiz(IndexDataAccess, new ApplicationBiz(dataAccess, null, null, null, new FileStorageBiz(), null), FileBiz, LogXml, LogDataAccess, StorageBiz, Connection, FileDataAccess, LogBiz, null);
            var found = indexBiz.GetDocumentFullTextSearch(word, "DEF", 10, "POOL", null, user.Id, null, null, LogInfo);
            Assert.Equal(new object[] { id, fileId, "c.txt" }, new[] { found.Rows[0]["IND_ID"], found.Rows[0]["IDXIMG_ID"], found.Rows[0]["IDXIMG_ALIASFILE"] });
            Assert.Equal(1L, Convert.ToInt64(Scalar($"select ftlog_retrieved from fulltextlog where ftlog_searchkey = '{word}'")));

            var sources = new IndexSourceBiz(new IndexSourceDataAccess(Connection));
            var name = "Origem" + Guid.NewGuid().ToString("N").Substring(0, 6);
            sources.Save(name, "Origem de teste", "detalhes", 1);
            int? sourceCount;
            Assert.Contains(name, sources.Get(new IndexSourceCollection(), new Filter(1, 100), out sourceCount, ResultType.One).Cast<IndexSourceEntity>().Select(x => x.Name));
            Assert.Equal("Versão", new IndexTypeBiz(new IndexTypeDataAccess(Connection)).Get(new IndexTypeEntity(), 3).Alias);

            var transmission = new TransmissionLogBiz(new TransmissionLogDataAccess(Connection));
            var protocol = Guid.NewGuid();
            transmission.Save(protocol, id, "captura", app, "estacao-" + protocol, DateTime.Now, 10, 1, "servidor", user.LogOn, TransmissionStatus.InTransmission, null, null);
            transmission.ChangeStatus(protocol, TransmissionStatus.Retransmit);
            Assert.Equal(protocol, transmission.GetPendingActions("estacao-" + protocol, user.Id).Rows[0]["TRNLOG_PROTOCOL"]);
            int count;
            var logs = transmission.Get(new TransmissionLogCollection(), protocol, null, null, null, null, null, null, null, null, null, user.Id, new Filter(1, 10), out count);
            Assert.Equal(1, count);
            transmission.Delete(protocol);
            transmission.Get(new TransmissionLogCollection(), protocol, null, null, null, null, null, null, null, null, null, user.Id, new Filter(1, 10), out count);
            Assert.Equal(0, count);

            var anonymous = new AnonymousAccessBiz(new AnonymousAccessData(Connection));
            var token = anonymous.Add(app, "DEF", id, (int)fileId, 1, DateTime.Now.AddDays(1), user.Id);
            Assert.Equal(id, anonymous.Get(token).IndexId);
            var expired = anonymous.Add(app, "DEF", id, (int)fileId, 1, DateTime.Now.AddDays(-1), user.Id);
            Assert.Equal(0, anonymous.Get(expired).Id);
            Assert.Equal(0, anonymous.Get("desconhecido").Id);
        }

        /// <summary>A user outside the seeded group; with docView, in a group that grants DocView (4) on the application,
        /// its first queue and the type Contrato.</summary>
        private static UserLoggedEntity Outsider(int app, bool docView)
        {
            var user = NewUser();
            Scalar($"delete from accessgroup_users where user_id = {user.Id}");
            if (!docView)
                return user;
            var queue = Scalar("select min(idxqueue_id) from idxqueue");
            var type = Scalar("select doctype_id from documenttype where doctype_name = 'Contrato'");
            var group = UserDbTests.GroupBiz.Save(null, "grupo " + user.LogOn, "leitura", "admin", false, null, new[] { $"a|{app}|4" },
                new[] { $"a|{app}|{queue}" }, new[] { $"a|{app}|{type}" }, 0, 1, LogInfo);
            UserDbTests.GroupBiz.AddUser(new[] { group }, new[] { user.Id }, null, new[] { group }, 1, "admin", LogInfo);
            return user;
        }

        [Fact]
        public void AccessGroup_TheApplicationAndItsDocumentsSeenOnlyThroughIt()
        {
            var app = AppId("DEF");
            NewStorage(app);
            var id = SaveDocument(app, NewUser(), "Grupo", "1");
            var applications = new ApplicationBiz(new ApplicationDataAccess(Connection), null, null, null, null, null);
            foreach (var granted in new[] { false, true })
            {
                var user = Outsider(app, granted);
                Assert.Equal(granted ? app : 0, applications.Get(new ApplicationEntity(), app, user.Id, null).Id);
                Assert.Equal(granted ? 1 : 0, IndexBiz.GetFieldData(new DataTable(), id, app, "DEF", user).Rows.Count);
            }
        }

        [Fact]
        public void IsPermittedDocument_OnlyForThePermissionTheGroupGrants()
        {
            var app = AppId("DEF");
            NewStorage(app);
            var id = SaveDocument(app, NewUser(), "Permitido", "1");
            var user = Outsider(app, true);
            Assert.True(IndexBiz.IsPermittedDocument(id, app, "DEF", user.Id, 4, false));
            Assert.False(IndexBiz.IsPermittedDocument(id, app, "DEF", user.Id, 5, false));
            Assert.False(IndexBiz.IsPermittedDocument(id, app, "DEF", Outsider(app, false).Id, 4, false));
        }

        [Fact]
        public void MyDocuments_AnotherOwnersFileLeftAlone()
        {
            var pool = AppId("POOL");
            var user = NewUser();
            user.PoolCode = "POOL";
            NewStorage(pool);
            var docs = PoolDocs();
            var id = docs.AddFile("Pasta", null, pool, "POOL", user.Id, "estacao", NewSource("a.txt", "a"), "a.txt", 1,
                IndexSources.MyDocumentEletronicSource, user, false, LogInfo);
            var other = NewUser();
            docs.Delete(new[] { id }, other.Id, "POOL", other, LogInfo);
            Assert.Empty(docs.GetDeleted(user.Id, "POOL").Rows);
        }

        [Fact]
        public void LastDocumentsAccessed_AtMostTheRowsAsked_TheLastFirst()
        {
            var app = AppId("DEF");
            var user = NewUser();
            NewStorage(app);
            var ids = new[] { SaveDocument(app, user, "Primeiro", "1"), SaveDocument(app, user, "Segundo", "2") };
            foreach (var id in ids)
                IndexBiz.GetFieldData(new DataTable(), id, app, "DEF", user);
            Assert.Equal(new[] { ids[1] }, IndexBiz.GetLastDocumentsAccessed(user.Id, null, false, 1).Rows.Cast<DataRow>().Select(r => Convert.ToInt64(r["IND_ID"])));
        }
    }
}
