namespace Fenbeto.Econtent.Ecm.Library.PickList.Enumerators
{
    public enum ResultPickListTypes
    {
        Basic,
        Detailed,
        Setting
    }
}
