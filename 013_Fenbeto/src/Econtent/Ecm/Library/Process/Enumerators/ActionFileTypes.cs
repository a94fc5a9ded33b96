/*
 * Lists how a file action treats existing content, with explicit values 0 to 3.
 */
namespace Fenbeto.Econtent.Ecm.Library.Process.Enumerators
{
    public enum ActionFileTypes
    {
        Overwrite = 0,
        InsertBefore = 1,
        InsertAfter = 2,
        NewVersion = 3
    }
}
