// Stands in for Oracle.ManagedDataAccess.Client.OracleDbType (Oracle's managed client): the types that
// Fenbeto.Connection's OracleBuilder names.
namespace Oracle.ManagedDataAccess.Client
{
    public enum OracleDbType
    {
        Byte, Char, Date, Decimal, Double, Int16, Int32, Int64, NVarchar2, Raw, RefCursor, Single, TimeStamp, Varchar2, XmlType
    }
}
