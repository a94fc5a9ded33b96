using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Helpers;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;
using System;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Application.DataAccess
{
    /// <summary>
    /// Implements the data access class to manager DBScript logs
    /// </summary>
    public class DBScriptLogDataAccess : BaseDataAccess, IDBScriptLogDataAccess
    {
        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="connectionHelper">Connectin helper</param>
        public DBScriptLogDataAccess(IConnectionHelper connectionHelper) : base(connectionHelper)
        {
        }

        /// <summary>
        /// Log the script executation
        /// </summary>
        /// <param name="userLogin">The user login</param>
        /// <param name="appId">Application's Id</param>
        /// <param name="fileName">The DB script filename</param>
        public void Save(string userLogin, int appId, string fileName)
        {
            // This records which user login ran which script file for an application. No id or
            // result is returned to the caller.
            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("userLogin", ParameterDirection.Input, userLogin, DbType.String, false);
            parameters.Add("appId", ParameterDirection.Input, appId, DbType.Int32, false);
            parameters.Add("fileName", ParameterDirection.Input, fileName, DbType.String, false);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;

            connection.Open();
            int result = 0;
            // The procedure is called through p_IndexType. Nothing from its result reaches the
            // caller.
            result = connection.Execute<Int32>(result, "p_IndexType", "spSaveDBScriptLog", parameters);
            connection.Close();
        }
    }
}
