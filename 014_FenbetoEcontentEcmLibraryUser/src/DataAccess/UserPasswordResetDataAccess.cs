/*
 * Stores and looks up password reset records through spInsertUserPasswordReset and
 * spGetUserPasswordReset under p_Index. Each method opens the inherited ConnectionHelper's
 * connection, runs one procedure and closes it, so the insert and the lookup share no connection
 * state.
 */
namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess
{
    #region Using

    using System.Data;
    using Connection;
    using Connection.Collections;
    using Connection.Helpers;
    using Entities;
    using Interfaces;

    #endregion

    public class UserPasswordResetDataAccess : BaseDataAccess, IUserPasswordResetDataAccess
    {
        #region Constructors

        public UserPasswordResetDataAccess(IConnectionHelper connectionHelper) : base(connectionHelper)
        {
        }

        #endregion

        #region IUserPasswordResetDataAccess Members

        /// <summary>
        /// Sends the entity's Token, Key, UserId and InsertDate as given; passwordResetEntity must
        /// not be null because each property is read directly. The integer Execute returns is
        /// stored in result but never read.
        /// </summary>
        public void Insert(UserPasswordResetEntity passwordResetEntity)
        {
            #region Declarations

            int result = 0;
            ParameterCollection parameters;

            #endregion

            parameters = new ParameterCollection
            {
                {"token", ParameterDirection.Input, passwordResetEntity.Token, DbType.String, false},
                {"key", ParameterDirection.Input, passwordResetEntity.Key, DbType.Guid, false},
                {"userId", ParameterDirection.Input, passwordResetEntity.UserId, DbType.Int32, false},
                {"insertDate", ParameterDirection.Input, passwordResetEntity.InsertDate, DbType.DateTime, false},
            };

            var fenbetoConnection = ConnectionHelper.FenbetoConnection;

            fenbetoConnection.Open();

            result = fenbetoConnection.Execute(result,
                "p_Index", "spInsertUserPasswordReset", parameters);

            fenbetoConnection.Close();
        }

        /// <summary>
        /// Looks up reset records by token alone and returns the table as Execute produces it;
        /// handling a table with no matching rows is left to the caller.
        /// </summary>
        public DataTable Get(string token)
        {
            #region Declarations

            DataTable resultTable = null;
            ParameterCollection parameters;

            #endregion

            parameters = new ParameterCollection
            {
                {"token", ParameterDirection.Input, token, DbType.String, false},
            };

            var fenbetoConnection = ConnectionHelper.FenbetoConnection;

            fenbetoConnection.Open();

            resultTable = fenbetoConnection.Execute(resultTable, "p_Index",
                "spGetUserPasswordReset", parameters);

            fenbetoConnection.Close();

            return resultTable;
        }

        #endregion
    }
}
