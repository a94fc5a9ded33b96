/*
 * Reads and writes process configuration log entries through p_Process stored procedures, opening
 * the helper's connection for each call and closing it afterwards. The two Get overloads differ in
 * how processes are chosen: one sends a single numeric processId, and the other sends a string as
 * processIds to a list procedure. Save writes a log message for a process. SaveProcessConfigLog
 * inserts a configuration log row either on a connection the caller already holds or on one it
 * opens and closes itself. When the caller's connection is used, the insert runs inside whatever
 * transaction the caller has begun on it.
 */
using System;
using System.Data;
using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Helpers;
using Fenbeto.Econtent.Ecm.Library.Process.DataAccess.Interfaces;

namespace Fenbeto.Econtent.Ecm.Library.Process.DataAccess
{
    public class ProcessConfigurationLogDataAccess : BaseDataAccess, IProcessConfigurationLogDataAccess
    {
        public ProcessConfigurationLogDataAccess(IConnectionHelper connectionHelper) : base(connectionHelper) { }

        public DataTable Get(int processId)
        {
            DataTable result = null;
            ParameterCollection parameters = new ParameterCollection();

            parameters.Add("processId", ParameterDirection.Input, processId, DbType.Int32);

            IFenbetoConnection fenbetoConnection = ConnectionHelper.FenbetoConnection;
            {
                fenbetoConnection.Open();
                result = fenbetoConnection.Execute<DataTable>(result, "p_Process", "spGetProcessConfigurationLog", parameters);
                fenbetoConnection.Close();
            }

            return result;
        }

        /// <summary>
        /// The string is passed unchanged as the processIds parameter, and this overload calls
        /// spGetProcessConfigurationLogList rather than spGetProcessConfigurationLog.
        /// </summary>
        public DataTable Get(string processId)
        {
            DataTable result = null;
            ParameterCollection parameters = new ParameterCollection();

            parameters.Add("processIds", ParameterDirection.Input, processId, DbType.String);

            IFenbetoConnection fenbetoConnection = ConnectionHelper.FenbetoConnection;
            {
                fenbetoConnection.Open();
                result = fenbetoConnection.Execute<DataTable>(result, "p_Process", "spGetProcessConfigurationLogList", parameters);
                fenbetoConnection.Close();
            }

            return result;
        }

        /// <summary>
        /// Sends id, processId, message and active to spSaveProcessConfigurationLog. The integer
        /// result of Execute is not read, so nothing about the saved row is returned.
        /// </summary>
        public void Save(int? id, int processId, string message, bool active)
        {
            int result = 0;
            ParameterCollection parameters = new ParameterCollection();

            parameters.Add("id", ParameterDirection.Input, id, DbType.Int32, true);
            parameters.Add("processId", ParameterDirection.Input, processId, DbType.Int32);
            parameters.Add("message", ParameterDirection.Input, message, DbType.String, true);
            parameters.Add("active", ParameterDirection.Input, active, DbType.Boolean);

            IFenbetoConnection fenbetoConnection = ConnectionHelper.FenbetoConnection;
            {
                fenbetoConnection.Open();
                fenbetoConnection.Execute<int>(result, "p_Process", "spSaveProcessConfigurationLog", parameters);
                fenbetoConnection.Close();
            }
        }

        /// <summary>
        /// closeConnection records whether this method owns the connection. Only when the caller
        /// passes null does it take one from the helper, open it and close it after the insert. A
        /// caller that passes its own connection must already have it open, and stays responsible
        /// for closing it and for committing or rolling back.
        /// </summary>
        public void SaveProcessConfigLog(long processId, long? profileId, long userId, IFenbetoConnection connection)
        {
            int result = 0;
            bool closeConnection = (connection == null);
            ParameterCollection parameters = new ParameterCollection();

            parameters.Add("procId", ParameterDirection.Input, processId, DbType.Int64);
            // profileId may be null; the transactional saves in ProcessDataAccess pass null here
            // through the business layer.
            parameters.Add("prf_Id", ParameterDirection.Input, profileId, DbType.Int64, true);
            parameters.Add("userId", ParameterDirection.Input, userId, DbType.Int64);

            if (closeConnection)
            {
                connection = ConnectionHelper.FenbetoConnection;
                connection.Open();
            }

            connection.Execute<int>(result, "p_Process", "spInsertProcConfigLog", parameters);

            if (closeConnection)            
                connection.Close();
        }
    }
}
