/*
 * Emulates C stdio file reading over data embedded in the assembly. fopen matches a C-string file
 * name against the keys of the DRARITEC.ImageMan.TessOcrAll resource set and copies the matching
 * bytes into the MemoryStream held in _stream. The byte calls (fgetc, fgets, fputc, ungetc) and
 * the fscanf overloads all share that stream's position, so each call advances the cursor the next
 * one sees. After fclose, the readers and writers return -1, null or 0.
 */
using System;
using System.Collections;
using System.IO;

using System.Reflection;
using System.Globalization;
using System.Resources;

namespace DRARITEC.ImageMan
{
  /// <summary>
  /// Provides a managed code version of the <c>FILE</c> object
  /// used in the unmanaged LeptonLib image processing library.
  /// </summary>
  public partial class ImFile
  {
    /// <summary>
    /// Holds the whole resource's bytes; null until Open succeeds and again after fclose, which is
    /// why every accessor tests it first.
    /// </summary>
    internal MemoryStream _stream;

    internal unsafe bool Open(sbyte* filename)
    {
      bool _isOpen = false;
      string _filename;

      try
      {
        _filename = new string(filename);
        // Keeps only the part after the last '/', so "a/b/x.dat" becomes "x.dat"; a slash at index
        // 0 stays because the test is index > 0.
        int index = _filename.LastIndexOf("/");
        if (index > 0)
        {
          _filename = _filename.Substring(index+1);
        }
        CultureInfo ci = new CultureInfo("en-US");
        Assembly a = this.GetType().Assembly;
        ResourceManager rm = new ResourceManager("DRARITEC.ImageMan.TessOcrAll", a);
        // First asks for the en-US set without parent-culture fallback, then retries with
        // fallback; if both give null, the enumeration throws and the catch returns false.
        ResourceSet rsEnglish = rm.GetResourceSet(ci, true, false);
        if (null == rsEnglish)
          rsEnglish = rm.GetResourceSet(ci, true, true);

        IDictionaryEnumerator dicEnum = rsEnglish.GetEnumerator();
        while (dicEnum.MoveNext())
        {
          string key = (string)dicEnum.Key;
          // Only a key comparing equal to the stripped name opens the file; otherwise no stream is
          // created and false is returned.
          if (0 == _filename.CompareTo(key))
          {
            _isOpen = true;
            break;
          }
        }
        if (_isOpen)
        {
          _isOpen = false;
          // The resource is cast to a byte array, copied into a new expandable stream and rewound
          // so reading starts at the first byte.
          byte[] buffer = (byte[])rm.GetObject(_filename);
          _stream       = new MemoryStream(buffer.Length);
          _stream.Write(buffer, 0, buffer.Length);
          _stream.Seek(0, SeekOrigin.Begin);
          buffer  = null;
          _isOpen = true;
        }
        if (ci is IDisposable)
        {
          ((IDisposable)ci).Dispose();
        }
      }
      catch (Exception e)
      {
        e.ToString();
        // Any exception, including a resource that is not a byte array, becomes a false return.
        return false;
      }
 
      return _isOpen;
    }

    public ImFile()
    {
      _stream = null;
    }

    /// <summary>
    /// The mode argument is not read; whatever it says, the stream is readable, writable and
    /// seekable.
    /// </summary>
    public unsafe static ImFile fopen(sbyte* filename, sbyte* mode)
    {
      ImFile _file = new ImFile();
      if (_file.Open(filename))
        return _file;

      if (_file is IDisposable)
      {
        ((IDisposable)_file).Dispose();
      }
      return null;
    }

    public static Int32 fclose(ImFile imFile)
    {
      if (null != imFile)
      {
        MemoryStream s = imFile._stream;
        if (null != s)
        {
          s.Close();
          // Nulling the field makes a second fclose a no-op and makes later calls see no stream.
          imFile._stream = null;
        }
      }
      return 0;
    }

    public static Int32 fflush(ImFile imFile)
    {
      if (null != imFile)
      {
        MemoryStream s = imFile._stream;
        if (null != s)
        {
          s.Flush();
        }
      }
      return 0;
    }

    /// <summary>
    /// Copies at most n-1 bytes into str, stopping at a newline or end of stream, then
    /// zero-terminates; the newline is consumed and kept. For "ab\ncd" with n = 10, str becomes
    /// "ab\n" and the next read sees 'c'. For "abc" with n = 3, str becomes "ab" and 'c' stays
    /// unread.
    /// </summary>
    public unsafe static sbyte* fgets(sbyte* str, Int32 n, ImFile imFile)
    {
      Int32 cnt  = 0;
      Int32 ch;
      MemoryStream stream;
      sbyte* pstr = null;

      if (null != imFile)
      {
        stream = imFile._stream;
        if (null != stream && stream.CanRead)
        {
          cnt = 0;
          ch  = -1;
          if (0 < n)
          {
            while (cnt < n - 1)
            {
              ch = imFile._stream.ReadByte();
              if ('\n' == ch || -1 == ch)
                break;
              *(str + cnt) = (sbyte)ch;
              ++cnt;
            }

            // An empty line still succeeds because its newline was read; at end of stream with
            // nothing read the result is null.
            if (0 < cnt || '\n' == ch)
              pstr  = str;
          }
          // The highest index written is n - 1, so str must hold n bytes; for n <= 0 nothing is
          // read or written.
          if ('\n' == ch && cnt < n - 1)
          {
            *(str+cnt+0) = (sbyte)'\n';
            *(str+cnt+1) = 0;
          }
          else if (0 < n)
          {
            *(str+cnt) = 0;
          }
        }
      }

      return pstr;
    }
                  
    /// <summary>
    /// Returns the next byte as 0 to 255, or -1 at end of stream or without a readable stream.
    /// </summary>
    public static Int32 fgetc(ImFile imFile)
    {
      Int32 ch = -1;
      MemoryStream stream;

      if (null != imFile)
      {
        stream = imFile._stream;
        if (null != stream && stream.CanRead)
        {
          ch  = imFile._stream.ReadByte();
          if (-1 == ch)
          {
            ch  = -1;
          }
        }
      }
      return ch;
    }

    /// <summary>
    /// Writes (byte)c at the current position, overwriting or extending the stream, and returns c,
    /// or -1 without a writable stream.
    /// </summary>
    public static Int32 fputc(Int32 c, ImFile imFile)
    {
      MemoryStream stream;
      int cret = -1;

      if (null != imFile)
      {
        stream = imFile._stream;
        if (null != stream && stream.CanWrite)
        {
          imFile._stream.WriteByte((byte)c);
          cret = c;
        }
      }

      return cret;
    }

    /// <summary>
    /// Only moves the position back one byte and does not write c, so the next read returns the
    /// byte last read; seeking back from position 0 throws.
    /// </summary>
    public static int ungetc(Int32 c, ImFile imFile)
    {
      MemoryStream stream;
      int cret = -1;

      if (null != imFile)
      {
        stream = imFile._stream;
        if (null != stream && stream.CanSeek)
        {
          imFile._stream.Seek(-1, SeekOrigin.Current);
          cret  = c;
        }
      }
      return cret;
    }

    /// <summary>
    /// The format string is not examined; the overload is chosen by the pointer types. Values are
    /// found with skipToNumber and parsed with ExtractFloat in turn, and the count is 7 only if all
    /// are found: with three numbers left, f1 to f3 are written yet 0 is returned.
    /// </summary>
    public unsafe static Int32 fscanf(ImFile imFile, sbyte* format,
      float *f1, float *f2, float *f3, float *f4,
      float *f5, float *f6, float *f7)
    {
      Int32 cnt = 0;
      MemoryStream stream;

      if (null != imFile)
      {
        stream = imFile._stream;
        if (null != stream && stream.CanRead)
        {
          if (skipToNumber(imFile._stream))
          {
            *f1 = ExtractFloat(imFile._stream);
            if (skipToNumber(imFile._stream))
            {
              *f2 = ExtractFloat(imFile._stream);
              if (skipToNumber(imFile._stream))
              {
                *f3 = ExtractFloat(imFile._stream);
                if (skipToNumber(imFile._stream))
                {
                  *f4 = ExtractFloat(imFile._stream);
                  if (skipToNumber(imFile._stream))
                  {
                    *f5 = ExtractFloat(imFile._stream);
                    if (skipToNumber(imFile._stream))
                    {
                      *f6 = ExtractFloat(imFile._stream);
                      if (skipToNumber(imFile._stream))
                      {
                        *f7 = ExtractFloat(imFile._stream);
                        cnt = 7;
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }

      return cnt;
    }

    public unsafe static Int32 fscanf(ImFile imFile, sbyte* format,
      float *f1, float *f2)
    {
      Int32 cnt = 0;
      MemoryStream stream;

      if (null != imFile)
      {
        stream = imFile._stream;
        if (null != stream && stream.CanRead)
        {
          if (skipToNumber(imFile._stream))
          {
            *f1 = ExtractFloat(imFile._stream);
            if (skipToNumber(imFile._stream))
            {
              *f2 = ExtractFloat(imFile._stream);
              cnt = 2;
            }
          }
        }
      }

      return cnt;
    }

    public unsafe static Int32 fscanf(ImFile imFile, sbyte* format,
      Int32 *x1, Int32 *x2, Int32 *x3, Int32 *x4)
    {
      Int32 cnt = 0;
      MemoryStream stream;

      if (null != imFile)
      {
        stream = imFile._stream;
        if (null != stream && stream.CanRead)
        {
          if (skipToNumber(imFile._stream))
          {
            *x1 = ExtractInt(imFile._stream);
            if (skipToNumber(imFile._stream))
            {
              *x2 = ExtractInt(imFile._stream);
              if (skipToNumber(imFile._stream))
              {
                *x3 = ExtractInt(imFile._stream);
                if (skipToNumber(imFile._stream))
                {
                  *x4 = ExtractInt(imFile._stream);
                  cnt = 4;
                }
              }
            }
          }
        }
      }
      return cnt;
    }

    public unsafe static Int32 fscanf(ImFile imFile, sbyte* format,
      Int32 *x1, Int32 *x2)
    {
      Int32 cnt = 0;
      MemoryStream stream;

      if (null != imFile)
      {
        stream = imFile._stream;
        if (null != stream && stream.CanRead)
        {
          if (skipToNumber(imFile._stream))
          {
            *x1 = ExtractInt(imFile._stream);
            if (skipToNumber(imFile._stream))
            {
              *x2 = ExtractInt(imFile._stream);
              cnt = 2;
            }
          }
        }
      }

      return cnt;
    }

    /// <summary>
    /// An empty token returns 0 at once; a missing number also returns 0 even though s is already
    /// filled, so the result is 2 or 0.
    /// </summary>
    public unsafe static Int32 fscanf(ImFile imFile, sbyte* format,
      sbyte* s, Int32 *d)
    {
      Int32 cnt = 0;
      MemoryStream stream;

      if (null != imFile)
      {
        stream = imFile._stream;
        if (null != stream && stream.CanRead)
        {
          if (SkipWhiteSpace(imFile._stream))
          {
            if (0 == ReadToNextWhiteSpace(imFile._stream, s))
              return 0;

            if (skipToNumber(imFile._stream))
            {
              *d  = ExtractInt(imFile._stream);
              cnt = 2;
            }
          }
        }
      }

      return cnt;
    }

    /// <summary>
    /// The caller's buffer must fit the token plus its zero, since ReadToNextWhiteSpace applies no
    /// length limit.
    /// </summary>
    public unsafe static Int32 fscanf(ImFile imFile, sbyte* format,
      sbyte* s)
    {
      Int32 cnt = 0;
      MemoryStream stream;

      if (null != imFile)
      {
        stream = imFile._stream;
        if (null != stream && stream.CanRead)
        {
          if (SkipWhiteSpace(imFile._stream))
          {
            if (0 == ReadToNextWhiteSpace(imFile._stream, s))
              return 0;
            cnt = 1;
          }
        }
      }
      return cnt;
    }

    public unsafe static Int32 fscanf(ImFile imFile, sbyte* format, double* f)
    {
      Int32 cnt = 0;
      MemoryStream stream;

      if (null != imFile)
      {
        stream = imFile._stream;
        if (null != stream && stream.CanRead)
        {
          if (skipToNumber(imFile._stream))
          {
            *f = ExtractDouble(imFile._stream);
            cnt = 1;
          }
        }
      }
      return cnt;
    }

    public unsafe static Int32 fscanf(ImFile imFile, sbyte* format, float *f)
    {
      Int32 cnt = 0;
      MemoryStream stream;

      if (null != imFile)
      {
        stream = imFile._stream;
        if (null != stream && stream.CanRead)
        {
          if (skipToNumber(imFile._stream))
          {
            *f = ExtractFloat(imFile._stream);
            cnt = 1;
          }
        }
      }

      return cnt;
    }

    public unsafe static Int32 fscanf(ImFile imFile, sbyte* format, Int32 *d)
    {
      Int32 cnt = 0;
      MemoryStream stream;

      if (null != imFile)
      {
        stream = imFile._stream;
        if (null != stream && stream.CanRead)
        {
          if (skipToNumber(imFile._stream))
          {
            *d  = ExtractInt(imFile._stream);
            cnt = 1;
          }
        }
      }
      return cnt;
    }

    /// <summary>
    /// Same as the Int32 overload except that the value comes from ExtractXInt.
    /// </summary>
    public unsafe static Int32 fscanfx(ImFile imFile, sbyte* format, Int32 *d)
    {
      Int32 cnt = 0;
      MemoryStream stream;

      if (null != imFile)
      {
        stream = imFile._stream;
        if (null != stream && stream.CanRead)
        {
          if (skipToNumber(imFile._stream))
          {
            *d  = ExtractXInt(imFile._stream);
            cnt = 1;
          }
        }
      }
      return cnt;
    }

    /// <summary>
    /// Consumes bytes until one can start a number ('0' to '9', i.e. 48 to 57, or '.', '+', '-'),
    /// then steps back so the Extract call reads it; false at end of stream. A sign or dot stops
    /// the skip even without a digit after it: in "x-y" it stops at '-'.
    /// </summary>
    private static bool skipToNumber(MemoryStream stream)
    {
      // Starting at 0, which is not a number byte, makes the loop read at least once.
      int k = 0;

      while ((k < 48 || k > 57)
        && '.' != k && '+' != k && '-' != k)
      {
        if (-1 == k)
          return false;
        k = stream.ReadByte();
      }

      if (-1 == k)
        return false;

      stream.Seek(-1, SeekOrigin.Current);
      return true;
    }   

    /// <summary>
    /// Consumes tab, LF, CR and space, then steps back so the first other byte is read next; false
    /// if the stream ends first.
    /// </summary>
    private static bool SkipWhiteSpace(MemoryStream stream)
    {
      int k = stream.ReadByte();

      while ('\t' == k || '\n' == k || '\r' == k || ' ' == k)
      {
        if (-1 == k)
          return false;
        k = stream.ReadByte();
      }

      if (-1 == k)
        return false;

      stream.Seek(-1, SeekOrigin.Current);
      return true;
    }   

    /// <summary>
    /// Copies bytes into c until a tab, LF, CR, space or end of stream, writes a zero and returns
    /// the length. The stopping byte is consumed: for "abc def", c becomes "abc", 3 is returned and
    /// the next read sees 'd'. A leading tab gives an empty token.
    /// </summary>
    private unsafe static Int32 ReadToNextWhiteSpace(MemoryStream stream,
      sbyte* c)
    {
      int k, idx = 0;

      k = stream.ReadByte();
      if ('\t' != k)
      {
        while ('\n' != k && '\r' != k && ' ' != k && -1 != k)
        {
          *(c+idx)   = (sbyte)k;
          idx   += 1;
          k = stream.ReadByte();

          if ('\t' == k)
            break;
        }
      }
      *(c+idx) = 0;

      return idx;
    }
  }
}
