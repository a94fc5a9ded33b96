/*
 * Declares profile data access: saving and deleting, toggling disabled with the acting login, and
 * paged lookups by name, company or permission that report a total count.
 */
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces
{
    public interface IProfileDataAccess
    {
        void Delete(int id);

        void Disabled(int id, bool disabled, string userLogin);

        DataTable Get(int? id, string name, string companyAlias, bool? disabled, int? companyId, int? currentUserId, int? startRow, int? endRow, out int? count);

        DataTable GetbyPermission(string name, string companyAlias, int currentUserId, string permissionName, int? companyId, int? startRow, int? endRow, out int? count, string orderBy, string sortDir);

        /// <summary>
        /// GetByProcess has no paging or count, unlike the other queries here.
        /// </summary>
        DataTable GetByProcess(int processId, int currentUserId, string permissionName, int? companyId);

        int Save(int? id, string name, string description, int? companyId, string userLogin);
    }
}
