/*
 * RC2 key sizes from 40 to 128 bits in 8-bit steps, each value equal to its bit count, with None
 * as 0.
 */
namespace Fenbeto.Security.Enums
{
    public enum RC2KeySize
    {
        None = 0,
        Bits40 = 40,
        Bits48 = 48,
        Bits56 = 56,
        Bits64 = 64,
        Bits72 = 72,
        Bits80 = 80,
        Bits88 = 88,
        Bits96 = 96,
        Bits104 = 104,
        Bits112 = 112,
        Bits120 = 120,
        Bits128 = 128,
    }
}
