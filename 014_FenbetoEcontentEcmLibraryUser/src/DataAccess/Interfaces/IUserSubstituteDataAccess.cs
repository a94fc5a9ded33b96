/*
 * Declares substitute storage. It lists a user's substitutes with an optional id, name and
 * sorting, saves a substitution with an optional period and observation, and deletes one with
 * admin and log details. It also removes all substitutes for a user and finds users the current
 * user can assume.
 */
using Fenbeto.Econtent.Ecm.Library.Helper;
using System;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces
{
    public interface IUserSubstituteDataAccess
    {
        void DeleteUserSubstitute(int id, int currentUserId, int admUserId, int subUserId, CommonLogInformation logInfo);

        DataTable GetSubstitutes(int userId, int? userSubstituteId, string userSubstituteName, string orderBy, string sortDir);

        DataTable GetUserWhoCanIAssume(string name, int currentUserId, int? userId);

        DataTable GetUserWhoCanIAssumePeriodToExpire(string name, int userId, int? originalUserId);

        void RemoveAllSubstitutes(int userId);

        int SaveSubstitutes(int? id, int userId, int admUserId, int recUserId, int subUserId, DateTime? periodInitial, DateTime? periodEnd, string observation, CommonLogInformation logInfo);

        bool VerifyExistWhoCanIAssume(int currentUserId);
    }
}
