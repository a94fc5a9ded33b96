/*
 * Declares user substitute management. It lists substitutes with sorting, saves or deletes a
 * substitution with a period and observation, removes all substitutes for a user, and finds users
 * the current user can assume.
 */
using Fenbeto.Econtent.Ecm.Library.Helper;
using System;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces
{
    public interface IUserSubstituteBiz
    {
        void DeleteUserSubstitute(int id, int currentUserId, int admUser, int subUserId, CommonLogInformation logInfo);

        DataTable GetSubstitutes(int userId, int? userSubstituteId, string userSubstituteName, string orderBy, string sortDir);

        /// <summary>
        /// This shorter overload takes only a user id and sorting. IUserSubstituteDataAccess
        /// declares only the longer form.
        /// </summary>
        DataTable GetSubstitutes(int userId, string orderBy, string sortDir);

        DataTable GetUserWhoCanIAssume(string name, int currentUserId, int? userId);

        DataTable GetUserWhoCanIAssumePeriodToExpire(string name, int userId, int? originalUserId);

        void RemoveAllSubstitutes(int userId);

        int SaveSubstitutes(int? id, int userId, int admUserId, int recUserId, int subUserId, DateTime? periodInitial, DateTime? periodEnd, string observation, CommonLogInformation logInfo);

        bool VerifyExistWhoCanIAssume(int currentUserId);
    }
}
