using System;
using System.Data;
using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Helpers;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.Application.DataAccess
{
    /// <summary>
    /// Data access para el tipo DocumentType
    /// </summary>
    public class DocumentTypeDataAccess : BaseDataAccess, IDocumentTypeDataAccess
    {
        /// <summary>
        /// Constructor parametrizado
        /// </summary>
        /// <param name="connectionHelper">ConnectionHelper</param>
        public DocumentTypeDataAccess(IConnectionHelper connectionHelper)
            : base(connectionHelper)
        {
        }

        /// <summary>
        /// Obtiene un document type por su Id
        /// </summary>
        /// <param name="id">Id del DocumentType</param>
        /// <param name="resultType">resultType</param>
        /// <returns>DataTable con el document type solicitado</returns>
        public DataTable Get(int id, ResultType resultType)
        {
            // The total count is not needed for a lookup by id, so it is thrown away.
            int count;
            // The numeric id is sent as text to match the string id of the full overload. All
            // other filters stay null, there is no paging or ordering, and showGlobal is true.
            return Get(id.ToString(), null, null, null, null, null, null, out count, null, resultType, null, null, true, null, null);
        }

        /// <summary>
        /// A partir de varios parámetros obtiene un document type
        /// </summary>
        /// <param name="id">Id del documento</param>
        /// <param name="name">Nombre del documento</param>
        /// <param name="applicationId">Id aplicación</param>
        /// <param name="currentUserId">Id usuario</param>
        /// <param name="resultType">Tipo de resultado</param>
        /// <returns>DataTable con los documentTypes que cumplen con las condiciones</returns>
        public DataTable Get(string id, string name, string companyAlias, int? documentGroupId, int? applicationId, int? currentUserId, ResultType resultType)
        {
            int count;
            // This runs the full query filtered by id, name, company alias, group, application and
            // user. compId and permissionName stay null, there is no paging or ordering, and
            // global types are included.
            return Get(id, name, companyAlias, documentGroupId, applicationId, null, null, out count, currentUserId, resultType, null, null, true, null, null);
        }

        /// <summary>
        /// A partir de varios parámetros obtiene un document type
        /// </summary>
        /// <param name="id">Id del documento</param>
        /// <param name="name">Nombre del documento</param>
        /// <param name="applicationId">Id aplicación</param>
        /// <param name="startRow">Fila inicio</param>
        /// <param name="endRow">Fila final</param>
        /// <param name="count">Cantidad de registros</param>
        /// <param name="currentUserId">Id usuario</param>
        /// <param name="resultType">Tipo de resultado</param>
        /// <param name="orderBy">Campo de orden</param>
        /// <param name="sortDir">Dirección de la ordenación</param>
        /// <returns>DataTable con los documentTypes que cumplen con las condiciones</returns>
        public DataTable Get(string id, string name, string companyAlias, int? documentGroupId, int? applicationId, int? startRow, int? endRow, out int count, int? currentUserId, ResultType resultType, int? compId, string permissionName, bool showGlobal, string orderBy, string sortDir)
        {
            // count is an out parameter, so it is set first to cover every path, including a null
            // result.
            count = 0;
            DataTable result = null;
            var parameterCollection = new ParameterCollection();

            // Every filter is added even when null, so the procedure always gets the same
            // parameter list.
            parameterCollection.Add("documentTypeId", System.Data.ParameterDirection.Input, id, DbType.String, true);
            parameterCollection.Add("documentTypeName", System.Data.ParameterDirection.Input, name, DbType.String, true);
            parameterCollection.Add("companyAlias", System.Data.ParameterDirection.Input, companyAlias, DbType.String, true);
            parameterCollection.Add("documentGroupId", System.Data.ParameterDirection.Input, documentGroupId, DbType.Int32, true);
            parameterCollection.Add("applicationId", System.Data.ParameterDirection.Input, applicationId, DbType.Int32, true);
            parameterCollection.Add("userId", System.Data.ParameterDirection.Input, currentUserId, DbType.Int32, true);
            parameterCollection.Add("compId", System.Data.ParameterDirection.Input, compId, DbType.Int32, true);
            parameterCollection.Add("permissionName", System.Data.ParameterDirection.Input, permissionName, DbType.String, true);
            // showGlobal is a plain bool, so it is always sent as true or false and never null.
            parameterCollection.Add("showGlobal", System.Data.ParameterDirection.Input, showGlobal, DbType.Boolean, true);
            parameterCollection.Add("startRow", System.Data.ParameterDirection.Input, startRow, DbType.Int32, true);
            parameterCollection.Add("endRow", System.Data.ParameterDirection.Input, endRow, DbType.Int32, true);
            parameterCollection.Add("orderBy", System.Data.ParameterDirection.Input, orderBy, DbType.String, true);
            parameterCollection.Add("sortDir", System.Data.ParameterDirection.Input, sortDir, DbType.String, true);

            // "detailed" is added only for ResultType.Detailed. Otherwise the parameter is left
            // out, not sent as false.
            if (resultType == ResultType.Detailed)
            {
                parameterCollection.Add("detailed", System.Data.ParameterDirection.Input, true, DbType.Boolean, true);
            }

            var connection = base.ConnectionHelper.FenbetoConnection;

            connection.Open();

            result = connection.Execute<DataTable>(result, new Procedure("p_DocumentType", "spGetDocumentType", parameterCollection));

            // The count comes from the TOTALRECORDS column of the first row. A null or empty
            // result gives 0, and a DBNull cell makes Convert.ToInt32 throw InvalidCastException.
            count = result != null && result. Rows.Count > 0 ? Convert.ToInt32(result.Rows[0]["TOTALRECORDS"]) : 0;

            connection.Close();

            return result;
        }

        /// <summary>
        /// A partir de varios parámetros obtiene un document type
        /// </summary>
        /// <param name="command">Command de los tipos de documentos</param>
        /// <param name="companyId">Id de la compañia</param>
        /// <returns>DataTable con los documentTypes que cumplen con las condiciones</returns>
        public DataTable GetByCommand(string command, int companyId)
        {
            DataTable result = null;
            var parameterCollection = new ParameterCollection();

            parameterCollection.Add("command", System.Data.ParameterDirection.Input, command, DbType.String, true);
            parameterCollection.Add("compId", System.Data.ParameterDirection.Input, companyId, DbType.String, true);

            var connection = base.ConnectionHelper.FenbetoConnection;

            connection.Open();

            // Unlike the paged Get, no count is derived here, and the table is returned as the
            // procedure gave it.
            result = connection.Execute<DataTable>(result, new Procedure("p_DocumentType", "spGetDocTypeByCommand", parameterCollection));

            connection.Close();

            return result;
        }

        /// <summary>
        /// Obtiene el Id del DocumentType basado en parámetros
        /// </summary>
        /// <param name="groupDocId">Id grupo documental</param>
        /// <param name="docTypeName">Nombre tipo documental</param>
        public int GetDocumentTypeId(int groupDocId, string docTypeName, int? compId)
        {
            // 0 is returned when no row comes back, so callers read 0 as "not found".
            int result = 0;

            DataTable dt = null;

            var parameterCollection = new ParameterCollection();

            parameterCollection.Add("groupDocId", System.Data.ParameterDirection.Input, groupDocId, DbType.Int32, false);
            parameterCollection.Add("docTypeName", System.Data.ParameterDirection.Input, docTypeName, DbType.String, true);
            // Here compId is passed as the nullable value itself, not turned into DBNull.Value
            // first.
            parameterCollection.Add("compId", System.Data.ParameterDirection.Input, compId, DbType.Int32, true);

            var connection = base.ConnectionHelper.FenbetoConnection;

            connection.Open();

            // This Execute overload takes the package and procedure names directly instead of a
            // Procedure object.
            dt = connection.Execute<DataTable>(dt, "p_DocumentType", "spGetDocumentTypeId", parameterCollection);

            connection.Close();

            if (dt.Rows.Count > 0)
            {
                // Only the first column of the first row is used. It goes through its string form
                // before ExtendsHelper.ToInt.
                result = ExtendsHelper.ToInt(dt.Rows[0][0].ToString());
            }

            return result;
        }

        /// <summary>
        /// Verifica si existe un tipo de documento en base a determinados criterios
        /// </summary>
        /// <param name="groupDocId">ID del grupo documental de DOCU_GROUPS_DOCS</param>
        /// <param name="docTypeName">Name del documento tipo</param>
        /// <param name="userId">Id del usuario</param>
        /// <returns>Devuelve si existe el documento tipo</returns>
        public bool CheckExistsDocType(int groupDocId, string docTypeName, int? userId, int? compId)
        {
            var parameterCollection = new ParameterCollection();

            parameterCollection.Add("groupDocId", System.Data.ParameterDirection.Input, groupDocId, DbType.Int32, false);
            parameterCollection.Add("docTypeName", System.Data.ParameterDirection.Input, docTypeName, DbType.String, true);
            parameterCollection.Add("userId", System.Data.ParameterDirection.Input, userId, DbType.Int32, true);
            parameterCollection.Add("compId", System.Data.ParameterDirection.Input, compId, DbType.Int32, true);
            var connection = base.ConnectionHelper.FenbetoConnection;
            DataTable dt = null;
            connection.Open();

            dt = connection.Execute<DataTable>(dt, "p_DocumentType", "spCheckDocTypeExists", parameterCollection);

            connection.Close();

            // This is true only when a row comes back and its first cell converts to a number
            // greater than 0. An empty result gives false.
            return dt.Rows.Count > 0 && ExtendsHelper.ToInt(dt.Rows[0][0].ToString()) > 0;
        }

        /// <summary>
        /// Obtiene las relaciones entre tipos de documento y aplicaciones
        /// </summary>
        /// <param name="companyId">Company Id</param>
        /// <param name="ownerId">Owner Id</param>
        /// <param name="applicationId">Application Id</param>
        /// <returns>DataTable con las relaciones</returns>
        public DataTable GetDocTypeApplicationRelations(int? companyId, int? ownerId, int? applicationId)
        {
            DataTable result = null;
            var parameterCollection = new ParameterCollection();

            // All three filters are optional and are sent even when null.
            parameterCollection.Add("companyId", System.Data.ParameterDirection.Input, companyId, DbType.Int32, true);
            parameterCollection.Add("ownerId", System.Data.ParameterDirection.Input, ownerId, DbType.Int32, true);
            parameterCollection.Add("applicationId", System.Data.ParameterDirection.Input, applicationId, DbType.Int32, true);

            var connection = base.ConnectionHelper.FenbetoConnection;

            connection.Open();

            // This procedure belongs to the p_Queue package, not p_DocumentType like the rest of
            // this class.
            result = connection.Execute<DataTable>(result, "p_Queue", "spGetDocTypeApplicationRelations", parameterCollection);

            connection.Close();

            return result;
        }

        /// <summary>
        /// Obtiene el count de los registros relacionados con el tipo de documento
        /// </summary>
        /// <param name="id">Id del tipo de documento</param>
        /// <returns>Cantidad de registros relacionados</returns>
        public int GetCountRelated(int id)
        {
            DataTable result = null;
            var parameterCollection = new ParameterCollection();

            // The id is sent as text even though the method takes an int.
            parameterCollection.Add("docTypeId", System.Data.ParameterDirection.Input, id, DbType.String, true);
            var connection = base.ConnectionHelper.FenbetoConnection;

            connection.Open();

            result = connection.Execute<DataTable>(result, new Procedure("p_DocumentType", "spGetRelatedDocType", parameterCollection));

            // The related-record count comes from the COUNT column of the first row. A null or
            // empty result gives 0, and a DBNull cell makes Convert.ToInt32 throw
            // InvalidCastException.
            int count = result != null && result.Rows.Count > 0 ? Convert.ToInt32(result.Rows[0]["COUNT"]) : 0;

            connection.Close();

            return count;
        }

        /// <summary>
        /// Guarda un document type
        /// </summary>
        /// <param name="id">Nullable. Id del tipo documental. null para insert</param>
        /// <param name="name">Nombre del tipo documental</param>
        /// <param name="command">Command del tipo documental</param>
        /// <param name="description">Descripción del tipo documental</param>
        /// <param name="documentGroupId">Id del DocGroup</param>
        /// <param name="userLogin">userLogin de base de datos</param>
        /// <param name="temporalityDay">Dias de temporalidad</param>
        /// <param name="compId">compañia id</param>
        public int Save(int? id, string name, string command, string description, int documentGroupId, string userLogin, int? temporalityDay, int? compId, IFenbetoConnection connection)
        {
            // A null connection means this method opens and closes its own. A connection passed in
            // is used as it is and never opened or closed here, so its caller owns its lifetime
            // and can run several saves on it.
            bool localConnection = connection == null;
            int result = 0;
            var parameterCollection = new ParameterCollection();

            // id is InputOutput. Null asks for an insert, and the stored id comes back through the
            // same parameter.
            parameterCollection.Add("id", System.Data.ParameterDirection.InputOutput, id, DbType.Int32, false);
            parameterCollection.Add("name", System.Data.ParameterDirection.Input, name, DbType.String, false);
            parameterCollection.Add("command", System.Data.ParameterDirection.Input, command, DbType.String, true);
            parameterCollection.Add("description", System.Data.ParameterDirection.Input, description, DbType.String, true);
            parameterCollection.Add("compId", System.Data.ParameterDirection.Input, compId, DbType.Int32, true);
            // documentGroupId is a plain int, so a type is always saved under a specific group.
            parameterCollection.Add("documentGroupId", System.Data.ParameterDirection.Input, documentGroupId, DbType.Int32, false);
            parameterCollection.Add("userLogin", System.Data.ParameterDirection.Input, userLogin, DbType.String, false);
            parameterCollection.Add("temporalityDay", System.Data.ParameterDirection.Input, temporalityDay, DbType.Int32, true);

            if (localConnection)
            {
                connection = base.ConnectionHelper.FenbetoConnection;
                connection.Open();
            }

            connection.Execute<int>(result,  new Procedure("p_DocumentType", "spSaveDocumentType", parameterCollection));

            // The stored id is read from the connection's OutputParameters after the call. The
            // cast needs a boxed int there, so a DBNull value throws InvalidCastException.
            if (connection.OutputParameters.Count > 0)
            {
                id = (int)connection.OutputParameters["id"].Value;
            }

            // Only a connection opened by this method is closed here.
            if (localConnection)
            {
                connection.Close();
            }

            // id.Value throws InvalidOperationException when id came in null and no output
            // parameter was returned.
            return id.Value;
        }

        /// <summary>
        /// Guarda un document type
        /// </summary>
        /// <param name="id">Nullable. Id del tipo documental. null para insert</param>
        /// <param name="name">Nombre del tipo documental</param>
        /// <param name="command">Command del tipo documental</param>
        /// <param name="description">Descripción del tipo documental</param>
        /// <param name="documentGroupId">Id del DocGroup</param>
        /// <param name="userLogin">userLogin de base de datos</param>
        /// <param name="temporalityDay">Dias de temporalidad</param>
        /// <param name="compId">compañia id</param>
        public int Save(int? id, string name, string command, string description, int documentGroupId, string userLogin, int? temporalityDay, int? compId)
        {
            // Passing null for the connection makes Save open and close its own.
            return Save(id, name, command, description, documentGroupId, userLogin, temporalityDay, compId, null);
        }

        /// <summary>
        /// Guarda un document type
        /// </summary>
        /// <param name="name">Nombre del tipo documental</param>
        /// <param name="command">Command del tipo documental</param>
        /// <param name="description">Descripción del tipo documental</param>
        /// <param name="documentGroupId">Id del DocGroup</param>
        /// <param name="userLogin">userLogin de base de datos</param>
        /// <param name="temporalityDay">Dias de temporalidad</param>
        /// <param name="compId">compañia id</param>
        public int Save(string name, string command, string description, int documentGroupId, string userLogin, int? temporalityDay, int? compId)
        {
            // Because id is null, this overload always asks for an insert and opens its own
            // connection.
            return Save(null, name, command, description, documentGroupId, userLogin, temporalityDay, compId, null);
        }

        /// <summary>
        /// Elimina un document type
        /// </summary>
        /// <param name="id">Id del tipo documental.</param>
        public void Delete(int id)
        {
            var result = 0;
            var parameterCollection = new ParameterCollection();

            parameterCollection.Add("id", System.Data.ParameterDirection.Input, id, DbType.Int32, false);

            var connection = base.ConnectionHelper.FenbetoConnection;

            connection.Open();

            connection.Execute<int>(result, new Procedure("p_DocumentType", "spDelDocumentType", parameterCollection));

            connection.Close();
        }

        /// <summary>
        /// Verifica si un document type está asociado a una aplicación
        /// </summary>
        /// <param name="id">Id del tipo documental.</param>
        /// <param name="applicationId">Id de la aplicación.</param>
        public bool CheckDocTypeApplicationRelated(int id, int applicationId)
        {
            DataTable result = null;
            var parameterCollection = new ParameterCollection();

            parameterCollection.Add("documentTypeId", System.Data.ParameterDirection.Input, id, DbType.Int32, true);
            parameterCollection.Add("applicationId", System.Data.ParameterDirection.Input, applicationId, DbType.Int32, true);

            var connection = base.ConnectionHelper.FenbetoConnection;

            connection.Open();

            result = connection.Execute<DataTable>(result, "p_DocumentType", "spGetDocumentTypeAssociate", parameterCollection);

            connection.Close();
            // This is true only when a row comes back and its first cell converts to a number
            // greater than 0. An empty result means the type is not associated.
            return result.Rows.Count > 0 && ExtendsHelper.ToInt(result.Rows[0][0].ToString()) > 0;
        }

        /// <summary>
        /// Obtiene los tipos de documentos por app
        /// </summary>
        /// <param name="appId">Id de la aplicación.</param>
        /// <param name="currentUserId">Id del usuario.</param>
        /// <param name="docTypeIds">Ids de los tipos de documentos.</param>
        public DataTable GetDocTypeByIds(int appId, int currentUserId, string docTypeIds)
        {
            DataTable result = null;
            var parameterCollection = new ParameterCollection();

            // These parameter names are sent exactly as written, in a different style from the
            // other methods in this class.
            parameterCollection.Add("APP_ID", System.Data.ParameterDirection.Input, appId, DbType.Int32, true);
            parameterCollection.Add("CurrentUserId", System.Data.ParameterDirection.Input, currentUserId, DbType.Int32, true);
            // All requested type ids travel in this one string, and the procedure reads them from
            // it.
            parameterCollection.Add("DocTypeIds", System.Data.ParameterDirection.Input, docTypeIds, DbType.String, true);

            var connection = base.ConnectionHelper.FenbetoConnection;

            connection.Open();

            result = connection.Execute<DataTable>(result, "p_DocumentType", "spGetDocumentTypeByIds", parameterCollection);

            connection.Close();

            return result;
        }
    }
}
