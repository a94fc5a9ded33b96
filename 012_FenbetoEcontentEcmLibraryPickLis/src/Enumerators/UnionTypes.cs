/*
 * And is 1, Or is 2 and None is 9, so 0 names no member.
 */
namespace Fenbeto.Econtent.Ecm.Library.PickList.Enumerators
{
    public enum UnionTypes
    {
        And = 1,
        Or = 2,
        None = 9
    }
}
