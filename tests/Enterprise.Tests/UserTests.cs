using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.Security;
using Fenbeto.Econtent.Ecm.Library.Parameter.Helpers.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.Business;
using Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using Fenbeto.Econtent.Ecm.Library.User.Helpers;
using Fenbeto.ExternalAuthentication.Library.Business;
using Fenbeto.Security.Criptography;
using Moq;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>014 User: the jobs of SecurityBiz and AccessControlBiz that need no database, with the data access faked.</summary>
    public class UserTests : IDisposable
    {
        private static readonly string AppFolder = ProgramRunner.NewFolder();
        private readonly Mock<IUserBiz> _userBiz = new Mock<IUserBiz>();
        private readonly Mock<IUserDataAccess> _userDataAccess = new Mock<IUserDataAccess>();
        private readonly Mock<IAuthenticationDomainBiz> _domains = new Mock<IAuthenticationDomainBiz>();
        private readonly Mock<IParameterHelper> _parameters = new Mock<IParameterHelper>();

        private SecurityBiz NewSecurityBiz()
            => new SecurityBiz(new Mock<IAccessGroupDataAccess>().Object, new Mock<IAccessControlBiz>().Object, _userBiz.Object,
                _userDataAccess.Object, _domains.Object, new Mock<IExternalAuthenticationBiz>().Object, _parameters.Object);

        private static UserDetailsEntity NewUser(string password = null, string passwordHash = null)
            => new UserDetailsEntity { Id = 7, Name = "Maria Souza", LogOn = "maria", Mail = "maria@example.com", CompanyId = 3,
                Company = "ACME", Active = true, Password = password, PasswordHash = passwordHash };

        /// <summary>A web request as IIS hands it on: headers, client address and port.</summary>
        private sealed class Request : SimpleWorkerRequest
        {
            private readonly Dictionary<string, string> _headers;
            public Request(Dictionary<string, string> headers) : base("/", AppFolder, "login.aspx", "", new StringWriter()) => _headers = headers;
            public override string GetKnownRequestHeader(int index)
                => _headers.TryGetValue(GetKnownRequestHeaderName(index), out var value) ? value : null;
            public override string[][] GetUnknownRequestHeaders()
            {
                var unknown = new List<string[]>();
                foreach (var header in _headers)
                    if (GetKnownRequestHeaderIndex(header.Key) < 0) unknown.Add(new[] { header.Key, header.Value });
                return unknown.ToArray();
            }
            public override string MapPath(string virtualPath) => AppFolder;
            public override string GetRemoteAddress() => "127.0.0.9";
            public override int GetRemotePort() => 5555;
            public override string GetServerVariable(string name) => name == "REMOTE_PORT" ? "5555" : null;
        }

        public void Dispose() => HttpContext.Current = null;

        internal static void NewWebRequest(Dictionary<string, string> extra = null)
        {
            var headers = new Dictionary<string, string> { { "User-Agent", "Mozilla/5.0 (X11; Linux)" }, { "Accept-Language", "pt-BR" } };
            foreach (var header in extra ?? new Dictionary<string, string>()) headers[header.Key] = header.Value;
            // With a request in hand, Mono reads the configuration as a web application does: give it its paths.
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appPath", AppFolder);
            HttpContext.Current = new HttpContext(new Request(headers));
        }

        [Fact]
        public void IsLogged_IsFalse_WithoutASessionCookie() => Assert.False(NewSecurityBiz().IsLogged());

        [Fact]
        public void PasswordLogin_ChecksSaltedHash_CountsFailures_AndMovesLegacyPasswordToHash()
        {
            NewWebRequest();
            var user = NewUser(passwordHash: Zeev.Security.Cryptography.Helper.HashHelper.GeneratePasswordHash("Segredo#2024"));
            _userBiz.Setup(b => b.GetByLogon("maria", "econtent")).Returns(user);
            var biz = NewSecurityBiz();

            var token = biz.GetTokenToLogin("maria", "Segredo#2024", false, false, null, false);
            Assert.Equal("maria", new UserLoggedEntity(token).LogOn);
            _userDataAccess.Verify(d => d.UpdatePasswordRetryCount(7, 0));

            Assert.Equal(string.Empty, biz.GetTokenToLogin("maria", "segredo#2024", false, false, null, false));
            _userDataAccess.Verify(d => d.UpdatePasswordRetryCount(7, null));

            // A password still kept with TripleDES is accepted once and rewritten as a salted hash.
            user.PasswordHash = null;
            user.Password = new TripleDESText(string.Empty).Encrypt("Antiga#1");
            string newHash = null;
            _userDataAccess.Setup(d => d.ChangePasswordToHashPassword("maria", It.IsAny<string>())).Callback<string, string>((l, h) => newHash = h);
            Assert.NotEmpty(biz.GetTokenToLogin("maria", "Antiga#1", false, false, null, false));
            Assert.True(Bridanex.Security.Cryptography.Helper.HashHelper.ValidatePassword(newHash, "Antiga#1"));
            Assert.False(Bridanex.Security.Cryptography.Helper.HashHelper.ValidatePassword(newHash, "Antiga#2"));

            user.Locked = true;
            Assert.Equal("UserLocked", biz.GetTokenToLogin("maria", "Antiga#1", false, false, null, false));
        }

        [Fact]
        public void DesktopLogin_WithSerialNumber_LocalUser_RunsWithoutActiveDirectory()
        {
            NewWebRequest();
            var domains = new DataTable();
            domains.Columns.Add("AUTHDOM_NAME");
            domains.Rows.Add("econtent");
            _domains.Setup(d => d.GetAuthenticationDomains(It.IsAny<DataTable>(), "econtent", true)).Returns(domains);
            _userBiz.Setup(b => b.Get(It.IsAny<UserDetailsEntity>(), "maria", "econtent", null, null, null))
                .Returns(NewUser(passwordHash: Bridanex.Security.Cryptography.Helper.HashHelper.GeneratePasswordHash("Segredo#2024")));
            var biz = NewSecurityBiz();

            Assert.Null(biz.DoLogin("maria", "Segredo#2024", null));
            var logged = new UserLoggedEntity(biz.DoLogin("maria", "Segredo#2024", "SN-0042"));
            Assert.Equal("SN-0042", logged.PhysicalMediaSerialNumber);
            Assert.Equal(string.Empty, biz.DoLogin("maria", "errada", "SN-0042"));
        }

        [Fact]
        public void TokenLogin_ReadsToken_SetsFormsCookie_AndKeepsDeviceFingerPrint()
        {
            NewWebRequest();
            _parameters.Setup(p => p.SessionTimeout).Returns("45");
            var biz = NewSecurityBiz();
            var token = biz.GetUserToken(NewUser(), false);

            var read = new UserLoggedEntity(token);
            Assert.Equal(7, read.Id);
            Assert.Equal("Maria Souza", read.Name);
            Assert.Equal(3, read.CompanyId);
            Assert.Equal("ACME", read.Company);
            Assert.False(read.SilentLogin);
            Assert.True(read.IsTheFingerPrintValid());

            biz.AuthenticateToken(token, "maria", "example.com", true, false);
            var cookie = HttpContext.Current.Response.Cookies[FormsAuthentication.FormsCookieName];
            Assert.Equal("example.com", cookie.Domain);
            var ticket = FormsAuthentication.Decrypt(cookie.Value);
            var logged = new UserLoggedEntity(ticket.Name);
            Assert.True(logged.SilentLogin);
            Assert.Equal("maria", logged.LogOn);
            Assert.True(ticket.Expiration - ticket.IssueDate == TimeSpan.FromMinutes(45));

            NewWebRequest(new Dictionary<string, string> { { "User-Agent", "curl/8.0" } });
            Assert.False(logged.IsTheFingerPrintValid());
        }

        [Fact]
        public void FingerPrint_TakesClientAddressFromAzureHeader_ThenForwardedFor_ThenRemoteAddress()
        {
            NewWebRequest();
            Assert.Equal("127.0.0.9-Mozilla/5.0 (X11; Linux)-pt-BR", ProfileHelper.GetFingerPrintByUserDevice());

            NewWebRequest(new Dictionary<string, string> { { "X-Forwarded-For", "127.0.0.2:5555, 127.0.0.3" } });
            Assert.Equal("127.0.0.2-Mozilla/5.0 (X11; Linux)-pt-BR", ProfileHelper.GetFingerPrintByUserDevice());

            NewWebRequest(new Dictionary<string, string> { { "X-Forwarded-For", "127.0.0.2" }, { "X-Azure-ClientIP", "127.0.0.4" } });
            Assert.Equal("127.0.0.4-Mozilla/5.0 (X11; Linux)-pt-BR", ProfileHelper.GetFingerPrintByUserDevice());
        }

        [Fact]
        public void PermissionToken_OrsPositionsPerGroup_AddsGlobalToCompany_AndIsChecked()
        {
            var permissions = new DataTable();
            foreach (var column in new[] { "COMP_ID", "OWNR_ID", "APP_ID", "PRM_GROUP", "PRM_POSITION", "ACCGRP_INTEGRATION", "ACCGRP_WEB" })
                permissions.Columns.Add(column);
            permissions.Rows.Add(null, null, null, "A", "1", "0", "1");
            permissions.Rows.Add(null, null, null, "A", "4", "0", "1");
            permissions.Rows.Add(null, null, null, "B", "2", "0", "1");
            permissions.Rows.Add("3", null, null, "A", "8", "0", "1");
            var dataAccess = new Mock<IAccessControlDataAccess>();
            dataAccess.Setup(d => d.GetGroupedPermissions(7)).Returns(permissions);
            var saved = new Dictionary<string, string>();
            dataAccess.Setup(d => d.SaveToken(7, It.IsAny<int?>(), null, null, It.IsAny<string>(), false))
                .Callback<int, int?, int?, int?, string, bool>((u, c, o, a, token, i) => saved[c?.ToString() ?? "global"] = token);
            var biz = new AccessControlBiz(dataAccess.Object, new Mock<IAccessGroupDataAccess>().Object);

            biz.RecalculateToken(7);

            dataAccess.Verify(d => d.DeleteToken(7));
            Assert.Equal("A5B2", saved["global"]);
            Assert.Equal("A13B2", saved["3"]);
            Assert.True(biz.HasPermission("A13B2", "A8"));
            Assert.False(biz.HasPermission("A5B2", "A8"));
            Assert.False(biz.HasPermission("A5B2", "C1"));
            Assert.False(biz.HasPermission(null, "A1"));
        }

        [Fact]
        public void PasswordChange_FollowsThePolicy_AndStoresASaltedHash()
        {
            var user = new UserEntity { Id = 7, LogOn = "maria", PasswordHash = Bridanex.Security.Cryptography.Helper.HashHelper.GeneratePasswordHash("Velha#2023") };
            _userBiz.Setup(b => b.Get(It.IsAny<UserEntity>(), "maria", null, true, null, null)).Returns(user);
            _userBiz.Setup(b => b.AlreadyUsedPassword(7, "Usada#2022x")).Returns(true);
            var biz = NewSecurityBiz();
            Func<string, string, int, Exception> change = (oldPassword, newPassword, minLength) => Record.Exception(() =>
                biz.UpdatePassword("maria", oldPassword, newPassword, 1, "admin", false, null, true, true, true, true, minLength, 5));

            Assert.Equal("MinLengthError|8", change("Velha#2023", "Ab#1", 8).Message);
            Assert.StartsWith("MaxLengthError|", change("Velha#2023", new string('a', 31), 8).Message);
            Assert.StartsWith("UserEqualsPasswordError|", change("Velha#2023", "Maria", 4).Message);
            Assert.Equal("PasswordAlreadyUsed|5", change("Velha#2023", "Usada#2022x", 8).Message);
            Assert.Equal("NotStrongPassword|A senha deve conter letras maiúsculas, minúsculas, números e caracteres especiais.", change("Velha#2023", "semforcaalguma", 8).Message);
            Assert.IsType<ArgumentException>(change("Errada#2023", "Nova#2024x", 8));

            string stored = null;
            _userDataAccess.Setup(d => d.UpdatePassword("maria", It.IsAny<string>(), "admin", false, 7, 1, null))
                .Callback<string, string, string, bool, int, int, Fenbeto.Econtent.Ecm.Library.Helper.CommonLogInformation>((l, hash, a, f, u, ad, i) => stored = hash);
            Assert.Null(change("Velha#2023", "Nova#2024x", 8));
            Assert.True(Bridanex.Security.Cryptography.Helper.HashHelper.ValidatePassword(stored, "Nova#2024x"));
            _userDataAccess.Verify(d => d.UpdatePasswordRetryCount(7, 0));
        }
    }
}
