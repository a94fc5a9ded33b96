using System;
using System.Drawing;

namespace DRARITEC.ImageMan.Commands
{
    // Cuts the given area out of the image into a new image
    public class CropCommand : IProcessImage
    {
        private ProcessEventHandler _procEventHandler;
        private Rectangle _area;

        public CropCommand(Rectangle area) {
            _area = area;
        }
        public virtual bool NewImage {
            get { return true; }
        }
        public virtual ProcessEventHandler ProcessHandler {
            get { return _procEventHandler; }
            set { _procEventHandler = value; }
        }

        public virtual ImImage Process(ImImage image) {
            Rectangle area = Rectangle.Intersect(_area, new Rectangle(0, 0, image.Width, image.Height));
            int[] argb = image.GetArgb();
            int[] cut = new int[area.Width * area.Height];
            for (int y = 0; y < area.Height; y++) {
                Array.Copy(argb, (y + area.Top) * image.Width + area.Left, cut, y * area.Width, area.Width);
            }
            return new ImImage(image.Rebuild(cut, area.Width, area.Height), true);
        }
    }
}
