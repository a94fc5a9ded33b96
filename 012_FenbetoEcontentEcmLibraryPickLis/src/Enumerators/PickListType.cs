/*
 * Simple is 0, so an unset PicklistType value reads as Simple.
 */
namespace Fenbeto.Econtent.Ecm.Library.PickList.Enumerators
{
    public enum PicklistType
    {
        Simple,
        Advanced
    }
}
