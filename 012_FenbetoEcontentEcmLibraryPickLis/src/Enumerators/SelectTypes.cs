namespace Fenbeto.Econtent.Ecm.Library.PickList.Enumerators
{
    public enum SelectTypes
    {
        SelectString = 0,
        Command = 1,
        None = 9
    }
}
