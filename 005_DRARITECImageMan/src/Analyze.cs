using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Drawing;
using DRARITEC.Licensing;

namespace DRARITEC.ImageMan
{    
    public partial class Analyze
    {        
        /// <summary>
        /// Whole-image overload. The array it returns is read in this class as [0, row] = black
        /// pixels in that row and [1, column] = black pixels in that column, with indices relative
        /// to the area's top-left corner.
        /// </summary>
        public static int[,] GetMonochromeBlackPixelCounts(ImImage img) {
            Rectangle rect = new Rectangle(0, 0, img.Width, img.Height);
            return GetMonochromeBlackPixelCounts(img, rect);
        }
        public static int GetMonochromeBlackPixelCount(ImImage img) {
            Rectangle rect = new Rectangle(0, 0, img.Width, img.Height);
            return GetMonochromeBlackPixelCount(img, rect);
        }
        /// <summary>
        /// Totals the per-row counts of the area, so the result is every black pixel inside it. A
        /// zero or negative height skips the loop and yields 0. Example: rows holding 4, 0 and 2
        /// black pixels give 6.
        /// </summary>
        public static int GetMonochromeBlackPixelCount(ImImage img, Rectangle area)
        {
            int x;
            int ret = 0;
            
            int[,] pixels = GetMonochromeBlackPixelCounts(img, area);
            x = 0;
            if (0 < area.Height) {
                do {
                    ret = pixels[0, x] + ret;                    
                    x = x + 1;
                } while (x < area.Height);
            }
            return ret;
        }
        /// <summary>
        /// Whole-image overload of the per-line gray histograms. The border and blank-page code
        /// index them as [0 for rows or 1 for columns, line, bin], with 16 bins weighted 0 to 15.
        /// </summary>
        public static int[,,] GetGrayscaleHistograms(ImImage img) {
            Rectangle rect = new Rectangle(0, 0, img.Width, img.Height);
            return GetGrayscaleHistograms(img, rect);
        }
        public static int[,] GetColorHistogram(ImImage img) {
            Rectangle rect = new Rectangle(0, 0, img.Width, img.Height);
            return GetColorHistogram(img, rect);
        }
        /// <summary>
        /// Whole-image overload of the single gray histogram; IsTextColorInverted reads 256 bins
        /// from it, one per 8-bit level.
        /// </summary>
        public static int[] GetGrayscaleHistogram(ImImage img) {
            Rectangle rect = new Rectangle(0, 0, img.Width, img.Height);
            return GetGrayscaleHistogram(img, rect);
        }
        /// <summary>
        /// Returns the rectangle left after trimming detected borders, in image coordinates. When
        /// no side is trimmed it equals (0, 0, Width, Height), which the border commands test for.
        /// 1-bit images go to the black-count scanner and every other depth to the histogram
        /// scanner, which returns the full image for 16-bit input.
        /// </summary>
        public static Rectangle GetBorders(ImImage img) {
            if (img == null) {
                throw new System.ArgumentNullException("img parameter must not be null");
            }

            // Monochrome images need a different treatment
            if (1 == img.BitDepth) {
                return GetBordersMonochrome(img);
            }
            // All others can use the same logic
            return GetBordersGrayscale(img);
        }
        /// <summary>
        /// Tests an inner rectangle that drops 5% of the width and height on each side. Each
        /// sensitivity picks a (tolerance, decay) pair for BlankPageLow. A value outside the listed
        /// cases falls through to the Default pair, 0.015 and 0.95.
        /// </summary>
        public static bool IsBlankPage(ImImage img, BlankPageSensitivity sensitivity) {
            if (img == null) {
                throw new System.ArgumentNullException("img parameter must not be null");
            }

            Rectangle test;
            // Margins truncate toward zero. A 1000 x 800 image gives 50 and 40, so the test area
            // is (50, 40, 900, 720); a width under 20 gives a zero margin.
            int xincr = (int)(img.Width * 0.05);
            int yincr = (int)(img.Height * 0.05);
            test = new Rectangle(xincr, yincr, img.Width - (xincr << 1), img.Height - (yincr << 1));

            switch (sensitivity) {
                case BlankPageSensitivity.Lowest:
                    return BlankPageLow(img, test, 0.02, 0.99);
                case BlankPageSensitivity.Low:
                    return BlankPageLow(img, test, 0.015, 0.99);
                case BlankPageSensitivity.Medium:
                    return BlankPageLow(img, test, 0.015, 0.97);
                case BlankPageSensitivity.Default:
                    return BlankPageLow(img, test, 0.015, 0.95);
                case BlankPageSensitivity.Higher:
                    return BlankPageLow(img, test, 0.015, 0.94);
                case BlankPageSensitivity.Very:
                    return BlankPageLow(img, test, 0.015, 0.93);
                case BlankPageSensitivity.Highest:
                    return BlankPageLow(img, test, 0.015, 0.92);
            }
            return BlankPageLow(img, test, 0.015, 0.95);
        }
        /// <summary>
        /// Same inset area and the same pair as the Default sensitivity.
        /// </summary>
        public static bool IsBlankPage(ImImage img) {
            if (img == null) {
                throw new System.ArgumentNullException("img parameter must not be null");
            }

            Rectangle test;
            int xincr = (int)(img.Width * 0.05);
            int yincr = (int)(img.Height * 0.05);
            test = new Rectangle(xincr, yincr, img.Width - (xincr << 1), img.Height - (yincr << 1));

            return BlankPageLow(img, test, 0.015, 0.95);
        }
        /// <summary>
        /// Forwards to the four-argument overload with the defaults 70, 7 and 2.5.
        /// </summary>
        public static bool IsTextFlipped(ImImage img) {
            if (img == null) {
                throw new System.ArgumentNullException("img parameter must not be null");
            }

            return IsTextFlipped(img, 70, (float)7, (float)2.5);
        }
        /// <summary>
        /// Forwards the caller's count together with the same 7 and 2.5 defaults.
        /// </summary>
        public static bool IsTextFlipped(ImImage img, int minAscenderCount) {
            if (img == null) {
                throw new System.ArgumentNullException("img parameter must not be null");
            }

            return IsTextFlipped(img, minAscenderCount, (float)7, (float)2.5);
        }
        /// <summary>
        /// Uses a coverage of 0.75: the page counts as inverted when more than three quarters of it
        /// is dark.
        /// </summary>
        public static bool IsTextColorInverted(ImImage img) {
            if (img == null) {
                throw new System.ArgumentNullException("img parameter must not be null");
            }

            return IsTextColorInverted(img, .75);
        }
        /// <summary>
        /// Decides whether dark pixels cover more than the given fraction of the page. 1-bit images
        /// use the black-pixel share. Other depths use one minus the mean gray level scaled to
        /// 0..1, read from a 256-bin histogram.
        /// </summary>
        public static bool IsTextColorInverted(ImImage img, double coverage) {
            int x;
            double h;
            bool ret = false;

            if (img == null) {
                throw new System.ArgumentNullException("img parameter must not be null");
            }

            if (1 == img.BitDepth) {
                // Example: a 1000 x 1000 page with 800000 black pixels gives 0.8, which is above
                // the default 0.75, so the page counts as inverted.
                if ((float) ((float)GetMonochromeBlackPixelCount(img) / (float)(img.Width * img.Height)) > coverage) {
                    ret = true;
                }
            }
            else {
                int[] hist = GetGrayscaleHistogram(img);

                // h accumulates count times level over all 256 levels, which is the sum of every
                // pixel's gray value.
                h = 0;
                x = 0;
                do {
                    h = hist[x] * x + h;
                    x = x + 1;
                } while (x < 256);
                // Using a double width keeps Height * Width * 255 out of int arithmetic, which
                // would overflow for a 10000 x 10000 page (25.5 billion).
                double totalW = img.Width;
                // h divided by that product is the mean level on a 0..1 scale. Example: every
                // pixel at level 51 gives 0.2, so darkness is 0.8 and exceeds 0.75.
                if (1 - (h / (img.Height * totalW * 255)) > coverage) {
                    ret = true;
                }
            }
            return ret;
        }
        #region Private static and external implementation     
        /// <summary>
        /// Finds dark borders on a 1-bit image. For each side it takes the outer quarter of the
        /// image as a strip and moves inward from the outermost line in two-line windows. It
        /// accepts the lightest window that starts a sustained run of light windows as found. A
        /// second walk goes from the outer edge toward found, and the new edge is the last position
        /// reached before three consecutive windows came out more than 5% darker than a running
        /// reference. Sides that produce no result keep their edge.
        /// </summary>
        private static Rectangle GetBordersMonochrome(ImImage img) {
            Rectangle rect = new Rectangle(0, 0, img.Width, img.Height);
            // Direct callers passing anything but a 1-bit image get the full image rectangle back.
            if (1 != img.BitDepth) {
                return rect;
            }
            // Strips are a quarter of each dimension, truncated. A 2000 x 3000 page gives
            // 500-column and 750-row strips, and no side can move in further than its strip.
            int wq = img.Width >> 2;
            int hq = img.Height >> 2;
            // Sides run in the order left, top, right, bottom on the same rect, so the top strip
            // spans only the columns kept by the left pass, and so on.
            for (int direction = 0; direction < 4; direction++) {
                int areaLeft, areaTop, areaWidth, areaHeight;
                int perloop, edge, edgeBorder, temp;
                float border;
                // Per side: perloop selects column counts (1) or row counts (0), and edge is the
                // strip-relative index of the outermost line. edgeBorder is the inner limit and
                // temp the step (+1 inward from left and top, -1 from right and bottom). border is
                // the length of one line, used to turn counts into ratios.
                switch (direction) {
                    case 0:
                        areaLeft = rect.Left;
                        areaTop = rect.Top;
                        areaWidth = wq;
                        areaHeight = rect.Height;
                        perloop = 1;

                        edge = rect.Left;
                        edgeBorder = wq;
                        temp = 1;
                        border = rect.Height;
                        break;
                    case 1:
                        areaLeft = rect.Left;
                        areaTop = rect.Top;
                        areaWidth = rect.Width;
                        areaHeight = hq;
                        perloop = 0;

                        edge = rect.Top;
                        edgeBorder = hq;
                        temp = 1;
                        border = rect.Width;
                        break;
                    case 2:
                        // Right and bottom strips are indexed from their own start, so the
                        // outermost line is wq - 1 (or hq - 1) and the scan counts down toward 0.
                        areaLeft = img.Width - wq;
                        areaTop = rect.Top;
                        areaWidth = wq;
                        areaHeight = rect.Height - 1;
                        perloop = 1;

                        edge = wq - 1;
                        edgeBorder = 0;
                        temp = -1;
                        border = rect.Height;
                        break;
                    default:
                        areaLeft = rect.Left;
                        areaTop = img.Height - hq;
                        areaWidth = rect.Width;
                        areaHeight = hq;
                        perloop = 0;

                        edge = hq - 1;
                        edgeBorder = 0;
                        temp = -1;
                        border = rect.Width;
                        break;
                }
                // The counts cover only the strip, so lines[perloop, i] is line i of the strip,
                // not of the image.
                int[,] lines = GetMonochromeBlackPixelCounts(img, new Rectangle(areaLeft, areaTop, areaWidth, areaHeight));
                // found is the accepted window index and limitCount the current lightest
                // candidate. ratioup is the ratio a window must beat, starting at 1 so that any
                // window not wholly black qualifies. blackCount is the length of the current run
                // of qualifying windows.
                int found = -1;
                int limitCount = -1;
                float ratioup = 1;
                float ratioMin = 1;
                int blackCount = 0;
                int blookup = edge;

                // Look for a run of lines that are clearly lighter than the border
                while (true) {
                    // The stop tests keep the two-line reads inside the strip. Counting up, the
                    // last pair read is (edgeBorder - 4, edgeBorder - 3); counting down, it is
                    // (edgeBorder + 4, edgeBorder + 3).
                    if (edge < edgeBorder) {
                        if (blookup >= edgeBorder - 3) {
                            break;
                        }
                    }
                    else if (blookup - 3 <= edgeBorder) {
                        break;
                    }
                    int sum = 0;
                    int pos = blookup;
                    for (int k = 0; k < 2; k++) {
                        sum = lines[perloop, pos] + sum;
                        pos = temp + pos;
                    }
                    // Black share of the two-line window. Example: two columns of a 1000-row page
                    // holding 150 and 50 black pixels give 200 / 2000 = 0.1.
                    float ratio = (float)((float)sum / (border * 2.0d));
                    // A new minimum restarts the run at 1 and becomes the candidate. Windows that
                    // beat ratioup without being a new minimum extend the run, and any other
                    // window resets it to 0.
                    if (ratio < ratioup) {
                        if (0 == blackCount) {
                            ratioMin = ratio;
                            limitCount = blookup;
                        }
                        else if (ratio < ratioMin) {
                            ratioMin = ratio;
                            limitCount = blookup;
                            blackCount = 0;
                        }
                        blackCount = blackCount + 1;
                        // Seven qualifying windows in a row accept the candidate and lower the bar
                        // to its ratio, so later runs must be strictly lighter. Example: ratios
                        // 0.9, 0.5, then six of 0.6 accept index 1 at the eighth window; after
                        // that only windows below 0.5 qualify.
                        if (blackCount > 6) {
                            ratioup = ratioMin;
                            found = limitCount;
                            // An all-white window cannot be beaten, so the search ends there.
                            if (0.0d == ratioMin) {
                                break;
                            }
                        }
                    }
                    else {
                        blackCount = 0;
                    }
                    blookup = temp + blookup;
                }

                // A result is applied only when the accepted window is not the outermost line
                // itself.
                if (-1 != found && found != edge) {
                    int newEdge = -1;
                    // When the accepted window holds no black at all, it becomes the new edge
                    // directly.
                    if (0 == ratioup) {
                        newEdge = found;
                    }
                    else {
                        // Otherwise the code walks from the outer edge toward found, starting with
                        // the outermost single line's black share as the reference. Windows no
                        // more than 5% darker are accepted: they move newEdge to their position
                        // and become the new reference. Three darker windows in a row end the
                        // walk.
                        float ratiolimit = (float)((float)lines[perloop, edge] / (double)border);
                        blackCount = 0;
                        blookup = edge;
                        int remaining = found - edge;
                        while (true) {
                            if (edge < found) {
                                // Counting up, the last window starts at found - 2; counting down,
                                // at found + 1. So newEdge stays strictly outside found.
                                if (blookup >= found - 1) {
                                    break;
                                }
                            }
                            else if (blookup <= found) {
                                break;
                            }
                            // Windows hold at most 2 lines. Counting up, remaining equals found -
                            // blookup; counting down, the cap is found - edgeBorder.
                            int available = (edge < found) ? remaining : found - edgeBorder;
                            int lineCount = (2 < available) ? 2 : available;
                            int sum = 0;
                            int pos = blookup;
                            for (int k = 0; k < lineCount; k++) {
                                sum = lines[perloop, pos] + sum;
                                pos = temp + pos;
                            }
                            // Example: with a reference of 0.40, a window at 0.43 exceeds 0.42 and
                            // counts as darker, while 0.41 would be accepted and become the new
                            // reference.
                            float ratio = (float)((float)sum / ((double)lineCount * border));
                            if (ratio > ratiolimit * 1.05) {
                                if (blackCount >= 2) {
                                    break;
                                }
                                blackCount = blackCount + 1;
                            }
                            else {
                                blackCount = 0;
                                newEdge = blookup;
                                ratiolimit = ratio;
                            }
                            blookup = temp + blookup;
                            remaining = remaining - temp;
                        }
                    }
                    // If the walk accepted nothing, this side keeps its edge. Left and top take
                    // newEdge as an absolute coordinate; this holds because their strips start at
                    // the rect's origin, which is still 0 on that axis when they run.
                    if (-1 != newEdge) {
                        switch (direction) {
                            case 0:
                                rect = new Rectangle(newEdge, rect.Top, rect.Width - newEdge, rect.Height);
                                break;
                            case 1:
                                rect = new Rectangle(rect.Left, newEdge, rect.Width, rect.Height - newEdge);
                                break;
                            case 2:
                                // Right and bottom shrink by edge - newEdge. Example: wq = 500,
                                // edge = 499 and newEdge = 430 trim 69 columns from the width.
                                rect = new Rectangle(rect.Left, rect.Top, rect.Width + (newEdge - edge), rect.Height);
                                break;
                            default:
                                rect = new Rectangle(rect.Left, rect.Top, rect.Width, rect.Height + (newEdge - edge));
                                break;
                        }
                    }
                }
            }
            return rect;
        }
        /// <summary>
        /// Same two-pass scheme as the monochrome scanner, measured as brightness instead of black
        /// share. The first pass looks for the brightest sustained run, and the walk stops where
        /// brightness drops by more than 5% three times in a row.
        /// </summary>
        private static Rectangle GetBordersGrayscale(ImImage img) {
            Rectangle rect = new Rectangle(0, 0, img.Width, img.Height);

            // 1-bit and 16-bit images return the full image without scanning.
            if (1 != img.BitDepth && 16 != img.BitDepth) {
                int n = img.Width >> 2;
                int m = img.Height >> 2;
                for (int direction = 0; direction < 4; direction++) {
                    int areaLeft, areaTop, areaWidth, areaHeight;
                    int perloop, edge, edgeBorder, temp;
                    float border;
                    switch (direction) {
                        case 0:
                            areaLeft = rect.Left;
                            areaTop = rect.Top;
                            areaWidth = n;
                            areaHeight = rect.Height;
                            perloop = 1;

                            edge = rect.Left;
                            edgeBorder = n;
                            temp = 1;
                            border = rect.Height;
                            break;
                        case 1:
                            areaLeft = rect.Left;
                            areaTop = rect.Top;
                            areaWidth = rect.Width;
                            areaHeight = m;
                            perloop = 0;

                            edge = rect.Top;
                            edgeBorder = m;
                            temp = 1;
                            border = rect.Width;
                            break;
                        case 2:
                            areaLeft = img.Width - n;
                            areaTop = rect.Top;
                            areaWidth = n;
                            areaHeight = rect.Height;
                            perloop = 1;

                            edge = n - 1;
                            edgeBorder = 0;
                            temp = -1;
                            border = rect.Height;
                            break;
                        default:
                            areaLeft = rect.Left;
                            areaTop = img.Height - m;
                            areaWidth = rect.Width;
                            areaHeight = m;
                            perloop = 0;

                            edge = m - 1;
                            edgeBorder = 0;
                            temp = -1;
                            border = rect.Width;
                            break;
                    }
                    int[,,] grayscale = GetGrayscaleHistograms(img, new Rectangle(areaLeft, areaTop, areaWidth, areaHeight));
                    int found = -1;
                    int limitCount = -1;
                    // Mirror of the monochrome state: ratioup starts at 0, so any window with some
                    // brightness qualifies, and ratioMax tracks the brightest candidate.
                    float ratioup = 0;
                    float ratioMax = 0;
                    int count = 0;
                    int blookup = edge;

                    // Look for a run of lines that are clearly lighter than the border
                    while (true) {
                        if (edge < edgeBorder) {
                            if (blookup >= edgeBorder - 3) {
                                break;
                            }
                        }
                        else if (blookup - 3 <= edgeBorder) {
                            break;
                        }
                        int sum = 0;
                        int pos = blookup;
                        for (int j = 0; j < 2; j++) {
                            for (int k = 0; k < 16; k++) {
                                sum = grayscale[perloop, pos, k] * k + sum;
                            }
                            pos = temp + pos;
                        }
                        // Mean brightness of the two-line window on a 0..1 scale. Example: two
                        // 100-pixel lines entirely in bin 15 give 3000 / (100 * 2 * 15) = 1.0;
                        // lines entirely in bin 0 give 0.
                        float ratio = (float)((float)sum / (border * 2.0d * 15.0d));
                        if (ratio > ratioup) {
                            if (0 == count) {
                                ratioMax = ratio;
                                limitCount = blookup;
                            }
                            else if (ratio > ratioMax) {
                                ratioMax = ratio;
                                limitCount = blookup;
                                count = 0;
                            }
                            count = count + 1;
                            if (count > 6) {
                                ratioup = ratioMax;
                                found = limitCount;
                                // A window at full brightness cannot be beaten, so the search
                                // ends.
                                if (1.0d == ratioMax) {
                                    break;
                                }
                            }
                        }
                        else {
                            count = 0;
                        }
                        blookup = temp + blookup;
                    }

                    if (-1 != found && found != edge) {
                        int newEdge = -1;
                        // Brightness of 0.999 or more, after truncating ratioup * 1000 to an int,
                        // skips the walk and uses found directly. Example: 0.9995 gives 999 and
                        // skips; 0.9985 gives 998 and walks.
                        if (1.0d != ratioup && (int)(ratioup * 1000.0d) < 999) {
                            int sum = 0;
                            for (int k = 0; k < 16; k++) {
                                sum = grayscale[perloop, edge, k] * k + sum;
                            }
                            // The reference starts as the outermost single line's brightness.
                            float ratiolimit = (float)((float)sum / (double)(float)(border * 15.0d));
                            count = 0;
                            blookup = edge;
                            int remaining = found - edge;
                            while (true) {
                                if (edge < found) {
                                    if (blookup >= found - 1) {
                                        break;
                                    }
                                }
                                else if (blookup <= found) {
                                    break;
                                }
                                // Counting down, the window length is capped by blookup itself
                                // rather than by the distance to found.
                                int available = (edge < found) ? remaining : blookup;
                                int lineCount = (2 < available) ? 2 : available;
                                int lineSum = 0;
                                int pos = blookup;
                                for (int j = 0; j < lineCount; j++) {
                                    for (int k = 0; k < 16; k++) {
                                        lineSum = grayscale[perloop, pos, k] * k + lineSum;
                                    }
                                    pos = temp + pos;
                                }
                                float ratio = (float)((float)lineSum / ((double)lineCount * border * 15.0d));
                                // A window more than 5% dimmer than the reference counts toward
                                // the three-in-a-row stop; any other window is accepted. Example:
                                // with a reference of 0.80, a window at 0.75 is below 0.76 and
                                // counts as dimmer.
                                if (ratio < ratiolimit * 0.95) {
                                    if (count >= 2) {
                                        break;
                                    }
                                    count = count + 1;
                                }
                                else {
                                    count = 0;
                                    newEdge = blookup;
                                    ratiolimit = ratio;
                                }
                                blookup = temp + blookup;
                                remaining = remaining - temp;
                            }
                        }
                        else {
                            newEdge = found;
                        }
                        if (-1 != newEdge) {
                            switch (direction) {
                                case 0:
                                    rect = new Rectangle(newEdge, rect.Top, rect.Width - newEdge, rect.Height);
                                    break;
                                case 1:
                                    rect = new Rectangle(rect.Left, newEdge, rect.Width, rect.Height - newEdge);
                                    break;
                                case 2:
                                    rect = new Rectangle(rect.Left, rect.Top, rect.Width + (newEdge - edge), rect.Height);
                                    break;
                                default:
                                    rect = new Rectangle(rect.Left, rect.Top, rect.Width, rect.Height + (newEdge - edge));
                                    break;
                            }
                        }
                    }
                }
                return rect;
            }
            return rect;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        private static bool BlankPageLow(ImImage img, Rectangle test, double tolerance, double decay) {
            int x, limit, y;
            double h1;
            int hTotal;
            int hIndex;
            int ySize;
            double y1, hTotalFloat, yCalc;
            int yIndex;
            int[,,] hist;
            double x1;
            int xSize;
            int[,] pixels;

            Rectangle area = new Rectangle(0, 0, img.Width, img.Height);
            // A test area reaching outside the image reports not blank.
            if (!area.Contains(test)) {
                return false;
            }

            if (1 == img.BitDepth) {
                pixels = GetMonochromeBlackPixelCounts(img, test);
                y = 0;
                do {
                    // Pass 0 walks rows (height many, each normalized by the width); pass 1 walks
                    // columns.
                    if (0 == y) {
                        ySize = test.Height;
                    }
                    else {
                        ySize = test.Width;
                    }

                    int xSize1;
                    if (0 == y) {
                        xSize1 = test.Width;
                    }
                    else {
                        xSize1 = test.Height;
                    }
                    hTotalFloat = xSize1;
                    h1 = 0.0d;
                    y1 = pixels[y, 0] / hTotalFloat;
                    yIndex = 0;
                    if (0 < ySize) {
                        do {
                            yCalc = pixels[y, yIndex] / hTotalFloat;
                            h1 = Math.Abs(y1 - yCalc) + h1;
                            // A constant change d per line makes the sum settle at d / (1 - decay)
                            // at the check. With 0.015 and 0.95 that is 20d, so sustained change
                            // above 0.00075 per line fails. With 0.02 and 0.99 it is 100d, which
                            // fails above 0.0002. A single jump larger than the tolerance fails at
                            // once.
                            if (h1 > tolerance) {
                                return false;
                            }
                            h1 = h1 * decay;
                            y1 = yCalc;
                            yIndex = yIndex + 1;
                        } while (yIndex < ySize);
                    }
                    y = y + 1;
                } while (y < 2);
            }
            else {
                // Pass 0 reads row histograms and pass 1 column histograms.
                hist = GetGrayscaleHistograms(img, test);
                x = 0;
                do {
                    if (0 == x) {
                        xSize = test.Height;
                    }
                    else {
                        xSize = test.Width;
                    }
                    int xSize1;
                    if (0 == x) {
                        xSize1 = test.Width;
                    }
                    else {
                        xSize1 = test.Height;
                    }
                    hTotal = xSize1;
                    hTotalFloat = (double)hTotal;
                    h1 = 0.0d;
                    hTotal = 0;
                    hIndex = 0;
                    do {
                        hTotal = hist[x, 0, hIndex] * hIndex + hTotal;
                        hIndex = hIndex + 1;
                    } while (hIndex < 16);
                    double hTotalFloat1 = hTotalFloat * 15.0d;
                    y1 = (double)(hTotal / hTotalFloat1);
                    limit = 0;
                    if (0 < xSize) {
                        do {
                            hTotal = 0;
                            y = 0;
                            do {
                                hTotal = hist[x, limit, y] * y + hTotal;
                                y = y + 1;
                            } while (y < 16);
                            x1 = hTotal / hTotalFloat1;
                            yCalc= Math.Abs(y1 - x1);
                            h1 = yCalc + h1;
                            if (h1 > tolerance) {
                                return false;
                            }
                            h1 = h1 * decay;
                            y1 = x1;
                            limit = limit + 1;
                        } while (limit < xSize);
                    }
                    x = x + 1;
                } while (x < 2);
            }
            return true;
        }    
        #endregion      
    }
}
