namespace Fenbeto.Connection
{
    using Builders;
    using Collections;
    using Helpers;
    using Enums;
    using System.Collections.Generic;
    using System.Data;

    /// <inheritdoc />
    /// <summary>
    /// Database connection controller class
    /// </summary>
    /// <seealso cref="IFenbetoConnection" />
    public class FenbetoConnection : IFenbetoConnection
    {
        private readonly IConnectionHelper _connectionHelper;
        private int _commandTimeout = -1;
        private ABuilder DbBuilder { get; set; }

        /// <inheritdoc />
        /// <summary>
        /// Gets the type of the database access provider.
        /// </summary>
        /// <value>The type of the provider.</value>
        public DataProvider ProviderType { get; private set; }

        /// <inheritdoc />
        /// <summary>
        /// Gets the connection string in use.
        /// </summary>
        /// <value>The connection string.</value>
        public string ConnectionString { get; private set; }

        /// <inheritdoc />
        /// <summary>
        /// Gets the output parameters.
        /// </summary>
        /// <value>The output parameters.</value>
        public ParameterCollection OutputParameters => DbBuilder.OutputParameters;

        /// <inheritdoc />
        /// <summary>
        /// Gets or sets the size long type.
        /// </summary>
        /// <value>The size long type.</value>
        public int SizeLongType
        {
            get
            {
                sizeLongType = DbBuilder.SizeLongType;
                return sizeLongType;
            }
            set
            {
                sizeLongType = value;
                DbBuilder.SizeLongType = value;
            }
        }

        private int sizeLongType;

        /// <inheritdoc />
        /// <summary>
        /// Buider a data access connection
        /// </summary>
        /// <param name="connectionHelper">The connection helper.</param>
        public FenbetoConnection(IConnectionHelper connectionHelper)
        {
            this._connectionHelper = connectionHelper;
            this.ConnectionString = this._connectionHelper.ConnectionString;
            this.ProviderType = this._connectionHelper.ProviderType;

            this.InitializeData();
        }

        /// <inheritdoc />
        public FenbetoConnection()
        {
            this._connectionHelper = new Helpers.v2.ConnectionHelperSingleTenant();
            this.ConnectionString = this._connectionHelper.ConnectionString;
            this.ProviderType = this._connectionHelper.ProviderType;

            this.InitializeData();
        }

        /// <inheritdoc />
        /// <summary>
        /// Buider a data access connection
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="dataProvider">The data provider.</param>
        public FenbetoConnection(string connectionString, DataProvider dataProvider)
        {
            this.ConnectionString = connectionString;
            this.ProviderType = dataProvider;

            this.InitializeData();
        }

        /// <inheritdoc />
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Fenbeto.Connection.FenbetoConnection" /> class.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="dataProvider">The data provider.</param>
        /// <param name="commandTimeout">The command timeout.</param>
        public FenbetoConnection(string connectionString, DataProvider dataProvider, int commandTimeout)
        {
            this.ConnectionString = connectionString;
            this.ProviderType = dataProvider;
            this._commandTimeout = commandTimeout;

            this.InitializeData();
        }

        public void SetTimeOut(int commandTimeout)
        {
            this._commandTimeout = commandTimeout;
            this.InitializeData();
        }

        private void InitializeData()
        {
            var providerName = this.ProviderType;

            switch(providerName)
            {
                case DataProvider.SqlServer:
                    this.DbBuilder = new SqlBuilder(this.ConnectionString, this._commandTimeout);
                    break;

                case DataProvider.Oracle:
                    this.DbBuilder = new OracleBuilder(this.ConnectionString, this._commandTimeout);
                    break;

                case DataProvider.Odbc:
                    this.DbBuilder = new OdbcBuilder(this.ConnectionString);
                    break;

                case DataProvider.OleDB:
                    this.DbBuilder = new OleDBBuilder(this.ConnectionString);
                    break;
            }
        }

        /// <inheritdoc />
        /// <summary>
        /// Build a new connection from the informed parameters in the constructor.
        /// </summary>
        public void Open()
        {
            this.DbBuilder.Open();
        }

        /// <inheritdoc />
        /// <summary>
        /// Closing the connection
        /// </summary>
        public void Close()
        {
            this.DbBuilder.Close();
        }

        /// <inheritdoc />
        /// <summary>
        /// Initializes a transaction. All parameters passed in subsequent commands have
        /// their scope defined by the instantiation of this object.
        /// </summary>
        /// <param name="isolationLevel"></param>
        /// <exception cref="!:ConnectionException"></exception>
        public void BeginTransaction(IsolationLevel isolationLevel)
        {
            this.DbBuilder.BeginTransaction(isolationLevel);
        }

        /// <inheritdoc />
        /// <summary>
        /// Commits database updates
        /// </summary>
        public void CommitTransaction()
        {
            this.DbBuilder.CommitTransaction();
        }

        /// <inheritdoc />
        /// <summary>
        /// Undo the operations performed in the database
        /// </summary>
        public void RollbackTransaction()
        {
            this.DbBuilder.RollbackTransaction();
        }

        /// <inheritdoc />
        /// <summary>
        /// Access the database executing a procedure, informing the procedure through
        /// its name and package (It is only used in Oracle packages).
        /// </summary>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="result">A collection that will have all the returned records.</param>
        /// <param name="package">Package procedure name.</param>
        /// <param name="procedureName">Name of the procedure.</param>
        /// <param name="parameterCollection">Procedure parameter collection.</param>
        /// <returns>A collection that will have all the returned records.</returns>
        /// <inheritdoc cref="ConnectionException"></inheritdoc>
        public TResult Execute<TResult>(TResult result, string package, string procedureName, ParameterCollection parameterCollection)
        {
            return this.DbBuilder.Execute(result, package, procedureName, parameterCollection);
        }

        /// <inheritdoc />
        /// <summary>
        /// Access the database executing a procedure, informing the procedure through
        /// its name and package (It is only used in Oracle packages).
        /// </summary>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="result">A collection that will have all the returned records.</param>
        /// <param name="package">Package procedure name.</param>
        /// <param name="procedureName">Name of the procedure.</param>
        /// <returns>A collection that will have all the returned records.</returns>
        /// <inheritdoc cref="ConnectionException"></inheritdoc>
        public TResult Execute<TResult>(TResult result, string package, string procedureName)
        {
            return this.DbBuilder.Execute(result, package, procedureName);
        }

        /// <inheritdoc />
        /// <summary>
        /// Access the database executing a stored procedure, informing it by means of
        /// a <see cref="Procedure" />.
        /// </summary>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="result">A collection that will have all the returned records.</param>
        /// <param name="procedure">Procedure informations to be executed and their parameters.</param>
        /// <returns>A collection that will have all the returned records.</returns>
        /// <inheritdoc cref="ConnectionException"></inheritdoc>
        public TResult Execute<TResult>(TResult result, Procedure procedure)
        {
            return this.DbBuilder.Execute(result, procedure);
        }

        /// <inheritdoc />
        /// <summary>
        /// Access the database executing a stored procedure, informing it by means of
        /// a <see cref="T:Fenbeto.Connection.Collections.Procedure" />.
        /// </summary>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="result">A collection that will have all the returned records.</param>
        /// <param name="procedure">Procedure informations to be executed and their parameters.</param>
        /// <param name="startRow">Initial row index. Use it together with the <c>endRow</c> argument to
        /// do data paging. If the value is 0, it is assumed that method will not perform
        /// paging.</param>
        /// <param name="endRow">Final row index. Use it together with the <c>startRow</c> argument to
        /// do data paging. If the value is 0, it is assumed that method will not perform
        /// paging.</param>
        /// <returns>A collection that will have all the returned records.</returns>
        /// <inheritdoc cref="ConnectionException"></inheritdoc>
        public TResult Execute<TResult>(TResult result, Procedure procedure, int? startRow, int? endRow)
        {
            return this.DbBuilder.Execute(result, procedure, startRow, endRow);
        }

        /// <inheritdoc />
        /// <summary>
        /// Accesses the database to INSERT, UPDATE and DELETE.
        /// </summary>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="result">True or False.</param>
        /// <param name="query">Query information</param>
        /// <returns>
        ///   <c>true</c> If performed the operation correctly; otherwise, <c>false</c>.
        /// </returns>
        /// <inheritdoc cref="ConnectionException"></inheritdoc>
        public TResult Execute<TResult>(TResult result, Query query)
        {
            return this.DbBuilder.Execute(result, query);
        }

        /// <inheritdoc />
        /// <summary>
        /// Accesses the database to INSERT, UPDATE and DELETE.
        /// </summary>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="result">True or False.</param>
        /// <param name="query">Query information</param>
        /// <returns>
        ///   <c>true</c> If performed the operation correctly; otherwise, <c>false</c>.
        /// </returns>
        /// <inheritdoc cref="ConnectionException"></inheritdoc>
        public TResult Execute<TResult>(TResult result, string query)
        {
            return this.DbBuilder.Execute(result, query);
        }

        /// <inheritdoc />
        /// <summary>
        /// It interacts with the database, get a complete query sctipt that can be
        /// example performed in an SQL command line.
        /// </summary>
        /// <param name="procedure">Storeds the procedure.</param>
        /// <returns>Complete query with the values typed in SQL language.</returns>
        /// <inheritdoc cref="ConnectionException"></inheritdoc>
        public string MakeScript(Procedure procedure)
        {
            return this.DbBuilder.MakeScript(procedure);
        }

        /// <inheritdoc />
        /// <summary>
        /// Get a complete query script that can be example performed in an SQL command
        /// line.
        /// </summary>
        /// <param name="query">Query to be mounted with their data.</param>
        /// <returns>Complete query with the values typed in SQL language.</returns>
        /// <inheritdoc cref="ConnectionException"></inheritdoc>
        public string MakeScript(Query query)
        {
            return this.DbBuilder.MakeScript(query);
        }

        /// <inheritdoc />
        /// <summary>
        /// Returns the procedure parameters.
        /// </summary>
        /// <param name="packageName">Name of the package.</param>
        /// <param name="procedureName">Name of the procedure.</param>
        /// <returns>An IList <see cref="T:Fenbeto.Connection.Collections.Parameters" />.</returns>
        public IEnumerable<Parameters> GetProcedureParameters(string packageName, string procedureName)
        {
            return this.DbBuilder.GetProcedureParameters(packageName, procedureName);
        }
    }
}
