/*
 * Reads task rows through the p_Task procedures, either a single task by id or a page of tasks
 * with a total count. Both methods open the shared connection, execute one procedure and close it.
 * The paged method also reads the totalRecords output parameter before closing.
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
    public class TaskDataAccess : BaseDataAccess, ITaskDataAccess
    {
        #region Constructor

        public TaskDataAccess(IConnectionHelper connectionHelper) : base(connectionHelper)
        {
        }
                
        #endregion

        #region Methods

        #region Public Methods

        /// <summary>
        /// Returns whatever table spGetTask produces for taskId, possibly empty; choosing rows is
        /// left to the caller.
        /// </summary>
        public DataTable Get(int id)
        {

            DataTable table = null;

            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("taskId", ParameterDirection.Input, id, DbType.Int32, false);
            parameters.Add("cCursor", ParameterDirection.Output, null, DbType.Object, false);

            var cnn = ConnectionHelper.FenbetoConnection;

            cnn.Open();
            table = cnn.Execute(table, "p_Task", "spGetTask", parameters);
            cnn.Close();

            return table;
        }

        /// <summary>
        /// Paging comes from filter.StartRow and EndRow, sent as null when filter is null. count
        /// seeds the totalRecords output and is replaced only when that output comes back
        /// non-empty. Otherwise the caller sees 0.
        /// </summary>
        public DataTable GetTasks(Filter filter, out int? count)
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
            table = cnn.Execute(table, "p_Task", "spGetTaskPaged", parameters);
            if (cnn.OutputParameters.Count > 0 && !string.IsNullOrEmpty(cnn.OutputParameters["totalRecords"].Value.ToString()))
                count = ExtendsHelper.ToInt(cnn.OutputParameters["totalRecords"].Value.ToString());
            cnn.Close();

            return table;

        }

        #endregion
        
        #endregion
    }
}
