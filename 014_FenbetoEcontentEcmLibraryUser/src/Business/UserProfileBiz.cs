/*
 * Manages which profiles are assigned to which users: two Get overloads return assignments as a
 * DataTable or a UserProfileCollection, while Save and Delete change them. Save and Delete each
 * open one connection, begin a ReadCommitted transaction, change the assignments through the data
 * access and write ManagerProfile user-log entries through IUserLogBiz on that same connection
 * before committing. Each logged user's LogOn is read through IUserBiz. A FenbetoCustomException
 * from any step is rethrown with code NotSpecified and the original text.
 */
using System;
using System.Data;
using System.Linq;
using Fenbeto.Connection.Helpers;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using Fenbeto.Econtent.Ecm.Library.User.Enumerators;
using Fenbeto.CustomException;

namespace Fenbeto.Econtent.Ecm.Library.User.Business
{
    public class UserProfileBiz : IUserProfileBiz
    {
        private readonly IUserProfileDataAccess _dataAccess;
        private readonly IConnectionHelper _connectionHelper;
        private readonly IUserBiz _userBiz;
        private readonly IUserLogBiz _userLogBiz;


        public UserProfileBiz(IUserProfileDataAccess dataAccess, IUserBiz userBiz, IUserLogBiz userLogBiz, IConnectionHelper connectionHelper)
        {
            _dataAccess = dataAccess;
            _connectionHelper = connectionHelper;
            _userBiz = userBiz;
            _userLogBiz = userLogBiz;
        }

        public TResult Get<TResult>(TResult result, int? profileId, int? userId, int? startRow, int? endRow, out int? count)
        {
            object ret;

            try
            {
                // Dispatches on the simple name of TResult; the result argument is not read, and
                // the data access fills count in both supported branches.
                switch (typeof(TResult).Name)
                {
                    case("UserProfileCollection"):
                        ret = BindUserProfileCollection(_dataAccess.Get(profileId, userId, startRow, endRow, out count));
                        break;
                    case("DataTable"):
                        ret = _dataAccess.Get(profileId, userId, startRow, endRow, out count);
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult) + "' is not supported.");
                }
            }
            catch (FenbetoCustomException ex)
            {
            
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
            return (TResult)ret;
        }

        public TResult Get<TResult>(TResult result, int? profileId, string userName, bool? userActive, int? loggedUserId, int? permissionId, int? startRow, int? endRow, out int? count)
        {
            object ret;

            try
            {
                // Same dispatch as the overload above, adding filters for user name, active state,
                // logged user and permission.
                switch (typeof(TResult).Name)
                {
                    case("UserProfileCollection"):
                        ret = BindUserProfileCollection(_dataAccess.Get(profileId, userName, userActive, loggedUserId, permissionId, startRow, endRow, out count));
                        break;
                    case("DataTable"):
                        ret = _dataAccess.Get(profileId, userName, userActive, loggedUserId, permissionId, startRow, endRow, out count);
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult) + "' is not supported.");
                }
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
            return (TResult)ret;
        }

        public void Save(int[] profileIds, int[] userIds, int adminUserId, string adminLogin, CommonLogInformation logInfo)
        {
            // The assignment change and the log entries are all handed this one connection, so
            // they commit together or, on a FenbetoCustomException, roll back together.
            var connection = _connectionHelper.FenbetoConnection;

            try
            {
                connection.Open();
                // The transaction starts after Open and before any write, because every write
                // below is given this connection.
                connection.BeginTransaction(IsolationLevel.ReadCommitted);

                _dataAccess.Save(profileIds, userIds, connection);

                // Built once from all assigned profile ids, so every user's entry records the same
                // profile set.
                var logXml = _userLogBiz.GetProfileXml(profileIds);
                foreach (var userId in userIds)
                {
                    // The user is loaded only to obtain the LogOn that the log entry stores beside
                    // the user id.
                    var user = _userBiz.Get<UserEntity>(new UserEntity(), userId, null, null);
                    _userLogBiz.Save(userId, user.LogOn, UserLogTypes.ManagerProfile, adminUserId, adminLogin, null, logXml, logInfo, connection);
                }

                connection.CommitTransaction();
            }
            catch (FenbetoCustomException ex)
            {
                // Rolls back the assignment change and any log rows already written before
                // rethrowing.
                connection.RollbackTransaction();
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
            finally
            {
                // Runs after both commit and rollback, so the connection is closed on every path.
                connection.Close();
            }
        }

        public void Delete(int[] profileIds, int[] userIds, int adminUserId, string adminLogin, int[] disassociationProfile, CommonLogInformation logInfo)
        {
            var connection = _connectionHelper.FenbetoConnection;

            try
            {
                connection.Open();
                connection.BeginTransaction(IsolationLevel.ReadCommitted);

                _dataAccess.Delete(profileIds, userIds, connection);

                // Logging happens only when profiles were disassociated and records those ids, not
                // profileIds: {} writes no entries, while {5} writes one entry per user id.
                if(disassociationProfile.Count() > 0)
                {
                    foreach (var userId in userIds)
                    {
                        var user = _userBiz.Get<UserEntity>(new UserEntity(), userId, null, null);
                        var logXml = _userLogBiz.GetProfileXml(disassociationProfile);
                        _userLogBiz.Save(userId, user.LogOn, UserLogTypes.ManagerProfile, adminUserId, adminLogin, null, logXml, logInfo, connection);
                    }
                }

                connection.CommitTransaction();
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
            finally
            {
                connection.Close();
            }
        }

        #region Private methods
        /// <summary>
        /// Maps each row to a UserProfileEntity in row order, converting the id and date columns
        /// from their string forms through ExtendsHelper.
        /// </summary>
        private UserProfileCollection BindUserProfileCollection(DataTable dataTable)
        {
            var result = new UserProfileCollection();

            foreach (DataRow row in dataTable.Rows)
            {
                result.Add(new UserProfileEntity(Helper.ExtendsHelper.ToInt(row["USER_ID"].ToString()), row["USER_NAME"].ToString(), Helper.ExtendsHelper.ToInt(row["PRF_ID"].ToString()), row["PRF_NAME"].ToString(), Helper.ExtendsHelper.ToInt(row["COMP_ID"].ToString()), row["COMP_NAME"].ToString(), Helper.ExtendsHelper.ToDateTime(row["USERPRF_INSERTDATE"].ToString())));
            }

            return result;
        }
        #endregion
    }
}
