using System.Drawing;

namespace DRARITEC.ImageMan.Ocr
{
  /// <summary>
  /// A recognised word of any OCR engine: its text and where it stands on the page.
  /// </summary>
  public interface IOcrWord
  {
    Rectangle Location { get; }
    string Text { get; }
  }
}
