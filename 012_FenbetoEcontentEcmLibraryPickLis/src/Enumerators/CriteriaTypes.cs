/*
 * Values start at 1, so default(CriteriaTypes), which is 0, names no member.
 */
namespace Fenbeto.Econtent.Ecm.Library.PickList.Enumerators
{
    public enum CriteriaTypes
    {
        Constante = 1,
        Variável = 2,
        None = 9
    }
}
