/*
 * Wraps the server stored procedures: a filtered and paged lookup, a lookup by name, an
 * insert-or-update that returns the key, and a delete. Each method builds a ParameterCollection
 * and takes the FenbetoConnection from the base ConnectionHelper. It then opens that connection,
 * runs one procedure under the p_Server name, and closes it before reading any result.
 */
using System;
using System.Data;
using Fenbeto.CustomException;
using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Helpers;

using Fenbeto.Econtent.Ecm.Library.Process.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.Process.DataAccess
{
    public class ServerDataAccess : BaseDataAccess, IServerDataAccess
    {
        #region Constructor

        public ServerDataAccess(IConnectionHelper connectionHelper)
            : base(connectionHelper)
        {
        }

        #endregion

        #region Methods

        #region Public Methods

        /// <summary>
        /// All filters are optional: a null filter sends null startRow and endRow, and detailed is
        /// true only for ResultType.DETAIL. The total is not an output parameter here but the
        /// TOTALRECORDS column of the first returned row. A null or empty table therefore gives a
        /// count of 0.
        /// </summary>
        public DataTable Get(int? id, string name, Filter filter, out int? count, string orderBy, string sortDir, ResultType type)
        {

            DataTable table = null;
            count = 0;

            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("id", ParameterDirection.Input, id, DbType.Int32, true);
            parameters.Add("name", ParameterDirection.Input, name, DbType.String, true);
            parameters.Add("startRow", ParameterDirection.Input, filter == null ? null : filter.StartRow, DbType.Int32, true);
            parameters.Add("endRow", ParameterDirection.Input, filter == null ? null : filter.EndRow, DbType.Int32, true);
            parameters.Add("detailed", ParameterDirection.Input, type == ResultType.DETAIL, DbType.Boolean, true);
            parameters.Add("orderBy", ParameterDirection.Input, orderBy, DbType.String, true);
            parameters.Add("sortDir", ParameterDirection.Input, sortDir, DbType.String, true);
            // cCursor is declared as an output with no value and DbType.Object; the rows reach the
            // caller as the table returned by Execute.
            parameters.Add("cCursor", ParameterDirection.Output, null, DbType.Object, true);

            var cnn = ConnectionHelper.FenbetoConnection;

            cnn.Open();
            table = cnn.Execute(table, "p_Server", "spGetServer", parameters);
            cnn.Close();

            count = (table != null && table.Rows.Count > 0) ? Convert.ToInt32(table.Rows[0]["TOTALRECORDS"]) : 0;

            return table;
        }

        /// <summary>
        /// Runs spGetServerByName with only the name and returns the table as produced, possibly
        /// empty.
        /// </summary>
        public DataTable Get(string name)
        {
            DataTable table = null;

            ParameterCollection parameters = new ParameterCollection();          
            parameters.Add("name", ParameterDirection.Input, name, DbType.String, true);

            var cnn = ConnectionHelper.FenbetoConnection;

            cnn.Open();
            table = cnn.Execute(table, "p_Server", "spGetServerByName", parameters);
            cnn.Close();

            return table;            
        }


        /// <summary>
        /// Inserts or updates a server, with id sent as InputOutput so a null id can come back
        /// filled by the procedure. A non-empty id output replaces the local id; otherwise the
        /// passed id is kept. If both are missing, id.Value throws InvalidOperationException.
        /// </summary>
        public int Save(int? id, string name, string description, string logPath, string tempPath, bool completeLog, string userLogin)
        {

            DataTable table = null;

            ParameterCollection parameters = new ParameterCollection();            
            parameters.Add("id", ParameterDirection.InputOutput, id, DbType.Int32, false);
            parameters.Add("name", ParameterDirection.Input, name, DbType.String, false);
            parameters.Add("description", ParameterDirection.Input, description, DbType.String, false);
            parameters.Add("logPath", ParameterDirection.Input, logPath, DbType.String, false);
            parameters.Add("tempPath", ParameterDirection.Input, tempPath, DbType.String, false);
            parameters.Add("completeLog", ParameterDirection.Input, completeLog, DbType.Boolean, false);
            parameters.Add("userLogin", ParameterDirection.Input, userLogin, DbType.String, false);

            var cnn = ConnectionHelper.FenbetoConnection;

            cnn.Open();
            cnn.Execute<DataTable>(table, "p_Server", "spSaveServer", parameters);
            if (cnn.OutputParameters.Count > 0 && !string.IsNullOrEmpty(cnn.OutputParameters["id"].Value.ToString()))
                id = ExtendsHelper.ToInt(cnn.OutputParameters["id"].Value.ToString());
            cnn.Close();

            return id.Value;
        }

        /// <summary>
        /// Runs spDelServer for the given id; the returned table is not read.
        /// </summary>
        public void Delete(int id)
        {
            DataTable table = null;

            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("id", ParameterDirection.Input, id, DbType.Int32, false);

            var cnn = ConnectionHelper.FenbetoConnection;

            cnn.Open();
            cnn.Execute(table, "p_Server", "spDelServer", parameters);
            cnn.Close();

        }


        #endregion

        #endregion
    }
}
