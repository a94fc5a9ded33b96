using System.Security.Principal;
using System.Xml.XPath;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using Fenbeto.ExternalAuthentication.Library.Entities;

namespace Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces
{
    /// <summary>
    /// Contract for login, logoff, session tokens, permission-token refresh and password change.
    /// Several methods come in overload pairs where the longer one adds a single flag or id.
    /// </summary>
    public interface ISecurityBiz
    {
        #region Properties

        /// <summary>
        /// Token of the current session; callers can read it but not set it.
        /// </summary>
        string CurrentToken { get; }

        #endregion

        /// <summary>
        /// Authenticate the user from the attributes of the ticket.
        /// </summary>
        void AuthenticateTicket(UserLoggedEntity user, bool remember, string cookieDomain);

        /// <summary>
        /// Authenticate the user from the specified token.
        /// </summary>
        void AuthenticateToken(string token, string logOn, string cookieDomain, bool silentLogin);
        /// <summary>
        /// Same as the overload above, with an extra remember flag.
        /// </summary>
        void AuthenticateToken(string token, string logOn, string cookieDomain, bool silentLogin, bool remember);

        /// <summary>
        /// Takes the id of a user to assume in place of the silentLogin flag.
        /// </summary>
        void AuthenticateTokenAssume(string token, string logOn, string cookieDomain, int assumeUserId);

        ///<summary>
        /// Retrieve the User information.
        ///</summary>
        UserLoggedEntity CreateUserLogged(UserLoggedEntity authenticatedUser, UserDetailsEntity user);

        /// <summary>
        /// Do the user login without authenticate access.
        /// </summary>
        void DoLogin(string token, string logOn, bool forced, bool web, string cookieDomain);
        /// <summary>
        /// Same as the overload above, with an extra persist flag.
        /// </summary>
        void DoLogin(string token, string logOn, bool forced, bool web, string cookieDomain, bool persist);

        /// <summary>
        /// Do the login for the user.
        /// </summary>
        string DoLogin(string logOn, string password, string serialNumber);

        /// <summary>
        /// Do the login for the user external.
        /// </summary>
        string DoLogin(UserExternalEntity userExternal, string cookieDomain);

        /// <summary>
        /// Do the login for the user.
        /// </summary>
        string DoLoginByDomainForSilentLogin(string logOn, string domain, string password, bool forced, bool web, string cookieDomain, bool silentLogin);

        /// <summary>
        /// Does the login of the user by jwt.
        /// </summary>
        string DoLoginByJwt(UserDetailsEntity user, string permissionToken, bool persist, string cookieDomain, bool? embed);

        /// <summary>
        /// Do the logoff closing the user session.
        /// </summary>
        void DoLogOff();

        /// <summary>
        /// Get the token for the user.
        /// </summary>
        string GetTokenToLogin(string logOn, string password, bool forced, bool web, string cookieDomain, bool silentLogin);

        /// <summary>
        /// Get the token for the user.
        /// </summary>
        string GetTokenToLogin(string logOn, string domain, string password, bool forced, bool web, string cookieDomain, bool silentLogin);

        /// <summary>
        /// Get the token for the user external.
        /// </summary>
        string GetTokenUserExternal(UserLoggedEntity user);

        /// <summary>
        /// Verify if the user exist and status expire and lockout.
        /// </summary>
        UserLoggedEntity GetUpdatedUserLogged(UserLoggedEntity userLogged);

        /// <summary>
        /// Get the user token.
        /// </summary>
        string GetUserToken(AUserEntity user, bool silentLogin);

        /// <summary>
        /// Verify if the user is logged.
        /// </summary>
        bool IsLogged();

        /// <summary>
        /// Refreshs the permission token for a specific company.
        /// </summary>
        string RefreshPermissionToken(UserLoggedEntity user, int? companyId, int? ownerId, int? appId, bool web, bool forced, string cookieDomain);
        /// <summary>
        /// Same as the overload above, with a nullable id of an assumed user.
        /// </summary>
        string RefreshPermissionToken(UserLoggedEntity user, int? companyId, int? ownerId, int? appId, bool web, bool forced, string cookieDomain, int? assumedUserId);

        ///<summary>
        /// Update the User password in Active Directory and Fenbeto.
        ///</summary>
        UserEntity UpdatePassword(string logOn, string oldPassword, string newPassword, int adminUserId, string userAdminName, bool forceChangePassword, CommonLogInformation logInfo, bool obligateUppercase, bool obligateLowercase, bool obligateNumbers, bool obligateSpecial, int passwordMinLength, int lastPasswordsToCheck, bool validateOldPassword = true);
    }
}
