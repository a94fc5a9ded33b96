/*
 * Reads and writes file records through stored procedures in the "p_File" package. Each method
 * opens and closes its own connection from ConnectionHelper. Get returns the raw table for one
 * file, GetUserImageProfile reduces its result to the FIL_RAWDATA text of the first row, and Save
 * inserts or updates a file and returns the id the procedure reports.
 */
using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Helpers;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Helper;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Application.DataAccess
{
    /// <summary>
    /// Implementa o acesso a dados da classe de File
    /// </summary>
    public class FileDataAccess : BaseDataAccess, IFileDataAccess
    {
        /// <summary>
        /// Construtor da classe
        /// </summary>
        /// <param name="connectionHelper">Parâmetro da conexão</param>
        public FileDataAccess(IConnectionHelper connectionHelper) : base(connectionHelper)
        {
        }

        /// <summary>
        /// Buscar um registro do File com base no Id específico
        /// </summary>
        /// <param name="id">File's Id</param>
        /// <returns>DataTable com um registro</returns>
        public DataTable Get(int id)
        {
            DataTable result = null;
            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("id", ParameterDirection.Input, id, DbType.Int32, false);
            parameters.Add("cCursor", ParameterDirection.Output, System.DBNull.Value, DbType.Object, false);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();

            result = connection.Execute<DataTable>(result, "p_File", "spGetFile", parameters);
            connection.Close();
            return result;
        }

        /// <summary>
        /// Returns the FIL_RAWDATA value of the first row as text. It returns an empty string when
        /// the table is null or has no rows, and a DBNull value also renders as an empty string
        /// through ToString.
        /// </summary>
        public string GetUserImageProfile(int userId)
        {
            DataTable dtInfoReturned = null;
            string imageInBase64 = string.Empty;

            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("userId", ParameterDirection.Input, userId, DbType.Int32, false);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();

            dtInfoReturned = connection.Execute<DataTable>(dtInfoReturned, "p_File", "spGetUserImageProfile", parameters);

            // The value is taken before Close, while the connection is still open.
            imageInBase64 = dtInfoReturned != null && dtInfoReturned.Rows.Count > 0 ? dtInfoReturned.Rows[0]["FIL_RAWDATA"].ToString() : string.Empty;
            connection.Close();

            return imageInBase64;
        }

        /// <summary>
        /// Salvar um novo arquivo ou atualizar um existente
        /// </summary>
        /// <param name="id">File's id</param>
        /// <param name="name">File's name</param>
        /// <param name="fileName">original filename</param>
        /// <param name="alias">Alias</param>
        /// <param name="rawData">Binary data</param>
        /// <returns>File id</returns>
        public int Save(int? id, string name, string fileName, string alias, string rawData, string userLogin)
        {
            ParameterCollection parameters = new ParameterCollection();
            // id is InputOutput. Null asks the procedure to insert, and an existing id asks it to
            // update.
            parameters.Add("id", ParameterDirection.InputOutput, id, DbType.Int32, true);
            parameters.Add("name", ParameterDirection.Input, name, DbType.String, false);
            parameters.Add("fileName", ParameterDirection.Input, fileName, DbType.String, false);
            parameters.Add("alias", ParameterDirection.Input, alias, DbType.String, true);
            parameters.Add("rawData", ParameterDirection.Input, rawData, DbType.String, false);
            parameters.Add("userLogin", ParameterDirection.Input, userLogin, DbType.String, false);
            parameters.Add("cCursor", ParameterDirection.Output, System.DBNull.Value, DbType.Object, false);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();

            // The id passed in is given as Execute's starting value, and Execute's return value is
            // discarded. id changes only through the output parameter below.
            connection.Execute<int?>(id, "p_File", "spSaveFile", parameters);

            // When no output id is reported, or it renders as an empty string, id keeps the value
            // passed in.
            if (connection.OutputParameters.Count > 0 && !string.IsNullOrEmpty(connection.OutputParameters["id"].Value.ToString()))
            {
                id = connection.OutputParameters["id"].Value.ToString().ToInt();
            }

            connection.Close();

            // Returns the reported id, or the one passed in when none is reported. For an insert
            // with a null id, the procedure must report an id, because calling Value on a null
            // int? throws InvalidOperationException.
            return id.Value;
        }

    }
}
