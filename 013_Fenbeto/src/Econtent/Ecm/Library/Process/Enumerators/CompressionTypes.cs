/*
 * Lists compression choices, numbered from 0 by default, so None, which comes last, is 6.
 */
namespace Fenbeto.Econtent.Ecm.Library.Process.Enumerators
{
    public enum CompressionTypes
    {
        Jpeg,
        FaxGroup4,
        FaxGroup3,
        Rle,
        Lzw,
        Flate,
        None
    }
}
