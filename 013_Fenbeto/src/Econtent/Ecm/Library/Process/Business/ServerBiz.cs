/*
 * Turns server rows from IServerDataAccess into server entities, server collections or raw
 * DataTables, picking the shape from the simple name of the TResult type argument. Save and Delete
 * calls go straight through to the same data layer. The three public Get overloads all funnel into
 * one private Get, which fills in the keys they do not use with null. GetServerWinServiceSettings
 * first loads a server by name through that private Get, then attaches its Windows service
 * settings obtained from IWindowsServiceBiz. Every method except SaveWinServiceSettings rethrows
 * failures from its try block as FenbetoCustomException with code NotSpecified and the caught
 * exception's text, so a ReturnTypeNotSupported error for an unknown TResult reaches callers under
 * that code.
 */
using System;
using System.Data;
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Process.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Process.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Process.Entities;

namespace Fenbeto.Econtent.Ecm.Library.Process.Business
{
    public class ServerBiz : IServerBiz
    {
        /// <summary>
        /// Source of every server read and target of Save and Delete; reads come back as DataTables
        /// that the Bind methods below convert.
        /// </summary>
        private readonly IServerDataAccess _dataAccess;
        /// <summary>
        /// Used only for Windows service settings: reading them onto a loaded server, and saving
        /// settings for a server and service id pair.
        /// </summary>
        private readonly IWindowsServiceBiz _windowsServiceBiz;


        public ServerBiz(IServerDataAccess dataAccess, IWindowsServiceBiz windowsServiceBiz)
        {
            _dataAccess = dataAccess;
            _windowsServiceBiz = windowsServiceBiz;
        }


        /// <summary>
        /// Busca de acordo com os parâmetros informados.
        /// </summary>
        /// <typeparam name="TResult">Tipo do retorno (ServerEntity ou ServerDetailsEntity)</typeparam>
        /// <param name="result">Variável do tipo TResult para auxiliar no tipo do retorno</param>
        /// <param name="id">Ex.: 1</param>
        /// <param name="count">Variável para receber a contagem de registros</param>
        /// <param name="filter">Filtro</param>
        public TResult Get<TResult>(TResult result, int? id, out int? count, Filter filter)
        {
            // Looks up by id alone; name, orderBy and sortDir go down as null, and count is
            // written by the data layer, not by this class.
            return Get(result, id, null, out count, filter, null, null);
        }

        /// <summary>
        /// Busca de acordo com os parâmetros informados.
        /// </summary>
        /// <typeparam name="TResult">Tipo do retorno (ServerEntity ou ServerDetailsEntity)</typeparam>
        /// <param name="result">Variável do tipo TResult para auxiliar no tipo do retorno</param>
        /// <param name="name">Nome do servidor</param>
        /// <param name="count">Variável para receber a contagem de registros</param>
        /// <param name="filter">Filtro</param>
        /// <param name="orderBy">Ex.: SRV_ID</param>
        /// <param name="sortDir">ASC ou DESC</param>
        public TResult Get<TResult>(TResult result, string name, out int? count, Filter filter, string orderBy, string sortDir)
        {
            // Looks up by name with caller-chosen ordering; the id key is passed as null.
            return Get(result, null, name, out count, filter, orderBy, sortDir);
        }

        /// <summary>
        /// Busca de acordo com os parâmetros informados.
        /// </summary>
        /// <typeparam name="TResult">Tipo do retorno (ServerEntity ou ServerDetailsEntity)</typeparam>
        /// <param name="result">Variável do tipo TResult para auxiliar no tipo do retorno</param>
        /// <param name="count">Variável para receber a contagem de registros</param>
        /// <param name="filter">Filtro</param>
        public TResult Get<TResult>(TResult result, out int? count, Filter filter)
        {
            // Passes null for id, name and ordering, so the filter is the only criterion handed to
            // the data layer.
            return Get(result, null, null, out count, filter, null, null);
        }

        /// <summary>
        /// Loads the server named serverName and, when one is found, sets its WindowsService to the
        /// settings matching serviceNameSpace. The loaded value is cast to AServerEntity to reach
        /// Id and WindowsService, so TResult must be an entity type that converts to it.
        /// </summary>
        public TResult GetServerWinServiceSettings<TResult>(TResult result, string serverName, string serviceNameSpace)
        {
            object returnValue=null;
            Filter wsFilter=null;
            // Stays null; it is passed only so that GetWinServiceSettings infers TResult as
            // WindowsServiceSettingsEntity and binds a single settings entity from the first row.
            WindowsServiceSettingsEntity winService=null;

            try
            {
                int? count;
                // Uses the private Get with name as the only key, so TResult selects the same
                // binding as in the public Get overloads; the count is discarded.
                returnValue = Get(result, null, serverName, out count, null, null, null);

                // The single-entity binders return null for an empty table, so an unknown server
                // skips the settings lookup and the method returns null.
                if (returnValue != null)
                {
                    wsFilter=new Filter(false);
                    // The service is matched by namespace through this filter; in the call below
                    // the service id stays null and the server is identified by the loaded Id.
                    wsFilter.Add("winServiceNameSpace", serviceNameSpace);

                    ((AServerEntity)returnValue).WindowsService = _windowsServiceBiz.GetWinServiceSettings(winService, ((AServerEntity) returnValue).Id, null, wsFilter);  
                }
            }
            catch (Exception ex)
            {
                // Wraps again, so an error already wrapped by the private Get carries its earlier
                // NotSpecified text inside this message.
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }

            result = (TResult)returnValue;
            return result;
        }

        /// <summary>
        /// Busca o servidor pelo nome
        /// </summary>
        /// <typeparam name="TResult">Tipo do retorno (ServerEntity, ServerDetailsEntity, DataTable)</typeparam>
        /// <param name="result">Variável do tipo TResult para auxiliar no tipo do retorno</param>
        /// <param name="name">Ex.: QA2</param>
        public TResult GetServerbyName<TResult>(TResult result, string name)
        {
            object returnValue = null;
            try
            {
                // Unlike the private Get, this calls the one-argument _dataAccess.Get(name), with
                // no filter, count or ResultType. It supports DataTable but not ServerCollection.
                // Both entity cases read the same table, so whether the result is the Basic or the
                // Details shape depends only on which Bind method runs.
                switch (typeof(TResult).Name)
                {
                    case "ServerEntity":
                        returnValue = BindServerEntity(_dataAccess.Get(name));
                        break;
                    case "ServerDetailsEntity":
                        returnValue = BindServerDetailsEntity(_dataAccess.Get(name));
                        break;
                    // Returns the table exactly as the data layer produced it, whereas the entity
                    // cases keep only its first row.
                    case "DataTable":
                        returnValue = _dataAccess.Get(name);
                        break;
                    default:
                        // Caught by the handler below and rethrown under code NotSpecified, with
                        // this message inside its text.
                        throw new FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult) + "' is not supported.");
                }
            }
            catch (Exception ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }

            result = (TResult)returnValue;
            return result;
        }

        public int Save(int? id, string name, string description, string logPath, string tempPath, bool completeLog, string userLogin)
        {
            try
            {
                // The id parameter is overwritten with whatever the data layer returns, and that
                // value is what the method hands back.
                id = _dataAccess.Save(id, name, description, logPath, tempPath, completeLog, userLogin);

            }
            catch (Exception ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }

            // If id holds null here, .Value throws InvalidOperationException; because this line is
            // outside the try, that exception is not wrapped.
            return id.Value;
        }

        public object SaveWinServiceSettings(int serverId, int winServiceId, string userLogin)
        {
            // Has no try/catch, unlike the rest of this class, so exceptions from the settings
            // call pass through unchanged.
            return _windowsServiceBiz.SaveSettings(serverId, winServiceId, userLogin);
        }


        public void Delete(int id)
        {
            try
            {
                // Any failure from the data layer is rewrapped as NotSpecified.
                _dataAccess.Delete(id);
            }
            catch (Exception ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }

        }

        /// <summary>
        /// Central lookup behind the public Get overloads and GetServerWinServiceSettings. The
        /// simple type name of TResult picks both the ResultType requested and the binder:
        /// ServerEntity asks for Basic rows and keeps the first, ServerDetailsEntity asks for
        /// Details and keeps the first, and ServerCollection asks for Details and keeps every row.
        /// For example, Get&lt;ServerCollection&gt; has Name "ServerCollection" and takes the third
        /// case.
        /// </summary>
        private TResult Get<TResult>(TResult result,int? id, string name, out int? count, Filter filter, string orderBy, string sortDir)
        {
            object returnValue = null;

            try
            {
                switch (typeof (TResult).Name)
                {
                    case "ServerEntity":
                        returnValue = BindServerEntity(_dataAccess.Get(id, name, filter, out count, orderBy, sortDir, ResultType.Basic));
                        break;
                    case "ServerDetailsEntity":
                        returnValue = BindServerDetailsEntity(_dataAccess.Get(id, name, filter, out count, orderBy, sortDir, ResultType.Details));
                        break;
                    case "ServerCollection":
                        // The collection is requested and bound as Details here, so every item is
                        // a ServerDetailsEntity and the Basic branch of BindServers is not reached
                        // from this path.
                        returnValue = BindServers(_dataAccess.Get(id, name, filter, out count, orderBy, sortDir, ResultType.Details), ResultType.Details);
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported",
                                                        "Return type '" + typeof(TResult) + "' is not supported.");
                }
            }
            catch (Exception ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.ToString());
            }

            result = (TResult)returnValue;
            return result;
        }

        /// <summary>
        /// Maps only the first row to a ServerEntity; further rows are ignored and an empty table
        /// gives null. Each cell is converted to a string before the ToInt or ToBoolean helper
        /// runs, so a DBNull cell reaches them as an empty string.
        /// </summary>
        private static ServerEntity BindServerEntity(DataTable dataTable)
        {

            if (dataTable.Rows.Count == 0)
                return null;

            return new ServerEntity(dataTable.Rows[0]["SRV_ID"].ToString().ToInt(),
                                              dataTable.Rows[0]["SRV_NAME"].ToString(),
                                              dataTable.Rows[0]["SRV_LOGPATH"].ToString(),
                                              dataTable.Rows[0]["SRV_TEMPPATH"].ToString(),
                                              dataTable.Rows[0]["SRV_COMPLETELOG"].ToString().ToBoolean());
        }

        /// <summary>
        /// Follows the same first-row rule as BindServerEntity, adding description, insert and
        /// update dates via ToDateTime, and USER_LOGIN. The table must carry those Details columns,
        /// because the DataRow indexer throws ArgumentException for a missing column.
        /// </summary>
        private static ServerDetailsEntity BindServerDetailsEntity(DataTable dataTable)
        {

            if (dataTable.Rows.Count == 0)
                return null;

            return new ServerDetailsEntity(dataTable.Rows[0]["SRV_ID"].ToString().ToInt(),
                                              dataTable.Rows[0]["SRV_NAME"].ToString(),
                                              dataTable.Rows[0]["SRV_LOGPATH"].ToString(),
                                              dataTable.Rows[0]["SRV_TEMPPATH"].ToString(),
                                              dataTable.Rows[0]["SRV_COMPLETELOG"].ToString().ToBoolean(),
                                              dataTable.Rows[0]["SRV_DESCRIPTION"].ToString(),
                                              dataTable.Rows[0]["SRV_INSERTDATE"].ToString().ToDateTime(),
                                              dataTable.Rows[0]["SRV_UPDATEDATE"].ToString().ToDateTime(),
                                              dataTable.Rows[0]["USER_LOGIN"].ToString());
        }

        /// <summary>
        /// Builds one entity per row, in table order; an empty table gives an empty collection
        /// rather than null. A type of Basic builds ServerEntity items from five columns, and any
        /// other value builds ServerDetailsEntity items from nine.
        /// </summary>
        private static ServerCollection BindServers(DataTable dataTable, ResultType type)
        {
            var rtn = new ServerCollection();

            if (type == ResultType.Basic)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    rtn.Add(new ServerEntity(row["SRV_ID"].ToString().ToInt(),
                                               row["SRV_NAME"].ToString(),
                                               row["SRV_LOGPATH"].ToString(),
                                               row["SRV_TEMPPATH"].ToString(),
                                              row["SRV_COMPLETELOG"].ToString().ToBoolean()));
                }
            }
            else
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    rtn.Add(new ServerDetailsEntity(row["SRV_ID"].ToString().ToInt(),
                                               row["SRV_NAME"].ToString(),
                                               row["SRV_LOGPATH"].ToString(),
                                               row["SRV_TEMPPATH"].ToString(),
                                               row["SRV_COMPLETELOG"].ToString().ToBoolean(),
                                               row["SRV_DESCRIPTION"].ToString(),
                                               row["SRV_INSERTDATE"].ToString().ToDateTime(),
                                               row["SRV_UPDATEDATE"].ToString().ToDateTime(),
                                               row["USER_LOGIN"].ToString()));
                }
            }

            return rtn;
        }
    }
}
