/*
 * Triple DES key sizes of 128 or 192 bits, each value equal to its bit count.
 */
namespace Fenbeto.Security.Enums
{
    public enum TripleDESKeySize
    {
        None = 0,
        Bits128 = 128,
        Bits192 = 192,
    }
}
