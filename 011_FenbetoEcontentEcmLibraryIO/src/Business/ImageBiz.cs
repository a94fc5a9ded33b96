/*
 * Makes JPEG thumbnails from image files and extracts single pages from multi-frame images.
 * FileToThumbnail chooses the path by file extension. ImageToThumbnail loads the source through
 * IFileStorageBiz, scales it to a given width while keeping the aspect ratio, and saves it under
 * the destination name with a .jpg extension. GetTiffImage returns one frame as a stand-alone
 * bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Fenbeto.Econtent.Ecm.Library.IO.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.IO.Enums;

// ReSharper disable once CheckNamespace
namespace Fenbeto.Econtent.Ecm.Library.IO.Business
{
    public class ImageBiz : IImageBiz
    {
        private readonly IFileStorageBiz _fileStorageBiz;

        public ImageBiz(IFileStorageBiz fileStorageBiz) { _fileStorageBiz = fileStorageBiz; }

        /// <summary>
        /// Returns a frame count only for TIFF and GIF; other listed raster formats get a thumbnail
        /// and return 0. Office formats and any unrecognised extension produce nothing and return
        /// 0. The extension argument overrides the one taken from sourceFile and must keep its
        /// leading dot.
        /// </summary>
        public int FileToThumbnail(string sourceFile, string thumbnailFile, int thumbWidth, bool writeBytes,
            string extension = null)
        {
            extension = extension ?? Path.GetExtension(sourceFile)?.ToLowerInvariant();
            int numOfPages = 0;
            switch (_fileStorageBiz.GetFileExtensionEnum(extension))
            {
                case FileExtension.Bmp:
                case FileExtension.Dib:
                case FileExtension.Jpe:
                case FileExtension.Jpeg:
                case FileExtension.Jfif:
                case FileExtension.Jpg:
                case FileExtension.Png:
                    numOfPages = ImageToThumbnail(sourceFile, thumbnailFile, thumbWidth, false, writeBytes);
                    break;

                case FileExtension.Tif:
                case FileExtension.Tiff:
                case FileExtension.Gif:
                    numOfPages = ImageToThumbnail(sourceFile, thumbnailFile, thumbWidth, true, writeBytes);
                    break;

                case FileExtension.Doc:
                case FileExtension.Docx:
                case FileExtension.Xls:
                case FileExtension.Xlsx:
                default:
                    break;
            }

            return numOfPages;
        }

        public int ImageToThumbnail(string sourceFile, string destinationFile, int thumbWidth, bool checkFrame,
            bool writeBytes)
        {
            // Any failure is rethrown as a plain Exception whose message is the original's full
            // ToString text, type and stack trace included, with no inner exception.
            try
            {
                using (Stream stream = _fileStorageBiz.GetStream(sourceFile))
                {
                    Image image = Image.FromStream(stream);

                    int numOfPages = 0;
                    int actualWidth = image.Width;
                    int actualHeight = image.Height;
                    // Height keeps the aspect ratio and is truncated: a 1600x1200 image at
                    // thumbWidth 200 gives 1200/1600*200 = 150.
                    int thumbHeight = (int) (((double) actualHeight / actualWidth) * thumbWidth);

                    if (checkFrame)
                    {
                        // Counts frames along the first frame dimension, which means pages for
                        // TIFF and animation frames for GIF.
                        numOfPages =
                            image.GetFrameCount(new FrameDimension(image.FrameDimensionsList[0]));
                    }

                    using (Image thumbnailImage =
                        image.GetThumbnailImage(thumbWidth, thumbHeight, null, IntPtr.Zero))
                    {
                        if (writeBytes)
                        {
                            // In this branch ImageConverter chooses the byte encoding; the other
                            // branch encodes explicitly as JPEG.
                            ImageConverter converter = new ImageConverter();
                            byte[] fileContent = (byte[]) converter.ConvertTo(thumbnailImage, typeof(byte[]));
                            _fileStorageBiz.SaveFromByteArray(fileContent,
                                Path.ChangeExtension(destinationFile, "jpg"));
                            fileContent = null;
                        }
                        else
                        {
                            using (Stream memory = new MemoryStream())
                            {
                                thumbnailImage.Save(memory, ImageFormat.Jpeg);
                                _fileStorageBiz.SaveFromStream(memory, Path.ChangeExtension(destinationFile, "jpg"));
                            }
                        }
                    }

                    image.Dispose();
                    image?.Dispose();
                    image = null;

                    return numOfPages;
                }
            }
            catch (Exception ex) { throw new Exception(ex.ToString()); }
        }

        /// <summary>
        /// Loads the whole file as a bitmap, extracts the page and disposes the source; the
        /// returned image does not depend on it.
        /// </summary>
        public Image GetTiffImage(string sourceFile, int pageNumber)
        {
            Image image = _fileStorageBiz.GetBitmap(sourceFile);
            Image imageToReturn = GetTiffImage(image, pageNumber);
            image.Dispose();
            return imageToReturn;
        }

        /// <summary>
        /// pageNumber is a zero-based frame index. The frame is saved as an in-memory PNG, reloaded
        /// and copied into a new Bitmap, so the result outlives the stream and the temporary image.
        /// SelectActiveFrame leaves the caller's image set to that frame.
        /// </summary>
        public Image GetTiffImage(Image image, int pageNumber)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                FrameDimension frameDimension = new FrameDimension(image.FrameDimensionsList[0]);
                image.SelectActiveFrame(frameDimension, pageNumber);
                image.Save(ms, ImageFormat.Png);
                ms.Position = 0;
                using (Image pageImage = Image.FromStream(ms))
                {
                    return new Bitmap(pageImage);
                }
            }
        }
    }
}
