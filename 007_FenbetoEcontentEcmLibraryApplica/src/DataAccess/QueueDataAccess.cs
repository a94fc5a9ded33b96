namespace Fenbeto.Econtent.Ecm.Library.Application.DataAccess
{
    using Fenbeto.Connection;
    using Fenbeto.Connection.Collections;
    using Fenbeto.Connection.Helpers;
    using System;
    using System.Data;
    using Entities;
    using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;
    using Fenbeto.Econtent.Ecm.Library.Helper;

    /// <summary>
    /// Queue's dataAccess
    /// </summary>
    public class QueueDataAccess : BaseDataAccess, IQueueDataAccess
    {
        /// <summary>Initializes a new instance of the <see cref="QueueDataAccess"/> class.</summary>
        /// <param name="connectionHelper">The connection helper.</param>
        public QueueDataAccess(IConnectionHelper connectionHelper)
            : base(connectionHelper)
        {
        }

        /// <summary>Gets the specified filter.</summary>
        /// <param name="filter">The filter.</param>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="compId">The comp identifier.</param>
        /// <param name="permissionName">Name of the permission.</param>
        /// <param name="count">The count.</param>
        /// <param name="userId">The user identifier.</param>
        /// <param name="showGlobal">if set to <c>true</c> [show global].</param>
        /// <param name="orderBy">The order by.</param>
        /// <param name="sortDir">The sort dir.</param>
        /// <param name="type">The type.</param>
        /// <param name="connection">The connection.</param>
        /// <returns>Queue's w/paginate</returns>
        public DataTable Get(Filter filter, int? applicationId, int? compId, string permissionName, out int? count, int userId, bool showGlobal, string orderBy, string sortDir, ResultType type, IFenbetoConnection connection)
        {
            // The out parameter is set first, so the caller gets 0 when the query returns no rows.
            // It is overwritten only after Execute returns.
            count = 0;
            var strqueryfunction = "spGetQueuesPaged";
            // This is captured once because connection is reassigned below. Only a connection
            // opened here is closed here; a connection passed in by the caller is left open so
            // several calls can share it.
            var sqlConnectionIsNull = connection == null;
            DataTable dataTable = null;
            ParameterCollection parameterCollection;
            // A filter with exactly one item, queueId, switches to the single-queue procedure and
            // sends no paging or sort values. A filter with queueId plus any other item, or a null
            // filter, takes the paged path.
            if (filter != null && filter.Items.Count == 1 && filter.Items.ContainsKey("queueId"))
            {
                parameterCollection = new ParameterCollection();
                parameterCollection.Add("queueId", ParameterDirection.Input, filter.Items["queueId"], DbType.Int32, true);
                strqueryfunction = "spGetQueueById";                
            }
            else
            {
                // filter may be null on this path. filter?.StartRow and filter?.EndRow then pass
                // null paging bounds instead of throwing.
                parameterCollection = FiltersHelper.Translate(typeof(QueueEntity), filter);
                parameterCollection.Add("startRow", ParameterDirection.Input, filter?.StartRow, DbType.Int32, true);
                parameterCollection.Add("endRow", ParameterDirection.Input, filter?.EndRow, DbType.Int32, true);
                parameterCollection.Add("orderBy", ParameterDirection.Input, orderBy, DbType.String, true);
                parameterCollection.Add("sortDir", ParameterDirection.Input, sortDir, DbType.String, true);
            }

            // These scope and permission values are added on both paths, so the by-id procedure
            // receives them too.
            parameterCollection.Add("applicationId", ParameterDirection.Input, applicationId, DbType.Int32, false);
            parameterCollection.Add("compId", ParameterDirection.Input, compId, DbType.Int32, false);
            parameterCollection.Add("permissionName", ParameterDirection.Input, permissionName, DbType.String, false);
            parameterCollection.Add("userId", ParameterDirection.Input, userId, DbType.Int32, false);

            parameterCollection.Add("showGlobal", ParameterDirection.Input, showGlobal, DbType.Boolean, true);

            parameterCollection.Add("cCursor", ParameterDirection.Output, System.DBNull.Value, DbType.Object, false);

            // The detailed flag is added only for a detailed result. For any other result type the
            // parameter is left out entirely rather than sent as false.
            if (type == ResultType.Detailed)
            {
                parameterCollection.Add("detailed", ParameterDirection.Input, true, DbType.Boolean, true);
            }

            // Open only the connection fetched here. A caller's connection is used in whatever
            // state it was passed.
            if (sqlConnectionIsNull)
            {
                connection = this.ConnectionHelper.FenbetoConnection;
                connection.Open();
            }

            dataTable = connection.Execute(dataTable, "p_Queue", strqueryfunction, parameterCollection);
            // The total is read from the first row's TOTALRECORDS column, so every non-empty
            // result must carry that column, including from spGetQueueById. A missing column or a
            // DBNull value throws. A null or empty table gives a count of 0.
            count = dataTable != null && dataTable.Rows.Count > 0 ? Convert.ToInt32(dataTable.Rows[0]["TOTALRECORDS"]) : 0;

            // This tests the flag from the start rather than connection, which is never null at
            // this point.
            if (sqlConnectionIsNull)
            {
                connection.Close();
            }
            
            return dataTable;
        }

        /// <summary>
        /// Gets the queue by name
        /// </summary>
        /// <param name="name">The name</param>
        /// <param name="compId">comp identifier</param>
        /// <returns>Queue w/name</returns>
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
            dtResp = sqlConnection.Execute(dtResp, "p_Queue", "spGetQueueByName", colParametros);
            sqlConnection.Close();

            return dtResp;
        }

        /// <summary>
        /// Gets the queue application.
        /// </summary>
        /// <param name="applicationId">The application identifier.</param>
        /// <returns>Queue associated to application w/identifier</returns>
        public DataTable GetQueueApplication(int applicationId)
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
            dtResp = sqlConnection.Execute(dtResp, "p_Queue", "spGetQueueApplication", colParametros);
            sqlConnection.Close();

            return dtResp;
        }

        /// <summary>
        /// Gets the queue application relations.
        /// </summary>
        /// <param name="companyId">The company identifier.</param>
        /// <param name="ownerId">The owner identifier.</param>
        /// <param name="applicationId">The application identifier.</param>
        /// <returns>Associations queue/application</returns>
        public DataTable GetQueueApplicationRelations(int? companyId, int? ownerId, int? applicationId)
        {
            // respuesta
            DataTable dtResp = null;

            // parametros de entrada
            ParameterCollection colParametros = new ParameterCollection();
            colParametros.Add("companyId", ParameterDirection.Input, companyId, DbType.Int32, true);
            colParametros.Add("ownerId", ParameterDirection.Input, ownerId, DbType.Int32, true);
            colParametros.Add("applicationId", ParameterDirection.Input, applicationId, DbType.Int32, true);

            // obteniendo conexion
            IFenbetoConnection sqlConnection = this.ConnectionHelper.FenbetoConnection;

            // realizando la consulta
            sqlConnection.Open();
            dtResp = sqlConnection.Execute(dtResp, "p_Queue", "spGetQueueApplicationRelations", colParametros);
            sqlConnection.Close();

            return dtResp;
        }

        /// <summary>
        /// Determines whether the specified queue identifier is associated.
        /// </summary>
        /// <param name="queueId">The queue identifier.</param>
        /// <returns>True associated queues</returns>
        public bool IsAssociated(int queueId)
        {
            // parametros de entrada
            ParameterCollection colParametros = new ParameterCollection();
            colParametros.Add("queueId", ParameterDirection.Input, queueId, DbType.Int32, false);
            colParametros.Add("cCursor", ParameterDirection.Output, System.DBNull.Value, DbType.Object, false);

            // obteniendo conexion
            IFenbetoConnection sqlConnection = this.ConnectionHelper.FenbetoConnection;

            // respuesta
            int response = 0;

            // realizando la consulta
            sqlConnection.Open();
            // Convert.ToInt32 turns a null result into 0, so no value reads as not in use. Any
            // usage count above 0 returns true.
            response = Convert.ToInt32(sqlConnection.Execute<object>(response, "p_Queue", "spGetQueueUsageCount", colParametros));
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
            colParametros.Add("queueId", ParameterDirection.Input, id, DbType.Int32, true);
            colParametros.Add("applicationId", ParameterDirection.Input, applicationId, DbType.Int32, true);

            // obteniendo conexion
            IFenbetoConnection sqlConnection = this.ConnectionHelper.FenbetoConnection;

            // realizando la consulta
            sqlConnection.Open();
            dtResp = sqlConnection.Execute(dtResp, "p_DocumentType", "spGetQueueAssociate", colParametros);
            sqlConnection.Close();

            // Only the first column of the first row counts. An empty result or a value of 0 means
            // the queue is not associated with the application.
            return (dtResp.Rows.Count > 0 && ExtendsHelper.ToInt(dtResp.Rows[0][0].ToString()) > 0 ? true : false);
        }

        /// <summary>
        /// Deletes the specified queue.
        /// </summary>
        /// <param name="queueId">The queue identifier.</param>
        public void Delete(int queueId)
        {
            // parametros
            ParameterCollection colParametros = new ParameterCollection();
            colParametros.Add("queueId", ParameterDirection.Input, queueId, DbType.Int32, false);           

            // obteniendo conexion
            IFenbetoConnection sqlConnection = this.ConnectionHelper.FenbetoConnection;

            // respuesta
            int response = 0;

            // eliminando
            sqlConnection.Open();
            response = sqlConnection.Execute(response, "p_Queue", "spDelQueue", colParametros);
            sqlConnection.Close();
        }

        /// <summary>
        /// Gets the queue identifier.
        /// </summary>
        /// <param name="compId">The comp identifier.</param>
        /// <param name="queueName">Name of the queue.</param>
        /// <returns>Queue w/identifier</returns>
        public int GetQueueId(int? compId, string queueName)
        {
            // respuesta
            int resp = 0;
            DataTable dtResp = null;

            // parametros de entrada
            ParameterCollection colParametros = new ParameterCollection();
            colParametros.Add("compId", ParameterDirection.Input, compId, DbType.Int32, false);
            colParametros.Add("queueName", ParameterDirection.Input, queueName, DbType.String, false);

            // obteniendo conexion
            IFenbetoConnection sqlConnection = this.ConnectionHelper.FenbetoConnection;

            // realizando la consulta
            sqlConnection.Open();
            dtResp = sqlConnection.Execute(dtResp, "p_Queue", "spCheckQueueExists", colParametros);
            sqlConnection.Close();

            // With no matching row resp stays 0, so a queue name that does not exist for that
            // company yields 0.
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
        /// <returns>Queue's id</returns>
        public int Save(int? id, string name, string alias, string description, int? companyId, string userLogin)
        {
            // respuesta
            int resp = 0;

            // parametros de entrada
            ParameterCollection colParametros = new ParameterCollection();
            // id is InputOutput so one procedure serves both insert and update. The id the
            // procedure writes back is read below.
            colParametros.Add("id", ParameterDirection.InputOutput, id, DbType.Int32, false);
            colParametros.Add("name", ParameterDirection.Input, name, DbType.String, false);
            colParametros.Add("alias", ParameterDirection.Input, alias, DbType.String, true); 
            colParametros.Add("description", ParameterDirection.Input, description, DbType.String, true);
            colParametros.Add("userLogin", ParameterDirection.Input, userLogin, DbType.String, true);
            colParametros.Add("companyId", ParameterDirection.Input, companyId, DbType.Int32, true);

            // obteniendo conexion
            IFenbetoConnection sqlConnection = this.ConnectionHelper.FenbetoConnection;

            // realizando la consulta
            sqlConnection.Open();
            sqlConnection.Execute(resp, "p_Queue", "spSaveQueue", colParametros);
            // The empty-string test also covers a DBNull output, because DBNull.ToString() is
            // empty. In that case, or when there are no output parameters, the method returns 0.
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
        /// <param name="queueId">The queue identifier.</param>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="userLogin">The user login.</param>
        /// <param name="associate">if set to <c>true</c> [associate].</param>
        /// <returns>True if association was saved</returns>
        public bool SaveAssociate(int queueId, int applicationId, string userLogin, bool associate)
        {
            // respuesta
            DataTable resp = null;
            bool respt = false;
            // Any exception is reported as false instead of reaching the caller. This includes an
            // exception from opening the connection or from either procedure.
            try
            {
                
                ParameterCollection colParametros = new ParameterCollection();
                colParametros.Add("queueId", ParameterDirection.Input, queueId, DbType.Int32, false);
                colParametros.Add("applicationId", ParameterDirection.Input, applicationId, DbType.Int32, false);
                // Only the insert procedure receives userLogin. Removing an association sends just
                // the two ids.
                if (associate)
                {
                    colParametros.Add("userLogin", ParameterDirection.Input, userLogin, DbType.String, false);  
                }

                IFenbetoConnection sqlConnection = this.ConnectionHelper.FenbetoConnection;

                sqlConnection.Open();
                if (associate)
                {
                    resp = sqlConnection.Execute(resp, "p_Queue", "spInsQueueApplication", colParametros); 
                }
                else
                {
                    resp = sqlConnection.Execute(resp, "p_Queue", "spDelQueueApplication", colParametros);
                }

                sqlConnection.Close();
                // This is reached only if execute and close both returned without an exception.
                // The returned table itself is never inspected.
                respt = true;
            }
            catch (Exception)
            {
                respt = false;
            }

            return respt;
        }
    }
}
