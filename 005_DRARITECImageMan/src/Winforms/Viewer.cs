using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using DRARITEC.ImageMan.Codecs;

namespace DRARITEC.ImageMan.Winforms
{
    // Shows the current page of its image collection; loads all pages of a file and saves pages through an encoder
    public class Viewer : Control
    {
        private readonly ImImageCollection _images = new ImImageCollection();

        public ImImageCollection Images {
            get { return _images; }
        }

        public void Load(string path) {
            _images.Clear();
            using (MemoryStream stream = new MemoryStream(File.ReadAllBytes(path)))
            using (Bitmap file = new Bitmap(stream)) {
                int frames = file.GetFrameCount(FrameDimension.Page);
                for (int i = 0; i < frames; i++) {
                    file.SelectActiveFrame(FrameDimension.Page, i);
                    Bitmap page = file.Clone(new Rectangle(0, 0, file.Width, file.Height), file.PixelFormat);
                    if (file.HorizontalResolution > 0 && file.VerticalResolution > 0) {
                        page.SetResolution(file.HorizontalResolution, file.VerticalResolution);
                    }
                    _images.Add(new ImImage(page, true));
                }
            }
            _images.CurrentImageIndex = 0;
            Invalidate();
        }

        // The encoder follows the file's extension (.tif, .jpg, .pdf); other extensions: the current page as PNG, BMP or GIF
        public void Save(string path) {
            switch (Path.GetExtension(path).ToLowerInvariant()) {
                case ".tif":
                case ".tiff":
                    Save(path, new TifEncoder());
                    return;
                case ".jpg":
                case ".jpeg":
                    Save(path, new JpgEncoder());
                    return;
                case ".pdf":
                    Save(path, new PdfEncoder());
                    return;
            }
            ImageFormat format = ".bmp" == Path.GetExtension(path).ToLowerInvariant() ? ImageFormat.Bmp
                : ".gif" == Path.GetExtension(path).ToLowerInvariant() ? ImageFormat.Gif : ImageFormat.Png;
            _images.CurrentImage.Bitmap.Save(path, format);
        }

        public void Save(string path, ImEncoder encoder) {
            Save(path, 0, _images.Count, encoder);
        }

        public void Save(string path, int start, int count, ImEncoder encoder) {
            List<ImImage> pages = new List<ImImage>();
            for (int i = start; i < start + count; i++) {
                pages.Add(_images[i]);
            }
            encoder.Encode(pages, path);
        }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            if (_images.Count == 0) {
                return;
            }
            ImImage image = _images.CurrentImage;
            float scale = System.Math.Min((float)ClientSize.Width / image.Width, (float)ClientSize.Height / image.Height);
            e.Graphics.DrawImage(image.Bitmap, 0, 0, image.Width * scale, image.Height * scale);
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                _images.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
