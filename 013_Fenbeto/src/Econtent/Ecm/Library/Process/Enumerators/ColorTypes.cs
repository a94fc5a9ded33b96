/*
 * Lists color modes (RGB, gray and black-and-white), numbered from 0 by default.
 */
namespace Fenbeto.Econtent.Ecm.Library.Process.Enumerators
{
    public enum ColorTypes
    {
        Rgb,
        Gray,
        BlackWhite
    }
}
