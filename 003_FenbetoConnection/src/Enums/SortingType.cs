/*
 * Sort direction for a select field's Order By entry.
 */
namespace Fenbeto.Connection.Enums
{
    public enum SortingType
    {
        Ascending,
        Descending
    }
}
