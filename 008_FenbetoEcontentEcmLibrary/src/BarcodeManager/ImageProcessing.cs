/*
 * Finds barcodes on a scanned page image and matches their text against rules read from an XML
 * settings document. BarcodeReading crops the image to a region with GetQuadrant, cuts it into
 * numbered slices whose order comes from GetArea, decodes the slices in parallel and keeps one
 * result per distinct text, ordered by slice. FindBarcode applies the rules to those results and
 * turns them into an XML "barcodes" string. GetFieldsByRule returns the index fields of the first
 * rule whose argument matches a barcode text; its XElement overload first stores the rules in the
 * shared static Rules property. FindCover looks for a QR code in the top-right part of a page.
 */
using DRARITEC.ImageMan;
using DRARITEC.ImageMan.Barcode;
using Fenbeto.Econtent.Ecm.Library.BarcodeManager.Entities;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Fenbeto.Econtent.Ecm.Library.BarcodeManager
{
    public class ImageProcessing
    {
        #region Constructor

        #endregion

        #region Parameters

        #region Properties

        /// <summary>
        /// Builds a new list of every BarcodeFormat name each time it is read, so changes to the
        /// returned list are not kept.
        /// </summary>
        private static List<string> BarcodeFormats
        {
            get
            {
                List<string> formats = new List<string>();
                BarcodeFormat[] barcodes = (BarcodeFormat[])Enum.GetValues(typeof(BarcodeFormat));
                foreach (var item in barcodes)
                {
                    formats.Add(item.ToString());
                }
                return formats;
            }
        }
        /// <summary>
        /// Shared by all callers: LoadRules overwrites it on each call and GetFieldsByRule(string,
        /// XElement) reads it right after, so it holds the rules of the most recent load.
        /// </summary>
        private static RulesCollection Rules { get; set; }
        #endregion

        #region Enums

        /// <summary>
        /// Quadrant numbers as GetQuadrant cuts them: 0 is top-left, 1 is top-right, 2 is
        /// bottom-left and 3 is bottom-right. The joined values are the top, bottom, left or right
        /// half, and Quadrant_0_1_2_3 is the whole image.
        /// </summary>
        public enum BarcodeArea
        {
            Quadrant_0,
            Quadrant_1,
            Quadrant_2,
            Quadrant_3,
            Quadrant_0_1,
            Quadrant_2_3,
            Quadrant_0_2,
            Quadrant_1_3,
            Quadrant_0_1_2_3
        }

        /// <summary>
        /// Decides which strip of the image each slice number maps to in GetArea. The horizontal
        /// and vertical variants choose between column strips and row strips.
        /// </summary>
        public enum Direction
        {
            TopDown,
            DownTop,
            LeftRight,
            RightLeft,
            MiddleTipVertically,
            TipMiddleVertically,
            MiddleTipHorizontally,
            TipMiddleHorizontally,
            ExternalSpiral
        }

        #endregion

        #endregion

        #region Public Methods

        /// <summary>
        /// Turns each barcode element's name attribute, compared in lower case, into decoder
        /// formats. "code128" expands to four formats, unknown names add nothing, and a name listed
        /// twice adds its formats twice. The settings need a barcodes element and each barcode
        /// needs a name attribute, or a NullReferenceException is thrown.
        /// </summary>
        [CLSCompliant(false)]
        public static List<BarcodeFormat> GetPossibleFormats(XDocument barcodeSettings)
        {
            List<BarcodeFormat> possibleFormat = new List<BarcodeFormat>();

            foreach (var barcodeItem in barcodeSettings.Descendants("barcodes").FirstOrDefault().Descendants("barcode"))
            {
                switch (barcodeItem.Attribute("name").Value.ToLower())
                {
                    case "codabar":
                        {
                            possibleFormat.Add(BarcodeFormat.Codabar);
                            break;
                        }

                    case "code128":
                        {
                            possibleFormat.Add(BarcodeFormat.Code128);
                            possibleFormat.Add(BarcodeFormat.Code128A);
                            possibleFormat.Add(BarcodeFormat.Code128B);
                            possibleFormat.Add(BarcodeFormat.Code128C);
                            break;
                        }

                    case "code39":
                        {
                            possibleFormat.Add(BarcodeFormat.Code39);
                            break;
                        }

                    case "code39extended":
                        {
                            possibleFormat.Add(BarcodeFormat.Code39Extended);
                            break;
                        }

                    case "code93":
                        {
                            possibleFormat.Add(BarcodeFormat.Code93);
                            break;
                        }

                    case "ean13":
                        {
                            possibleFormat.Add(BarcodeFormat.EAN13);
                            break;
                        }

                    case "ean8":
                        {
                            possibleFormat.Add(BarcodeFormat.EAN8);
                            break;
                        }

                    case "interleaved2of5":
                        {
                            possibleFormat.Add(BarcodeFormat.Interleaved2of5);
                            break;
                        }

                    case "itf14":
                        {
                            possibleFormat.Add(BarcodeFormat.ITF14);
                            break;
                        }

                    case "standard2of5":
                        {
                            possibleFormat.Add(BarcodeFormat.Standard2of5);
                            break;
                        }

                    case "upcsupplemental2digit":
                        {
                            possibleFormat.Add(BarcodeFormat.UPCSupplemental2Digit);
                            break;
                        }

                    case "upcsupplemental5digit":
                        {
                            possibleFormat.Add(BarcodeFormat.UPCSupplemental5Digit);
                            break;
                        }

                    case "upca":
                        {
                            possibleFormat.Add(BarcodeFormat.UPCA);
                            break;
                        }

                    case "upce":
                        {
                            possibleFormat.Add(BarcodeFormat.UPCE);
                            break;
                        }

                    case "qrcode":
                        {
                            possibleFormat.Add(BarcodeFormat.QRCode);
                            break;
                        }

                    case "pdf417":
                        {
                            possibleFormat.Add(BarcodeFormat.PDF417);
                            break;
                        }

                    case "datamatrix":
                        {
                            possibleFormat.Add(BarcodeFormat.DataMatrix);
                            break;
                        }

                    case "aztec":
                        {
                            possibleFormat.Add(BarcodeFormat.Aztec);
                            break;
                        }
                }
            }

            return possibleFormat;
        }

        /// <summary>
        /// Parses the first rules element of the whole document. It does the same work as
        /// ParseRuleCollection but without its exception rewrapping. A rule that has no fields
        /// element is skipped entirely, and the order, searchType, argument and exception
        /// attributes are required on every kept rule.
        /// </summary>
        public static RulesCollection GetRules(XDocument barcodeSettings)
        {
            RulesCollection ret = new RulesCollection();
            foreach (var item in barcodeSettings.Descendants("rules").FirstOrDefault().Descendants("rule"))
            {
                IndexFieldDataCollection fieldCollection = null;
                var fields = item.Descendants("fields").FirstOrDefault();
                if (fields != null)
                {
                    bool exception = false;
                    fieldCollection = new IndexFieldDataCollection();

                    if (ret == null)
                    {
                        ret = new RulesCollection();
                    }

                    foreach (var field in fields.Descendants("field"))
                    {
                        // Keeps only the first field of each name, so a second field called "Id"
                        // in the same rule is dropped rather than replacing the first.
                        if (fieldCollection.Where(x => string.Equals(x.Name, field.Attribute("name").Value)).Select(x => x).ToList().Count == 0)
                        {
                            fieldCollection.Add(field.Attribute("name").Value, field.Attribute("value").Value, field.Attribute("description").Value);
                        }
                    }

                    // The comparison is exact and case-sensitive: only "True" marks an exception
                    // rule, while "true" or "TRUE" gives false.
                    exception = item.Attribute("exception").Value == "True" ? true : false;

                    ret.Add(int.Parse(item.Attribute("order").Value), item.Attribute("searchType").Value, item.Attribute("argument").Value, exception, fieldCollection);
                }

            }

            return ret;
        }

        /// <summary>
        /// Decodes the image and returns XML of the form barcodes/barcode, where each barcode
        /// carries its format, two corner points, exception and canBreak attributes, and its text
        /// as CDATA. Rules are tried in collection order, and the first rule that matches anything
        /// stops the rule loop. Matched results are written first with canBreak "true". The
        /// remaining results follow with canBreak "false" whenever any non-exception rule exists.
        /// For example, texts "AB12" and "XY" with a StartWith "AB" rule give "AB12" with canBreak
        /// "true", then "XY" with canBreak "false".
        /// </summary>
        [CLSCompliant(false)]
        public static string FindBarcode(string filePath, List<BarcodeFormat> possibleFormats, RulesCollection rules, int factor, BarcodeArea barcodeArea, Direction readingDirection, bool firstStop, int jumpStart, int jumpEnd, Bitmap rawImage = null)
        {
            var ret = string.Empty;
            List<Result> rulesApplieds = new List<Result>();
            var exceptions = new Dictionary<string, string>();

            try
            {
                // An empty result array and a null one both lead to an empty barcodes element.
                Result[] results = BarcodeReading(filePath, possibleFormats, factor, barcodeArea, readingDirection, firstStop, jumpStart, jumpEnd, rawImage);
                if (results != null && results.Length > 0)
                {
                    var barcodes = new XElement("barcodes");

                    if (rules != null)
                    {
                        foreach (var rule in rules)
                        {
                            if (rule.SearchType.Equals("StartWith", StringComparison.CurrentCultureIgnoreCase))
                            {
                                rulesApplieds.AddRange(results.Where(x => x.Text.StartsWith(rule.Argument)).Select(x => x).ToArray());
                                // A non-exception rule removes its matches from results so they
                                // are not written a second time. An exception rule leaves them in
                                // place, and the later loop skips them through rulesApplieds
                                // instead.
                                if (!rule.RuleException)
                                {
                                    results = results.Where(x => !x.Text.StartsWith(rule.Argument)).Select(x => x).ToArray();
                                }
                            }
                            else if (rule.SearchType.Equals("Contains", StringComparison.CurrentCultureIgnoreCase))
                            {
                                rulesApplieds.AddRange(results.Where(x => x.Text.Contains(rule.Argument)).Select(x => x).ToArray());
                                if (!rule.RuleException)
                                {
                                    results = results.Where(x => !x.Text.Contains(rule.Argument)).Select(x => x).ToArray();
                                }
                            }
                            else if (rule.SearchType.Equals("EndWith", StringComparison.CurrentCultureIgnoreCase))
                            {
                                rulesApplieds.AddRange(results.Where(x => x.Text.EndsWith(rule.Argument)).Select(x => x).ToArray());
                                if (!rule.RuleException)
                                {
                                    results = results.Where(x => !x.Text.EndsWith(rule.Argument)).Select(x => x).ToArray();
                                }
                            }
                            else if (rule.SearchType.Equals("RegularExpression", StringComparison.CurrentCultureIgnoreCase))
                            {
                                // The argument is used as a regular expression pattern, so an
                                // invalid pattern throws an ArgumentException, which the catch
                                // below turns into an empty barcodes element.
                                rulesApplieds.AddRange(results.Where(x => Regex.IsMatch(x.Text, rule.Argument)).Select(x => x).ToArray());
                                if (!rule.RuleException)
                                {
                                    results = results.Where(x => !Regex.IsMatch(x.Text, rule.Argument)).Select(x => x).ToArray();
                                }
                            }

                            // Only the first matched text of an exception rule is recorded. The
                            // barcode elements below look up their exception attribute by text, so
                            // every result with that same text is flagged.
                            if (rule.RuleException && rulesApplieds.Count > 0 && !exceptions.ContainsKey(rulesApplieds[0].Text))
                            {
                                exceptions.Add(rulesApplieds[0].Text, rule.RuleException.ToString());
                            }

                            // Stopping here means later rules are never checked once one rule has
                            // matched, even if they would match other results.
                            if (rulesApplieds.Count > 0)
                            {
                                break;
                            }
                        }


                        foreach (var result in rulesApplieds)
                        {
                            // A result whose format is not among the requested formats is dropped
                            // from the output even though a rule matched it.
                            if (possibleFormats.Contains(result.BarcodeFormat))
                            {
                                var barcode = new XElement("barcode");
                                barcode.Add(new XAttribute("format", result.BarcodeFormat.ToString()));
                                // Only the first two result points are written, so each decoded
                                // result needs at least two points.
                                barcode.Add(new XAttribute("x1", result.ResultPoints[0].X));
                                barcode.Add(new XAttribute("y1", result.ResultPoints[0].Y));
                                barcode.Add(new XAttribute("x2", result.ResultPoints[1].X));
                                barcode.Add(new XAttribute("y2", result.ResultPoints[1].Y));
                                barcode.Add(new XAttribute("exception", exceptions.ContainsKey(result.Text) ? exceptions[result.Text].ToString() : "false"));
                                barcode.Add(new XAttribute("canBreak", "true"));
                                barcode.Add(new XCData(result.Text));
                                barcodes.Add(barcode);
                            }
                        }

                        ret = barcodes.ToString();
                    }

                    foreach (var result in results.Where(x => !rulesApplieds.Contains(x)).Select(x => x).ToArray())
                    {
                        if (possibleFormats.Contains(result.BarcodeFormat))
                        {
                            var barcode = new XElement("barcode");
                            barcode.Add(new XAttribute("format", result.BarcodeFormat.ToString()));
                            barcode.Add(new XAttribute("x1", result.ResultPoints[0].X));
                            barcode.Add(new XAttribute("y1", result.ResultPoints[0].Y));
                            barcode.Add(new XAttribute("x2", result.ResultPoints[1].X));
                            barcode.Add(new XAttribute("y2", result.ResultPoints[1].Y));
                            barcode.Add(new XAttribute("exception", exceptions != null && exceptions.ContainsKey(result.Text) ? exceptions[result.Text].ToString() : "false"));
                            // canBreak is "false" for unmatched barcodes as soon as one
                            // non-exception rule exists, whether or not any rule matched.
                            barcode.Add(new XAttribute("canBreak", rules != null && rules.Where(x => !x.RuleException).Count() > 0 ? "false" : "true"));
                            barcode.Add(new XCData(result.Text));
                            barcodes.Add(barcode);
                        }
                    }

                    ret = barcodes.ToString();
                }
                else
                {
                    ret = new XElement("barcodes").ToString();
                }
            }
            catch (ArgumentException)
            {
                ret = new XElement("barcodes").ToString();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }

            return ret;
        }

        /// <summary>
        /// Reloads the shared Rules from the settings element on every call. It then returns the
        /// fields of the first rule, in collection order, whose argument matches the barcode. If
        /// nothing matches it returns an empty collection.
        /// </summary>
        public static IndexFieldDataCollection GetFieldsByRule(string barcode, XElement barcodeSetting)
        {
            LoadRules(barcodeSetting);
            IndexFieldDataCollection ret = new IndexFieldDataCollection();

            if (Rules != null)
            {
                foreach (var rule in Rules)
                {
                    // The search type name is compared case-insensitively, but StartsWith,
                    // Contains and EndsWith compare the barcode text with case sensitivity.
                    if (rule.SearchType.Equals("StartWith", StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (barcode.StartsWith(rule.Argument))
                        {
                            // Returns the rule's own field collection object, so changes the
                            // caller makes to it also change the stored rule.
                            ret = rule.Fields;
                            break;
                        }
                    }
                    else if (rule.SearchType.Equals("Contains", StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (barcode.Contains(rule.Argument))
                        {
                            ret = rule.Fields;
                            break;
                        }
                    }
                    else if (rule.SearchType.Equals("EndWith", StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (barcode.EndsWith(rule.Argument))
                        {
                            ret = rule.Fields;
                            break;
                        }
                    }
                    else if (rule.SearchType.Equals("RegularExpression", StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (Regex.IsMatch(barcode, rule.Argument))
                        {
                            ret = rule.Fields;
                            break;
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Takes rules as an XML string. Because ParseRuleCollection uses Descendants, the rule
        /// elements must sit below the root element. A string whose root is itself a single rule
        /// element yields no rules and so an empty result.
        /// </summary>
        public static IndexFieldDataCollection GetFieldsByRule(string barcode, string rules)
        {
            IndexFieldDataCollection ret = new IndexFieldDataCollection();
            try
            {
                // XElement.Parse throws on malformed XML, and that error is rethrown by the catch
                // below as a new Exception carrying the original text.
                RulesCollection rulesCollection = ParseRuleCollection(XElement.Parse(rules));
                if (rulesCollection != null)
                {
                    foreach (var rule in rulesCollection)
                    {
                        if (rule.SearchType.Equals("StartWith", StringComparison.CurrentCultureIgnoreCase))
                        {
                            if (barcode.StartsWith(rule.Argument))
                            {
                                ret = rule.Fields;
                                break;
                            }
                        }
                        else if (rule.SearchType.Equals("Contains", StringComparison.CurrentCultureIgnoreCase))
                        {
                            if (barcode.Contains(rule.Argument))
                            {
                                ret = rule.Fields;
                                break;
                            }
                        }
                        else if (rule.SearchType.Equals("EndWith", StringComparison.CurrentCultureIgnoreCase))
                        {
                            if (barcode.EndsWith(rule.Argument))
                            {
                                ret = rule.Fields;
                                break;
                            }
                        }
                        else if (rule.SearchType.Equals("RegularExpression", StringComparison.CurrentCultureIgnoreCase))
                        {
                            if (Regex.IsMatch(barcode, rule.Argument))
                            {
                                ret = rule.Fields;
                                break;
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }

            return ret;
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// Rules is set to an empty collection before parsing, so if parsing throws, it stays empty
        /// rather than keeping the previous rules. A settings element without any rules element
        /// makes ParseRuleCollection fail on a null argument, and that failure is wrapped twice.
        /// </summary>
        private static void LoadRules(XElement barcodeSetting)
        {
            Rules = new RulesCollection();
            try
            {
                Rules = ParseRuleCollection(barcodeSetting.Descendants("rules").FirstOrDefault());

            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
        }
        /// <summary>
        /// Reads every rule element below the given element and keeps only rules that have a fields
        /// element. A missing attribute or a non-numeric order value throws, and the exception is
        /// rewrapped as a new Exception with the original's full text.
        /// </summary>
        private static RulesCollection ParseRuleCollection(XElement rules)
        {
            RulesCollection ret = new RulesCollection();
            try
            {
                foreach (var item in rules.Descendants("rule"))
                {
                    IndexFieldDataCollection fieldCollection = null;
                    var fields = item.Descendants("fields").FirstOrDefault();
                    if (fields != null)
                    {
                        bool exception = false;
                        fieldCollection = new IndexFieldDataCollection();

                        foreach (var field in fields.Descendants("field"))
                        {
                            if (fieldCollection.Where(x => string.Equals(x.Name, field.Attribute("name").Value)).Select(x => x).ToList().Count == 0)
                            {
                                fieldCollection.Add(field.Attribute("name").Value, field.Attribute("value").Value, field.Attribute("description").Value);
                            }
                        }

                        exception = item.Attribute("exception").Value == "True" ? true : false;

                        ret.Add(int.Parse(item.Attribute("order").Value), item.Attribute("searchType").Value, item.Attribute("argument").Value, exception, fieldCollection);

                    }

                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }

            return ret;
        }
        /// <summary>
        /// Returns the decoded results in slice order. When firstStop is set and at least one
        /// result exists, it returns only the result of the lowest slice. It never returns null,
        /// but it can return an empty array.
        /// </summary>
        private static Result[] BarcodeReading(string file, List<BarcodeFormat> possibleFormats, int factor, BarcodeArea barcodeArea, Direction readingDirection, bool firstStop, int jumpsStart, int jumpsEnd, Bitmap rawImage)
        {
            Result[] ret;

            Bitmap bmpImage;
            var thisLock = new object();
            var listResult = new Dictionary<int, Result>();
            // With firstStop false, nextSlice starts true, so the loop is never broken and every
            // slice in range is decoded.
            bool nextSlice = !firstStop;

            // A supplied image is cloned, so the caller's bitmap is not disposed here. Otherwise
            // the file is loaded from disk.
            using (var source = rawImage == null ? new Bitmap(file) : (Bitmap)rawImage.Clone())
            {
                bmpImage = GetQuadrant(source, barcodeArea);
                source.Dispose();
            }

            // The upper bound is exclusive and slice numbers start at one, so the slices run from
            // jumpsStart to min(factor, jumpsEnd). For example, factor 6, jumpStart 2 and jumpEnd
            // 4 decode slices 2, 3 and 4.
            Parallel.For(Math.Max(0, jumpsStart - 1), Math.Min(factor, jumpsEnd), (currentSlice, loopStop) =>
            {
                int slice = currentSlice + 1;
                Result result;
                ImImage imImage;
                // GDI+ bitmaps do not allow concurrent access, so cutting slices out of the shared
                // bmpImage happens one at a time under the lock.
                lock (thisLock)
                {
                    imImage = new ImImage(GetArea(bmpImage, factor, slice, readingDirection));
                }
                var barcodeDecoder = new BarcodeDecoder();
                try
                {
                    barcodeDecoder.Reset();
                    result = barcodeDecoder.Decode(imImage, possibleFormats);
                    lock (thisLock)
                    {
                        // Texts are compared ignoring case, and only the first stored result of
                        // each text is kept, under its slice number. Because slices run in
                        // parallel, which of two slices with the same text gets stored depends on
                        // timing.
                        if (listResult.Where(x => string.Equals(x.Value.Text, result.Text, StringComparison.CurrentCultureIgnoreCase)).Select(x => x).FirstOrDefault().Value == null)
                        {
                            listResult.Add(slice, result);
                        }
                    }
                }
                catch { nextSlice = true; }

                imImage.Dispose();
                imImage = null;

                if (!nextSlice)
                {
                    // Break lets iterations with lower slice numbers finish, so a lower slice may
                    // still add a result after a higher one found a barcode.
                    loopStop.Break();
                }
            });

            bmpImage.Dispose();
            bmpImage = null;

            if (firstStop && listResult.Count > 0)
            {
                ret = new Result[] { listResult.OrderBy(x => x.Key).Select(x => x.Value).FirstOrDefault() };
            }
            else
            {
                ret = listResult.OrderBy(x => x.Key).Select(x => x.Value).ToArray();
            }

            return ret;
        }
        /// <summary>
        /// Halves use integer division, so odd sizes lose a line. For example, a 1001-pixel-wide
        /// image gives Quadrant_1 an x of 500 and a width of 500, which leaves out the last column.
        /// The copy is always converted to 32bpp RGB.
        /// </summary>
        private static Bitmap GetQuadrant(Bitmap imageSource, BarcodeArea barcodeArea)
        {
            if (barcodeArea == BarcodeArea.Quadrant_0_1_2_3)
            {
                return imageSource.Clone(new Rectangle(0, 0, imageSource.Width, imageSource.Height), PixelFormat.Format32bppRgb);
            }

            int x = 0;
            int y = 0;
            int w = 0;
            int h = 0;

            switch (barcodeArea)
            {
                case BarcodeArea.Quadrant_0:
                    {
                        w = imageSource.Width / 2;
                        h = imageSource.Height / 2;
                        break;
                    }
                case BarcodeArea.Quadrant_1:
                    {
                        x = imageSource.Width / 2;
                        w = imageSource.Width / 2;
                        h = imageSource.Height / 2;
                        break;
                    }
                case BarcodeArea.Quadrant_2:
                    {
                        y = imageSource.Height / 2;
                        w = imageSource.Width / 2;
                        h = imageSource.Height / 2;
                        break;
                    }
                case BarcodeArea.Quadrant_3:
                    {
                        y = imageSource.Height / 2;
                        x = imageSource.Width / 2;
                        w = imageSource.Width / 2;
                        h = imageSource.Height / 2;
                        break;
                    }
                case BarcodeArea.Quadrant_0_1:
                    {
                        w = imageSource.Width;
                        h = imageSource.Height / 2;
                        break;
                    }
                case BarcodeArea.Quadrant_2_3:
                    {
                        y = imageSource.Height / 2;
                        w = imageSource.Width;
                        h = imageSource.Height / 2;
                        break;
                    }
                case BarcodeArea.Quadrant_0_2:
                    {
                        w = imageSource.Width / 2;
                        h = imageSource.Height;
                        break;
                    }
                case BarcodeArea.Quadrant_1_3:
                    {
                        x = imageSource.Width / 2;
                        w = imageSource.Width / 2;
                        h = imageSource.Height;
                        break;
                    }
            }

            Rectangle rect = new Rectangle(x, y, w, h);
            return imageSource.Clone(rect, PixelFormat.Format32bppRgb);
        }
        /// <summary>
        /// Returns the strip for one slice number. A slice count of one or less, or a position
        /// outside 1 to numberOfSlices, returns a copy of the whole image.
        /// </summary>
        private static Bitmap GetArea(Bitmap imageSource, int numberOfSlices, int slicePosition, Direction readingDirection)
        {
            if (numberOfSlices <= 1 || slicePosition > numberOfSlices || slicePosition <= 0)
                return imageSource.Clone(new Rectangle(0, 0, imageSource.Width, imageSource.Height), PixelFormat.Format32bppRgb);

            bool invert = false;
            int x = 0;
            int y = 0;
            int width = 0;
            int height = 0;

            // Tip-to-middle takes odd positions from the start and even positions from the end.
            // With 4 slices, positions 1, 2, 3 and 4 map to strips 1, 4, 2 and 3, and the even
            // ones are reversed by the invert step below.
            if (readingDirection == Direction.TipMiddleHorizontally || readingDirection == Direction.TipMiddleVertically)
            {
                if (slicePosition % 2 == 0)
                {
                    invert = true;
                    slicePosition = slicePosition / 2;
                }
                else
                {
                    slicePosition = (slicePosition + 1) / 2;
                }
            }

            // Middle-to-tip starts at the middle strip, (n + 1) / 2, and alternates outward. With
            // 5 slices, positions 1 to 5 map to strips 3, 4, 2, 5 and 1.
            if (readingDirection == Direction.MiddleTipHorizontally || readingDirection == Direction.MiddleTipVertically)
            {
                if (slicePosition % 2 == 0)
                {
                    slicePosition = (numberOfSlices + 1) / 2 + slicePosition / 2;
                }
                else
                {
                    slicePosition = (numberOfSlices + 1) / 2 - (slicePosition - 1) / 2;
                }
            }

            // The spiral cycles through top, right, left and bottom strips, with every four
            // positions forming one ring that moves one strip inward. The strip count is halved
            // for this. With 8 slices, position 1 is the top quarter, 2 the right quarter, 3 the
            // left quarter, 4 the bottom quarter and 5 the second row.
            if (readingDirection == Direction.ExternalSpiral)
            {
                // This is the position's place within its group of four, from 1 to 4. For example,
                // position 6 gives 6 - 4 = 2, which is RightLeft.
                switch ((slicePosition - ((slicePosition - 1) / 4) * 4))
                {
                    case 1:
                        {
                            readingDirection = Direction.TopDown;
                            break;
                        }
                    case 2:
                        {
                            readingDirection = Direction.RightLeft;
                            break;
                        }
                    case 3:
                        {
                            readingDirection = Direction.LeftRight;
                            break;
                        }
                    case 4:
                        {
                            readingDirection = Direction.DownTop;
                            break;
                        }
                }
                slicePosition = ((slicePosition - 1) / 4) + 1;
                numberOfSlices = numberOfSlices / 2;
            }

            // Counts from the far end: with 4 strips, position 1 becomes strip 4. This applies to
            // DownTop, RightLeft and the even tip-to-middle positions.
            if ((readingDirection == Direction.DownTop || readingDirection == Direction.RightLeft)
                | invert)
            {
                slicePosition = numberOfSlices - (slicePosition - 1);
            }

            switch (readingDirection)
            {
                case Direction.TopDown:
                case Direction.DownTop:
                case Direction.MiddleTipVertically:
                case Direction.TipMiddleVertically:
                    {
                        // Strip size uses integer division, so leftover pixels at the bottom or
                        // right are never read. For example, a height of 1000 with 3 slices gives
                        // 333-pixel strips at y = 0, 333 and 666, and row 999 is never read.
                        height = imageSource.Height / numberOfSlices;
                        width = imageSource.Width;
                        x = 0;
                        y = height * (slicePosition - 1);
                        break;
                    }
                case Direction.LeftRight:
                case Direction.RightLeft:
                case Direction.MiddleTipHorizontally:
                case Direction.TipMiddleHorizontally:
                    {
                        width = imageSource.Width / numberOfSlices;
                        height = imageSource.Height;
                        y = 0;
                        x = width * (slicePosition - 1);
                        break;
                    }
            }

            Rectangle rect = new Rectangle(x, y, width, height);
            return imageSource.Clone(rect, PixelFormat.Format32bppRgb);
        }

        /// <summary>
        /// Looks only in the top-right area, one third of the width and one fifth of the height,
        /// and only for QR codes. For a 2480 by 3508 page, this is a 826 by 701 area starting at x
        /// = 1652. Every error is swallowed, and no readable QR text gives null.
        /// </summary>
        public static string FindCover(string file, Bitmap rawImage)
        {
            Bitmap bmpImage = null;
            ImImage imImage = null;
            Result result = null;
            try
            {
                using (var source = rawImage == null ? new Bitmap(file) : (Bitmap)rawImage.Clone())
                {
                    int width = source.Width / 3;
                    // The area starts at twice the integer third, so for widths not divisible by
                    // three, the last one or two columns fall outside it.
                    bmpImage = source.Clone(new Rectangle(width * 2, 0, width, source.Height / 5), PixelFormat.Format32bppRgb);
                    source.Dispose();
                }
                imImage = new ImImage(bmpImage);
                var barcodeDecoder = new BarcodeDecoder();
                var barcodePoss = new List<BarcodeFormat>();
                barcodePoss.Add(BarcodeFormat.QRCode);
                try
                {
                    barcodeDecoder.Reset();
                    result = barcodeDecoder.Decode(imImage, barcodePoss);
                }
                catch
                {
                }
            }
            catch
            {

            }
            finally
            {
                // The finally block releases the decoder image and the cropped bitmap even when
                // loading or decoding failed.
                if (imImage != null)
                {
                    imImage.Dispose();
                }
                imImage = null;

                if (bmpImage != null)
                {
                    bmpImage.Dispose();
                }
                bmpImage = null;
            }

            if (result != null && !string.IsNullOrEmpty(result.Text))
            {
                return result.Text;
            }
            else
            {
                return null;
            }
        }

        #endregion
    }
}
