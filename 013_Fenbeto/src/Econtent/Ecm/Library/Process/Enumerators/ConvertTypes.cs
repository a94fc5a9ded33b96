/*
 * Lists the two conversion targets: PDF is 0 and TIFF is 1.
 */
namespace Fenbeto.Econtent.Ecm.Library.Process.Enumerators
{
    public enum ConvertTypes
    {
        Pdf = 0,
        Tiff = 1
    }
}
