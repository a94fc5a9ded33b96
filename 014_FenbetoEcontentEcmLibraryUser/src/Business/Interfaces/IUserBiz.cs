/*
 * Declares the business-layer contract for user accounts: activation, lookups by id, logon, mail,
 * name, domain, application and company, saving, and password checks. Most lookups are generic, so
 * the caller passes a TResult value and gets a TResult back. The caller and the implementation,
 * not this interface, decide the shape of that result. Paged or filtered queries report their
 * total through an out int? count, and many take nullable current-user and permission ids.
 */
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces
{
    public interface IUserBiz
    {
        void Active(int id, string logOn, bool active, string adminUserName, int adminUserId, CommonLogInformation logInfo);

        bool AlreadyUsedPassword(int userId, string password);

        bool Exists(string userName, string domain);

        /// <summary>
        /// These two overloads differ only in how they identify the caller: a nullable id here, or
        /// a UserLoggedEntity in the next one. Both return a total through count and accept a sort
        /// column, a direction and a ResultType.
        /// </summary>
        TResult Get<TResult>(TResult result, Filter filter, out int? count, int? currentUserId, int? permissionId, string orderBy, string sortDir, ResultType resultType, string logOn, string companyAlias, string domainAlias);

        TResult Get<TResult>(TResult result, Filter filter, out int? count, UserLoggedEntity currentUser, int? permissionId, string orderBy, string sortDir, ResultType resultType, string logOn, string companyAlias, string domainAlias);

        TResult Get<TResult>(TResult result, int id, UserLoggedEntity currentUser, int? permissionId);

        TResult Get<TResult>(TResult result, string logOn, string domain, bool? active, UserLoggedEntity currentUser, int? permissionId);

        TResult GetAllUsers<TResult>(TResult result, UserLoggedEntity currentUser, int? permissionId);

        DataTable GetApplicationPool(int userId, int poolId);

        TResult GetByApplication<TResult>(TResult result, out int? count, int applicationId, int? startRow, int? endRow);

        TResult GetByApplicationPool<TResult>(TResult result, int applicationId);

        TResult GetByDomain<TResult>(TResult result, int domainId, int? currentUserId, int? permissionId);

        UserDetailsEntity GetByLogon(string logon, string domain);

        UserDetailsEntity GetByMail(string userMail, string domain);

        TResult GetByName<TResult>(TResult result, string name, UserLoggedEntity currentUser, int? permissionId);

        int GetCountUserRelationDomain(int domainId);

        DataTable GetToAddAccessGroup(int accessGroupId, string userName, bool? userActive, int? currentUserId, out int? count, int? startRow, int? endRow, int? permissionId);

        TResult GetUserCompleted<TResult>(TResult result, int id, int? currentUserId, int? permissionId);

        TResult GetUsersByCompanyId<TResult>(TResult result, int companyId);

        string GetUserSilentLoginRedirect(int id);

        /// <summary>
        /// The Filter here is named pager, and unlike most lookups both permissionId and
        /// currentUserId are non-nullable.
        /// </summary>
        DataTable GetUserToAssume(Filter pager, out int? count, int? userId, string userName, string companyAlias, int permissionId, int currentUserId);

        /// <summary>
        /// This takes many positional parameters, several of them nullable, so keep argument order
        /// in step with callers. expiredPassword defaults to true when omitted. The result is int?,
        /// so callers must handle null.
        /// </summary>
        int? Save(int? id, string logOn, string password, string name, string mail, int authenticateType, string position, int companyId, string registration, int countryId, string phone, string phoneExtension, bool silentLogin, bool onlyIntegration, int? applicationPoolId, string adminUserName, int? homePageId, string cpf, string passport, string mobile, int? fileId, string slRedirect, int adminUserId, CommonLogInformation logInfo, bool expiredPassword = true);

        void SaveUserNameAndMail(int id, string logOn, string name, string mail, int adminUserid, string adminUserName, CommonLogInformation logInfo);

        void UnlockUser(int userId);
    }
}
