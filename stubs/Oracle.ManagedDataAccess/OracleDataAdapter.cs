// Stands in for Oracle.ManagedDataAccess.Client.OracleDataAdapter and OracleCommandBuilder (Oracle's managed client),
// on PostgreSQL through Npgsql (see OracleCommand).
using System.Data;
using Npgsql;

namespace Oracle.ManagedDataAccess.Client
{
    public class OracleDataAdapter
    {
        public OracleCommand SelectCommand { get; set; }

        public int Fill(DataSet dataSet) => Fill(dataSet, 0, 0, "Table");

        public int Fill(DataSet dataSet, int startRecord, int maxRecords, string srcTable)
        {
            using (var command = SelectCommand.Build())
            using (var adapter = new NpgsqlDataAdapter(command))
            {
                int count = adapter.Fill(dataSet, startRecord, maxRecords, srcTable);
                SelectCommand.ReadOutputs(dataSet.Tables[srcTable]);
                return count;
            }
        }
    }

    public static class OracleCommandBuilder
    {
        private const string parametersQuery =
            "select p.parameter_name, p.parameter_mode, p.data_type from information_schema.parameters p " +
            "join information_schema.routines r on r.specific_schema = p.specific_schema and r.specific_name = p.specific_name " +
            "where r.routine_name = lower($1) and r.routine_schema = any (current_schemas(false)) order by p.ordinal_position";

        /// <summary>Fills the command's parameters with those of the PostgreSQL function named by CommandText.</summary>
        public static void DeriveParameters(OracleCommand command)
        {
            command.Parameters.Clear();
            using (var query = new NpgsqlCommand(parametersQuery, command.Connection.Connection))
            {
                query.Parameters.Add(new NpgsqlParameter { Value = command.CommandText });
                using (var reader = query.ExecuteReader())
                    while (reader.Read())
                        command.Parameters.Add(new OracleParameter
                        {
                            ParameterName = reader.GetString(0),
                            Direction = reader.GetString(1) == "IN" ? ParameterDirection.Input
                                : reader.GetString(1) == "OUT" ? ParameterDirection.Output : ParameterDirection.InputOutput,
                            OracleDbType = ToOracleDbType(reader.GetString(2)),
                            IsNullable = true
                        });
            }
        }

        private static OracleDbType ToOracleDbType(string type)
        {
            switch (type)
            {
                case "smallint": return OracleDbType.Int16;
                case "integer": return OracleDbType.Int32;
                case "bigint": return OracleDbType.Int64;
                case "numeric": return OracleDbType.Decimal;
                case "real": return OracleDbType.Single;
                case "double precision": return OracleDbType.Double;
                case "date": return OracleDbType.Date;
                case "bytea": return OracleDbType.Raw;
                case "boolean":
                case "character": return OracleDbType.Char;
                case "xml": return OracleDbType.XmlType;
                case "refcursor": return OracleDbType.RefCursor;
                default: return type.StartsWith("timestamp") ? OracleDbType.TimeStamp : OracleDbType.Varchar2;
            }
        }
    }
}
