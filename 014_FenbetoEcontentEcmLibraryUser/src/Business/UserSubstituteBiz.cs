/*
 * Provides user substitution: listing a user's substitutes, listing the users the current user can
 * assume in two variants, checking whether any exist, and saving, deleting or removing
 * substitution records. Every method passes its arguments unchanged to the substitute data access
 * and returns its result directly. Each method catches any Exception, not only
 * FenbetoCustomException, and rethrows it as a FenbetoCustomException with code NotSpecified whose
 * message is the full original exception text, stack trace included.
 */
using System;
using System.Data;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces;
using Fenbeto.CustomException;

namespace Fenbeto.Econtent.Ecm.Library.User.Business
{
    public class UserSubstituteBiz: IUserSubstituteBiz
    {
        private readonly IUserSubstituteDataAccess _userSubstituteDataAccess;

        public UserSubstituteBiz(IUserSubstituteDataAccess userSubstituteDataAccess)
        {
            _userSubstituteDataAccess = userSubstituteDataAccess;
        }

        public DataTable GetSubstitutes(int userId, string orderBy, string sortDir)
        {
            try
            {
                // Unfiltered form: passes null for both the substitute id and name filters to the
                // same data access call used by the overload below.
                return _userSubstituteDataAccess.GetSubstitutes(userId, null, null, orderBy, sortDir);
            }
            catch (System.Exception ex)
            {
                // Because any Exception is wrapped, callers of this class only ever receive
                // FenbetoCustomException from these calls.
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
        }

        ///<summary>
        /// Gets a list of the user can replace.
        /// </summary>
        public DataTable GetSubstitutes(int userId, int? userSubstituteId, string userSubstituteName, string orderBy, string sortDir)
        {
            try
            {
                return _userSubstituteDataAccess.GetSubstitutes(userId, userSubstituteId, userSubstituteName, orderBy, sortDir);
            }
            catch (System.Exception ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
        }

        ///<summary>
        /// Gets a list of the users that the current user can assume.
        /// </summary>
        public DataTable GetUserWhoCanIAssume(string name, int currentUserId, int? userId)
        {
            try
            {
                // name filters the list and userId is passed on as given alongside the current
                // user.
                return _userSubstituteDataAccess.GetUserWhoCanIAssume(name, currentUserId, userId);
            }
            catch (System.Exception ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
        }

        ///<summary>
        /// Gets a list of the users that the current user can assume.
        /// </summary>
        public DataTable GetUserWhoCanIAssumePeriodToExpire(string name, int userId, int? originalUserId)
        {
            try
            {
                // Same pattern as the method above, with name, userId and originalUserId passed on
                // unchanged.
                return _userSubstituteDataAccess.GetUserWhoCanIAssumePeriodToExpire(name, userId, originalUserId);
            }
            catch (System.Exception ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
        }

        ///<summary>
        /// Gets a info if the user exist a substitutes.
        /// </summary>
        public bool VerifyExistWhoCanIAssume(int currentUserId)
        {
            try
            {
                // The boolean comes straight from the data access without further checks.
                return _userSubstituteDataAccess.VerifyExistWhoCanIAssume(currentUserId);
            }
            catch (System.Exception ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
        }

        ///<summary>
        /// Save the user substitute.
        /// </summary>
        public int SaveSubstitutes(int? id, int userId, int admUserId, int recUserId, int subUserId, DateTime? periodInitial, DateTime? periodEnd, string observation, CommonLogInformation logInfo)
        {
            try
            {
                // The nullable id goes to the data access as given, and the integer it returns is
                // handed back unchanged.
                return _userSubstituteDataAccess.SaveSubstitutes(id, userId, admUserId, recUserId, subUserId, periodInitial, periodEnd, observation, logInfo);
            }
            catch (System.Exception ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }           
        }

        ///<summary>
        /// Delete one user assume.
        /// </summary>
        public void DeleteUserSubstitute(int id, int currentUserId, int admUser, int subUserId, CommonLogInformation logInfo)
        {
            try
            {
                // One call carries the record id together with the current, admin and substitute
                // user ids and the log details.
                _userSubstituteDataAccess.DeleteUserSubstitute(id, currentUserId, admUser, subUserId, logInfo);
            }
            catch (System.Exception ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
        }

        /// <summary>
        /// Remove all the Substitutes for this user.
        /// </summary>
        public void RemoveAllSubstitutes(int userId)
        {
            try
            {
                // Delegates removal for userId to a single data access call; no count of removed
                // records is returned.
                _userSubstituteDataAccess.RemoveAllSubstitutes(userId);
            }
            catch (System.Exception ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
        }
    }
}
