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
    /// Data access para el tipo DocumentGroup
    /// </summary>
    public class DocumentGroupDataAccess : BaseDataAccess, IDocumentGroupDataAccess
    {
        /// <summary>
        /// Constructor parametrizado
        /// </summary>
        /// <param name="connectionHelper">ConnectionHelper</param>
        public DocumentGroupDataAccess(IConnectionHelper connectionHelper)
            : base(connectionHelper)
        {
        }

        /// <summary>
        /// Obtiene un group doc por su id
        /// </summary>
        /// <param name="id">Id del DocumentGroup</param>
        /// <param name="resultType">resultType</param>
        /// <returns>DataTable con el group doc solicitado</returns>
        public DataTable Get(int id, ResultType resultType)
        {
            // The total count from the full overload is not needed for a lookup by id, so it is
            // thrown away.
            int count;
            // The numeric id is sent as text because the full overload takes it as a string. Every
            // other filter stays null, there is no paging or ordering, and showGlobal is true.
            return Get(id.ToString(), null, null, null, null, null, null, null, null, out count, null, resultType, null, null, true, null, null);
        }

        /// <summary>
        /// A partir de varios parámetros obtiene un document group
        /// </summary>
        /// <param name="id">Id del grupo documental</param>
        /// <param name="name">Nombre del grupo documental</param>
        /// <param name="applicationId">Id aplicación</param>
        /// <param name="currentUserId">Id usuario</param>
        /// <param name="resultType">Tipo de resultado</param>
        /// <returns>DataTable con los documentGroups que cumplen con las condiciones</returns>
        public DataTable Get(string id, string name, int? applicationId, int? currentUserId, ResultType resultType)
        {
            int count;
            // This runs the same query as the full overload, filtered only by id, name,
            // application and user. There is no paging or ordering, and global groups are
            // included.
            return Get(id, name, null, null, null, null, applicationId, null, null, out count, currentUserId, resultType, null, null, true, null, null);
        }

        /// <summary>
        /// A partir de varios parámetros obtiene un document group
        /// </summary>
        /// <param name="id">Id del grupo documental</param>
        /// <param name="name">Nombre del grupo documental</param>
        /// <param name="groupCompAlias">Company alias del grupo</param>
        /// <param name="docTypeId">Id tipo de documento</param>
        /// <param name="docTypeName">Nombre del tipo de documento</param>
        /// <param name="typeCompAlias">Company alias del tipo de documento</param>
        /// <param name="applicationId">Id aplicación</param>
        /// <param name="startRow">Fila inicio</param>
        /// <param name="endRow">Fila final</param>
        /// <param name="count">Cantidad de registros</param>
        /// <param name="currentUserId">Id usuario</param>
        /// <param name="resultType">Tipo de resultado</param>
        /// <param name="compId">Id de compañia</param>
        /// <param name="permissionName">Nombre de permiso</param>
        /// <param name="showGlobal">Mostrar global</param>
        /// <returns>DataTable con los documentGroups que cumplen con las condiciones</returns>
        public DataTable Get(string id, string name, string groupCompAlias, int? docTypeId, string docTypeName, string typeCompAlias, int? applicationId, int? startRow, int? endRow, out int count, int? currentUserId, ResultType resultType, int? compId, string permissionName, bool showGlobal, string orderBy, string sortDir)
        {
            // count is an out parameter, so it is set before anything else to cover every path.
            count = 0;
            DataTable result = null;
            var parameterCollection = new ParameterCollection();

            // Every filter is added even when its value is null, so the procedure always gets the
            // full parameter list.
            parameterCollection.Add("documentGroupId", System.Data.ParameterDirection.Input, id, DbType.String, true);
            parameterCollection.Add("documentGroupName", System.Data.ParameterDirection.Input, name, DbType.String, true);
            parameterCollection.Add("groupCompanyAlias", System.Data.ParameterDirection.Input, groupCompAlias, DbType.String, true);
            parameterCollection.Add("documentTypeId", System.Data.ParameterDirection.Input, docTypeId, DbType.String, true);
            parameterCollection.Add("documentTypeName", System.Data.ParameterDirection.Input, docTypeName, DbType.String, true);
            parameterCollection.Add("typeCompanyAlias", System.Data.ParameterDirection.Input, typeCompAlias, DbType.String, true);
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

            // "detailed" is added only for ResultType.Detailed. For any other result type the
            // parameter is left out entirely, not sent as false.
            if (resultType == ResultType.Detailed)
            {
                parameterCollection.Add("detailed", System.Data.ParameterDirection.Input, true, DbType.Boolean, true);
            }

            // This method takes its own connection from the helper and opens and closes it itself.
            // No connection is shared with the caller.
            var connection = base.ConnectionHelper.FenbetoConnection;

            connection.Open();

            result = connection.Execute<DataTable>(result, new Procedure("p_DocumentGroup", "spGetDocumentGroup", parameterCollection));

            // The count comes from the TOTALRECORDS column of the first row. A null or empty
            // result gives 0, and a DBNull cell makes Convert.ToInt32 throw InvalidCastException.
            count = result != null && result.Rows.Count > 0 ? Convert.ToInt32(result.Rows[0]["TOTALRECORDS"]) : 0;

            connection.Close();

            return result;
        }

        /// <summary>
        /// Obtiene el Id del document groupo por nombre
        /// </summary>
        /// <param name="name">Nombre del grupo documental</param>
        /// <param name="compId">compañia id</param>
        /// <returns>Id del document group solicitado</returns>
        public int GetDocumentGroupId(string name, int? compId)
        {
            // 0 is returned when the procedure gives back no row, so callers read 0 as "not
            // found".
            int result = 0;
            var parameterCollection = new ParameterCollection();

            parameterCollection.Add("name", System.Data.ParameterDirection.Input, name, DbType.String, false);
            // A null compId is sent as DBNull.Value explicitly. The object cast lets both branches
            // of the conditional share a type.
            parameterCollection.Add("compId", System.Data.ParameterDirection.Input, compId.HasValue ? compId : (object)DBNull.Value, DbType.Int32, true);

            var connection = base.ConnectionHelper.FenbetoConnection;

            connection.Open();

            DataTable dt = new DataTable();

            // This Execute overload takes the package and procedure names directly instead of a
            // Procedure object.
            dt = connection.Execute<DataTable>(dt, "p_DocumentGroup", "spGetDocumentGroupId", parameterCollection);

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
        /// Verifica si existe un grupo documental, buscando por nombre
        /// </summary>
        /// <param name="name">Name del DocumentGroup</param>
        /// <param name="userId">Id del usuario</param>
        /// <param name="permissionName">Name del permiso a buscar</param>
        /// <returns>Devuelve si existe el grupo documental</returns>
        public bool CheckExists(string name, int? compId, int userId, string permissionName)
        {
            DataTable result = null;
            var parameterCollection = new ParameterCollection();

            parameterCollection.Add("documentGroupName", System.Data.ParameterDirection.Input, name, DbType.String, false);
            parameterCollection.Add("compId", System.Data.ParameterDirection.Input, compId.HasValue ? compId : (object)DBNull.Value, DbType.Int32, true);
            parameterCollection.Add("userId", System.Data.ParameterDirection.Input, userId, DbType.Int32, true);
            parameterCollection.Add("permissionName", System.Data.ParameterDirection.Input, permissionName, DbType.String, true);

            var connection = base.ConnectionHelper.FenbetoConnection;

            // A new table is passed in as the target of Execute, and the returned table replaces
            // it.
            result = new DataTable();

            connection.Open();

            result = connection.Execute<DataTable>(result, "p_DocumentGroup", "spCheckGroupDocExistis", parameterCollection);

            connection.Close();
            // This is true only when a row comes back and its first cell converts to a number
            // greater than 0. An empty result gives false.
            return result.Rows.Count > 0 && ExtendsHelper.ToInt(result.Rows[0][0].ToString()) > 0;
        }

        /// <summary>
        /// Guarda un group document
        /// </summary>
        /// <param name="id">Nullable. Id del grupo documental. null para insert</param>
        /// <param name="name">Nombre del grupo documnetal</param>
        /// <param name="description">Descripción del grupo documental</param>
        /// <param name="userLogin">userLogin de base de datos</param>
        /// <param name="compId">compañia id</param>
        public int Save(int? id, string name, string description, string userLogin, int? compId, IFenbetoConnection connection)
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
            parameterCollection.Add("description", System.Data.ParameterDirection.Input, description, DbType.String, true);
            parameterCollection.Add("userLogin", System.Data.ParameterDirection.Input, userLogin, DbType.String, false);
            parameterCollection.Add("compId", System.Data.ParameterDirection.Input, compId, DbType.Int32, false);

            if (localConnection)
            {
                connection = base.ConnectionHelper.FenbetoConnection;

                connection.Open();
            }

            connection.Execute<int>(result, new Procedure("p_DocumentGroup", "spSaveDocumentGroup", parameterCollection));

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
        /// Guarda un group document
        /// </summary>
        /// <param name="id">Nullable. Id del grupo documental. null para insert</param>
        /// <param name="name">Nombre del grupo documnetal</param>
        /// <param name="description">Descripción del grupo documental</param>
        /// <param name="userLogin">userLogin de base de datos</param>
        /// <param name="compId">compañia id</param>
        public int Save(int? id, string name, string description, string userLogin, int? compId)
        {
            // Passing null for the connection makes Save open and close its own.
            return this.Save(id, name, description, userLogin, compId, null);
        }

        /// <summary>
        /// Guarda un group document
        /// </summary>
        /// <param name="name">Nombre del grupo documnetal</param>
        /// <param name="description">Descripción del grupo documental</param>
        /// <param name="userLogin">userLogin de base de datos</param>
        /// <param name="compId">compañia id</param>
        public int Save(string name, string description, string userLogin, int? compId)
        {
            // Because id is null, this overload always asks for an insert.
            return this.Save(null, name, description, userLogin, compId, null);
        }

        /// <summary>
        /// Elimina un group document
        /// </summary>
        /// <param name="id">Id del grupo documental.</param>
        public void Delete(int id)
        {
            var result = 0;
            var parameterCollection = new ParameterCollection();

            parameterCollection.Add("id", System.Data.ParameterDirection.Input, id, DbType.Int32, false);

            var connection = base.ConnectionHelper.FenbetoConnection;

            connection.Open();

            connection.Execute<int>(result, new Procedure("p_DocumentGroup", "spDelDocumentGroup", parameterCollection));

            connection.Close();
        }
    }
}
