/*
 * Writes one substitute audit entry through spInsUserSubstituteLog under p_Field on a connection
 * the caller provides. It never opens or closes that connection, so UserSubstituteDataAccess calls
 * it between its own Open and Close. The entry records the admin, the affected user and the
 * substitute, with an optional period and XML text. It also records the machine, server and URL
 * details from logInfo.
 */
namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess
{
    #region Using

    using System;
    using System.Data;
    using Connection;
    using Connection.Collections;
    using Connection.Helpers;
    using CustomException;
    using Enumerators;
    using Helper;
    using Interfaces;

    #endregion

    public class UserSubstituteLogDataAccess : BaseDataAccess, IUserSubstituteLogDataAccess
    {
        #region Constructors

        public UserSubstituteLogDataAccess(IConnectionHelper connectionHelper) : base(connectionHelper)
        {
        }

        #endregion

        #region IUserSubstituteLogDataAccess Members

        /// <summary>
        /// connection must be non-null and already open, and logInfo must not be null because each
        /// of its fields is read directly; logType is cast to its int value and sent as usLgtId.
        /// </summary>
        public void Save(int adminUserId, UserSubstituteLogTypes logType, int userId, int userSbtUserId,
            DateTime? periodInitial, DateTime? periodEnd, string xml, CommonLogInformation logInfo,
            IFenbetoConnection connection)
        {
            #region Declarations

            #endregion

            try
            {
                var parameters = new ParameterCollection
                {
                    {"adminUserId", ParameterDirection.Input, adminUserId, DbType.Int32, false},
                    {"usLgtId", ParameterDirection.Input, ((int) logType), DbType.Int32, false},
                    {"userId", ParameterDirection.Input, userId, DbType.Int32, false},
                    {"userSbtUserId", ParameterDirection.Input, userSbtUserId, DbType.Int32, false},
                    {"userSbtLogPeriodInitial", ParameterDirection.Input, periodInitial, DbType.DateTime, true},
                    {"userSbtLogPeriodEnd", ParameterDirection.Input, periodEnd, DbType.DateTime, true},
                    {"userSbtLogXml", ParameterDirection.Input, xml, DbType.String, true},
                    {"userSbtLogIsSsl", ParameterDirection.Input, logInfo.IsSsl, DbType.Boolean, false},
                    {"userSbtLogMachineName", ParameterDirection.Input, logInfo.MachineClient, DbType.String, false},
                    {"userSbtLogMachineIp", ParameterDirection.Input, logInfo.IpClient, DbType.String, false},
                    {"userSbtLogServerName", ParameterDirection.Input, logInfo.ServerName, DbType.String, false},
                    {"userSbtLogServerIp", ParameterDirection.Input, logInfo.IpServer, DbType.String, false},
                    {"userSbtLogUrl", ParameterDirection.Input, logInfo.Url, DbType.String, false},
                };

                // The value returned is not read; Execute is called with typeof(int) as its first
                // argument.
                connection.Execute(typeof (int),
                    "p_Field", "spInsUserSubstituteLog", parameters);
            }
            catch (FenbetoCustomException ex)
            {
                // A FenbetoCustomException raised while building parameters or running the
                // procedure is rethrown as a new FenbetoCustomException carrying "NotSpecified"
                // and the caught exception's ToString text, which includes its stack trace;
                // exceptions of other types pass through unchanged.
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
        }

        #endregion
    }
}
