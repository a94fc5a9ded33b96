// Stands in for Oracle.ManagedDataAccess.Client.OracleConnection and OracleTransaction (Oracle's managed client):
// the connection string is an Npgsql one and the work is done on PostgreSQL.
using System.Data;
using Npgsql;

namespace Oracle.ManagedDataAccess.Client
{
    public class OracleConnection
    {
        internal readonly NpgsqlConnection Connection;

        public OracleConnection(string connectionString) => Connection = new NpgsqlConnection(connectionString);

        public ConnectionState State => Connection.State;

        public void Open() => Connection.Open();

        public void Close() => Connection.Close();

        public OracleTransaction BeginTransaction(IsolationLevel isolationLevel) => new OracleTransaction(Connection.BeginTransaction(isolationLevel));
    }

    public class OracleTransaction
    {
        internal readonly NpgsqlTransaction Transaction;

        internal OracleTransaction(NpgsqlTransaction transaction) => Transaction = transaction;

        public void Commit() => Transaction.Commit();

        public void Rollback() => Transaction.Rollback();
    }
}
