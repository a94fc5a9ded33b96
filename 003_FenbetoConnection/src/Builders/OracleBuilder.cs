/*
 * Adapts the ABuilder contract to Oracle through ODP.NET. One OracleBuilder holds a single
 * OracleConnection, at most one pending OracleTransaction and the most recent OracleCommand. Every
 * Execute overload opens the connection if needed, runs a stored procedure or SQL text, and closes
 * the connection again only if that call opened it. The requested TResult picks how the command
 * runs: DataSet, IDataReader, DataTable, int for affected rows, or any other type for a scalar.
 * The MakeScript methods build SQL or PL/SQL text from Query and Procedure objects by joining
 * escaped literal values, and BuildClausulaWhere is shared by select, update and delete.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;
using Fenbeto.Connection.Enums;
using built = Fenbeto.Connection.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using Oracle.ManagedDataAccess.Client;

namespace Fenbeto.Connection.Builders
{
    /// <summary>
    /// Class Builders Oracle
    /// </summary>
    public class OracleBuilder : ABuilder
    {
        /// <summary>
        /// Gets or sets the connection.
        /// </summary>
        /// <value>
        /// The connection.
        /// </value>
        OracleConnection Connection { get; set; }

        /// <summary>
        /// Gets or sets the transaction.
        /// </summary>
        /// <value>
        /// The transaction.
        /// </value>
        OracleTransaction Transaction { get; set; }

        /// <summary>
        /// Gets or sets the command.
        /// </summary>
        /// <value>
        /// The command.
        /// </value>
        OracleCommand Command { get; set; }
        /// <summary>
        /// Timeout in seconds copied to every command this builder creates. It stays 0, which
        /// ODP.NET treats as no time limit, unless the two-argument constructor receives a value
        /// other than -1.
        /// </summary>
        int m_commandTimeout = 0;
        /// <summary>
        /// Initializes a new instance of the <see cref="OracleBuilder"/> class.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        public OracleBuilder(string connectionString)
        {
            // Only creates the connection object. Nothing is opened until Open or the first
            // Execute, and the command timeout keeps its default of 0.
            Connection = new OracleConnection(connectionString);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OracleBuilder"/> class.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="commandTimeout">The command timeout.</param>
        public OracleBuilder(string connectionString, int commandTimeout)
        {
            Connection = new OracleConnection(connectionString);
            // -1 means keep the default. For example, 30 sets a 30-second timeout, while -1 leaves
            // m_commandTimeout at 0. Any other value, including 0 or other negatives, is stored as
            // given.
            if (commandTimeout != -1)
                m_commandTimeout = commandTimeout;
        }

        /// <summary>
        /// Opens the connection.
        /// </summary>
        public override void Open()
        {
            // Repeated calls do nothing on an open connection. Opening it here keeps it open
            // across later Execute calls, because each Execute closes the connection only when
            // that call opened it itself.
            if (Connection.State == ConnectionState.Open)
                return;

            Connection.Open();
        }

        /// <summary>
        /// Closes the connection.
        /// </summary>
        public override void Close()
        {
            // Skipped when the connection is already closed. Only the connection is closed; the
            // Transaction property is left as it is.
            if (Connection.State == ConnectionState.Closed)
                return;

            Connection.Close();
        }

        /// <summary>
        /// Starts  a transaction.
        /// </summary>
        /// <param name="isolationLevel">The isolation level.</param>
        public override void BeginTransaction(IsolationLevel isolationLevel)
        {
            // At most one transaction is kept: while one is pending, further calls are ignored,
            // even with a different isolation level. ADO.NET requires an open connection here, so
            // call Open first. Execute then runs every command in this transaction until
            // CommitTransaction or RollbackTransaction clears it.
            if (Transaction == null)
                Transaction = Connection.BeginTransaction(isolationLevel);
        }

        /// <summary>
        /// Commits the transaction.
        /// </summary>
        public override void CommitTransaction()
        {
            // With no pending transaction this does nothing. Clearing the reference after
            // committing lets the next BeginTransaction start a new transaction and stops later
            // commands from being bound to the finished one.
            if (Transaction == null)
                return;

            Transaction.Commit();
            Transaction = null;
        }

        /// <summary>
        /// Rollbacks the transaction.
        /// </summary>
        public override void RollbackTransaction()
        {
            // Like CommitTransaction, this does nothing when no transaction is pending. It drops
            // the reference afterwards, so later commands run outside any transaction.
            if (Transaction != null)
            {
                Transaction.Rollback();
                Transaction = null;
            }
        }

        /// <summary>
        /// Send the Query and brings back the answer.
        /// </summary>
        /// <typeparam name="TResult">Type of object to be returned (DataSet, IDataReader or int)</typeparam>
        /// <param name="result">Result to be returned.</param>
        /// <param name="packageName">Package Name</param>
        /// <param name="procedureName">Procedure Name</param>
        /// <param name="parameterCollection">Parameters list.</param>
        /// <returns>Returns the result of the query.</returns>
        public override TResult Execute<TResult>(TResult result, string packageName, string procedureName, built.ParameterCollection parameterCollection)
        {
            // Wraps the package, procedure name and parameters in a Procedure and delegates. Every
            // stored-procedure call therefore ends in the four-argument Execute.
            return Execute(result, new built.Procedure(packageName, procedureName, parameterCollection));
        }

        /// <summary>
        /// Send the Query and brings back the answer.
        /// </summary>
        /// <typeparam name="TResult">Type of object to be returned (DataSet, IDataReader or int)</typeparam>
        /// <param name="result">Result to be returned.</param>
        /// <param name="packageName">Package Name</param>
        /// <param name="procedureName">Procedure Name</param>
        /// <returns>Returns the result of the query.</returns>
        public override TResult Execute<TResult>(TResult result, string packageName, string procedureName)
        {
            // Same delegation as above, for a procedure called without parameters.
            return Execute(result, new built.Procedure(packageName, procedureName));
        }

        /// <summary>
        /// Send the Query and brings back the answer.
        /// </summary>
        /// <typeparam name="TResult">Type of object to be returned (DataSet, IDataReader or int)</typeparam>
        /// <param name="result">Result to be returned.</param>
        /// <param name="procedure">Object that represents the procedure.</param>
        /// <returns>
        /// Returns the result of the query.
        /// </returns>
        public override TResult Execute<TResult>(TResult result, built.Procedure procedure)
        {
            // Passing null for both paging bounds makes the DataSet branch load all rows.
            return Execute<TResult>(result, procedure, null, null);
        }

        /// <summary>
        /// Send the Query and brings back the answer.
        /// </summary>
        /// <typeparam name="TResult">Type of object to be returned (DataSet, IDataReader or int)</typeparam>
        /// <param name="result">Result to be returned.</param>
        /// <param name="procedure">Object that represents the procedure.</param>
        /// <param name="startRow">Start index of the pagination.</param>
        /// <param name="endRow">End index of the pagination</param>
        /// <returns>
        /// Returns the result of the query.
        /// </returns>
        public override TResult Execute<TResult>(TResult result, built.Procedure procedure, int? startRow, int? endRow)
        {
            // Runs a stored procedure and shapes its result by TResult. The incoming value of the
            // result argument is never read: it only lets the compiler infer TResult, and it is
            // overwritten before being returned.
            object returnValue = null;

            // A new command replaces the previous one on every call, so OutputParameters reflects
            // only the most recent Execute.
            Command = new OracleCommand();
            // Remembers whether this call opened the connection. It then closes only what it
            // opened and leaves a caller-opened connection, and its transaction, open.
            var isClosedConnection = Connection.State == ConnectionState.Closed;

            if (isClosedConnection)
                Connection.Open();

            Command.Connection = Connection;
            // Names longer than 30 characters are cut to their first 30. For example, a
            // 34-character name is sent without its last four characters; names of 30 or fewer
            // pass unchanged.
            Command.CommandText = procedure.Name.Length <= 30 ? procedure.Name : procedure.Name.Substring(0, 30);

            Command.CommandType = CommandType.StoredProcedure;
            // SizeLongType comes from the base class and sets how much data ODP.NET fetches up
            // front for LONG and LONG RAW columns.
            Command.InitialLONGFetchSize = SizeLongType;
            // ODP.NET binds parameters by position unless BindByName is set. Binding by name lets
            // the collection list arguments in any order, as long as the names match the
            // procedure's names as adjusted by AttachParameters.
            Command.BindByName = true;
            Command.CommandTimeout = m_commandTimeout;
            // Must run after Command is assigned, since AttachParameters clears and refills
            // Command.Parameters.
            AttachParameters(procedure.Parameters);

            // Commands join the pending transaction when one exists; otherwise each runs on its
            // own.
            if (Transaction != null)
                Command.Transaction = Transaction;
            if (typeof(TResult).Equals(typeof(DataSet)))
            {
                var dataSet = new DataSet();
                var oraAdapter = new OracleDataAdapter();
                dataSet.Locale = CultureInfo.InvariantCulture;
                oraAdapter.SelectCommand = Command;

                // Paging needs both bounds; they are zero-based and inclusive. For startRow 10 and
                // endRow 19, Fill skips the first 10 records and loads the next 19 - 10 + 1 = 10
                // into a table named DataSetPaged. If either bound is missing, the whole result is
                // loaded into the default table.
                if (startRow.HasValue && endRow.HasValue)
                    oraAdapter.Fill(dataSet, startRow.Value, endRow.Value - startRow.Value + 1, "DataSetPaged");
                else
                    oraAdapter.Fill(dataSet);

                returnValue = dataSet;
            }
            else if (typeof(TResult).Equals(typeof(IDataReader)))
            {
                // When this call opened the connection, CloseConnection hands closing over to the
                // reader, and the connection closes when the caller closes the reader. Setting the
                // flag to false stops the method from closing the connection under the
                // still-unread reader. With a caller-opened connection, the caller stays
                // responsible for it.
                var reader = Command.ExecuteReader(isClosedConnection ? CommandBehavior.CloseConnection : CommandBehavior.Default);
                isClosedConnection = false;
                returnValue = reader;
            }
            else if (typeof(TResult).Equals(typeof(DataTable)))
            {
                var dt = new DataTable();
                dt.Locale = CultureInfo.InvariantCulture;
                // Load consumes the whole reader, and the reader is closed before the connection
                // may be closed below. The DataTable stays usable after the connection is gone.
                var reader = Command.ExecuteReader();
                dt.Load(reader);
                reader.Close();
                returnValue = dt;
            }
            else if (typeof(TResult).Equals(typeof(int)))
                returnValue = Command.ExecuteNonQuery();
            else
                returnValue = Command.ExecuteScalar();

            // For int, ExecuteNonQuery supplies the affected-row count. Any other TResult takes
            // the first column of the first row from ExecuteScalar, so TResult must match that
            // value's runtime type. A mismatch throws InvalidCastException, and a null scalar with
            // a value-type TResult throws when unboxed.
            result = (TResult)returnValue;

            // Skipped in the IDataReader branch, whose reader now owns the connection, and when
            // the caller had opened the connection.
            if (isClosedConnection)
                Connection.Close();

            return result;
        }

        /// <summary>
        /// Executes the specified query.
        /// </summary>
        /// <typeparam name="TResult">The type of the t result.</typeparam>
        /// <param name="result">The result.</param>
        /// <param name="query">The query.</param>
        /// <returns></returns>
        public override TResult Execute<TResult>(TResult result, built.Query query)
        {
            // Same flow as the procedure overload, but the text comes from MakeScript(query) and
            // runs as plain SQL, with no parameters and no paging. Command.Parameters stays empty,
            // so OutputParameters returns an empty collection afterwards.
            object returnValue = null;

            Command = new OracleCommand();
            var isClosedConnection = Connection.State == ConnectionState.Closed;

            if (isClosedConnection)
                Connection.Open();

            Command.Connection = Connection;
            // A query with no tables makes MakeScript return an empty string, and that empty
            // string becomes the command text.
            Command.CommandText = MakeScript(query);

            Command.CommandType = CommandType.Text;
            Command.InitialLONGFetchSize = SizeLongType;
            Command.CommandTimeout = m_commandTimeout;

            if (Transaction != null)
                Command.Transaction = Transaction;

            if (typeof(TResult).Equals(typeof(DataSet)))
            {
                var dataSet = new DataSet();
                var oraAdapter = new OracleDataAdapter();

                dataSet.Locale = CultureInfo.InvariantCulture;
                oraAdapter.SelectCommand = Command;

                oraAdapter.Fill(dataSet);

                returnValue = dataSet;
            }
            else if (typeof(TResult).Equals(typeof(IDataReader)))
            {
                // As in the procedure overload, the reader takes over closing a connection that
                // this call opened.
                var reader = Command.ExecuteReader(isClosedConnection ? CommandBehavior.CloseConnection : CommandBehavior.Default);
                isClosedConnection = false;
                returnValue = reader;
            }
            else if (typeof(TResult).Equals(typeof(DataTable)))
            {
                var dt = new DataTable();
                dt.Locale = CultureInfo.InvariantCulture;
                var reader = Command.ExecuteReader();
                dt.Load(reader);
                reader.Close();
                returnValue = dt;
            }
            else if (typeof(TResult).Equals(typeof(int)))
                returnValue = Command.ExecuteNonQuery();
            else
                returnValue = Command.ExecuteScalar();

            result = (TResult)returnValue;

            if (isClosedConnection)
                Connection.Close();

            return result;
        }

        /// <summary>
        /// Executes the specified query.
        /// </summary>
        /// <typeparam name="TResult">The type of the t result.</typeparam>
        /// <param name="result">The result.</param>
        /// <param name="query">The query.</param>
        /// <returns></returns>
        public override TResult Execute<TResult>(TResult result, string query)
        {
            // Runs caller-supplied SQL text unchanged, with the same TResult dispatch and
            // connection handling as the other overloads.
            object returnValue = null;

            Command = new OracleCommand();
            var isClosedConnection = Connection.State == ConnectionState.Closed;

            if (isClosedConnection)
                Connection.Open();

            Command.Connection = Connection;
            Command.CommandText = query;

            Command.CommandType = CommandType.Text;
            Command.InitialLONGFetchSize = SizeLongType;
            Command.CommandTimeout = m_commandTimeout;

            if (Transaction != null)
                Command.Transaction = Transaction;

            if (typeof(TResult).Equals(typeof(DataSet)))
            {
                var dataSet = new DataSet();
                var oraAdapter = new OracleDataAdapter();

                dataSet.Locale = CultureInfo.InvariantCulture;
                oraAdapter.SelectCommand = Command;

                oraAdapter.Fill(dataSet);

                returnValue = dataSet;
            }
            else if (typeof(TResult).Equals(typeof(IDataReader)))
            {
                // A reader from a connection this call opened closes that connection when the
                // reader is closed; otherwise the caller's connection stays open.
                var reader = Command.ExecuteReader(isClosedConnection ? CommandBehavior.CloseConnection : CommandBehavior.Default);
                isClosedConnection = false;
                returnValue = reader;
            }
            else if (typeof(TResult).Equals(typeof(DataTable)))
            {
                var dt = new DataTable();
                dt.Locale = CultureInfo.InvariantCulture;
                var reader = Command.ExecuteReader();
                dt.Load(reader);
                reader.Close();
                returnValue = dt;
            }
            else if (typeof(TResult).Equals(typeof(int)))
                returnValue = Command.ExecuteNonQuery();
            else
                returnValue = Command.ExecuteScalar();

            // Same casting rule as the procedure overload: TResult must match the runtime type of
            // the value produced.
            result = (TResult)returnValue;

            if (isClosedConnection)
                Connection.Close();

            return result;
        }

        /// <summary>
        /// Gets the output parameters of procedure.
        /// </summary>
        /// <value>
        /// The output parameters.
        /// </value>
        public override built.ParameterCollection OutputParameters
        {
            // Reads the Command of the most recent Execute, so call it after an Execute and before
            // the next one. Before any Execute, Command is null and the loop throws
            // NullReferenceException. The values are those ODP.NET filled in when the command ran.
            get
            {
                var parameters = new built.ParameterCollection();

                foreach (OracleParameter item in Command.Parameters)
                {
                    // Keeps Output, InputOutput and ReturnValue parameters and leaves out pure
                    // inputs.
                    if (item.Direction != ParameterDirection.Input)
                    {
                        parameters.Add(item.ParameterName, item.Direction, item.Value, item.DbType, item.IsNullable, item.Size);
                    }
                }

                return parameters;
            }
        }

        /// <summary>
        /// Attachs the parameters.
        /// </summary>
        /// <param name="parameterCollection">The parameter collection.</param>
        protected override void AttachParameters(built.ParameterCollection parameterCollection)
        {
            // Clearing first makes each call start from an empty list. A null collection leaves
            // the command with no parameters.
            Command.Parameters.Clear();

            if (parameterCollection != null)
            {
                OracleParameter parameter;
                foreach (var param in parameterCollection)
                {
                    parameter = new OracleParameter();
                    parameter.ParameterName = param.Name;

                    // A leading @ is removed so the name can bind by name; for example, @Order
                    // becomes Order.
                    if (parameter.ParameterName.StartsWith("@"))
                    {
                        parameter.ParameterName = parameter.ParameterName.Substring(1, parameter.ParameterName.Length - 1);
                    }

                    // Three names are renamed, compared in lower case: order, option and size
                    // become pOrder, pOption and pSize, so Order becomes pOrder. The procedure's
                    // own parameters must use those names for binding by name to match; other
                    // names pass through unchanged.
                    switch (parameter.ParameterName.ToLower())
                    {
                        case "order":
                            {
                                parameter.ParameterName = "pOrder";
                                break;
                            }
                        case "option":
                            {
                                parameter.ParameterName = "pOption";
                                break;
                            }
                        case "size":
                            {
                                parameter.ParameterName = "pSize";
                                break;
                            }
                    }

                    // GetDBType returns a boxed OracleDbType, hence the cast.
                    parameter.OracleDbType = (OracleDbType)GetDBType(param.DataType);
                    parameter.Value = param.Value;


                    // Booleans are sent as 1 or 0. A value that is neither null nor DBNull becomes
                    // 1 when its text is exactly "True" (the text of bool true) or "1", and 0
                    // otherwise, so the lower-case string "true" yields 0. Null and DBNull pass
                    // through unchanged.
                    if (param.DataType == DbType.Boolean && param.Value != null && param.Value != DBNull.Value)
                    {
                        parameter.Value = 0;
                        if (param.Value.ToString() == (true).ToString() || param.Value.ToString() == "1")
                        {
                            parameter.Value = 1;
                        }
                    }
                    parameter.Direction = param.Direction;

                    // The size is set only when one is given; otherwise ODP.NET keeps its own
                    // value.
                    if (param.Size.HasValue)
                        parameter.Size = param.Size.Value;

                    Command.Parameters.Add(parameter);
                }
            }
        }

        /// <summary>
        /// Gets the DB type.
        /// </summary>
        /// <param name="dbType">Type of the database.</param>
        /// <returns></returns>
        public override object GetDBType(DbType dbType)
        {
            // Maps a DbType to the OracleDbType used for binding. Unsigned types map to the signed
            // type of the same width, Currency to Double and VarNumeric to Int64. Guid maps to
            // Varchar2, so a Guid travels as text, Boolean maps to Char, and DbType.Object maps to
            // RefCursor.
            switch (dbType)
            {
                case DbType.Binary:
                    {
                        return OracleDbType.Raw;
                    }
                case DbType.SByte:
                case DbType.Byte:
                    {
                        return OracleDbType.Byte;
                    }
                case DbType.Date:
                    {
                        return OracleDbType.Date;
                    }
                case DbType.DateTime:
                    {
                        return OracleDbType.TimeStamp;
                    }
                case DbType.Decimal:
                    {
                        return OracleDbType.Decimal;
                    }
                case DbType.Double:
                case DbType.Currency:
                    {
                        return OracleDbType.Double;
                    }
                case DbType.Guid:
                    {
                        return OracleDbType.Varchar2;
                    }
                case DbType.Int16:
                case DbType.UInt16:
                    {
                        return OracleDbType.Int16;
                    }
                case DbType.Int32:
                case DbType.UInt32:
                    {
                        return OracleDbType.Int32;
                    }
                case DbType.Int64:
                case DbType.VarNumeric:
                case DbType.UInt64:
                    {
                        return OracleDbType.Int64;
                    }
                case DbType.Single:
                    {
                        return OracleDbType.Single;
                    }
                case DbType.AnsiString:
                case DbType.String:
                    {
                        return OracleDbType.Varchar2;
                    }
                case DbType.AnsiStringFixedLength:
                case DbType.StringFixedLength:
                case DbType.Boolean:
                    {
                        return OracleDbType.Char;
                    }
                case DbType.Time:
                    {
                        return OracleDbType.TimeStamp;
                    }
                case DbType.Xml:
                    {
                        return OracleDbType.XmlType;
                    }
                case DbType.DateTime2:
                    {
                        return OracleDbType.TimeStamp;
                    }
                case DbType.DateTimeOffset:
                    {
                        return OracleDbType.TimeStamp;
                    }

                case DbType.Object:
                    {
                        return OracleDbType.RefCursor;
                    }

                // Every named DbType member has a case above, so this branch only catches numeric
                // values cast to DbType from outside the enum.
                default:
                    return OracleDbType.NVarchar2;
            }
        }

        public static string GetDBTypeDatabase(DbType dbType)
        {
            // Gives the PL/SQL type names written into the DECLARE section of
            // MakeScript(Procedure). It follows GetDBType, except that every integer width becomes
            // INTEGER, Decimal becomes NUMBER, and Double, Currency and Single become FLOAT.
            switch (dbType)
            {
                case DbType.Binary:
                    {
                        return "RAW";
                    }
                case DbType.SByte:
                case DbType.Byte:
                    {
                        return "BYTE";
                    }
                case DbType.Date:
                    {
                        return "DATE";
                    }
                case DbType.DateTime:
                    {
                        return "TIMESTAMP";
                    }
                case DbType.Decimal:
                    {
                        return "NUMBER";
                    }
                case DbType.Double:
                case DbType.Currency:
                    {
                        return "FLOAT";
                    }
                case DbType.Guid:
                    {
                        return "VARCHAR2";
                    }
                case DbType.Int16:
                case DbType.UInt16:
                    {
                        return "INTEGER";
                    }
                case DbType.Int32:
                case DbType.UInt32:
                    {
                        return "INTEGER";
                    }
                case DbType.Int64:
                case DbType.VarNumeric:
                case DbType.UInt64:
                    {
                        return "INTEGER";
                    }
                case DbType.Single:
                    {
                        return "FLOAT";
                    }
                case DbType.AnsiString:
                case DbType.String:
                    {
                        return "VARCHAR2";
                    }
                case DbType.AnsiStringFixedLength:
                case DbType.StringFixedLength:
                case DbType.Boolean:
                    {
                        return "CHAR";
                    }
                case DbType.Time:
                    {
                        return "TIMESTAMP";
                    }
                case DbType.Xml:
                    {
                        return "XMLTYPE";
                    }
                case DbType.DateTime2:
                    {
                        return "TIMESTAMP";
                    }
                case DbType.DateTimeOffset:
                    {
                        return "TIMESTAMP";
                    }

                case DbType.Object:
                    {
                        return "SYS_REFCURSOR";
                    }

                // As in GetDBType, only values outside the named DbType members reach this branch.
                default:
                    return "OBJECT";
            }
        }

        /// <summary>
        /// Creates Query to be executed.
        /// </summary>
        /// <param name="procedure">Object that represents a procedure.</param>
        /// <returns></returns>
        public override string MakeScript(built.Procedure procedure)
        {
            // Builds an anonymous PL/SQL block that calls the procedure with named arguments;
            // nothing is executed here. Output and InputOutput parameters become local variables
            // named OUT_ plus the parameter name, declared with the type from GetDBTypeDatabase
            // and, when given, a size. Every other parameter is passed as a quoted literal,
            // whatever its type.
            var scriptProcedure = new StringBuilder();
            var parameters = new StringBuilder();
            var declareOutput = new StringBuilder();
            var repeatedOutput = string.Empty;

            foreach (var param in procedure.Parameters)
            {
                if (param.Direction.Equals(ParameterDirection.Output) || param.Direction.Equals(ParameterDirection.InputOutput))
                {
                    repeatedOutput = "OUT_" + param.Name;
                    // For example, an output parameter Total of DbType.Int32 with no size declares
                    // "OUT_Total INTEGER;". A DbType.String output with Size 10 declares
                    // "OUT_Total VARCHAR2(10);".
                    declareOutput.AppendLine(repeatedOutput + " " + GetDBTypeDatabase(param.DataType) + (param.Size == null ? ";" : "(" + param.Size.ToString() + ");"));
                    parameters.Append(param.Name + " => " + repeatedOutput + ", ");
                }
                else
                {
                    // Input values go through EscapeValue and are always wrapped in single quotes,
                    // so 5 is sent as '5' and O'Neil as 'O''Neil'. A null value becomes ''.
                    parameters.Append(param.Name + " => '" + EscapeValue(param.Value) + "', ");
                }
            }

            // The DECLARE section appears only when at least one output variable exists.
            if (declareOutput.Length > 0)
            {
                scriptProcedure.AppendLine("DECLARE ");
                scriptProcedure.AppendLine(declareOutput.ToString());
            }

            scriptProcedure.AppendLine("BEGIN ");
            scriptProcedure.Append(procedure.Package + "." + procedure.Name);

            if (parameters.Length > 0)
            {
                scriptProcedure.AppendLine("(");

                // Each argument ends with ", ". The regex replaces only the final one, at the end
                // of the text, with a space, giving for example "a => 'v', b => OUT_b ".
                var regex = new Regex("(, )$");
                scriptProcedure.Append(regex.Replace(parameters.ToString(), " "));

                scriptProcedure.AppendLine(");");
            }
            else
                scriptProcedure.AppendLine(";");

            // The closing slash line is the SQL*Plus terminator that runs a PL/SQL block in a
            // script. For package P, procedure X, an input a = v and an Int32 output b, the lines
            // are DECLARE, OUT_b INTEGER;, a blank line, BEGIN, P.X(, a => 'v', b => OUT_b );,
            // END; and /.
            scriptProcedure.AppendLine("END; ");
            scriptProcedure.AppendLine("/");

            return scriptProcedure.ToString();
        }

        /// <summary>
        /// Creates Query to be executed.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <returns></returns>
        public override string MakeScript(built.Query query)
        {
            // A query with no tables yields an empty string rather than an exception. The query
            // type chooses the generator, and any type other than Insert, Update or Delete
            // produces a Select.
            if (query.Tables == null || query.Tables.Count < 1)
                return string.Empty;

            switch (query.QueryType)
            {
                case QueryType.Insert:
                    return MakeScriptInsert(query);
                case QueryType.Update:
                    return MakeScriptUpdate(query);
                case QueryType.Delete:
                    return MakeScriptDelete(query);
                default:
                    return MakeScriptSelect(query);
            }
        }

        /// <summary>
        /// Makes the script insert.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <returns></returns>
        protected override string MakeScriptInsert(built.Query query)
        {
            // Uses only the first table. For each field, the name goes into the column list and
            // the escaped value goes into the values list, wrapped on both sides by the delimiter
            // that GetDelimiterDataType returns for the field's type. repeated is empty before the
            // first field and ", " after it, so neither list starts with a separator.
            var queryBuiled = new StringBuilder();
            var values = new StringBuilder();
            var repeated = string.Empty;

            queryBuiled.Append("Insert Into " + query.Tables[0].Name + " (");
            foreach (var field in query.Tables[0].Fields)
            {
                queryBuiled.Append(repeated + field.Name);
                // DataType.Value throws InvalidOperationException when a field has no data type,
                // so every field of an insert must carry one. For a value O'Neil and a delimiter
                // d, the value part is d + O''Neil + d.
                values.Append(repeated + GetDelimiterDataType(field.DataType.Value) + EscapeValue(field.Value) + GetDelimiterDataType(field.DataType.Value));

                repeated = ", ";
            }

            queryBuiled.Append(") Values (");
            queryBuiled.Append(values.ToString());
            queryBuiled.Append(")");

            return queryBuiled.ToString();
        }

        /// <summary>
        /// Makes the script update.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <returns></returns>
        protected override string MakeScriptUpdate(built.Query query)
        {
            // Writes one name = value pair per field of the first table, using the same delimiters
            // and escaping as inserts, then appends the shared where clause. With no where clauses
            // and no Top, the update applies to every row.
            var queryBuiled = new StringBuilder();
            var repeated = string.Empty;

            queryBuiled.Append("Update " + query.Tables[0].Name + " Set ");
            foreach (var field in query.Tables[0].Fields)
            {
                queryBuiled.Append(repeated + field.Name + " = " + GetDelimiterDataType(field.DataType.Value) + EscapeValue(field.Value) + GetDelimiterDataType(field.DataType.Value));

                repeated = ", ";
            }

            queryBuiled.Append(BuildClausulaWhere(query));

            return queryBuiled.ToString();
        }

        /// <summary>
        /// Makes the script delete.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <returns></returns>
        protected override string MakeScriptDelete(built.Query query)
        {
            // Oracle accepts DELETE without FROM, so this yields Delete T followed by the where
            // clause. With no where clauses and no Top, every row of the table is deleted; with
            // Top, the Rownum condition limits how many rows are removed.
            var queryBuiled = new StringBuilder();

            queryBuiled.Append("Delete " + query.Tables[0].Name);
            queryBuiled.Append(BuildClausulaWhere(query));

            return queryBuiled.ToString();
        }

        /// <summary>
        /// Makes the script select.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <returns></returns>
        protected override string MakeScriptSelect(built.Query query)
        {
            // Builds the select list, the From list with joins, Group By and Order By in separate
            // builders and joins them at the end. repeated is empty until the first field is
            // written and ", " after that, and it is shared by the select list and the Group By
            // list.
            var queryBuiled = new StringBuilder();
            var tables = new StringBuilder();
            var groupBy = new StringBuilder();
            var orderby = new StringBuilder();
            var tablesAdded = new List<string>();
            var repeated = string.Empty;
            var joinRepeated = false;
            var haveOrderBy = false;

            queryBuiled.Append("Select ");
            tables.Append(" From ");
            orderby.Append(" Order By ");

            if (query.GroupBy)
                groupBy.Append(" Group By ");

            if (query.Distinct)
                queryBuiled.Append(" Distinct ");

            foreach (var table in query.Tables)
            {
                foreach (var field in table.Fields)
                {
                    queryBuiled.Append(repeated);

                    // With GroupBy on, every field without an aggregate goes into the Group By
                    // list. The first one is found by the list still holding only its header, so
                    // no separator is written before it, even when an aggregate field came first
                    // in the select list.
                    if (query.GroupBy && !field.AggregateFunction.HasValue)
                    {
                        if (groupBy.ToString().Trim() == "Group By")
                            groupBy.Append(table.Name + "." + field.Name);
                        else
                            groupBy.Append(repeated + table.Name + "." + field.Name);
                    }

                    // Each sorted field adds table.field, its sorting text and a comma. The
                    // trailing comma is trimmed at the end, and the clause is written only if
                    // haveOrderBy was set.
                    if (field.OrderBy.HasValue)
                    {
                        haveOrderBy = true;
                        orderby.Append(table.Name + "." + field.Name + " " + GetSortingType(field.OrderBy) + ",");
                    }

                    // An aggregate field is written as function(table.field), using the text that
                    // GetAggregateFunction returns.
                    if (field.AggregateFunction.HasValue)
                        queryBuiled.Append(GetAggregateFunction(field.AggregateFunction.Value) + "(");

                    queryBuiled.Append(table.Name + "." + field.Name);

                    if (field.AggregateFunction.HasValue)
                        queryBuiled.Append(")");

                    // Aliases are double-quoted, which in Oracle keeps their exact case and allows
                    // spaces.
                    if (field.Alias != null)
                        queryBuiled.Append(" As " + "\"" + field.Alias + "\"");

                    repeated = ", ";
                }

                // A table goes into the From list once. It is skipped when tablesAdded already
                // holds it, as happens when it was joined earlier, or when its name already
                // appears anywhere in the From text. The ", " separator is written only once some
                // table has been recorded.
                if (!tablesAdded.Contains(table.Name))
                {
                    if (!tables.ToString().Contains(table.Name))
                        tables.Append((tablesAdded.Count > 0 ? ", " : string.Empty) + table.Name);

                    if (!tablesAdded.Contains(table.Name))
                        tablesAdded.Add(table.Name);
                }

                joinRepeated = false;
                // Joins of this table are written right after it, as join-type text, the joined
                // table and an on ( ... ) condition. A joined table already in tablesAdded is not
                // added again.
                foreach (var join in table.Joins)
                {
                    if (!tablesAdded.Contains(join.TableName))
                    {
                        tables.Append(GetJoinType(join.JoinType) + join.TableName + " on ( ");
                        joinRepeated = false;
                        foreach (var field in join.Fields)
                        {
                            // The first join field needs no operator; each later one is preceded
                            // by its own operator text, and OperatorType.Value throws if a later
                            // field has none. Each condition compares this table's field with the
                            // joined table's field, for example A.Id = B.AId.
                            if (joinRepeated)
                                tables.Append(GetOperatorType(field.OperatorType.Value));

                            tables.Append(table.Name + "." + field.FieldName + " = " + join.TableName + "." + field.JoinFieldName);
                            joinRepeated = true;
                        }
                        tables.Append(")");

                        tablesAdded.Add(join.TableName);
                    }
                }
            }


            // The parts are written in SQL order: From with joins, Where, Group By, then Order By.
            queryBuiled.Append(tables.ToString());
            queryBuiled.Append(BuildClausulaWhere(query));
            queryBuiled.Append(groupBy.ToString());

            if (haveOrderBy)
                queryBuiled.Append(orderby.ToString().TrimEnd(','));

            return queryBuiled.ToString();
        }

        private static string BuildClausulaWhere(built.Query query)
        {
            // Builds the where clause shared by select, update and delete. It returns an empty
            // string when there are no clauses and no Top, and the statement then has no
            // condition.
            var clausulaWhere = new StringBuilder();

            var haveClausulaWhere = false;

            var firstClausulaWhere = false;

            if (query.WhereClauses.Count > 0 || query.Top.HasValue)
            {
                clausulaWhere.Append(" Where ");

                // Top becomes a Rownum condition, compared by the MinorEqual condition text, ahead
                // of the other clauses. Setting haveClausulaWhere joins the clause that follows to
                // it with an operator.
                if (query.Top.HasValue)
                {
                    clausulaWhere.Append(" Rownum " + GetConditionType(ConditionType.MinorEqual) + query.Top.ToString());
                    haveClausulaWhere = true;
                }

                // Clauses are grouped by Level. LINQ's GroupBy keeps groups in the order their
                // first member appears, not in Level order, and each group is written inside its
                // own outer parentheses.
                var groupsClausulaWhere = query.WhereClauses.GroupBy(t => t.Level).Select(whereClauses => whereClauses);

                foreach (var groupClausulasWhere in groupsClausulaWhere)
                {
                    var groupWhere = new StringBuilder();
                    firstClausulaWhere = true;

                    foreach (var clausulaWhereItem in groupClausulasWhere)
                    {
                        // Every clause except the very first of the whole where clause is preceded
                        // by its operator, and an unset OperatorType (0) counts as And. For a
                        // group's first clause, this operator joins the group to what came before.
                        // With no Top, c1 and c2 (Or) at level 1 and c3 (no operator) at level 2
                        // yield ((c1)Or(c2))And((c3)), using the texts GetOperatorType returns.
                        if (haveClausulaWhere)
                            groupWhere.Append(GetOperatorType(clausulaWhereItem.OperatorType == 0 ? OperatorType.And : clausulaWhereItem.OperatorType));

                        if (firstClausulaWhere)
                            groupWhere.Append("(");

                        groupWhere.Append("(");
                        groupWhere.Append(clausulaWhereItem.TableName + "." + clausulaWhereItem.FieldName);
                        groupWhere.Append(GetConditionType(clausulaWhereItem.ConditionType));
                        // The value part depends on the condition. Between writes value and value,
                        // reusing the first value as the upper bound when only one is given; In
                        // and NotIn write a parenthesised list; IsNull writes no value. Each value
                        // is escaped and wrapped in the delimiter for the clause's data type.
                        switch (clausulaWhereItem.ConditionType)
                        {
                            case ConditionType.Between:
                                groupWhere.Append(GetDelimiterDataType(clausulaWhereItem.DataType) + EscapeValue(clausulaWhereItem.Values[0]) + GetDelimiterDataType(clausulaWhereItem.DataType) + " and " +
                                          GetDelimiterDataType(clausulaWhereItem.DataType) + EscapeValue(clausulaWhereItem.Values.Count > 1 ? clausulaWhereItem.Values[1] : clausulaWhereItem.Values[0])
                                          + GetDelimiterDataType(clausulaWhereItem.DataType));
                                break;
                            case ConditionType.Like:
                                groupWhere.Append(GetDelimiterDataType(clausulaWhereItem.DataType) + EscapeValue(clausulaWhereItem.Values[0]) + GetDelimiterDataType(clausulaWhereItem.DataType));
                                break;
                            case ConditionType.In:
                            case ConditionType.NotIn:
                                // Escaped values are joined with delimiter, comma, delimiter, and
                                // a delimiter is added at each end. With a quote delimiter, the
                                // values x and y become ('x','y'), and an empty Values list yields
                                // ('').
                                groupWhere.Append("(" + GetDelimiterDataType(clausulaWhereItem.DataType) + string.Join(GetDelimiterDataType(clausulaWhereItem.DataType) + "," +
                                          GetDelimiterDataType(clausulaWhereItem.DataType), clausulaWhereItem.Values.Select(v => EscapeValue(v))) + GetDelimiterDataType(clausulaWhereItem.DataType) + ")");
                                break;
                            case ConditionType.IsNull:
                                break;
                            default:
                                // Like and every condition without its own case use only the first
                                // value, so Values must hold at least one.
                                groupWhere.Append(GetDelimiterDataType(clausulaWhereItem.DataType) + EscapeValue(clausulaWhereItem.Values[0]) + GetDelimiterDataType(clausulaWhereItem.DataType));
                                break;
                        }

                        groupWhere.Append(")");
                        haveClausulaWhere = true;
                        firstClausulaWhere = false;
                    }

                    // Closes the group's outer parenthesis, which was opened before the group's
                    // first clause.
                    clausulaWhere.Append(groupWhere.ToString() + ")");
                }
            }

            return clausulaWhere.ToString();
        }

        private static string EscapeValue(object value)
        {
            // Doubles each single quote so the value fits inside a quoted SQL literal: O'Neil
            // becomes O''Neil. Values pass through ToString, so numbers and dates follow the
            // current culture's formatting. Null returns null, which string concatenation treats
            // as empty.
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Gets the procedure parameters informations.
        /// </summary>
        /// <param name="packageName">Name of package.</param>
        /// <param name="procedureName">Name of procedure.</param>
        /// <returns>List of parameters.</returns>
        public override IEnumerable<built.Parameters> GetProcedureParameters(string packageName, string procedureName)
        {
            // This is an iterator, so nothing runs, not even opening the connection, until the
            // caller starts enumerating. The command is disposed when enumeration finishes or the
            // enumerator is disposed.
            using (var cmd = new OracleCommand(procedureName, Connection))
            {
                var isClosedConnection = Connection.State == ConnectionState.Closed;
                if (isClosedConnection)
                    Connection.Open();

                cmd.CommandType = CommandType.StoredProcedure;
                // DeriveParameters asks the database for the procedure's parameter list and needs
                // an open connection, hence the open and close around it. If this call opened the
                // connection, it is closed again before any parameter is yielded.
                OracleCommandBuilder.DeriveParameters(cmd);

                if (isClosedConnection)
                    Connection.Close();

                foreach (OracleParameter param in cmd.Parameters)
                {
                    // Only Input and InputOutput parameters are returned, each with a null value
                    // and the derived name, direction, type, nullability and size.
                    if (param.Direction == ParameterDirection.Input || param.Direction == ParameterDirection.InputOutput)
                    {
                        yield return new built.Parameters(param.ParameterName, param.Direction, null, param.DbType, param.IsNullable, param.Size);
                    }
                }
            }
        }
    }
}
