/*
 * Declares associating and disassociating profiles and users in bulk through id arrays, passing
 * the admin id, login and log information. It also declares two paged Get overloads that return a
 * total count.
 */
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces
{
    public interface IUserProfileBiz
    {
        /// <summary>
        /// Delete takes a separate disassociationProfile array in addition to profileIds and
        /// userIds.
        /// </summary>
        void Delete(int[] profileIds, int[] userIds, int adminUserId, string adminLogin, int[] disassociationProfile, CommonLogInformation logInfo);

        TResult Get<TResult>(TResult result, int? profileId, int? userId, int? startRow, int? endRow, out int? count);

        TResult Get<TResult>(TResult result, int? profileId, string userName, bool? userActive, int? loggedUserId, int? permissionId, int? startRow, int? endRow, out int? count);

        void Save(int[] profileIds, int[] userIds, int adminUserId, string adminLogin, CommonLogInformation logInfo);
    }
}
