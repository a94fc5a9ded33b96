/*
 * Declares fieldless structs fixed by layout at 4 or 8 bytes; their Initialize methods do nothing,
 * STRING passes copy and release to Module1.lcc and Module1.lcd, and Watermark has only an empty
 * constructor.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct ICOORD
{
  public static unsafe void Initialize(ICOORD* self)
  {
  }
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct TBOX
{
  public static unsafe void Initialize(TBOX* self)
  {
  }
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct STRING
{
  public static unsafe void CopyFrom(STRING* self, STRING* other)
  {
    Module1.lcc(self, other);
  }

  public static unsafe void Release(STRING* self)
  {
    Module1.lcd(self);
  }
}

namespace DRARITEC.ImageMan
{
  /// <summary>
  /// Provides a Watermark class.
  /// </summary>
  public partial class Watermark
  {
    public Watermark()
    {
    }
  }
}
