/*
 * Manages user substitutes, meaning which user may act for another, through procedures under
 * p_UserSubstitute, with the inherited ConnectionHelper supplying the connection. The read methods
 * each open a connection, run one query and close it. VerifyExistWhoCanIAssume reduces a count
 * query to a yes or no answer. SaveSubstitutes and DeleteUserSubstitute also write an audit entry
 * through the injected substitute log writer. That writer runs on the connection these methods
 * already opened, so the log call must come before Close. RemoveAllSubstitutes writes no log.
 */
namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess
{
    #region Using

    using System;
    using System.Data;
    using Connection;
    using Connection.Collections;
    using Connection.Helpers;
    using Entities;
    using Enumerators;
    using Helper;
    using Interfaces;

    #endregion

    public class UserSubstituteDataAccess : BaseDataAccess, IUserSubstituteDataAccess
    {
        #region Declarations

        /// <summary>
        /// Writes the audit entry for each substitute save or delete on the connection this class
        /// has already opened.
        /// </summary>
        private readonly IUserSubstituteLogDataAccess _userSubstituteLogDataAccess;

        #endregion

        #region Constructors

        public UserSubstituteDataAccess(IConnectionHelper connectionHelper,
            IUserSubstituteLogDataAccess userSubstituteLogDataAccess)
            : base(connectionHelper)
        {
            _userSubstituteLogDataAccess = userSubstituteLogDataAccess;
        }

        #endregion

        #region IUserSubstituteDataAccess Members

        /// <summary>
        /// userId is required; the substitute id and name and the orderBy and sortDir strings are
        /// nullable and are passed straight to the procedure without any check here.
        /// </summary>
        public DataTable GetSubstitutes(int userId, int? userSubstituteId, string userSubstituteName, string orderBy,
            string sortDir)
        {
            #region Declarations

            var parameters = new ParameterCollection
            {
                {"userId", ParameterDirection.Input, userId, DbType.Int32, false},
                {"userSubstituteId", ParameterDirection.Input, userSubstituteId, DbType.Int32, true},
                {"userSubstituteName", ParameterDirection.Input, userSubstituteName, DbType.String, true},
                {"orderBy", ParameterDirection.Input, orderBy, DbType.String, true},
                {"sortDir", ParameterDirection.Input, sortDir, DbType.String, true}
            };

            DataTable resultTable = null;

            #endregion

            var fenbetoConnection = ConnectionHelper.FenbetoConnection;

            fenbetoConnection.Open();

            resultTable = fenbetoConnection.Execute(resultTable,
                "p_UserSubstitute", "spGetUserSubstitute", parameters);

            fenbetoConnection.Close();

            return resultTable;
        }

        /// <summary>
        /// currentUserId is sent in the subUserId slot and the optional userId in the userId slot,
        /// with name as an optional filter.
        /// </summary>
        public DataTable GetUserWhoCanIAssume(string name, int currentUserId, int? userId)
        {
            #region Declarations

            var parameters = new ParameterCollection
            {
                {"subUserId", ParameterDirection.Input, currentUserId, DbType.Int32, false},
                {"userId", ParameterDirection.Input, userId, DbType.Int32, true},
                {"userName", ParameterDirection.Input, name, DbType.String, true},
            };

            DataTable resultTable = null;

            #endregion

            var fenbetoConnection = ConnectionHelper.FenbetoConnection;

            fenbetoConnection.Open();

            resultTable = fenbetoConnection.Execute(resultTable,
                "p_UserSubstitute", "spGetUserWhoCanIAssume", parameters);

            fenbetoConnection.Close();

            return resultTable;
        }

        /// <summary>
        /// Uses the same parameter layout as GetUserWhoCanIAssume: userId goes in the subUserId
        /// slot and originalUserId in the userId slot.
        /// </summary>
        public DataTable GetUserWhoCanIAssumePeriodToExpire(string name, int userId, int? originalUserId)
        {
            #region Declarations

            var parameters = new ParameterCollection
            {
                {"subUserId", ParameterDirection.Input, userId, DbType.Int32, false},
                {"userId", ParameterDirection.Input, originalUserId, DbType.Int32, true},
                {"userName", ParameterDirection.Input, name, DbType.String, true},
            };

            DataTable resultTable = null;

            #endregion

            var fenbetoConnection = ConnectionHelper.FenbetoConnection;

            fenbetoConnection.Open();

            resultTable = fenbetoConnection.Execute(resultTable,
                "p_UserSubstitute",
                "spGetUserWhoCanIAssumePeriodToExpire", parameters);

            fenbetoConnection.Close();

            return resultTable;
        }

        public bool VerifyExistWhoCanIAssume(int currentUserId)
        {
            #region Declarations

            var parameters = new ParameterCollection
            {
                {"subUserId", ParameterDirection.Input, currentUserId, DbType.Int32, false}
            };

            DataTable resultTable = null;

            #endregion

            var fenbetoConnection = ConnectionHelper.FenbetoConnection;

            fenbetoConnection.Open();

            resultTable = fenbetoConnection.Execute(resultTable,
                "p_UserSubstitute",
                "spGetCountWhoCanIAssume", parameters);

            fenbetoConnection.Close();

            bool result = false;
            // The first cell of the first row is read as a count, so 3 gives true and 0 gives
            // false, and a null or empty table also gives false. Reading after Close works because
            // a DataTable holds its rows in memory.
            if (resultTable != null && resultTable.Rows.Count > 0)
            {
                result = resultTable.Rows[0][0].ToString().ToInt() > 0;
            }

            return result;
        }

        /// <summary>
        /// id is sent as an input-output parameter; a null id selects the AddUserSubstitute log
        /// type and any value selects UpdserSubstitute. userId and subUserId go to the procedure,
        /// while admUserId and recUserId go only to the log entry.
        /// </summary>
        public int SaveSubstitutes(int? id, int userId, int admUserId, int recUserId, int subUserId,
            DateTime? periodInitial, DateTime? periodEnd, string observation, CommonLogInformation logInfo)
        {
            #region Declarations

            var parameters = new ParameterCollection
            {
                {"id", ParameterDirection.InputOutput, id, DbType.Int32, true},
                {"userId", ParameterDirection.Input, userId, DbType.Int32, false},
                {"subUserId", ParameterDirection.Input, subUserId, DbType.Int32, false},
                {"periodInitial", ParameterDirection.Input, periodInitial, DbType.DateTime, true},
                {"periodEnd", ParameterDirection.Input, periodEnd, DbType.DateTime, true},
                {"observation", ParameterDirection.Input, observation, DbType.String, true}
            };
            int result = 0;

            #endregion

            var fenbetoConnection = ConnectionHelper.FenbetoConnection;

            fenbetoConnection.Open();

            // The value Execute returns is discarded; the resulting id is read from the output
            // parameters below instead.
            fenbetoConnection.Execute(result, "p_UserSubstitute",
                "spSaveUserSubstitute", parameters);

            #region Observation

            // SecurityElement.Escape escapes observation before it is placed between the literal
            // quotes, so "a<b" is logged as <xmllog><observation>"a&lt;b"</observation></xmllog>.
            // A null observation escapes to null, and Replace then removes the placeholder,
            // leaving empty quotes.
            string newObservation = "<xmllog><observation>\"{0}\"</observation></xmllog>";
            newObservation = newObservation.Replace("{0}", System.Security.SecurityElement.Escape(observation));

            #endregion

            #region Log

            // result keeps its 0 unless the connection exposes output parameters and the id value
            // has non-empty text, in which case it holds that id parsed with ToInt; a DBNull id
            // converts to an empty string and so leaves result at 0.
            if (fenbetoConnection.OutputParameters.Count > 0 &&
                !string.IsNullOrEmpty(fenbetoConnection.OutputParameters["id"].Value.ToString())
            )
            {
                result = fenbetoConnection.OutputParameters["id"].Value.ToString().ToInt();
            }

            // Runs on the still-open fenbetoConnection; the log writer never opens or closes a
            // connection, so this must happen before the Close below.
            _userSubstituteLogDataAccess.Save(admUserId,
                id != null ? UserSubstituteLogTypes.UpdserSubstitute : UserSubstituteLogTypes.AddUserSubstitute,
                recUserId, subUserId, periodInitial, periodEnd, newObservation, logInfo, fenbetoConnection);

            #endregion

            fenbetoConnection.Close();

            return result;
        }

        /// <summary>
        /// currentUserId is sent to the procedure and also recorded as the log entry's user, with
        /// admUserId as the admin and subUserId as the substitute.
        /// </summary>
        public void DeleteUserSubstitute(int id, int currentUserId, int admUserId, int subUserId,
            CommonLogInformation logInfo)
        {
            #region Declarations

            var parameters = new ParameterCollection
            {
                {"id", ParameterDirection.Input, id, DbType.Int32, false},
                {"currentUserId", ParameterDirection.Input, currentUserId, DbType.Int32, false}
            };
            int result = 0;

            #endregion

            var fenbetoConnection = ConnectionHelper.FenbetoConnection;

            fenbetoConnection.Open();

            result = fenbetoConnection.Execute(result, "p_UserSubstitute",
                "spDeletetUserSubstitute", parameters);

            #region Log

            // The delete entry carries no period or XML, so those three arguments are null; like
            // SaveSubstitutes, it reuses the open connection before Close.
            _userSubstituteLogDataAccess.Save(admUserId, UserSubstituteLogTypes.DltUserSubstitute, currentUserId,
                subUserId, null, null, null, logInfo, fenbetoConnection);

            #endregion

            fenbetoConnection.Close();
        }

        /// <summary>
        /// Runs spRemoveAllSubstitutes for userId and, unlike SaveSubstitutes and
        /// DeleteUserSubstitute, writes no log entry.
        /// </summary>
        public void RemoveAllSubstitutes(int userId)
        {
            #region Declarations

            var parameters = new ParameterCollection
            {
                {"userId", ParameterDirection.Input, userId, DbType.Int32, false}
            };
            int result = 0;

            #endregion

            var fenbetoConnection = ConnectionHelper.FenbetoConnection;

            fenbetoConnection.Open();

            result = fenbetoConnection.Execute(result, "p_UserSubstitute",
                "spRemoveAllSubstitutes", parameters);

            fenbetoConnection.Close();
        }

        #endregion
    }
}
