using System;
using System.Collections.Generic;

namespace DRARITEC.ImageMan.Commands
{
    // Finds the slant of the text lines (the angle at which the lines of dark pixels line up best) and turns it back
    public class DeskewCommand : IProcessImage
    {
        private ProcessEventHandler _procEventHandler;

        public virtual bool NewImage {
            get { return true; }
        }
        public virtual ProcessEventHandler ProcessHandler {
            get { return _procEventHandler; }
            set { _procEventHandler = value; }
        }

        public virtual ImImage Process(ImImage image) {
            int[] argb = image.GetArgb();
            List<int> dark = new List<int>();
            for (int i = 0; i < argb.Length; i++) {
                if (ImImage.Luminance(argb[i]) < 128) dark.Add(i);
            }
            int step = Math.Max(1, dark.Count / 20000);
            double bestAngle = 0, bestScore = 0;
            for (double angle = -10; angle <= 10.001; angle += 0.25) {
                double tan = Math.Tan(angle * Math.PI / 180.0);
                Dictionary<int, int> rows = new Dictionary<int, int>();
                for (int i = 0; i < dark.Count; i += step) {
                    int x = dark[i] % image.Width, y = dark[i] / image.Width;
                    int row = (int)Math.Round(y - x * tan);
                    int n;
                    rows.TryGetValue(row, out n);
                    rows[row] = n + 1;
                }
                double score = 0;
                foreach (int n in rows.Values) score += (double)n * n;
                if (score > bestScore) {
                    bestScore = score;
                    bestAngle = angle;
                }
            }
            if (0 == bestAngle) {
                return image.Clone();
            }
            return new RotateCommand((float)-bestAngle).Process(image);
        }
    }
}
