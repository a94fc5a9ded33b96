/*
 * Reads, saves and deletes user preference values kept under a key of user, process, profile, pick
 * list and search type, through spGetUserPreference, spSaveUserPreference and
 * spDeleteUserPreference under p_User. All three methods build the same key parameters from the
 * nullable ids and searchType, open the inherited ConnectionHelper's connection, run one procedure
 * and close it. Save adds the preference value to that key. Delete alone takes userId as nullable,
 * so it can be called without a user.
 */
namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess
{
    #region Using

    using System.Data;
    using Connection;
    using Connection.Collections;
    using Connection.Helpers;
    using Interfaces;

    #endregion

    public class UserPreferenceDataAccess : BaseDataAccess, IUserPreferenceDataAccess
    {
        #region Constructors

        public UserPreferenceDataAccess(IConnectionHelper connectionHelper)
            : base(connectionHelper)
        {
        }

        #endregion

        #region IUserPreferenceDataAccess Members

        /// <summary>
        /// Returns the table from spGetUserPreference as Execute produces it; null process, profile
        /// or pick list ids are sent as null, so the procedure receives exactly the key combination
        /// the caller gave.
        /// </summary>
        public DataTable Get(int userId, int? processId, int? profileId, int? pickListId, string searchType)
        {
            #region Declarations

            DataTable resultTable = null;
            ParameterCollection parameters;

            #endregion

            parameters = new ParameterCollection
            {
                {"userId", ParameterDirection.Input, userId, DbType.Int32, true},
                {"processId", ParameterDirection.Input, processId, DbType.Int32, true},
                {"profileId", ParameterDirection.Input, profileId, DbType.Int32, true},
                {"pickListId", ParameterDirection.Input, pickListId, DbType.Int32, true},
                {"userPrefSearchType", ParameterDirection.Input, searchType, DbType.String, false},
            };

            var fenbetoConnection = ConnectionHelper.FenbetoConnection;

            fenbetoConnection.Open();

            resultTable = fenbetoConnection.Execute(resultTable, "p_User",
                "spGetUserPreference", parameters);

            fenbetoConnection.Close();

            return resultTable;
        }

        /// <summary>
        /// Writes value under the same five key parameters that Get and Delete send, so a
        /// preference saved with processId 4 and null profile and pick list ids is addressed by
        /// passing those same arguments. The integer Execute returns is kept in result but not
        /// read.
        /// </summary>
        public void Save(int userId, int? processId, int? profileId, int? pickListId, string value, string searchType)
        {
            #region Declarations

            int result = 0;
            ParameterCollection parameters;

            #endregion

            parameters = new ParameterCollection
            {
                {"userId", ParameterDirection.Input, userId, DbType.Int32, false},
                {"processId", ParameterDirection.Input, processId, DbType.Int32, true},
                {"profileId", ParameterDirection.Input, profileId, DbType.Int32, true},
                {"pickListId", ParameterDirection.Input, pickListId, DbType.Int32, true},
                {"userPrefValue", ParameterDirection.Input, value, DbType.String, false},
                {"userPrefSearchType", ParameterDirection.Input, searchType, DbType.String, false},
            };

            var fenbetoConnection = ConnectionHelper.FenbetoConnection;

            fenbetoConnection.Open();

            result = fenbetoConnection.Execute(result, "p_User", "spSaveUserPreference",
                parameters);

            fenbetoConnection.Close();
        }

        /// <summary>
        /// userId is nullable here, unlike in Get and Save, so a call with a null userId sends null
        /// for that key; the integer result of the procedure is not read.
        /// </summary>
        public void Delete(int? userId, int? processId, int? profileId, int? pickListId, string searchType)
        {
            #region Declarations

            int result = 0;
            ParameterCollection parameters;

            #endregion

            parameters = new ParameterCollection
            {
                {"userId", ParameterDirection.Input, userId, DbType.Int32, true},
                {"processId", ParameterDirection.Input, processId, DbType.Int32, true},
                {"profileId", ParameterDirection.Input, profileId, DbType.Int32, true},
                {"pickListId", ParameterDirection.Input, pickListId, DbType.Int32, true},
                {"userPrefSearchType", ParameterDirection.Input, searchType, DbType.String, false},
            };

            var fenbetoConnection = ConnectionHelper.FenbetoConnection;

            fenbetoConnection.Open();

            result = fenbetoConnection.Execute(result, "p_User", "spDeleteUserPreference",
                parameters);

            fenbetoConnection.Close();
        }

        #endregion
    }
}
