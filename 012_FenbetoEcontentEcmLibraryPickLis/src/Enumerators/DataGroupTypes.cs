/*
 * Text through Expression take 0 to 3, so the default is Text, and None is 9.
 */
namespace Fenbeto.Econtent.Ecm.Library.PickList.Enumerators
{
    public enum DataGroupTypes
    {
        Text,
        Numeric,
        DateTime,
        Expression,
        None = 9
    }
}
