/*
 * Color modes for TIFF output; BlackWhite is 0, so it is the default.
 */
namespace Fenbeto.Econtent.Ecm.Library.IO.Enums
{
    public enum Color
    {
        BlackWhite = 0,
        Gray,
        Rgb,
    }
}
