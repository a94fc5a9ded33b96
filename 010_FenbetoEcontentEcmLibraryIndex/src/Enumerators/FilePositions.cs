/*
 * Target positions for file reordering, with fixed values First 0, End 1, Next 2 and Previous 3.
 */
namespace Fenbeto.Econtent.Ecm.Library.Index.Enumerators
{
    public enum FilePositions
    {
        First = 0,
        End = 1,
        Next = 2,
        Previous = 3
    }
}
