/*
 * Asc is 1 and Desc is 2, so the default value 0 names no member.
 */
namespace Fenbeto.Econtent.Ecm.Library.PickList.Enumerators
{
    public enum SortTypes
    {
        Asc = 1,
        Desc = 2,
        None = 9
    }
}
