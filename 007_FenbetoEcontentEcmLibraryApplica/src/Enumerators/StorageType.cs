/*
 * Storage kinds passed to the IStorageDataAccess lookups, with values 0 to 2.
 */
namespace Fenbeto.Econtent.Ecm.Library.Application.Enumerators
{
    public enum StorageType
    {
        Basic,
        Details,
        Application
    }
}
