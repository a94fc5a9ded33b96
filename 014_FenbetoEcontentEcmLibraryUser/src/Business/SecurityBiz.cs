/*
 * Issues and checks login tokens for users and turns them into forms-authentication cookies. The
 * login methods first find the user: in the local "econtent" domain by logon or e-mail, or in
 * Active Directory through PrincipalContext. They then check the account's status flags in a fixed
 * order and return a status code or an empty string when a check fails. After that they look up
 * the application pool and, if the UpdateToken flag is set, recalculate the permission token.
 * CreateToken builds the user XML with BindUserInfo and encrypts it with TripleDESText under the
 * configured key. AuthenticationTicket wraps that token in a FormsAuthenticationTicket cookie on
 * the current HTTP response.
 */
namespace Fenbeto.Econtent.Ecm.Library.User.Business
{
    #region Includes
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data;
    using System.DirectoryServices.AccountManagement;
    using System.Globalization;
    using System.Runtime.CompilerServices;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Web.Security;
    using System.Windows;
    using System.Xml.Linq;
    using Fenbeto.Security.Criptography;
    using Parameter.Helpers.Interfaces;
    using Fenbeto.CustomException;
    using Fenbeto.Econtent.Ecm.Library.Helper;
    using Entities;
    using Helpers;
    using Interfaces;
    using Fenbeto.ExternalAuthentication.Library.Business;
    using Fenbeto.ExternalAuthentication.Library.Entities;
    using DataAccess.Interfaces;
    using static Fenbeto.Econtent.Ecm.Library.Helper.ExtendsHelper;
    using Bridanex.Security.Cryptography.Helper;
    #endregion

    /// <summary>
    /// Keeps no mutable state of its own. The only things methods share are the injected
    /// collaborators and the configuration-backed key and URI properties, so calls do not depend on
    /// each other's order.
    /// </summary>
    public class SecurityBiz : ISecurityBiz
    {
        private readonly IAccessGroupDataAccess _accessGroupDataAccess;
        private readonly IAccessControlBiz _accessControlBiz;
        private readonly IUserBiz _userBiz;
        private readonly IUserDataAccess _userDataAccess;
        private readonly IAuthenticationDomainBiz _authenticationDomainBiz;
        private readonly IExternalAuthenticationBiz _externalAuthenticationBiz;
        private readonly IParameterHelper _parameterHelper;

        /// <summary>
        /// Stores the collaborators without null checks, so a null dependency only surfaces as an
        /// exception in the first method that uses it.
        /// </summary>
        public SecurityBiz(IAccessGroupDataAccess accessGroupDataAccess, IAccessControlBiz accessControlBiz, IUserBiz userBiz,
            IUserDataAccess userDataAccess, IAuthenticationDomainBiz authenticationDomainBiz, IExternalAuthenticationBiz externalAuthenticationBiz, IParameterHelper parameterHelper)
        {
            _accessGroupDataAccess = accessGroupDataAccess;
            _accessControlBiz = accessControlBiz;
            _userBiz = userBiz;
            _userDataAccess = userDataAccess;
            _authenticationDomainBiz = authenticationDomainBiz;
            _externalAuthenticationBiz = externalAuthenticationBiz;
            _parameterHelper = parameterHelper;
        }

        /// <summary>
        /// Fixed URI that scopes the desktop cookie store: GetCookie reads under it and DoLogOff
        /// writes under it. A new Uri instance is built on every access.
        /// </summary>
        private Uri Uri => new Uri("http://app.example");

        /// <summary>
        /// Read from appSettings on every access and returns string.Empty when the setting is
        /// missing or empty. The same value encrypts tokens in CreateToken and legacy passwords in
        /// ValidatePassword. Changing it makes stored TripleDES passwords stop matching the
        /// ciphertext of the entered password.
        /// </summary>
        private string CriptografyKey
        {
            get
            {
                var key = ConfigurationManager.AppSettings["CriptografyKey"];
                if (!string.IsNullOrEmpty(key))
                {
                    return key;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Any exception from the cookie read, such as when no cookie exists for the URI, becomes
        /// null, and so does an empty cookie string. Callers therefore only need a null-or-empty
        /// check.
        /// </summary>
        public string CurrentToken
        {
            get
            {
                try
                {
                    var authentication = GetCookie();
                    return string.IsNullOrEmpty(authentication) ? null : authentication;
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Uses the System.Windows.Application cookie store rather than the HTTP request, so this
        /// value comes from the desktop cookie store, not from the browser's request.
        /// </summary>
        private string GetCookie() => Application.GetCookie(Uri);

        #region Token and TicketAuthentication

        /// <summary>
        /// Local-domain login that only returns a token string and sets no cookie. It returns an
        /// empty string for an unknown user or a wrong password. It returns a status code for a
        /// locked, expired, silent-login-refused, inactive or integration-only account.
        /// </summary>
        public string GetTokenToLogin(string logOn, string password, bool forced, bool web, string cookieDomain,
            bool silentLogin)
        {
            // A record whose LogOn is null counts as not found, so the e-mail lookup runs next.
            // For example, typing an e-mail address fails the logon lookup and is then matched
            // here.
            var user = this._userBiz.GetByLogon(logOn, "econtent");
            if (user == null || user.LogOn == null)
            {
                user = this._userBiz.GetByMail(logOn, "econtent");
                if (user == null || user.LogOn == null)
                {
                    return string.Empty;
                }
            }

            // Locked is checked before the password, so a locked account gets "UserLocked" even
            // with a wrong password, and its retry count is not touched.
            if (user.Locked)
            {
                return "UserLocked";
            }

            // A forced login skips the password comparison, the retry-count bookkeeping and the
            // expiration check. The later status checks still apply.
            if (!forced)
            {
                if (!this.ValidatePassword(user.Password, user.PasswordHash, password,user.LogOn))
                {
                    // A failed comparison returns the same empty string as an unknown user, so the
                    // caller cannot tell the two cases apart.
                    this._userDataAccess.UpdatePasswordRetryCount(user.Id, null);
                    return string.Empty;
                }

                _userDataAccess.UpdatePasswordRetryCount(user.Id, 0);

                // Expiration is tested only after a correct password. With an expiration in the
                // past, the right password yields "PasswordExpired" and a wrong one yields "".
                if (user.PasswordExpiration.HasValue)
                {
                    if (user.PasswordExpiration.Value < DateTime.Now)
                    {
                        return "PasswordExpired";
                    }
                }
            }

            // Refuses a silent login for accounts whose SilentLogin flag is false. A normal login
            // (silentLogin false) never hits this check.
            if (user != null & silentLogin && !user.SilentLogin)
            {
                return "SilentLoginIsNotSupported";
            }

            if (!user.Active)
            {
                return "UserInactive";
            }

            // Integration-only accounts can obtain a token only through silent login.
            if (!silentLogin && user.OnlyIntegration)
            {
                return "OnlyIntegration";
            }

            string appCode = null;
            string appAlias = null;
            // Only the first returned row is used. With no rows, appCode and appAlias stay null,
            // and BindUserInfo then writes neither PoolCode nor PoolAlias.
            if (user.PoolId != null)
            {
                var result = this._userBiz.GetApplicationPool(user.Id, user.PoolId.Value);
                if (result != null && result.Rows.Count > 0)
                {
                    appCode = result.Rows[0]["APP_CODE"].ToString();
                    appAlias = result.Rows[0]["APP_ALIAS"].ToString();
                }
            }

            // RecalculateToken runs before the flag update. If recalculation throws,
            // UpdateUserUpdateToken is never reached and the flag keeps its current value.
            if (user.UpdateToken)
            {
                this._accessControlBiz.RecalculateToken(user.Id);

                this._accessGroupDataAccess.UpdateUserUpdateToken(null, user.Id, false, null);
            }

            // The typed logOn (possibly an e-mail) becomes DisplayLogon, while the stored
            // user.LogOn goes into the LogOn element. A null permission token is written as an
            // empty PermissionToken element.
            return this.CreateToken(user, logOn, null, user.CompanyId, user.Company, silentLogin, null, user.PoolId, appCode, appAlias, user.HomePageId, null);
        }

        /// <summary>
        /// Supports two stored formats. When PasswordHash is non-empty, HashHelper checks the
        /// candidate against it. Otherwise the legacy TripleDES value in Password is used and, when
        /// a login is given, migrated to a hash.
        /// </summary>
        private bool ValidatePassword(string userPassword, string userPasswordHash, string password, string userLogin = "")
        {
            var isNotEmptyHashPasswordField = !string.IsNullOrEmpty(userPasswordHash);

            var tripleDesText = new TripleDESText(CriptografyKey);
            bool isValidPassword;
            if (isNotEmptyHashPasswordField)
                isValidPassword = HashHelper.ValidatePassword(userPasswordHash, password);
            else
            {
                // Compares ciphertexts instead of decrypting the candidate. The stored value
                // matches only when encrypting the entered password with the current key
                // reproduces it exactly.
                isValidPassword = userPassword.Equals(tripleDesText.Encrypt(password));
                // Migration decrypts the stored password rather than using the entered one. It
                // therefore runs whether or not the entered password matched, and it saves the
                // hash of the real stored password.
                if (!string.IsNullOrEmpty(userLogin))
                    ChangePasswordToHashPassword(userLogin, tripleDesText.Decrypt(userPassword));
            }

            return isValidPassword;
        }

        /// <summary>
        /// Hashes the given plaintext and stores it for the account identified by logOn.
        /// </summary>
        private void ChangePasswordToHashPassword(string logOn, string password)
        {
            string hashPassword = HashHelper.GeneratePasswordHash(password);
            _userDataAccess.ChangePasswordToHashPassword(logOn, hashPassword);
        }

        /// <summary>
        /// Active Directory variant of the token request. The order is: the account must exist in
        /// the directory, then the domain must be registered, then the local user record must exist
        /// and pass the silent-login, active, locked and integration-only checks, and only then are
        /// the directory credentials verified. Active is tested before Locked here, the reverse of
        /// the local overload.
        /// </summary>
        public string GetTokenToLogin(string logOn, string domain, string password, bool forced, bool web, string cookieDomain, bool silentLogin)
        {
            var userExistsInDomain = false;
            // The context and principal are disposed right after the existence check. The later
            // credential check opens its own context.
            using (var con = new PrincipalContext(ContextType.Domain, domain))
            using (var user = UserPrincipal.FindByIdentity(con, IdentityType.SamAccountName, logOn))
            {
                if (user == null)
                    return string.Empty;
                userExistsInDomain = true;
            }

            // The empty DataTable is replaced by the returned table. If no registered
            // authentication domain matches, the result is "DomainNotExists" even though the
            // directory account exists.
            var authenticationDomains = new DataTable();
            authenticationDomains = _authenticationDomainBiz.GetAuthenticationDomains(authenticationDomains, domain, true);
            if (authenticationDomains.Rows.Count == 0)
                return "DomainNotExists";

            var user2 = _userBiz.Get(new UserDetailsEntity(), logOn, domain, null, null, null);

            if (user2 != null & silentLogin && !user2.SilentLogin)
            {
                return "SilentLoginIsNotSupported";
            }

            if (user2 == null || user2.LogOn == null)
            {
                return string.Empty;
            }

            if (!user2.Active)
            {
                return "UserInactive";
            }

            if (user2.Locked)
            {
                return "UserLocked";
            }

            if (!silentLogin && user2.OnlyIntegration)
            {
                return "OnlyIntegration";
            }

            // Because a missing directory user already returned, userExistsInDomain is true here.
            // Credentials are therefore verified only when neither silentLogin nor forced is set.
            if (userExistsInDomain && !silentLogin)
            {
                if (!forced)
                {
                    using (var con2 = new PrincipalContext(ContextType.Domain, domain))
                    {
                        // ContextOptions.Negotiate lets Windows pick Kerberos or NTLM for the
                        // bind. A failed bind updates the retry count with null and returns the
                        // empty string used for bad credentials.
                        if (!con2.ValidateCredentials(logOn, password, ContextOptions.Negotiate))
                        {
                            _userDataAccess.UpdatePasswordRetryCount(user2.Id, null);
                            return string.Empty;
                        }
                        else
                        {
                            _userDataAccess.UpdatePasswordRetryCount(user2.Id, 0);
                        }
                    }
                }
            }

            string appCode = null;
            string appAlias = null;
            if (user2.PoolId != null)
            {
                var result = this._userBiz.GetApplicationPool(user2.Id, user2.PoolId.Value);
                if (result != null && result.Rows.Count > 0)
                {
                    appCode = result.Rows[0]["APP_CODE"].ToString();
                    appAlias = result.Rows[0]["APP_ALIAS"].ToString();
                }
            }

            if (user2.UpdateToken)
            {
                this._accessControlBiz.RecalculateToken(user2.Id);

                this._accessGroupDataAccess.UpdateUserUpdateToken(null, user2.Id, false, null);
            }

            // No cookie is issued. A web caller must pass this token to DoLogin to create the
            // forms ticket.
            var tokenString = this.CreateToken(user2, logOn, null, user2.CompanyId, user2.Company, silentLogin, null, user2.PoolId, appCode, appAlias, user2.HomePageId, null);
            return tokenString;
        }

        /// <summary>
        /// Forwards forced as persist, so a forced login gets a remembered ticket whose lifetime
        /// comes from SessionRememberDay rather than SessionTimeout.
        /// </summary>
        public void DoLogin(string token, string logOn, bool forced, bool web, string cookieDomain)
        {
            DoLogin(token, logOn, forced, web, cookieDomain, forced);
        }

        /// <summary>
        /// Only web callers get a ticket. With web false this method does nothing.
        /// </summary>
        public void DoLogin(string token, string logOn, bool forced, bool web, string cookieDomain, bool persist)
        {
            if (web)
            {
                AuthenticationTicket(token, logOn, persist, cookieDomain);
            }
        }

        /// <summary>
        /// Serial-number login. A missing serial number returns null before any lookup. The serial
        /// number is written into the token's SerialNumber element, and the result is the token
        /// string without any cookie.
        /// </summary>
        public string DoLogin(string logOn, string password, string serialNumber)
        {
            if (string.IsNullOrEmpty(serialNumber))
            {
                return null;
            }

            var userExistsInDomain = false;
            string domain = string.Empty;
            // Splits on a backslash. "CORP\jdoe" becomes domain "CORP" and logOn "jdoe", while
            // "jdoe" stays whole and is looked up in the local "econtent" domain.
            var splitUserDomain = logOn.Split('\\');
            // Declared as IDisposable so the same directory context can be opened once here and
            // reused for the credential check further down.
            IDisposable contextDomain = null;

            if (splitUserDomain.Length == 1)
            {
                domain = "econtent";
            }
            else
            {
                domain = splitUserDomain[0];
                logOn = splitUserDomain[1];
                contextDomain = NewDomainContext(domain);

                // Only the found principal is disposed here. The context stays open for the
                // credential check.
                using (var user = FindDomainUser(contextDomain, logOn))
                {
                    if (user == null)
                        return string.Empty;
                    userExistsInDomain = true;
                }
            }

            var authenticationDomains = new DataTable();
            authenticationDomains = _authenticationDomainBiz.GetAuthenticationDomains(authenticationDomains, domain, true);
            if (authenticationDomains.Rows.Count == 0)
                return "DomainNotExists";

            // Falls back to an e-mail lookup inside the same domain when no logon matches.
            var user2 = _userBiz.Get(new UserDetailsEntity(), logOn, domain, null, null, null);
            if (user2 == null || user2.LogOn == null)
            {
                user2 = this._userBiz.GetByMail(logOn, domain);
                if (user2 == null || user2.LogOn == null)
                {
                    return string.Empty;
                }
            }

            if (!user2.Active)
            {
                return "UserInactive";
            }

            if (user2.Locked)
            {
                return "UserLocked";
            }

            // Unlike the other domain logins, this one has no forced or silent bypass. Directory
            // users are always verified, and the using block disposes the context opened for the
            // lookup.
            if (userExistsInDomain)
            {
                using (var con2 = contextDomain)
                {
                    if (!ValidateDomainCredentials(con2, logOn, password))
                    {
                        _userDataAccess.UpdatePasswordRetryCount(user2.Id, null);
                        return string.Empty;
                    }
                    else
                    {
                        _userDataAccess.UpdatePasswordRetryCount(user2.Id, 0);
                    }
                }
            }

            var PasswordAes = new TripleDESText(CriptografyKey);

            // The local password and expiration checks apply only to logons without a domain
            // prefix. Directory users never reach ValidatePassword.
            if (splitUserDomain.Length == 1)
            {
                if (!this.ValidatePassword(user2.Password, user2.PasswordHash, password, user2.LogOn))
                {
                    this._userDataAccess.UpdatePasswordRetryCount(user2.Id, null);
                    return string.Empty;
                }
                _userDataAccess.UpdatePasswordRetryCount(user2.Id, 0);

                if (user2.PasswordExpiration.HasValue)
                {
                    if (user2.PasswordExpiration.Value < DateTime.Now)
                    {
                        return "PasswordExpired";
                    }
                }
            }

            string appCode = null;
            string appAlias = null;
            if (user2.PoolId != null)
            {
                var result = this._userBiz.GetApplicationPool(user2.Id, user2.PoolId.Value);
                if (result != null && result.Rows.Count > 0)
                {
                    appCode = result.Rows[0]["APP_CODE"].ToString();
                    appAlias = result.Rows[0]["APP_ALIAS"].ToString();
                }
            }

            if (user2.UpdateToken)
            {
                this._accessControlBiz.RecalculateToken(user2.Id);

                this._accessGroupDataAccess.UpdateUserUpdateToken(null, user2.Id, false, null);
            }

            // The silent flag is fixed to false, and the serial number fills the parameter that
            // CreateToken names macAddress.
            var token = this.CreateToken(user2, logOn, null, user2.CompanyId, user2.Company, false, serialNumber, user2.PoolId, appCode, appAlias, user2.HomePageId, null);

            return token;
        }

        /// <summary>
        /// The helpers below pass the context around as IDisposable. Any object other than a
        /// PrincipalContext handed to them fails the cast with InvalidCastException.
        /// </summary>
        private static IDisposable NewDomainContext(string domain) => new PrincipalContext(ContextType.Domain, domain);

        private static IDisposable FindDomainUser(IDisposable context, string logOn) => UserPrincipal.FindByIdentity((PrincipalContext)context, IdentityType.SamAccountName, logOn);

        private static bool ValidateDomainCredentials(IDisposable context, string logOn, string password) => ((PrincipalContext)context).ValidateCredentials(logOn, password, ContextOptions.Negotiate);

        /// <summary>
        /// Login from an already verified external identity. Identity mismatches (no input, unknown
        /// id, logon differing) return null, while status failures return codes. Integration-only
        /// accounts are always refused here, and the cookie lifetime follows the external expiry
        /// date.
        /// </summary>
        public string DoLogin(UserExternalEntity userExternal, string cookieDomain)
        {
            if (userExternal == null)
            {
                return null;
            }

            var user = _userBiz.Get(new UserDetailsEntity(), userExternal.Id, null, null);
            if (user == null || user.LogOn == null)
            {
                return null;
            }

            // Compares logons case-insensitively under the current culture, so a stored "JDoe"
            // accepts an external "jdoe".
            if (!string.Equals(user.LogOn, userExternal.LogOn, StringComparison.CurrentCultureIgnoreCase))
            {
                return null;
            }
            if (!user.Active)
            {
                return "UserInactive";
            }
            if (user.Locked)
            {
                return "UserLocked";
            }
            if (user.OnlyIntegration)
            {
                return "OnlyIntegration";
            }

            if (user.PasswordExpiration.HasValue)
            {
                if (user.PasswordExpiration.Value < DateTime.Now)
                {
                    return "PasswordExpired";
                }
            }

            string appCode = null;
            string appAlias = null;
            if (user.PoolId != null)
            {
                var result = this._userBiz.GetApplicationPool(userExternal.Id, user.PoolId.Value);
                if (result != null && result.Rows.Count > 0)
                {
                    appCode = result.Rows[0]["APP_CODE"].ToString();
                    appAlias = result.Rows[0]["APP_ALIAS"].ToString();
                }
            }
            if (user.UpdateToken)
            {
                this._accessControlBiz.RecalculateToken(user.Id);
                this._accessGroupDataAccess.UpdateUserUpdateToken(null, user.Id, false, null);
            }
            string token = CreateToken(user, user.LogOn, null, user.CompanyId, user.Company, false, null, user.PoolId, appCode, appAlias, user.HomePageId, null);
            // Unlike GetTokenToLogin, this path issues the cookie itself, with remember set and
            // the lifetime taken from userExternal.ExpireDate.
            AuthenticationExternalTicket(token, user.LogOn, cookieDomain, userExternal.ExpireDate);
            return token;
        }

        /// <summary>
        /// Same checks as the domain overload of GetTokenToLogin, except that only forced skips the
        /// credential check, so silent logins are still verified. At the end it calls DoLogin,
        /// which issues the cookie when web is true and makes it persistent when forced is true.
        /// </summary>
        public string DoLoginByDomainForSilentLogin(string logOn, string domain, string password, bool forced, bool web, string cookieDomain, bool silentLogin)
        {
            var userExistsInDomain = false;
            // Kept outside a using so the same context can validate credentials below, where it is
            // disposed.
            PrincipalContext contextDomain = new PrincipalContext(ContextType.Domain, domain);

            using (var user = UserPrincipal.FindByIdentity(contextDomain, IdentityType.SamAccountName, logOn))
            {
                if (user == null)
                    return string.Empty;
                userExistsInDomain = true;
            }

            var authenticationDomains = new DataTable();
            authenticationDomains = _authenticationDomainBiz.GetAuthenticationDomains(authenticationDomains, domain, true);
            if (authenticationDomains.Rows.Count == 0)
                return "DomainNotExists";

            var user2 = _userBiz.Get(new UserDetailsEntity(), logOn, domain, null, null, null);

            if (user2 != null & silentLogin && !user2.SilentLogin)
            {
                return "SilentLoginIsNotSupported";
            }

            if (user2 == null || user2.LogOn == null)
            {
                return string.Empty;
            }

            if (!user2.Active)
            {
                return "UserInactive";
            }

            if (user2.Locked)
            {
                return "UserLocked";
            }

            if (!silentLogin && user2.OnlyIntegration)
            {
                return "OnlyIntegration";
            }

            if (userExistsInDomain)
            {
                if (!forced)
                {
                    using (var con2 = contextDomain)
                    {
                        if (!con2.ValidateCredentials(logOn, password, ContextOptions.Negotiate))
                        {
                            _userDataAccess.UpdatePasswordRetryCount(user2.Id, null);
                            return string.Empty;
                        }
                        else
                        {
                            _userDataAccess.UpdatePasswordRetryCount(user2.Id, 0);
                        }
                    }
                }
            }

            string appCode = null;
            string appAlias = null;
            if (user2.PoolId != null)
            {
                var result = this._userBiz.GetApplicationPool(user2.Id, user2.PoolId.Value);
                if (result != null && result.Rows.Count > 0)
                {
                    appCode = result.Rows[0]["APP_CODE"].ToString();
                    appAlias = result.Rows[0]["APP_ALIAS"].ToString();
                }
            }

            if (user2.UpdateToken)
            {
                this._accessControlBiz.RecalculateToken(user2.Id);

                this._accessGroupDataAccess.UpdateUserUpdateToken(null, user2.Id, false, null);
            }

            var tokenString = this.CreateToken(user2, logOn, null, user2.CompanyId, user2.Company, silentLogin, null, user2.PoolId, appCode, appAlias, user2.HomePageId, null);
            DoLogin(tokenString, logOn, forced, web, cookieDomain);
            return tokenString;
        }

        /// <summary>
        /// The caller has already identified the user, so no status or password checks run here. A
        /// supplied permissionToken is embedded as is and skips recalculation. The ticket is always
        /// issued.
        /// </summary>
        public string DoLoginByJwt(UserDetailsEntity user, string permissionToken, bool persist, string cookieDomain,
            bool? embed)
        {
            string appCode = null;
            string appAlias = null;
            if (user.PoolId != null)
            {
                var result = _userBiz.GetApplicationPool(user.Id, user.PoolId.Value);
                if (result != null && result.Rows.Count > 0)
                {
                    appCode = result.Rows[0]["APP_CODE"].ToString();
                    appAlias = result.Rows[0]["APP_ALIAS"].ToString();
                }
            }

            if (string.IsNullOrEmpty(permissionToken))
            {
                if (user.UpdateToken)
                {
                    _accessControlBiz.RecalculateToken(user.Id);
                    _accessGroupDataAccess.UpdateUserUpdateToken(null, user.Id, false, null);
                }
            }

            var tokenString = this.CreateToken(user, user.LogOn, permissionToken, user.CompanyId, user.Company, false,
                null, user.PoolId, appCode, appAlias, user.HomePageId, embed);
            this.AuthenticationTicket(tokenString, user.LogOn, persist, cookieDomain);
            return tokenString;
        }

        /// <summary>
        /// Lifetime comes from ProcessExpiresMinutes, and a missing or zero value means one hour.
        /// For example, "15" expires after fifteen minutes, and null after sixty.
        /// </summary>
        public string GetTokenUserExternal(UserLoggedEntity user)
        {
            if (user == null || user.Id == 0)
            {
                return null;
            }
            int minutes = _parameterHelper.ProcessExpiresMinutes != null ?
                ToInt(_parameterHelper.ProcessExpiresMinutes.ToString()) : 0;
            DateTime expire = minutes == 0 ? DateTime.Now.AddHours(1) : DateTime.Now.AddMinutes(minutes);
            return _externalAuthenticationBiz.CreateToken(user.Id, user.LogOn, user.DisplayLogon,
                user.Mail, user.PermissionsToken, expire);
        }

        public string RefreshPermissionToken(UserLoggedEntity user, int? companyId, int? ownerId, int? appId, bool web,
            bool forced, string cookieDomain)
        {
            return this.RefreshPermissionToken(user, companyId, ownerId, appId, web, forced, cookieDomain, null);
        }

        /// <summary>
        /// Fetches a permission token for the given company, owner and app. It rebuilds the logged
        /// token around it, keeping the user's other claims, and reissues the cookie through
        /// DoLogin. It returns the permission token, not the encrypted login token.
        /// </summary>
        public string RefreshPermissionToken(UserLoggedEntity user, int? companyId, int? ownerId, int? appId, bool web,
            bool forced, string cookieDomain, int? assumedUserId)
        {
            var permissionToken = this._accessControlBiz.GetToken(user.Id, companyId, ownerId, appId,false, user.SilentLogin);
            var tokenLogged = this.CreateToken(user, user.DisplayLogon, permissionToken, user.CompanyId, user.Company, user.SilentLogin, user.PhysicalMediaSerialNumber, user.PoolId, user.PoolCode, user.PoolAlias, user.HomePageId, assumedUserId, user.Embed);
            DoLogin(tokenLogged, user.DisplayLogon, forced, web, cookieDomain);
            return permissionToken;
        }

        /// <summary>
        /// A null user leaves the existing cookie untouched. Otherwise the user's current token is
        /// wrapped in a fresh ticket without being rebuilt.
        /// </summary>
        public void AuthenticateTicket(UserLoggedEntity user, bool remember, string cookieDomain)
        {
            {
                if (user == null)
                {
                    return;
                }

                this.AuthenticationTicket(user.Token, user.LogOn, remember, cookieDomain);
            }
        }

        /// <summary>
        /// Signs out of forms authentication, then overwrites the desktop cookie with the value
        /// Expired and an expiry of the current time. The en-US culture gives English day and month
        /// names. The local offset hours are appended as literal characters, for example "-3",
        /// after the time.
        /// </summary>
        public void DoLogOff()
        {
            FormsAuthentication.SignOut();
            var format = "{0:ddd, dd-MMM-yyyy HH:mm:ss "
                + TimeZoneInfo.Local.BaseUtcOffset.Hours + "}";
            var dateSDataTimeUtc = string.Format(new CultureInfo("en-US"), format, DateTime.Now);
            Application.SetCookie(Uri, "FenbetoUser=Expired;expires=" + dateSDataTimeUtc);
        }

        /// <summary>
        /// Returns true whenever a cookie value exists and the UserLoggedEntity constructor
        /// returns. An exception thrown while parsing the token propagates to the caller.
        /// </summary>
        public bool IsLogged()
        {
            var token = this.CurrentToken;
            if (string.IsNullOrEmpty(token))
            {
                return false;
            }
            var user = new UserLoggedEntity(token);
            return user == null ? false : true;
        }

        /// <summary>
        /// Checks run in this order: maximum length 30, minimum length, not equal to the logon,
        /// user exists, not previously used, strength, then the old password. Failures throw an
        /// Exception whose message is "Code|detail", so callers can split on '|'. An unknown user
        /// returns null, and the returned entity is the one loaded before the update.
        /// </summary>
        public UserEntity UpdatePassword(string logOn, string oldPassword, string newPassword, int adminUserId, string userAdminName, bool forceChangePassword, CommonLogInformation logInfo, 
            bool obligateUppercase, bool obligateLowercase, bool obligateNumbers, bool obligateSpecial, int passwordMinLength, int lastPasswordsToCheck, bool validateOldPassword = true)
        {
            // The length checks run before the user lookup, so a bad length throws even for an
            // unknown logon.
            if (newPassword.Length > 30)
            {
                throw new Exception("MaxLengthError|Senha ultrapassou o limite de 30 caracteres.");
            }
            if (newPassword.Length < passwordMinLength)
            {
                throw new Exception("MinLengthError|" + passwordMinLength);
            }
            if (string.Equals(logOn, newPassword, StringComparison.CurrentCultureIgnoreCase))
            {
                throw new Exception("UserEqualsPasswordError|Senha não pode ser igual o seu usuário de acesso");
            }
            var userHelper = this._userBiz.Get(new UserEntity(), logOn, null, true, null, null);
            if (userHelper == null || userHelper.LogOn == null)
            {
                return null;
            }

            // AlreadyUsedPassword alone decides reuse. lastPasswordsToCheck only appears in the
            // error text.
            if (this._userBiz.AlreadyUsedPassword(userHelper.Id, newPassword))
            {
                throw new Exception("PasswordAlreadyUsed|" + lastPasswordsToCheck);
            }

            // The message lists every required class, not only the missing ones. With uppercase,
            // lowercase and numbers required, the list is ["letras
            // maiúsculas","minúsculas","números"]. The connector becomes ", " after the first item
            // and " e " before the last, giving "A senha deve conter letras maiúsculas, minúsculas
            // e números."
            if (!IsValidaPassword(newPassword, obligateUppercase, obligateLowercase, obligateNumbers, obligateSpecial))
            {
                var errors = new List<string>();
                if (obligateUppercase)
                    errors.Add("letras maiúsculas");
                if (obligateLowercase)
                    errors.Add((errors.Count == 0 ? "letras " : "")+ "minúsculas");
                if (obligateNumbers)
                    errors.Add("números");
                if (obligateSpecial)
                    errors.Add("caracteres especiais");

                string msg = "A senha deve conter ";
                string conector = string.Empty;
                for (int i = 0; i < errors.Count; i++)
                {
                    msg += conector + errors[i];
                    conector = (i+2 >= errors.Count) ? " e " : ", ";
                }
                msg += ".";
                throw new Exception("NotStrongPassword|" + msg);
            }

            // Runs after the strength checks, and ValidatePassword may migrate a legacy password
            // to a hash just before it is replaced. This failure throws ArgumentException with no
            // code prefix.
            if (validateOldPassword && !ValidatePassword(userHelper.Password, userHelper.PasswordHash, oldPassword,logOn))
            {
                throw new ArgumentException("Dados incorretos.");
            }

            // The new password is always stored as a hash, and the retry count is then called with
            // 0.
            this._userDataAccess.UpdatePassword(logOn, HashHelper.GeneratePasswordHash(newPassword), userAdminName, forceChangePassword, userHelper.Id, adminUserId, logInfo);
            _userDataAccess.UpdatePasswordRetryCount(userHelper.Id, 0);

            return userHelper;
        }

        /// <summary>
        /// Each rule applies only when required. [A-Z] covers ASCII only, so a password whose only
        /// capital is "É" fails the uppercase rule. \W counts spaces and punctuation as special but
        /// not the underscore.
        /// </summary>
        private bool IsValidaPassword(string newPassword, bool obligateUppercase, bool obligateLowercase, bool obligateNumbers, bool obligateSpecial)
        {
            var hasUpperCaseLetters = obligateUppercase ? Regex.IsMatch(newPassword, "[A-Z]") : true;
            var hasLowercaseLetters = obligateLowercase ? Regex.IsMatch(newPassword, "[a-z]") : true;
            var hasNumbers = obligateNumbers ? Regex.IsMatch(newPassword, "[0-9]") : true;
            var hasSpecialCharacters = obligateSpecial? Regex.IsMatch(newPassword, @"\W") : true;
            return hasUpperCaseLetters && hasLowercaseLetters && hasNumbers && hasSpecialCharacters;
        }

        /// <summary>
        /// A null authenticated user returns null. Otherwise the token is rebuilt with a freshly
        /// fetched permission token, keeping only the silent flag from the authenticated user,
        /// while the serial number and embed flag are left out.
        /// </summary>
        public UserLoggedEntity CreateUserLogged(UserLoggedEntity authenticatedUser, UserDetailsEntity user)
        {
            if (authenticatedUser == null)
            {
                return null;
            }

            string appCode = null;
            string appAlias = null;
            if (user.PoolId != null)
            {
                var result = this._userBiz.GetApplicationPool(user.Id, user.PoolId.Value);
                if (result != null && result.Rows.Count > 0)
                {
                    appCode = result.Rows[0]["APP_CODE"].ToString();
                    appAlias = result.Rows[0]["APP_ALIAS"].ToString();
                }
            }

            var authenticationTicketLogged = new UserLoggedEntity(CreateToken(user, user.LogOn,
                this._accessControlBiz.GetToken(user.Id, null, null, null, user.UpdateToken, user.SilentLogin), user.CompanyId,
                user.Company, authenticatedUser.SilentLogin, null, user.PoolId, appCode, appAlias, user.HomePageId, null));

            return authenticationTicketLogged;
        }

        /// <summary>
        /// Reloads the user by logon and returns null if no record is found. The new token keeps
        /// the current serial number and embed flag, but the silent flag is always false.
        /// </summary>
        public UserLoggedEntity GetUpdatedUserLogged(UserLoggedEntity userLogged)
        {
            if (userLogged == null || userLogged.Id == 0)
            {
                return null;
            }

            var user = this._userBiz.Get(new UserDetailsEntity(), userLogged.LogOn, null, true, null, null);
            if (user == null || user.Id == 0)
            {
                return null;
            }

            string appCode = null;
            string appAlias = null;
            if (user.PoolId != null)
            {
                var result = this._userBiz.GetApplicationPool(user.Id, user.PoolId.Value);
                if (result != null && result.Rows.Count > 0)
                {
                    appCode = result.Rows[0]["APP_CODE"].ToString();
                    appAlias = result.Rows[0]["APP_ALIAS"].ToString();
                }
            }


            var authenticationTicketLogged = new UserLoggedEntity(CreateToken(user, user.LogOn,
                this._accessControlBiz.GetToken(user.Id, null,null,null, user.UpdateToken, user.SilentLogin), user.CompanyId,
                user.Company,false, userLogged.PhysicalMediaSerialNumber, user.PoolId, appCode, appAlias,user.HomePageId, userLogged.Embed));
            return authenticationTicketLogged;
        }

        private string CreateToken(AUserEntity user, string displayLogon, string permissionToken, int companyId,
            string companyName, bool isSilentLogin, string macAddress, int? poolId, string poolCode, string poolAlias,
            int? homePageId, bool? embed)
        {
            return CreateToken(user, displayLogon, permissionToken, companyId, companyName, isSilentLogin, macAddress,
                poolId, poolCode, poolAlias, homePageId, null, embed);
        }
        /// <summary>
        /// The token is simply the TripleDES ciphertext of the XML text from BindUserInfo, keyed by
        /// CriptografyKey.
        /// </summary>
        private string CreateToken(AUserEntity user, string displayLogon, string permissionToken, int companyId,
            string companyName, bool isSilentLogin, string macAddress, int? poolId, string poolCode, string poolAlias,
            int? homePageId, int? assumedUserId, bool? embed)
        {
            var domain = System.Environment.UserDomainName;
            var xmluser = BindUserInfo(user, permissionToken, domain, displayLogon, companyId, companyName, isSilentLogin, macAddress, poolId, poolCode, poolAlias, homePageId, assumedUserId, embed);
            return new TripleDESText(this.CriptografyKey).Encrypt(xmluser.ToString());
        }
        #endregion

        #region AuthenticateTicket

        /// <summary>
        /// Defaults remember to true, so a ticket issued this way is persistent.
        /// </summary>
        public void AuthenticateToken(string token, string logOn, string cookieDomain, bool silentLogin)
        {
            this.AuthenticateToken(token, logOn, cookieDomain, silentLogin, true);
        }

        public void AuthenticateToken(string token, string logOn, string cookieDomain, bool silentLogin, bool remember)
        {
            this.AuthenticateToken(token, logOn, cookieDomain, silentLogin, remember, null);
        }

        /// <summary>
        /// Assuming another user always clears the silent flag and remembers the ticket.
        /// </summary>
        public void AuthenticateTokenAssume(string token, string logOn, string cookieDomain, int assumeUserId)
        {
            this.AuthenticateToken(token, logOn, cookieDomain, false, true, assumeUserId);
        }

        /// <summary>
        /// Decodes the incoming token and rebuilds it with the given silent flag and assumed user
        /// id, carrying every other claim over. The rebuild also regenerates FingerPrint and
        /// rereads NumberLevelsPool.
        /// </summary>
        private void AuthenticateToken(string token, string logOn, string cookieDomain, bool silentLogin, bool remember,
            int? assumeUserId)
        {
            var tokenLogged = new UserLoggedEntity(token);
            if (tokenLogged == null)
            {
                throw new FenbetoCustomException("InvalidToken", "Attempt to authenticate a token invalid.");
            }

            tokenLogged.SilentLogin = silentLogin;
            token = this.CreateToken(tokenLogged, tokenLogged.DisplayLogon, tokenLogged.PermissionsToken, tokenLogged.CompanyId, tokenLogged.Company, silentLogin, tokenLogged.PhysicalMediaSerialNumber, tokenLogged.PoolId, tokenLogged.PoolCode, tokenLogged.PoolAlias, tokenLogged.HomePageId, assumeUserId, tokenLogged.Embed);
            this.AuthenticationTicket(token, logOn, remember, cookieDomain);
        }

        /// <summary>
        /// Returns an empty string for a null user or an empty logon. Otherwise it builds a token
        /// with an empty permission token and no pool, home page or serial number.
        /// </summary>
        public string GetUserToken(AUserEntity user, bool silentLogin)
        {
            if (user == null || string.IsNullOrEmpty(user.LogOn))
            {
                return string.Empty;
            }

            return this.CreateToken(user, user.LogOn, string.Empty, user.CompanyId, user.Company, silentLogin, null, null,null,null,null, null);
        }


        private void AuthenticationTicket(string token, string userName, bool remember, string cookieDomain)
        {
            AuthenticationTicket(token, userName, remember, cookieDomain, null);
        }

        private void AuthenticationExternalTicket(string token, string userName, string cookieDomain, DateTime expireDate)
        {
            AuthenticationTicket(token, userName, true, cookieDomain, expireDate);
        }
        
        /// <summary>
        /// The encrypted application token itself becomes the forms ticket's name. The lifetime in
        /// minutes comes from SessionTimeout, or from the remember settings when remember is true.
        /// The cookie goes to HttpContext.Current.Response, so this needs an active web request.
        /// </summary>
        private void AuthenticationTicket(string token, string userName, bool remember, string cookieDomain, DateTime? expireDate)
        {
            var timeout = _parameterHelper.SessionTimeout;

            int timeoutP = 30;

            // TryParse sets 0 when parsing fails, which falls below 5 and becomes 30. For example,
            // "abc" gives 30, "600" gives 30 and "60" gives 60.
            int.TryParse(timeout, out timeoutP);

            if (timeoutP < 5 || timeoutP > 480)
            {
                timeoutP = 30;
            }

            var rememberDay = _parameterHelper.SessionRememberDay;
            var rememberDayP = 0;
            // An unparsable or missing SessionRememberDay leaves 0, which selects the 24-hour
            // default below.
            int.TryParse(rememberDay, out rememberDayP);

            if (remember)
            {
                if (expireDate != null)
                {
                    // The external expiry overrides the remember days. An expiry 90.7 minutes
                    // ahead becomes 90 because the cast truncates.
                    timeoutP = (int)expireDate.Value.Subtract(DateTime.Now).TotalMinutes;
                }
                else if (rememberDayP == 0)
                {
                    timeoutP = 1440; //24h
                }
                else
                {
                    // For example, SessionRememberDay 7 gives 7 × 1440 = 10080 minutes.
                    timeoutP = rememberDayP * 1440;
                }
            }

            // FormsAuthentication.Encrypt protects the ticket with the configured machine key. The
            // ticket's isPersistent flag mirrors remember.
            var authenticationToken = FormsAuthentication.Encrypt(
                new FormsAuthenticationTicket(token, remember, timeoutP));
            var authenticationCookie = new HttpCookie(FormsAuthentication.FormsCookieName, authenticationToken);

            if (!string.IsNullOrEmpty(cookieDomain))
            {
                authenticationCookie.Domain = cookieDomain;
            }

            // Without remember no Expires is set, so the browser keeps it as a session cookie,
            // while the ticket still carries its own timeout.
            if (remember)
                authenticationCookie.Expires = DateTime.Now.AddMinutes(timeoutP);

            HttpContext.Current.Response.Cookies.Add(authenticationCookie);
        }

        private void ForcedLogin(string token)
        {
            var format = "{0:ddd, dd-MMM-yyyy HH:mm:ss"
                + TimeZoneInfo.Local.BaseUtcOffset.Hours + "}";
            var dateTimeUtc = string.Format(new CultureInfo("en-US"), format, DateTime.UtcNow.AddHours(1));
            var result = "FenbetoUser=" + token + ";expires=" + dateTimeUtc;
        }

        #endregion

        #region Private
        /// <summary>
        /// Criação do Xml onde armazena as informações do usuario para ser utilizado no Token.
        /// </summary>
        /// <param name="user">Entidade User to Login</param>
        /// <param name="displayLogon">Logon Desejado</param>
        /// <param name="permissionsToken">Token de Permissão do Usuario</param>
        /// <param name="domain">Dominio de Login</param>
        /// <param name="poolId">Pool ID</param>
        /// <param name="poolCode">Pool Code</param>
        /// <param name="poolAlias">Pool Alias</param>
        /// <param name="assumedUserId">ID do usuário para aceitar assumir o usuário</param>

        private XElement BindUserInfo(AUserEntity user, string permissionsToken, string domain, string displayLogon,int companyId,
            string companyName, bool? isSilentLogin, string serialNumber, int? poolId, string poolCode, string poolAlias,
            int? homePageId, int? assumedUserId, bool? embed)
        {
            // XElement.Value rejects null, so user.Name, LogOn, displayLogon, Mail and companyName
            // must be non-null. PermissionToken and SerialNumber are mapped to empty strings first
            // for the same reason.
            XElement root = new XElement("User");

            XElement a = new XElement("Id");
            // The id is formatted with the current culture, while the other numeric elements use
            // the default ToString.
            a.Value = user.Id.ToString(CultureInfo.CurrentCulture);
            root.Add(a);

            a = new XElement("Name");
            a.Value = user.Name;
            root.Add(a);

            a = new XElement("LogOn");
            a.Value = user.LogOn;
            root.Add(a);


            a = new XElement("DisplayLogon");
            a.Value = displayLogon;
            root.Add(a);

            a = new XElement("Active");
            a.Value = user.Active.ToString();
            root.Add(a);

            a = new XElement("Mail");
            a.Value = user.Mail;
            root.Add(a);


            a = new XElement("PermissionToken");
            // Always present even when empty, unlike the pool, home page, assumed user and embed
            // elements, which are written only when they have a value.
            a.Value = permissionsToken == null ? "" : permissionsToken;
            root.Add(a);

            a = new XElement("CompanyId");
            a.Value = companyId.ToString();
            root.Add(a);

            a = new XElement("CompanyAlias");
            a.Value = companyName;
            root.Add(a);


            a = new XElement("IsSilentLogin");
            // bool.ToString writes "True" or "False", but a missing value writes lowercase
            // "false", so a reader of this element must accept both spellings.
            a.Value = isSilentLogin.HasValue ? isSilentLogin.Value.ToString() : "false";
            root.Add(a);

            a = new XElement("SerialNumber");
            a.Value = string.IsNullOrEmpty(serialNumber) ? string.Empty : serialNumber;
            root.Add(a);

            a = new XElement("NumberLevelsPool");
            // Read from appSettings on every token build, and written as "0" when the setting is
            // missing.
            a.Value = ConfigurationManager.AppSettings["NumberLevelsPool"] != null
                ? ConfigurationManager.AppSettings["NumberLevelsPool"].ToString()
                : "0";
            root.Add(a);

            if(poolId.HasValue)
            {
                a = new XElement("PoolId");
                a.Value = poolId.Value.ToString();
                root.Add(a);
            }
            // Code and alias are written together only when both are non-empty. A code with an
            // empty alias writes neither element.
            if (!string.IsNullOrEmpty(poolCode) && !string.IsNullOrEmpty(poolAlias))
            {
                a = new XElement("PoolCode");
                a.Value = poolCode;
                root.Add(a);
                a = new XElement("PoolAlias");
                a.Value = poolAlias;
                root.Add(a);
            }

            if (homePageId.HasValue)
            {
                a = new XElement("HomePageId");
                a.Value = homePageId.Value.ToString();
                root.Add(a);
            }

            if (assumedUserId.HasValue)
            {
                a = new XElement("AssumeUserId");
                a.Value = assumedUserId.Value.ToString();
                root.Add(a);
            }

            if (embed.HasValue)
            {
                a = new XElement("Embed");
                a.Value = embed.Value.ToString();
                root.Add(a);
            }

            // Recomputed on every token build, so any rebuild, such as in AuthenticateToken,
            // replaces the fingerprint carried by the incoming token.
            a = new XElement("FingerPrint");
            a.Value = ProfileHelper.GetFingerPrintByUserDevice();
            root.Add(a);

            return root;
        }
        #endregion
    }
}
