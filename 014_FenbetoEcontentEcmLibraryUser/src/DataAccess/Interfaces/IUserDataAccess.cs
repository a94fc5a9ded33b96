/*
 * Declares the user data-access contract, which returns raw DataTables rather than generic
 * results, and shares many operation names with IUserBiz. It covers lookups by id, logon, e-mail,
 * domain, application and company, and saving and activation with admin identity and log
 * information. Password upkeep is here too: a history check, hash conversion, updates and the
 * retry counter.
 */
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces
{
    public interface IUserDataAccess
    {
        void Active(int id, string logOn, bool active, string adminUserName, int adminUserId, CommonLogInformation logInfo);

        bool AlreadyUsedPassword(int id, string password);

        /// <summary>
        /// This takes only a logon and a password, with no user id or log information, unlike
        /// UpdatePassword.
        /// </summary>
        void ChangePasswordToHashPassword(string logOn, string password);

        DataTable Get(Filter filter, out int? count, int? currentUserId, int? permissionId, string orderBy, string sortDir, ResultType resultType, string logOn, string companyAlias, string domainAlias);

        DataTable Get(Filter filter, out int? count, UserLoggedEntity currentUser, int? permissionId, string orderBy, string sortDir, ResultType resultType, string logOn, string companyAlias, string domainAlias);

        DataTable Get(int id, int? currentUserId, int? permissionId);

        /// <summary>
        /// Every criterion here is nullable or a string, so one call can query by any mix of id,
        /// name, logon, mail, domain and active state.
        /// </summary>
        DataTable Get(int? id, string name, string logOn, string mail, string domain, bool? active, UserLoggedEntity currentUser, int? permissionId, ResultType resultType);

        DataTable GetApplicationPool(int id, int currentUserId);

        DataTable GetByApplication(out int? count, int applicationId, int? startRow, int? endRow);

        DataTable GetByApplicationPool(int applicationId);

        DataTable GetByDomain(int domainId, int? currentUserId, int? permissionId);

        int GetCountUserRelationDomain(int domainId);

        DataTable GetToAddAccessGroup(int accessGroupId, string userName, bool? userActive, int? currentUserId, out int? count, int? startRow, int? endRow, int? permissionId);

        DataTable GetUserByEmail(string email, string domain);

        DataTable GetUserByLogOn(string logOn, string domain);

        DataTable GetUsersByCompanyId(int companyId);

        string GetUserSilentLoginRedirect(int id);

        DataTable GetUserToAssume(Filter pager, out int? count, int? userId, string userName, string companyAlias, int permissionId, int currentUserId);

        /// <summary>
        /// Unlike IUserBiz.Save, this returns a plain int and requires forcenChangePassword as a
        /// positional argument.
        /// </summary>
        int Save(int? id, string logOn, string password, string name, string mail, int authenticateType, string position, int companyId, string registration, int countryId, string phone, string phoneExtension, bool silentLogin, bool onlyIntegration, int? applicationPoolId, string adminUserName, int? homePageId, string cpf, string passport, string mobile, int? fileId, string slRedirect, int adminUserId, bool forcenChangePassword, CommonLogInformation logInfo);

        void SaveUserNameAndMail(int id, string logOn, string name, string mail, int adminUserid, string adminUserName, CommonLogInformation logInfo);

        /// <summary>
        /// The user is given both by logon and by userId, along with the admin's id and name.
        /// </summary>
        void UpdatePassword(string logOn, string password, string userAdminName, bool forceChangePassword, int userId, int adminUserId, CommonLogInformation logInfo);

        void UpdatePasswordRetryCount(int id, int? retryCount);
    }
}
