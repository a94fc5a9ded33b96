using Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using System;
using System.Data;
using System.Globalization;
using System.Web;
using Fenbeto.Econtent.Ecm.Library.Index.Helpers;
using Fenbeto.Connection.Helpers;

namespace Fenbeto.Econtent.Ecm.Library.Index.DataAccess
{
    /// <summary>
    /// Class data access columns of ECM_IND_LOG table
    /// </summary>
    public class IndexLogDataAccess : BaseDataAccess, IIndexLogDataAccess
    {
        /// <summary>
        /// Index log xml helper
        /// </summary>
        private readonly IIndexLogXmlHelper _indexLogXmlHelper;

        #region Constructor

        public IndexLogDataAccess(IConnectionHelper connectionHelper, IIndexLogXmlHelper indexLogXmlHelper) : base(connectionHelper)
        {
            _indexLogXmlHelper = indexLogXmlHelper;
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Returns a datatable with records from the ECM_IND_LOG table.
        /// </summary>
        /// <param name="id">File identification.</param>
        /// <param name="startDate">Begin period selected.</param>
        /// <param name="endDate">Period until selected.</param>
        /// <param name="userName">User name</param>
        /// <param name="logType">Log type identification.</param>
        /// <param name="filter">Filtering the paging method.</param>
        /// <param name="applicationCode">Application code.</param>
        /// <param name="count">Number of records that meet the filter.</param>
        /// <returns>Returns a datatable with records from the ECM_IND_LOG table.</returns>
        public DataTable Get(long? id, DateTime? startDate, DateTime? endDate, string userName, LogTypes? logType, Filter filter, string applicationCode, out int? count)
        {
            // count is set before the query so the out value is 0 whenever no total can be read.
            count = 0;

            DataTable dtRet = null;

            ParameterCollection paramColl = new ParameterCollection();
            paramColl.Add("indexId", ParameterDirection.Input, id, DbType.Int64, true);
            paramColl.Add("startDate", ParameterDirection.Input, startDate, DbType.DateTime, true);
            paramColl.Add("endDate", ParameterDirection.Input, endDate, DbType.DateTime, true);
            paramColl.Add("userName", ParameterDirection.Input, userName, DbType.String, true);
            // A null logType sends null; otherwise the enum's integer value is sent. Renumbering
            // LogTypes therefore changes which stored rows match.
            paramColl.Add("logTypeId", ParameterDirection.Input, logType != null ? (int?)logType : null, DbType.Int32, true);
            // A null filter sends null for both paging bounds.
            paramColl.Add("startRow", ParameterDirection.Input, filter?.StartRow, DbType.Int32, true);
            paramColl.Add("endRow", ParameterDirection.Input, filter?.EndRow, DbType.Int32, true);
            paramColl.Add("applicationCode", ParameterDirection.Input, applicationCode, DbType.String, false);
            // This is the output parameter for the procedure's cursor, given DBNull as its initial
            // value.
            paramColl.Add("cCursor", ParameterDirection.Output, System.DBNull.Value, DbType.Object, false);

            IFenbetoConnection fenbetoCon = ConnectionHelper.FenbetoConnection;

            fenbetoCon.Open();
            dtRet = fenbetoCon.Execute(dtRet, "p_IndexLog", "spGetIndexLog", paramColl);
            // The total comes from TOTALRECORDS on the first row, not from Rows.Count. A page
            // holding 20 rows can therefore report a larger count such as 135. A null or empty
            // table gives 0, while a DBNull in that column makes Convert.ToInt32 throw
            // InvalidCastException.
            count = dtRet != null && dtRet.Rows.Count > 0 ? Convert.ToInt32(dtRet.Rows[0]["TOTALRECORDS"]) : 0;
            fenbetoCon.Close();

            return dtRet;
        }

        /// <summary>
        /// Inserts a log record.
        /// </summary>
        /// <param name="id">Index Id identification.</param>
        /// <param name="logType">Log type.</param>
        /// <param name="userId">User id performing the operation.</param>
        /// <param name="url">URL that caused the change.</param>
        /// <param name="xml">XML with the values ​​before and after the change.</param>
        /// <param name="applicationCode">Application code.</param>
        /// <param name="assumeUserId">Id of the user affected by the indexing process.</param>
        /// <param name="commonLogInformation">Common log info for operation</param>
        /// <param name="connection">Connection instance</param>
        /// <returns>Returns the result of the log insertion.</returns>
        public int Insert(long? id, LogTypes logType, int userId, string url, string xml, string applicationCode, int? assumeUserId, CommonLogInformation commonLogInformation, IFenbetoConnection connection)
        {
            // A null connection makes this call open and close its own connection, with no
            // transaction. A supplied connection must already be open and is left open.
            bool localConnection = connection == null;

            int result = 0;
            string procNameFormatCreate = "spIns_{0}_IndexLog";

            if (!string.IsNullOrEmpty(url))
            {
                // Only & is escaped. "a=1&b=2" becomes "a=1&amp;b=2", and an already escaped
                // "&amp;" becomes "&amp;amp;". A null or empty url is left unchanged.
                url = url.Replace("&", "&amp;");
            }

            ParameterCollection paramColl = new ParameterCollection();
            // A null id is sent explicitly as DBNull, so the log row refers to no index.
            paramColl.Add("indexId", ParameterDirection.Input, id == null ? System.DBNull.Value : (object)id, DbType.Int64, true);
            paramColl.Add("logTypeId", ParameterDirection.Input, (int)logType, DbType.Int32, false);
            paramColl.Add("userId", ParameterDirection.Input, userId, DbType.Int32, false);
            paramColl.Add("url", ParameterDirection.Input, url, DbType.String, false);
            paramColl.Add("xml", ParameterDirection.Input, xml, DbType.Xml, false);
            paramColl.Add("assumeUserId", ParameterDirection.Input, assumeUserId, DbType.Int32, true);
            // commonLogInformation must not be null, because its fields are read here without a
            // check.
            paramColl.Add("isSSL", ParameterDirection.Input, commonLogInformation.IsSsl, DbType.Boolean, false);
            paramColl.Add("machineClient", ParameterDirection.Input, commonLogInformation.MachineClient, DbType.String, true);
            paramColl.Add("machineIp", ParameterDirection.Input, commonLogInformation.IpClient, DbType.String, true);
            paramColl.Add("serverName", ParameterDirection.Input, commonLogInformation.ServerName, DbType.String, true);
            paramColl.Add("serverIp", ParameterDirection.Input, commonLogInformation.IpServer, DbType.String, true);

            if (localConnection)
            {
                connection = ConnectionHelper.FenbetoConnection;
                connection.Open();
            }

            // With applicationCode "ABC" this runs spIns_ABC_IndexLog in package p_IndexLog.
            result = connection.Execute(result, "p_IndexLog", string.Format(CultureInfo.CurrentCulture, procNameFormatCreate, applicationCode), paramColl);

            if (localConnection)
            {
                connection.Close();
            }

            return result;
        }

        /// <summary>
        /// Inserts a log record.
        /// </summary>
        /// <param name="id">Id of the index</param>
        /// <param name="userId">Id of the current user logged to the system</param>
        /// <param name="applicationCode">Application code</param>
        /// <param name="indexEntity">Entity of index</param>
        /// <param name="indexInputEntity">Entity of index input</param>
        /// <param name="connection">Connection instance</param>
        /// <param name="logType">Log type</param>
        /// <param name="fieldData">Input data</param>
        /// <param name="assumeUserId">Id of the user affected by the indexing process</param>
        /// <param name="commonLogInformation">Common log info for operation</param>
        /// <returns>Return the index id</returns>
        public int Insert(long id, int userId, string applicationCode, AIndexEntity indexEntity, AIndexInputEntity indexInputEntity, IFenbetoConnection connection, LogTypes logType, DataTable fieldData, int? assumeUserId, CommonLogInformation commonLogInformation)
        {
            // The XML is built from the entities, then the private Insert runs it. No connection
            // is opened on this path, so connection must be non-null and already open.
            return this.Insert(applicationCode, connection, this.GetParameters(id, userId, indexEntity, indexInputEntity, logType, fieldData, assumeUserId, commonLogInformation));
        }

        /// <summary>
        /// Inserts a log record.
        /// </summary>
        /// <param name="id">Id of the index</param>
        /// <param name="userId">Id of the current user logged to the system</param>
        /// <param name="applicationCode">Application code</param>
        /// <param name="xml">XML value of log data</param>
        /// <param name="connection">Connection instance</param>
        /// <param name="logType">Log type</param>
        /// <param name="assumeUserId">Id of the user affected by the indexing process</param>
        /// <param name="commonLogInformation">Common log info for operation</param>
        /// <returns>Return the index id</returns>
        public int Insert(long id, int userId, string applicationCode, string xml, IFenbetoConnection connection, LogTypes logType, int? assumeUserId, CommonLogInformation commonLogInformation)
        {
            // This has the same connection rule as the overload above: connection must be non-null
            // and open.
            return this.Insert(applicationCode, connection, this.GetParameters(id, userId, xml, logType, assumeUserId, commonLogInformation));
        }

        /// <summary>
        /// Inserts a log record.
        /// </summary>
        /// <param name="applicationCode">Application code</param>
        /// <param name="connection">Connection instance</param>
        /// <param name="parameters">Parameters collection</param>
        /// <returns>Return the index id</returns>
        private int Insert(string applicationCode, IFenbetoConnection connection, ParameterCollection parameters)
        {
            // The given connection is used as-is, with no open, close or transaction here, so
            // callers keep ownership of it.
            int result = 0;
            string procNameFormatCreate = "spIns_{0}_IndexLog";

            result = connection.Execute(result, "p_IndexLog", string.Format(CultureInfo.CurrentCulture, procNameFormatCreate, applicationCode), parameters);

            return result;
        }

        /// <summary>
        /// Gets the parameter collection
        /// </summary>
        /// <param name="id">Id of the index</param>
        /// <param name="userId">Id of the current user logged to the system</param>
        /// <param name="indexEntity">Entity of index</param>
        /// <param name="indexInputEntity">Entity of index input</param>
        /// <param name="logType">Log type</param>
        /// <param name="fieldData">Input data</param>
        /// <param name="assumeUserId">Id of the user affected by the indexing process</param>
        /// <param name="commonLogInformation">Common log info for operation</param>
        /// <returns>Return the parameter collection</returns>
        private ParameterCollection GetParameters(long id, int userId, AIndexEntity indexEntity, AIndexInputEntity indexInputEntity, LogTypes logType, DataTable fieldData, int? assumeUserId, CommonLogInformation commonLogInformation)
        {
            string systrayVersion = null;

            // A missing or empty SystrayVersion leaves systrayVersion null. A value V becomes
            // "Versão do systray V" before it reaches GenerateXml.
            if (commonLogInformation != null && !string.IsNullOrEmpty(commonLogInformation.SystrayVersion))
            {
                systrayVersion = "Versão do systray " + commonLogInformation.SystrayVersion;
            }

            string xml = this._indexLogXmlHelper.GenerateXml(indexEntity, indexInputEntity, fieldData, systrayVersion);

            return this.GetParameters(id, userId, xml, logType, assumeUserId, commonLogInformation);
        }

        /// <summary>
        /// Gets the parameter collection
        /// </summary>
        /// <param name="id">Id of the index</param>
        /// <param name="userId">Id of the current user logged to the system</param>
        /// <param name="xml">XML value of log data</param>
        /// <param name="logType">Log type</param>
        /// <param name="assumeUserId">Id of the user affected by the indexing process</param>
        /// <param name="commonLogInformation">Common log info for operation</param>
        /// <returns>Return the parameter collection</returns>
        private ParameterCollection GetParameters(long id, int userId, string xml, LogTypes logType, int? assumeUserId, CommonLogInformation commonLogInformation)
        {
            string url = string.Empty;

            // The URL is chosen in this order: commonLogInformation.Url, then the X-Alt-Referer
            // header, then Referer, else an empty string. Outside an HTTP request only the first
            // or the empty string applies. Unlike the public Insert, no & escaping is done on this
            // path.
            if (commonLogInformation != null && !string.IsNullOrEmpty(commonLogInformation.Url))
            {
                url = commonLogInformation.Url;
            }
            else if (HttpContext.Current != null && HttpContext.Current.Request != null)
            {
                if (!string.IsNullOrEmpty(HttpContext.Current.Request.Headers["X-Alt-Referer"]))
                {
                    url = HttpContext.Current.Request.Headers["X-Alt-Referer"].ToString();
                }
                else if (!string.IsNullOrEmpty(HttpContext.Current.Request.Headers["Referer"]))
                {
                    url = HttpContext.Current.Request.Headers["Referer"].ToString();
                }
            }

            // Here id is always sent as a value. commonLogInformation must be non-null: the Url
            // branch tolerates null, but IsSsl and the machine and server fields are read from it
            // directly.
            ParameterCollection paramColl = new ParameterCollection()
            {
                { "indexId", ParameterDirection.Input, id, DbType.Int64, false },
                { "logTypeId", ParameterDirection.Input, (int)logType, DbType.Int32, false },
                { "userId", ParameterDirection.Input, userId, DbType.Int32, false },
                { "url", ParameterDirection.Input, url, DbType.String, false },
                { "xml", ParameterDirection.Input, xml, DbType.Xml, false },
                { "assumeUserId", ParameterDirection.Input, assumeUserId, DbType.Int32, true },
                { "isSSL", ParameterDirection.Input, commonLogInformation.IsSsl, DbType.Boolean, false },
                { "machineClient", ParameterDirection.Input, commonLogInformation.MachineClient, DbType.String, true },
                { "machineIp", ParameterDirection.Input, commonLogInformation.IpClient, DbType.String, true },
                { "serverName", ParameterDirection.Input, commonLogInformation.ServerName, DbType.String, true },
                { "serverIp", ParameterDirection.Input, commonLogInformation.IpServer, DbType.String, true }
            };

            return paramColl;
        }

        #endregion Methods
    }
}
