/*
 * Exposes user lookups, listing, saving and activation as a business layer over IUserDataAccess,
 * with IAuthenticationDomainBiz used to resolve authentication domains when saving. Most generic
 * methods take a TResult whose runtime simple type name picks the return shape: a raw DataTable
 * from the data layer, or entities built from its rows by the private Bind methods. The public
 * lookup overloads all funnel into one private Get, and the paged overload funnels into GetPaged.
 * Data-layer FenbetoCustomExceptions are caught and re-thrown with the code "NotSpecified". Save
 * checks the login name, the authentication domain and login uniqueness before hashing the
 * password and writing.
 */
using System;
using System.Data;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using Fenbeto.Econtent.Ecm.Library.User.Enumerators;
using Fenbeto.Econtent.Ecm.Library.User.Helpers;

namespace Fenbeto.Econtent.Ecm.Library.User.Business
{
    /// <summary>
    /// Holds no state besides the two injected collaborators, so each call depends only on its
    /// arguments and on what the data layer returns.
    /// </summary>
    public class UserBiz : IUserBiz
    {
        /// <summary>
        /// Source of every DataTable this class reads or binds; all reads and writes go through it.
        /// </summary>
        private readonly IUserDataAccess _dataAccess;
        /// <summary>
        /// Used only by Save, to turn an authentication type id into a domain row whose second
        /// column gives the domain name.
        /// </summary>
        private readonly IAuthenticationDomainBiz _authenticationDomainBiz;

        public UserBiz(IUserDataAccess dataAccess, IAuthenticationDomainBiz authenticationDomainBiz)
        {
            _dataAccess = dataAccess;
            _authenticationDomainBiz = authenticationDomainBiz;
        }

        /// <summary>
        /// Looks up by id only; name, mail, domain, login and active are all passed as null to the
        /// private Get.
        /// </summary>
        public TResult Get<TResult>(TResult result, int id, UserLoggedEntity currentUser, int? permissionId)
        {
            return Get(result, id, null, null, null, null, null, currentUser, permissionId);
        }

        /// <summary>
        /// The name reaches the data layer only when TResult is UserEntity or UserDetailsEntity;
        /// for UserCollection or DataTable the private Get drops it, so
        /// GetByName&lt;UserCollection&gt;(r, "x", u, p) lists users without a name filter.
        /// </summary>
        public TResult GetByName<TResult>(TResult result, string name, UserLoggedEntity currentUser,
            int? permissionId)
        {
            return Get(result, null, name, null, null, null, null, currentUser, permissionId);
        }

        /// <summary>
        /// Maps logOn to the private Get's login slot and domain to its domain slot; the id, name
        /// and mail slots stay null. Exists relies on this overload with UserEntity, which yields
        /// null when no row matches.
        /// </summary>
        public TResult Get<TResult>(TResult result, string logOn, string domain, bool? active,
            UserLoggedEntity currentUser, int? permissionId)
        {
            return Get(result, null, null, null, domain, logOn, active, currentUser, permissionId);
        }

        /// <summary>
        /// Calls the data layer directly with no try/catch, so its exceptions are not re-coded. An
        /// empty result gives an empty UserDetailsEntity rather than null.
        /// </summary>
        public UserDetailsEntity GetByMail(string userMail, string domain)
        {
            return BindUserDetailsEntity(_dataAccess.GetUserByEmail(userMail, domain));
        }

        /// <summary>
        /// Same shape as GetByMail: no exception re-coding, and an empty result gives an empty
        /// UserDetailsEntity instead of null.
        /// </summary>
        public UserDetailsEntity GetByLogon(string logon, string domain)
        {
            return BindUserDetailsEntity(_dataAccess.GetUserByLogOn(logon, domain));
        }

        /// <summary>
        /// The result argument only fixes TResult; its value is discarded and replaced by the
        /// fetched data.
        /// </summary>
        public TResult GetUserCompleted<TResult>(TResult result, int id, int? currentUserId, int? permissionId)
        {
            object data;

            try
            {
                // Dispatch compares typeof(TResult).Name, the simple name without namespace,
                // against string literals; other type names fall to the default branch.
                switch (typeof(TResult).Name)
                {
                    case "UserCompletedEntity":
                        data = BindUserCompletedEntity(_dataAccess.Get(id, currentUserId, permissionId));
                        break;
                    case "DataTable":
                        data = _dataAccess.Get(id, currentUserId, permissionId);
                        break;
                    default:
                        // This throw is inside the try, so the catch below replaces its
                        // "ReturnTypeNotSupported" code with "NotSpecified" and keeps only the
                        // message text.
                        throw new FenbetoCustomException("ReturnTypeNotSupported",
                            "Return type '" + typeof(TResult) + "' is not supported.");
                }
            }
            catch (FenbetoCustomException error)
            {
                // Only error.Message is carried over here; some other methods in this class pass
                // error.ToString(), which also includes the exception type and stack trace.
                throw new FenbetoCustomException("NotSpecified", error.Message);
            }

            // The cast is unboxing or a reference conversion from object; it succeeds because each
            // branch stores the type named in its case label.
            result = (TResult)data;

            return result;
        }

        /// <summary>
        /// UserCollection entries are always built as UserEntity here, because BindUsers receives
        /// ResultType.Entity regardless of the caller.
        /// </summary>
        public TResult GetByDomain<TResult>(TResult result, int domainId, int? currentUserId, int? permissionId)
        {
            object data;

            try
            {
                switch (typeof(TResult).Name)
                {
                    case "UserCollection":
                        data = BindUsers(_dataAccess.GetByDomain(domainId, currentUserId, permissionId), ResultType.Entity);
                        break;
                    case "DataTable":
                        data = _dataAccess.GetByDomain(domainId, currentUserId, permissionId);
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported",
                            "Return type '" + typeof(TResult) + "' is not supported.");
                }
            }
            catch (FenbetoCustomException error)
            {
                throw new FenbetoCustomException("NotSpecified", error.Message);
            }

            result = (TResult)data;

            return result;
        }

        /// <summary>
        /// Passes the data layer's count through unchanged; only FenbetoCustomException is
        /// re-coded.
        /// </summary>
        public int GetCountUserRelationDomain(int domainId)
        {
            try
            {
                return _dataAccess.GetCountUserRelationDomain(domainId);
            }
            catch (FenbetoCustomException error)
            {
                throw new FenbetoCustomException("NotSpecified", error.Message);
            }
        }

        /// <summary>
        /// The initial empty DataTable and zero count are replaced by the data layer's values on
        /// success; on failure the method throws, so those defaults are never returned.
        /// </summary>
        public DataTable GetUserToAssume(Filter pager, out int? count, int? userId, string userName, string companyAlias,
            int permissionId, int currentUserId)
        {
            var data = new DataTable();
            count = 0;

            try
            {
                data = _dataAccess.GetUserToAssume(pager, out count, userId, userName, companyAlias, permissionId, currentUserId);
            }
            catch (FenbetoCustomException error)
            {
                // Wraps error.ToString(), so the new message carries the inner exception's type
                // name and stack trace as well as its text.
                throw new FenbetoCustomException("NotSpecified", error.ToString());
            }

            return data;
        }

        /// <summary>
        /// Forwards unchanged to GetPaged, the UserLoggedEntity variant; the overload further down
        /// taking int? currentUserId calls a different data-layer overload.
        /// </summary>
        public TResult Get<TResult>(TResult result, Filter filter, out int? count, UserLoggedEntity currentUser,
            int? permissionId, string orderBy, string sortDir, ResultType resultType, 
            string logOn, string companyAlias, string domainAlias)
        {
            return GetPaged(result, filter, out count, currentUser, permissionId,orderBy,sortDir,resultType,
                logOn,companyAlias, domainAlias);
        }

        /// <summary>
        /// All lookup filters are null, so this is meant for UserCollection or DataTable; asking
        /// for UserEntity or UserDetailsEntity binds only the first returned row.
        /// </summary>
        public TResult GetAllUsers<TResult>(TResult result, UserLoggedEntity currentUser, int? permissionId)
        {
            return Get(result, null, null, null, null, null, null, currentUser, permissionId);
        }

        /// <summary>
        /// count is set by the data layer inside each supported branch; the unsupported branch
        /// throws before count is used.
        /// </summary>
        public TResult GetByApplication<TResult>(TResult result, out int? count, int applicationId, int? startRow,
            int? endRow)
        {
            object data;

            try
            {
                switch (typeof(TResult).Name)
                {
                    case "UserCollection":
                        data = BindUsers(_dataAccess.GetByApplication(out count, applicationId, startRow, endRow),
                            ResultType.Entity);
                        break;
                    case "DataTable":
                        data = _dataAccess.GetByApplication(out count, applicationId, startRow, endRow);
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported",
                            "Return type '" + typeof(TResult) + "' is not supported.");
                }
            }
            catch (FenbetoCustomException error)
            {
                throw new FenbetoCustomException("NotSpecified", error.ToString());
            }

            result = (TResult)data;
            return result;
        }

        /// <summary>
        /// The data-layer call receives poolId first and userId second, the reverse of this
        /// method's own parameter order.
        /// </summary>
        public DataTable GetApplicationPool(int userId, int poolId)
        {
            var data = new DataTable();

            try
            {
                data = _dataAccess.GetApplicationPool(poolId,userId);
            }
            catch (FenbetoCustomException error)
            {
                throw new FenbetoCustomException("NotSpecified", error.ToString());
            }

            return data;
        }

        /// <summary>
        /// Same dispatch pattern as GetByDomain: collections are always bound as UserEntity, and
        /// DataTable returns the rows untouched.
        /// </summary>
        public TResult GetByApplicationPool<TResult>(TResult result, int applicationId)
        {
            object data;

            try
            {
                switch (typeof(TResult).Name)
                {
                    case "UserCollection":
                        data = BindUsers(_dataAccess.GetByApplicationPool(applicationId), ResultType.Entity);
                        break;
                    case "DataTable":
                        data = _dataAccess.GetByApplicationPool(applicationId);
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported",
                            "Return type '" + typeof(TResult) + "' is not supported.");
                }
            }
            catch (FenbetoCustomException error)
            {
                throw new FenbetoCustomException("NotSpecified", error.ToString());
            }

            result = (TResult)data;
            return result;
        }

        /// <summary>
        /// Returns true only when BindUserEntity finds at least one row. Passing UserEntity
        /// matters, because BindUserEntity returns null on no rows, while the details binder
        /// returns an empty object that is never null.
        /// </summary>
        public bool Exists(string userName, string domain)
        {
            // active, currentUser and permissionId are null, so the match depends only on login
            // and domain as the data layer applies them.
            var user = Get(new UserEntity(), userName, domain, null, null, null);

            return user != null;
        }

        /// <summary>
        /// Unlocking means setting the password retry count back to zero; the lock flag itself is
        /// not written here.
        /// </summary>
        public void UnlockUser(int userId)
        {
            _dataAccess.UpdatePasswordRetryCount(userId, 0);
        }

        /// <summary>
        /// The data layer is given the output of SecurityHelper.EncryptPassword, not the plain
        /// text, so stored history must be in that same form.
        /// </summary>
        public bool AlreadyUsedPassword(int userId, string password)
        {
            password = SecurityHelper.EncryptPassword(password);
            return _dataAccess.AlreadyUsedPassword(userId, password);
        }

        /// <summary>
        /// Central lookup behind the public single-user and list overloads. Note the slot order
        /// (id, name, mail, domain, login), which differs from the data layer's (id, name, login,
        /// mail, domain).
        /// </summary>
        private TResult Get<TResult>(TResult result, int? id, string name, string mail, string domain, string login,
            bool? active, UserLoggedEntity currentUser, int? permissionId)
        {
            object data;

            try
            {
                // For UserEntity the data layer is asked for ResultType.Entity columns and for
                // UserDetailsEntity ResultType.Details, so each binder finds the columns it reads.
                switch (typeof(TResult).Name)
                {
                    case "UserEntity":
                        data = BindUserEntity(_dataAccess.Get(id, name, login, mail, domain, active, currentUser,
                            permissionId, ResultType.Entity));
                        break;

                    // Returns an empty UserDetailsEntity instead of null when nothing matches;
                    // Save's id branch relies on reading LogOn from the result without a null
                    // check.
                    case "UserDetailsEntity":
                        data = BindUserDetailsEntity(_dataAccess.Get(id, name, login, mail, domain, active, currentUser,
                            permissionId, ResultType.Details));
                        break;
                    // List shapes ignore id, name, mail, domain and login and keep only the active
                    // filter, with currentUser and permissionId.
                    case "UserCollection":
                        data = BindUsers(
                            _dataAccess.Get(null, null, null, null, null, active, currentUser, permissionId,
                                ResultType.Entity), ResultType.Entity);
                        break;
                    case "DataTable":
                        data = _dataAccess.Get(null, null, null, null, null, active, currentUser, permissionId,
                            ResultType.Entity);
                        break;
                    default:
                        // Caught by the catch below, so callers see "NotSpecified" with this
                        // message text.
                        throw new FenbetoCustomException("ReturnTypeNotSupported",
                            "Return type '" + typeof(TResult) + "' is not supported.");
                }
            }
            catch (FenbetoCustomException error)
            {
                // Re-codes all data-layer FenbetoCustomExceptions from this path as
                // "NotSpecified", keeping only the message.
                throw new FenbetoCustomException("NotSpecified", error.Message);
            }

            // Single-entity branches may leave data null (BindUserEntity on no rows), so for
            // UserEntity a null result means not found.
            result = (TResult)data;

            return result;
        }

        /// <summary>
        /// Paged list by numeric current-user id. resultType both selects the data layer's columns
        /// and tells BindUsers whether to build UserEntity or UserDetailsEntity.
        /// </summary>
        public TResult Get<TResult>(TResult result, Filter filter, out int? count, int? currentUserId, int? permissionId,
            string orderBy, string sortDir, ResultType resultType, string logOn, string companyAlias, string domainAlias)
        {
            // Assigned up front to satisfy the out contract; on supported branches the data layer
            // overwrites it.
            count = 0;

            object data;

            try
            {
                switch (typeof(TResult).Name)
                {
                    case "UserCollection":
                        data = BindUsers(
                            _dataAccess.Get(filter, out count, currentUserId, permissionId, orderBy,
                                sortDir, resultType, logOn, companyAlias, domainAlias), resultType);
                        break;
                    case "DataTable":
                        data = _dataAccess.Get(filter, out count, currentUserId, permissionId, orderBy,
                            sortDir, resultType, logOn, companyAlias, domainAlias);
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported",
                            "Return type '" + typeof(TResult) + "' is not supported.");
                }
            }
            catch (FenbetoCustomException error)
            {
                throw new FenbetoCustomException("NotSpecified", error.ToString());
            }

            result = (TResult)data;

            return result;
        }

        /// <summary>
        /// Returns only DataTable, with no entity binding; count comes from the data layer through
        /// the out parameter.
        /// </summary>
        public DataTable GetToAddAccessGroup(int accessGroupId, string userName, bool? userActive, 
            int? currentUserId, out int? count, int? startRow, int? endRow, int? permissionId)
        {
            count = 0;
            DataTable data = null;

            try
            {
                data = _dataAccess.GetToAddAccessGroup(accessGroupId, userName, userActive, currentUserId,  out count,
                                    startRow,  endRow,  permissionId);
            }
            catch (FenbetoCustomException error)
            {
                throw new FenbetoCustomException("NotSpecified", error.ToString());
            }

            return data;
        }

        /// <summary>
        /// Same as the int? currentUserId overload, except it passes the whole UserLoggedEntity to
        /// the data layer's matching overload.
        /// </summary>
        private TResult GetPaged<TResult>(TResult result, Filter filter, out int? count, UserLoggedEntity currentUser,
            int? permissionId, string orderBy, string sortDir, ResultType resultType, string logOn, 
            string companyAlias, string domainAlias)
        {
            count = 0;

            object data;

            try
            {
                switch (typeof(TResult).Name)
                {
                    case "UserCollection":
                        data = BindUsers(
                            _dataAccess.Get(filter, out count, currentUser, permissionId, orderBy,
                                sortDir, resultType, logOn, companyAlias, domainAlias), resultType);
                        break;
                    case "DataTable":
                        data = _dataAccess.Get(filter, out count, currentUser, permissionId, orderBy,
                            sortDir, resultType, logOn, companyAlias, domainAlias);
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported",
                            "Return type '" + typeof(TResult) + "' is not supported.");
                }
            }
            catch (FenbetoCustomException error)
            {
                throw new FenbetoCustomException("NotSpecified", error.ToString());
            }

            result = (TResult)data;

            return result;
        }

        /// <summary>
        /// Creates a user when id is null, or updates one when id has a value, and returns the id
        /// the data layer reports. The order matters: reject the reserved login, resolve the
        /// domain, check uniqueness, adjust expiredPassword, then hash and write.
        /// </summary>
        public int? Save(int? id, string logOn, string password, string name, string mail, 
            int authenticateType,string position, int companyId, string registration, 
            int countryId, string phone, string phoneExtension, bool silentLogin, bool onlyIntegration, 
            int? applicationPoolId, string adminUserName, int? homePageId, string cpf,
            string passport, string mobile, int? fileId, string slRedirect, int adminUserId, 
            CommonLogInformation logInfo, bool expiredPassword = true)
        {
            var authenticationDomain = new DataTable();
            try
            {
                // The reserved login is rejected whatever its letter case, using current-culture
                // comparison.
                if (string.Equals(logOn, "anonimo_orquestra", System.StringComparison.CurrentCultureIgnoreCase))
                    throw new FenbetoCustomException("NotSpecified", "Save user anonimo_orquestra is not permitted.");
                 
                // The empty DataTable passed in only fixes the argument; the returned table
                // replaces it.
                authenticationDomain = _authenticationDomainBiz.GetAuthenticationDomainById(authenticationDomain, authenticateType);
                // A missing or empty domain table stops the save. The message carries a code
                // before the pipe, followed by text.
                if (authenticationDomain == null || authenticationDomain.Rows.Count == 0)
                {
                    throw new Exception(string.Format("DomainDontExist|O domínio de authenticação não existe. (Id:{0}) do domínio.", authenticateType));
                }
                // The domain name is read from the second column (index 1) of the first row;
                // uniqueness and expiry decisions below compare against it.
                var authenticateName = authenticationDomain.Rows[0].ItemArray[1].ToString();

                bool logOnVerification = true;

                // For an update, the duplicate-login check is skipped only when the login and the
                // authentication domain name both match the stored user, case-insensitively. If
                // the id is not found, the empty entity's LogOn will not match and the check runs.
                if (id.HasValue)
                {
                    var userEntity = new UserDetailsEntity();
                    // Goes through the id overload with null currentUser and permissionId, so it
                    // requests ResultType.Details and gets an empty entity when the id is absent.
                    userEntity = Get(userEntity, (int)id, null, null);
                    // Example: stored login "user01" under "econtent", and the save sends "USER01"
                    // with the same domain; both comparisons ignore case, so no uniqueness query
                    // is made.
                    if (string.Equals(logOn, userEntity.LogOn, System.StringComparison.CurrentCultureIgnoreCase)
                        && string.Equals(userEntity.AuthenticateName, authenticateName, System.StringComparison.CurrentCultureIgnoreCase))
                    {
                        logOnVerification = false;
                    }
                }

                // The uniqueness check uses the resolved domain name, not the numeric
                // authenticateType, as Exists' domain argument.
                bool userExist = false;
                if (logOnVerification)
                    userExist = Exists(logOn, authenticateName);
                if (userExist)
                    throw new Exception("LoginExists|Login já existente nesse tipo de autenticação.");

                // Password expiry is forced off for every domain whose name is not "econtent",
                // ignoring what the caller passed.
                if (!string.Equals(authenticateName, "econtent", System.StringComparison.CurrentCultureIgnoreCase))
                    expiredPassword = false;

                // The password is hashed by HashHelper.GeneratePasswordHash before reaching the
                // data layer, so the plain text is never passed to _dataAccess.Save.
                id = _dataAccess.Save(id, logOn, Zeev.Security.Cryptography.Helper.HashHelper.GeneratePasswordHash(password), name, mail,
                    authenticateType, position, companyId, registration, countryId, phone,
                    phoneExtension, silentLogin, onlyIntegration, applicationPoolId, adminUserName,
                    homePageId, cpf, passport, mobile, fileId, slRedirect, adminUserId, expiredPassword, logInfo);
            }
            catch (Exception e)
            {
                throw e;
            }

            return id;
        }

        /// <summary>
        /// Passes straight through with no reserved-login check and no exception re-coding.
        /// </summary>
        public void Active(int id, string logOn, bool active, string adminUserName, int adminUserId, CommonLogInformation logInfo)
        {
            _dataAccess.Active(id, logOn, active, adminUserName, adminUserId, logInfo);
        }

        /// <summary>
        /// Starts from an empty string, which is replaced by the data layer's value on success; on
        /// failure the method throws.
        /// </summary>
        public string GetUserSilentLoginRedirect(int id)
        {
            var redirect = string.Empty;

            try
            {
                redirect = _dataAccess.GetUserSilentLoginRedirect(id);
            }
            catch (FenbetoCustomException error)
            {
                throw new FenbetoCustomException("NotSpecified", error.ToString());
            }

            return redirect;
        }

        /// <summary>
        /// Unlike Save, this does not resolve the domain or check login uniqueness; it only blocks
        /// the reserved login.
        /// </summary>
        public void SaveUserNameAndMail(int id, string logOn, string name, string mail,
            int adminUserid, string adminUserName, CommonLogInformation logInfo)
        {
            try
            {
                // This exception is caught below and rewrapped, so callers see a "NotSpecified"
                // whose message holds this exception's ToString text.
                if (string.Equals(logOn, "anonimo_orquestra", System.StringComparison.CurrentCultureIgnoreCase))
                    throw new FenbetoCustomException("NotSpecified", "Save user anonimo_orquestra is not permitted.");

                _dataAccess.SaveUserNameAndMail(id, logOn, name, mail, adminUserid, adminUserName, logInfo);
            }
            catch (FenbetoCustomException error)
            {
                // Wraps ToString, so the message includes the inner exception's type and stack
                // trace.
                throw new FenbetoCustomException("NotSpecified", error.ToString());
            }
        }

        /// <summary>
        /// Collections are always built as UserEntity here; DataTable returns the data layer's rows
        /// unchanged.
        /// </summary>
        public TResult GetUsersByCompanyId<TResult>(TResult result, int companyId)
        {
            object data;

            try
            {
                switch (typeof(TResult).Name)
                {
                    case "UserCollection":
                        data = BindUsers(_dataAccess.GetUsersByCompanyId(companyId), ResultType.Entity);
                        break;
                    case "DataTable":
                        data = _dataAccess.GetUsersByCompanyId(companyId);
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported",
                            "Return type '" + typeof(TResult) + "' is not supported.");
                }
            }
            catch (FenbetoCustomException error)
            {
                throw new FenbetoCustomException("NotSpecified", error.ToString());
            }

            result = (TResult)data;

            return result;
        }

        /// <summary>
        /// Binds only the first row; any further rows are ignored.
        /// </summary>
        private UserEntity BindUserEntity(DataTable data)
        {
            // null here is what Exists tests for, and what a UserEntity lookup hands back when
            // nothing matches.
            if (data.Rows.Count == 0) return null;

            return new UserEntity(
                data.Rows[0]["USER_ID"].ToString().ToInt(),
                data.Rows[0]["USER_NAME"].ToString(),
                data.Rows[0]["USER_LOGIN"].ToString(),
                data.Rows[0]["ATTDMN_NAME"].ToString(),
                data.Rows[0]["USER_MAIL"].ToString(),
                data.Rows[0]["COMP_ALIAS"].ToString(),
                data.Rows[0]["USER_PASSWORD"].ToString(),
                data.Rows[0]["USER_PASSWORD_HASH"].ToString(),
                (AuthenticationTypes)data.Rows[0]["AUTHENTICATION_TYPE"].ToString().ToInt(),
                data.Rows[0]["USER_ACTIVE"].ToString().ToBoolean(),
                data.Rows[0]["APPPOOL_ID"].ToString().ToNullableInt()
            );
        }

        /// <summary>
        /// Binds only the first row. ATTDMN_NAME is read twice, for the fourth argument and the
        /// last. Each value goes through ToString first, so a DBNull cell reaches the converters as
        /// an empty string.
        /// </summary>
        private UserDetailsEntity BindUserDetailsEntity(DataTable data)
        {
            // Returns an empty entity rather than null, so callers of GetByMail, GetByLogon and
            // the details lookups cannot detect not-found by checking for null.
            if (data.Rows.Count == 0) return new UserDetailsEntity();
            return new UserDetailsEntity(
                data.Rows[0]["USER_ID"].ToString().ToInt(),
                data.Rows[0]["USER_NAME"].ToString(),
                data.Rows[0]["USER_LOGIN"].ToString(),
                data.Rows[0]["ATTDMN_NAME"].ToString(),
                data.Rows[0]["USER_MAIL"].ToString(),
                data.Rows[0]["USER_PASSWORD"].ToString(),
                data.Rows[0]["USER_PASSWORD_HASH"].ToString(),
                (AuthenticationTypes)data.Rows[0]["AUTHENTICATION_TYPE"].ToString().ToInt(),
                data.Rows[0]["USER_ACTIVE"].ToString().ToBoolean(),
                data.Rows[0]["APPPOOL_ID"].ToString().ToNullableInt(),
                data.Rows[0]["HMP_ID"].ToString().ToNullableInt(),
                data.Rows[0]["USER_POSITION"].ToString(),
                data.Rows[0]["COMP_ID"].ToString().ToInt(),
                data.Rows[0]["COMP_ALIAS"].ToString(),
                data.Rows[0]["USER_REGISTRATION"].ToString(),
                data.Rows[0]["CNT_ID"].ToString().ToInt(),
                data.Rows[0]["CNT_NAME"].ToString(),
                data.Rows[0]["PHONE"].ToString(),
                data.Rows[0]["PHONE_EXTENSION"].ToString(),
                data.Rows[0]["USER_INSERTDATE"].ToString().ToDateTime(),
                data.Rows[0]["USER_UPDATEDATE"].ToString().ToDateTime(),
                data.Rows[0]["USER_UPDATETOKEN"].ToString().ToBoolean(),
                 data.Rows[0]["USER_SILENTLOGIN"].ToString().ToBoolean(),
                data.Rows[0]["USER_PASSWORDEXPIRATION"].ToString().ToNullableDateTime(),
                data.Rows[0]["USER_LOCKED"].ToString().ToBoolean(),
                data.Rows[0]["USER_ONLYINTEGRATION"].ToString().ToBoolean(),
                data.Rows[0]["ATTDMN_NAME"].ToString()
            );
        }

        /// <summary>
        /// Reads the details columns plus CPF, passport, mobile, file id and silent-login redirect;
        /// the data table must contain all of them or the column lookup throws.
        /// </summary>
        private UserCompletedEntity BindUserCompletedEntity(DataTable data)
        {
            if (data.Rows.Count == 0) return new UserCompletedEntity();

            return new UserCompletedEntity(
                data.Rows[0]["USER_ID"].ToString().ToInt(),
                data.Rows[0]["USER_NAME"].ToString(),
                data.Rows[0]["USER_LOGIN"].ToString(),
                data.Rows[0]["ATTDMN_NAME"].ToString(),
                data.Rows[0]["USER_MAIL"].ToString(),
                data.Rows[0]["USER_PASSWORD"].ToString(),
                data.Rows[0]["USER_PASSWORD_HASH"].ToString(),
                (AuthenticationTypes)data.Rows[0]["AUTHENTICATION_TYPE"].ToString().ToInt(),
                data.Rows[0]["USER_ACTIVE"].ToString().ToBoolean(),
                data.Rows[0]["APPPOOL_ID"].ToString().ToNullableInt(),
                data.Rows[0]["HMP_ID"].ToString().ToNullableInt(),
                data.Rows[0]["USER_POSITION"].ToString(),
                data.Rows[0]["COMP_ID"].ToString().ToInt(),
                data.Rows[0]["COMP_ALIAS"].ToString(),
                data.Rows[0]["USER_REGISTRATION"].ToString(),
                data.Rows[0]["CNT_ID"].ToString().ToInt(),
                data.Rows[0]["CNT_NAME"].ToString(),
                data.Rows[0]["PHONE"].ToString(),
                data.Rows[0]["PHONE_EXTENSION"].ToString(),
                data.Rows[0]["USER_INSERTDATE"].ToString().ToDateTime(),
                data.Rows[0]["USER_UPDATEDATE"].ToString().ToDateTime(),
                data.Rows[0]["USER_UPDATETOKEN"].ToString().ToBoolean(),
                data.Rows[0]["USER_SILENTLOGIN"].ToString().ToBoolean(),
                data.Rows[0]["USER_PASSWORDEXPIRATION"].ToString().ToNullableDateTime(),
                data.Rows[0]["USER_LOCKED"].ToString().ToBoolean(),
                data.Rows[0]["USER_ONLYINTEGRATION"].ToString().ToBoolean(),
                data.Rows[0]["ATTDMN_NAME"].ToString(),
                data.Rows[0]["USER_CPF"].ToString(),
                data.Rows[0]["USER_PASSPORT"].ToString(),
                data.Rows[0]["USER_MOBILE"].ToString(),
                data.Rows[0]["FIL_ID"].ToString().ToNullableInt(),
                data.Rows[0]["USER_SL_REDIRECT"].ToString()
            );
        }

        /// <summary>
        /// Builds one entry per row and returns an empty collection for an empty table.
        /// ResultType.Entity yields UserEntity; any other value yields UserDetailsEntity, so the
        /// table must carry the matching columns.
        /// </summary>
        private UserCollection BindUsers(DataTable data, ResultType resultType)
        {
            var entities = new UserCollection();

            if (data.Rows.Count > 0)
            {
                foreach (DataRow row in data.Rows)
                {
                    // The entry type is chosen per call, not per row, so every item in one
                    // collection has the same concrete type.
                    if (resultType == ResultType.Entity)
                        entities.Add(new UserEntity(
                            row["USER_ID"].ToString().ToInt(),
                            row["USER_NAME"].ToString(),
                            row["USER_LOGIN"].ToString(),
                            row["ATTDMN_NAME"].ToString(),
                            row["USER_MAIL"].ToString(),
                            row["COMP_ALIAS"].ToString(),
                            row["USER_PASSWORD"].ToString(),
                            row["USER_PASSWORD_HASH"].ToString(),
                            (AuthenticationTypes)row["AUTHENTICATION_TYPE"].ToString().ToInt(),
                            row["USER_ACTIVE"].ToString().ToBoolean(),
                            row["APPPOOL_ID"].ToString().ToNullableInt()
                        ));
                    else
                        entities.Add(new UserDetailsEntity(
                            row["USER_ID"].ToString().ToInt(),
                            row["USER_NAME"].ToString(),
                            row["USER_LOGIN"].ToString(),
                            row["ATTDMN_NAME"].ToString(),
                            row["USER_MAIL"].ToString(),
                            row["USER_PASSWORD"].ToString(),
                            row["USER_PASSWORD_HASH"].ToString(),
                            (AuthenticationTypes)row["AUTHENTICATION_TYPE"].ToString().ToInt(),
                            row["USER_ACTIVE"].ToString().ToBoolean(),
                            row["APPPOOL_ID"].ToString().ToNullableInt(),
                            row["HMP_ID"].ToString().ToNullableInt(),
                            row["USER_POSITION"].ToString(),
                            row["COMP_ID"].ToString().ToInt(),
                            row["COMP_ALIAS"].ToString(),
                            row["USER_REGISTRATION"].ToString(),
                            row["CNT_ID"].ToString().ToInt(),
                            row["CNT_NAME"].ToString(),
                            row["PHONE"].ToString(),
                            row["PHONE_EXTENSION"].ToString(),
                            row["USER_INSERTDATE"].ToString().ToDateTime(),
                            row["USER_UPDATEDATE"].ToString().ToDateTime(),
                            row["USER_UPDATETOKEN"].ToString().ToBoolean(),
                            row["USER_SILENTLOGIN"].ToString().ToBoolean(),
                            row["USER_PASSWORDEXPIRATION"].ToString().ToNullableDateTime(),
                            row["USER_LOCKED"].ToString().ToBoolean(),
                            row["USER_ONLYINTEGRATION"].ToString().ToBoolean(),
                            row["ATTDMN_NAME"].ToString()
                        ));
                }
            }

            return entities;
        }
    }
}
