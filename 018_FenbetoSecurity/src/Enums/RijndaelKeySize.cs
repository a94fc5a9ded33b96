/*
 * Rijndael key sizes, each value its bit count; None is the enum's default 0.
 */
namespace Fenbeto.Security.Enums
{
    public enum RijndaelKeySize
    {
        None = 0,
        Bits128 = 128,
        Bits192 = 192,
        Bits256 = 256
    }
}
