/*
 * Reads and saves Windows service records and their per-server settings. GetById and
 * GetWindowsServices read from the p_WindowsService procedures, while Get and Save work on the
 * server-to-service link under p_ServerWinService. Each method opens the shared FenbetoConnection,
 * runs one procedure and closes it. The paged and save methods read totalRecords or id from
 * cnn.OutputParameters before closing.
 */
using System;
using System.Data;
using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Helpers;

using Fenbeto.Econtent.Ecm.Library.Process.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.Process.DataAccess
{
    public class WindowsServiceDataAccess : BaseDataAccess, IWindowsServiceDataAccess
    {
        #region Constructor

        public WindowsServiceDataAccess(IConnectionHelper connectionHelper) : base(connectionHelper)
        {
        }

        #endregion

        #region Methods

        #region Public Methods

        /// <summary>
        /// type decides which procedure runs with the same parameters: NORMAL calls
        /// spGetWindowsService, and any other value calls spGetWindowsServiceDetails. A null id or
        /// onlyPoolSuported is passed through as is.
        /// </summary>
        public DataTable GetById(int? id, ResultType type, bool? onlyPoolSuported)
        {

            DataTable table = null;

            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("windowsServiceId", ParameterDirection.Input, id, DbType.Int32, false);
            parameters.Add("onlyPoolSuported", ParameterDirection.Input, onlyPoolSuported, DbType.Boolean, false);
            parameters.Add("cCursor", ParameterDirection.Output, null, DbType.Object, false);

            var cnn = ConnectionHelper.FenbetoConnection;

            cnn.Open();
            table = type == ResultType.NORMAL
                ? cnn.Execute(table, "p_WindowsService", "spGetWindowsService", parameters)
                : cnn.Execute(table, "p_WindowsService", "spGetWindowsServiceDetails", parameters);
            cnn.Close();

            return table;
        }

        public DataTable Get(int? serverId, int? winServiceId, Filter filter, ResultType type)
        {

            DataTable table = null;

            // The filter is translated against WindowsServiceSettingsEntity first. The serverId,
            // winServiceId and cCursor parameters are then added to that same collection, so one
            // call carries both the filter conditions and the ids.
            ParameterCollection parameters = FiltersHelper.Translate(typeof(Entities.WindowsServiceSettingsEntity), filter);
            parameters.Add("serverId", ParameterDirection.Input, serverId, DbType.Int32, false);
            parameters.Add("winServiceId", ParameterDirection.Input, winServiceId, DbType.Int32, false);
            parameters.Add("cCursor", ParameterDirection.Output, null, DbType.Object, false);

            var cnn = ConnectionHelper.FenbetoConnection;

            cnn.Open();
            // Same NORMAL versus detail split as GetById, here between spGetServerWinService and
            // spGetServerWinServiceDetails.
            table = type == ResultType.NORMAL
                ? cnn.Execute(table, "p_ServerWinService", "spGetServerWinService", parameters)
                : cnn.Execute(table, "p_ServerWinService", "spGetServerWinServiceDetails", parameters);
            cnn.Close();

            return table;
        }

        /// <summary>
        /// Paged like the task listing: a null filter sends null row bounds, and count stays 0
        /// unless a non-empty totalRecords output comes back. For example, an output of 42 sets
        /// count to 42 whatever the size of the returned page.
        /// </summary>
        public DataTable GetWindowsServices(Filter filter, out int? count)
        {
            count = 0;
            DataTable table = null;

            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("startRow", ParameterDirection.Input, filter == null ? null : filter.StartRow, DbType.Int32, true);
            parameters.Add("endRow", ParameterDirection.Input, filter == null ? null : filter.EndRow, DbType.Int32, true);
            parameters.Add("totalRecords", ParameterDirection.Output, count, DbType.Int32, true);
            parameters.Add("cCursor", ParameterDirection.Output, null, DbType.Object, false);

            var cnn = ConnectionHelper.FenbetoConnection;

            cnn.Open();
            table = cnn.Execute(table, "p_WindowsService", "spGetWindowsServicePaged", parameters);
            if (cnn.OutputParameters.Count > 0 && !string.IsNullOrEmpty(cnn.OutputParameters["totalRecords"].Value.ToString()))
                count = ExtendsHelper.ToInt(cnn.OutputParameters["totalRecords"].Value.ToString());
            cnn.Close();

            return table;

        }


        /// <summary>
        /// A null id is always sent as InputOutput, so the key comes only from the procedure's
        /// output. If no non-empty id output is returned, id.Value throws InvalidOperationException
        /// instead of yielding a default.
        /// </summary>
        public int Save(int serverId, int winServiceId, int thread, int interval, string setting, string userLogin)
        {

            DataTable table = null;
            int? id = null;

            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("id", ParameterDirection.InputOutput, id, DbType.Int32, false);
            parameters.Add("serverId", ParameterDirection.Input, serverId, DbType.Int32, false);
            parameters.Add("winServiceId", ParameterDirection.Input, winServiceId, DbType.Int32, false);
            parameters.Add("thread", ParameterDirection.Input, thread, DbType.Int32, false);
            parameters.Add("interval", ParameterDirection.Input, interval, DbType.Int32, false);
            parameters.Add("setting", ParameterDirection.Input, setting, DbType.String, false);
            parameters.Add("userLogin", ParameterDirection.Input, userLogin, DbType.String, false);

            var cnn = ConnectionHelper.FenbetoConnection;

            cnn.Open();
            table = cnn.Execute(table, "p_ServerWinService", "spSaveServerWinService", parameters);
            if (cnn.OutputParameters.Count > 0 && !string.IsNullOrEmpty(cnn.OutputParameters["id"].Value.ToString()))
                id = ExtendsHelper.ToInt(cnn.OutputParameters["id"].Value.ToString());
            cnn.Close();

            return id.Value;
        }

        #endregion

        #endregion
    }
}
