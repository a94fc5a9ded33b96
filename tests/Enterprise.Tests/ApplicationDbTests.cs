using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using Fenbeto.Connection.Helpers.v2;
using Fenbeto.Econtent.Ecm.Library;
using Fenbeto.Econtent.Ecm.Library.Application.Business;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using Fenbeto.Econtent.Ecm.Library.Application.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.IO.Business;
using Fenbeto.Econtent.Ecm.Library.Parameter.Helpers.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.Business;
using Fenbeto.Econtent.Ecm.Library.User.DataAccess;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using Fenbeto.Econtent.Ecm.Library.User.Enumerators;
using Fenbeto.ExternalAuthentication.Library.Business;
using Moq;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// 007's jobs as its caller joins them: the Biz and DataAccess classes on ConnectionHelperSingleTenant, against the
    /// PostgreSQL that .ci/run starts (database/p_Application.sql, p_Company.sql, ... and tables_application.sql).
    /// </summary>
    public class ApplicationDbTests : IDisposable
    {
        private static readonly ConnectionHelperSingleTenant Connection = new ConnectionHelperSingleTenant();
        private static readonly CommonLogInformation LogInfo = new CommonLogInformation(false, "estacao", "127.0.0.1", "http://localhost/");
        private static readonly CompanyBiz CompanyBiz = new CompanyBiz(new CompanyDataAccess(Connection, new CompanyLogDataAccess(Connection)), Connection, new CompanyLogBiz(new CompanyLogDataAccess(Connection)));
        private static readonly OwnerBiz OwnerBiz = new OwnerBiz(Connection, new OwnerDataAccess(Connection), new OwnerLogBiz(new OwnerLogDataAccess(Connection)));
        private static readonly ApplicationDataAccess ApplicationDataAccess = new ApplicationDataAccess(Connection);
        private static readonly UserLogDataAccess UserLogDataAccess = new UserLogDataAccess(Connection);
        private static readonly UserLogBiz UserLogBiz = new UserLogBiz(UserLogDataAccess);
        private static readonly ApplicationBiz ApplicationBiz = new ApplicationBiz(ApplicationDataAccess, CompanyBiz, OwnerBiz, UserLogBiz, new FileStorageBiz(), null);
        private static readonly DocumentGroupBiz GroupBiz = new DocumentGroupBiz(new DocumentGroupDataAccess(Connection), new DocumentTypeDataAccess(Connection), Connection);
        private static readonly DocumentTypeBiz TypeBiz = new DocumentTypeBiz(new DocumentTypeDataAccess(Connection));

        private static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();

        private static long Scalar(string sql) => Convert.ToInt64(Connection.FenbetoConnection.Execute<object>(null, sql));

        private static int NewCompany(string alias) => CompanyBiz.Save(null, "Empresa " + alias, alias, "12.345", 8, 30, 3, 2, null, true, false, true, false, 5, 1, LogInfo);

        private static int NewOwner(int companyId, string alias) => OwnerBiz.Save(null, companyId, "Dono " + alias, alias, "REG", 2, 1, LogInfo);

        /// <summary>A company, an owner and an application (saved by ApplicationDataAccess: ApplicationBiz logs a new
        /// application under a logged user, see the first test).</summary>
        private static (int company, int owner, int app, string code) NewApplication()
        {
            var code = Unique("A");
            var company = NewCompany(Unique("C"));
            var owner = NewOwner(company, Unique("O"));
            var app = ApplicationDataAccess.Save(null, code, "Aplicação " + code, "alias " + code, owner, true, "descrição", true, 1, false);
            return (company, owner, app, code);
        }

        /// <summary>A user of the company saved by 014's UserBiz.</summary>
        private static (int id, string login) NewUser(int company, int? fileId)
        {
            var login = "u" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var users = new UserBiz(new UserDataAccess(Connection, UserLogBiz, UserLogDataAccess), new AuthenticationDomainBiz(new AuthenticationDomainDataAccess(Connection)));
            return (users.Save(null, login, "Senha#123", "Nome " + login, login + "@example.com", 1, "Analista", company, "R1", 1, null, null, false, false, null, "admin", null, null, null, null, fileId, null, 1, LogInfo, false).Value, login);
        }

        public void Dispose() => System.Web.HttpContext.Current = null;

        /// <summary>The user logged in by password through 014's SecurityBiz, inside a web request (the token carries the
        /// device's fingerprint).</summary>
        private static UserLoggedEntity Login(string login)
        {
            UserTests.NewWebRequest();
            var userDataAccess = new UserDataAccess(Connection, UserLogBiz, UserLogDataAccess);
            var domains = new AuthenticationDomainBiz(new AuthenticationDomainDataAccess(Connection));
            var groups = new AccessGroupDataAccess(Connection, new AccessGroupLogDataAccess(Connection));
            var security = new SecurityBiz(groups, new AccessControlBiz(new AccessControlDataAccess(Connection), groups), new UserBiz(userDataAccess, domains),
                userDataAccess, domains, new Mock<IExternalAuthenticationBiz>().Object, new Mock<IParameterHelper>().Object);
            return new UserLoggedEntity(security.GetTokenToLogin(login, "Senha#123", false, false, null, false));
        }

        [Fact]
        public void Applications_Save_GetByIdCodeUid_Paged_Structure_Public()
        {
            var code = Unique("A");
            var company = NewCompany(Unique("C"));
            var owner = NewOwner(company, Unique("O"));
            var (userId, login) = NewUser(company, null);
            Scalar($"insert into accessgroup_users select accgrp_id, {userId} from access_group where accgrp_name = 'Administradores'");
            var user = Login(login);
            var app = ApplicationBiz.Save(null, code, "Aplicação " + code, "alias " + code, owner, true, "descrição", true, 1, false, null, null, null, null, user, LogInfo);
            var log = UserLogBiz.get(user.LogOn, null, null, null, UserLogTypes.CreateApplication, null, out int? logCount);
            Assert.Equal(1, logCount);
            Assert.Contains("<appCode>" + code + "</appCode>", log.Rows[0]["USERLOG_XML"].ToString());
            Assert.Contains("<owner>" + owner + " - ", log.Rows[0]["USERLOG_XML"].ToString());

            var details = ApplicationBiz.Get(new ApplicationDetailsEntity(), app, 1, null);
            Assert.Equal(new object[] { code, "Aplicação " + code, owner, company, true, true },
                new object[] { details.Code, details.Name, details.OwnerId, details.CompanyId, details.Active, details.VersionControl });
            Assert.Equal(app, ApplicationBiz.Get(new ApplicationEntity(), code.ToLowerInvariant(), 1, null).Id);
            Assert.Equal(app, ApplicationBiz.GetByUid(new ApplicationEntity(), details.Uid, 1, null).Id);
            Assert.Equal(app, ApplicationBiz.GetApplicationId(code, 1));

            ApplicationBiz.Save(app, code, "Renomeada", "alias " + code, owner, false, null, false, 1, true, null, null, null, null, null, LogInfo);
            Assert.Equal(new object[] { "Renomeada", false, true }, new object[] { ApplicationBiz.Get(new ApplicationDetailsEntity(), app, 1, null).Name,
                ApplicationBiz.Get(new ApplicationDetailsEntity(), app, 1, null).Active, ApplicationBiz.Get(new ApplicationDetailsEntity(), app, 1, null).Fulltext });

            int? count;
            var page = ApplicationBiz.GetPaged(new ApplicationCollection(), "alias " + code, null, null, new Filter(1, 10), out count, 1, "APP_CODE", "ASC", false);
            Assert.Equal(1, count);
            Assert.Equal(app, page.Single().Id);
            Assert.Equal(app, ApplicationBiz.GetStructure(null, company, null, null, null, null, 1, 1, null, false).Rows.Cast<DataRow>().Single()["APP_ID"]);
            Assert.Empty(ApplicationBiz.GetHomeStructure(code, 1, 1, null, false).Rows); // inactive now
            Assert.Empty(ApplicationBiz.GetPublic(code).Rows);
            Assert.Equal(code, ApplicationBiz.GetIdAndCodeByFilter(company, owner, null, null).Rows[0]["APP_CODE"]);
        }

        [Fact]
        public void Applications_AddAndRemoveDocumentTypesAndGroups()
        {
            var (company, _, app, code) = NewApplication();
            var group = GroupBiz.Save(Unique("G"), "grupo", "admin", company);
            var first = TypeBiz.Save("Contrato", "CTR", null, group, "admin", 30, company);
            var second = TypeBiz.Save("Aditivo", "ADT", null, group, "admin", null, company);

            ApplicationBiz.AddDocumentType(app, first, "admin");
            Assert.True(TypeBiz.CheckDocTypeApplicationRelated(first, app));
            Assert.False(TypeBiz.CheckDocTypeApplicationRelated(second, app));

            ApplicationBiz.AddDocumentTypeOfGroup(app, group, "admin");
            Assert.Equal(2, TypeBiz.Get(new DocumentTypeCollection(), group, app, null, ResultType.Simple).Count);
            Assert.False(ApplicationBiz.HasDocumentToDocumentType(code, first));

            ApplicationBiz.RemoveDocumentType(app, first);
            Assert.False(TypeBiz.CheckDocTypeApplicationRelated(first, app));
            ApplicationBiz.RemoveDocumentTypeOfGroup(app, group);
            Assert.False(TypeBiz.CheckDocTypeApplicationRelated(second, app));
        }

        [Fact]
        public void Applications_ByStorage_AndStorageBiz_LocationsFilesAndCounts()
        {
            var (_, _, app, _) = NewApplication();
            var root = ProgramRunner.NewFolder();
            var storageBiz = new StorageBiz(new StorageDataAccess(Connection), new FileStorageBiz());
            storageBiz.Save(null, "Disco", "disco", null, root, "0001", 1, 1, 0, 0, true, false, null, app);

            var storage = storageBiz.GetLastStorageByApplication(new StorageDetailsEntity(), app);
            Assert.Equal(new object[] { root, "0001", 1 }, new object[] { storage.ParentPath, storage.ChildPath, storage.FolderLimit });
            int? count;
            Assert.Equal(app, ApplicationBiz.GetByStorage(new ApplicationCollection(), storage.Id.Value, new Filter(1, 10), out count).Single().Id);

            var source = Path.Combine(ProgramRunner.NewFolder(), "doc.pdf");
            File.WriteAllText(source, "conteúdo");
            var firstPath = storageBiz.AddFile(storage, source, 9, false);
            var secondPath = storageBiz.AddFile(storage, source, 9, false);
            storageBiz.Update(storage.Id.Value, 2, 18, null);

            Assert.StartsWith("0001", firstPath);
            Assert.StartsWith("0002", secondPath); // folder limit 1: the next file goes to the next folder
            Assert.True(File.Exists(Path.Combine(root, secondPath)));
            var after = storageBiz.Get(new StorageDetailsEntity(), storage.Id.Value);
            Assert.Equal(new object[] { "0002", 2, 18.0 }, new object[] { after.ChildPath, after.FileCount, after.Size });

            storageBiz.RemoveFile(after, Path.Combine(root, firstPath), 9);
            Assert.False(File.Exists(Path.Combine(root, firstPath)));
            Assert.Equal(1, storageBiz.Get(new StorageDetailsEntity(), storage.Id.Value).FileCount);
        }

        [Fact]
        public void Companies_SaveListDisableDelete_WithTheirLogAndStartPages()
        {
            var alias = Unique("C");
            var id = NewCompany(alias);
            int? count;
            var company = CompanyBiz.Get(new CompanyEntity(), id, null, out count, 1, ResultType.TableBasic);
            Assert.Equal(new object[] { "Empresa " + alias, alias }, new object[] { company.Name, company.Alias });
            var row = CompanyBiz.Get(new DataTable(), id, null, out count, 1, ResultType.Detailed).Rows[0];
            Assert.Equal(new object[] { "12.345", 8, true }, new object[] { row["COMP_REGISTRATION"], row["COMP_PASSWORDMINLENGTH"], row["COMP_OBLIGATEUPPERCASE"] });

            var page = CompanyBiz.SaveHomePage(null, "Início", 3, "~/inicio.aspx", id, null, 1, LogInfo);
            Assert.Equal("~/inicio.aspx", CompanyBiz.GetHomePage(page).Rows[0]["HMP_VIRTUAL_PATH"]);
            CompanyBiz.Save(id, "Outro nome", alias, null, 8, 30, 3, 2, null, true, true, true, true, 5, 1, LogInfo);
            Assert.Contains("inicio.aspx", (string)Connection.FenbetoConnection.Execute<object>(null,
                $"select complog_xml from company_log where comp_id = {id} and complgt_id = {(int)CompanyLogType.Update}"));

            CompanyBiz.Disabled(id, true, 1, LogInfo);
            var filter = new Filter(1, 100);
            filter.Add("companyAlias", alias);
            Assert.Empty(CompanyBiz.Get(new CompanyCollection(), null, filter, out count, 1, null, true, null, null, ResultType.Simple));
            Assert.Equal(1L, Scalar($"select count(*) from company_log where comp_id = {id} and complgt_id = {(int)CompanyLogType.Disabled}"));

            var owner = NewOwner(id, Unique("O"));
            Assert.Equal(1L, Convert.ToInt64(CompanyBiz.GetRelationsCount(id).Rows[0]["OWNERS"]));
            OwnerBiz.Delete(owner, 1, LogInfo);
            CompanyBiz.Delete(id, 1, LogInfo);
            Assert.Null(CompanyBiz.Get(new CompanyEntity(), id, null, out count, 1, ResultType.TableBasic));
            Assert.Equal(0L, Scalar($"select count(*) from homepage where comp_id = {id}"));
        }

        [Fact]
        public void Owners_SaveDisableDelete_WithTheirLogAndTypes()
        {
            var company = NewCompany(Unique("C"));
            var alias = Unique("O");
            var id = NewOwner(company, alias);

            var owner = OwnerBiz.Get(new OwnerDetailsEntity(), id, 1, null, null, ResultType.Detailed);
            Assert.Equal(new object[] { alias, company, 2, "Cliente", false }, new object[] { owner.Alias, owner.CompanyId, owner.TypeId, owner.TypeName, owner.Disabled });
            OwnerBiz.Disabled(id, true, 1, LogInfo);
            Assert.True(OwnerBiz.Get(new OwnerDetailsEntity(), id, 1, null, null, ResultType.Detailed).Disabled);
            Assert.Equal(2L, Scalar($"select count(*) from owner_log where ownr_id = {id}"));

            OwnerBiz.Delete(id, 1, LogInfo);
            Assert.Null(OwnerBiz.Get(new OwnerEntity(), id, 1, null, null, ResultType.Simple));
            var types = new OwnerTypeBiz(new OwnerTypeDataAccess(Connection)).Get(new OwnerTypeCollection(), null, null, null);
            Assert.Equal(new[] { "Departamento", "Cliente", "Fornecedor" }, types.Select(t => t.Name));
        }

        [Fact]
        public void Lookups_CountriesAndFunctions()
        {
            var countries = new CountryBiz(new CountryDataAccess(Connection)).Get(new CountryCollection());
            Assert.Contains(countries, c => c.Name == "Brasil");
            var functions = new FunctionBiz(new FunctionDataAccess(Connection)).Get(new FunctionCollection());
            Assert.Contains(functions, f => f.Id == "TODAY" && f.Alias == "Data atual");
        }

        [Fact]
        public void DocumentGroups_SaveExistsAndTheGroupWithTypesTransaction()
        {
            var company = NewCompany(Unique("C"));
            var name = Unique("G");
            var id = GroupBiz.Save(name, "descrição", "admin", company);
            Assert.True(GroupBiz.CheckExists(name.ToLowerInvariant(), company, 1, null));
            Assert.False(GroupBiz.CheckExists(name, null, 1, null));
            Assert.Equal(id, GroupBiz.GetDocumentGroupId(name, company));
            var type = TypeBiz.Save("Nota", "NF", null, id, "admin", null, company);

            var types = new DocumentTypeCollection();
            types.Add(new DocumentTypeDetailsEntity(type, "Nota fiscal", "NFE", "eletrônica", id, DateTime.Now, DateTime.Now, 10, company, null));
            types.Add(new DocumentTypeDetailsEntity(0, "Recibo", "REC", null, id, DateTime.Now, DateTime.Now, null, company, null));
            GroupBiz.UpdateDocumentGroupAndDocType(id, name + " novo", "outra", "admin", company, types);

            Assert.Equal(name + " novo", GroupBiz.Get<DocumentGroupDetailsEntity>(id).Name);
            Assert.Equal(new[] { "Nota fiscal", "Recibo" }, TypeBiz.Get(new DocumentTypeCollection(), id, null, null, ResultType.Simple).Cast<DocumentTypeEntity>().Select(t => t.Name).OrderBy(n => n));

            // a type that fails (no name) rolls the group's rename back
            var bad = new DocumentTypeCollection { new DocumentTypeDetailsEntity(0, null, "X", null, id, DateTime.Now, DateTime.Now, null, company, null) };
            Assert.ThrowsAny<Exception>(() => GroupBiz.UpdateDocumentGroupAndDocType(id, "nunca", null, "admin", company, bad));
            Assert.Equal(name + " novo", GroupBiz.Get<DocumentGroupDetailsEntity>(id).Name);

            GroupBiz.Delete(id);
            Assert.Equal(0L, Scalar($"select count(*) from documenttype where groupdoc_id = {id}"));
        }

        [Fact]
        public void DocumentTypes_GetExistsByCommandRelatedDelete()
        {
            var (company, _, app, _) = NewApplication();
            var group = GroupBiz.Save(Unique("G"), null, "admin", company);
            var id = TypeBiz.Save("Boleto", "BOL", "cobrança", group, "admin", 90, company);

            var details = TypeBiz.Get<DocumentTypeDetailsEntity>(id);
            Assert.Equal(new object[] { "Boleto", "BOL", group, 90, company }, new object[] { details.Name, details.Command, details.DocumentGroupId, details.TemporalityDay, details.CompId });
            Assert.True(TypeBiz.CheckExistsDocType(group, "boleto", 1, company));
            Assert.Equal(id, TypeBiz.GetDocumentTypeId(group, "Boleto", company));
            Assert.Equal(id, TypeBiz.GetByCommand<DocumentTypeEntity>("bol", company).Id);

            ApplicationBiz.AddDocumentType(app, id, "admin");
            Assert.Equal(1, TypeBiz.GetCountRelated(id));
            Assert.Equal(id, TypeBiz.GetDocTypeByIds(new DocumentTypeCollection(), app, 1, id + ",0").Cast<DocumentTypeEntity>().Single().Id);
            Assert.Equal(id, (int)TypeBiz.GetDocTypeApplicationRelations(new DataTable(), null, null, app).Rows[0]["DOCTYPE_ID"]);
            TypeBiz.Delete(id);
            Assert.Null(TypeBiz.Get<DocumentTypeEntity>(id));
        }

        [Fact]
        public void QueuesSituationsPendencies_SaveGetExistsInUseAndApplicationLink()
        {
            var (company, _, app, _) = NewApplication();
            var queues = new QueueBiz(new QueueDataAccess(Connection));
            var situations = new SituationDocumentBiz(new SituationDocumentDataAccess(Connection));
            var pendencies = new PendencyBiz(new PendencyDataAccess(Connection));
            var name = Unique("N");

            var queue = queues.Save(null, name, "fila", "descrição", company, "admin");
            var situation = situations.Save(null, name, "situação", null, company, "admin");
            var pendency = pendencies.Save(null, name, "pendência", null, company, "admin");

            Assert.Equal("fila", queues.Get(new QueueDetailsEntity(), queue, 1).Alias);
            Assert.Equal("situação", situations.Get(new SituationDocumentDetailsEntity(), situation, null, 1).Alias);
            Assert.Equal("pendência", pendencies.Get(new PendencyDetailsEntity(), pendency, null, 1, null).Alias);
            Assert.True(queues.CheckExists(company, name));
            Assert.Equal(situation, situations.GetSituationId(name, company));
            Assert.True(pendencies.CheckPendencyExist(company, name));
            Assert.False(queues.CheckExists(null, name));

            Assert.False(queues.IsAssociated(queue));
            Assert.True(queues.SaveAssociate(queue, app, "admin", true));
            Assert.True(situations.SaveAssociate(situation, app, "admin", true));
            Assert.True(pendencies.SaveAssociate(pendency, app, "admin", true));
            Assert.True(queues.IsAssociated(queue) && situations.IsAssociated(situation) && pendencies.IsAssociated(pendency));
            Assert.True(queues.ApplicationIsAssociated(queue, app) && situations.ApplicationIsAssociated(situation, app) && pendencies.ApplicationIsAssociated(pendency, app));
            int? count;
            Assert.Equal(queue, queues.GetByApplication(new QueueCollection(), app, null, null, new Filter(1, 10), out count, 1, null, null, ResultType.Simple).Cast<QueueEntity>().Single().Id);
            Assert.Equal(name, queues.GetQueueApplication(app).Rows[0]["IDXQUEUE_NAME"]);

            Assert.True(queues.SaveAssociate(queue, app, "admin", false));
            Assert.False(queues.ApplicationIsAssociated(queue, app));
            queues.Delete(queue);
            situations.Delete(situation);
            pendencies.Delete(pendency);
            Assert.False(situations.CheckSituation(company, name) || pendencies.CheckPendencyExist(company, name) || queues.CheckExists(company, name));
        }

        [Fact]
        public void Fields_SaveGetRecognizeHasValueRemove()
        {
            var (_, _, app, code) = NewApplication();
            var fields = new FieldBiz(new FieldDataAccess(Connection));
            fields.Save(null, app, "CPF do cliente", "CPF", "Cpf", 1, 2, 11, true, 10, 20, 30, 40, null, null, null, "000.000.000-00", true, 120, 1, true);
            fields.Save(null, app, "Nome", "NOME", "Nome", 1, 1, 100, false, null, null, null, null, null, null, null, null, false, 200, null, false);

            var all = fields.GetByApplication(new FieldCollection(), app);
            Assert.Equal(new[] { "NOME", "CPF" }, all.Select(f => f.Name));
            var cpf = (FieldEntity)all[1];
            Assert.Equal(new object[] { "000.000.000-00", true, 11, true }, new object[] { cpf.Mask, cpf.SaveMask, cpf.Length, cpf.IgnoreSymbols });

            Connection.FenbetoConnection.Execute<int>(0, $"create table {code}_data (cpf varchar(20), nome varchar(100)); insert into {code}_data values ('1', null)");
            var hasValue = fields.GetFieldAndHasValue(new DataTable(), app);
            Assert.Equal(new object[] { false, true }, hasValue.Rows.Cast<DataRow>().Select(r => r["HASVALUE"]).ToArray());
            Assert.Equal(new[] { "cpf", "nome" }, fields.GetTableStructure(code, "_DATA").Rows.Cast<DataRow>().Select(r => r["COLUMN_NAME"]));
            Connection.FenbetoConnection.Execute<int>(0, $"drop table {code}_data");

            fields.Remove(cpf.Id.Value);
            Assert.Single(fields.GetByApplication(new FieldCollection(), app));
            Assert.Null(fields.Get(new FieldEntity(), cpf.Id.Value).Id); // a removed field: an empty entity
        }

        [Fact]
        public void Files_SaveAndGet_AsBase64_AndTheUsersPicture()
        {
            var files = new FileBiz(new FileDataAccess(Connection));
            var id = files.Save(null, "logo", "logo.png", "Logotipo", new byte[] { 1, 2, 3, 250 }, "admin");
            var file = files.Get(new FileEntity(), id);
            Assert.Equal(new object[] { "logo.png", Convert.ToBase64String(new byte[] { 1, 2, 3, 250 }), "admin" }, new object[] { file.FileName, file.RawData, file.UserLogin });
            var text = files.Get(new FileEntity(), files.Save(null, "termo", "termo.txt", "Termo", "aceito", "admin"));
            Assert.Equal(new[] { "Termo", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("aceito")) }, new[] { text.Alias, text.RawData });

            var company = NewCompany(Unique("C"));
            Assert.Equal(file.RawData, files.GetUserImageProfile(NewUser(company, id).id));
            Assert.Equal(string.Empty, files.GetUserImageProfile(NewUser(company, null).id));
        }

        [Fact]
        public void Logs_DbScriptAndExternalIntegration()
        {
            var app = new Random().Next(100000, int.MaxValue);
            new DBScriptLogBiz(new DBScriptLogDataAccess(Connection)).Save("admin", app, "criar.sql");
            Assert.Equal(1L, Scalar($"select count(*) from dbscriptlog where app_id = {app} and dbslog_filename = 'criar.sql'"));

            var user = new Random().Next(100000, int.MaxValue);
            new ExternalIntegrationLogBiz(new ExternalIntegrationLogDataAccess(Connection)).Save(user, LogInfo, MethodBase.GetCurrentMethod(), "parametro");
            Assert.Contains("Logs_DbScriptAndExternalIntegration", (string)Connection.FenbetoConnection.Execute<object>(null, $"select logdtl_xml from externallog where user_id = {user}"));
        }
    }
}
