using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Helper;
using System;
using System.Data;


namespace Fenbeto.Econtent.Ecm.Library.Application.DataAccess
{
    /// <summary>
    /// Data access for applications. Each method opens the connection from ConnectionHelper, runs
    /// one stored procedure under p_Application, and closes the connection again. ExecuteScript
    /// runs raw text instead, and GetIdAndCodeByFilter alone can run on a caller's connection.
    /// </summary>
    public class ApplicationDataAccess : BaseDataAccess, IApplicationDataAccess
    {
        #region Construor 
        public ApplicationDataAccess(Fenbeto.Connection.Helpers.IConnectionHelper connectionHelper)
            : base(connectionHelper)
        {
        }
        #endregion

        #region Methods Public 
        /// <summary>
        /// Procedure to get application
        /// </summary>
        /// <param name="id">Id Application</param>
        /// <param name="code">Code Application</param>
        /// <param name="uid">Uid Application</param>
        /// <param name="currentUserId">Id of current user</param>
        /// <param name="permissionName">Permission name</param>
        /// <param name="resultType">Returned result </param>
        /// <param name="isSilent">Silent</param>
        /// <returns>DataTable with the application data</returns>
        public DataTable Get(int? id, string code, Guid uid, int currentUserId, string permissionName, ResultType resultType, bool? isSilent)
        {
            /// Variaveis
            DataTable returnTable = null;
            object tmpUid = null;

            // Guid.Empty is sent as null rather than as a value, so only a non-empty uid reaches
            // the procedure.
            if (uid != Guid.Empty)
            {
                tmpUid = uid;
            }

            /// Variavel que vai receber a colecao de parametros

            ParameterCollection collection = new ParameterCollection();
            collection.Add("applicationId", ParameterDirection.Input, id, DbType.Int32);
            collection.Add("applicationCode", ParameterDirection.Input, code, DbType.String);
            collection.Add("applicationUid", ParameterDirection.Input, tmpUid, DbType.Guid);
            collection.Add("userId", ParameterDirection.Input, currentUserId, DbType.Int32);
            collection.Add("permissionName", ParameterDirection.Input, permissionName, DbType.String, true);

            // isSilent has three states. True adds only "integration", false adds only "web", and
            // null adds neither. Whichever flag is added always carries true.
            if (isSilent != null)
            {
                if (isSilent == true)
                    collection.Add("integration", ParameterDirection.Input, true, DbType.Boolean, true);
                else
                    collection.Add("web", ParameterDirection.Input, true, DbType.Boolean, true);
            }

            collection.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object);

            /// Abrindo a conexao
            var fenbetoConnection = this.ConnectionHelper.FenbetoConnection;
            fenbetoConnection.Open();

            // ResultType.Default selects spGetApplication. Every other ResultType value selects
            // spGetApplicationDetails with the same parameters.
            if (resultType == ResultType.Default)
                returnTable = fenbetoConnection.Execute<DataTable>(returnTable, "p_Application", "spGetApplication", collection);
            else
                returnTable = fenbetoConnection.Execute<DataTable>(returnTable, "p_Application", "spGetApplicationDetails", collection);

            fenbetoConnection.Close();

            return returnTable;
        }

        /// <summary>
        /// Procedure to get list of application filtered by full text
        /// </summary>
        /// <param name="id">Application id</param>
        /// <param name="code">Application code</param>
        /// <param name="currentUserId">Current user id</param>
        /// <param name="permissionName">Permission name</param>
        /// <param name="fulltext">Full text indicator</param>
        /// <returns>Data table with results </returns>
        public DataTable GetByFulltext(int? id, string code, int currentUserId, string permissionName, bool? fulltext)
        {
            /// Variaveis
            DataTable returnTable = null;
            // A currentUserId of -1 is sent as null, so the call carries no user. Any other value,
            // including 0, is sent as it is.
            int? tmpUid = ((currentUserId != -1) ? (int?)currentUserId : null);
             
            /// Variavel que vai receber a colecao de parametros
            ParameterCollection collection = new ParameterCollection();              
            collection.Add("applicationId", ParameterDirection.Input, id, DbType.Int32);
            collection.Add("applicationCode", ParameterDirection.Input, code, DbType.String);
            collection.Add("userId", ParameterDirection.Input, tmpUid, DbType.Int32, true);
            collection.Add("permissionName", ParameterDirection.Input, permissionName, DbType.String, true);
            // fulltext must not be null, because fulltext.Value throws InvalidOperationException
            // before any connection is opened.
            collection.Add("enabledFulltext", ParameterDirection.Input, fulltext.Value, DbType.Boolean, true);
            collection.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object);

            /// Abrindo a conexao
            var fenbetoConnection = this.ConnectionHelper.FenbetoConnection;
            fenbetoConnection.Open();
            returnTable = fenbetoConnection.Execute<DataTable>(returnTable, "p_Application", "spGetApplicationFullText", collection);
            fenbetoConnection.Close();

            return returnTable;
        }

        /// <summary>
        /// Procedure to get the list of applications without date of deletion with pager
        /// </summary>
        /// <param name="applicationAlias">The application Alias</param>
        /// <param name="companyAlias">The company Alias</param>
        /// <param name="ownerAlias">The owner Alias</param>
        /// <param name="filter">The filter</param>
        /// <param name="count">The total count</param>
        /// <param name="currentUserId">The current User Id</param>
        /// <param name="orderBy">The order by Column</param>
        /// <param name="sortDir">The order's direction</param>
        /// <param name="active">Choose active or inactive values</param>
        /// <returns>Data Table List</returns>
        public DataTable Get(string applicationAlias, string companyAlias, string ownerAlias, Filter filter, out int? count, int currentUserId, string orderBy, string sortDir, bool? active)
        {
            /// Variaveis
            count = 0;
            DataTable returnTable = null;

            /// Variavel que vai receber a colecao de parametros
            ParameterCollection collection = new ParameterCollection();
            collection.Add("appAlias", ParameterDirection.Input, applicationAlias, DbType.String, true);
            collection.Add("compAlias", ParameterDirection.Input, companyAlias, DbType.String, true);
            collection.Add("ownerAlias", ParameterDirection.Input, ownerAlias, DbType.String, true);
            collection.Add("userId", ParameterDirection.Input, currentUserId, DbType.Int32);
            // A null filter sends null for both startRow and endRow instead of throwing.
            collection.Add("startRow", ParameterDirection.Input, filter?.StartRow, DbType.Int32, true);
            collection.Add("endRow", ParameterDirection.Input, filter?.EndRow, DbType.Int32, true);            
            collection.Add("orderBy", ParameterDirection.Input, orderBy, DbType.String, true);
            collection.Add("sortDir", ParameterDirection.Input, sortDir, DbType.String, true);
            collection.Add("active", ParameterDirection.Input, active, DbType.Boolean, true);
            collection.Add("cCursor", ParameterDirection.Output, null, DbType.Object);
            

            /// Abrindo a conexao
            var fenbetoConnection = this.ConnectionHelper.FenbetoConnection;
            fenbetoConnection.Open();
            returnTable = fenbetoConnection.Execute<DataTable>(returnTable, "p_Application", "spGetApplicationsPaged", collection);
            // The total is read from the TOTALRECORDS column of the first row, not from an output
            // parameter. For example, if a page of 10 rows carries TOTALRECORDS 57 in its first
            // row, count is 57. A null or empty table gives 0, and a DBNull in that column makes
            // Convert.ToInt32 throw InvalidCastException.
            count = (returnTable != null && returnTable.Rows.Count > 0) ? Convert.ToInt32(returnTable.Rows[0]["TOTALRECORDS"]) : 0;
            fenbetoConnection.Close();

            return returnTable;
        }

        /// <summary>
        /// Procedure to get public by application code 
        /// </summary>
        /// <param name="applicationCode">Application Code</param>
        /// <returns>Data table returned</returns>
        public DataTable GetPublic(string applicationCode)
        {
            /// Variaveis
            DataTable returnTable = null;

            /// Variavel que vai receber a colecao de parametros

            ParameterCollection collection = new ParameterCollection();
            collection.Add("appCode", ParameterDirection.Input, applicationCode, DbType.String, true);

            /// Abrindo a conexao
            var fenbetoConnection = this.ConnectionHelper.FenbetoConnection;
            fenbetoConnection.Open();
            returnTable = fenbetoConnection.Execute<DataTable>(returnTable, "p_Application", "spGetApplicationPublic", collection);
            fenbetoConnection.Close();
            return returnTable;
        }
        /// <summary>
        /// Procedure to get list of application by Storage Id
        /// </summary>
        /// <param name="storageId">The Storage Id</param>
        /// <param name="filter">The filter</param>
        /// <param name="count">The total count</param>
        /// <returns>DataTable List</returns>
        public DataTable GetByStorage(int storageId, Filter filter, out int? count)
        {
            /// Variaveis
            count = 0;
            DataTable returnTable = null;

            /// Variavel que vai receber a colecao de parametros
            
            ParameterCollection collection = new ParameterCollection();
            collection.Add("storageId", ParameterDirection.Input, storageId, DbType.Int32);
            // A null filter sends null for both paging bounds.
            collection.Add("startRow", ParameterDirection.Input, filter?.StartRow, DbType.Int32, true);
            collection.Add("endRow", ParameterDirection.Input, filter?.EndRow, DbType.Int32, true);
            collection.Add("totalRecords", ParameterDirection.Output, count, DbType.Int32, true);
            collection.Add("cCursor", ParameterDirection.Output, null, DbType.Object);

            /// Abrindo a conexao
            var fenbetoConnection = this.ConnectionHelper.FenbetoConnection;
            fenbetoConnection.Open();
            returnTable = fenbetoConnection.Execute<DataTable>(returnTable, "p_Application", "spGetApplicationsByStorage", collection);
            // As in the paged Get, count comes from the first row's TOTALRECORDS column, and a
            // null or empty table gives 0.
            count = (returnTable != null && returnTable.Rows.Count > 0) ? Convert.ToInt32(returnTable.Rows[0]["TOTALRECORDS"]) : 0;
            fenbetoConnection.Close();

            return returnTable;
        }
        
        /// <summary>
        /// Procedure to get the application structure
        /// </summary>
        /// <param name="appId">The Application Id</param>
        /// <param name="compId">The Company Id</param>
        /// <param name="ownrId">The Owner Id</param>
        /// <param name="appName">The Application Name</param>
        /// <param name="compName">The Company Name</param>
        /// <param name="ownerName">The Owner Name</param>
        /// <param name="applicationTypeId">The Application Type</param>
        /// <param name="currentUserId">The Current User Id</param>
        /// <param name="permissionName">The permission Name</param>
        /// <param name="active">choose values get active or inactive values</param>
        /// <param name="isSilent">Is silent indicator (Integration or Web)</param>
        /// <returns>DataTable List</returns>
        public DataTable GetStructure(int? appId, int? compId, int? ownrId, string appName, string compName, string ownerName, int? applicationTypeId, int? currentUserId, string permissionName, bool active, bool? isSilent)
        {
            /// Variaveis
            DataTable returnTable = null;
            
            /// Variavel que vai receber a colecao de parametros
            ParameterCollection collection = new ParameterCollection();
            collection.Add("appId", ParameterDirection.Input, appId, DbType.Int32, true);
            collection.Add("compId", ParameterDirection.Input, compId, DbType.Int32, true);
            collection.Add("ownrId", ParameterDirection.Input, ownrId, DbType.Int32, true);
            collection.Add("appName", ParameterDirection.Input, appName, DbType.String, true);
            collection.Add("compName", ParameterDirection.Input, compName, DbType.String, true);
            collection.Add("ownrName", ParameterDirection.Input, ownerName, DbType.String, true);
            // Unlike the paged Get, active is a plain bool here, so a value is always sent.
            collection.Add("active", ParameterDirection.Input, active, DbType.Boolean);
            collection.Add("appTypeId", ParameterDirection.Input, applicationTypeId, DbType.Int32, true);
            collection.Add("currentUserId", ParameterDirection.Input, currentUserId, DbType.Int32, true);
            collection.Add("permissionName", ParameterDirection.Input, permissionName, DbType.String, true);

            // Same three-state isSilent rule as in Get: at most one of "integration" or "web" is
            // added.
            if (isSilent != null)
            {
                if (isSilent == true)
                    collection.Add("integration", ParameterDirection.Input, true, DbType.Boolean, true);
                else
                    collection.Add("web", ParameterDirection.Input, true, DbType.Boolean, true);
            }

            collection.Add("cCursor", ParameterDirection.Output, null, DbType.Object);

            //Abrindo a conexao
            var fenbetoConnection = this.ConnectionHelper.FenbetoConnection;
            fenbetoConnection.Open();
            returnTable = fenbetoConnection.Execute<DataTable>(returnTable, "p_Application", "spGetApplicationStructure", collection);
            fenbetoConnection.Close();

            return returnTable;
        }

        /// <summary>
        /// Get the application structure by picklistId.
        /// </summary>
        /// <param name="picklistId">The picklist Id</param>
        /// <returns>DataTable List</returns>
        public DataTable GetByPickList(int picklistId)
        {
            // Variables
            DataTable returnTable = null;
            // Variavel que vai receber a colecao de parametros
            ParameterCollection collection = new ParameterCollection();
            collection.Add("pickListId", ParameterDirection.Input, picklistId, DbType.Int32, true);

            // Opening connection
            var fenbetoConnection = this.ConnectionHelper.FenbetoConnection;
            fenbetoConnection.Open();
            returnTable = fenbetoConnection.Execute<DataTable>(returnTable, "p_Application", "spGetApplicationAssociatedToPicklist", collection);
            fenbetoConnection.Close();

            return returnTable;
        }
        /// <summary>
        /// Get the Application Id of application code.
        /// </summary>
        /// <param name="applicationCode">The Application Code</param>
        /// <param name="currentUserId">Current user Id</param>
        /// <returns>Application Id</returns>
        public int GetApplicationId(string applicationCode, int currentUserId)
        {
            // Variables
            int returnValue = 0;
            DataTable returnTable = null;
            // Variavel que vai receber a colecao de parametros
            ParameterCollection collection = new ParameterCollection();
            collection.Add("applicationCode", ParameterDirection.Input, applicationCode, DbType.String);
            collection.Add("userId", ParameterDirection.Input, currentUserId, DbType.Int32);

            // Opening connection
            var fenbetoConnection = this.ConnectionHelper.FenbetoConnection;
            fenbetoConnection.Open();
            returnTable = fenbetoConnection.Execute<DataTable>(returnTable, "p_Application", "spGetApplicationId", collection);
            // The procedure must return a table here. An empty one leaves the result at 0, and a
            // DBNull APP_ID makes Field<int> throw InvalidCastException.
            if (returnTable.Rows.Count > 0)
                returnValue = returnTable.Rows[0].Field<int>("APP_ID");
            fenbetoConnection.Close();

            return returnValue;
        }

        /// <summary>
        /// Procedure to get the application structure home
        /// </summary>
        /// <param name="filter">The filter value</param>
        /// <param name="appTypeId">The application type to find</param>
        /// <param name="currentUserId">The current user id</param>
        /// <param name="permissionName">The permission value</param>
        /// <param name="isSilent">Is Silent (Integration) indicator</param>
        /// <returns>DataTable List</returns>
        public DataTable GetHomeStructure(string filter, int? appTypeId, int? currentUserId, string permissionName, bool? isSilent)
        {
            /// Variaveis
            DataTable returnTable = null;

            /// Variavel que vai receber a colecao de parametros
            ParameterCollection collection = new ParameterCollection();
            collection.Add("filter", ParameterDirection.Input, filter, DbType.String, true);
            collection.Add("currentUserId", ParameterDirection.Input, currentUserId, DbType.Int32, true);
            collection.Add("permissionName", ParameterDirection.Input, permissionName, DbType.String, true);
            collection.Add("appTypeId", ParameterDirection.Input, appTypeId, DbType.Int32, true);

            // Same three-state isSilent rule: null sends neither flag.
            if (isSilent != null)
            {
                if (isSilent == true)
                    collection.Add("integration", ParameterDirection.Input, true, DbType.Boolean, true);
                else
                    collection.Add("web", ParameterDirection.Input, true, DbType.Boolean, true);
            }

            collection.Add("cCursor", ParameterDirection.Output, null, DbType.Object);

            /// Abrindo a conexao
            var fenbetoConnection = this.ConnectionHelper.FenbetoConnection;
            fenbetoConnection.Open();
            returnTable = fenbetoConnection.Execute<DataTable>(returnTable, "p_Application", "spGetApplicationHomeStructure", collection);
            fenbetoConnection.Close();

            return returnTable;
        }

        /// <summary>
        /// Procedure to get application ids and codes by company and owner
        /// </summary>
        /// <param name="companyId">The company id</param>
        /// <param name="ownerId">The owner id</param>
        /// <param name="applicationId">The applicaion id</param>
        /// <param name="applicationTypeId">The application type id</param>
        /// <param name="connection">The connection</param>
        /// <returns>DataTable List</returns>
        public DataTable GetIdAndCodeByFilter(int companyId, int? ownerId, int? applicationId, int applicationTypeId, IFenbetoConnection connection)
        {
            /// Variaveis
            bool isExternalConnection = connection == null;
            DataTable returnTable = null;

            /// Variavel que vai receber a colecao de parametros
            ParameterCollection collection = new ParameterCollection()
            {
                { "companyId", ParameterDirection.Input, companyId, DbType.Int32 },
                { "ownerId", ParameterDirection.Input, ownerId, DbType.Int32, true },
                { "applicationId", ParameterDirection.Input, applicationId, DbType.Int32, true },
                { "applicationTypeId", ParameterDirection.Input, applicationTypeId, DbType.Int32 }
            };

            // isExternalConnection is true when no connection was passed in, and only then does
            // this method open its own connection and close it afterwards. A connection supplied
            // by the caller is used as it stands and left open, so opening and closing it stay
            // with the caller.
            if (isExternalConnection)
            {
                /// Abrindo a conexao
                connection = this.ConnectionHelper.FenbetoConnection;
                connection.Open();
            }

            // A connection passed in must already be open, because this path never calls Open on
            // it.
            returnTable = connection.Execute<DataTable>(returnTable, "p_Application", "spGetApplicationIdAndCode", collection);

            if (isExternalConnection)
                connection.Close();

            return returnTable;
        }

        /// <summary>
        /// Procedure to save the application
        /// </summary>
        /// <param name="id">The application id</param>
        /// <param name="code">The application code</param>
        /// <param name="name">The application name</param>
        /// <param name="alias">The application alias</param>
        /// <param name="ownerId">The owner id</param>
        /// <param name="active">active or inactive</param>
        /// <param name="description">The application description</param>
        /// <param name="versionControl">The application version control</param>
        /// <param name="appTypeId">The application type id</param>
        /// <param name="fulltextEnable">The application fulltext</param>
        /// <returns>Application id</returns>
        public int Save(int? id, string code, string name, string alias, int ownerId, bool active, string description, bool versionControl, int appTypeId, bool fulltextEnable)
        {
            /// Variavel que vai receber a colecao de parametros
            ParameterCollection collection = new ParameterCollection();
            collection.Add("id", ParameterDirection.InputOutput, id, DbType.Int32);
            collection.Add("code", ParameterDirection.Input, code, DbType.String);
            collection.Add("name", ParameterDirection.Input, name, DbType.String);
            collection.Add("alias", ParameterDirection.Input, alias, DbType.String, true);
            collection.Add("ownerId", ParameterDirection.Input, ownerId, DbType.Int32);
            collection.Add("active", ParameterDirection.Input, active, DbType.Boolean);
            collection.Add("description", ParameterDirection.Input, description, DbType.String, true);
            collection.Add("versionControl", ParameterDirection.Input, versionControl, DbType.Boolean);
            collection.Add("appTypeId", ParameterDirection.Input, appTypeId, DbType.Int32);
            collection.Add("fulltext", ParameterDirection.Input, fulltextEnable, DbType.Boolean, true);
            collection.Add("cCursor", ParameterDirection.Output, null, DbType.Object);

            /// Abrindo a conexao
            var fenbetoConnection = this.ConnectionHelper.FenbetoConnection;
            fenbetoConnection.Open();
            // The return value of Execute is ignored and the saved id is read from the output
            // parameter "id" instead. A DBNull there becomes an empty string through ToString, so
            // in that case the id passed in is kept.
            fenbetoConnection.Execute<int?>(id, "p_Application", "spSaveApplication", collection);

            /// Capturando o id
            if (fenbetoConnection.OutputParameters.Count > 0 && !string.IsNullOrEmpty(fenbetoConnection.OutputParameters["id"].Value.ToString()))
                id = Fenbeto.Econtent.Ecm.Library.Helper.ExtendsHelper.ToInt(fenbetoConnection.OutputParameters["id"].Value.ToString());

            /// Fechando a conexao
            fenbetoConnection.Close();

            // If id was null on entry and no id came back, id.Value throws
            // InvalidOperationException.
            return id.Value;
        }

        /// <summary>
        /// Runs the given text directly with no parameter collection. The int result is discarded.
        /// </summary>
        public void ExecuteScript(string script)
        {
            /// Variaveis
            int result = 0;

            /// Abrindo a conexao
            var fenbetoConnection = this.ConnectionHelper.FenbetoConnection;
            fenbetoConnection.Open();
            fenbetoConnection.Execute<int>(result, script);
            fenbetoConnection.Close();
        }

        /// <summary>
        /// Procedure to attach one or more documents
        /// </summary>
        /// <param name="applicationId">The application id</param>
        /// <param name="documentTypeId">The document type id</param>
        /// <param name="userLogin">The user login</param>
        public void AddDocumentType(int applicationId, int documentTypeId, string userLogin)
        {
            /// Call AddDocumentType
            this.AddDocumentType(applicationId, documentTypeId, null, userLogin);
        }

        /// <summary>
        /// Procedure to attach one or more document groups
        /// </summary>
        /// <param name="applicationId">The application id</param>
        /// <param name="documentGroupId">The document group id</param>
        /// <param name="userLogin">The user login</param>
        public void AddDocumentTypeOfGroup(int applicationId, int documentGroupId, string userLogin)
        {
            /// Call AddDocumentType
            this.AddDocumentType(applicationId, null, documentGroupId, userLogin);
        }

        /// <summary>
        /// Procedure to attach one or more documents or document groups
        /// </summary>
        /// <param name="applicationId">The application id</param>
        /// <param name="documentTypeId">The document type id</param>
        /// <param name="documentGroupId">The document group id</param>
        /// <param name="userLogin">The user login</param>
        private void AddDocumentType(int applicationId, int? documentTypeId, int? documentGroupId, string userLogin)
        {
            /// Variavel que vai receber a colecao de parametros
            ParameterCollection collection = new ParameterCollection();
            // The public overloads pass exactly one of documentTypeId and documentGroupId, leaving
            // the other null.
            collection.Add("documentTypeId", ParameterDirection.Input, documentTypeId, DbType.Int32, true);
            collection.Add("documentGroupId", ParameterDirection.Input, documentGroupId, DbType.Int32, true);
            collection.Add("applicationId", ParameterDirection.Input, applicationId, DbType.String);
            collection.Add("userLogin", ParameterDirection.Input, userLogin, DbType.String);

            /// Abrindo a conexao
            var fenbetoConnection = this.ConnectionHelper.FenbetoConnection;
            fenbetoConnection.Open();
            fenbetoConnection.Execute<int>(0, "p_Application", "spAppAddDocType", collection);

            /// Fechando a conexao
            fenbetoConnection.Close();
        }

        /// <summary>
        /// Procedure to detach one or more documents
        /// </summary>
        /// <param name="applicationId">The application Id</param>
        /// <param name="documentTypeId">The document type id</param>
        public void RemoveDocumentType(int applicationId, int documentTypeId)
        {
            /// Call RemoveDocumentType
            this.RemoveDocumentType(applicationId, documentTypeId, null);
        }

        /// <summary>
        /// Procedure to detach one or more document groups
        /// </summary>
        /// <param name="applicationId">The application id</param>
        /// <param name="documentGroupId">The document group id</param>
        public void RemoveDocumentTypeOfGroup(int applicationId, int documentGroupId)
        {
            /// Call RemoveDocumentType
            this.RemoveDocumentType(applicationId, null, documentGroupId);
        }

        /// <summary>
        /// Procedure to detach one or more documents or document groups
        /// </summary>
        /// <param name="applicationId">The application id</param>
        /// <param name="documentTypeId">The document type id</param>
        /// <param name="documentGroupId">The document group id</param>
        private void RemoveDocumentType(int applicationId, int? documentTypeId, int? documentGroupId)
        {
            /// Variavel que vai receber a colecao de parametros
            ParameterCollection collection = new ParameterCollection();
            // The public overloads pass exactly one of documentTypeId and documentGroupId, leaving
            // the other null.
            collection.Add("documentTypeId", ParameterDirection.Input, documentTypeId, DbType.Int32, true);
            collection.Add("documentGroupId", ParameterDirection.Input, documentGroupId, DbType.Int32, true);
            collection.Add("applicationId", ParameterDirection.Input, applicationId, DbType.String);

            /// Abrindo a conexao
            var fenbetoConnection = this.ConnectionHelper.FenbetoConnection;
            fenbetoConnection.Open();
            fenbetoConnection.Execute<int>(0, "p_Application", "spAppDelDocType", collection);

            /// Fechando a conexao
            fenbetoConnection.Close();
        }

        /// <summary>
        /// Verify if document return any occurrence in table Document with help the document Type id and application code.
        /// </summary>
        /// <param name="applicationCode">The application code</param>
        /// <param name="documentTypeId">The document type id</param>
        /// <returns>True if any document exists</returns>
        public bool HasDocumentToDocumentType(string applicationCode, int documentTypeId)
        {
            // Variavel que vai receber a colecao de parametros
            ParameterCollection collection = new ParameterCollection();
            collection.Add("documentTypeId", ParameterDirection.Input, documentTypeId, DbType.Int32);
            collection.Add("applicationCode", ParameterDirection.Input, applicationCode, DbType.String);

            /// Opening Connection
            var fenbetoConnection = this.ConnectionHelper.FenbetoConnection;
            fenbetoConnection.Open();

            DataTable returnTable = null;

            returnTable = fenbetoConnection.Execute<DataTable>(returnTable, "p_Application", "spGetCountApplicationDoctype", collection);
            fenbetoConnection.Close();

            // The first column of the first row is read as a number, so 3 gives true and 0 gives
            // false. An empty table makes Rows[0] throw IndexOutOfRangeException.
            return returnTable.Rows[0][0].ToString().ToInt() > 0;
        }
        #endregion
    }
}
