using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Helpers;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.Enumerators;
using System;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Application.DataAccess
{
    /// <summary>
    /// Implementa o acesso a dados da classe Company Log
    /// </summary>
    public class CompanyLogDataAccess : BaseDataAccess, ICompanyLogDataAccess
    {
        /// <summary>
        /// Construtor da classe Company Log
        /// </summary>
        /// <param name="connectionHelper">Parâmetro da conexão</param>
        public CompanyLogDataAccess(IConnectionHelper connectionHelper) : base(connectionHelper)
        {
        }

        /// <summary>
        /// Salvar o Log da Empresa
        /// </summary>
        /// <param name="logType">Log Type</param>
        /// <param name="companyId">Company's Id</param>
        /// <param name="userId">User's Id who performed the operation</param>
        /// <param name="isSsl">Indicates if is HTTP or HTTPS request</param>
        /// <param name="machineClient">
        /// Client machine name. This string can be used 
        /// in order to idenfity the machine where the web browser is being use
        /// </param>
        /// <param name="ipClient">Client IP</param>
        /// <param name="serverName">
        /// Server machine name. This string can be used 
        /// in order to idenfity the machine where the web application is being used
        /// </param>
        /// <param name="ipServer">Server IP</param>
        /// <param name="xml">XML data retourned by the webservice</param>
        /// <param name="url">URL</param>
        /// <param name="connection">FenbetoConnection</param>
        public long Save(CompanyLogType logType, int companyId, int userId, bool isSsl, string machineClient, string ipClient, string serverName, string ipServer, string xml, string url, IFenbetoConnection connection)
        {
            // When a connection is supplied, as CompanyDataAccess.Save does, it is expected to be
            // open already and is neither opened nor closed here. Otherwise a new connection is
            // taken and handled locally.
            bool createConnection = connection == null;
            if (connection == null)
            {
                connection = ConnectionHelper.FenbetoConnection;
            }

            ParameterCollection parameters = new ParameterCollection();

            // The enum's integer value is stored as the log type id, so renumbering CompanyLogType
            // members changes what gets written.
            parameters.Add("compLgtId", ParameterDirection.Input, (int)logType, DbType.Int32, false);
            parameters.Add("compId", ParameterDirection.Input, companyId, DbType.Int32, false);
            parameters.Add("userId", ParameterDirection.Input, userId, DbType.Int32, false);
            parameters.Add("isSsL", ParameterDirection.Input, isSsl, DbType.Boolean, false);
            parameters.Add("machineClient", ParameterDirection.Input, machineClient, DbType.String, false);
            parameters.Add("ipClient", ParameterDirection.Input, ipClient, DbType.String, false);
            parameters.Add("serverName", ParameterDirection.Input, serverName, DbType.String, false);
            parameters.Add("ipServer", ParameterDirection.Input, ipServer, DbType.String, false);
            parameters.Add("xml", ParameterDirection.Input, xml, DbType.Xml, true);
            parameters.Add("url", ParameterDirection.Input, url, DbType.String, false);

            if (createConnection)
            {
                connection.Open();
            }

            DataTable dtLogId = new DataTable();
            dtLogId = connection.Execute<DataTable>(dtLogId, "p_Company", "spSaveCompanyLog", parameters);

            if (createConnection)
            {
                connection.Close();
            }

            // The log id is the first column of the first row, widened to long. When no row comes
            // back, the result is 0.
            return dtLogId.Rows.Count > 0 ? Convert.ToInt64(dtLogId.Rows[0][0]) : 0;
        }
    }
}
