/*
 * Manages access groups through the p_AccessGroup stored procedures: paged lookup, create and
 * update, delete, activation, user membership, and the group's permission, queue and document-type
 * lists. Save, Delete and Active also write an audit entry through the injected
 * IAccessGroupLogDataAccess, passing the same connection object, so the change and its log entry
 * run on one connection. Connection ownership differs by method. Some methods use the caller's
 * connection and never open or close it. Some accept null and then open and close their own. The
 * rest always open and close their own. Save, Delete, Active, SavePermission, SaveQueue and
 * SaveDocType need a caller connection.
 */
using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Helpers;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using Fenbeto.Econtent.Ecm.Library.User.Enumerators;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess
{
    public class AccessGroupDataAccess : BaseDataAccess, IAccessGroupDataAccess
    {
        /// <summary>
        /// Audit writer set by the constructor; Save, Delete and Active call it with the connection
        /// they were given.
        /// </summary>
        private readonly IAccessGroupLogDataAccess _accessGroupLogDataAccess;

        public AccessGroupDataAccess(IConnectionHelper connectionHelper,
            IAccessGroupLogDataAccess accessGroupLogDataAccess) : base(connectionHelper) 
        {
            _accessGroupLogDataAccess = accessGroupLogDataAccess;
        }

        /// <summary>
        /// Returns one page of access groups, sorted by orderBy and sortDir, and reports the total
        /// through count. Filter conditions are first translated into parameters for
        /// AccessGroupEntity, and then the user, permission, paging and sort arguments are
        /// appended.
        /// </summary>
        public DataTable Get(int? userId, int? loggedUserId, string permissionName, Filter filter, out int? count, string orderBy, string sortDir, IFenbetoConnection connection)
        {
            count = 0;
            DataTable response = null;

            // A null connection means this method owns the connection: it opens one here and
            // closes it after reading. A connection passed in by the caller is neither opened nor
            // closed here.
            var isNewConnection = connection == null;

            var parameters = FiltersHelper.Translate(typeof(AccessGroupEntity), filter);
            parameters.Add("userId", ParameterDirection.Input, userId, DbType.Int32, true);
            parameters.Add("loggedUserId", ParameterDirection.Input, loggedUserId, DbType.Int32, true);
            parameters.Add("permissionName", ParameterDirection.Input, permissionName, DbType.String, true);
            // filter?.StartRow and filter?.EndRow yield null when filter is null, so the paging
            // arguments are sent as null.
            parameters.Add("startRow", ParameterDirection.Input, filter?.StartRow, DbType.Int32, true);
            parameters.Add("endRow", ParameterDirection.Input, filter?.EndRow, DbType.Int32, true);
            parameters.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object);
            parameters.Add("orderBy", ParameterDirection.Input, orderBy, DbType.String, true);
            parameters.Add("sortDir", ParameterDirection.Input, sortDir, DbType.String, true);

            if (isNewConnection)
            {
                connection = ConnectionHelper.FenbetoConnection;
                connection.Open();
            }                     

            response = connection.Execute<DataTable>(response, "p_AccessGroup", "spGetAccessGroup", parameters);
            // The total is read only from the TOTALRECORDS column of the first row; a null or
            // empty table gives 0. Example: a returned page of 20 rows whose first row holds
            // TOTALRECORDS 57 sets count to 57.
            count = response != null && response.Rows.Count > 0 ? Convert.ToInt32(response.Rows[0]["TOTALRECORDS"]) : 0;

            if (isNewConnection)
                connection.Close();

            return response;
        }

        /// <summary>
        /// Creates a group when id is null or not positive and otherwise updates it. It then writes
        /// a matching log entry and returns a one-entry map from the group id to the value the log
        /// writer returned. It runs on the caller's connection and opens none itself.
        /// </summary>
        public Dictionary<int, long> Save(int? id, string name, string description, string userLogin, bool disabled, 
            int? compId, bool isIntegration, bool isWeb, int userId, CommonLogInformation logInfo, IFenbetoConnection connection)
        {
            int response = 0;

            // Example: id 15 gives AlterGroup; id null, 0 or -3 gives CreaterGroup.
            var accessGroupLogType = id != null && id.Value > 0 ? AccessGroupLogTypes.AlterGroup : AccessGroupLogTypes.CreaterGroup;

            var parameters = new ParameterCollection();
            // id is sent as InputOutput, and its output value is read back after Execute.
            parameters.Add("id", ParameterDirection.InputOutput, id, DbType.Int32, true);
            parameters.Add("name", ParameterDirection.Input, name, DbType.String);
            parameters.Add("description", ParameterDirection.Input, description, DbType.String);
            parameters.Add("userLogin", ParameterDirection.Input, userLogin, DbType.String);
            parameters.Add("disabled", ParameterDirection.Input, disabled, DbType.Boolean);
            parameters.Add("compId", ParameterDirection.Input, compId, DbType.Int32);
            parameters.Add("isIntegration", ParameterDirection.Input, isIntegration, DbType.Boolean);
            parameters.Add("isWeb", ParameterDirection.Input, isWeb, DbType.Boolean);

            connection.Execute<int>(response, "p_AccessGroup", "spSaveAccessGroup", parameters);

            // The returned id is taken only when output parameters exist and the id value's text
            // is not empty; otherwise response stays 0.
            if (connection.OutputParameters.Count > 0 && !String.IsNullOrEmpty(connection.OutputParameters["id"].Value.ToString()))
                response = connection.OutputParameters["id"].Value.ToString().ToInt();

            // On a create the log uses the id read back (say 42, or 0 if none came back); on an
            // update it uses the caller's id. id.Value cannot be null here, because AlterGroup is
            // chosen only for a non-null positive id.
            var logId = accessGroupLogType == AccessGroupLogTypes.CreaterGroup ? response : id.Value;

            var logResponse = _accessGroupLogDataAccess.Save(logId, name, description, disabled, compId, 
                isIntegration, isWeb, userId, logInfo, accessGroupLogType, connection);

            return new Dictionary<int, long>
            {
                { logId, logResponse }
            };
        }

        /// <summary>
        /// Sets the updateToken flag for a group and user pair. A null connection makes the method
        /// open and close its own; a caller's connection is left as given.
        /// </summary>
        public void UpdateUserUpdateToken(int? accessGroupId, int? userId, bool updateToken, IFenbetoConnection connection)
        {
            int response = 0;

            var isNewConnection = connection == null;

            var parameters = new ParameterCollection();
            parameters.Add("accgrpId", ParameterDirection.Input, accessGroupId, DbType.Int32);
            parameters.Add("userId", ParameterDirection.Input, userId, DbType.Int32);
            parameters.Add("updateToken", ParameterDirection.Input, updateToken, DbType.Boolean);
           
            if (isNewConnection)
            {
                connection = ConnectionHelper.FenbetoConnection;
                connection.Open();
            }

            connection.Execute<int>(response, "p_AccessGroup", "spUpdUserUpdateToken", parameters);

            if (isNewConnection)
                connection.Close();
        }

        /// <summary>
        /// Returns the group's relation count. The procedure result comes back as object and
        /// Convert.ToInt32 turns it into an int; a null result becomes 0.
        /// </summary>
        public int GetRelationsCount(int id)
        {            
            var parameters = new ParameterCollection();
            parameters.Add("accessGroupId", ParameterDirection.Input, id, DbType.Int32, true);

            var connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            int response = 0;

            response = Convert.ToInt32(connection.Execute<object>(response, "p_AccessGroup", "spGetAccessGroupRelationCount", parameters));
            connection.Close();
             
            return response;
        }

        /// <summary>
        /// Deletes by group.Id on the caller's connection, then logs a DeleteGroup entry built from
        /// the entity passed in. Because of this order, the log is written only after
        /// spDelAccessGroup returns without an exception.
        /// </summary>
        public void Delete(int userId, AccessGroupEntity group, CommonLogInformation logInfo, IFenbetoConnection connection)
        {
            var parameters = new ParameterCollection();
            parameters.Add("id", ParameterDirection.Input, group.Id, DbType.Int32);

            int response = 0;

            connection.Execute<int>(response, "p_AccessGroup", "spDelAccessGroup", parameters);
            _accessGroupLogDataAccess.Save(group, userId, logInfo, AccessGroupLogTypes.DeleteGroup, connection);
        }

        /// <summary>
        /// Sends both id lists as comma-joined strings, so {3, 7} becomes "3,7". An empty array
        /// joins to an empty string, which is sent as null. A null array makes Select throw
        /// ArgumentNullException before any connection is opened.
        /// </summary>
        public void RemoveUser(int[] accessGroupIds, int[] userIds)
        {
            int response = 0;

            var accessGroupIdArray = string.Join(",", accessGroupIds.Select(x => x.ToString()).ToArray());
            var userIdsArray = string.Join(",", userIds.Select(x => x.ToString()).ToArray());

            var parameters = new ParameterCollection();
            parameters.Add("accessGroupIds", ParameterDirection.Input, string.IsNullOrEmpty(accessGroupIdArray) ? null : accessGroupIdArray, DbType.String, true);
            parameters.Add("userIds", ParameterDirection.Input, string.IsNullOrEmpty(userIdsArray) ? null : userIdsArray, DbType.String, true);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            connection.Execute<int>(response, "p_AccessGroup", "spDeleteAccessGroupUser", parameters);
            connection.Close();
        }

        /// <summary>
        /// Uses the same comma-joined format as RemoveUser, but empty lists are sent as empty
        /// strings rather than null. A null connection makes the method open and close its own.
        /// </summary>
        public void AddUser(int[] accessGroupIds, int[] userIds, IFenbetoConnection connection)
        {
            var isNewConnection = connection == null;

            int response = 0;

            var accessGroupIdArray = string.Join(",", accessGroupIds.Select(x => x.ToString()).ToArray());
            var userIdsArray = string.Join(",", userIds.Select(x => x.ToString()).ToArray());

            var parameters = new ParameterCollection();
            parameters.Add("accessGroupIds", ParameterDirection.Input, accessGroupIdArray, DbType.String);
            parameters.Add("userIds", ParameterDirection.Input, userIdsArray, DbType.String);

            if (isNewConnection)
            {
                connection = ConnectionHelper.FenbetoConnection;
                connection.Open();
            }
            connection.Execute<int>(response, "p_AccessGroup", "spSaveAccessGroupUser", parameters);
            
            if (isNewConnection)
                connection.Close();
        }

        /// <summary>
        /// Returns the group's users, optionally filtered by name and active flag and limited by
        /// startRow and endRow. No total count is extracted here, unlike Get.
        /// </summary>
        public DataTable GetUsers(int accessGroupId, string userName, bool? active, int? startRow, int? endRow)
        {
            DataTable response = null;

            var parameters = new ParameterCollection();
            parameters.Add("accessGroupId", ParameterDirection.Input, accessGroupId, DbType.Int32, true);
            parameters.Add("userName", ParameterDirection.Input, userName, DbType.String, true);
            parameters.Add("active", ParameterDirection.Input, active, DbType.Boolean, true);
            parameters.Add("startRow", ParameterDirection.Input, startRow, DbType.Int32, true);
            parameters.Add("endRow", ParameterDirection.Input, endRow, DbType.Int32, true);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            response = connection.Execute<DataTable>(response, "p_AccessGroup", "spGetAccessGroupUser", parameters);
            connection.Close();

            return response;
        }

        /// <summary>
        /// RemovePermission, RemoveQueue and RemoveDocType each clear one of the group's lists on a
        /// connection they open and close themselves. That connection is separate from the one
        /// passed to the matching Save methods.
        /// </summary>
        public void RemovePermission(int accessGroupId)
        {
            int response = 0;

            var parameters = new ParameterCollection();
            parameters.Add("accessGroupId", ParameterDirection.Input, accessGroupId, DbType.Int32);
            
            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            connection.Execute<int>(response, "p_AccessGroup", "spDeleteAccessGroupPermission", parameters);
            connection.Close();
        }

        public void RemoveQueue(int accessGroupId)
        {
            int response = 0;

            var parameters = new ParameterCollection();
            parameters.Add("accessGroupId", ParameterDirection.Input, accessGroupId, DbType.Int32);
            
            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            connection.Execute<int>(response, "p_AccessGroup", "spDeleteAccessGroupQueue", parameters);
            connection.Close();
        }

        public void RemoveDocType(int accessGroupId)
        {
            int response = 0;

            var parameters = new ParameterCollection();
            parameters.Add("accessGroupId", ParameterDirection.Input, accessGroupId, DbType.Int32);
            
            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            connection.Execute<int>(response, "p_AccessGroup", "spDeleteAccessGroupDocTypes", parameters);
            connection.Close();
        }

        /// <summary>
        /// Enables or disables a group, and the procedure receives the inverse of active as its
        /// disabled flag: active true sends false. The log type follows active, ActiveGroup or
        /// InactivateGroup, and is written on the same caller connection after the update.
        /// </summary>
        public void Active(bool active, int userId, AccessGroupEntity group, CommonLogInformation logInfo, IFenbetoConnection connection)
        {
            int response = 0;

            var parameters = new ParameterCollection();
            parameters.Add("accessGroupId", ParameterDirection.Input, group.Id, DbType.Int32);
            parameters.Add("@accessGroupDisabled", ParameterDirection.Input, !active, DbType.Boolean);
           
            connection.Execute<int>(response, "p_AccessGroup", "spActiveAccessGroup", parameters);

            _accessGroupLogDataAccess.Save(group, userId, logInfo, active ? AccessGroupLogTypes.ActiveGroup : AccessGroupLogTypes.InactivateGroup, connection);
        }

        /// <summary>
        /// Stores the group's permissions, passed as a single string, on the caller's connection;
        /// it does not open, close or log.
        /// </summary>
        public void SavePermission(int accessGroupId, string permissions, IFenbetoConnection connection)
        {
            int response = 0;

            var parameters = new ParameterCollection();
            parameters.Add("accessGroupId", ParameterDirection.Input, accessGroupId, DbType.Int32);
            parameters.Add("permissions", ParameterDirection.Input, permissions, DbType.String);
                        
            connection.Execute<int>(response, "p_AccessGroup", "spSaveAccessGroupPermission", parameters);
        }

        /// <summary>
        /// Same pattern as SavePermission, for the group's queue list.
        /// </summary>
        public void SaveQueue(int accessGroupId, string queues, IFenbetoConnection connection)
        {
            int response = 0;

            var parameters = new ParameterCollection();
            parameters.Add("accessGroupId", ParameterDirection.Input, accessGroupId, DbType.Int32);
            parameters.Add("queues", ParameterDirection.Input, queues, DbType.String);
            
            connection.Execute<int>(response, "p_AccessGroup", "spSaveAccessGroupQueue", parameters);
        }

        /// <summary>
        /// Same pattern as SavePermission, for the group's document types.
        /// </summary>
        public void SaveDocType(int accessGroupId, string docTypes, IFenbetoConnection connection)
        {
            int response = 0;

            var parameters = new ParameterCollection();
            parameters.Add("accessGroupId", ParameterDirection.Input, accessGroupId, DbType.Int32);
            parameters.Add("docTypes", ParameterDirection.Input, docTypes, DbType.String);
            
            connection.Execute<int>(response, "p_AccessGroup", "spSaveAccessGroupDocType", parameters);
        }

        /// <summary>
        /// Returns the group's functions as a DataTable, on a connection opened and closed here.
        /// </summary>
        public DataTable GetFunctions(int accessGroupId)
        {
            DataTable response = null;

            var parameters = new ParameterCollection();
            parameters.Add("accessGroupId", ParameterDirection.Input, accessGroupId, DbType.Int32, true);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            response = connection.Execute<DataTable>(response, "p_AccessGroup", "spGetAccessGroupFunction", parameters);
            connection.Close();

            return response;
        }

        /// <summary>
        /// GetAccessGroupQueues, GetAccessGroupDocTypes and GetAccessGroupPermissionList send the
        /// id as groupId rather than accessGroupId; otherwise they follow the same open, execute
        /// and close pattern.
        /// </summary>
        public DataTable GetAccessGroupQueues(int groupId)
        {
            DataTable response = null;

            var parameters = new ParameterCollection();
            parameters.Add("groupId", ParameterDirection.Input, groupId, DbType.Int32, true);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            response = connection.Execute<DataTable>(response, "p_AccessGroup", "spGetAccessGroupQueueList", parameters);
            connection.Close();

            return response;
        }

        public DataTable GetAccessGroupDocTypes(int groupId)
        {
            DataTable response = null;

            var parameters = new ParameterCollection();
            parameters.Add("groupId", ParameterDirection.Input, groupId, DbType.Int32, true);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            response = connection.Execute<DataTable>(response, "p_AccessGroup", "spGetAccessGroupDocTypeList", parameters);
            connection.Close();

            return response;
        }

        public DataTable GetAccessGroupPermissionList(int groupId)
        {
            DataTable response = null;

            var parameters = new ParameterCollection();
            parameters.Add("groupId", ParameterDirection.Input, groupId, DbType.Int32, true);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            response = connection.Execute<DataTable>(response, "p_AccessGroup", "spGetAccessGroupPermissionList", parameters);
            connection.Close();

            return response;
        }
    }
}
