using System.Data;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Entities;


namespace Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces
{
    /// <summary>
    /// Contract for access groups and what hangs off them: member users, permissions, queues and
    /// document types. Save receives permissions, queues and document types as string arrays and
    /// returns an int. AddUser receives the full group list together with separate removed and
    /// added group lists, the admin's id and logon, and a CommonLogInformation. Delete and Active
    /// also take the acting user and log information, while the Remove methods take only the group
    /// id.
    /// </summary>
    public interface IAccessGroupBiz
    {
        /// <summary>
        /// Active or deactive the AccessGroup.
        /// </summary>
        void Active(int groupdId, bool active, int userId, CommonLogInformation logInfo);

        /// <summary>
        /// Add the users to the specified access groups.
        /// </summary>
        void AddUser(int[] accessGroupIds, int[] userIds, int[] removedGroupIds, int[] addedGroupIds, int adminUserId, string adminUserLogon, CommonLogInformation logInfo);

        /// <summary>
        /// Checks if can delete the AccessGroup.
        /// </summary>
        bool CanDelete(int id);

        /// <summary>
        /// Delete the AccessGroup.
        /// </summary>
        void Delete(int groupdId, int userId, CommonLogInformation logInfo);

        /// <summary>
        /// Get the AccessGroup by specified criteria.
        /// </summary>
        TResult Get<TResult>(TResult result, int? userId, int? loggedUserId, string permissionName, Filter filter, out int? count, string orderBy, string sortDir);

        /// <summary>
        /// Get a access group document types.
        /// </summary>
        DataTable GetAccessGroupDocTypes(int groupId);

        /// <summary>
        /// Get a access group permission types.
        /// </summary>
        DataTable GetAccessGroupPermissionList(int groupId);

        /// <summary>
        /// Get a access group queues.
        /// </summary>
        DataTable GetAccessGroupQueues(int groupId);

        /// <summary>
        /// Get the function used by specified user.
        /// </summary>
        DataTable GetFunctions(int accessGroupId);

        /// <summary>
        /// Get the Users by Access Group
        /// </summary>
        DataTable GetUsers(int accessGroupId, string userName, bool? active, int? startRow, int? endRow);

        /// <summary>
        /// Remove the permission of specified group.
        /// </summary>
        void RemoveDocTypes(int accessGroupId);

        /// <summary>
        /// Remove the permission of specified group.
        /// </summary>
        void RemovePermissions(int accessGroupId);

        /// <summary>
        /// Remove the queues of specified group.
        /// </summary>
        void RemoveQueues(int accessGroupId);

        /// <summary>
        /// Remove the users from the specified access group.
        /// </summary>
        void RemoveUser(int[] accessGroupIds, int[] userIds);

        /// <summary>
        /// Save the access group information.
        /// </summary>
        int Save(int? id, string name, string description, string userLogin, bool disabled, int? compId, string[] permissions, string[] queues, string[] docTypes, int accessGroupType, int userId, CommonLogInformation logInfo);
    }
}
