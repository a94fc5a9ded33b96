/*
 * Reads and writes companies and their home pages by filling a ParameterCollection and running
 * stored procedures in the "p_Company" package, using a connection taken from the inherited
 * ConnectionHelper. The read methods and Save open and close their own connection. Disabled,
 * Delete, SaveHomePage and DeletetHomePage accept an optional caller-supplied connection, and open
 * and close one of their own only when given null, so they can run inside a caller's sequence of
 * calls. Save writes the company and then records an insert or update entry through the injected
 * company log data access on the same still-open connection. Ids created or updated by a procedure
 * are read back from the connection's OutputParameters after execution.
 */
using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Helpers;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using Fenbeto.Econtent.Ecm.Library.Application.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Helper;
using System;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Application.DataAccess
{
    /// <summary>
    /// Implementa o acesso a dados da classe de Company
    /// </summary>
    public class CompanyDataAccess : BaseDataAccess, ICompanyDataAccess
    {
        #region Local Variables

        /// <summary>
        /// Log writer supplied through the constructor. Save hands it its own open connection, so
        /// the log row is written on that connection before it is closed.
        /// </summary>
        private readonly ICompanyLogDataAccess _companyLogDataAccess;

        #endregion

        /// <summary>
        /// Construtor da classe
        /// </summary>
        /// <param name="connectionHelper">Parâmetro da conexão</param>
        public CompanyDataAccess(IConnectionHelper connectionHelper, ICompanyLogDataAccess companyLogDataAccess) : base(connectionHelper)
        {
            _companyLogDataAccess = companyLogDataAccess;
        }

        /// <summary>
        /// Buscar um registro da Company com base no Id específico
        /// </summary>
        /// <param name="id">Company's Id</param>
        /// <param name="currentUserId">Current User Id</param>
        /// <returns>DataTable com um registro</returns>
        public DataTable Get(int? id, Filter filter, out int? count, int? currentUserId, int? permissionId, bool? showActive, string orderBy, string sortDir, ResultType resultType)
        {
            // count is an out parameter, so it is assigned before anything else. It stays 0 unless
            // rows come back.
            count = 0;
            DataTable result = null;

            if (filter == null)
            {
                // A null filter is replaced so the id can be added to it and Translate has
                // something to read. From here on, filter is never null, so the filter?. accesses
                // below always read real values.
                filter = new Filter(false);
            }

            if (id != null)
            {
                // The id is passed as a "companyId" filter entry rather than as its own parameter,
                // so Translate turns it into a parameter together with the caller's entries. For
                // example, id 7 adds companyId "7" to the filter.
                filter.Add("companyId", id.ToString());
            }

            // Builds the starting parameter collection from the filter entries, giving Translate
            // the CompanyEntity type. The fixed paging, sorting and permission parameters below
            // are appended to that collection.
            var parameters = FiltersHelper.Translate(typeof(CompanyEntity), filter);

            parameters.Add("startRow", ParameterDirection.Input, filter?.StartRow, DbType.Int32, true);
            parameters.Add("endRow", ParameterDirection.Input, filter?.EndRow, DbType.Int32, true);
            // The flag is true only for ResultType.Detailed and false for every other result type.
            // It is sent with DbType.Int32.
            parameters.Add("detailed", ParameterDirection.Input, resultType == ResultType.Detailed ? true : false, DbType.Int32, true);
            parameters.Add("showActive", ParameterDirection.Input, showActive, DbType.Boolean, true);
            parameters.Add("currentUserId", ParameterDirection.Input, currentUserId, DbType.Int32, false);
            parameters.Add("permissionId", ParameterDirection.Input, permissionId, DbType.Int32, true);
            parameters.Add("orderBy", ParameterDirection.Input, orderBy, DbType.String, true);
            parameters.Add("sortDir", ParameterDirection.Input, sortDir, DbType.String, true);
            // The output parameter cCursor is added last, after all the inputs, with no initial
            // value.
            parameters.Add("cCursor", ParameterDirection.Output, null, DbType.Object, false);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            result = connection.Execute<DataTable>(result, "p_Company", "spGetCompany", parameters);
            // The total comes from the TOTALRECORDS column of the first row, so every returned
            // page is expected to carry the overall total. For example, a page of 10 rows out of
            // 57 matches gives count 57. A null table or an empty one gives 0. The value is read
            // before the connection is closed.
            count = result != null && result.Rows.Count > 0 ? Convert.ToInt32(result.Rows[0]["TOTALRECORDS"]) : 0;
            connection.Close();

            return result;
        }

        /// <summary>
        /// Buscar a quantidade de relações da empresa (existem registros em outras tabelas dependentes da Company ?)
        /// </summary>
        /// <param name="id">Company's Id</param>
        /// <returns>DataTable</returns>
        public DataTable GetRelationsCount(int id)
        {
            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("companyId", ParameterDirection.Input, id, DbType.Int32, true);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();

            DataTable result = null;
            // The table is returned as it comes from the procedure; the caller reads the relation
            // counts from it.
            result = connection.Execute<DataTable>(result, "p_Company", "spGetCompanyRelationCount", parameters);

            connection.Close();
            return result;
        }
        
        /// <summary>
        /// Salvar uma empresa
        /// </summary>
        /// <param name="id">Company's Id</param>
        /// <param name="name">Company's Name</param>
        /// <param name="alias">Company's Alias</param>
        /// <param name="registration">Company's Registration</param>
        /// <param name="passwordMinLength">Minimal password length</param>
        /// <param name="passwordDaysExpire">How many days until the password expires</param>
        /// <param name="passwordMaxRetries">How many times the user can input an invalid password</param>
        /// <param name="lastPasswordsToCheck">How many passwords are considerede by the expiration system</param>
        /// <param name="fileId">The file's id with the company logo image</param>
        /// <param name="obligateUppercase">Indicates wether the password must have uppercase letters or not</param>
        /// <param name="obligateLowerCase">Indicates wether the password must have lower case letters or not</param>
        /// <param name="obligateNumber">Indicates wether the password must have numbers or not</param>
        /// <param name="obligateSpecial">Indicates wether the password must have special characters or not</param>
        /// <param name="passwordExpireWarningTime">Password expire warning prior days</param>
        /// <param name="userId">User's id</param>
        /// <param name="logInfo">Log data</param>
        /// <param name="xml">Serialized data stored in the log</param>
        /// <returns>Company id</returns>
        public int Save(int? id, string name, string alias, string registration, int passwordMinLength, int passwordDaysExpire, int passwordMaxRetries, int lastPasswordsToCheck, int? fileId, bool obligateUppercase, bool obligateLowerCase, bool obligateNumber, bool obligateSpecial, int passwordExpireWarningTime, int userId, CommonLogInformation logInfo, string xml)
        {
            ParameterCollection parameters = new ParameterCollection();

            // id is InputOutput. Null asks the procedure to insert, and an existing id asks it to
            // update; either way the procedure's id value is read back after execution.
            parameters.Add("id", ParameterDirection.InputOutput, id, DbType.Int32, true);
            parameters.Add("name", ParameterDirection.Input, name, DbType.String, false);
            parameters.Add("alias", ParameterDirection.Input, alias, DbType.String, false);
            parameters.Add("registration", ParameterDirection.Input, registration, DbType.String, true);
            parameters.Add("passwordMinLength", ParameterDirection.Input, passwordMinLength, DbType.Int32, false);
            parameters.Add("passwordDaysExpire", ParameterDirection.Input, passwordDaysExpire, DbType.Int32, false);
            parameters.Add("passwordMaxRetries", ParameterDirection.Input, passwordMaxRetries, DbType.Int32, false);
            parameters.Add("lastPasswordsToCheck", ParameterDirection.Input, lastPasswordsToCheck, DbType.Int32, false);
            parameters.Add("fileId", ParameterDirection.Input, fileId, DbType.Int32, true);
            parameters.Add("obligateUppercase", ParameterDirection.Input, obligateUppercase, DbType.Boolean, false);
            parameters.Add("obligateLowerCase", ParameterDirection.Input, obligateLowerCase, DbType.Boolean, false);
            parameters.Add("obligateNumber", ParameterDirection.Input, obligateNumber, DbType.Boolean, false);
            parameters.Add("obligateSpecial", ParameterDirection.Input, obligateSpecial, DbType.Boolean, false);
            parameters.Add("passwordExpireWarningTime", ParameterDirection.Input, passwordExpireWarningTime, DbType.Int32, false);

            int result = 0;
            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();

            // The value Execute returns is discarded. result is set only from the id output
            // parameter below.
            connection.Execute<Int32>(result, "p_Company", "spSaveCompany", parameters);

            // result stays 0 when there are no output parameters or when the id value renders as
            // an empty string. For example, an output id of "15" gives 15.
            if (connection.OutputParameters.Count > 0 && !string.IsNullOrEmpty(connection.OutputParameters["id"].Value.ToString()))
            {
                result = connection.OutputParameters["id"].Value.ToString().ToInt();
            }

            // The log type is chosen from the id passed in, not from the one returned. A null id
            // logs Insert, and any other value logs Update, including 0, because Save does not map
            // 0 to null the way SaveHomePage does.
            CompanyLogType companyType = id == null ? CompanyLogType.Insert : CompanyLogType.Update;

            // Logging runs on the same open connection and records the company id that came back
            // from the procedure. logInfo's members are read directly, so the caller must supply
            // it.
            _companyLogDataAccess.Save(companyType, result, userId, logInfo.IsSsl, logInfo.MachineClient, logInfo.IpClient, logInfo.ServerName, logInfo.IpServer, xml, logInfo.Url, connection);

            // The connection is closed only after logging. CompanyLogDataAccess was handed this
            // connection, so it neither opens nor closes it itself.
            connection.Close();
            return result;
        }

        /// <summary>
        /// Ativar / Desativar uma empresa
        /// </summary>
        /// <param name="id">Company's Id</param>
        /// <param name="disabled">Indicates wether the company is disabled or not</param>
        /// <param name="connection">FENBETO connection</param>
        public void Disabled(int id, bool disabled, IFenbetoConnection connection)
        {
            // createConnection records whether this method owns the connection. Only an owned
            // connection is opened and closed here. A connection supplied by the caller must
            // already be open, and it is left open for the caller.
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
            connection.Execute<Int32>(result, "p_Company", "spDisabledCompany", parameters);

            if (createConnection)
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Excluir uma Empresa
        /// </summary>
        /// <param name="id">Company's Id</param>
        public void Delete(int id, IFenbetoConnection connection)
        {
            // Uses the same ownership rule as Disabled: a null connection is replaced, opened and
            // closed here, and a supplied one is used as given.
            bool createConnection = connection == null;

            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("id", ParameterDirection.Input, id, DbType.Int32, false);

            int result = 0;

            if (createConnection)
            {
                connection = ConnectionHelper.FenbetoConnection;
                connection.Open();
            }

            connection.Execute<int>(result, "p_Company", "spDelCompany", parameters);

            if (createConnection)
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Buscar a página principal da empresa
        /// </summary>
        /// <param name="homePageId">Home page's Id</param>
        public DataTable GetHomePage(int homePageId)
        {
            // Looks the page up by the home page's own id, sent as "id". GetHomePageByCompany
            // looks it up by company instead.
            DataTable result = null;
            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("id", ParameterDirection.Input, homePageId, DbType.Int32, false);

            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;

            connection.Open();
            result = connection.Execute<DataTable>(result, "p_Company", "spGetHomePage", parameters);
            connection.Close();

            return result;
        }

        /// <summary>
        /// Returns the home page table for a company, sent as "compId", opening and closing its own
        /// connection.
        /// </summary>
        public DataTable GetHomePageByCompany(int companyId)
        {
            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("compId", ParameterDirection.Input, companyId, DbType.Int32, false);

            DataTable result = null;
            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;

            connection.Open();
            result = connection.Execute<DataTable>(result, "p_Company", "spGetHomePageByCompany", parameters);
            connection.Close();

            return result;
        }

        /// <summary>
        /// Salvar a página principal da empresa
        /// </summary>
        /// <param name="companyId">Company Id</param>
        /// <param name="virtualPath">Virtual Path of Application to this company</param>
        /// <param name="connection">FENBETO Connection</param>
        public int SaveHomePage(int? id, string name, int moduleId, string virtualPath, int companyId, int? applicationId, IFenbetoConnection connection)
        {
            bool createConnection = connection == null;

            ParameterCollection parameters = new ParameterCollection();
            // An id of 0 is sent as null, the same as a missing id, so both 0 and null ask the
            // procedure to create a new home page.
            parameters.Add("id", ParameterDirection.InputOutput, id == 0 ? null : id, DbType.Int32, true);
            parameters.Add("name", ParameterDirection.Input, name, DbType.String, false);
            parameters.Add("moduleId", ParameterDirection.Input, moduleId, DbType.Int32, false);
            // An empty virtualPath is sent as null, so "" and null reach the procedure the same
            // way.
            parameters.Add("virtualPath", ParameterDirection.Input, string.IsNullOrEmpty(virtualPath) ? null : virtualPath, DbType.String, true);
            parameters.Add("compId", ParameterDirection.Input, companyId, DbType.Int32, false);
            // An applicationId of 0 is sent as null, the same as no application.
            parameters.Add("appId", ParameterDirection.Input, applicationId == 0 ? null : applicationId, DbType.Int32, true);

            int result = 0;

            if (createConnection)
            {
                connection = ConnectionHelper.FenbetoConnection;
                connection.Open();
            }

            connection.Execute<int>(result, "p_Company", "spSaveHomePage", parameters);

            // The new or updated id is read from the output parameter, and result stays 0 when
            // none is reported. On a supplied connection, the value is read from that connection's
            // output parameters after this call.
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
        /// Deletes a home page by its id. It follows the same connection ownership rule as the
        /// other write methods.
        /// </summary>
        public void DeletetHomePage(int homePageId, IFenbetoConnection connection)
        {
            bool createConnection = connection == null;

            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("id", ParameterDirection.Input, homePageId, DbType.Int32, false);

            int result = 0;

            if (createConnection)
            {
                connection = ConnectionHelper.FenbetoConnection;
                connection.Open();
            }

            connection.Execute<int>(result, "p_Company", "spDelHomePage", parameters);

            if (createConnection)
            {
                connection.Close();
            }
        }
    }
}
