using System;

namespace DRARITEC.ImageMan.Commands
{
    public enum FilterKernels
    {
        Custom
    }

    // Convolves the image with a kernel into a new image: each channel = sum(kernel * pixels) / scale + offset
    // (scale 0: the sum of the kernel's weights)
    public class FilterCommand : IProcessImage
    {
        private ProcessEventHandler _procEventHandler;
        private int[,] _kernel = new int[3, 3];

        public FilterKernels FilterKernel { get; set; }
        public int KernelWidth { get; set; } = 3;
        public int KernelHeight { get; set; } = 3;
        public int KernelScale { get; set; }
        public int KernelOffset { get; set; }
        public virtual bool NewImage {
            get { return true; }
        }
        public virtual ProcessEventHandler ProcessHandler {
            get { return _procEventHandler; }
            set { _procEventHandler = value; }
        }

        public void SetKernelFilter(int x, int y, int value) {
            if (_kernel.GetLength(0) != KernelWidth || _kernel.GetLength(1) != KernelHeight) {
                _kernel = new int[KernelWidth, KernelHeight];
            }
            _kernel[x, y] = value;
        }

        public virtual ImImage Process(ImImage image) {
            int kw = _kernel.GetLength(0), kh = _kernel.GetLength(1);
            int scale = KernelScale;
            if (0 == scale) {
                foreach (int k in _kernel) scale += k;
                if (0 == scale) scale = 1;
            }
            int w = image.Width, h = image.Height;
            int[] argb = image.GetArgb();
            int[] result = new int[argb.Length];
            for (int y = 0; y < h; y++) {
                for (int x = 0; x < w; x++) {
                    int r = 0, g = 0, b = 0;
                    for (int j = 0; j < kh; j++) {
                        for (int i = 0; i < kw; i++) {
                            int sx = Math.Min(w - 1, Math.Max(0, x + i - kw / 2));
                            int sy = Math.Min(h - 1, Math.Max(0, y + j - kh / 2));
                            int c = argb[sy * w + sx], k = _kernel[i, j];
                            r += ((c >> 16) & 0xFF) * k;
                            g += ((c >> 8) & 0xFF) * k;
                            b += (c & 0xFF) * k;
                        }
                    }
                    result[y * w + x] = (int)(argb[y * w + x] & 0xFF000000) | (Clamp(r / scale + KernelOffset) << 16) | (Clamp(g / scale + KernelOffset) << 8) | Clamp(b / scale + KernelOffset);
                }
            }
            return new ImImage(image.Rebuild(result, w, h), true);
        }

        private static int Clamp(int v) {
            return Math.Max(0, Math.Min(255, v));
        }
    }
}
