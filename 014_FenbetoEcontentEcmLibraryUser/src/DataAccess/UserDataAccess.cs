using System;
using System.Data;
using Fenbeto.Connection;
using Fenbeto.Connection.Collections;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.DataAccess;
using Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using Fenbeto.Econtent.Ecm.Library.User.Enumerators;
using Fenbeto.Connection.Helpers;
using Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces;

namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess {
    /// <summary>
    /// Classe que herda da classe BaseDataAccess para executar ações no banco de dados.
    /// </summary>
    public class UserDataAccess : BaseDataAccess, IUserDataAccess {

        #region Injeção de dependência

        // DataAccess
        private readonly IUserLogDataAccess _userLogDataAccess;

        // Business
        private readonly IUserLogBiz _userLogBiz;

        #endregion

        #region [ Construtores ]

        /// <summary>
        /// Construtor. Este construtor funciona como um método de injeção de dependência.
        /// </summary>
        /// <param name="connectionHelper"></param>
        /// <param name="userLogBiz"></param>
        /// <param name="userLogDataAccess"></param>
        public UserDataAccess(IConnectionHelper connectionHelper, IUserLogBiz userLogBiz, IUserLogDataAccess userLogDataAccess)
            : base(connectionHelper) {
            // _userLogDataAccess writes log entries on the connection each method passes in, and
            // _userLogBiz is used only by Save to build the xml snapshot for the audit entry.
            this._userLogDataAccess = userLogDataAccess;
            this._userLogBiz = userLogBiz;
        }
        #endregion

        #region Métodos Públicos

        /// <summary>
        /// Obtém um DataTable com dos datos de um usuário pelo login.
        /// </summary>
        /// <param name="logOn">Login(CPF) do usuário a ser recuperado.</param>
        /// <returns DataTable></returns>
        public DataTable GetUserByLogOn(string logOn, string domain) {

            DataTable userTableByLogin = null;

            // Preenche a collection de parâmetros que serão passados para a classe "FenbetoConnection"
            ParameterCollection _parameterCollection = new ParameterCollection();
            _parameterCollection.Add("userLogin", ParameterDirection.Input, logOn, DbType.String, false);
            _parameterCollection.Add("domain", ParameterDirection.Input, domain, DbType.String, false);
            _parameterCollection.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, false);

            // Executa a procedure que irá buscar os dados das tabelas
            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            // Reads open and close the connection around a single call and run without a
            // transaction.
            connection.Open();
            // Both the login and the domain are required inputs for the lookup; the rows come back
            // through the cCursor output parameter.
            userTableByLogin = connection.Execute<DataTable>(userTableByLogin, "p_User", "spGetUserToLoginByLogin", _parameterCollection);
            connection.Close();

            return userTableByLogin;
        }

        /// <summary>
        /// Obtém um DataTable com dos datos de um usuário pelo email.
        /// </summary>
        /// <param name="email">Email do usuário a ser recuperado.</param>
        /// <param name="domain">Dormêinio em que o usuário trabalha.</param>
        /// <returns DataTable></returns>
        public DataTable GetUserByEmail(string email, string domain) {
            DataTable userByMail = null;

            // Preenche a collection de parâmetros que serão passados para a classe "FenbetoConnection"
            ParameterCollection parameterCollection = new ParameterCollection();
            parameterCollection.Add("userEmail", ParameterDirection.Input, email, DbType.String, false);
            parameterCollection.Add("domain", ParameterDirection.Input, domain, DbType.String, false);
            parameterCollection.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, false);

            // Executa a procedure que irá buscar os dados das tabelas
            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            // The same shape as the login lookup, but keyed on the e-mail, with
            // spGetUserToLoginByEmail.
            userByMail = connection.Execute<DataTable>(userByMail, "p_User", "spGetUserToLoginByEmail", parameterCollection);
            connection.Close();

            return userByMail;
        }

        /// <summary>
        /// Obtém um DataTable com dos datos da tabela Usuário por id.
        /// </summary>
        /// <param name="id">Id do Usuário que será recuperado.</param>
        /// <param name="currentUser">Usuário corrente que está acessando o sistema</param>
        /// <returns>um DataTable com os dados do Usuário</returns>
        public DataTable Get(int? id, string name, string logOn, string mail, string domain, bool? active, UserLoggedEntity currentUser, int? permissionId, ResultType resultType) {

            DataTable usersTable = null;

            // Preenche a collection de parâmetros que serão passados para a classe "FenbetoConnection"
            ParameterCollection _parameterCollection = new ParameterCollection();
            _parameterCollection.Add("userId", ParameterDirection.Input, id, DbType.Int32, false);
            _parameterCollection.Add("userName", ParameterDirection.Input, name, DbType.String, false);
            _parameterCollection.Add("userLogin", ParameterDirection.Input, logOn, DbType.String, false);
            _parameterCollection.Add("userMail", ParameterDirection.Input, mail, DbType.String, false);
            _parameterCollection.Add("domain", ParameterDirection.Input, domain, DbType.String, false);
            _parameterCollection.Add("userActive", ParameterDirection.Input, active, DbType.Boolean, true);
            // A null currentUser sends a null loggedUserId rather than throwing.
            _parameterCollection.Add("loggedUserId", ParameterDirection.Input, currentUser == null ? (int?)null : currentUser.Id, DbType.Int32, true);
            _parameterCollection.Add("permissionId", ParameterDirection.Input, permissionId, DbType.Int32, true);
            _parameterCollection.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, false);

            // Executa a procedure que irá buscar os dados das tabelas
            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();

            // AccessGroup selects spGetUser, and every other ResultType falls through to
            // spGetUserDetails. Both receive the identical parameter list built above.
            if (resultType == ResultType.AccessGroup)
                usersTable = connection.Execute<DataTable>(usersTable, "p_User", "spGetUser", _parameterCollection);
            else
                usersTable = connection.Execute<DataTable>(usersTable, "p_User", "spGetUserDetails", _parameterCollection);

            connection.Close();

            return usersTable;
        }

        /// <summary>
        /// Obtém um DataTable com dos datos da tabela Usuário
        /// </summary>
        /// <param name="filter">Filtro utilizado na pesquisa</param>
        /// <param name="count">Saida, quantidade de registros</param>
        /// <param name="orderBy">Campo que será utilizado para ordenar</param>
        /// <returns>um DataTable com os dados do Usuário</returns>
        public DataTable Get(Filter filter, out int? count, UserLoggedEntity currentUser, int? permissionId, string orderBy, string sortDir, ResultType resultType, string logOn, string companyAlias, string domainAlias) {
            // A null currentUser becomes a null loggedUserId instead of being rejected; the
            // overload below does the actual query.
            return Get(filter, out count, currentUser == null ? (int?)null : currentUser.Id, permissionId, orderBy, sortDir, resultType, logOn, companyAlias, domainAlias);
        }

        /// <summary>
        /// Obtém um DataTable com dos datos da tabela Usuário
        /// </summary>
        /// <param name="filter">Filtro utilizado na pesquisa</param>
        /// <param name="count">Saida, quantidade de registros</param>
        /// <param name="orderBy">Campo que será utilizado para ordenar</param>
        /// <returns>um DataTable com os dados do Usuário</returns>
        public DataTable Get(Filter filter, out int? count, int? currentUserId, int? permissionId, string orderBy, string sortDir, ResultType resultType, string logOn, string companyAlias, string domainAlias) {
            count = 0;

            DataTable usersTable = null;

            // Preenche a collection de parâmetros que serão passados para a classe "FenbetoConnection"
            ParameterCollection _parameterCollection = FiltersHelper.Translate(typeof(UserEntity), filter);

            // With a null filter, startRow and endRow are both sent as null.
            _parameterCollection.Add("startRow", ParameterDirection.Input, filter == null ? null : filter.StartRow, DbType.Int32, true);
            _parameterCollection.Add("endRow", ParameterDirection.Input, filter == null ? null : filter.EndRow, DbType.Int32, true);
            _parameterCollection.Add("loggedUserId", ParameterDirection.Input, currentUserId, DbType.Int32, true);
            _parameterCollection.Add("orderBy", ParameterDirection.Input, orderBy, DbType.String, true);
            _parameterCollection.Add("sortDir", ParameterDirection.Input, sortDir, DbType.String, true);
            _parameterCollection.Add("userLoginLike", ParameterDirection.Input, logOn, DbType.String, true);
            _parameterCollection.Add("companyAlias", ParameterDirection.Input, companyAlias, DbType.String, true);
            _parameterCollection.Add("domainAlias", ParameterDirection.Input, domainAlias, DbType.String, true);
            _parameterCollection.Add("permissionId", ParameterDirection.Input, permissionId, DbType.Int32, true);
            _parameterCollection.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, false);

            // Executa a procedure que irá buscar os dados das tabelas
            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            // AccessGroup selects spGetUser, and every other ResultType selects spGetUserDetails
            // with the same parameter set.
            if (resultType == ResultType.AccessGroup)
                usersTable = connection.Execute<DataTable>(usersTable, "p_User", "spGetUser", _parameterCollection);
            else
                usersTable = connection.Execute<DataTable>(usersTable, "p_User", "spGetUserDetails", _parameterCollection);
            connection.Close();

            // TOTALRECORDS is read from the first row only, so the first row of each returned page
            // has to carry the overall total. If startRow 11 and endRow 20 select 10 rows out of
            // 57 matches, the table holds 10 rows and count is 57. A null or empty table gives 0.
            count = usersTable == null ? 0 : usersTable.Rows.Count > 0 ? Convert.ToInt32(usersTable.Rows[0]["TOTALRECORDS"]) : 0;
            return usersTable;
        }

        /// <summary>
        /// Obtém um DataTable com os usuários que podem ser adicionados no grupo de acesso.
        /// </summary>
        public DataTable GetToAddAccessGroup(int accessGroupId, string userName, bool? userActive, int? currentUserId, out int? count, int? startRow, int? endRow, int? permissionId) {
            count = 0;

            DataTable usersTable = null;

            // Preenche a collection de parâmetros que serão passados para a classe "FenbetoConnection"
            ParameterCollection _parameterCollection = new ParameterCollection();
            _parameterCollection.Add("accessGroupId", ParameterDirection.Input, accessGroupId, DbType.Int32, false);
            _parameterCollection.Add("userName", ParameterDirection.Input, userName, DbType.String, true);
            _parameterCollection.Add("userActive", ParameterDirection.Input, userActive, DbType.Boolean, true);
            _parameterCollection.Add("loggedUserId", ParameterDirection.Input, currentUserId, DbType.Int32, true);
            _parameterCollection.Add("startRow", ParameterDirection.Input, startRow, DbType.Int32, true);
            _parameterCollection.Add("endRow", ParameterDirection.Input, endRow, DbType.Int32, true);
            _parameterCollection.Add("permissionId", ParameterDirection.Input, permissionId, DbType.Int32, true);

            // Executa a procedure que irá buscar os dados das tabelas
            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            // There is no cCursor parameter in this list, unlike most other reads in this class.
            usersTable = connection.Execute<DataTable>(usersTable, "p_User", "spGetUserToAddAccessGroup", _parameterCollection);
            connection.Close();

            // The total is read from TOTALRECORDS in the first row; a null or empty table gives 0.
            count = usersTable == null ? 0 : usersTable.Rows.Count > 0 ? Convert.ToInt32(usersTable.Rows[0]["TOTALRECORDS"]) : 0;

            return usersTable;
        }

        /// <summary>
        /// Obtém um DataTable com dos datos da tabela Usuário.
        /// </summary>
        public DataTable Get(int id, int? currentUserId, int? permissionId) {

            DataTable usersTable = null;

            // Preenche a collection de parâmetros que serão passados para a classe "FenbetoConnection"
            ParameterCollection _parameterCollection = new ParameterCollection();
            _parameterCollection.Add("userId", ParameterDirection.Input, id, DbType.Int32, false);
            _parameterCollection.Add("loggedUserId", ParameterDirection.Input, currentUserId, DbType.Int32, true);
            _parameterCollection.Add("permissionId", ParameterDirection.Input, permissionId, DbType.Int32, true);

            // Executa a procedure que irá buscar os dados das tabelas
            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            // id is non-nullable here, unlike the filtered Get overloads, so this lookup always
            // targets a single user.
            usersTable = connection.Execute<DataTable>(usersTable, "p_User", "spGetUserCompleted", _parameterCollection);
            connection.Close();

            return usersTable;
        }

        /// <summary>
        /// Obtém um DataTable com dos datos da tabela Usuário.
        /// </summary>
        /// <param name="count">Saida, quantidade de registros</param>
        /// <returns>um DataTable com os dados do Usuário</returns>
        public DataTable GetByApplication(out int? count, int applicationId, int? startRow, int? endRow) {
            count = 0;

            DataTable usersTable = null;

            // Preenche a collection de parâmetros que serão passados para a classe "FenbetoConnection"
            ParameterCollection _parameterCollection = new ParameterCollection();
            _parameterCollection.Add("applicationId", ParameterDirection.Input, applicationId, DbType.Int32, false);
            // startRow and endRow are non-nullable ints, so both bounds are always sent.
            _parameterCollection.Add("startRow", ParameterDirection.Input, startRow, DbType.Int32, false);
            _parameterCollection.Add("endRow", ParameterDirection.Input, endRow, DbType.Int32, false);
            _parameterCollection.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, false);

            // Executa a procedure que irá buscar os dados das tabelas
            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            usersTable = connection.Execute<DataTable>(usersTable, "p_User", "spGetUserByApplication", _parameterCollection);
            // The total is read before Close, from the first row's TOTALRECORDS; a null or empty
            // table gives 0.
            count = usersTable == null ? 0 : usersTable.Rows.Count > 0 ? Convert.ToInt32(usersTable.Rows[0]["TOTALRECORDS"]) : 0;
            connection.Close();

            return usersTable;
        }

        /// <summary>
        /// Obtém um DataTable com dos datos da tabela Usuário.
        /// </summary>
        /// <param name="applicationId">Id da Aplicação associado ao usuário que vai recuperar a apppol ao qual ele está vinculado.</param>
        /// <returns>um DataTable com os dados do Usuário</returns>
        public DataTable GetByApplicationPool(int applicationId) {

            DataTable applicationPools = null;

            // Preenche a collection de parâmetros que serão passados para a classe "FenbetoConnection"
            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("applicationId", ParameterDirection.Input, applicationId, DbType.Int32, false);
            parameters.Add("cCursor", ParameterDirection.Output, DBNull.Value, DbType.Object, false);

            // Executa a procedure que irá buscar os dados das tabelas
            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            // Only the application id is sent; the rows come back through the cCursor output
            // parameter.
            applicationPools = connection.Execute<DataTable>(applicationPools, "p_User", "spGetUserByApplicationPool", parameters);
            connection.Close();

            return applicationPools;
        }

        /// <summary>
        /// Obtém um DataTable com dos datos da tabela ApplicationPool por id.
        /// </summary>
        /// <param name="id">Id do ApplicationPool que será recuperado.</param>
        /// <param name="currentUserId">Id do usuário corrente.</param>
        /// <returns>um DataTable com os dados do ApplicationPool</returns>
        public DataTable GetApplicationPool(int id, int currentUserId) {

            DataTable applicationPoolTable = null;

            // Preenche a collection de parâmetros que serão passados para a classe "FenbetoConnection"
            ParameterCollection _parameterCollection = new ParameterCollection();
            _parameterCollection.Add("applicationId", ParameterDirection.Input, id, DbType.Int32, false);
            _parameterCollection.Add("userId", ParameterDirection.Input, currentUserId, DbType.Int32, false);

            // Executa a procedure que irá buscar os dados das tabelas
            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            // applicationId receives id and userId receives the current user's id, and the call
            // goes through the p_Application package.
            applicationPoolTable = connection.Execute<DataTable>(applicationPoolTable, "p_Application", "spGetApplicationPool", _parameterCollection);
            connection.Close();

            return applicationPoolTable;
        }

        /// <summary>
        /// Obtém um DataTable com dos datos da tabela Usuário.
        /// </summary>
        /// <param name="domainId">Id do Domínio associado ao usuário.</param>
        /// <returns>um DataTable com os dados do Usuário</returns>
        public DataTable GetByDomain(int domainId, int? currentUserId, int? permissionId) {

            DataTable users = null;

            // Preenche a collection de parâmetros que serão passados para a classe "FenbetoConnection"
            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("domainId", ParameterDirection.Input, domainId, DbType.Int32, false);
            parameters.Add("loggedUserId", ParameterDirection.Input, currentUserId, DbType.Int32, true);
            parameters.Add("permissionId", ParameterDirection.Input, permissionId, DbType.Int32, true);

            // Executa a procedure que irá buscar os dados das tabelas
            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            // The domain lookup uses the p_Application package rather than p_User.
            users = connection.Execute<DataTable>(users, "p_Application", "spGetUserByDomain", parameters);
            connection.Close();

            return users;
        }

        /// <summary>
        /// Recupera a quantidade de usuários que pertencem a um determinado domínio.
        /// </summary>
        public int GetCountUserRelationDomain(int domainId) {

            DataTable domains = null;

            // Preenche a collection de parâmetros que serão passados para a classe "FenbetoConnection"
            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("domainId", ParameterDirection.Input, domainId, DbType.Int32, false);

            // Executa a procedure que irá buscar os dados das tabelas
            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            domains = connection.Execute<DataTable>(domains, "p_Application", "spGetCountUserRelationDomain", parameters);
            // The count is taken from the COUNT column of the first row before the connection is
            // closed; a null or empty table gives 0.
            int count = domains != null && domains.Rows.Count > 0 ? Convert.ToInt32(domains.Rows[0]["COUNT"]) : 0;
            connection.Close();

            return count;
        }

        public DataTable GetUserToAssume(Filter pager, out int? count, int? userId, string userName, string companyAlias, int permissionId, int currentUserId) {
            count = 0;

            DataTable usersTable = null;

            // Preenche a collection de parâmetros que serão passados para a classe "FenbetoConnection"
            ParameterCollection _parameterCollection = new ParameterCollection();
            // A null pager sends both bounds as null. permissionId and loggedUserId are
            // non-nullable here, so they are always sent as values.
            _parameterCollection.Add("startRow", ParameterDirection.Input, pager == null ? (int?)null : pager.StartRow, DbType.Int32, true);
            _parameterCollection.Add("endRow", ParameterDirection.Input, pager == null ? (int?)null : pager.EndRow, DbType.Int32, true);
            _parameterCollection.Add("userId", ParameterDirection.Input, userId, DbType.Int32, true);
            _parameterCollection.Add("userName", ParameterDirection.Input, userName, DbType.String, true);
            _parameterCollection.Add("companyAlias", ParameterDirection.Input, companyAlias, DbType.String, true);
            _parameterCollection.Add("permissionId", ParameterDirection.Input, permissionId, DbType.Int32, false);
            _parameterCollection.Add("loggedUserId", ParameterDirection.Input, currentUserId, DbType.Int32, false);

            // Executa a procedure que irá buscar os dados das tabelas
            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            usersTable = connection.Execute<DataTable>(usersTable, "p_User", "spGetUserToAssume", _parameterCollection);
            connection.Close();

            // The total comes from the first row's TOTALRECORDS; a null or empty table gives 0.
            count = usersTable == null ? 0 : usersTable.Rows.Count > 0 ? Convert.ToInt32(usersTable.Rows[0]["TOTALRECORDS"]) : 0;
            return usersTable;
        }

        /// <summary>
        /// Altera a senha do usuário
        /// </summary>
        /// <param name="logOn">Login do usuário</param>
        /// <param name="password">Nova senha</param>
        /// <param name="userAdminName">Nome do administrador</param>
        /// <param name="forceChangePassword">Se true irá forçar a troca da senha.</param>
        /// <param name="userId">Id do usuário que vai receber a troca de senha</param>
        /// <param name="adminUserId">Id do administrador</param>
        public void UpdatePassword(string logOn, string password, string userAdminName, bool forceChangePassword, int userId, int adminUserId, CommonLogInformation logInfo) {

            int returnValue = int.MinValue;

            // Preenche a collection de parâmetros que serão passados para a classe "FenbetoConnection"
            ParameterCollection _parameterCollection = new ParameterCollection();
            _parameterCollection.Add("userLogin", ParameterDirection.Input, logOn, DbType.String, true);
            _parameterCollection.Add("userPassword", ParameterDirection.Input, password, DbType.String, true);
            _parameterCollection.Add("forceChangePassword", ParameterDirection.Input, forceChangePassword, DbType.String, true);

            // Executa a procedure que irá buscar os dados das tabelas
            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            try {
                connection.Open();
                // The transaction is opened on the connection before any procedure call, so every
                // step that follows shares it until commit or rollback.
                connection.BeginTransaction(IsolationLevel.ReadCommitted);
                connection.Execute<int>(returnValue, "p_User", "spUpdUserPassword", _parameterCollection);
                // The log entry is handed the same open connection before the commit. If either
                // the password update or the log write throws, RollbackTransaction runs and the
                // connection is still closed in finally.
                _userLogDataAccess.Save(userId, logOn, UserLogTypes.ChangePassword, adminUserId, userAdminName, null, null, logInfo, connection);
                connection.CommitTransaction();
            }
            catch (Exception error) {
                connection.RollbackTransaction();
                throw new Exception(error.ToString());
            }
            finally {
                connection.Close();
            }
        }

        /// <summary>
        /// Altera a senha do usuário para a senha criptografada.
        /// </summary>
        /// <param name="logOn">Login do usuário</param>
        /// <param name="password">Nova senha</param>
        public void ChangePasswordToHashPassword(string logOn, string password) {

            int returnValue = int.MinValue;

            // Preenche a collection de parâmetros que serão passados para a classe "FenbetoConnection"
            ParameterCollection parameterCollection = new ParameterCollection();
            parameterCollection.Add("userLogin", ParameterDirection.Input, logOn, DbType.String, true);
            parameterCollection.Add("userPassword", ParameterDirection.Input, password, DbType.String, true);

            // Executa a procedure que irá buscar os dados das tabelas
            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            try {
                connection.Open();
                connection.BeginTransaction(IsolationLevel.ReadCommitted);
                // This is the same procedure as UpdatePassword, but without the
                // forceChangePassword parameter and without a user log entry.
                connection.Execute<int>(returnValue, "p_User", "spUpdUserPassword", parameterCollection);
                connection.CommitTransaction();
            }
            catch (Exception ex) {
                connection.RollbackTransaction();
                throw new Exception(ex.ToString());
            }
            finally {
                connection.Close();
            }
        }

        /// <summary>
        /// Ativa o desativa um usuário do sistema
        /// </summary>
        /// <param name="id">Id do usuário que será desativado ou reativado</param>
        /// <param name="active">Status no qual o usuário deve ficar após a execução do procedimento</param>
        /// <param name="adminUserName">Nome do usuário administrador que está desativando ou reativando o usuário</param>
        /// <param name="adminUserId">Id do usuário administrador que está desativando ou reativando o usuário</param>
        public void Active(int id, string logOn, bool active, string adminUserName, int adminUserId, CommonLogInformation logInfo) {
            // Preenche a collection de parâmetros que serão passados para a classe "FenbetoConnection"
            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("userId", ParameterDirection.Input, id, DbType.Int32, true);
            parameters.Add("userActive", ParameterDirection.Input, active, DbType.Boolean, true);

            // Executa a procedure que irá buscar os dados das tabelas
            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            try {
                connection.Open();
                connection.BeginTransaction(IsolationLevel.ReadCommitted);
                // The update and its log entry share one transaction, so the status change and its
                // log entry commit together.
                connection.Execute<int>(id, "p_User", "spActiveUser", parameters);
                // The log type follows the requested state: true is recorded as ActiveUser and
                // false as InactivateUser.
                _userLogDataAccess.Save(id, logOn, active ? UserLogTypes.ActiveUser : UserLogTypes.InactivateUser, adminUserId, adminUserName, null, null, logInfo, connection);
                connection.CommitTransaction();
            }
            catch (Exception error) {
                connection.RollbackTransaction();
                throw new Exception(error.ToString());
            }
            finally {
                connection.Close();
            }
        }

        public int Save(int? id, string logOn, string password, string name,
                               string mail, int authenticateType, string position, int companyId,
                               string registration, int countryId, string phone, string phoneExtension, bool silentLogin, bool onlyIntegration,
                               int? applicationPoolId, string adminUserName, int? homePageId, string cpf, string passport,
                               string mobile, int? fileId, string slRedirect, int adminUserId, bool forcenChangePassword, CommonLogInformation logInfo) {

            // The action type is fixed from the incoming id before the procedure runs, because id
            // is overwritten with the generated key further down. A null id is logged as a
            // creation and any value is logged as an alteration, so this line must stay ahead of
            // the Execute call.
            UserLogTypes userAction = id != null ? UserLogTypes.AlterUser : UserLogTypes.CreaterUser;

            // Preenche a collection de parâmetros que serão passados para a classe "FenbetoConnection"
            ParameterCollection _parameterCollection = new ParameterCollection();
            _parameterCollection.Add("userId", ParameterDirection.InputOutput, id, DbType.Int32, true);
            _parameterCollection.Add("login", ParameterDirection.Input, logOn, DbType.String, false);
            _parameterCollection.Add("password", ParameterDirection.Input, password, DbType.String, true);
            _parameterCollection.Add("name", ParameterDirection.Input, name, DbType.String, true);
            _parameterCollection.Add("mail", ParameterDirection.Input, mail, DbType.String, true);
            _parameterCollection.Add("authenticateType", ParameterDirection.Input, authenticateType, DbType.Int32, true);
            _parameterCollection.Add("position", ParameterDirection.Input, position, DbType.String, true);
            _parameterCollection.Add("companyId", ParameterDirection.Input, companyId, DbType.Int32, true);
            _parameterCollection.Add("registration", ParameterDirection.Input, registration, DbType.String, true);
            _parameterCollection.Add("countryId", ParameterDirection.Input, countryId, DbType.Int32, true);
            _parameterCollection.Add("phone", ParameterDirection.Input, phone, DbType.String, true);
            _parameterCollection.Add("phoneExtension", ParameterDirection.Input, phoneExtension, DbType.String, true);
            _parameterCollection.Add("silentLogin", ParameterDirection.Input, silentLogin, DbType.Boolean, true);
            _parameterCollection.Add("onlyIntegration", ParameterDirection.Input, onlyIntegration, DbType.Boolean, true);
            _parameterCollection.Add("appPoolId", ParameterDirection.Input, applicationPoolId, DbType.Int32, true);
            _parameterCollection.Add("homePageId", ParameterDirection.Input, homePageId, DbType.Int32, true);
            _parameterCollection.Add("cpf", ParameterDirection.Input, cpf, DbType.String, true);
            _parameterCollection.Add("passport", ParameterDirection.Input, passport, DbType.String, true);
            _parameterCollection.Add("mobile", ParameterDirection.Input, mobile, DbType.String, true);
            _parameterCollection.Add("fileId", ParameterDirection.Input, fileId, DbType.Int32, true);
            _parameterCollection.Add("slRedirect", ParameterDirection.Input, slRedirect, DbType.String, true);
            _parameterCollection.Add("forcenChangePassword", ParameterDirection.Input, forcenChangePassword, DbType.Boolean, false);

            // Executa a procedure que irá buscar os dados das tabelas
            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            try {
                connection.Open();
                connection.BeginTransaction(IsolationLevel.ReadCommitted);
                // userId is sent as InputOutput, and the value Execute returns is not used; the
                // key is read back from OutputParameters instead. On a create the procedure has to
                // fill userId. Otherwise id stays null, id.Value in the audit step throws inside
                // the try, and the whole save is rolled back.
                connection.Execute<int?>(id, "p_User", "spSaveUser", _parameterCollection);

                // Atualiza a chave primária caso o paramêtro seja de saída
                if (connection.OutputParameters.Count > 0 && !String.IsNullOrEmpty(connection.OutputParameters["userId"].Value.ToString()))
                    id = connection.OutputParameters["userId"].Value.ToString().ToInt();

                //Grava a auditoria
                string xml = _userLogBiz.GetXml(name, logOn, companyId, authenticateType, mail, applicationPoolId, countryId, registration, position, passport, cpf, mobile, phone, phoneExtension, homePageId, silentLogin, onlyIntegration);
                // The audit entry gets the open connection while the transaction is still
                // uncommitted, so an exception here reaches the catch and the user row is rolled
                // back with it. An adminUserId of 0 records the saved user as its own actor, and
                // an empty adminUserName falls back to the user's name. For example, with
                // adminUserId 0 and a returned id of 42, the entry gets 42 as the acting user.
                _userLogDataAccess.Save(id.Value, logOn, userAction, adminUserId == 0 ? id.Value : adminUserId, string.IsNullOrEmpty(adminUserName) ? name : adminUserName, null, xml, logInfo, connection);

                connection.CommitTransaction();

            }
            catch (Exception error) {
                connection.RollbackTransaction();
                // Every write method here rethrows a plain Exception whose message is the full
                // ToString of the original, stack trace included. A caller that catches a specific
                // exception type will not match it.
                throw new Exception(error.ToString());
            }
            finally {
                connection.Close();
            }

            // This is only reached after the commit. At that point id holds either the caller's
            // key or the one the procedure returned.
            return id.Value;
        }


        /// <summary>
        /// Incrementa o contador de tentativas de login.
        /// </summary>
        public void UpdatePasswordRetryCount(int id, int? retryCount) {

            int returnValue = int.MinValue;

            // Preenche a collection de parâmetros que serão passados para a classe "FenbetoConnection"
            ParameterCollection _parameterCollection = new ParameterCollection();
            _parameterCollection.Add("userId", ParameterDirection.Input, id, DbType.Int32, true);
            // The retry value is sent exactly as given, null included; no arithmetic is done on it
            // here.
            _parameterCollection.Add("retryValue", ParameterDirection.Input, retryCount, DbType.Int32, true);

            // Executa a procedure que irá buscar os dados das tabelas
            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            try {
                connection.Open();
                connection.BeginTransaction(IsolationLevel.ReadCommitted);
                connection.Execute<int>(returnValue, "p_User", "spUpdUserPasswordRetryCount", _parameterCollection);
                // The retry update runs in its own transaction and writes no user log entry.
                connection.CommitTransaction();
            }
            catch (Exception error) {
                connection.RollbackTransaction();
                throw new Exception(error.ToString());
            }
            finally {
                connection.Close();
            }
        }


        /// <summary>
        /// Verifica se a senha está sendo usada no momento da gravação
        /// </summary>
        public bool AlreadyUsedPassword(int id, string password) {

            DataTable returnValue = new DataTable();

            // Preenche a collection de parâmetros que serão passados para a classe "FenbetoConnection"
            ParameterCollection _parameterCollection = new ParameterCollection();
            _parameterCollection.Add("userId", ParameterDirection.Input, id, DbType.Int32, false);
            _parameterCollection.Add("password", ParameterDirection.Input, password, DbType.String, false);

            // Executa a procedure que irá buscar os dados das tabelas
            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            try {
                connection.Open();
                returnValue = connection.Execute<DataTable>(returnValue, "p_User", "spAlreadyUsedPassword", _parameterCollection);
                connection.CommitTransaction();
            }
            catch (Exception error) {
                connection.RollbackTransaction();
                throw new Exception(error.ToString());
            }
            finally {
                connection.Close();
            }

            // A value above zero in the first column of the first row means the password was
            // already used. An empty table gives false.
            return (returnValue.Rows.Count > 0 && returnValue.Rows[0][0].ToString().ToInt() > 0 ? true : false);
        }

        /// <summary>
        /// Recupera a tela de redirecionamento do silent login
        /// </summary>
        public string GetUserSilentLoginRedirect(int id) {

            string screenRedirect = null;

            // Preenche a collection de parâmetros que serão passados para a classe "FenbetoConnection"
            ParameterCollection parameters = new ParameterCollection();
            parameters.Add("userId", ParameterDirection.Input, id, DbType.Int32, false);

            // Executa a procedure que irá buscar os dados das tabelas
            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            // A fresh DataTable is passed as the seed value here, unlike the other reads, which
            // pass null.
            DataTable screenLogOn = connection.Execute<DataTable>(new DataTable(), "p_User", "spGetUserSLRedirect", parameters);
            connection.Close();

            // When there is no row the result stays null. A DBNull in USER_SL_REDIRECT gives an
            // empty string, because DBNull.ToString returns an empty string.
            if (screenLogOn != null && screenLogOn.Rows.Count > 0)
                screenRedirect = screenLogOn.Rows[0]["USER_SL_REDIRECT"].ToString();

            return screenRedirect;
        }

        /// <summary>
        /// Salva o nome e o e-mail de um usuário.
        /// </summary>
        public void SaveUserNameAndMail(int id, string logOn, string name, string mail, int adminUserid, string adminUserName, CommonLogInformation logInfo) {
            int returnValue = 0;

            // Preenche a collection de parâmetros que serão passados para a classe "FenbetoConnection"
            ParameterCollection _parameterCollection = new ParameterCollection();
            _parameterCollection.Add("userId", ParameterDirection.Input, id, DbType.Int32, false);
            _parameterCollection.Add("name", ParameterDirection.Input, name, DbType.String, false);
            _parameterCollection.Add("mail", ParameterDirection.Input, mail, DbType.String, false);

            // Executa a procedure que irá buscar os dados das tabelas
            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            try {
                connection.Open();
                connection.BeginTransaction(IsolationLevel.ReadCommitted);
                connection.Execute<int>(returnValue, "p_User", "spSaveUserNameAndMail", _parameterCollection);
                // This is logged as AlterUser with a null payload, unlike Save, which stores an
                // xml snapshot of the fields.
                _userLogDataAccess.Save(id, logOn, UserLogTypes.AlterUser, adminUserid, adminUserName, null, null, logInfo, connection);
                connection.CommitTransaction();
            }
            catch (Exception error) {
                connection.RollbackTransaction();
                throw new Exception(error.ToString());
            }
            finally {
                connection.Close();
            }
        }

        /// <summary>
        /// Retorna o usuários a ele pertence a um determinado órgão
        /// </summary>
        /// <param name="companyId">Id do órgão</param>
        /// <returns>um DataTable com os dados do Usuário</returns>
        public DataTable GetUsersByCompanyId(int companyId) {

            DataTable users = null;

            // Preenche a collection de parâmetros que serão passados para a classe "FenbetoConnection"
            ParameterCollection parameterCollection = new ParameterCollection();
            parameterCollection.Add("companyId", ParameterDirection.Input, companyId, DbType.Int32, false);

            // Executa a procedure que irá buscar os dados das tabelas
            IFenbetoConnection connection = ConnectionHelper.FenbetoConnection;
            connection.Open();
            // Only the company id is sent; there is no logged-user or permission scope on this
            // query.
            users = connection.Execute<DataTable>(users, "p_User", "spGetUsersByCompanyId", parameterCollection);
            connection.Close();

            return users;
        }

        #endregion
    }
}
