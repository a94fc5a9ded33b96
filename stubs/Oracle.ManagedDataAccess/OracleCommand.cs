// Stands in for Oracle.ManagedDataAccess.Client.OracleCommand (Oracle's managed client), on PostgreSQL:
// a stored procedure is the PostgreSQL function of that name (found through the search path), called as
// "select * from name(parameter => $1, ...)" with its Input/InputOutput parameters (names lower-cased, the
// others left to the function's defaults); its rows stand for the RefCursor output, and the other
// Output/InputOutput parameters are read back from the columns of the same name in the first row.
// Text commands pass through unchanged.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Npgsql;
using NpgsqlTypes;

namespace Oracle.ManagedDataAccess.Client
{
    public class OracleCommand : IDisposable
    {
        public OracleCommand()
        {
        }

        public OracleCommand(string commandText, OracleConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public OracleConnection Connection { get; set; }

        public string CommandText { get; set; }

        public CommandType CommandType { get; set; } = CommandType.Text;

        public int InitialLONGFetchSize { get; set; }

        public bool BindByName { get; set; }

        public int CommandTimeout { get; set; }

        public OracleTransaction Transaction { get; set; }

        public List<OracleParameter> Parameters { get; } = new List<OracleParameter>();

        public IDataReader ExecuteReader() => Run().CreateDataReader();

        /// <summary>The rows are read at once, so CloseConnection closes the connection before the reader is handed on.</summary>
        public IDataReader ExecuteReader(CommandBehavior behavior)
        {
            var reader = ExecuteReader();
            if (behavior == CommandBehavior.CloseConnection) Connection.Close();
            return reader;
        }

        public int ExecuteNonQuery()
        {
            if (CommandType == CommandType.StoredProcedure)
            {
                Run();
                return -1;
            }

            using (var command = Build())
                return command.ExecuteNonQuery();
        }

        public object ExecuteScalar()
        {
            // A procedure's output parameters (and a void result) are no scalar: Oracle gives null, as callers that cast it to Type expect.
            var table = Run();
            var value = table.Rows.Count > 0 && table.Columns.Count > 0 ? table.Rows[0][0] : null;
            return value is DBNull || Parameters.Any(p => p.Direction != ParameterDirection.Input && p.ParameterName.Equals(table.Columns[0].ColumnName, StringComparison.OrdinalIgnoreCase)) ? null : value;
        }

        public void Dispose()
        {
        }

        private DataTable Run()
        {
            var table = new DataTable();
            using (var command = Build())
            using (var reader = command.ExecuteReader())
                table.Load(reader);

            ReadOutputs(table);
            return table;
        }

        internal NpgsqlCommand Build()
        {
            var command = new NpgsqlCommand { Connection = Connection.Connection, Transaction = Transaction?.Transaction, CommandTimeout = CommandTimeout };
            if (CommandType != CommandType.StoredProcedure)
            {
                command.CommandText = CommandText;
                return command;
            }

            var arguments = new List<string>();
            foreach (var parameter in Parameters.Where(p => p.OracleDbType != OracleDbType.RefCursor
                && (p.Direction == ParameterDirection.Input || p.Direction == ParameterDirection.InputOutput)))
            {
                command.Parameters.Add(new NpgsqlParameter { NpgsqlDbType = NpgsqlDbType.Unknown, Value = ToText(parameter.Value) });
                arguments.Add("\"" + parameter.ParameterName.ToLowerInvariant() + "\" => $" + command.Parameters.Count);
            }

            command.CommandText = "select * from " + CommandText.ToLowerInvariant() + "(" + string.Join(", ", arguments) + ")";
            return command;
        }

        internal void ReadOutputs(DataTable table)
        {
            if (table == null || table.Rows.Count == 0)
                return;

            foreach (var parameter in Parameters.Where(p => p.Direction != ParameterDirection.Input && p.OracleDbType != OracleDbType.RefCursor))
            {
                var column = table.Columns[parameter.ParameterName];
                if (column != null)
                    parameter.Value = table.Rows[0][column];
            }
        }

        // The value goes as text of unknown type, so PostgreSQL reads it as the type of the function's parameter.
        private static object ToText(object value)
        {
            switch (value)
            {
                case null:
                case DBNull _:
                    return DBNull.Value;
                case DateTime date:
                    return date.ToString("yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture);
                case byte[] bytes:
                    return "\\x" + BitConverter.ToString(bytes).Replace("-", "");
                case bool flag:
                    return flag ? "1" : "0";
                case Enum item:
                    return Convert.ToInt64(item).ToString(CultureInfo.InvariantCulture);
                case IFormattable formattable:
                    return formattable.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }
    }
}
