using System.Runtime.InteropServices;

namespace DRARITEC.ImageMan.OCR.Tesseract
{
  /// <summary>
  /// One recognised character as the OCR engine hands it over: its box, font, confidence and spacing.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public struct EANYCODE_CHAR
  {
    public ushort char_code;
    public short left;
    public short right;
    public short top;
    public short bottom;
    public short font_index;
    public byte confidence;
    public byte point_size;
    public sbyte blanks;
    public byte formatting;
  }
}
