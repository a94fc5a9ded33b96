using System.Drawing;

namespace DRARITEC.ImageMan.Commands
{
    // Paints an area of the image with one colour, in place
    public class BlotCommand : IProcessImage
    {
        private ProcessEventHandler _procEventHandler;

        public Color BlotColor { get; set; } = Color.White;
        public Rectangle SourceArea { get; set; }
        public virtual bool NewImage {
            get { return false; }
        }
        public virtual ProcessEventHandler ProcessHandler {
            get { return _procEventHandler; }
            set { _procEventHandler = value; }
        }

        public virtual ImImage Process(ImImage image) {
            Rectangle area = Rectangle.Intersect(SourceArea, new Rectangle(0, 0, image.Width, image.Height));
            int[] argb = image.GetArgb();
            int color = BlotColor.ToArgb();
            for (int y = area.Top; y < area.Bottom; y++) {
                for (int x = area.Left; x < area.Right; x++) {
                    argb[y * image.Width + x] = color;
                }
            }
            image.Replace(image.Rebuild(argb, image.Width, image.Height));
            return image;
        }
    }
}
