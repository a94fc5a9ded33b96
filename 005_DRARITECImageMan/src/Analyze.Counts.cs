using System;
using System.Drawing;

namespace DRARITEC.ImageMan
{
    public partial class Analyze
    {
        // Dark pixels per line ([0, y]) and per column ([1, x]) of the area
        public static int[,] GetMonochromeBlackPixelCounts(ImImage img, Rectangle area) {
            int[] luma = GetLuminance(img, area);
            int[,] counts = new int[2, Math.Max(area.Width, area.Height)];
            for (int y = 0; y < area.Height; y++) {
                for (int x = 0; x < area.Width; x++) {
                    if (luma[y * area.Width + x] < 128) {
                        counts[0, y]++;
                        counts[1, x]++;
                    }
                }
            }
            return counts;
        }

        // A 16 level grayscale histogram per line ([0, y, level]) and per column ([1, x, level]) of the area
        public static int[,,] GetGrayscaleHistograms(ImImage img, Rectangle area) {
            int[] luma = GetLuminance(img, area);
            int[,,] hist = new int[2, Math.Max(area.Width, area.Height), 16];
            for (int y = 0; y < area.Height; y++) {
                for (int x = 0; x < area.Width; x++) {
                    int level = luma[y * area.Width + x] >> 4;
                    hist[0, y, level]++;
                    hist[1, x, level]++;
                }
            }
            return hist;
        }

        public static int[] GetGrayscaleHistogram(ImImage img, Rectangle area) {
            int[] hist = new int[256];
            foreach (int l in GetLuminance(img, area)) {
                hist[l]++;
            }
            return hist;
        }

        // Red ([0, v]), green ([1, v]) and blue ([2, v]) histograms of the area
        public static int[,] GetColorHistogram(ImImage img, Rectangle area) {
            int[] argb = img.GetArgb();
            int[,] hist = new int[3, 256];
            for (int y = area.Top; y < area.Bottom; y++) {
                for (int x = area.Left; x < area.Right; x++) {
                    int c = argb[y * img.Width + x];
                    hist[0, (c >> 16) & 0xFF]++;
                    hist[1, (c >> 8) & 0xFF]++;
                    hist[2, c & 0xFF]++;
                }
            }
            return hist;
        }

        // Upside-down text has more strokes below its lines (descenders) than above them (ascenders)
        public static bool IsTextFlipped(ImImage img, int minAscenderCount, float minLineHeight, float ratio) {
            if (img == null) {
                throw new System.ArgumentNullException("img parameter must not be null");
            }
            Rectangle area = new Rectangle(0, 0, img.Width, img.Height);
            int[] luma = GetLuminance(img, area);
            int[,] counts = GetMonochromeBlackPixelCounts(img, area);
            int ascenders = 0, descenders = 0;
            int y = 0;
            while (y < img.Height) {
                if (0 == counts[0, y]) {
                    y++;
                    continue;
                }
                int top = y, peak = 0;
                while (y < img.Height && counts[0, y] > 0) {
                    peak = Math.Max(peak, counts[0, y]);
                    y++;
                }
                int bottom = y - 1;
                if (bottom - top + 1 < minLineHeight) {
                    continue;
                }
                // The body of the line (x-height band) holds the rows with most ink
                int bandTop = top, bandBottom = bottom;
                while (counts[0, bandTop] < peak * 0.35) bandTop++;
                while (counts[0, bandBottom] < peak * 0.35) bandBottom--;
                int margin = Math.Max(1, (bandBottom - bandTop) / 6);
                ascenders += CountStrokes(luma, img.Width, top, bandTop - margin);
                descenders += CountStrokes(luma, img.Width, bandBottom + margin + 1, bottom + 1);
            }
            if (ascenders + descenders < minAscenderCount) {
                return false;
            }
            return descenders > ascenders * ratio;
        }

        // Runs of columns holding dark pixels between the lines from and to (excluded)
        private static int CountStrokes(int[] luma, int width, int from, int to) {
            int strokes = 0;
            bool inStroke = false;
            for (int x = 0; x < width; x++) {
                bool dark = false;
                for (int y = from; y < to && !dark; y++) {
                    dark = luma[y * width + x] < 128;
                }
                if (dark && !inStroke) {
                    strokes++;
                }
                inStroke = dark;
            }
            return strokes;
        }

        private static int[] GetLuminance(ImImage img, Rectangle area) {
            int[] argb = img.GetArgb();
            int[] luma = new int[area.Width * area.Height];
            for (int y = 0; y < area.Height; y++) {
                for (int x = 0; x < area.Width; x++) {
                    luma[y * area.Width + x] = ImImage.Luminance(argb[(y + area.Top) * img.Width + x + area.Left]);
                }
            }
            return luma;
        }
    }
}
