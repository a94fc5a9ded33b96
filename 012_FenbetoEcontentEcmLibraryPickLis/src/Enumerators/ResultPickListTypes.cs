/*
 * Simple aliases Basic, both at 0, so the two compare equal; Detailed is 1 and Setting is 2.
 */
namespace Fenbeto.Econtent.Ecm.Library.PickList.Enumerators
{
    public enum ResultPickListTypes
    {
        Basic,
        Simple = Basic,
        Detailed,
        Setting
    }
}
