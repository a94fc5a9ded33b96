using System;
using System.Data;
using System.IO;
using System.Linq;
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
using Fenbeto.Econtent.Ecm.Library.IO.Business;
using Fenbeto.Econtent.Ecm.Library.IO.PdfSharp;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// 010's jobs as its caller joins them, against the PostgreSQL that .ci/run starts: the seeded application DEF
    /// (fields NOME, VALOR, EMISSAO; its tables and per-application procedures made by create_index_application in
    /// database/tables_index.sql), files kept on disk through 007's StorageBiz.
    /// </summary>
    public class IndexDbTests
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

        private static object Scalar(string sql) => Connection.FenbetoConnection.Execute<object>(null, sql);

        private static int AppId(string code) => Convert.ToInt32(Scalar($"select app_id from application where app_code = '{code}'"));

        /// <summary>A user of its own and a storage folder of its own for DEF (the last storage is the one files go to).</summary>
        private static UserLoggedEntity NewUser()
        {
            var login = "u" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var id = Convert.ToInt32(Scalar($"insert into users (user_login, user_name) values ('{login}', 'Usuário {login}') returning user_id"));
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

            IndexBiz.Delete(id, app, "DEF", user, false, LogTypes.RemovalDocumentLogic, LogInfo);
            Assert.Equal(0, IndexDataAccess.GetFieldData(search, null, app, "DEF", user.Id, null, false, null, null, new Filter(1, 10), null, null, null, null, out count, null).Rows.Count);
            Assert.Contains(id, IndexBiz.GetDeleted(0, 100, null, null, null, app, "DEF", user).Tables[0].Rows.Cast<DataRow>().Select(r => Convert.ToInt64(r["IND_ID"])));
            IndexBiz.Restore(id, app, "DEF", user, LogInfo);
            Assert.Equal(1, IndexDataAccess.GetFieldData(search, null, app, "DEF", user.Id, null, false, null, null, new Filter(1, 10), null, null, null, null, out count, null).Rows.Count);

            int? total;
            var log = LogBiz.Get(new IndexLogCollection(), id, null, null, null, null, new Filter(1, 50), app, "DEF", out total);
            Assert.True(total >= 5);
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
    }
}
