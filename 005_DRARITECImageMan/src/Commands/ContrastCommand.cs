using System;

namespace DRARITEC.ImageMan.Commands
{
    // Spreads (positive Percentage) or narrows (negative) the tones around the middle gray, in place
    public class ContrastCommand : IProcessImage
    {
        private ProcessEventHandler _procEventHandler;

        public int Percentage { get; set; }
        public virtual bool NewImage {
            get { return false; }
        }
        public virtual ProcessEventHandler ProcessHandler {
            get { return _procEventHandler; }
            set { _procEventHandler = value; }
        }

        public virtual ImImage Process(ImImage image) {
            double factor = (100.0 + Percentage) / 100.0;
            int[] argb = image.GetArgb();
            for (int i = 0; i < argb.Length; i++) {
                int c = argb[i];
                argb[i] = (int)(c & 0xFF000000) | (Adjust(c >> 16, factor) << 16) | (Adjust(c >> 8, factor) << 8) | Adjust(c, factor);
            }
            image.Replace(image.Rebuild(argb, image.Width, image.Height));
            return image;
        }

        private static int Adjust(int channel, double factor) {
            return Math.Max(0, Math.Min(255, (int)Math.Round(((channel & 0xFF) - 128) * factor + 128)));
        }
    }
}
