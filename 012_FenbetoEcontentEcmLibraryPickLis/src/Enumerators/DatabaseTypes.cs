/*
 * SqlServer is 0 and therefore the default, and no member has the value 1.
 */
namespace Fenbeto.Econtent.Ecm.Library.PickList.Enumerators
{
    public enum DatabaseTypes
    {
        None = 9,
        MSAccess = 2,
        MySql = 4,
        Oracle = 3,
        SqlServer = 0
    }
}
