// Stands in for Oracle.ManagedDataAccess.Client.OracleParameter (Oracle's managed client).
using System.Data;

namespace Oracle.ManagedDataAccess.Client
{
    public class OracleParameter
    {
        public string ParameterName { get; set; }

        public OracleDbType OracleDbType { get; set; }

        public object Value { get; set; }

        public ParameterDirection Direction { get; set; } = ParameterDirection.Input;

        public int Size { get; set; }

        public bool IsNullable { get; set; }

        public DbType DbType
        {
            get
            {
                switch (OracleDbType)
                {
                    case OracleDbType.Raw: return DbType.Binary;
                    case OracleDbType.Byte: return DbType.Byte;
                    case OracleDbType.Date: return DbType.Date;
                    case OracleDbType.TimeStamp: return DbType.DateTime;
                    case OracleDbType.Decimal: return DbType.Decimal;
                    case OracleDbType.Double: return DbType.Double;
                    case OracleDbType.Int16: return DbType.Int16;
                    case OracleDbType.Int32: return DbType.Int32;
                    case OracleDbType.Int64: return DbType.Int64;
                    case OracleDbType.Single: return DbType.Single;
                    case OracleDbType.Char: return DbType.StringFixedLength;
                    case OracleDbType.XmlType: return DbType.Xml;
                    case OracleDbType.RefCursor: return DbType.Object;
                    default: return DbType.String;
                }
            }
        }
    }
}
