/*
 * Owner log action codes 1 to 5; the trailing names are aliases, so Insert equals Create.
 */
namespace Fenbeto.Econtent.Ecm.Library.Application.Enumerators
{
    public enum OwnerLogType
    {
        Create = 1,
        Edit = 2,
        Delete = 3,
        Enable = 4,
        Disable = 5,
        Insert = Create, Update = Edit, Enabled = Enable, Disabled = Disable
    }
}
