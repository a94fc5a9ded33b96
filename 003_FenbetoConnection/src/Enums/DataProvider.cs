/*
 * Supported database providers; each name ending in Provider is an alias sharing the same numeric
 * value.
 */
namespace Fenbeto.Connection.Enums
{
    public enum DataProvider
    {
        Oracle = 0,
        SqlServer = 1,
        Odbc = 2,
        OleDB = 3,
        OracleProvider = Oracle,
        SqlProvider = SqlServer,
        OdbcProvider = Odbc,
        OleDbProvider = OleDB
    }
}
