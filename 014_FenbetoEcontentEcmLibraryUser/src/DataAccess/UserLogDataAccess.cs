/*
 * Reads and writes user log entries through the stored procedures spGetUserLog and spSaveUserLog
 * under p_User, using the connection supplied by the inherited ConnectionHelper. Get turns its
 * nullable filters into parameters and runs the query on a connection it opens and closes itself.
 * It reports the total record count taken from the result. The two Save overloads share one body:
 * the short one opens a connection and hands it to the long one, which opens its own only when
 * given null, so a caller can put the log write on a connection it already holds.
 */
namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess
{
    #region Using

    using System;
    using System.Data;
    using Connection;
    using Connection.Collections;
    using Connection.Helpers;
    using Entities;
    using Enumerators;
    using Helper;
    using Interfaces;

    #endregion

    public class UserLogDataAccess : BaseDataAccess, IUserLogDataAccess
    {
        #region Constructors

        public UserLogDataAccess(IConnectionHelper connectionHelper)
            : base(connectionHelper)
        {
        }

        #endregion

        #region IUserLogDataAccess Members

        /// <summary>
        /// Every filter argument is nullable and is passed to the procedure as given, so a null
        /// startDate, logType or filter sends null for that parameter.
        /// </summary>
        public DataTable Get(string userLogOn, string userAdmin, DateTime? startDate, DateTime? endDate,
            UserLogTypes? logType, Filter filter, out int? count)
        {
            #region Declarations

            DataTable resultTable = null;
            ParameterCollection parameters;

            #endregion

            // With no filter, startRow and endRow are both sent as null; otherwise the filter's
            // own StartRow and EndRow values are sent.
            parameters = new ParameterCollection
            {
                {"startDate", ParameterDirection.Input, startDate, DbType.DateTime, true},
                {"endDate", ParameterDirection.Input, endDate, DbType.DateTime, true},
                {"userLogOn", ParameterDirection.Input, userLogOn, DbType.String, true},
                {"userAdmin", ParameterDirection.Input, userAdmin, DbType.String, true},
                {"userLogTypeId", ParameterDirection.Input, ((int?)logType), DbType.Int32, true},
                {"startRow", ParameterDirection.Input, (filter != null ? filter.StartRow : default(int?)), DbType.Int32, true},
                {"endRow", ParameterDirection.Input, (filter != null ? filter.EndRow : default(int?)), DbType.Int32, true},
            };

            var fenbetoConnection = ConnectionHelper.FenbetoConnection;

            fenbetoConnection.Open();

            resultTable = fenbetoConnection.Execute(resultTable,
                "p_User", "spGetUserLog", parameters);

            // Only the first row's TOTALRECORDS column is read, so a page whose first row holds 57
            // yields count 57 whatever the number of rows returned; a null or empty table yields
            // 0.
            count = resultTable != null && resultTable.Rows.Count > 0
                ? Convert.ToInt32(resultTable.Rows[0]["TOTALRECORDS"])
                : 0;

            fenbetoConnection.Close();

            return resultTable;
        }
        
        /// <summary>
        /// Opens a connection and passes it to the overload below; because that connection is not
        /// null there, the overload neither opens nor closes it, and this method closes it after
        /// the write.
        /// </summary>
        public void Save(int userId, string userLogOn, UserLogTypes? logType, int userAdminId, string userAdmin,
            int? accessGroupId, string xml, CommonLogInformation logInfo)
        {
            var fenbetoConnection = ConnectionHelper.FenbetoConnection;

            fenbetoConnection.Open();

            Save(userId, userLogOn, logType, userAdminId, userAdmin, accessGroupId, xml, logInfo, fenbetoConnection);

            fenbetoConnection.Close();
        }

        public void Save(int userId, string userLogOn, UserLogTypes? logType, int userAdminId, string userAdmin,
            int? accessGroupId, string xml, CommonLogInformation logInfo, IFenbetoConnection connection)
        {
            #region Declarations

            ParameterCollection parameters;

            #endregion

            // Decides once whether this call owns the connection, so the same flag governs both
            // the open before the write and the close after it; a connection passed in is expected
            // to be open already and is left open for its caller.
            bool isNewConnection = connection == null;
            
            // logType is sent as its integer value, or null when not given; logInfo is read field
            // by field, so it must not be null.
            parameters = new ParameterCollection()
            {
                {"userId", ParameterDirection.Input, userId, DbType.Int32, false},
                {"userLogOn", ParameterDirection.Input, userLogOn, DbType.String, true},
                {"userLogTypeId", ParameterDirection.Input, ((int?)logType), DbType.Int32, true},
                {"userAdminId", ParameterDirection.Input, userAdminId, DbType.Int32, false},
                {"userAdmin", ParameterDirection.Input, userAdmin, DbType.String, true},
                {"userXml", ParameterDirection.Input, xml, DbType.Xml, true},
                {"userUrl", ParameterDirection.Input, logInfo.Url, DbType.String, true},
                {"userLogIsSSL", ParameterDirection.Input, logInfo.IsSsl, DbType.Byte, false},
                {"userLogMachineClient", ParameterDirection.Input, logInfo.MachineClient, DbType.String, true},
                {"userLogMachineIp", ParameterDirection.Input, logInfo.IpClient, DbType.String, true},
                {"userLogServerName", ParameterDirection.Input, logInfo.ServerName, DbType.String, true},
                {"userLogserverIp", ParameterDirection.Input, logInfo.IpServer, DbType.String, true},
                {"accessGroupId", ParameterDirection.Input, accessGroupId, DbType.String, true},
            };

            if (isNewConnection)
            {
                connection = ConnectionHelper.FenbetoConnection;
                connection.Open();
            }

            // The value Execute returns is discarded; only the write itself matters here.
            connection.Execute<Type>(typeof(int), 
                "p_User",
                "spSaveUserLog",
                parameters);

            if (isNewConnection)
            {
                connection.Close();
            }
        }

        #endregion
    }
}
