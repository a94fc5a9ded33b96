/*
 * Texto, Número and Data take 1 to 3 and None is 9, so 0 is unnamed.
 */
namespace Fenbeto.Econtent.Ecm.Library.PickList.Enumerators
{
    public enum ValueTypes
    {
        Texto = 1,
        Número = 2,
        Data = 3,
        None = 9
    }
}
