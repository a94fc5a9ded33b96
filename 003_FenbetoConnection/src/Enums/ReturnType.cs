/*
 * Result shapes with fixed numeric values, None being zero.
 */
namespace Fenbeto.Connection.Enums
{
    public enum ReturnType
    {
        None = 0,
        DataSet = 1,
        DataReader = 2,
        DataTable = 3,
        Int = 4
    }
}
