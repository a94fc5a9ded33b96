/*
 * Builds file size limits from the limitRules XML kept in process settings and checks files
 * against them. The constructor reads each process row returned by GetGlobalScriptFile, loads that
 * ProcessDetailsEntity, parses its Setting and merges every sizeLimit element into Rules, keeping
 * the smallest limit per extension and bit-depth pair. Both CanAddFile overloads pick the rules
 * for the file's extension and image bit depth, falling back to extension-only rules and then
 * "Todas" rules. They reject empty files and files larger than any chosen limit.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Fenbeto.Econtent.Ecm.Library.IO.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Process.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Process.Entities;

namespace Fenbeto.Econtent.Ecm.Library.Process.Helpers
{
  public class LimitSizeRules
  {
    public LimitSizeRuleCollection Rules = new LimitSizeRuleCollection();

    public LimitSizeRules(int applicationId, int userId, IProcessBiz processBiz)
    {
      DataRowCollection rows = processBiz.GetGlobalScriptFile(applicationId, userId);

      if (rows != null)
      {
        foreach (DataRow row in rows)
        {
          int processId = Convert.ToInt32(row["PROC_ID"]);
          ProcessDetailsEntity processEntity = new ProcessDetailsEntity();

          processEntity = processBiz.Get<ProcessDetailsEntity>(processEntity, processId);

          if ((processEntity == null || processEntity.Id == 0) || string.IsNullOrEmpty(processEntity.Setting))
            continue;

          XDocument xml = XDocument.Parse(processEntity.Setting);
          XElement limitRules = xml.Descendants("limitRules").FirstOrDefault();

          if (limitRules == null)
            continue;

          // Each process that has a limitRules element overwrites this flag, so the last such row
          // decides it.
          Rules.AllowOnlyListedExtensions = "true".Equals(limitRules.Attribute("OnlyListedExt").Value, StringComparison.CurrentCultureIgnoreCase);

          foreach (XElement rule in limitRules.Descendants("sizeLimit"))
          {
            string extension = rule.Attribute("extension").Value;
            // An empty bitFormat yields null, meaning the rule is not tied to a bit depth and
            // serves as the extension-wide fallback.
            int? bitFormat = string.IsNullOrEmpty(rule.Attribute("bitFormat").Value) ? (int?)null : Convert.ToInt32(rule.Attribute("bitFormat").Value);
            long sizeLimit = Convert.ToInt64(rule.Attribute("sizeLimit").Value);
            // Duplicates keep the strictest limit. Example: two processes define tif with
            // bitFormat 1 and limits 5000 then 3000; the first adds 5000, the second lowers it to
            // 3000, and a later 8000 is ignored.
            LimitSizeRuleEntity previouseItem = Rules.Where(x => x.Extension.Equals(extension, StringComparison.CurrentCultureIgnoreCase) &&
                                                                 x.Bits == bitFormat).Select(x => x).FirstOrDefault();

            if (previouseItem == null)
              Rules.Add(extension, bitFormat, sizeLimit);
            else if (previouseItem.SizeLimit > sizeLimit)
              previouseItem.SizeLimit = sizeLimit;
          }
        }
      }
    }

    public bool CanAddFile(string filename, IFileStorageBiz fileStorageBiz)
    {
      // With no rules configured every file is accepted, including empty ones.
      if (Rules.Count() == 0)
        return true;

      // Extensions are compared without the dot and ignoring case, so "scan.TIF" gives "TIF" and
      // matches a "tif" rule; "Todas" rules match any extension.
      var rules = Rules.Where(x => x.Extension.Equals("Todas", StringComparison.CurrentCultureIgnoreCase) || x.Extension.Equals(Path.GetExtension(filename).Replace(".", ""), StringComparison.CurrentCultureIgnoreCase)).Select(x => x);

      // Rejection here needs both no matching rule and the flag; otherwise a file with no rule
      // goes on and passes if it is not empty, since the final rule list is empty.
      if (rules.Count() == 0 && Rules.AllowOnlyListedExtensions)
      {
        return false;
      }

      int fileBits = GetFileBit(filename, fileStorageBiz);

      // Only the first non-empty tier is checked. Example: a 24 bpp "a.tif" with rules tif/24 →
      // 2000, tif/no bits → 9000 and Todas → 100 is checked against 2000 only.
      rules = Rules.Where(x => x.Extension.Equals(Path.GetExtension(filename).Replace(".", ""), StringComparison.CurrentCultureIgnoreCase) && x.Bits.Equals(fileBits)).ToList();

      if (rules.Count() == 0)
        rules = Rules.Where(x => x.Extension.Equals(Path.GetExtension(filename).Replace(".", ""), StringComparison.CurrentCultureIgnoreCase) && !x.Bits.HasValue).Select(x => x).ToList();

      if (rules.Count() == 0)
        rules = Rules.Where(x => x.Extension.Equals("Todas", StringComparison.CurrentCultureIgnoreCase)).Select(x => x).ToList();

      long filelength = 0;
      using (var file = fileStorageBiz.GetStream(filename))
      {
        filelength = file.Length;
      }

      // Zero-length files are refused whenever at least one rule exists.
      if (filelength == 0)
      {
        return false;
      }
      // Every selected rule must allow the size; a length equal to the limit passes.
      foreach (LimitSizeRuleEntity rule in rules)
      {
        if (filelength > rule.SizeLimit)
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Same selection as the storage overload, but the caller supplies the stream and its length.
    /// </summary>
    public bool CanAddFile(Stream fileStream, string fileName, long fileLength)
    {
      if (Rules.Count() == 0)
        return true;

      string ext = Path.GetExtension(fileName).Replace(".", "");

      var rules = Rules.Where(x =>
        string.Equals(x.Extension, "Todas", StringComparison.CurrentCultureIgnoreCase) ||
        string.Equals(x.Extension, ext, StringComparison.CurrentCultureIgnoreCase)).Select(x => x).ToList();

      if (rules.Count() == 0 && Rules.AllowOnlyListedExtensions)
      {
        return false;
      }

      int fileBits = GetFileBit(fileStream);

      rules = Rules.Where(x =>
        string.Equals(x.Extension, ext, StringComparison.CurrentCultureIgnoreCase)
        && x.Bits.HasValue && x.Bits.Value == fileBits).Select(x => x).ToList();

      if (rules.Count() == 0)
        rules = Rules.Where(x =>
          string.Equals(x.Extension, ext, StringComparison.CurrentCultureIgnoreCase)
          && !x.Bits.HasValue).Select(x => x).ToList();

      if (rules.Count() == 0)
        rules = Rules.Where(x =>
          string.Equals(x.Extension, "Todas", StringComparison.CurrentCultureIgnoreCase)).Select(x => x).ToList();

      if (fileLength == 0)
      {
        return false;
      }

      foreach (LimitSizeRuleEntity rule in rules)
      {
        if (fileLength > rule.SizeLimit)
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Returns 0 for a missing file or one that cannot be read as an image, so an exact-bits rule
    /// matches only if it was configured with 0 and the no-bits tier is used otherwise.
    /// </summary>
    private int GetFileBit(string path, IFileStorageBiz fileStorageBiz)
    {
      if (!fileStorageBiz.FileExists(path))
        return 0;

      int fileBits = 0;

      try
      {
        using (Image img = fileStorageBiz.GetImage(path))
        {
          fileBits = GetFileBitByPixelFormat(img.PixelFormat);
          img.Dispose();
        }
      }
      catch (Exception)
      {
        fileBits = 0;
      }

      return fileBits;
    }

    private int GetFileBit(Stream file)
    {
      if (file == null)
        return 0;

      int fileBits = 0;
      try
      {
        using (Image img = Image.FromStream(file, true, true))
        {
          fileBits = GetFileBitByPixelFormat(img.PixelFormat);
          img.Dispose();
        }
      }
      catch (Exception)
      {
        fileBits = 0;
      }
      return fileBits;
    }

    /// <summary>
    /// Format48bppRgb is grouped with the 64-bit formats and returns 64; any unlisted format
    /// returns 65, which matches only a rule configured with that value.
    /// </summary>
    private int GetFileBitByPixelFormat(System.Drawing.Imaging.PixelFormat pixelFormat)
    {
      switch (pixelFormat)
      {
        case System.Drawing.Imaging.PixelFormat.Format1bppIndexed:
          return 1;
        case System.Drawing.Imaging.PixelFormat.Format4bppIndexed:
          return 4;
        case System.Drawing.Imaging.PixelFormat.Format8bppIndexed:
          return 8;
        case System.Drawing.Imaging.PixelFormat.Format16bppRgb555:
        case System.Drawing.Imaging.PixelFormat.Format16bppRgb565:
        case System.Drawing.Imaging.PixelFormat.Format16bppArgb1555:
        case System.Drawing.Imaging.PixelFormat.Format16bppGrayScale:
          return 16;
        case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
          return 24;
        case System.Drawing.Imaging.PixelFormat.Format32bppRgb:
        case System.Drawing.Imaging.PixelFormat.Format32bppPArgb:
        case System.Drawing.Imaging.PixelFormat.Format32bppArgb:
          return 32;
        case System.Drawing.Imaging.PixelFormat.Format48bppRgb:
        case System.Drawing.Imaging.PixelFormat.Format64bppPArgb:
        case System.Drawing.Imaging.PixelFormat.Format64bppArgb:
          return 64;
        default:
          return 65;
      }
    }

  }
}
