/*
 * TIFF compression choices; Huffman, the first member (0), is the default value.
 */
namespace Fenbeto.Econtent.Ecm.Library.IO.Enums
{
    public enum Compression
    {
        Huffman,
        None,
        Packbits,
        Jpeg,
        FaxGroup4,
        FaxGroup3,
        Rle,
        Lzw,
        Flate,
    }
}
