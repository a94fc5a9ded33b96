/*
 * Names file types by extension. The DefaultValue attribute points to None (0), which is separate
 * from the member called Default, and Tif and Tiff, as well as Jpeg, Jpe and Jpg, are distinct
 * members.
 */
using System.ComponentModel;

namespace Fenbeto.Econtent.Ecm.Library.IO.Enums
{
    [DefaultValue(FileExtension.None)]
    public enum FileExtension
    {
        None = 0,
        Bmp,
        Dib,
        Default,
        Doc,
        Docx,
        Gif,
        Htm,
        Html,
        Jfif,
        Jpeg,
        Jpe,
        Jpg,
        Odp,
        Ods,
        Odt,
        Png,
        Ppt,
        Pptx,
        Rtf,
        Tif,
        Tiff,
        Txt,
        Wps,
        Wpd,
        Xls,
        Xlsb,
        Xlsx,
        Xml,
        Xps,
        Pdf,
        Wmf
    }
}
