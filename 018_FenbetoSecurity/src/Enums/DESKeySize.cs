/*
 * Key sizes for DES, each value equal to its bit count.
 */
using System;

namespace Fenbeto.Security.Enums
{
    [Flags]
    public enum DESKeySize
    {
        None = 0,
        Bits64 = 64,
    }
}
