/*
 * Declares profile-user associations: bulk save and delete by id arrays on a caller-supplied
 * connection. It also declares two paged reads with a total count, one filtered by user name,
 * active state and permission.
 */
using Fenbeto.Connection;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces
{
    public interface IUserProfileDataAccess
    {
        void Delete(int[] profileIds, int[] userIds, IFenbetoConnection connection);

        DataTable Get(int? profileId, int? userId, int? startRow, int? endRow, out int? count);

        DataTable Get(int? profileId, string userName, bool? userActive, int? loggedUserId, int? permissionId, int? startRow, int? endRow, out int? count);

        void Save(int[] profileIds, int[] userIds, IFenbetoConnection connection);
    }
}
