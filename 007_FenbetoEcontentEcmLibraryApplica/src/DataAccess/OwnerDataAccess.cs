using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Helpers;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Helper;
using System;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Application.DataAccess
{
    /// <summary>
    /// Implementa o acesso a dados da classe Owner
    /// </summary>
    public class OwnerDataAccess : BaseDataAccess, IOwnerDataAccess
    {
        /// <summary>
        /// Construtor da classe Owner
        /// </summary>
        /// <param name="connectionHelper">Parâmetro da conexão</param>
        public OwnerDataAccess(IConnectionHelper connectionHelper) : base(connectionHelper)
        {
        }

        /// <summary>
        /// Buscar um Proprietário com base no Id específico
        /// </summary>
        /// <param name="id">Id do Owner</param>
        /// <param name="companyId">Id da empresa</param>
        /// <param name="currentUserId">Id do uSuário corrente</param>
        /// <returns>DataTable com um registro</returns>
        public DataTable Get(int? id, int? companyId, Filter filter, out int? count, int? currentUserId, int? permissionId, bool? showActive, string orderBy, string sortDir, ResultType resultType)
        {
            // count is set first so that callers always get 0 when no rows are returned.
            count = 0;
            DataTable result = null;

            ParameterCollection parameters = new ParameterCollection();
            // Unlike the company lookup, the owner and company ids go as direct parameters instead
            // of through a Filter. Either one may be null.
            parameters.Add("ownerId", ParameterDirection.Input, id, DbType.Int32, true);
            parameters.Add("companyId", ParameterDirection.Input, companyId, DbType.Int32, true);
            // The filter only supplies the page range here. When it is null, both startRow and
            // endRow are sent as null.
            parameters.Add("startRow", ParameterDirection.Input, filter?.StartRow, DbType.Int32, true);
            parameters.Add("endRow", ParameterDirection.Input, filter?.EndRow, DbType.Int32, true);
            // The detailed flag is true only for ResultType.Detailed. Any other result type sends
            // false.
            parameters.Add("detailed", ParameterDirection.Input, resultType == ResultType.Detailed ? true : false, DbType.Int32, true);
            parameters.Add("showActive", ParameterDirection.Input, showActive, DbType.Boolean, true);
            parameters.Add("currentUserId", ParameterDirection.Input, currentUserId, DbType.Int32, true);
            parameters.Add("permissionId", ParameterDirection.Input, permissionId, DbType.Int32, true);
            parameters.Add("orderBy", ParameterDirection.Input, orderBy, DbType.String, true);
            parameters.Add("sortDir", ParameterDirection.Input, sortDir, DbType.String, true);
            parameters.Add("cCursor", ParameterDirection.Output, null, DbType.Object, false);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            result = connection.Execute<DataTable>(result, "p_Owner", "spGetOwners", parameters);
            // The total comes from TOTALRECORDS on the first row, so it can be larger than the
            // rows in the current page. A null or empty result gives 0.
            count = result != null && result.Rows.Count > 0 ? Convert.ToInt32(result.Rows[0]["TOTALRECORDS"]) : 0;
            connection.Close();

            return result;
        }

        /// <summary>
        /// Retornar a quantidade de relacionamentos desse Owner, com todas as tabelas dependentes dessa
        /// Essa consulta auxilia na hora da exclusão
        /// </summary>
        /// <param name="id">Id do Owner</param>
        /// <returns>DataTable</returns>
        public DataTable GetRelationsCount(int id)
        {
            // The method always uses its own connection. The dependent-record counts it returns
            // are what a delete decision relies on.
            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("ownerId", ParameterDirection.Input, id, DbType.Int32, true);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();

            DataTable result = null;
            result = connection.Execute<DataTable>(result, "p_Owner", "spGetOwnerRelationCount", parameters);

            connection.Close();
            return result;
        }

        /// <summary>
        /// Salvar um Owner
        /// </summary>
        /// <param name="id">Id do Owner sendo alterada</param>
        /// <param name="compId">Id da empresa</param>
        /// <param name="name">Nome do Owner</param>
        /// <param name="alias">Alias do Owner</param>
        /// <param name="registration">Registraion Owner (number)</param>
        /// <param name="typeId">Owner type</param>
        /// <returns>Código da Owner que passou pelo processamento</returns>
        public int Save(int? id, int compId, string name, string alias, string registration, int typeId, IFenbetoConnection connection)
        {
            // A null connection is opened and closed here. A supplied connection must be open, and
            // it is left open so the owner save can share the caller's connection.
            bool createConnection = connection == null;

            ParameterCollection parameters = new ParameterCollection();
            // A null id inserts an owner. Whatever value the procedure writes back into this
            // InputOutput parameter is returned.
            parameters.Add("id", ParameterDirection.InputOutput, id, DbType.Int32, true);
            parameters.Add("compId", ParameterDirection.Input, compId, DbType.Int32, false);
            parameters.Add("name", ParameterDirection.Input, name, DbType.String, false);
            parameters.Add("alias", ParameterDirection.Input, alias, DbType.String, false);
            parameters.Add("registration", ParameterDirection.Input, registration, DbType.String, false);
            parameters.Add("typeId", ParameterDirection.Input, typeId, DbType.Int32, false);

            int result = 0;

            if (createConnection)
            {
                connection = ConnectionHelper.FenbetoConnection;
                connection.Open();
            }

            connection.Execute<Int32>(result, "p_Owner", "spSaveOwner", parameters);

            // result stays 0 when no output parameters come back or when the id output is DBNull,
            // which ToString turns into an empty string.
            if (connection.OutputParameters.Count > 0 && !string.IsNullOrEmpty(connection.OutputParameters["id"].Value.ToString()))
            {
                result = connection.OutputParameters["id"].Value.ToString().ToInt();
            }

            if (createConnection)
            {
                connection.Close();
            }

            return result;
        }

        /// <summary>
        /// Ativar / Desativar um Owner
        /// </summary>
        /// <param name="id">Id do Owner</param>
        /// <param name="disabled">Indica se o Owner está desativado ou não</param>
        /// <param name="connection">FENBETO Connection</param>
        public void Disabled(int id, bool disabled, IFenbetoConnection connection)
        {
            // The same connection ownership applies: it is created and closed only when the caller
            // passes null.
            bool createConnection = connection == null;

            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("id", ParameterDirection.Input, id, DbType.Int32, false);
            parameters.Add("disabled", ParameterDirection.Input, disabled, DbType.Boolean, false);

            if (createConnection)
            {
                connection = ConnectionHelper.FenbetoConnection;
                connection.Open();
            }

            int result = 0;
            // spDisabledOwner is called through p_Company, unlike the other owner procedures,
            // which go through p_Owner.
            connection.Execute<Int32>(result, "p_Company", "spDisabledOwner", parameters);

            if (createConnection)
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Excluir um Owner
        /// </summary>
        /// <param name="id">Id do Owner que será deletado</param>
        public void Delete(int id, IFenbetoConnection connection)
        {
            // A null connection is created, opened and closed here. A supplied connection is used
            // as is and left open.
            bool createConnection = connection == null;

            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("id", ParameterDirection.Input, id, DbType.Int32, false);

            int result = 0;

            if (createConnection)
            {
                connection = ConnectionHelper.FenbetoConnection;
                connection.Open();
            }

            // The procedure's return value is not used. Success is only the absence of an
            // exception.
            connection.Execute<int>(result, "p_Owner", "spDelOwner", parameters);

            if (createConnection)
            {
                connection.Close();
            }
        }
    }
}
