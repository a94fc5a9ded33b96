/*
 * Business layer for access groups: it reads groups as raw tables or bound entity collections, and
 * it writes groups with their permissions, queues and document types, their active state, their
 * deletion and their user membership. Save, Active, Delete and AddUser each take a connection from
 * the connection helper, open it and begin a read-committed transaction. They pass that same
 * connection to every data-access and log call so all writes share one transaction, commit at the
 * end, roll back in their catch block and close in finally. The Remove methods call the data
 * access directly with no transaction. The readers return the data-access results unchanged.
 */
using System;
using System.Data;
using System.Linq;
using Fenbeto.Connection;
using Fenbeto.Connection.Helpers;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using Fenbeto.Econtent.Ecm.Library.User.Enumerators;

namespace Fenbeto.Econtent.Ecm.Library.User.Business
{
    /// <summary>
    /// Business of Access Group.
    /// </summary>
    public class AccessGroupBiz : IAccessGroupBiz
    {
        /// <summary>
        /// Used only by Save, to record the queue and document-type lists against the log entry
        /// created by the group save.
        /// </summary>
        private readonly IAccessGroupLogDataAccess _accessGroupLogDataAccess;
        private readonly IAccessGroupDataAccess _dataAccess;
        /// <summary>
        /// Used only by AddUser, which loads each affected user so that its id and logon can be
        /// written to the user log.
        /// </summary>
        private readonly IUserBiz _userBiz;
        private readonly IUserLogBiz _userLogBiz;
        /// <summary>
        /// Save, Active, Delete and AddUser each take their connection and transaction from this
        /// helper; the other methods pass no connection.
        /// </summary>
        private readonly IConnectionHelper _connectionHelper;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AccessGroupBiz"/> class.
        /// </summary>
        /// <param name="accessGroupLogDataAccess"></param>
        /// <param name="dataAccess">The data access.</param>
        /// <param name="connectionHelper">The connection helper.</param>
        /// <param name="userBiz"></param>
        /// <param name="userLogBiz"></param>
        public AccessGroupBiz(IAccessGroupLogDataAccess accessGroupLogDataAccess, IAccessGroupDataAccess dataAccess, IConnectionHelper connectionHelper, IUserBiz userBiz, IUserLogBiz userLogBiz) 
        {
            _accessGroupLogDataAccess = accessGroupLogDataAccess;
            _dataAccess = dataAccess;
            _userBiz = userBiz;
            _userLogBiz = userLogBiz;
            _connectionHelper = connectionHelper;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the specified result.
        /// </summary>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="result">The result.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="loggedUserId">The id of logged user</param>
        /// <param name="permissionName">The permission name.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="count">The count.</param>
        /// <param name="orderBy"></param>
        /// <param name="sortDir"></param>
        /// <returns></returns>
        public TResult Get<TResult>(TResult result, int? userId, int? loggedUserId, string permissionName, Filter filter, out int? count, string orderBy, string sortDir)
        {
            // The incoming result argument is never read; it is only overwritten with the fetched
            // value and returned.
            object objResult = null;
            count = 0;
            try
            {
                // The return shape is chosen by the simple type name of TResult:
                // "AccessGroupCollection" gets bound entities and "DataTable" gets the raw rows.
                // Any other type throws. That exception is caught below and rethrown as a
                // NotSpecified error.
                switch (typeof(TResult).Name)
                {
                    case "AccessGroupCollection":
                        // Both branches pass null as the connection, so the read runs outside any
                        // transaction opened by this class, and count is filled by the data
                        // access.
                        objResult = BindAccessGroups(_dataAccess.Get(userId, loggedUserId, permissionName, filter, out count, orderBy, sortDir,null));
                        break;
                    case "DataTable":
                        objResult = _dataAccess.Get(userId, loggedUserId, permissionName, filter, out count, orderBy, sortDir,null);
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult).ToString() + "' is not supported.");
                }
            }
            catch (FenbetoCustomException error)
            {
                // Only FenbetoCustomException is caught here; its full ToString text, stack trace
                // included, becomes the message of the new NotSpecified exception.
                throw new FenbetoCustomException("NotSpecified", error.ToString());
            }

            result = (TResult)objResult;

            return result;
        }

        /// <summary>
        /// Saves the specified id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="name">The name.</param>
        /// <param name="description">The description.</param>
        /// <param name="userLogin"></param>
        /// <param name="disabled">if set to <c>true</c> [disabled].</param>
        /// <param name="compId">The id of company</param>
        /// <param name="permissions">The permissions.</param>
        /// <param name="queues">The queues</param>
        /// <param name="docTypes">The doc types</param>
        /// <param name="accessGroupType"></param>
        /// <param name="userId"></param>
        /// <param name="logInfo"></param>
        public int Save(int? id, string name, string description, string userLogin, bool disabled, int? compId, string[] permissions, string[] queues, string[] docTypes, int accessGroupType, int userId, CommonLogInformation logInfo)
        {
            // The name access_anonymous is refused in any letter case under the current culture,
            // so "Access_Anonymous" is rejected too, before any connection is opened.
            if (string.Equals(name, "access_anonymous", StringComparison.CurrentCultureIgnoreCase))
            {
                throw new FenbetoCustomException("NotSpecified", "Save group access_anonymous is not permitted.");
            }

            bool integration;
            bool web;
            // Maps the group type to the two channel flags: 0 gives web only, 1 gives integration
            // only, and 2 or any other value enables both.
            switch (accessGroupType)
            {
                case 0:
                    web = true;
                    integration = false;
                    break;
                case 1:
                    web = false;
                    integration = true;
                    break;
                case 2:
                    web = true;
                    integration = true;
                    break;
                default:
                    web = true;
                    integration = true;
                    break;
            }

            IFenbetoConnection connection = _connectionHelper.FenbetoConnection;
            int idAccessGroup = 0;
            long logId = 0;

            try{
                connection.Open();
                connection.BeginTransaction(IsolationLevel.ReadCommitted);
                var registrationInfo = _dataAccess.Save(id, name, description, userLogin, disabled, 
                                            compId, integration, web, userId, logInfo, connection);

                // The data-access save returns a key/value collection whose first key is the group
                // id and first value is the log id; if it is empty, FirstOrDefault leaves both at
                // 0.
                idAccessGroup = registrationInfo.Keys.FirstOrDefault();
                logId = registrationInfo.Values.FirstOrDefault();
                //Save permissions.
                string permissionString = "";
                // The permissions, queues and docTypes arrays are enumerated without a null check;
                // a null array throws inside the try, which rolls the whole transaction back.
                if (permissions.Count() > 0)
                {
                    foreach (string permission in permissions)
                    {
                        // Items are joined as "a,b,c," with a trailing comma and sent in chunks.
                        // The buffer is flushed before it would reach 1000 characters. For
                        // example, with 300-character items the buffer holds 903 characters after
                        // three items. The fourth would make 1204, so the 903-character chunk is
                        // sent and the fourth starts a new buffer.
                        if ((permissionString + permission + ",").Length >= 1000)
                        {
                            _dataAccess.SavePermission(idAccessGroup, permissionString, connection);
                            permissionString = "";
                        }
                        permissionString += permission + ",";
                    }
                    // Sends the last partial chunk, which always ends with a comma; an empty array
                    // sends nothing.
                    if (permissionString.Length > 0)
                    {
                        _dataAccess.SavePermission(idAccessGroup, permissionString, connection);
                    }
                }
                //Save queues.
                permissionString = "";
                if (queues.Count() > 0)
                {
                    foreach (string queue in queues)
                    {
                        if ((permissionString + queue + ",").Length >= 1000)
                        {
                            _dataAccess.SaveQueue(idAccessGroup, permissionString, connection);
                            permissionString = "";
                        }
                        permissionString += queue + ",";
                    }
                    if (permissionString.Length > 0)
                    {
                        _dataAccess.SaveQueue(idAccessGroup, permissionString, connection);
                    }
                }
                //Save doc types.
                permissionString = "";
                if (docTypes.Count() > 0)
                {
                    foreach (string type in docTypes)
                    {
                        if ((permissionString + type + ",").Length >= 1000)
                        {
                            _dataAccess.SaveDocType(idAccessGroup, permissionString, connection);
                            permissionString = "";
                        }
                        permissionString += type + ",";
                    }
                    if (permissionString.Length > 0)
                    {
                        _dataAccess.SaveDocType(idAccessGroup, permissionString, connection);
                    }
                }

                // The log record gets the log id from the group save, plus the queue and
                // document-type arrays as passed in (not the joined chunks). Permissions are not
                // passed to it.
                _accessGroupLogDataAccess.SavePermission(idAccessGroup, logId, queues, docTypes, connection);
            
                // Runs inside the same transaction after all group data is written, so a failure
                // here also undoes the group save.
                _dataAccess.UpdateUserUpdateToken(idAccessGroup, null, true, connection);

                connection.CommitTransaction();
            }
            catch (Exception error)
            {
                connection.RollbackTransaction();
                throw new FenbetoCustomException("NotSpecified", error.ToString());
            }
            finally
            {
                connection.Close();
            }

            return idAccessGroup;
        }

        /// <summary>
        /// Reads the group through the caller's open connection and transaction, filtering on
        /// groupId. It then binds only the first row, or an empty entity when nothing matches.
        /// </summary>
        private AccessGroupEntity GetEntityToLog(int accessGroupId, IFenbetoConnection connection)
        {
            int? count = 0;
            Filter filter = new Filter(true);
            filter.Add("groupId", accessGroupId.ToString());
            return BindAccessGroupEntity(_dataAccess.Get(null, null, null, filter, out count, null, null, connection));
        }
        /// <summary>
        /// Actives the specified grout id.
        /// </summary>
        /// <param name="groupdId"></param>
        /// <param name="active"></param>
        /// <param name="userId"></param>
        /// <param name="logInfo"></param>
        public void Active(int groupdId, bool active, int userId, CommonLogInformation logInfo)
        {
            IFenbetoConnection connection = _connectionHelper.FenbetoConnection;

            try
            {
                connection.Open();
                connection.BeginTransaction(IsolationLevel.ReadCommitted);
                // The entity is read before the change is applied, so the data access receives the
                // group as it stood before activation or deactivation.
                var entity = GetEntityToLog(groupdId, connection);
                _dataAccess.Active(active, userId, entity, logInfo, connection);
                // The group update-token call runs in the same transaction as the state change and
                // is committed with it.
                _dataAccess.UpdateUserUpdateToken(groupdId, null, true, connection);

                connection.CommitTransaction();
            }
            catch (FenbetoCustomException error)
            {
                connection.RollbackTransaction();
                throw new FenbetoCustomException("NotSpecified", error.ToString());
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Deletes the specified grout id.
        /// </summary>
        /// <param name="groupdId">The grout id.</param>
        /// <param name="userId"></param>
        /// <param name="logInfo"></param>
        public void Delete(int groupdId, int userId, CommonLogInformation logInfo)
        {
            var connection = _connectionHelper.FenbetoConnection;

            try
            {
                connection.Open();
                connection.BeginTransaction(IsolationLevel.ReadCommitted);
                // As in Active, the pre-delete snapshot is passed to the data access. No
                // update-token call is made after a delete.
                var entity = GetEntityToLog(groupdId, connection);
                _dataAccess.Delete(userId, entity, logInfo, connection);

                connection.CommitTransaction();
            }
            catch (FenbetoCustomException error)
            {
                connection.RollbackTransaction();
                throw new FenbetoCustomException("NotSpecified", error.ToString());
            }
            finally
            {
                connection.Close();
            }
        }

        public void AddUser(int[] accessGroupIds, int[] userIds, int[] removedGroupIds, int[] addedGroupIds, int adminUserId, string adminUserLogon, CommonLogInformation logInfo)
        {
            var connection = _connectionHelper.FenbetoConnection;
            try
            {
                connection.Open();
                connection.BeginTransaction(IsolationLevel.ReadCommitted);
                // Membership is written once for the full group and user lists; the logging below
                // is a separate pass over the users.
                _dataAccess.AddUser(accessGroupIds, userIds, connection);
                // Writes one user-log entry per user for each removed group and each added group.
                // For example, 2 users with 1 removed and 3 added groups give 2 × (1 + 3) = 8 log
                // saves, all on the shared transaction connection.
                foreach (var userId in userIds)
                {
                    // The user is loaded through the user business layer without the transaction
                    // connection; only its Id and LogOn are used in the log entries.
                    var user = (UserEntity)_userBiz.Get(new UserEntity(), userId, null, null);
                    // A null removedGroupIds or addedGroupIds simply skips that kind of log entry
                    // rather than failing.
                    if (removedGroupIds != null)
                    {
                        foreach (int removedGroupId in removedGroupIds)
                        {
                            _userLogBiz.Save(user.Id, user.LogOn, UserLogTypes.DisassociationGroup, adminUserId, adminUserLogon, removedGroupId, null, logInfo, connection);
                        }
                    }
                    if (addedGroupIds != null)
                    {
                        foreach (int addedGroupId in addedGroupIds)
                        {
                            _userLogBiz.Save(user.Id, user.LogOn, UserLogTypes.AssociateGroup, adminUserId, adminUserLogon, addedGroupId, null, logInfo, connection);
                        }
                    }
                }
                connection.CommitTransaction();
            }
            catch (FenbetoCustomException error)
            {
                connection.RollbackTransaction();
                throw new FenbetoCustomException("NotSpecified", error.ToString());            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Removes the user.
        /// </summary>
        /// <param name="accessGroupIds">The access group ids.</param>
        /// <param name="userIds">The user ids.</param>
        public void RemoveUser(int[] accessGroupIds, int[] userIds)
        {
            try
            {
                // Runs with no connection or transaction from this class; the data access alone
                // decides how the removal is committed.
                _dataAccess.RemoveUser(accessGroupIds, userIds);
            }
            catch (FenbetoCustomException error)
            {
                throw new FenbetoCustomException("NotSpecified", error.ToString());
            }
        }

        /// <summary>
        /// Removes the permissions.
        /// </summary>
        /// <param name="accessGroupId">The access group id.</param>
        public void RemovePermissions(int accessGroupId)
        {
            try
            {
                // Like the other Remove methods, this only rewraps FenbetoCustomException as
                // NotSpecified; other exceptions pass through unchanged.
                _dataAccess.RemovePermission(accessGroupId);
            }
            catch (FenbetoCustomException error)
            {
                throw new FenbetoCustomException("NotSpecified", error.ToString());
            }
        }

        /// <summary>
        /// Removes the queues.
        /// </summary>
        /// <param name="accessGroupId">The access group id.</param>
        public void RemoveQueues(int accessGroupId)
        {
            try
            {
                _dataAccess.RemoveQueue(accessGroupId);
            }
            catch (FenbetoCustomException error)
            {
                throw new FenbetoCustomException("NotSpecified", error.ToString());
            }
        }

        /// <summary>
        /// Removes the doc types.
        /// </summary>
        /// <param name="accessGroupId">The access group id.</param>
        public void RemoveDocTypes(int accessGroupId)
        {
            try
            {
                _dataAccess.RemoveDocType(accessGroupId);
            }
            catch (FenbetoCustomException error)
            {
                throw new FenbetoCustomException("NotSpecified", error.ToString());
            }

        }

        /// <summary>
        /// Determines whether this instance can delete the specified id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>
        ///   <c>true</c> if this instance can delete the specified id; otherwise, <c>false</c>.
        /// </returns>
        public bool CanDelete(int id)
        {
            // A group counts as deletable only when the data access reports exactly zero
            // relations.
            return _dataAccess.GetRelationsCount(id) == 0;
        }

        /// <summary>
        /// Gets the users.
        /// </summary>
        /// <param name="accessGroupId">The access group id.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="active">The active.</param>
        /// <param name="startRow">The start row.</param>
        /// <param name="endRow">The end row.</param>
        /// <returns></returns>
        public DataTable GetUsers(int accessGroupId, string userName, bool? active, int? startRow, int? endRow)
        {
            // Pass-through query; the paging bounds and the optional active filter are handed to
            // the data access unchanged.
            return _dataAccess.GetUsers(accessGroupId, userName, active, startRow, endRow);
        }

        /// <summary>
        /// Gets the functions.
        /// </summary>
        /// <param name="accessGroupId">The access group id.</param>
        /// <returns></returns>
        public DataTable GetFunctions(int accessGroupId)
        {
            return _dataAccess.GetFunctions(accessGroupId);
        }

        /// <summary>
        /// Binds the entity of the specified DataTable.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        private AccessGroupEntity BindAccessGroupEntity(DataTable data)
        {
            // With no rows, the default-constructed entity is returned instead of null, so callers
            // such as Active and Delete always receive an object.
            AccessGroupEntity accessGroupEntity = new AccessGroupEntity();

            if (data.Rows.Count > 0)
            {
                // Only the first row is bound; any further rows are ignored.
                DataRow dataRow = data.Rows[0];
                // Every column is read as a string and converted with the helper extensions, so
                // the table must contain all eleven named columns.
                accessGroupEntity = new AccessGroupEntity(dataRow["ACCGRP_ID"].ToString().ToInt(),
                                                              dataRow["ACCGRP_NAME"].ToString(),
                                                              dataRow["ACCGRP_DESCRIPTION"].ToString(),
                                                              dataRow["USER_LOGIN"].ToString(),
                                                              dataRow["ACCGRP_DISABLED"].ToString().ToBoolean(false),
                                                              dataRow["COMP_ID"].ToString().ToInt(),
                                                              dataRow["COMP_ALIAS"].ToString(),
                                                              dataRow["ACCGRP_INSERTDATE"].ToString().ToDateTime(),
                                                              dataRow["ACCGRP_UPDATEDATE"].ToString().ToDateTime(),
                                                              dataRow["ACCGRP_INTEGRATION"].ToString().ToBoolean(false),
                                                              dataRow["ACCGRP_WEB"].ToString().ToBoolean(false));
            }

            return accessGroupEntity;
        }
        /// <summary>
        /// Bind the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        private AccessGroupCollection BindAccessGroups(DataTable data)
        {
            // Builds one entity per row using the same column mapping as BindAccessGroupEntity; an
            // empty table yields an empty collection.
            AccessGroupCollection accessGroupCollection = new AccessGroupCollection();

            if (data.Rows.Count > 0)
            {
                foreach (DataRow dataRow in data.Rows)
                {
                    accessGroupCollection.Add(new AccessGroupEntity(dataRow["ACCGRP_ID"].ToString().ToInt(),
                                                                    dataRow["ACCGRP_NAME"].ToString(),
                                                                    dataRow["ACCGRP_DESCRIPTION"].ToString(),
                                                                    dataRow["USER_LOGIN"].ToString(),
                                                                    dataRow["ACCGRP_DISABLED"].ToString().ToBoolean(false),
                                                                    dataRow["COMP_ID"].ToString().ToInt(),
                                                                    dataRow["COMP_ALIAS"].ToString(),
                                                                    dataRow["ACCGRP_INSERTDATE"].ToString().ToDateTime(),
                                                                    dataRow["ACCGRP_UPDATEDATE"].ToString().ToDateTime(),
                                                                    dataRow["ACCGRP_INTEGRATION"].ToString().ToBoolean(false),
                                                                    dataRow["ACCGRP_WEB"].ToString().ToBoolean(false)));
                }
            }

            return accessGroupCollection;
        }

        /// <summary>
        /// Gets the queues.
        /// </summary>
        /// <param name="groupId">The group id.</param>
        /// <returns></returns>
        public DataTable GetAccessGroupQueues(int groupId)
        {
            // These three list readers pass the group id straight to the data access and return
            // its table as is.
            return _dataAccess.GetAccessGroupQueues(groupId);
        }

        /// <summary>
        /// Gets the doc type list.
        /// </summary>
        /// <param name="groupId">The group id.</param>
        /// <returns></returns>
        public DataTable GetAccessGroupDocTypes(int groupId)
        {
            return _dataAccess.GetAccessGroupDocTypes(groupId);
        }

        /// <summary>
        /// Gets the permission list.
        /// </summary>
        /// <param name="groupId">The group id.</param>
        /// <returns></returns>
        public DataTable GetAccessGroupPermissionList(int groupId)
        {
            return _dataAccess.GetAccessGroupPermissionList(groupId);
        }

        #endregion
    }
}
