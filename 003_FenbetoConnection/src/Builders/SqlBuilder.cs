/*
 * Runs stored procedures and SQL text against SQL Server over one SqlConnection, and turns Query
 * and Procedure descriptions into T-SQL text. Each Execute call builds a fresh SqlCommand into the
 * shared Command property. It opens the connection only if it found it closed, closes it again
 * afterwards, and enlists the pending Transaction if one was begun. The generic type argument
 * chooses how the command runs: a DataSet through an adapter, an IDataReader, a DataTable, an
 * integer row count, or otherwise a scalar. OutputParameters reads from whichever command ran
 * last, so read it after the Execute it belongs to and before the next one.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Fenbeto.Connection.Collections;
using Fenbeto.Connection.Enums;

#endregion

namespace Fenbeto.Connection.Builders
{
    public class SqlBuilder : ABuilder
    {
        #region Private properties

        /// <summary>
        /// Created by the constructors and never replaced; every command and transaction in this
        /// class runs on it.
        /// </summary>
        private SqlConnection Connection { get; set; }

        /// <summary>
        /// Null when no transaction is pending. BeginTransaction sets it, commit or rollback clears
        /// it, and every command built while it is set is attached to it.
        /// </summary>
        private SqlTransaction Transaction { get; set; }

        /// <summary>
        /// Replaced by every Execute call and kept afterwards so OutputParameters can read the
        /// values the server wrote back; null until the first Execute.
        /// </summary>
        private SqlCommand Command { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Timeout in seconds given to every command; it stays 30 unless the second constructor
        /// receives a value other than -1.
        /// </summary>
        private int _commandTimeout = 30;

        /// <summary>
        /// Only creates the connection; nothing is opened until Open or an Execute call.
        /// </summary>
        public SqlBuilder(string connectionString)
        {
            Connection = new SqlConnection(connectionString);
        }

        public SqlBuilder(string connectionString, int commandTimeout)
        {
            Connection = new SqlConnection(connectionString);
            // -1 keeps the 30 second default; any other value, including 0, replaces it.
            if (commandTimeout != -1)
                _commandTimeout = commandTimeout;
        }

        #endregion

        #region Public properties

        public override void Open()
        {
            // Checking the state first makes repeated calls harmless, since SqlConnection.Open
            // throws on a connection that is already open.
            if (Connection.State == ConnectionState.Open)
                return;

            Connection.Open();
        }

        public override void Close()
        {
            // Skipping when already closed lets Close be called more than once.
            if (Connection.State == ConnectionState.Closed)
                return;

            Connection.Close();
        }

        public override void BeginTransaction(IsolationLevel isolationLevel)
        {
            // A second call while a transaction is pending is ignored, so the first isolation
            // level stays in force. SqlConnection.BeginTransaction needs an open connection, so
            // call Open first.
            if (Transaction == null)
                Transaction = Connection.BeginTransaction(isolationLevel);
        }

        public override void CommitTransaction()
        {
            if (Transaction == null)
                return;

            Transaction.Commit();
            // Clearing the reference lets a new transaction begin and keeps later commands out of
            // the finished one.
            Transaction = null;
        }

        public override void RollbackTransaction()
        {
            if (Transaction != null)
                Transaction.Rollback();
            // Cleared even when nothing was pending, so the builder always leaves this method with
            // no transaction.
            Transaction = null;
        }

        public override TResult Execute<TResult>(TResult result, string packageName, string procedureName,
            ParameterCollection parameterCollection)
        {
            // Wraps the package and procedure names into a Procedure, whose Name becomes the
            // CommandText in the paged overload.
            return Execute(result, new Procedure(packageName, procedureName, parameterCollection));
        }

        public override TResult Execute<TResult>(TResult result, string packageName, string procedureName)
        {
            return Execute(result, new Procedure(packageName, procedureName));
        }

        public override TResult Execute<TResult>(TResult result, Procedure procedure)
        {
            // Null bounds mean no paging, so a DataSet result is filled with every row.
            return Execute(result, procedure, null, null);
        }

        /// <summary>
        /// The value passed as result only fixes TResult and is overwritten. Example: Execute(new
        /// DataSet(), proc, 10, 19) skips the first 10 records and loads the next 10 into a table
        /// named DataSetPaged.
        /// </summary>
        public override TResult Execute<TResult>(TResult result, Procedure procedure, int? startRow, int? endRow)
        {
            SqlDataAdapter sqlDataAdapter;
            SqlDataReader sqlDataReader;
            DataSet dataSet;
            DataTable dataTable;


            object executeResult = null;

            Command = new SqlCommand();

            // Remembers whether this call opened the connection, so only a connection it opened is
            // closed at the end; a connection opened by Open stays open.
            var isClosed = Connection.State == ConnectionState.Closed;
            if (isClosed)
                Connection.Open();

            Command.Connection = Connection;
            Command.CommandText = procedure.Name;
            Command.CommandType = CommandType.StoredProcedure;
            Command.CommandTimeout = _commandTimeout;

            // Must run after Command is created above, because AttachParameters clears and fills
            // Command.Parameters.
            AttachParameters(procedure.Parameters);

            // SqlCommand will not run on a connection with a pending local transaction unless the
            // command is enlisted in it, so this step is needed inside a transaction.
            if (Transaction != null) Command.Transaction = Transaction;

            if (typeof (TResult).Equals(typeof (DataSet)))
            {
                dataSet = new DataSet();
                sqlDataAdapter = new SqlDataAdapter();
                dataSet.Locale = CultureInfo.InvariantCulture;
                sqlDataAdapter.SelectCommand = Command;

                // Paging needs both bounds. startRow is the zero-based record to start from, and
                // endRow is inclusive, so 0 and 9 give 10 records.
                if (startRow.HasValue && endRow.HasValue)
                    sqlDataAdapter.Fill(dataSet, startRow.Value, endRow.Value - startRow.Value + 1, "DataSetPaged");
                else
                    sqlDataAdapter.Fill(dataSet);

                executeResult = dataSet;
            }
            else if (typeof (TResult).Equals(typeof (IDataReader)))
            {
                // The reader is returned open, so the connection cannot be closed here. When this
                // call opened the connection, CloseConnection makes closing the reader close the
                // connection too.
                sqlDataReader = isClosed ? Command.ExecuteReader(CommandBehavior.CloseConnection) : Command.ExecuteReader();
                // Clearing the flag skips the Close at the end, which would otherwise cut the
                // reader off.
                isClosed = false;
                executeResult = sqlDataReader;
            }
            else if (typeof (TResult).Equals(typeof (DataTable)))
            {
                dataTable = new DataTable();
                dataTable.Locale = CultureInfo.InvariantCulture;
                sqlDataReader = Command.ExecuteReader();
                dataTable.Load(sqlDataReader);
                // Closed right after loading so the connection is free for the next command.
                sqlDataReader.Close();
                executeResult = dataTable;
            }
            else if (typeof (TResult).Equals(typeof (Int32)) ||
                     typeof (TResult).Equals(typeof (Int64)) ||
                     typeof (TResult).Equals(typeof (Int16)) ||
                     typeof (TResult).Equals(typeof (Int32)))
                executeResult = Convert.ChangeType(Command.ExecuteNonQuery(), typeof (TResult));
            else
                executeResult = Command.ExecuteScalar();

            result = (TResult) executeResult;

            if (isClosed)
                Connection.Close();

            return result;
        }

        /// <summary>
        /// Same flow as the procedure overload, with three differences. The SQL text comes from
        /// MakeScript with the values written into it, no parameters are attached, and there is no
        /// paging. Only Int32 runs as a non-query, so other integer types go through ExecuteScalar.
        /// </summary>
        public override TResult Execute<TResult>(TResult result, Query query)
        {
            SqlDataAdapter sqlDataAdapter;
            SqlDataReader sqlDataReader;
            DataSet dataSet;
            DataTable dataTable;
            object executeResult = null;

            Command = new SqlCommand();
            var isClosed = Connection.State == ConnectionState.Closed;
            if (isClosed)
                Connection.Open();

            Command.Connection = Connection;
            // A query with no tables gives an empty string here.
            Command.CommandText = MakeScript(query);
            Command.CommandType = CommandType.Text;
            Command.CommandTimeout = _commandTimeout;

            if (Transaction != null) Command.Transaction = Transaction;

            if (typeof (TResult).Equals(typeof (DataSet)))
            {
                dataSet = new DataSet();
                sqlDataAdapter = new SqlDataAdapter();
                dataSet.Locale = CultureInfo.InvariantCulture;
                sqlDataAdapter.SelectCommand = Command;
                sqlDataAdapter.Fill(dataSet);

                executeResult = dataSet;
            }
            else if (typeof (TResult).Equals(typeof (IDataReader)))
            {
                sqlDataReader = isClosed ? Command.ExecuteReader(CommandBehavior.CloseConnection) : Command.ExecuteReader();
                isClosed = false;
                executeResult = sqlDataReader;
            }
            else if (typeof (TResult).Equals(typeof (DataTable)))
            {
                dataTable = new DataTable();
                dataTable.Locale = CultureInfo.InvariantCulture;
                sqlDataReader = Command.ExecuteReader();
                dataTable.Load(sqlDataReader);
                sqlDataReader.Close();
                executeResult = dataTable;
            }
            else if (typeof (TResult).Equals(typeof (Int32)))
                executeResult = Command.ExecuteNonQuery();
            else
                executeResult = Command.ExecuteScalar();

            result = (TResult) executeResult;

            if (isClosed)
                Connection.Close();

            return result;
        }

        /// <summary>
        /// Runs the caller's SQL text unchanged, with the same result-type rules as the Query
        /// overload.
        /// </summary>
        public override TResult Execute<TResult>(TResult result, string query)
        {
            SqlDataAdapter sqlDataAdapter;
            SqlDataReader sqlDataReader;
            DataSet dataSet;
            DataTable dataTable;
            object executeResult = null;

            Command = new SqlCommand();
            var isClosed = Connection.State == ConnectionState.Closed;
            if (isClosed)
                Connection.Open();

            Command.Connection = Connection;
            Command.CommandText = query;
            Command.CommandType = CommandType.Text;
            Command.CommandTimeout = _commandTimeout;

            if (Transaction != null) Command.Transaction = Transaction;

            if (typeof (TResult).Equals(typeof (DataSet)))
            {
                dataSet = new DataSet();
                sqlDataAdapter = new SqlDataAdapter();
                dataSet.Locale = CultureInfo.InvariantCulture;
                sqlDataAdapter.SelectCommand = Command;
                sqlDataAdapter.Fill(dataSet);

                executeResult = dataSet;
            }
            else if (typeof (TResult).Equals(typeof (IDataReader)))
            {
                sqlDataReader = isClosed ? Command.ExecuteReader(CommandBehavior.CloseConnection) : Command.ExecuteReader();
                isClosed = false;
                executeResult = sqlDataReader;
            }
            else if (typeof (TResult).Equals(typeof (DataTable)))
            {
                dataTable = new DataTable();
                dataTable.Locale = CultureInfo.InvariantCulture;
                sqlDataReader = Command.ExecuteReader();
                dataTable.Load(sqlDataReader);
                sqlDataReader.Close();
                executeResult = dataTable;
            }
            else if (typeof (TResult).Equals(typeof (Int32)))
                executeResult = Command.ExecuteNonQuery();
            else
                executeResult = Command.ExecuteScalar();

            result = (TResult) executeResult;

            if (isClosed)
                Connection.Close();

            return result;
        }

        /// <summary>
        /// Returns every non-input parameter of the last command (Output, InputOutput and
        /// ReturnValue) with the value the server set. For a reader, ADO.NET fills those values
        /// only after the reader is closed.
        /// </summary>
        public override ParameterCollection OutputParameters
        {
            get
            {
                var parameterCollection = new ParameterCollection();

                foreach (SqlParameter sqlParameter in Command.Parameters)
                {
                    if (sqlParameter.Direction != ParameterDirection.Input)
                        parameterCollection.Add(sqlParameter.ParameterName, sqlParameter.Direction, sqlParameter.Value,
                            sqlParameter.DbType, sqlParameter.IsNullable, sqlParameter.Size);
                }

                return parameterCollection;
            }
        }

        protected override void AttachParameters(ParameterCollection parameterCollection)
        {
            Command.Parameters.Clear();
            // A null collection runs the procedure with no parameters.
            if (parameterCollection != null)
            {
                SqlParameter sqlParameter;
                foreach (var par in parameterCollection)
                {
                    // Parameters typed DbType.Object are not added to the command at all.
                    if (par.DataType != DbType.Object)
                    {
                        sqlParameter = new SqlParameter();
                        sqlParameter.ParameterName = par.Name;
                        // GetDBType returns a boxed SqlDbType, so this cast unboxes it.
                        sqlParameter.SqlDbType = (SqlDbType) GetDBType(par.DataType);
                        sqlParameter.Value = par.Value;
                        sqlParameter.Direction = par.Direction;
                        // Without a size, SqlParameter infers one from the value.
                        if (par.Size.HasValue)
                            sqlParameter.Size = par.Size.Value;
                        Command.Parameters.Add(sqlParameter);
                    }
                }
            }
        }

        /// <summary>
        /// Maps a provider-neutral DbType to the SQL Server type used for parameters and for the
        /// variables MakeScript declares. Unsigned types map to the signed type of the same width
        /// (UInt32 to Int), VarNumeric maps to BigInt, both fixed-length string kinds map to Char,
        /// and anything not listed, such as Object, maps to Variant.
        /// </summary>
        public override object GetDBType(DbType dbType)
        {
            switch (dbType)
            {
                case DbType.Binary:
                    return SqlDbType.Binary;
                case DbType.Byte:
                case DbType.SByte:
                    return SqlDbType.TinyInt;
                case DbType.Boolean:
                    return SqlDbType.Bit;
                case DbType.Currency:
                    return SqlDbType.Money;
                case DbType.Date:
                    return SqlDbType.Date;
                case DbType.DateTime:
                    return SqlDbType.DateTime;
                case DbType.Decimal:
                    return SqlDbType.Decimal;
                case DbType.Double:
                    return SqlDbType.Float;
                case DbType.Guid:
                    return SqlDbType.UniqueIdentifier;
                case DbType.Int16:
                case DbType.UInt16:
                    return SqlDbType.SmallInt;
                case DbType.Int32:
                case DbType.UInt32:
                    return SqlDbType.Int;
                case DbType.Int64:
                case DbType.UInt64:
                case DbType.VarNumeric:
                    return SqlDbType.BigInt;
                case DbType.Single:
                    return SqlDbType.Real;
                case DbType.AnsiString:
                    return SqlDbType.VarChar;
                case DbType.String:
                    return SqlDbType.NVarChar;
                case DbType.Time:
                    return SqlDbType.Time;
                case DbType.AnsiStringFixedLength:
                case DbType.StringFixedLength:
                    return SqlDbType.Char;
                case DbType.Xml:
                    return SqlDbType.Xml;
                case DbType.DateTime2:
                    return SqlDbType.DateTime2;
                case DbType.DateTimeOffset:
                    return SqlDbType.DateTimeOffset;
                default:
                    return SqlDbType.Variant;
            }
        }

        public override string MakeScript(Procedure procedure)
        {
            StringBuilder script = new StringBuilder();

            StringBuilder parameters = new StringBuilder();
            StringBuilder DeclareParameters = new StringBuilder();

            foreach (var parametro in procedure.Parameters)
            {
                if (parametro.Direction.Equals(ParameterDirection.Output) ||
                    parametro.Direction.Equals(ParameterDirection.InputOutput))
                {
                    // The declared type is the SqlDbType enum name from GetDBType; for example,
                    // String with size 50 gives declare @OUT_x NVarChar(50).
                    DeclareParameters.AppendLine("declare @OUT_" + parametro.Name + " " +
                                                 GetDBType(parametro.DataType).ToString() +
                                                 (parametro.Size == null ? string.Empty : ("(" + parametro.Size.ToString() + ")")));
                    parameters.Append(" @" + parametro.Name + "=@Out_" + parametro.Name + " OUTPUT, ");
                }
                else if (parametro.Direction.Equals(ParameterDirection.Input))
                    parameters.Append(" @" + parametro.Name + "='" + EscapeLiteral(parametro.Value) + "', ");
            }
            // With no output parameters this adds only a blank line before EXEC.
            script.AppendLine(DeclareParameters.ToString());

            script.AppendLine("EXEC " + procedure.Name);

            // Replaces the comma and space after the last parameter with a single space.
            script.AppendLine(new Regex(@"(, )$").Replace(parameters.ToString(), " "));

            return script.ToString();
        }

        public override string MakeScript(Query query)
        {
            // Without tables there is nothing to name, so an empty string is returned.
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
            }

            // Select is also the fallback for any QueryType value not matched above.
            return MakeScriptSelect(query);
        }

        /// <summary>
        /// Only the first table is written. Each value is wrapped on both sides by the delimiter
        /// GetDelimiterDataType gives for its type, and its single quotes are doubled. Every field
        /// needs DataType set, since .Value on an empty nullable throws InvalidOperationException.
        /// </summary>
        protected override string MakeScriptInsert(Query query)
        {
            StringBuilder script = new StringBuilder();
            StringBuilder values = new StringBuilder();
            string delimiter = string.Empty;

            script.Append("Insert Into " + query.Tables[0].Name + " (");

            foreach (var field in query.Tables[0].Fields)
            {
                script.Append(delimiter + field.Name);
                values.Append(delimiter + GetDelimiterDataType(field.DataType.Value) + EscapeLiteral(field.Value) +
                              GetDelimiterDataType(field.DataType.Value));
                delimiter = ", ";
            }

            script.Append(") Values (");
            script.Append(values.ToString());
            script.Append(")");

            return script.ToString();
        }

        /// <summary>
        /// Sets every field of the first table, then appends the where clause. With no where
        /// clauses BuildClausulaWhere returns an empty string, so the statement updates every row.
        /// </summary>
        protected override string MakeScriptUpdate(Query query)
        {
            StringBuilder script = new StringBuilder();
            string delimiter = string.Empty;

            script.Append("Update " + query.Tables[0].Name + " Set ");

            foreach (Field field in query.Tables[0].Fields)
            {
                script.Append(delimiter + field.Name + " = " + GetDelimiterDataType(field.DataType.Value) + EscapeLiteral(field.Value) +
                              GetDelimiterDataType(field.DataType.Value));
                delimiter = ", ";
            }

            script.Append(BuildClausulaWhere(query));

            return script.ToString();
        }

        /// <summary>
        /// As with update, when there are no where clauses every row of the first table is deleted.
        /// </summary>
        protected override string MakeScriptDelete(Query query)
        {
            StringBuilder script = new StringBuilder();

            script.Append("Delete " + query.Tables[0].Name);
            script.Append(BuildClausulaWhere(query));

            return script.ToString();
        }

        /// <summary>
        /// Assembles Select, From, Where, Group By and Order By in that order from all tables,
        /// qualifying each column as table.field. Example: table T with fields Id and Name aliased
        /// N gives Select T.Id, T.Name As [N] From T.
        /// </summary>
        protected override string MakeScriptSelect(Query query)
        {
            StringBuilder select = new StringBuilder();
            StringBuilder from = new StringBuilder();
            StringBuilder groupBy = new StringBuilder();
            StringBuilder orderBy = new StringBuilder();
            List<string> tablesAdded = new List<string>();
            string delimiter = string.Empty;
            var joinAdded = false;
            var sortingAdded = false;

            select.Append("Select ");
            from.Append(" From ");

            // Order By is always started but is appended only when some field asked for sorting.
            orderBy.Append(" Order By ");

            if (query.GroupBy)
                groupBy.Append(" Group By ");

            if (query.Distinct)
                select.Append(" Distinct ");

            // Top is written as given, before the column list.
            if (query.Top != null)
                select.Append(" Top " + query.Top.ToString() + " ");

            foreach (Tables tables in query.Tables)
            {
                foreach (var field in tables.Fields)
                {
                    select.Append(delimiter);

                    // With grouping on, each field that has no aggregate goes into Group By, in
                    // the same order as the select list.
                    if (query.GroupBy && field.AggregateFunction == null)
                    {
                        // The first grouped column is recognised because the builder still holds
                        // only the keyword, so no leading comma is written.
                        if (groupBy.ToString().Trim() == "Group By")
                            groupBy.Append(tables.Name + "." + field.Name);
                        else
                            groupBy.Append(delimiter + tables.Name + "." + field.Name);
                    }

                    if (field.OrderBy != null)
                    {
                        sortingAdded = true;

                        // Sort entries follow the order the fields appear across tables. Each
                        // entry ends with a comma, and the final one is trimmed off at the end.
                        orderBy.Append(tables.Name + "." + field.Name + " " + GetSortingType(field.OrderBy) + ",");
                    }

                    if (field.AggregateFunction != null)
                        select.Append(GetAggregateFunction(field.AggregateFunction.Value) + "(");

                    select.Append(tables.Name + "." + field.Name);

                    if (field.AggregateFunction != null)
                        select.Append(")");

                    if (field.Alias != null)
                        select.Append(" As [" + field.Alias + "]");

                    delimiter = ", ";
                }

                // A table already in the From list is not written again, whether it was listed
                // earlier or brought in by a join.
                if (!tablesAdded.Contains(tables.Name))
                {
                    from.Append((tablesAdded.Count > 0 ? ", " : string.Empty) + tables.Name);

                    tablesAdded.Add(tables.Name);
                }

                joinAdded = false;

                foreach (Join join in tables.Joins)
                {
                    // A join to a table already present is skipped entirely, including its on
                    // condition.
                    if (!tablesAdded.Contains(join.TableName))
                    {
                        from.Append(GetJoinType(join.JoinType) + join.TableName + " on ( ");

                        joinAdded = false;

                        foreach (JoinField joinField in join.Fields)
                        {
                            // The first join field's operator is ignored. Each later field's
                            // OperatorType links it to the previous one, and it must be set or
                            // .Value throws.
                            if (joinAdded)
                                from.Append(GetOperatorType(joinField.OperatorType.Value));

                            // Each join field compares the owning table's column with the joined
                            // table's column for equality.
                            from.Append(tables.Name + "." + joinField.FieldName + " = " + join.TableName + "." +
                                        joinField.JoinFieldName);

                            joinAdded = true;
                        }

                        from.Append(")");

                        tablesAdded.Add(join.TableName);
                    }
                }
            }

            select.Append(from.ToString());

            select.Append(BuildClausulaWhere(query));

            select.Append(groupBy.ToString());

            if (sortingAdded)
                select.Append(orderBy.ToString().TrimEnd(','));

            return select.ToString();
        }

        /// <summary>
        /// An iterator, so nothing runs until the result is enumerated. DeriveParameters then asks
        /// the server for the procedure's parameters, opening the connection only for that call if
        /// it was closed. Only Input and InputOutput parameters are yielded, each with a null
        /// value.
        /// </summary>
        public override IEnumerable<Collections.Parameters> GetProcedureParameters(string packageName,
            string procedureName)
        {
            using (var cmd = new SqlCommand(procedureName, Connection))
            {
                var isClosed = Connection.State == ConnectionState.Closed;
                if (isClosed)
                    Connection.Open();

                cmd.CommandType = CommandType.StoredProcedure;
                SqlCommandBuilder.DeriveParameters(cmd);

                if (isClosed)
                    Connection.Close();

                foreach (SqlParameter param in cmd.Parameters)
                {
                    if (param.Direction == ParameterDirection.Input ||
                        param.Direction == ParameterDirection.InputOutput)
                    {
                        yield return new Collections.Parameters(param.ParameterName, param.Direction, null, param.DbType,
                            param.IsNullable, param.Size);
                    }
                }
            }
        }

        /// <summary>
        /// Doubles single quotes, the T-SQL way to write a quote inside a quoted literal; null
        /// gives null, which concatenation treats as empty. Example: O'Neil becomes O''Neil.
        /// </summary>
        private static string EscapeLiteral(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Returns an empty string when there are no clauses, otherwise text starting with Where.
        /// Each Level becomes one bracketed group and each clause its own bracketed condition.
        /// Example: level 0 clauses A and B, then level 1 clause C, give the shape Where
        /// ((A)&lt;op&gt;(B))&lt;op&gt;((C)).
        /// </summary>
        private static string BuildClausulaWhere(Query query)
        {
            StringBuilder sqlWhere = new StringBuilder();
            bool firtsWhere = false;
            var endParethensis = false;

            if (query.WhereClauses.Count > 0)
            {
                sqlWhere.Append(" Where ");
                // LINQ GroupBy keeps the order in which each Level first appears, not numeric
                // order.
                var levels = query.WhereClauses.GroupBy(t => t.Level)
                    .Select(whereClauses => whereClauses);
                foreach (var wheres in levels)
                {
                    var levelWhereStringBuilder = new StringBuilder();
                    // Marks the first clause of each level, which opens the level's extra
                    // parenthesis.
                    endParethensis = true;

                    foreach (var where in wheres)
                    {
                        // The very first clause gets no operator; every later one is preceded by
                        // its own, with None treated as And. For the first clause of a level, the
                        // operator lands before the group's parenthesis, so it links the levels.
                        if (firtsWhere)
                            levelWhereStringBuilder.Append(GetOperatorType(where.OperatorType == OperatorType.None ? OperatorType.And : where.OperatorType));

                        if (endParethensis)
                            levelWhereStringBuilder.Append("(");

                        levelWhereStringBuilder.Append("(");

                        levelWhereStringBuilder.Append(where.TableName + "." + where.FieldName);
                        levelWhereStringBuilder.Append(GetConditionType(where.ConditionType));

                        switch (where.ConditionType)
                        {
                            // Between uses the first two values; with only one value, that value
                            // is used for both ends.
                            case ConditionType.Between:
                                levelWhereStringBuilder.Append(
                                    GetDelimiterDataType(where.DataType) + EscapeLiteral(where.Values[0]) +
                                    GetDelimiterDataType(where.DataType) + " and " +
                                    GetDelimiterDataType(where.DataType) +
                                    EscapeLiteral(where.Values.Count > 1 ? where.Values[1] : where.Values[0]) +
                                    GetDelimiterDataType(where.DataType));
                                break;
                            case ConditionType.Like:
                                levelWhereStringBuilder.Append(GetDelimiterDataType(where.DataType) + EscapeLiteral(where.Values[0]) +
                                                               GetDelimiterDataType(where.DataType));
                                break;
                            // Each value is escaped and wrapped in the delimiter, giving a
                            // bracketed, comma-separated list.
                            case ConditionType.In:
                            case ConditionType.NotIn:
                                levelWhereStringBuilder.Append("(" + GetDelimiterDataType(where.DataType) +
                                               string.Join(
                                                   GetDelimiterDataType(where.DataType) + "," +
                                                   GetDelimiterDataType(where.DataType), where.Values.Cast<object>().Select(v => EscapeLiteral(v))) +
                                               GetDelimiterDataType(where.DataType) + ")");
                                break;
                            // IsNull writes no value; the condition text comes entirely from
                            // GetConditionType.
                            case ConditionType.IsNull:
                                break;
                            default:
                                // Every other condition uses only the first value.
                                levelWhereStringBuilder.Append(GetDelimiterDataType(where.DataType) + EscapeLiteral(where.Values[0]) +
                                                               GetDelimiterDataType(where.DataType));
                                break;
                        }
                        levelWhereStringBuilder.Append(")");
                        firtsWhere = true;
                        endParethensis = false;
                    }

                    // Closes the level's group opened by its first clause.
                    sqlWhere.Append(levelWhereStringBuilder + ")");
                }
            }

            string realizedSql = sqlWhere.ToString();
            return realizedSql;
        }

        #endregion

    }
}
