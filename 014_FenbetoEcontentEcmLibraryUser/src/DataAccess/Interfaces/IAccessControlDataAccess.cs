/*
 * Declares storage of per-user access tokens, keyed by user and optionally by company, owner and
 * application ids, with an integration flag. It also declares reading, deleting and recalculating
 * tokens and reading grouped permissions.
 */
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces
{
    public interface IAccessControlDataAccess
    {
        void DeleteToken(int userId);
        DataTable GetGroupedPermissions(int userId);
        DataTable GetToken(int userId, bool isIntegration);
        string GetToken(int userId, int? companyId, int? ownerId, int? appId, bool isIntegration);
        void RecalculateToken(int userId);
        void SaveToken(int userId, int? compId, int? ownrId, int? appId, string token, bool isIntegration);
    }
}
