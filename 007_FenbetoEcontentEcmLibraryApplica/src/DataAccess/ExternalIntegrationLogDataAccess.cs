using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Helpers;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Helper;
using System;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Application.DataAccess
{
    /// <summary>
    /// Implements the acess to database for the object ExternalIntegrationLog
    /// </summary>
    public class ExternalIntegrationLogDataAccess : BaseDataAccess, IExternalIntegrationLogDataAccess
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="connectionHelper">Connection parameters</param>
        public ExternalIntegrationLogDataAccess(IConnectionHelper connectionHelper) : base(connectionHelper)
        {
        }


        /// <summary>
        /// Saves the external integration log
        /// </summary>
        /// <param name="userId">The user id who requested the log</param>
        /// <param name="logInfo">Log window information (IP, machine, server details, request URL)</param>
        /// <param name="xml">The XML object that has been requested</param>
        public void Save(int? userId, CommonLogInformation logInfo, string xml)
        {
            // The connection is obtained before the try block so that finally can close it, even
            // when building the parameters or opening the connection fails.
            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            int result = 0;

            try
            {
                ParameterCollection parameters = new ParameterCollection();
                parameters.Add("userId", ParameterDirection.Input, userId, DbType.Int32, true);
                // logInfo must not be null. The NullReferenceException a null value causes is not
                // a FenbetoCustomException, so it passes through unwrapped, and finally still
                // closes the connection.
                parameters.Add("extLogIsSsl", ParameterDirection.Input, logInfo.IsSsl, DbType.Boolean, true);
                parameters.Add("extLogMachineName", ParameterDirection.Input, logInfo.MachineClient, DbType.String, false);
                parameters.Add("extLogMachineIp", ParameterDirection.Input, logInfo.IpClient, DbType.String, false);
                parameters.Add("extLogServerName", ParameterDirection.Input, logInfo.ServerName, DbType.String, false);
                parameters.Add("extLogServerIp", ParameterDirection.Input, logInfo.IpServer, DbType.String, false);
                parameters.Add("logDtlUrl", ParameterDirection.Input, logInfo.Url, DbType.String, false);
                parameters.Add("logDtlXml", ParameterDirection.Input, xml, DbType.Xml, true);
                
                connection.Open();
                // The procedure is called through p_Field, and its return value is not used.
                connection.Execute<int>(result, "p_Field", "spInsExternalLog", parameters);
            }
            catch (FenbetoCustomException ex)
            {
                // Only FenbetoCustomException is rewrapped, with the code "NotSpecified" and the
                // full ex.ToString() text, including the stack trace. All other exceptions
                // propagate unchanged.
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }
            finally
            {
                // Close runs on both success and failure, including when the failure happened
                // before Open was reached.
                connection.Close();
            }
        }
    }
}
