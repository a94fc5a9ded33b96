/*
 * Declares data access for access groups: saving, activating and deleting groups, associating
 * users, and storing the document types, permissions and queues tied to a group. Get and most
 * writes take an IFenbetoConnection from the caller. The Remove methods and the other reads do
 * not.
 */
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using System.Collections.Generic;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces
{
    public interface IAccessGroupDataAccess
    {
        void Active(bool active, int userId, AccessGroupEntity group, CommonLogInformation logInfo, IFenbetoConnection connection);

        void AddUser(int[] accessGroupIds, int[] userIds, IFenbetoConnection connection);

        void Delete(int userId, AccessGroupEntity group, CommonLogInformation logInfo, IFenbetoConnection connection);

        DataTable Get(int? userId, int? loggedUserId, string permissionName, Filter filter, out int? count, string orderBy, string sortDir, IFenbetoConnection connection);

        DataTable GetAccessGroupDocTypes(int groupId);

        DataTable GetAccessGroupPermissionList(int groupId);

        DataTable GetAccessGroupQueues(int groupId);

        DataTable GetFunctions(int accessGroupId);

        int GetRelationsCount(int id);

        DataTable GetUsers(int accessGroupId, string userName, bool? active, int? startRow, int? endRow);

        void RemoveDocType(int accessGroupId);

        void RemovePermission(int accessGroupId);

        void RemoveQueue(int accessGroupId);

        /// <summary>
        /// RemoveUser takes arrays of group and user ids but, unlike AddUser, no connection.
        /// </summary>
        void RemoveUser(int[] accessGroupIds, int[] userIds);

        /// <summary>
        /// Save returns a Dictionary&lt;int, long&gt; rather than a single id, so callers read
        /// their results from its entries.
        /// </summary>
        Dictionary<int, long> Save(int? id, string name, string description, string userLogin, bool disabled, int? compId, bool isIntegration, bool isWeb, int userId, CommonLogInformation logInfo, IFenbetoConnection connection);

        /// <summary>
        /// Doc types, permissions and queues are each passed as one string, not as arrays.
        /// </summary>
        void SaveDocType(int accessGroupId, string docTypes, IFenbetoConnection connection);

        void SavePermission(int accessGroupId, string permissions, IFenbetoConnection connection);

        void SaveQueue(int accessGroupId, string queues, IFenbetoConnection connection);

        void UpdateUserUpdateToken(int? accessGroupId, int? userId, bool updateToken, IFenbetoConnection connection);
    }
}
