using System;
using System.Data;
using System.Linq;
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
        private const int Talvilia = 1;
        private static readonly ConnectionHelperSingleTenant Connection = new ConnectionHelperSingleTenant();
        private static readonly UserLogDataAccess UserLogDataAccess = new UserLogDataAccess(Connection);
        private static readonly UserLogBiz UserLogBiz = new UserLogBiz(UserLogDataAccess);
        private static readonly UserDataAccess UserDataAccess = new UserDataAccess(Connection, UserLogBiz, UserLogDataAccess);
        private static readonly AuthenticationDomainBiz DomainBiz = new AuthenticationDomainBiz(new AuthenticationDomainDataAccess(Connection));
        private static readonly UserBiz UserBiz = new UserBiz(UserDataAccess, DomainBiz);
        private static readonly AccessGroupLogDataAccess GroupLogDataAccess = new AccessGroupLogDataAccess(Connection);
        private static readonly AccessGroupDataAccess GroupDataAccess = new AccessGroupDataAccess(Connection, GroupLogDataAccess);
        private static readonly AccessGroupBiz GroupBiz = new AccessGroupBiz(GroupLogDataAccess, GroupDataAccess, Connection, UserBiz, UserLogBiz);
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

        private static int NewUser(string login, string password, int companyId, bool silentLogin = false)
            => UserBiz.Save(null, login, password, "Nome " + login, login + "@example.com", Talvilia, "Analista", companyId, "R1", 1,
                "5511", "12", silentLogin, false, null, "admin", null, null, null, null, null, "Home", 1, LogInfo).Value;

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
            Assert.Equal(new object[] { login, "Nome " + login, "talvilia", "E" + company, "Brasil", "Home", true, false },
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
            Assert.Equal("Outro Nome", UserBiz.GetByMail("outro@example.com", "talvilia").Name);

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
            UserBiz.UnlockUser(id);

            var error = Assert.Throws<Exception>(() => security.UpdatePassword(login, "Senha#123", "fraca1", 1, "admin", false, LogInfo, true, true, true, false, 6, 3));
            Assert.StartsWith("NotStrongPassword|", error.Message);
            Assert.Throws<ArgumentException>(() => security.UpdatePassword(login, "errada", "Nova#Senha1", 1, "admin", false, LogInfo, true, true, true, false, 6, 3));
            security.UpdatePassword(login, "Senha#123", "Nova#Senha1", 1, "admin", true, LogInfo, true, true, true, false, 6, 3);
            Assert.Equal("PasswordExpired", security.GetTokenToLogin(login, "Nova#Senha1", false, false, null, false));
            Assert.Equal(string.Empty, security.GetTokenToLogin(login, "Senha#123", false, false, null, false));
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
    }
}
