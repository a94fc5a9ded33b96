/*
 * Comparisons a where clause can apply; IsNull takes no value, Between two.
 */
namespace Fenbeto.Connection.Enums
{
    public enum ConditionType
    {
        Equal,
        Different,
        Major,
        Minor,
        MajorEqual,
        MinorEqual,
        IsNull,
        In,
        NotIn,
        Between,
        Like
    }
}
