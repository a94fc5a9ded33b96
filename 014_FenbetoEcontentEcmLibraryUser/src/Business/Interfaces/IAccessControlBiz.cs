using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces
{
    /// <summary>
    /// Contract for per-user permission tokens. HasPermission takes a token string, so it must
    /// accept the same format that the string overload of GetToken returns.
    /// </summary>
    public interface IAccessControlBiz
    {
        /// <summary>
        /// Gets the token from the database if exists or calculates it if needed.
        /// </summary>
        DataTable GetToken(int userId, bool isIntegration);

        /// <summary>
        /// Gets the token from the database if exists or calculates it if needed.
        /// </summary>
        string GetToken(int userId, int? companyId, int? ownerId, int? appId, bool updateToken, bool isIntegration);

        /// <summary>
        /// Verify if the user has the specific permission.
        /// </summary>
        bool HasPermission(string token, string permission);

        /// <summary>
        /// Recalculates the token for the specified user.
        /// </summary>
        void RecalculateToken(int userId);

        /// <summary>
        /// Update the user UPDATE_TOKEN field.
        /// </summary>
        void UpdateUserToken(int userId, bool updateToken);
    }
}
