/*
 * Join kinds used when linking a table into the From clause.
 */
namespace Fenbeto.Connection.Enums
{
    public enum JoinType
    {
        InnerJoin,
        LeftJoin,
        RightJoin,
        FullJoin
    }
}
