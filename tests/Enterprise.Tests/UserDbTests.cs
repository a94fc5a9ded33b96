using System;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using Fenbeto.Connection.Helpers.v2;
using Fenbeto.Econtent.Ecm.Library;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Parameter.Helpers.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.Business;
using Fenbeto.Econtent.Ecm.Library.User.DataAccess;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using Fenbeto.Econtent.Ecm.Library.User.Enumerators;
using Fenbeto.ExternalAuthentication.Library.Business;
using Moq;
using Zeev.Cloud.Azure.KeyVault;
using Zeev.Cloud.Azure.StorageAccount;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// 014 as its caller joins it: the Biz and DataAccess classes on ConnectionHelperSingleTenant, against the
    /// PostgreSQL that .ci/run starts (database/p_User.sql, p_AccessGroup.sql, ... and tables_user.sql).
    /// </summary>
    public class UserDbTests : IDisposable
    {
        private const int Econtent = 1;
        private static readonly ConnectionHelperSingleTenant Connection = new ConnectionHelperSingleTenant();
        private static readonly UserLogDataAccess UserLogDataAccess = new UserLogDataAccess(Connection);
        private static readonly UserLogBiz UserLogBiz = new UserLogBiz(UserLogDataAccess);
        private static readonly UserDataAccess UserDataAccess = new UserDataAccess(Connection, UserLogBiz, UserLogDataAccess);
        private static readonly AuthenticationDomainBiz DomainBiz = new AuthenticationDomainBiz(new AuthenticationDomainDataAccess(Connection));
        private static readonly UserBiz UserBiz = new UserBiz(UserDataAccess, DomainBiz);
        private static readonly AccessGroupLogDataAccess GroupLogDataAccess = new AccessGroupLogDataAccess(Connection);
        private static readonly AccessGroupDataAccess GroupDataAccess = new AccessGroupDataAccess(Connection, GroupLogDataAccess);
        internal static readonly AccessGroupBiz GroupBiz = new AccessGroupBiz(GroupLogDataAccess, GroupDataAccess, Connection, UserBiz, UserLogBiz);
        private static readonly AccessControlBiz AccessControlBiz = new AccessControlBiz(new AccessControlDataAccess(Connection), GroupDataAccess);
        private static readonly CommonLogInformation LogInfo = new CommonLogInformation { IsSsl = true, MachineClient = "estacao", IpClient = "127.0.0.1", Url = "http://app.example/usuarios" };
        private static readonly Random Random = new Random();

        private static object Scalar(string sql) => Connection.FenbetoConnection.Execute<object>(null, sql);

        private static int NewCompany(int maxRetries = 0, int daysToExpire = 0, int lastPasswords = 0)
        {
            var id = Random.Next(100000, int.MaxValue);
            Scalar($"insert into company (comp_id, comp_name, comp_alias, comp_passwordmaxretries, comp_passworddaystoexpire, comp_lastpasswordstocheck) values ({id}, 'Empresa {id}', 'E{id}', {maxRetries}, {daysToExpire}, {lastPasswords})");
            return id;
        }

        private static string NewLogin() => "u" + Guid.NewGuid().ToString("N").Substring(0, 12);

        private static int NewUser(string login, string password, int companyId, bool silentLogin = false, int? id = null, bool forceChange = false)
            => UserBiz.Save(id, login, password, "Nome " + login, login + "@example.com", Econtent, "Analista", companyId, "R1", 1,
                "5511", "12", silentLogin, false, null, "admin", null, null, null, null, null, "Home", 1, LogInfo, forceChange).Value;

        public void Dispose() => System.Web.HttpContext.Current = null;

        // The token carries the device's fingerprint: the login runs inside a web request.
        private static SecurityBiz NewSecurityBiz()
        {
            UserTests.NewWebRequest();
            return new SecurityBiz(GroupDataAccess, AccessControlBiz, UserBiz, UserDataAccess, DomainBiz, new Mock<IExternalAuthenticationBiz>().Object, new Mock<IParameterHelper>().Object);
        }

        [Fact]
        public void Users_SaveGetListEnableAndLog()
        {
            var company = NewCompany();
            var login = NewLogin();
            var id = NewUser(login, "Senha#123", company);

            var user = UserBiz.GetUserCompleted(new UserCompletedEntity(), id, null, null);
            Assert.Equal(new object[] { login, "Nome " + login, "econtent", "E" + company, "Brasil", "Home", true, false },
                new object[] { user.LogOn, user.Name, user.AuthenticateName, user.Company, user.Country, user.SilentLoginRedirect, user.Active, user.Locked });
            Assert.Null(user.PasswordExpiration);
            Assert.Throws<Exception>(() => NewUser(login.ToUpper(), "x", company));

            var filter = new Filter(true) { StartRow = 1, EndRow = 10 };
            filter.Add("companyId", company.ToString());
            NewUser(NewLogin(), "Senha#123", company);
            var list = UserBiz.Get(new UserCollection(), filter, out int? count, (UserLoggedEntity)null, null, "user_login", "DESC", ResultType.Entity, null, null, null);
            Assert.Equal(2, count);
            Assert.Equal(list.Cast<UserEntity>().Select(u => u.LogOn).OrderByDescending(l => l, StringComparer.Ordinal), list.Cast<UserEntity>().Select(u => u.LogOn));

            UserBiz.Active(id, login, false, "admin", 1, LogInfo);
            Assert.False(UserBiz.Get(new UserDetailsEntity(), id, null, null).Active);
            UserBiz.SaveUserNameAndMail(id, login, "Outro Nome", "outro@example.com", 1, "admin", LogInfo);
            Assert.Equal("Outro Nome", UserBiz.GetByMail("outro@example.com", "econtent").Name);

            var log = UserLogBiz.get(login, null, null, null, null, null, out int? logCount);
            Assert.Equal(3, logCount);
            Assert.Equal(new[] { (int)UserLogTypes.AlterUser, (int)UserLogTypes.InactivateUser, (int)UserLogTypes.CreaterUser },
                log.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["USERLOGTYPE_ID"])));
            Assert.Contains(login, log.Rows[2]["USERLOG_XML"].ToString());
        }

        [Fact]
        public void PasswordLogin_RefusesWrongPassword_LocksAfterTheCompanysRetries_AndChangesPasswordUnderItsPolicy()
        {
            var company = NewCompany(maxRetries: 2, lastPasswords: 3);
            var login = NewLogin();
            var id = NewUser(login, "Senha#123", company);
            var security = NewSecurityBiz();

            Assert.Equal(login, new UserLoggedEntity(security.GetTokenToLogin(login, "Senha#123", false, false, null, false)).LogOn);
            Assert.Equal(string.Empty, security.GetTokenToLogin(login, "errada", false, false, null, false));
            Assert.False(UserBiz.Get(new UserDetailsEntity(), id, null, null).Locked);
            Assert.Equal(string.Empty, security.GetTokenToLogin(login, "errada", false, false, null, false));
            Assert.True(UserBiz.Get(new UserDetailsEntity(), id, null, null).Locked);
            Assert.Equal("UserLocked", security.GetTokenToLogin(login, "Senha#123", false, false, null, false));
            Assert.Equal("UserLocked", security.GetTokenToLogin(login, "Senha#123", false, false, null, false));
            UserBiz.UnlockUser(id);

            var error = Assert.Throws<Exception>(() => security.UpdatePassword(login, "Senha#123", "fraca1", 1, "admin", false, LogInfo, true, true, true, false, 6, 3));
            Assert.StartsWith("NotStrongPassword|", error.Message);
            Assert.Throws<ArgumentException>(() => security.UpdatePassword(login, "errada", "Nova#Senha1", 1, "admin", false, LogInfo, true, true, true, false, 6, 3));
            security.UpdatePassword(login, "Senha#123", "Nova#Senha1", 1, "admin", true, LogInfo, true, true, true, false, 6, 3);
            Assert.Equal("PasswordExpired", security.GetTokenToLogin(login, "Nova#Senha1", false, false, null, false));
            Assert.Equal(string.Empty, security.GetTokenToLogin(login, "Senha#123", false, false, null, false));
        }

        [Fact]
        public void NewInternalUser_MustChangeThePassword_AndAnEditWithoutPasswordKeepsIt()
        {
            var company = NewCompany();
            var login = NewLogin();
            NewUser(login, "Senha#123", company, forceChange: true);
            var security = NewSecurityBiz();
            Assert.Equal("PasswordExpired", security.GetTokenToLogin(login, "Senha#123", false, false, null, false));

            login = NewLogin();
            var id = NewUser(login, "Senha#123", company);
            NewUser(login, null, company, id: id);
            Assert.Equal(login, new UserLoggedEntity(security.GetTokenToLogin(login, "Senha#123", false, false, null, false)).LogOn);
        }

        [Fact]
        public void AccessGroups_SaveMembersPermissionsEnable_LogAndTokens()
        {
            var company = NewCompany();
            var login = NewLogin();
            var userId = NewUser(login, "Senha#123", company);
            var name = "grupo " + login;

            var groupId = GroupBiz.Save(null, name, "descrição", "admin", false, company, new[] { "1", "2", "c|" + company + "|4" }, new[] { "c|" + company + "|30" }, new string[0], 0, 1, LogInfo);
            GroupBiz.AddUser(new[] { groupId }, new[] { userId }, null, new[] { groupId }, 1, "admin", LogInfo);

            var groups = GroupBiz.Get(new AccessGroupCollection(), userId, null, null, null, out int? count, null, null);
            Assert.Equal(name, groups.Cast<AccessGroupEntity>().Single().Name);
            Assert.Equal(1, Convert.ToInt32(GroupBiz.GetUsers(groupId, null, true, null, null).Rows.Count));
            Assert.False(GroupBiz.CanDelete(groupId));
            Assert.Equal(new[] { "1", "2", "c|" + company + "|4" }, GroupBiz.GetAccessGroupPermissionList(groupId).Rows.Cast<DataRow>().Select(r => r["GRANT_KEY"].ToString()).OrderBy(k => k));

            // The login recalculates the tokens (the user was marked): global A3, company A3D1.
            var token = new UserLoggedEntity(NewSecurityBiz().GetTokenToLogin(login, "Senha#123", false, false, null, false));
            Assert.Equal("A3", AccessControlBiz.GetToken(userId, null, null, null, false, false));
            Assert.Equal("A3D1", AccessControlBiz.GetToken(userId, company, null, null, false, false));
            Assert.True(AccessControlBiz.HasPermission(AccessControlBiz.GetToken(userId, company, null, null, false, false), "D1"));

            GroupBiz.Active(groupId, false, 1, LogInfo);
            var byId = new Filter(true);
            byId.Add("groupId", groupId.ToString());
            Assert.True(GroupBiz.Get(new AccessGroupCollection(), null, null, null, byId, out count, null, null).Cast<AccessGroupEntity>().Single().Disabled);
            Assert.Null(AccessControlBiz.GetToken(userId, company, null, null, true, false));

            var log = new AccessGroupLogBiz(GroupLogDataAccess).Get(name, null, null, null, null, null, out int? logCount);
            Assert.Equal(2, logCount);
            Assert.Equal("A3", Scalar($"select accgrplogprm_token from accgrp_logpermission p join accgrp_log l on l.accgrplog_id = p.accgrplog_id where l.accgrp_id = {groupId} and p.comp_id is null"));
            Assert.Equal("<queues><queue>30</queue></queues>", Scalar($"select accgrplogprm_queue from accgrp_logpermission p join accgrp_log l on l.accgrplog_id = p.accgrplog_id where l.accgrp_id = {groupId} and p.comp_id = {company}"));
        }
    
        [Fact]
        public void SilentLogin_ProtocolReadWithinItsLimitAndExpiry_ListedUpdatedDeleted()
        {
            var biz = new SilentLoginBiz(new SilentLoginDataAccess(Connection));
            var protocol = Guid.NewGuid();
            var mark = "id" + protocol.ToString("N");
            biz.Insert(protocol, "<login>maria</login>", DateTime.Now.AddHours(1), "Web", mark, "admin", 2);

            Assert.Equal("<login>maria</login>", biz.Get(protocol, true));
            biz.UpdateLimitAccess(protocol);
            biz.UpdateLimitAccess(protocol);
            Assert.True(string.IsNullOrEmpty(biz.Get(protocol, true)));
            Assert.Equal("<login>maria</login>", biz.Get(protocol));

            var expired = Guid.NewGuid();
            biz.Insert(expired, "<login>velho</login>", DateTime.Now.AddMinutes(-1), "Web", mark, "admin", 0);
            Assert.True(string.IsNullOrEmpty(biz.Get(expired)));

            biz.Update(protocol, false, "gestor");
            biz.Update(expired, "falhou");
            Assert.True(string.IsNullOrEmpty(biz.Get(protocol)));
            var list = biz.Get(null, null, null, null, null, null, null, null, null, "Web", out int? count, mark, null, null, null, new Filter(true) { StartRow = 1, EndRow = 10 }, "sl_expires", "DESC");
            Assert.Equal(2, count);
            Assert.Equal(new object[] { protocol, false, "gestor", 2 }, new object[] { list.Rows[0]["SL_PROTOCOL"], list.Rows[0]["SL_ACTIVE"], list.Rows[0]["SL_USER"], Convert.ToInt32(list.Rows[0]["SL_ACCESSCOUNT"]) });
            Assert.Equal("falhou", list.Rows[1]["SL_ERROR"]);

            biz.Delete(expired);
            Assert.Equal("Home", UserDataAccess.GetUserSilentLoginRedirect(NewUser(NewLogin(), "Senha#123", NewCompany(), true)));
            biz.Get(null, null, null, null, null, null, null, null, null, null, out count, mark, null, null, null, null, null, null);
            Assert.Equal(1, count);
        }

        [Fact]
        public void Profiles_SavedListedDisabled_WithProcessSettings_AndUsersLogged()
        {
            var company = NewCompany();
            var profiles = new ProfileBiz(new ProfileDataAccess(Connection));
            var first = profiles.Save("Perfil A " + company, "primeiro", company, "admin");
            var second = profiles.Save("Perfil B " + company, "segundo", company, "admin");
            profiles.Save(second, "Perfil C " + company, "terceiro", company, "gestor");
            var one = profiles.Get(new ProfileEntity(), second);
            Assert.Equal(new object[] { "Perfil C " + company, "terceiro", "E" + company, "gestor", false }, new object[] { one.Name, one.Description, one.CompanyAlias, one.UserLogin, one.Disabled });

            profiles.Disabled(first, true, "admin");
            var enabled = profiles.Get(new ProfileCollection(), null, null, "E" + company, false, null, null, 1, 10, out int? count);
            Assert.Equal(new[] { second }, enabled.Select(p => p.Id));
            profiles.GetByPermission(new DataTable(), null, null, company, 1, "AdmProfiles", 1, 1, out count, "prf_name", "DESC");
            Assert.Equal(2, count);

            var processProfiles = new ProcessProfileBiz(new ProcessProfileDataAccess(Connection));
            processProfiles.save(70, second, "<settings/>", "<published/>", "admin", 11, 1);
            processProfiles.save(70, second, "<settings a=\"1\"/>", "<published/>", "gestor", 12, 1);
            var setting = processProfiles.Get(new ProcessProfileEntity(), second, 70);
            Assert.Equal(new object[] { "<settings a=\"1\"/>", "gestor", 12 }, new object[] { setting.Setting, setting.UserLogin, setting.HashCode });
            Assert.Equal(new[] { second }, profiles.GetByProcess(70, 1, null, company).Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["PRF_ID"])));

            var login = NewLogin();
            var userId = NewUser(login, "Senha#123", company);
            var userProfiles = new UserProfileBiz(new UserProfileDataAccess(Connection), UserBiz, UserLogBiz, Connection);
            userProfiles.Save(new[] { first, second }, new[] { userId }, 1, "admin", LogInfo);
            userProfiles.Delete(new[] { first }, new[] { userId }, 1, "admin", new[] { first }, LogInfo);
            var ofUser = userProfiles.Get(new UserProfileCollection(), null, userId, null, null, out count);
            Assert.Equal(new[] { "Perfil C " + company }, ofUser.Select(p => p.ProfileName));
            Assert.Equal(1, userProfiles.Get(new DataTable(), second, login, true, null, null, null, null, out count).Rows.Count);
            var log = UserLogBiz.get(login, null, null, null, UserLogTypes.ManagerProfile, null, out count);
            Assert.Equal(2, count);
            Assert.Contains("profileId=\"" + second + "\"", log.Rows[1]["USERLOG_XML"].ToString());

            // No profile ids: every profile of the user goes; the other user keeps his.
            var other = NewUser(NewLogin(), "Senha#123", company);
            userProfiles.Save(new[] { second }, new[] { other }, 1, "admin", LogInfo);
            userProfiles.Delete(new int[0], new[] { userId }, 1, "admin", new[] { second }, LogInfo);
            Assert.Equal(new[] { other }, userProfiles.Get(new UserProfileCollection(), second, null, null, null, out count).Select(p => p.UserId));

            processProfiles.Delete(70, second);
            Assert.Null(processProfiles.Get(new ProcessProfileEntity(), second, 70));
            profiles.Delete(second);
            Assert.Null(profiles.Get(new ProfileEntity(), second));
            Assert.Equal(0, userProfiles.Get(new DataTable(), second, null, null, null, out count).Rows.Count);
        }

        [Fact]
        public void Preferences_SavedPerProcessAndSearchType_ReplacedAndDeleted()
        {
            var userId = NewUser(NewLogin(), "Senha#123", NewCompany());
            var biz = new UserPreferenceBiz(new UserPreferenceDataAccess(Connection));
            biz.Save(userId, 70, null, null, "<colunas>a</colunas>", "Simple");
            biz.Save(userId, 70, null, null, "<colunas>b</colunas>", "Simple");
            biz.Save(userId, 70, null, null, "<colunas>c</colunas>", "Advanced");

            var preference = biz.Get(new UserPreferenceEntity(), userId, 70, null, null, "Simple");
            Assert.Equal(new object[] { userId, 70, null, "<colunas>b</colunas>" }, new object[] { preference.UserId, preference.ProcessId, preference.ProfileId, preference.Value });
            Assert.Equal(1, biz.Get(new DataTable(), userId, 70, null, null, "Simple").Rows.Count);
            Assert.Null(biz.Get(new UserPreferenceEntity(), userId, 71, null, null, "Simple").Value);

            biz.Delete(userId, 70, null, null, "Simple");
            Assert.Null(biz.Get(new UserPreferenceEntity(), userId, 70, null, null, "Simple").Value);
            Assert.Equal("<colunas>c</colunas>", biz.Get(new UserPreferenceEntity(), userId, 70, null, null, "Advanced").Value);

            // No user: the process's preference goes for every user.
            var other = NewUser(NewLogin(), "Senha#123", NewCompany());
            biz.Save(other, 70, null, null, "<colunas>d</colunas>", "Advanced");
            biz.Delete(null, 70, null, null, "Advanced");
            Assert.Null(biz.Get(new UserPreferenceEntity(), userId, 70, null, null, "Advanced").Value);
            Assert.Null(biz.Get(new UserPreferenceEntity(), other, 70, null, null, "Advanced").Value);
        }

        [Fact]
        public void Substitutes_SavedInPeriod_AssumedListedLoggedAndRemoved()
        {
            var company = NewCompany();
            var owner = NewUser(NewLogin(), "Senha#123", company);
            Scalar($"insert into accessgroup_users select accgrp_id, {owner} from access_group where accgrp_name = 'Administradores'");
            var substitute = NewUser(NewLogin(), "Senha#123", company);
            var biz = new UserSubstituteBiz(new UserSubstituteDataAccess(Connection, new UserSubstituteLogDataAccess(Connection)));

            var id = biz.SaveSubstitutes(null, owner, 1, owner, substitute, DateTime.Now.AddDays(-1), DateTime.Now.AddHours(12), "férias", LogInfo);
            Assert.True(id > 0);
            Assert.Equal(new[] { substitute }, biz.GetSubstitutes(owner, null, null).Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["SBT_USER_ID"])));
            Assert.True(biz.VerifyExistWhoCanIAssume(substitute));
            Assert.Equal(new[] { owner }, biz.GetUserWhoCanIAssume(null, substitute, null).Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["USER_ID"])));
            Assert.Equal(1, biz.GetUserWhoCanIAssumePeriodToExpire(null, substitute, owner).Rows.Count);
            Assert.Equal(new[] { owner }, UserBiz.GetUserToAssume(new Filter(true) { StartRow = 1, EndRow = 5 }, out int? count, null, null, "E" + company, 1, substitute).Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["USER_ID"])));

            Assert.Equal(id, biz.SaveSubstitutes(id, owner, 1, owner, substitute, DateTime.Now.AddDays(2), DateTime.Now.AddDays(5), "depois", LogInfo));
            Assert.False(biz.VerifyExistWhoCanIAssume(substitute));
            Assert.Equal("depois", biz.GetSubstitutes(owner, substitute, null, null, null).Rows[0]["USERSBT_OBSERVATION"]);

            biz.DeleteUserSubstitute(id, owner, 1, substitute, LogInfo);
            Assert.Equal(0, biz.GetSubstitutes(owner, null, null).Rows.Count);
            Assert.Equal("1,2,3", Scalar($"select string_agg(uslgt_id::text, ',' order by usersbtlog_id) from user_substitute_log where sbt_user_id = {substitute}"));
            Assert.Contains("férias", Scalar($"select usersbtlog_xml from user_substitute_log where sbt_user_id = {substitute} and uslgt_id = 1").ToString());

            biz.SaveSubstitutes(null, owner, 1, owner, substitute, null, null, null, LogInfo);
            biz.RemoveAllSubstitutes(owner);
            Assert.Equal(0, biz.GetSubstitutes(owner, null, null).Rows.Count);
        }

        [Fact]
        public void PasswordReset_TokenReadsBackItsUser_UntilItExpires()
        {
            var userId = NewUser(NewLogin(), "Senha#123", NewCompany());
            var dataAccess = new UserPasswordResetDataAccess(Connection);
            var biz = new UserPasswordResetBiz(dataAccess);

            var token = biz.Add(userId);
            Assert.Equal(128, token.Length);
            Assert.Equal(userId, biz.Get(token).UserId);
            Assert.Equal(0, biz.Get(token.ToLower()).UserId);

            // Tokens live 15 minutes (appSetting ResetPasswordExpireMinutes unset).
            string Issued(int minutesAgo)
            {
                var entity = new UserPasswordResetEntity { Key = Guid.NewGuid(), UserId = userId, InsertDate = DateTime.Now.AddMinutes(-minutesAgo) };
                entity.Token = new Hash(SHA512.Create()).GetEncryptedToken(entity.ConcatToEncrypt());
                dataAccess.Insert(entity);
                return entity.Token;
            }
            Assert.Equal(userId, biz.Get(Issued(14)).UserId);
            Assert.Equal(0, biz.Get(Issued(16)).UserId);
        }

        [Fact]
        public void JwtAudiences_FromTheDatabase_FirstActive_AndEachTokenIdAcceptedOnce()
        {
            var uid = Guid.NewGuid();
            var company = NewCompany();
            Scalar($"update jwt_audience set jwt_active = false");
            Scalar($"insert into jwt_audience (jwt_uid, jwt_name, jwt_secret, jwt_encryption_key, comp_id) values ('{uid}', 'BPMS', 'segredo', 'chave', {company})");
            Scalar($"insert into jwt_audience (jwt_uid, jwt_name, jwt_active) values ('{Guid.NewGuid()}', 'inativo', false)");
            var biz = new JWTAudienceBiz(new JWTAudienceDataAccess(Connection), null, null);

            var jwt = biz.Get(uid, 0);
            Assert.Equal(new object[] { uid, "BPMS", "segredo", "chave", company.ToString() }, new object[] { jwt.CodJwtUId, jwt.DsName, jwt.DsSecret, jwt.DsEncryptionKey, jwt.DsAudienceId });
            Assert.Null(biz.Get(Guid.NewGuid(), 0));
            Assert.Equal(uid, biz.GetFirstAudienceActive().Rows[0]["JWT_UID"]);

            var jti = Guid.NewGuid().ToString();
            Assert.True(biz.IsValidAudienceTokenAndRegister(jti, "eyJ.a.b"));
            Assert.False(biz.IsValidAudienceTokenAndRegister(jti, "eyJ.a.b"));
        }

        [Fact]
        public void AccessLog_SavesTheLoginWithTheForwardedAddressAndBrowser()
        {
            UserTests.NewWebRequest(new System.Collections.Generic.Dictionary<string, string> { { "X-Forwarded-For", "127.0.0.2" } });
            var login = NewLogin();
            new AccessLogBiz(new AccessLogDataAccess(Connection)).Save(AccessLogTypes.LoginSuccessful, login, "visitante", new AccessLogInformation("estacao", null, null));

            var row = Connection.FenbetoConnection.Execute<DataTable>(null, $"select * from access_log where user_login = '{login}'").Rows[0];
            Assert.Equal(new object[] { (int)AccessLogTypes.LoginSuccessful, "127.0.0.2", "visitante", "UNIX" }, new object[] { row["ACCLOGTYPE_ID"], row["ACCLOG_IP"], row["ACCLOG_USERADHOC"], row["ACCLOG_OS"] });
            Assert.Contains("<clientMachine>estacao</clientMachine>", row["ACCLOG_DETAILS"].ToString());
        }

        [Fact]
        public void AuthenticationDomains_SavedFoundDisabledAndDeleted()
        {
            var company = NewCompany();
            var name = "dom" + company;
            var id = DomainBiz.Save(null, name, "Domínio " + company, company);
            Assert.True(DomainBiz.CheckAuthenticationDomainExists(name.ToUpper()));
            Assert.Equal(name, DomainBiz.GetAuthenticationDomainById(new DataTable(), id).Rows[0]["ATTDMN_NAME"]);
            Assert.Equal(1, DomainBiz.GetAuthenticationDomains(new DataTable(), name, true).Rows.Count);

            DomainBiz.Save(id, name, "Outro " + company, company);
            DomainBiz.ActiveDeactive(id, true);
            Assert.Equal(0, DomainBiz.GetAuthenticationDomains(new DataTable(), name, true).Rows.Count);
            var found = DomainBiz.GetAuthenticationDomains(new DataTable(), "Outro " + company, company, out int count, 1, 10, null, null, false);
            Assert.Equal(new object[] { 1, true }, new object[] { count, found.Rows[0]["ATTDMN_DISABLED"] });

            DomainBiz.Delete(id);
            Assert.False(DomainBiz.CheckAuthenticationDomainExists(name));
        }

        [Fact]
        public void FrameAncestors_AndPermissions_ReadAsTheScreensBindThem()
        {
            var frames = new FrameAncestorBiz(new FrameAncestorDataAccess(Connection));
            var url = "https://" + NewLogin() + ".example";
            frames.Add(url, 3);
            frames.Add(url + "/b", null);
            var all = frames.GetAll(new FrameAncestorCollection()).Where(f => f.Url.StartsWith(url)).ToList();
            Assert.Equal(new int?[] { 3, null }, all.Select(f => f.JwtAudienceId));
            Assert.True(all[0].InsertDate > DateTime.Now.AddMinutes(-5));

            var permissions = new PermissionBiz(new PermissionDataAccess(Connection)).Get(new PermissionGroupCollection());
            var docEdit = permissions["DocEdit"];
            Assert.Equal(new object[] { "D", 2, "Documentos", true, true }, new object[] { docEdit.Group, docEdit.Position, docEdit.GroupAlias, docEdit.Owner, docEdit.App });
            Assert.Equal(new[] { "AdmUsers", "AdmGroups", "AdmProfiles", "DocView", "DocEdit" }, permissions.Select(p => p.Name));
        }
    }
}
