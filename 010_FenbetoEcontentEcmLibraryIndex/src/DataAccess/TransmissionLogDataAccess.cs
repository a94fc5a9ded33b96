/*
 * Stores and queries transmission log entries identified by a protocol Guid. Each method opens a
 * connection from ConnectionHelper, runs one stored procedure under the "p_Index" name and closes
 * the connection again. Get filters by optional criteria and a row range, and reports a total
 * count read from the result itself. Save, Delete and ChangeStatus act on an entry by its
 * protocol, and GetPendingActions returns the pending-actions table for a workstation.
 */
using System;
using System.Data;
using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Helpers;
using Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces;

namespace Fenbeto.Econtent.Ecm.Library.Index.DataAccess
{
    public class TransmissionLogDataAccess : BaseDataAccess, ITransmissionLogDataAccess
    {
        public TransmissionLogDataAccess(IConnectionHelper connectionHelper) : base(connectionHelper)
        {
        }

        #region Get
        /// <summary>
        /// Every filter is added with allowNulls set, so an omitted criterion reaches the procedure
        /// as null. currentUserId is declared as Int64 although the argument is an int.
        /// </summary>
        public DataTable Get(Guid? protocol, long? indexId, string identifier, int? applicationId, string workstation, DateTime? startClosingDate, DateTime? endClosingDate, int? transStatusId,
            DateTime? startDate, DateTime? endDate, int currentUserId, Helper.Filter filter, out int count)
        {
            DataTable result = null;

            ParameterCollection parameters = new ParameterCollection();

            parameters.Add("protocol", ParameterDirection.Input, protocol, DbType.Guid, true);
            parameters.Add("indexId", ParameterDirection.Input, indexId, DbType.Int64, true);
            parameters.Add("identifier", ParameterDirection.Input, identifier, DbType.String, true);
            parameters.Add("applicationId", ParameterDirection.Input, applicationId, DbType.Int32, true);
            parameters.Add("workstation", ParameterDirection.Input, workstation, DbType.String, true);
            parameters.Add("startClosingDate", ParameterDirection.Input, startClosingDate, DbType.DateTime, true);
            parameters.Add("endClosingDate", ParameterDirection.Input, endClosingDate, DbType.DateTime, true);
            parameters.Add("transStatusId", ParameterDirection.Input, transStatusId, DbType.Int32, true);
            parameters.Add("startDate", ParameterDirection.Input, startDate, DbType.DateTime, true);
            parameters.Add("endDate", ParameterDirection.Input, endDate, DbType.DateTime, true);
            parameters.Add("currentUserId", ParameterDirection.Input, currentUserId, DbType.Int64, true);
            // A null filter sends null for both row bounds.
            parameters.Add("startRow", ParameterDirection.Input, filter?.StartRow, DbType.Int32, true);
            parameters.Add("endRow", ParameterDirection.Input, filter?.EndRow, DbType.Int32, true);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;

            connection.Open();
            result = connection.Execute<DataTable>(null, "p_Index", "spGetTransmissionLog", parameters);

            // count is the TOTALRECORDS value of the first row only; a null table or an empty
            // table gives 0. Example: if the first returned row carries TOTALRECORDS 57, count
            // becomes 57 however many rows the table holds.
            count = result != null && result.Rows.Count > 0 ? Convert.ToInt32(result.Rows[0]["TOTALRECORDS"]) : 0;

            connection.Close();

            return result;
        }
        #endregion

        #region Save
        /// <summary>
        /// Only indexId, error and endPath are marked nullable; every other field is sent as given.
        /// </summary>
        public void Save(Guid protocol, long? indexId, string identifier, int applicationId, string workstation, DateTime closingDate, long fileSize, int attempts, string server, string userLogin,
            int transmissionStatusId, string error, string endPath)
        {
            DataTable result = null;

            ParameterCollection parameters = new ParameterCollection();

            parameters.Add("protocol", ParameterDirection.Input, protocol, DbType.Guid);
            parameters.Add("indexId", ParameterDirection.Input, indexId, DbType.Int64, true);
            parameters.Add("identifier", ParameterDirection.Input, identifier, DbType.String);
            parameters.Add("applicationId", ParameterDirection.Input, applicationId, DbType.Int32);
            parameters.Add("workstation", ParameterDirection.Input, workstation, DbType.String);
            parameters.Add("closingDate", ParameterDirection.Input, closingDate, DbType.DateTime);
            parameters.Add("fileSize", ParameterDirection.Input, fileSize, DbType.Int64);
            parameters.Add("attempts", ParameterDirection.Input, attempts, DbType.Int32);
            parameters.Add("server", ParameterDirection.Input, server, DbType.String);
            parameters.Add("userLogin", ParameterDirection.Input, userLogin, DbType.String);
            parameters.Add("transStatusId", ParameterDirection.Input, transmissionStatusId, DbType.Int32);
            parameters.Add("error", ParameterDirection.Input, error, DbType.String, allowNulls: true);
            parameters.Add("endPath", ParameterDirection.Input, endPath, DbType.String, allowNulls: true);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            // Any table returned by the save procedure is discarded.
            connection.Execute<DataTable>(result, "p_Index", "spSaveTransmissionLog", parameters);
            connection.Close();
        }
        #endregion

        #region Delete
        /// <summary>
        /// Calls the delete procedure with the protocol as the only parameter; any returned table
        /// is discarded.
        /// </summary>
        public void Delete(Guid protocol)
        {
            DataTable result = null;

            ParameterCollection parameters = new ParameterCollection();

            parameters.Add("protocol", ParameterDirection.Input, protocol, DbType.Guid);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            connection.Execute<DataTable>(result, "p_Index", "spDeleteTransmissionLog", parameters);
            connection.Close();
        }
        #endregion

        #region ChangeStatus
        /// <summary>
        /// Sends only the protocol and the new status id; the entry's other fields are not passed.
        /// </summary>
        public void ChangeStatus(Guid protocol, int transStatusId)
        {
            DataTable result = null;

            ParameterCollection parameters = new ParameterCollection();

            parameters.Add("protocol", ParameterDirection.Input, protocol, DbType.Guid);
            parameters.Add("transStatusId", ParameterDirection.Input, transStatusId, DbType.Int32);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            connection.Execute<DataTable>(result, "p_Index", "spChangeTransmissionLogStatus", parameters);
            connection.Close();
        }
        #endregion

        #region GetPendingActions
        public DataTable GetPendingActions(string workstation, int userId)
        {
            DataTable result = null;

            ParameterCollection parameters = new ParameterCollection();

            // The workstation is added with allowNulls, so a null value reaches the procedure as
            // null.
            parameters.Add("workstation", ParameterDirection.Input, workstation, DbType.String, true);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            result = connection.Execute<DataTable>(null, "p_Index", "spGetPendingTransmissionActions", parameters);
            connection.Close();

            return result;
        }
        #endregion
    }
}
