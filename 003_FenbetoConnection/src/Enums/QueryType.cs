/*
 * Statement kinds a Query builds; Select is the fallback.
 */
namespace Fenbeto.Connection.Enums
{
    public enum QueryType
    {
        Select,
        Insert,
        Update,
        Delete
    }
}
