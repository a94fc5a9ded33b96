/*
 * Logical connectors between conditions; where clauses treat None as And.
 */
namespace Fenbeto.Connection.Enums
{
    public enum OperatorType
    {
        None,
        And,
        Or,
        AndNot,
        OrNot,
    }
}
