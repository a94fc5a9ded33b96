using System.Drawing;

namespace Fenbeto.Econtent.Ecm.Library.IO.Business
{
    /// <summary>
    /// Thumbnail methods return the thumbnail height for the given width.
    /// </summary>
    public interface IImageBiz
    {
        /// <summary>
        ///Creates Thumbnail from given file
        /// </summary>
        /// <param name="sourceFile">The path of the source file</param>
        /// <param name="thumbnailFile">The path of the new thumbnail file</param>
        /// <param name="thumbWidth">The new thumbnail width</param>
        /// <returns>Size with thumbnail Height</returns>
        int FileToThumbnail(string sourceFile, string thumbnailFile, int thumbWidth, bool writeBytes, string extension = null);

        /// <summary>
        ///Creates Thumbnail from given file
        /// </summary>
        /// <param name="sourceFile">The path of the source file</param>
        /// <param name="destinationFile">The path of the new thumbnail file</param>
        /// <param name="thumbWidth">The new thumbnail width</param>
        /// <returns>Size with thumbnail Height</returns>
        int ImageToThumbnail(string sourceFile, string destinationFile, int thumbWidth, bool checkFrame, bool writeBytes);

        /// <summary>
        /// pageNumber selects a frame of a multi-page TIFF. One overload loads from a path and the
        /// other uses an already loaded Image.
        /// </summary>
        Image GetTiffImage(string sourceFile, int pageNumber);
        Image GetTiffImage(Image image, int pageNumber);
    }
}
