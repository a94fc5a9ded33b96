/*
 * Wraps one OLE DB connection behind the ABuilder contract and runs only plain SQL text;
 * procedure, Query and script-building members throw InvalidOperationException. The constructor
 * creates the connection, which Open, Close, the transaction methods and Execute then share.
 * BeginTransaction stores a transaction that is attached to each later command until
 * CommitTransaction or RollbackTransaction resets it to null. Execute(string) creates a new
 * command per call, chooses ExecuteReader, ExecuteNonQuery, ExecuteScalar or an adapter fill from
 * TResult, and puts the connection back to its prior state unless a reader is returned.
 * AttachParameters and OutputParameters use the command from the latest Execute, so Execute must
 * come first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using Fenbeto.Connection.Collections;

namespace Fenbeto.Connection.Builders
{
    /// <summary>
    /// OLE DB builder: each instance holds one connection, at most one pending transaction and the
    /// command built by the last Execute.
    /// </summary>
    public class OleDBBuilder : ABuilder
    {
        // Constant
        private const string makeNotSupported = "Can not execute {0}. Fenbeto.Connection not support the type of OleDB";
        /// <summary>
        /// Each message has one {0} slot, filled with the rejected item's name or text under the
        /// current culture.
        /// </summary>
        private const string executeNotSupported = "Can not execute {0}. Fenbeto.Connection not support the type of OleDB";

        #region Properties

        /// <summary>
        /// Created from the constructor's connection string and kept for the instance's lifetime.
        /// </summary>
        private OleDbConnection Connection
        {
            get;
            set;
        }

        /// <summary>
        /// Null means no transaction is pending; otherwise Execute enlists each new command in it.
        /// </summary>
        private OleDbTransaction Transaction
        {
            get;
            set;
        }

        /// <summary>
        /// Null before the first Execute(string), then replaced on every call; older commands are
        /// no longer reachable.
        /// </summary>
        private OleDbCommand Command
        {
            get;
            set;
        }

        #endregion

        #region Constructor

        public OleDBBuilder(string connectionString)
        {
            this.Connection = new OleDbConnection(connectionString);
        }

        #endregion

        #region Abstract Commands

        /// <summary>
        /// Returns early when already Open so Open is idempotent; BeginTransaction needs the
        /// connection open.
        /// </summary>
        public override void Open()
        {
            if (this.Connection.State == ConnectionState.Open)
            {
                return;
            }

            this.Connection.Open();
        }

        /// <summary>
        /// Returns early when already Closed, making Close idempotent.
        /// </summary>
        public override void Close()
        {
            if (this.Connection.State == ConnectionState.Closed)
            {
                return;
            }

            this.Connection.Close();
        }

        /// <summary>
        /// While a transaction is pending, further calls do nothing, so the isolation level of a
        /// later call is not applied.
        /// </summary>
        public override void BeginTransaction(IsolationLevel isolationLevel)
        {
            if (this.Transaction == null)
            {
                this.Transaction = this.Connection.BeginTransaction(isolationLevel);
            }
        }

        /// <summary>
        /// Without a pending transaction this does nothing; after committing, the field is nulled
        /// so a fresh transaction can begin.
        /// </summary>
        public override void CommitTransaction()
        {
            if (this.Transaction == null)
            {
                return;
            }

            this.Transaction.Commit();
            this.Transaction = null;
        }

        /// <summary>
        /// Mirrors CommitTransaction: nothing happens without a transaction, and the field is reset
        /// after rolling back.
        /// </summary>
        public override void RollbackTransaction()
        {
            if (this.Transaction != null)
            {
                this.Transaction.Rollback();
                this.Transaction = null;
            }
        }
        #endregion

        #region Abstract Executes

        public override TResult Execute<TResult>(TResult result, string packageName, string procedureName)
        {
            // The names are joined with " ,", so procedure "P" and package "K" give "Can not
            // execute P ,K. ...".
            throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, OleDBBuilder.executeNotSupported, procedureName + " ," + packageName));
        }

        public override TResult Execute<TResult>(TResult result, string packageName, string procedureName, ParameterCollection parameterCollection)
        {
            throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, OleDBBuilder.executeNotSupported, procedureName + " ," + packageName + " ," + parameterCollection.ToString()));
        }

        public override TResult Execute<TResult>(TResult result, Procedure procedure)
        {
            throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, OleDBBuilder.executeNotSupported, procedure.Name.ToString(CultureInfo.CurrentCulture)));
        }

        public override TResult Execute<TResult>(TResult result, Procedure procedure, int? startRow, int? endRow)
        {
            throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, OleDBBuilder.executeNotSupported, procedure.Name.ToString(CultureInfo.CurrentCulture)));
        }

        public override TResult Execute<TResult>(TResult result, Query query)
        {
            throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, OleDBBuilder.executeNotSupported, query.ToString()));
        }

        /// <summary>
        /// Only the type of result matters; the value passed in is replaced by the outcome of the
        /// chosen branch.
        /// </summary>
        public override TResult Execute<TResult>(TResult result, string query)
        {
            this.Command = new OleDbCommand();
            // Tracks whether this call had to open the connection, so only a connection it opened
            // is closed again at the end.
            bool wasClosed = this.Connection.State == ConnectionState.Closed;
            if (wasClosed)
            {
                this.Connection.Open();
            }

            this.Command.Connection = this.Connection;
            this.Command.CommandText = query;
            this.Command.CommandType = CommandType.Text;

            // Attaching the pending transaction makes the command run as part of it.
            if (this.Transaction != null)
            {
                this.Command.Transaction = Transaction;
            }

            object value = null;
            if (typeof(TResult).Equals(typeof(DataSet)))
            {
                DataSet dataSet = new DataSet();
                OleDbDataAdapter adapter = new OleDbDataAdapter();
                dataSet.Locale = CultureInfo.InvariantCulture;
                adapter.SelectCommand = this.Command;
                adapter.Fill(dataSet);
                value = dataSet;
            }
            else if (typeof(TResult).Equals(typeof(IDataReader)))
            {
                // If this call opened the connection, CloseConnection makes the returned reader
                // responsible for it: closing the reader closes the connection. wasClosed is then
                // cleared so the connection is not closed while the caller still reads; a
                // connection the caller opened stays open.
                OleDbDataReader reader = this.Command.ExecuteReader(wasClosed ? CommandBehavior.CloseConnection : CommandBehavior.Default);
                wasClosed = false;
                value = reader;
            }
            else if (typeof(TResult).Equals(typeof(DataTable)))
            {
                DataTable dataTable = new DataTable();
                dataTable.Locale = CultureInfo.InvariantCulture;
                // This reader is fully loaded into the table and closed straight away, which lets
                // the final step close the connection safely.
                OleDbDataReader reader = this.Command.ExecuteReader();
                dataTable.Load(reader);
                reader.Close();
                value = dataTable;
            }
            else if (typeof(TResult).Equals(typeof(int)))
            {
                // An int result means the SQL is run as a statement and the affected-row count is
                // returned.
                value = this.Command.ExecuteNonQuery();
            }
            else
            {
                // Other result types get the first column of the first row; the cast below
                // unboxes, so the value's runtime type must equal TResult, e.g. a long read as int
                // throws InvalidCastException.
                value = this.Command.ExecuteScalar();
            }

            result = (TResult)value;

            if (wasClosed)
            {
                this.Connection.Close();
            }

            return result;
        }

        /// <summary>
        /// Builds a new collection from every parameter of the latest command whose direction is
        /// not Input, copying name, direction, value, DbType, nullability and size.
        /// </summary>
        public override ParameterCollection OutputParameters
        {
            get
            {
                ParameterCollection parameters = new ParameterCollection();

                foreach (OleDbParameter paramter in this.Command.Parameters)
                {
                    if (paramter.Direction != ParameterDirection.Input)
                    {
                        parameters.Add(paramter.ParameterName, paramter.Direction, paramter.Value, paramter.DbType, paramter.IsNullable, paramter.Size);
                    }
                }

                return parameters;
            }
        }

        /// <summary>
        /// The command's parameters are cleared first, so each call sets the full list; passing
        /// null leaves it empty.
        /// </summary>
        protected override void AttachParameters(ParameterCollection parameterCollection)
        {
            this.Command.Parameters.Clear();

            if (parameterCollection != null)
            {
                foreach (Parameters parameter in parameterCollection)
                {
                    // Entries whose DataType is DbType.Object are skipped silently.
                    if (parameter.DataType != DbType.Object)
                    {
                        OleDbParameter paramater = new OleDbParameter();
                        paramater.ParameterName = parameter.Name;
                        paramater.OleDbType = (OleDbType)this.GetDBType(parameter.DataType);
                        paramater.Value = parameter.Value;
                        paramater.Direction = parameter.Direction;
                        // Size is copied only when supplied; otherwise the provider decides it
                        // from the value.
                        if (parameter.Size != null)
                        {
                            paramater.Size = parameter.Size.Value;
                        }

                        this.Command.Parameters.Add(paramater);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for any dbType passed in.
        /// </summary>
        public override object GetDBType(DbType dbType)
        {
            return null;
        }

        #endregion

        #region Not Supported

        public override string MakeScript(Procedure procedure)
        {
            throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, OleDBBuilder.makeNotSupported, procedure.Name.ToString(CultureInfo.CurrentCulture)));
        }

        public override string MakeScript(Query query)
        {
            throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, OleDBBuilder.makeNotSupported, query.ToString()));
        }

        protected override string MakeScriptInsert(Collections.Query query)
        {
            throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, OleDBBuilder.makeNotSupported, query.ToString()));
        }

        protected override string MakeScriptUpdate(Collections.Query query)
        {
            throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, OleDBBuilder.makeNotSupported, query.ToString()));
        }

        protected override string MakeScriptDelete(Collections.Query query)
        {
            throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, OleDBBuilder.makeNotSupported, query.ToString()));
        }

        protected override string MakeScriptSelect(Collections.Query query)
        {
            throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, OleDBBuilder.makeNotSupported, query.ToString()));
        }

        /// <summary>
        /// Returns null, not an empty sequence, so callers must null-check before iterating.
        /// </summary>
        public override IEnumerable<Parameters> GetProcedureParameters(string packageName, string procedureName)
        {
            return null;
        }

        #endregion
    }
}
