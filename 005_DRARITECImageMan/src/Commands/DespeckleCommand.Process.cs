using System.Collections.Generic;

namespace DRARITEC.ImageMan.Commands
{
    public partial class DespeckleCommand
    {
        // Removes (paints white) every group of touching dark pixels no wider and no taller than MaximumSpeckSize
        public virtual ImImage Process(ImImage image) {
            int w = image.Width, h = image.Height;
            int[] argb = image.GetArgb();
            bool[] seen = new bool[argb.Length];
            Stack<int> stack = new Stack<int>();
            List<int> group = new List<int>();
            for (int start = 0; start < argb.Length; start++) {
                if (seen[start] || ImImage.Luminance(argb[start]) >= 128) continue;
                int left = w, right = -1, top = h, bottom = -1;
                group.Clear();
                seen[start] = true;
                stack.Push(start);
                while (stack.Count > 0) {
                    int p = stack.Pop();
                    group.Add(p);
                    int px = p % w, py = p / w;
                    if (px < left) left = px;
                    if (px > right) right = px;
                    if (py < top) top = py;
                    if (py > bottom) bottom = py;
                    for (int dy = -1; dy <= 1; dy++) {
                        for (int dx = -1; dx <= 1; dx++) {
                            int nx = px + dx, ny = py + dy;
                            if (nx < 0 || ny < 0 || nx >= w || ny >= h) continue;
                            int n = ny * w + nx;
                            if (!seen[n] && ImImage.Luminance(argb[n]) < 128) {
                                seen[n] = true;
                                stack.Push(n);
                            }
                        }
                    }
                }
                if (right - left < _maxSpeckSize && bottom - top < _maxSpeckSize) {
                    foreach (int p in group) argb[p] = unchecked((int)0xFFFFFFFF);
                }
            }
            return new ImImage(image.Rebuild(argb, w, h), true);
        }
    }
}
