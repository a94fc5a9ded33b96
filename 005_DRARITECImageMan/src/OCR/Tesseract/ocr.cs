using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;

using DRARITEC.ImageMan.Ocr;

namespace DRARITEC.ImageMan.OCR.Tesseract
{
  /// <summary>
  /// Represents a single machine-encoded word in an image of text.
  /// </summary>
  public class Word : IOcrWord
  {
    private Rectangle _location;
    private StringBuilder _text;
    private int _fontIndex;
    private int _confidence;
    private int _pointSize;
    private int _blanks;
    private int _formatting;
    private bool _lastWordOnLine;

    /// <summary>
    /// Creates an initialized <c>Word</c> instance.
    /// </summary>
    protected internal Word()
    {
      _location       = Rectangle.Empty;
      _text           = new StringBuilder();
      _fontIndex      = 0;
      // These defaults stand only until the first AddChar overwrites them.
      _confidence     = 100;
      _pointSize      = 10;
      _blanks         = 0;
      _formatting     = 0;
      _lastWordOnLine = false;
    }

    /// <summary>
    /// Grows the bounding box by one character and appends its text. Font, confidence, point size
    /// and formatting take the last character's values, while blanks keeps the largest seen. Width
    /// is right minus left, so left 10 and right 25 give 15.
    /// </summary>
    protected internal unsafe void AddChar(EANYCODE_CHAR *echar,
      string @string)
    {
      int blanks;
      short left, right, top, bottom;
      Rectangle thatChar, both;

      // Zero width means no box yet. If the first character itself has zero width, the next one
      // replaces it instead of joining it.
      if (0 == _location.Width)
      {
        top      = echar->top;
        left     = echar->left;
        _location = new Rectangle(left, top, echar->right - left,
          echar->bottom - top);
      }
      else
      {
        top    = echar->top;
        bottom   = echar->bottom;
        left   = echar->left;
        right  = echar->right;
        thatChar = new Rectangle(left, top, (int)right - left,
          (int)bottom - top);
        both  = Rectangle.Union(_location, thatChar);
        _location = both;
      }
  
      _text.Append(@string);
      _fontIndex    = echar->font_index;
      _confidence   = echar->confidence;
      _pointSize    = echar->point_size;
      blanks        = Math.Max((int)echar->blanks, _blanks);
      _blanks       = blanks;
      _formatting   = (int)echar->formatting;
    }

    protected internal void SetLastWordOnLine([MarshalAs(UnmanagedType.U1)]
      bool last)
    {
      _lastWordOnLine = last;
    }

    /// <summary>
    /// Gets a <c>Rectangle</c> structure that specifies the bounding
    /// box of the set of machine-encoded text characters.
    /// </summary>
    public virtual Rectangle Location { get { return _location; } }

    /// <summary>
    /// Gets the machine-encoded word.
    /// </summary>
    public virtual string Text { get { return _text.ToString(); } }

    /// <summary>
    /// Gets the number of contiguous blank characters that precede the first
    /// character of this word.
    /// </summary>
    public int Spaces { get { return _blanks; } }

    public int FontIndex { get { return _fontIndex; } }

    /// <summary>
    /// Gets the statistical confidence in the correctness of this word on
    /// a scale of 0.0 to 100.
    /// </summary>
    public int Confidence { get { return _confidence; } }

    /// <summary>
    /// The size of this word in points.
    /// </summary>
    public virtual int PointSize { get { return _pointSize; } }

    public int Formatting { get { return _formatting; } }

    public bool LastWordOnLine   { get { return _lastWordOnLine; } }

    public override string ToString()
    {
      return Text;
    }
  }

  /// <summary>
  /// Encapsulates a collection of <c>Word</c> instances.
  /// </summary>
  public class Words : CollectionBase
  {
    /// <summary>
    /// Adds a <c>Word</c> instance to this collection.
    /// </summary>
    /// <param name="word">
    /// An <c>Word</c> instance to be added to this collection.
    /// </param>
    public int Add(Word word)
    {
      int rv;
      // Every accessor here locks List.SyncRoot. Enumeration through the inherited GetEnumerator
      // does not take this lock.
      lock (List.SyncRoot)
        rv = List.Add(word);
      return rv;
    }

    /// <summary>
    /// Specifies a <c>Word</c> instance to be found at the specified
    /// index or location in this collection.
    /// </summary>
    public virtual Word this[int index]
    {
      get { Word w; lock (List.SyncRoot) w = (Word)List[index]; return w; }
      set { lock (List.SyncRoot) List[index] = value; }
    }

    /// <summary>
    /// Gets a <c>Rectangle</c> that encloses all of the <c>Word</c>
    /// instances in this collection.
    /// </summary>
    public Rectangle Location
    {
      get
      {
        Rectangle rect = Rectangle.Empty;
        lock (List.SyncRoot) foreach (Word word in List)
        {
          // The first box is taken as is because Rectangle.Union with Rectangle.Empty would
          // stretch the result to the origin. While the running box has zero width, the next word
          // replaces it rather than joining it.
          if (0 == rect.Width)
            rect = word.Location;
          else
          {
            Rectangle other = word.Location;
            Rectangle both  = Rectangle.Union(rect, other);
            rect = both;
          }
        }
        return rect;
      }
    }

    /// <summary>
    /// Gets the sequence of <c>Word</c> instances in this collection
    /// in reading order (left-to-right, top-to-bottom).
    /// </summary>
    public string Text
    {
      get
      {
        StringBuilder text = new StringBuilder();
        lock (List.SyncRoot) foreach (Word word in List)
        {
          // Spaces 2, Text "ab" and LastWordOnLine true give "  ab\n".
          text.Append(' ', word.Spaces);
          text.Append(word.Text);
          if (word.LastWordOnLine)
            text.Append("\n");
        }
        return text.ToString();
      }
    }

    public override string ToString()
    {
      return Text;
    }
  }

  /// <summary>
  /// Represents a line of machine-encoded words.
  /// </summary>
  public class Line : CollectionBase
  {
    /// <summary>
    /// Adds a <c>Word</c> instance to this collection.
    /// </summary>
    /// <param name="word">
    /// An <c>Word</c> instance to be added to this collection.
    /// </param> 
    public int Add(Word word)
    {
      int rv;
      lock (List.SyncRoot)
        rv = List.Add(word);
      return rv;
    }

    /// <summary>
    /// Specifies a <c>Word</c> instance to be found at the specified
    /// index or location in this collection.
    /// </summary>
    public virtual Word this[int index]
    {
      get { Word w; lock (List.SyncRoot) w = (Word)List[index]; return w; }
      set { lock (List.SyncRoot) List[index] = value; }
    }

    /// <summary>
    /// Gets a <c>Rectangle</c> that encloses all of the words in
    /// this line collection.
    /// </summary>
    public Rectangle Location
    {
      get
      {
        Rectangle rect = Rectangle.Empty;
        lock (List.SyncRoot) foreach (Word w in List)
        {
          // Same rule as Words.Location: a zero-width box so far is replaced, not unioned.
          if (0 == rect.Width)
            rect = w.Location;
          else
          {
            Rectangle other = w.Location;
            Rectangle both  = Rectangle.Union(rect, other);
            rect = both;
          }
        }
        return rect;
      }
    }

    /// <summary>
    /// Gets the machine-encoded text for this line.
    /// </summary>
    public string Text
    {
      get
      {
        // No newline is added here and LastWordOnLine is ignored, unlike Words.Text.
        lock (List.SyncRoot)
        {
          StringBuilder sb = new StringBuilder();
          foreach (Word word in List)
          {
            sb.Append(' ', word.Spaces);
            sb.Append(word.Text);
          }
          return sb.ToString();
        }
      }
    }

    public override string ToString()
    {
      return Text;
    }
  }

  /// <summary>
  /// Represents a collection of <c>Line</c> instances.
  /// </summary>
  public class Lines : CollectionBase
  {
    /// <summary>
    /// Adds a <c>Line</c> instance to this collection.
    /// </summary>
    /// <param name="line">
    /// A <c>Line</c> instance to be added to this collection.
    /// </param>
    public int Add(Line line)
    {
      int rv;
      lock (List.SyncRoot)
        rv = List.Add(line);
      return rv;
    }

    /// <summary>
    /// Specifies a <c>Line</c> instance to be found at the specified
    /// index or location in this collection.
    /// </summary>
    public virtual Line this[int index]
    {
      get { Line w; lock (List.SyncRoot) w = (Line)List[index]; return w; }
      set { lock (List.SyncRoot) List[index] = value; }
    }

    /// <summary>
    /// Gets a <c>Rectangle</c> that encloses all of the <c>Line</c>
    /// instances in this collection.
    /// </summary>
    public Rectangle Location
    {
      get
      {
        Rectangle rect = Rectangle.Empty;
        lock (List.SyncRoot) foreach (Line line in List)
        {
          // A zero-width box so far is replaced, which also keeps the origin out of the union.
          if (0 == rect.Width)
            rect = line.Location;
          else
          {
            Rectangle other = line.Location;
            Rectangle both  = Rectangle.Union(rect, other);
            rect = both;
          }
        }
        return rect;
      }
    }

    /// <summary>
    /// Gets the sequence of <c>Line</c> instances in this collection
    /// in reading order (left-to-right, top-to-bottom).
    /// </summary>
    public string Text
    {
      get
      {
        lock (List.SyncRoot)
        {
          StringBuilder sb = new StringBuilder();
          // Every line gets a trailing newline, including the last.
          foreach (Line line in List)
          {
            sb.Append(line.Text);
            sb.Append("\n");
          }
          return sb.ToString();
        }
      }
    }

    public override string ToString()
    {
      return Text;
    }
  }
}
