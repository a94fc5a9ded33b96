/*
 * Queries and changes the links between users and profiles through stored procedures under p_User.
 * The two Get overloads page through results with startRow and endRow and report the total from
 * the TOTALRECORDS column. One overload is keyed by profile and user id; the other searches by
 * user name, active state, logged user and permission. Save and Delete take arrays of profile and
 * user ids and join each into a comma-separated string. They run on a caller's open connection or,
 * when given null, on one they open and close themselves.
 */
namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess
{
    #region Using

    using System;
    using System.Data;
    using System.Linq;
    using Connection;
    using Connection.Collections;
    using Connection.Helpers;
    using Interfaces;

    #endregion

    public class UserProfileDataAccess : BaseDataAccess, IUserProfileDataAccess
    {
        #region Constructors

        public UserProfileDataAccess(IConnectionHelper connectionHelper)
            : base(connectionHelper)
        {
        }

        #endregion

        #region IUserProfileDataAccess Members

        /// <summary>
        /// Returns one page of user-profile rows for the given profile and user; all four arguments
        /// are nullable and are sent as given.
        /// </summary>
        public DataTable Get(int? profileId, int? userId, int? startRow, int? endRow, out int? count)
        {
            #region Declarations

            DataTable resultTable = null;
            ParameterCollection parameters;
            count = 0;

            #endregion

            parameters = new ParameterCollection
            {
                {"profileId", ParameterDirection.Input, profileId, DbType.Int32, true},
                {"userId", ParameterDirection.Input, userId, DbType.Int32, true},
                {"startRow", ParameterDirection.Input, startRow, DbType.Int32, true},
                {"endRow", ParameterDirection.Input, endRow, DbType.Int32, true},
            };

            var fenbetoConnection = ConnectionHelper.FenbetoConnection;

            fenbetoConnection.Open();

            resultTable = fenbetoConnection.Execute(resultTable, "p_User",
                "spGetUserProfile", parameters);

            // Only the first row's TOTALRECORDS is read, so a first row holding 45 gives count 45
            // whatever the size of the page; a null or empty table gives 0.
            count = resultTable != null && resultTable.Rows.Count > 0
                ? Convert.ToInt32(resultTable.Rows[0]["TOTALRECORDS"])
                : 0;

            fenbetoConnection.Close();

            return resultTable;
        }

        /// <summary>
        /// Runs spGetUserProfileGroup rather than spGetUserProfile and applies the same
        /// TOTALRECORDS rule; a null userActive is sent as a null Boolean.
        /// </summary>
        public DataTable Get(int? profileId, string userName, bool? userActive, int? loggedUserId, int? permissionId,
            int? startRow, int? endRow, out int? count)
        {
            #region Declarations

            DataTable resultTable = null;
            ParameterCollection parameters;
            count = 0;

            #endregion

            parameters = new ParameterCollection
            {
                {"profileId", ParameterDirection.Input, profileId, DbType.Int32, true},
                {"userName", ParameterDirection.Input, userName, DbType.String, true},
                {"userActive", ParameterDirection.Input, userActive, DbType.Boolean, true},
                {"loggedUserId", ParameterDirection.Input, loggedUserId, DbType.Int32, true},
                {"permissionId", ParameterDirection.Input, permissionId, DbType.Int32, true},
                {"startRow", ParameterDirection.Input, startRow, DbType.Int32, true},
                {"endRow", ParameterDirection.Input, endRow, DbType.Int32, true},
            };

            var fenbetoConnection = ConnectionHelper.FenbetoConnection;

            fenbetoConnection.Open();

            resultTable = fenbetoConnection.Execute(resultTable, "p_User",
                "spGetUserProfileGroup", parameters);

            count = resultTable != null && resultTable.Rows.Count > 0
                ? Convert.ToInt32(resultTable.Rows[0]["TOTALRECORDS"])
                : 0;

            fenbetoConnection.Close();

            return resultTable;
        }

        public void Save(int[] profileIds, int[] userIds, IFenbetoConnection connection)
        {
            // A null connection means this call opens and closes its own; a passed connection is
            // expected to be open and is left open, so several Save and Delete calls can share one
            // connection.
            bool isNewConnection = connection == null;
            int result = 0;

            // profileIds {3, 7} becomes "3,7"; an empty array becomes an empty string, which Save
            // sends as is, and a null array makes Select throw ArgumentNullException before any
            // connection is opened.
            string ids = string.Join(",", profileIds.Select(x => x.ToString()).ToArray());
            string usrIds = string.Join(",", userIds.Select(x => x.ToString()).ToArray());

            ParameterCollection parameters = new ParameterCollection
            {
                {"profileIds", ParameterDirection.Input, ids, DbType.String, false},
                {"userIds", ParameterDirection.Input, usrIds, DbType.String, false},
            };

            if (isNewConnection)
            {
                connection = ConnectionHelper.FenbetoConnection;
                connection.Open();
            }

            // The value Execute returns is discarded and result stays 0.
            connection.Execute(result, "p_User", "spSaveUserProfile", parameters);

            if (isNewConnection)
            {
                connection.Close();
            }
        }

        public void Delete(int[] profileIds, int[] userIds, IFenbetoConnection connection)
        {  
            // Same ownership rule as Save: the connection is opened and closed here only when none
            // is passed in.
            bool isNewConnection = connection == null;
            int result = 0;

            string ids = string.Join(",", profileIds.Select(x => x.ToString()).ToArray());
            string usrIds = string.Join(",", userIds.Select(x => x.ToString()).ToArray());

            // Unlike Save, an empty id list is sent as null rather than as an empty string, so a
            // call with an empty profileIds array passes null for profileIds.
            ParameterCollection parameters = new ParameterCollection
            {
                {"profileIds", ParameterDirection.Input, string.IsNullOrEmpty(ids) ? null : ids, DbType.String, false},
                {"userIds", ParameterDirection.Input, string.IsNullOrEmpty(usrIds) ? null : usrIds, DbType.String, false},
            };

            if (isNewConnection)
            {
                connection = ConnectionHelper.FenbetoConnection;
                connection.Open();
            }

            connection.Execute(result,
                "p_User", "spDeleteUserProfile", parameters);

            if (isNewConnection)
            {
                connection.Close();
            }
        }

        #endregion
    }
}
