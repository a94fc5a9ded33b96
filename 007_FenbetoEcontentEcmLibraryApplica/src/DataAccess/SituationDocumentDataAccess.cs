namespace Fenbeto.Econtent.Ecm.Library.Application.DataAccess
{
    using System;
    using System.Data;
    using Entities;
    using Fenbeto.Connection;
    using Fenbeto.Connection.Collections;
    using Fenbeto.Connection.Helpers;
    using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;
    using Fenbeto.Econtent.Ecm.Library.Helper;

    /// <summary>
    /// SituationDocument's dataAccess
    /// </summary>
    public class SituationDocumentDataAccess : BaseDataAccess, ISituationDocumentDataAccess
    {
        /// <summary>Initializes a new instance of the <see cref="SituationDocumentDataAccess"/> class.</summary>
        /// <param name="connectionHelper">The connection helper.</param>
        public SituationDocumentDataAccess(IConnectionHelper connectionHelper)
            : base(connectionHelper)
        {
        }

        /// <summary>Gets the specified filter.</summary>
        /// <param name="filter">The filter.</param>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="userId">The user identifier.</param>
        /// <param name="permissionName">Name of the permission.</param>
        /// <param name="compId">The comp identifier.</param>
        /// <param name="count">The count.</param>
        /// <param name="showGlobal">if set to <c>true</c> [show global].</param>
        /// <param name="orderBy">The order by.</param>
        /// <param name="sortDir">The sort dir.</param>
        /// <param name="type">The type.</param>
        /// <param name="connection">The connection.</param>
        /// <returns>SituationDocument's w/paginate</returns>
        public DataTable Get(Filter filter, int? applicationId, int userId, string permissionName, int? compId, out int? count, bool showGlobal, string orderBy, string sortDir, ResultType type, IFenbetoConnection connection)
        {
            // The out parameter is set first, so the caller gets 0 when no rows come back. It is
            // replaced only after Execute returns.
            count = 0;
            var strqueryfunction = "spGetSituationsDocumentPaged";
            // This is captured before connection is reassigned. A connection supplied by the
            // caller is neither opened nor closed here, so it can be reused across calls; only one
            // obtained here is closed.
            var sqlConnectionIsNull = connection == null;
            DataTable dataTable = null;
            ParameterCollection parameterCollection;
            // Exactly one filter item, situationDocumentId, selects the by-id procedure without
            // paging or sorting. Any additional item, or a null filter, falls through to the paged
            // query.
            if (filter != null && filter.Items.Count == 1 && filter.Items.ContainsKey("situationDocumentId"))
            {
                parameterCollection = new ParameterCollection();
                parameterCollection.Add("situationDocumentId", ParameterDirection.Input, filter.Items["situationDocumentId"], DbType.Int32, true);                
                strqueryfunction = "spGetSituationDocumentById";                
            }
            else
            {
                // filter can be null here. The null-conditional accesses below then send null
                // start and end rows.
                parameterCollection = FiltersHelper.Translate(typeof(SituationDocumentEntity), filter);
                parameterCollection.Add("startRow", ParameterDirection.Input, filter?.StartRow, DbType.Int32, true);
                parameterCollection.Add("endRow", ParameterDirection.Input, filter?.EndRow, DbType.Int32, true);
                parameterCollection.Add("orderBy", ParameterDirection.Input, orderBy, DbType.String, true);
                parameterCollection.Add("sortDir", ParameterDirection.Input, sortDir, DbType.String, true);
            }

            // User, application, permission, company and showGlobal are added on both paths, so
            // the by-id procedure gets them as well.
            parameterCollection.Add("userId", ParameterDirection.Input, userId, DbType.Int32, true);
            parameterCollection.Add("applicationId", ParameterDirection.Input, applicationId, DbType.Int32, true);            
            parameterCollection.Add("permissionName", ParameterDirection.Input, permissionName, DbType.String, false);
            parameterCollection.Add("compId", ParameterDirection.Input, compId, DbType.Int32, false);
            parameterCollection.Add("showGlobal", ParameterDirection.Input, showGlobal, DbType.Boolean, true);
            parameterCollection.Add("cCursor", ParameterDirection.Output, System.DBNull.Value, DbType.Object, false);
            // For any result type other than Detailed, the detailed parameter is omitted, not sent
            // as false.
            if (type == ResultType.Detailed)
            {
                parameterCollection.Add("detailed", ParameterDirection.Input, true, DbType.Boolean, true);
            }

            if (sqlConnectionIsNull)
            {
                connection = this.ConnectionHelper.FenbetoConnection;
                connection.Open();
            }

            dataTable = connection.Execute(dataTable, "p_SituationDocument", strqueryfunction, parameterCollection);
            // Every non-empty result must include a TOTALRECORDS column, the by-id result
            // included. The first row's value becomes the count; a missing column or DBNull
            // throws, and a null or empty table gives 0.
            count = dataTable != null && dataTable.Rows.Count > 0 ? Convert.ToInt32(dataTable.Rows[0]["TOTALRECORDS"]) : 0;

            // This decides by the saved flag, since connection always holds an instance by now.
            if (sqlConnectionIsNull)
            {
                connection.Close();
            }

            return dataTable;
        }

        /// <summary>
        /// Gets the situation document application.
        /// </summary>
        /// <param name="applicationId">The application identifier.</param>
        /// <returns>Situation associated to application w/identifier</returns>
        public DataTable GetSituationDocApplication(int applicationId)
        {
            // respuesta
            DataTable dtResp = null;

            // parametros de entrada
            ParameterCollection colParametros = new ParameterCollection();
            colParametros.Add("applicationId", ParameterDirection.Input, applicationId, DbType.Int32, false);
            colParametros.Add("cCursor", ParameterDirection.Output, System.DBNull.Value, DbType.Object, false);

            // obteniendo conexion
            IFenbetoConnection sqlConnection = this.ConnectionHelper.FenbetoConnection;

            // realizando la consulta
            sqlConnection.Open();
            dtResp = sqlConnection.Execute(dtResp, "p_SituationDocument", "spGetSituationDocApplication", colParametros);
            sqlConnection.Close();

            return dtResp;
        }

        /// <summary>Determines whether the specified situation id is associated.</summary>
        /// <param name="situationId">The situation id.</param>
        /// <returns>True associated situations</returns>
        public bool IsAssociated(int situationId)
        {
            // parametros de entrada
            ParameterCollection colParametros = new ParameterCollection();
            colParametros.Add("situationId", ParameterDirection.Input, situationId, DbType.Int32, false);
            colParametros.Add("cCursor", ParameterDirection.Output, System.DBNull.Value, DbType.Object, false);

            // obteniendo conexion
            IFenbetoConnection sqlConnection = this.ConnectionHelper.FenbetoConnection;

            // respuesta
            int response = 0;

            // realizando la consulta
            sqlConnection.Open();
            // A null scalar converts to 0 and reads as not in use. Any count above 0 means the
            // situation is in use.
            response = Convert.ToInt32(sqlConnection.Execute<object>(response, "p_Situation", "spGetSituationUsageCount", colParametros));
            sqlConnection.Close();

            return response > 0;
        }

        /// <summary>
        /// Determines whether the specified identifier application is associated.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="applicationId">The application identifier.</param>
        /// <returns>True associated applications</returns>
        public bool ApplicationIsAssociated(int id, int applicationId)
        {
            // respuesta
            DataTable dtResp = null;

            // parametros de entrada
            ParameterCollection colParametros = new ParameterCollection();
            colParametros.Add("situationId", ParameterDirection.Input, id, DbType.Int32, true);
            colParametros.Add("applicationId", ParameterDirection.Input, applicationId, DbType.Int32, true);

            // obteniendo conexion
            IFenbetoConnection sqlConnection = this.ConnectionHelper.FenbetoConnection;

            // realizando la consulta
            sqlConnection.Open();
            dtResp = sqlConnection.Execute(dtResp, "p_DocumentType", "spGetSituationAssociate", colParametros);
            sqlConnection.Close();

            // Only cell [0][0] is examined. No rows, or a value that converts to 0, returns false.
            return (dtResp.Rows.Count > 0 && ExtendsHelper.ToInt(dtResp.Rows[0][0].ToString()) > 0 ? true : false);
        }

        /// <summary>
        /// Deletes the specified situation identifier.
        /// </summary>
        /// <param name="situationId">The situation identifier.</param>
        public void Delete(int situationId)
        {
            // parametros
            ParameterCollection colParametros = new ParameterCollection();
            colParametros.Add("situationId", ParameterDirection.Input, situationId, DbType.Int32, false);           

            // obteniendo conexion
            IFenbetoConnection sqlConnection = this.ConnectionHelper.FenbetoConnection;

            // respuesta
            int response = 0;

            // eliminando
            sqlConnection.Open();
            response = sqlConnection.Execute(response, "p_Situation", "spDelSituation", colParametros);
            sqlConnection.Close();
        }

        /// <summary>
        /// Gets the situation identifier.
        /// </summary>
        /// <param name="compId">The comp identifier.</param>
        /// <param name="situationName">Name of the situation.</param>
        /// <returns>Situation w/identifier</returns>
        public int GetSituationId(int? compId, string situationName)
        {
            // respuesta
            int resp = 0;
            DataTable dtResp = null;

            // parametros de entrada
            ParameterCollection colParametros = new ParameterCollection();
            colParametros.Add("compId", ParameterDirection.Input, compId, DbType.Int32, false);
            colParametros.Add("situationName", ParameterDirection.Input, situationName, DbType.String, false);

            // obteniendo conexion
            IFenbetoConnection sqlConnection = this.ConnectionHelper.FenbetoConnection;

            // realizando la consulta
            sqlConnection.Open();
            dtResp = sqlConnection.Execute(dtResp, "p_SituationDocument", "spCheckSituationExists", colParametros);
            sqlConnection.Close();

            // resp keeps its initial 0 when no row matches, so 0 stands for a situation name that
            // does not exist for that company.
            if (dtResp.Rows.Count > 0)
            {
                resp = dtResp.Rows[0][0].ToString().ToInt();
            }

            return resp;
        }

        /// <summary>Saves the specified entity.</summary>
        /// <param name="id">The identifier.</param>
        /// <param name="name">The name.</param>
        /// <param name="alias">The alias.</param>
        /// <param name="description">The description.</param>
        /// <param name="companyId">The company identifier.</param>
        /// <param name="userLogin">The user login.</param>
        public int Save(int? id, string name, string alias, string description, int? companyId, string userLogin)
        {
            // respuesta
            int resp = 0;

            // parametros de entrada
            ParameterCollection colParametros = new ParameterCollection();
            // id is both sent and returned, so the same call inserts or updates. The resulting id
            // is taken from OutputParameters below.
            colParametros.Add("id", ParameterDirection.InputOutput, id, DbType.Int32, false);
            colParametros.Add("name", ParameterDirection.Input, name, DbType.String, false);
            colParametros.Add("alias", ParameterDirection.Input, alias, DbType.String, true);
            colParametros.Add("description", ParameterDirection.Input, description, DbType.String, true);
            colParametros.Add("companyId", ParameterDirection.Input, companyId, DbType.Int32, true);
            colParametros.Add("userLogin", ParameterDirection.Input, userLogin, DbType.String, true);
            // Even with this cursor added, the saved id is read only from the id output parameter,
            // not from any returned rows.
            colParametros.Add("cCursor", ParameterDirection.Output, System.DBNull.Value, DbType.Object, false);

            // obteniendo conexion
            IFenbetoConnection sqlConnection = this.ConnectionHelper.FenbetoConnection;

            // realizando la consulta
            sqlConnection.Open();

            sqlConnection.Execute(resp, "p_SituationDocument", "spSaveSituationDocument", colParametros);

            // A DBNull id converts to an empty string and is skipped. The method then returns 0,
            // as it does when there are no output parameters.
            if (sqlConnection.OutputParameters.Count > 0 && !string.IsNullOrEmpty(sqlConnection.OutputParameters["id"].Value.ToString()))
            {
                resp = sqlConnection.OutputParameters["id"].Value.ToString().ToInt();
            }

            sqlConnection.Close();

            return resp;
        }

        /// <summary>
        /// Saves the associate.
        /// </summary>
        /// <param name="situationId">The situation identifier.</param>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="userLogin">The user login.</param>
        /// <param name="associate">if set to <c>true</c> [associate].</param>
        /// <returns>True if association was saved</returns>
        public bool SaveAssociate(int situationId, int applicationId, string userLogin, bool associate)
        {
            // respuesta
            DataTable resp = null;
            bool respt = false;
            // Every exception inside this block, including a failed Open, turns into a false
            // return instead of propagating.
            try
            {
                // parametros de entrada
                ParameterCollection colParametros = new ParameterCollection();
                colParametros.Add("situationId", ParameterDirection.Input, situationId, DbType.Int32, false);
                colParametros.Add("applicationId", ParameterDirection.Input, applicationId, DbType.Int32, false);
                // userLogin is sent only when associating. The delete procedure receives just
                // situationId and applicationId.
                if (associate)
                {
                    colParametros.Add("userLogin", ParameterDirection.Input, userLogin, DbType.String, false);                 
                }               

                // obteniendo conexion
                IFenbetoConnection sqlConnection = this.ConnectionHelper.FenbetoConnection;

                sqlConnection.Open();
                if (associate)
                {
                    resp = sqlConnection.Execute(resp, "p_SituationDocument", "spInsSituationDocApplication", colParametros);
                }
                else
                {
                    resp = sqlConnection.Execute(resp, "p_SituationDocument", "spDelSituationDocApplication", colParametros); 
                }

                sqlConnection.Close();
                // True means only that no exception occurred. The table returned by either
                // procedure is not checked.
                respt = true;
            }
            catch (Exception)
            {
                respt = false;
            }

            return respt;
        }

        /// <summary>
        /// Gets the situation by name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="compId">The comp identifier.</param>
        /// <returns>SituationDocument w/name</returns>
        public DataTable GetByName(string name, int? compId)
        {
            // respuesta
            DataTable dtResp = null;

            // parametros de entrada
            ParameterCollection colParametros = new ParameterCollection();
            colParametros.Add("name", ParameterDirection.Input, name, DbType.String, true);
            colParametros.Add("compId", ParameterDirection.Input, compId, DbType.Int32, false);

            // obteniendo conexion
            IFenbetoConnection sqlConnection = this.ConnectionHelper.FenbetoConnection;

            // realizando la consulta
            sqlConnection.Open();
            dtResp = sqlConnection.Execute(dtResp, "p_SituationDocument", "spGetSituationByName", colParametros);
            sqlConnection.Close();

            return dtResp;
        }
    }
}
