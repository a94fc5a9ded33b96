/*
 * Aggregate functions a select field can wrap its column in.
 */
namespace Fenbeto.Connection.Enums
{
    public enum AggregateFunction
    {
        Avg,
        Count,
        Max,
        Min,
        Sum
    }
}
