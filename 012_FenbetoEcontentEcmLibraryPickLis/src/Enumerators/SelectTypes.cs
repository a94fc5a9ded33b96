/*
 * Query aliases SelectString at 0, so the two are indistinguishable at runtime; Command is 1.
 */
namespace Fenbeto.Econtent.Ecm.Library.PickList.Enumerators
{
    public enum SelectTypes
    {
        SelectString = 0,
        Query = SelectString,
        Command = 1,
        None = 9
    }
}
