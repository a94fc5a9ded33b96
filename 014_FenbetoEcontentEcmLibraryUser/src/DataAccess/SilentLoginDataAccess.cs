/*
 * Wraps the silent-login stored procedures in the p_User schema. Each method takes the same path:
 * it builds a ParameterCollection of input parameters, gets the FenbetoConnection from the
 * inherited ConnectionHelper, opens it, executes one procedure and closes it. The Guid lookup
 * returns a string, and the paged search returns a DataTable with a total count. Insert, Delete,
 * Update and UpdateLimitAccess return nothing. No connection is kept between calls, so the methods
 * can be called in any order.
 */
using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Helpers;
using Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces;
using System;
using System.Data;
using Filter = Fenbeto.Econtent.Ecm.Library.Helper.Filter;

namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess
{
    public class SilentLoginDataAccess : BaseDataAccess, ISilentLoginDataAccess
    {
        /// <summary>
        /// The helper is passed to the base class, and each method reads its connection from there.
        /// </summary>
        public SilentLoginDataAccess(IConnectionHelper connectionHelper) : base(connectionHelper)
        {
        }

        /// <summary>
        /// Returns whatever string spGetSilentLogin yields for the protocol; the string.Empty
        /// assigned to response is passed to Execute as its first argument.
        /// </summary>
        public string Get(Guid protocol, bool? validateAccessLimit)
        {
            var response = string.Empty;
            var parameters = new ParameterCollection();
            parameters.Add("protocol", ParameterDirection.Input, protocol, DbType.Guid, false);

            // When validateAccessLimit is null, the parameter is left out of the collection
            // entirely rather than sent as a null value.
            if (validateAccessLimit != null)
            {
                parameters.Add("validateAccess", ParameterDirection.Input, validateAccessLimit.Value, DbType.Boolean, true);
            }

            var connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            response = connection.Execute<string>(response, "p_User", "spGetSilentLogin", parameters);
            connection.Close();

            return response;
        }

        /// <summary>
        /// Every filter is always sent, including nulls. Each _A/_B pair carries the first and last
        /// bound of one date range, and the last Add argument is true for all of them.
        /// </summary>
        public DataTable Get(string protocol, DateTime? expiresFirst, DateTime? expiresLast, DateTime? insertDateFirst, DateTime? insertDateLast, DateTime? updateDateFirst, DateTime? updateDateLast, DateTime? lastAccessFirst, DateTime? lastAccessLast, string module, out int? count, string identification, string user, bool? active, int? limitAccess, Filter filter, string orderBy, string sortDir)
        {
            count = 0;
            DataTable response = null;
            var parameters = new ParameterCollection();
            parameters.Add("protocol", ParameterDirection.Input, protocol, DbType.String, true);
            parameters.Add("expires_A", ParameterDirection.Input, expiresFirst, DbType.DateTime, true);
            parameters.Add("expires_B", ParameterDirection.Input, expiresLast, DbType.DateTime, true);
            parameters.Add("insertDate_A", ParameterDirection.Input, insertDateFirst, DbType.DateTime, true);
            parameters.Add("insertDate_B", ParameterDirection.Input, insertDateLast, DbType.DateTime, true);
            parameters.Add("updateDate_A", ParameterDirection.Input, updateDateFirst, DbType.DateTime, true);
            parameters.Add("updateDate_B", ParameterDirection.Input, updateDateLast, DbType.DateTime, true);
            parameters.Add("lastAccess_A", ParameterDirection.Input, lastAccessFirst, DbType.DateTime, true);
            parameters.Add("lastAccess_B", ParameterDirection.Input, lastAccessLast, DbType.DateTime, true);
            parameters.Add("module", ParameterDirection.Input, module, DbType.String, true);
            parameters.Add("identification", ParameterDirection.Input, identification, DbType.String, true);
            parameters.Add("user", ParameterDirection.Input, user, DbType.String, true);
            parameters.Add("active", ParameterDirection.Input, active, DbType.Boolean, true);
            parameters.Add("limiteAccess", ParameterDirection.Input, limitAccess, DbType.Int32, true);
            // With a null filter, the ?. operator sends null for both startRow and endRow instead
            // of throwing.
            parameters.Add("startRow", ParameterDirection.Input, filter?.StartRow, DbType.Int32, true);
            parameters.Add("endRow", ParameterDirection.Input, filter?.EndRow, DbType.Int32, true);
            parameters.Add("orderBy", ParameterDirection.Input, orderBy, DbType.String, true);
            parameters.Add("sortDir", ParameterDirection.Input, sortDir, DbType.String, true);

            var connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            response = connection.Execute<DataTable>(response, "p_User", "spGetSilentLoginPaged", parameters);
            // Count comes from the TOTALRECORDS column of the first row only, not from Rows.Count.
            // For example, a page of 10 rows whose first row holds 57 gives a count of 57. A null
            // or empty table gives 0. The count is read before Close, while the table returned by
            // Execute is still in hand.
            count = response != null && response.Rows.Count > 0 ? Convert.ToInt32(response.Rows[0]["TOTALRECORDS"]) : 0;
            connection.Close();

            return response;
        }

        /// <summary>
        /// The short limitAcces is sent as DbType.Int16. Protocol, xml, user and limitAccess are
        /// added with false as the last argument, while expires, module and identification are
        /// added with true.
        /// </summary>
        public void Insert(Guid protocol, string xml, DateTime? expires, string module, string identification, string user, short limitAcces)
        {
            var response = 0;
            var parameters = new ParameterCollection();
            parameters.Add("protocol", ParameterDirection.Input, protocol, DbType.Guid, false);
            parameters.Add("xml", ParameterDirection.Input, xml, DbType.String, false);
            parameters.Add("expires", ParameterDirection.Input, expires, DbType.DateTime, true);
            parameters.Add("module", ParameterDirection.Input, module, DbType.String, true);
            parameters.Add("identification", ParameterDirection.Input, identification, DbType.String, true);
            parameters.Add("user", ParameterDirection.Input, user, DbType.String, false);
            parameters.Add("limitAccess", ParameterDirection.Input, limitAcces, DbType.Int16, false);

            var connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            // The Int32 result of Execute is discarded, so the caller gets no row count or status
            // from the insert.
            connection.Execute<Int32>(response, "p_User", "spInsSilentLogin", parameters);
            connection.Close();
        }

        /// <summary>
        /// Sends only the protocol Guid to spDelSilentLogin and ignores the result.
        /// </summary>
        public void Delete(Guid protocol)
        {
            var response = 0;
            var parameters = new ParameterCollection();
            parameters.Add("protocol", ParameterDirection.Input, protocol, DbType.Guid, false);

            var connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            connection.Execute<Int32>(response, "p_User", "spDelSilentLogin", parameters);
            connection.Close();
        }

        /// <summary>
        /// Only protocol is added with false; active, user and error are added with true, so they
        /// may go to spUpdSilentLogin as null.
        /// </summary>
        public void Update(Guid protocol, bool? active, string user, string error)
        {
            var response = 0;
            var parameters = new ParameterCollection();
            parameters.Add("protocol", ParameterDirection.Input, protocol, DbType.Guid, false);
            parameters.Add("active", ParameterDirection.Input, active, DbType.Boolean, true);
            parameters.Add("user", ParameterDirection.Input, user, DbType.String, true);
            parameters.Add("error", ParameterDirection.Input, error, DbType.String, true);

            var connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            connection.Execute<Int32>(response, "p_User", "spUpdSilentLogin", parameters);
            connection.Close();
        }

        /// <summary>
        /// Only the protocol is sent, so any change to the access limit is worked out inside
        /// spUpdSilentLoginLimitAccess and not in this method.
        /// </summary>
        public void UpdateLimitAccess(Guid protocol)
        {
            var response = 0;
            var parameters = new ParameterCollection();
            parameters.Add("protocol", ParameterDirection.Input, protocol, DbType.Guid, false);

            var connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            connection.Execute<Int32>(response, "p_User", "spUpdSilentLoginLimitAccess", parameters);
            connection.Close();
        }
    }
}
