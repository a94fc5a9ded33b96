/*
 * Writes one owner log entry through spSaveOwnerLog in the p_Owner package. It returns the first
 * value of the first row the procedure sends back, or 0 when nothing comes back. It opens and
 * closes its own connection only when the caller passes none.
 */
using System;
using System.Data;
using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Helper;
namespace Fenbeto.Econtent.Ecm.Library.Application.DataAccess
{
    public class OwnerLogDataAccess : BaseDataAccess, IOwnerLogDataAccess
    {
        public OwnerLogDataAccess(Fenbeto.Connection.Helpers.IConnectionHelper connectionHelper)
            : base(connectionHelper)
        {
        }
        /// <summary>
        /// The log type enum is sent as its integer value in ownrLgtId, and xml goes out as
        /// DbType.Xml. A given connection must already be open and is left open, while a null
        /// connection makes the method open and close one from ConnectionHelper.
        /// </summary>
        public int Save(OwnerLogType logType, int ownerId, int userId, bool isSsl, string machineClient, string ipClient,
                         string serverName, string ipServer, string xml, string url, IFenbetoConnection connection)
        {
            var connIsNull = connection == null;

            var parameters = new ParameterCollection
                                 {
                                     {"ownrLgtId", ParameterDirection.Input, (int)logType, DbType.Int32, false},
                                     {"ownerId", ParameterDirection.Input, ownerId, DbType.Int32, false},
                                     {"userId", ParameterDirection.Input, userId, DbType.Int32, false},
                                     {"isSsL", ParameterDirection.Input, isSsl, DbType.Boolean, false},
                                     {"machineClient", ParameterDirection.Input, machineClient, DbType.String, false},
                                     {"ipClient", ParameterDirection.Input, ipClient, DbType.String, false},
                                     {"serverName", ParameterDirection.Input, serverName, DbType.String, false},
                                     {"ipServer", ParameterDirection.Input, ipServer, DbType.String, false},
                                     {"xml", ParameterDirection.Input, xml, DbType.Xml, true},
                                     {"url", ParameterDirection.Input, url, DbType.String, false}
                                 };
            if (connIsNull)
            {
                connection = this.ConnectionHelper.FenbetoConnection;
                connection.Open();
            }

            var result = new DataTable();
            result = connection.Execute(result, "p_Owner", "spSaveOwnerLog", parameters);
            if (connIsNull)
                connection.Close();

            // The first cell is turned into text and parsed with ToInt, so a returned 42 yields
            // 42, and an empty or null table yields 0.
            return result != null && result.Rows.Count > 0 ? result.Rows[0][0].ToString().ToInt() : 0;
        }
    }
}
