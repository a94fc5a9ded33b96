using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DRARITEC.ImageMan.Commands
{
    // Turns the image clockwise by the given degrees into a new image, the uncovered corners white
    public class RotateCommand : IProcessImage
    {
        private ProcessEventHandler _procEventHandler;
        private float _angle;

        public RotateCommand(float angle) {
            _angle = angle;
        }
        public virtual bool NewImage {
            get { return true; }
        }
        public virtual ProcessEventHandler ProcessHandler {
            get { return _procEventHandler; }
            set { _procEventHandler = value; }
        }

        public virtual ImImage Process(ImImage image) {
            double rad = _angle * Math.PI / 180.0;
            double cos = Math.Round(Math.Abs(Math.Cos(rad)), 6), sin = Math.Round(Math.Abs(Math.Sin(rad)), 6);
            int w = (int)Math.Ceiling(image.Width * cos + image.Height * sin);
            int h = (int)Math.Ceiling(image.Width * sin + image.Height * cos);
            using (Bitmap source = ImImage.Build(image.GetArgb(), image.Width, image.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb, null, 96, 96))
            using (Bitmap target = new Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            using (Graphics g = Graphics.FromImage(target)) {
                g.Clear(Color.White);
                g.InterpolationMode = image.BitDepth == 1 ? InterpolationMode.NearestNeighbor : InterpolationMode.HighQualityBicubic;
                g.TranslateTransform(w / 2f, h / 2f);
                g.RotateTransform(_angle);
                g.TranslateTransform(-image.Width / 2f, -image.Height / 2f);
                g.DrawImage(source, new Rectangle(0, 0, image.Width, image.Height));
                g.Flush();
                return new ImImage(image.Rebuild(ImImage.GetArgb(target), w, h), true);
            }
        }
    }
}
