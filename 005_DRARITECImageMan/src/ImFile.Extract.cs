using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace DRARITEC.ImageMan
{
  public partial class ImFile
  {
    // Reads the number that starts at the stream's position (as fscanf's %f, %d, %x and %lf do)
    private static float ExtractFloat(MemoryStream stream)
    {
      return (float)ExtractDouble(stream);
    }

    private static double ExtractDouble(MemoryStream stream)
    {
      double value;
      double.TryParse(ReadToken(stream, "0123456789+-.eE"), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
      return value;
    }

    private static Int32 ExtractInt(MemoryStream stream)
    {
      Int32 value;
      Int32.TryParse(ReadToken(stream, "0123456789+-"), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
      return value;
    }

    private static Int32 ExtractXInt(MemoryStream stream)
    {
      string token = ReadToken(stream, "0123456789abcdefABCDEFxX");
      if (token.StartsWith("0x") || token.StartsWith("0X"))
        token = token.Substring(2);
      Int32 value;
      Int32.TryParse(token, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value);
      return value;
    }

    private static string ReadToken(MemoryStream stream, string allowed)
    {
      StringBuilder token = new StringBuilder();
      int k = stream.ReadByte();
      while (-1 != k && allowed.IndexOf((char)k) >= 0)
      {
        token.Append((char)k);
        k = stream.ReadByte();
      }
      if (-1 != k)
        stream.Seek(-1, SeekOrigin.Current);
      return token.ToString();
    }
  }
}
