/*
 * RSA key sizes, each value equal to its bit count.
 */
using System;

namespace Fenbeto.Security.Enums
{
    [Flags]
    public enum RSAKeySize
    {
        None = 0,
        Bits512 = 512,
        Bits1024 = 1024,
        Bits2048 = 2048,
    }
}
