/*
 * Reads and writes per-user access tokens and grouped permissions through stored procedures in the
 * p_AccessControl package. Each method builds a ParameterCollection and takes a connection from
 * the inherited ConnectionHelper. It opens that connection, runs exactly one procedure through
 * Execute, and closes it again. No connection or other state is kept between calls, so the methods
 * need no particular call order.
 */
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Helpers;
using System;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess
{
    public class AccessControlDataAccess : BaseDataAccess, IAccessControlDataAccess
    {
        public AccessControlDataAccess(IConnectionHelper connectionHelper) : base(connectionHelper) { }

        /// <summary>
        /// Returns one token string for a user, narrowed by the optional company, owner and
        /// application ids. A null id is still added as a parameter, so the procedure always
        /// receives all five inputs plus the cursor.
        /// </summary>
        public string GetToken(int userId, int? companyId, int? ownerId, int? appId, bool isIntegration)
        {
            string response = null;

            var parameters = new ParameterCollection();
            parameters.Add("userId", ParameterDirection.Input, userId, DbType.Int32);
            parameters.Add("companyId", ParameterDirection.Input, companyId, DbType.Int32, true);
            parameters.Add("ownerId", ParameterDirection.Input, ownerId, DbType.Int32, true);
            parameters.Add("appId", ParameterDirection.Input, appId, DbType.Int32, true);
            parameters.Add("isIntegration", ParameterDirection.Input, isIntegration, DbType.Boolean, true);
            // The cursor slot is declared as an output starting from DBNull, after the five
            // inputs.
            parameters.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            response = connection.Execute<string>(response, "p_AccessControl", "spGetUserToken", parameters);
            connection.Close();

            return response;
        }

        /// <summary>
        /// Overload that returns all of the user's tokens as a DataTable from spGetUserAllTokens;
        /// it sends no company, owner or application id.
        /// </summary>
        public DataTable GetToken(int userId, bool isIntegration)
        {
            DataTable response = null;

            var parameters = new ParameterCollection();
            parameters.Add("userId", ParameterDirection.Input, userId, DbType.Int32);
            parameters.Add("isIntegration", ParameterDirection.Input, isIntegration, DbType.Int32);
            parameters.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            response = connection.Execute<DataTable>(response, "p_AccessControl", "spGetUserAllTokens", parameters);
            connection.Close();

            return response;
        }

        /// <summary>
        /// Returns the user's grouped permissions as a DataTable; the user id is the only input
        /// besides the output cursor.
        /// </summary>
        public DataTable GetGroupedPermissions(int userId)
        {
            DataTable response = null;

            var parameters = new ParameterCollection();
            parameters.Add("userId", ParameterDirection.Input, userId, DbType.Int32);
            parameters.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            response = connection.Execute<DataTable>(response, "p_AccessControl", "spGetGroupedPermissions", parameters);
            connection.Close();

            return response;
        }

        /// <summary>
        /// Asks spRecalculateToken to rebuild the user's token; nothing is returned, so a caller
        /// reads the new token afterwards with GetToken.
        /// </summary>
        public void RecalculateToken(int userId)
        {
            int response = 0;

            var parameters = new ParameterCollection();
            parameters.Add("userId", ParameterDirection.Input, userId, DbType.Int32);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            response = connection.Execute<int>(response, "p_AccessControl", "spRecalculateToken", parameters);
            connection.Close();
        }

        /// <summary>
        /// Stores a token for the user and the optional company, owner and application scope. These
        /// ids go in as compId and ownrId, which differ from the names GetToken sends for the same
        /// values.
        /// </summary>
        public void SaveToken(int userId, int? compId, int? ownrId, int? appId, string token, bool isIntegration)
        {
            int response = 0;

            var parameters = new ParameterCollection();
            parameters.Add("userId", ParameterDirection.Input, userId, DbType.Int32);
            parameters.Add("compId", ParameterDirection.Input, compId, DbType.Int32, true);
            parameters.Add("ownrId", ParameterDirection.Input, ownrId, DbType.Int32, true);
            parameters.Add("appId", ParameterDirection.Input, appId, DbType.Int32, true);
            parameters.Add("token", ParameterDirection.Input, token, DbType.String);
            parameters.Add("isIntegration", ParameterDirection.Input, isIntegration, DbType.Boolean);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            response = connection.Execute<int>(response, "p_AccessControl", "spSaveToken", parameters);
            connection.Close();
        }

        /// <summary>
        /// Deletes through spDelToken keyed only by the user id; no scope ids are sent.
        /// </summary>
        public void DeleteToken(int userId)
        {
            int response = 0;

            var parameters = new ParameterCollection();
            parameters.Add("userId", ParameterDirection.Input, userId, DbType.Int32);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            response = connection.Execute<int>(response, "p_AccessControl", "spDelToken", parameters);
            connection.Close();
        }
    }
}
