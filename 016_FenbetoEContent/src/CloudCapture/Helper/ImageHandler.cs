/*
 * Serves, rotates, crops, thumbnails and re-encodes scanned page images with System.Drawing.
 * `GetResponseWithImage` is the viewer entry point. JPEG and PNG files go through `ProcessImage`;
 * other formats, such as TIFF, are decoded in memory, and a rotation is written back into the
 * source file. Multi-page TIFFs are rebuilt through `SaveMultipage`, which first reduces every
 * page to 1-bit with `ConvertToBitonal` and then writes CCITT Group 4 frames. `Crop` rescales
 * screen coordinates to real pixels, and for TIFFs it calls `GetTiffCompression` to re-save the
 * crop with the source file's compression.
 */
using Fenbeto.Econtent.Ecm.Library.Capture;
using Fenbeto.EContent.Systray.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Fenbeto.EContent.CloudCapture.Helper
{
    /// <summary>
    /// Helper para exibição de imagens
    /// </summary>
    public static class ImageHandler
    {
        /// <summary>
        /// `pageValue` is 1-based and `rotateValue` is in degrees. Returns a PNG stream positioned
        /// at 0 for non-JPEG/PNG files. A missing file returns null, and so does any failure while
        /// decoding or saving.
        /// </summary>
        public static Stream GetResponseWithImage(string fullPath, string pageValue, string rotateValue)
        {
            if (!File.Exists(fullPath)) return null;

            var page = 0;
            var rotate = 0;
            var extension = string.Empty;

            int.TryParse(pageValue, out page);
            // Converts the page to a 0-based index: "3" becomes 2, while "0", a negative value or
            // unparsable text becomes 0.
            page = page > 0 ? (page - 1) : 0;
            int.TryParse(rotateValue, out rotate);
            extension = Path.GetExtension(fullPath);

            var stream = new MemoryStream();
            // Extensions are matched by substring, ignoring case. JPEG and PNG are returned in
            // their own format by `ProcessImage` rather than converted to PNG.
            if (extension.IndexOf(".jpg", StringComparison.CurrentCultureIgnoreCase) >= 0 ||
                    extension.IndexOf(".jpeg", StringComparison.CurrentCultureIgnoreCase) >= 0 ||
                    extension.IndexOf(".png", StringComparison.CurrentCultureIgnoreCase) >= 0)
            {
                return ProcessImage(extension, rotate, fullPath);
            }

            try
            {
                List<Image> images = new List<Image>();
                // Decoding from an in-memory copy keeps the file on disk unlocked, so the same
                // image can be saved back to `fullPath` further down.
                using (var image = Image.FromStream(new MemoryStream(File.ReadAllBytes(fullPath))))
                {
                    if (extension.IndexOf(".tif", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        image.SelectActiveFrame(FrameDimension.Page, page);

                    // With no rotation, the selected frame is only re-encoded as PNG and the file
                    // is left untouched.
                    if (rotate == 0)
                    {
                        image.Save(stream, ImageFormat.Png);
                        stream.Position = 0;
                    }
                    else
                    {
                        var objGuid = new FrameDimension(image.FrameDimensionsList[0]);
                        var nPages = image.GetFrameCount(objGuid);
                        // A multi-page TIFF is rebuilt page by page. Every frame is cloned, and
                        // only the requested page is rotated and streamed back.
                        if (extension.IndexOf(".tif", StringComparison.CurrentCultureIgnoreCase) >= 0 && nPages > 1)
                        {
                            for (int i = 0; i < nPages; i++)
                            {
                                image.SelectActiveFrame(objGuid, i);
                                Bitmap clone = new Bitmap(image);

                                if (page == i)
                                {
                                    // Accepts 90/-270, 180/-180 or 270/-90. Any other value, for
                                    // example 45, leaves the page unrotated, but it is still
                                    // streamed and the file is still rewritten.
                                    if (rotate.Equals(90) || rotate.Equals(-270))
                                    {
                                        clone.RotateFlip(RotateFlipType.Rotate90FlipNone);
                                    }
                                    else if (rotate.Equals(180) || rotate.Equals(-180))
                                    {
                                        clone.RotateFlip(RotateFlipType.Rotate180FlipNone);
                                    }
                                    else if (rotate.Equals(270) || rotate.Equals(-90))
                                    {
                                        clone.RotateFlip(RotateFlipType.Rotate270FlipNone);
                                    }

                                    clone.Save(stream, ImageFormat.Png);
                                    stream.Position = 0;
                                }
                                // Unrotated pages are kept too, so the rewritten TIFF keeps every
                                // page in its original order.
                                images.Add(clone);

                            }
                        }
                        else
                        {
                            // Single-frame files are rotated in place and overwritten at
                            // `fullPath` before the PNG copy is produced.
                            if (rotate.Equals(90) || rotate.Equals(-270))
                            {
                                image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                            }
                            else if (rotate.Equals(180) || rotate.Equals(-180))
                            {
                                image.RotateFlip(RotateFlipType.Rotate180FlipNone);
                            }
                            else if (rotate.Equals(270) || rotate.Equals(-90))
                            {
                                image.RotateFlip(RotateFlipType.Rotate270FlipNone);
                            }
                            //Save file and Return Image
                            image.Save(fullPath);
                            image.Save(stream, ImageFormat.Png);
                            stream.Position = 0;
                        }

                    }

                    image.Dispose();
                }
                // The rebuilt TIFF replaces the source file only after the decoded image has been
                // released. Its pages come out 1-bit and CCITT4-compressed whatever their original
                // depth.
                if (images.Count > 0)
                    SaveMultipage(images.ToArray(), fullPath, "image/tiff");

            }
            catch (Exception)
            {
                stream = null;
                File.Exists(fullPath);
            }
            return stream;
        }

        /// <summary>
        /// Turns the dotted extension into a MIME subtype: ".jpg" and ".jpeg" both become "jpeg",
        /// and ".png" becomes "png". With rotation 0 the file's own bytes are returned; otherwise
        /// the file is rotated, overwritten, and then reopened. The caller owns and must dispose
        /// the returned `FileStream`.
        /// </summary>
        private static Stream ProcessImage(string extension, int rotate, string fullPath)
        {
            extension = string.Equals("jpg", extension.Substring(1), StringComparison.InvariantCultureIgnoreCase) ? "jpeg" : extension.Substring(1);

            if (rotate == 0) return File.OpenRead(fullPath); //Quando não tem rotação apenas retorna a imagem

            using (Bitmap originalImage = new Bitmap(new MemoryStream(File.ReadAllBytes(fullPath))))
            {
                var encoder = System.Drawing.Imaging.Encoder.Quality;
                EncoderParameters parameters = new EncoderParameters(1);
                // Can be null when no installed encoder has exactly this MIME string.
                ImageCodecInfo ici = GetEncoderInfo("image/" + extension);

                if (rotate.Equals(90) || rotate.Equals(-270))
                {
                    originalImage.RotateFlip(RotateFlipType.Rotate90FlipNone);
                }
                else if (rotate.Equals(180) || rotate.Equals(-180))
                {
                    originalImage.RotateFlip(RotateFlipType.Rotate180FlipNone);
                }
                else if (rotate.Equals(270) || rotate.Equals(-90))
                {
                    originalImage.RotateFlip(RotateFlipType.Rotate270FlipNone);
                }

                // JPEG is re-encoded at quality 75 and other formats at 100.
                EncoderParameter evalue = new EncoderParameter(encoder, string.Equals(extension, "jpeg", StringComparison.InvariantCultureIgnoreCase) ? 75L : 100L);
                parameters.Param[0] = evalue;
                originalImage.Save(fullPath, ici, parameters);
                evalue.Dispose();

                originalImage.Dispose();
            }

            return File.OpenRead(fullPath);
        }

        /// <summary>
        /// Reads `Img` and writes the cropped region to `fileName`. Whether the source is treated
        /// as a TIFF depends on `fileName`'s extension, and `pageValue` is 1-based as in
        /// `GetResponseWithImage`.
        /// </summary>
        public static void Crop(string fileName, string Img, int Width, int Height, int X, int Y, int currentWidth, string pageValue)
        {
            try
            {
                bool isTif = false;
                using (System.Drawing.Image OriginalImage = System.Drawing.Image.FromFile(Img))
                {
                    if (fileName.IndexOf(".tif", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {
                        isTif = true;
                        int page = 0;
                        int.TryParse(pageValue, out page);
                        page = page > 0 ? (page - 1) : 0;
                        OriginalImage.SelectActiveFrame(FrameDimension.Page, page);
                    }

                    //Pega a proporção entre o width passado pelo js e o width real da imagem e redimensiona os dados do crop com base nisso
                    float widthPercentage = (float)OriginalImage.Width / (float)currentWidth;

                    // One width-based factor scales all four values, which assumes the viewer kept
                    // the aspect ratio. Example: real width 2480 shown at 620 gives a factor of 4,
                    // so X=10, Height=300 become 40 and 1200.
                    X = (int)(X * widthPercentage);
                    Y = (int)(Y * widthPercentage);
                    Width = (int)(Width * widthPercentage);
                    Height = (int)(Height * widthPercentage);

                    // A rectangle that extends past the image makes `Clone` throw, and that
                    // exception reaches the caller.
                    System.Drawing.Bitmap bmpCrop = ((Bitmap)OriginalImage).Clone(new Rectangle(X, Y, Width, Height),
                            OriginalImage.PixelFormat);


                    bmpCrop.Save(fileName, OriginalImage.RawFormat); //Salvar por ultimo para não dar erro dizendo que está em uso.					

                    if (isTif)
                    {
                        // Runs after the crop has been written, because `GetTiffCompression` hands
                        // the saved file to `CaptureActions` to re-save it with the source's
                        // compression.
                        GetTiffCompression(OriginalImage, fileName);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Linear, case-sensitive search over the installed GDI+ encoders. Returns the first exact
        /// MIME match, or null.
        /// </summary>
        private static ImageCodecInfo GetEncoderInfo(String mimeType)
        {
            int j;
            ImageCodecInfo[] encoders;
            encoders = ImageCodecInfo.GetImageEncoders();
            for (j = 0; j < encoders.Length; ++j)
            {
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }
            return null;
        }

        /// <summary>
        /// Writes `bmp` to `location` using the encoder for `type`. A null array returns false, and
        /// an empty array returns true without writing anything. Any failure is rethrown as a new
        /// `Exception` whose message gets a suffix; the original exception is not attached.
        /// </summary>
        public static bool SaveMultipage(Image[] bmp, string location, string type)
        {
            if (bmp != null)
            {
                try
                {
                    ImageCodecInfo ici = ImageHandler.GetEncoderInfo(type);
                    // Replaces each page with a 1-bit copy, stopping at the first null entry,
                    // because CCITT4 compression accepts only bitonal images.
                    for (int i = 0; i < bmp.Length; i++)
                    {
                        if (bmp[i] == null)
                            break;

                        bmp[i] = ImageHandler.ConvertToBitonal((Bitmap)bmp[i]);
                    }
                    if (bmp.Length == 1)
                    {
                        EncoderParameters ep = new EncoderParameters(1);
                        EncoderParameter e1 = new EncoderParameter(Encoder.Compression, (long)EncoderValue.CompressionCCITT4);

                        ep.Param[0] = e1;

                        bmp[0].Save(location, ici, ep);
                    }
                    else if (bmp.Length > 1)
                    {
                        // Multi-frame TIFF protocol: save the first page with `MultiFrame`, add
                        // later pages with `FrameDimensionPage`, then finish with `Flush` to close
                        // the file. Skipping the final flush leaves the file incomplete.
                        EncoderParameters ep = new EncoderParameters(2);

                        Encoder eA = Encoder.SaveFlag;
                        Encoder eB = Encoder.Compression;

                        EncoderParameter e1 = new EncoderParameter(eA, (long)EncoderValue.MultiFrame);
                        EncoderParameter e2 = new EncoderParameter(eB, (long)EncoderValue.CompressionCCITT4);

                        ep.Param[0] = e2;
                        ep.Param[1] = e1;

                        // Any existing file is deleted first so the multi-frame save starts a new
                        // file.
                        File.Delete(location);
                        bmp[0].Save(location, ici, ep);

                        for (int i = 1; i < bmp.Length; i++)
                        {
                            if (bmp[i] == null)
                                break;

                            e1 = new EncoderParameter(eA, (long)EncoderValue.FrameDimensionPage);
                            e2 = new EncoderParameter(eB, (long)EncoderValue.CompressionCCITT4);
                            ep.Param[0] = e2;
                            ep.Param[1] = e1;

                            // Pages are appended in array order, and appending stops at the first
                            // null entry.
                            bmp[0].SaveAdd(bmp[i], ep);

                        }

                        e1 = new EncoderParameter(eA, (long)EncoderValue.Flush);
                        ep.Param[0] = e1;
                        bmp[0].SaveAdd(ep);
                    }

                    return true;
                }
                catch (Exception exc)
                {
                    throw new Exception(exc.Message + "  Error in saving as multipage ");
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Thresholds a bitmap into a new `Format1bppIndexed` bitmap. If the original is not 32bpp
        /// ARGB, it is first redrawn onto a 32bpp copy at the same resolution, so the byte loop can
        /// always step 4 bytes per pixel.
        /// </summary>
        private static Bitmap ConvertToBitonal(Bitmap original)
        {
            Bitmap source = null;

            // If original bitmap is not already in 32 BPP, ARGB format, then convert
            if (original.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb)
            {
                source = new Bitmap(original.Width, original.Height,
               System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                source.SetResolution(original.HorizontalResolution, original.VerticalResolution);
                using (Graphics g = Graphics.FromImage(source))
                {
                    g.DrawImageUnscaled(original, 0, 0);
                }
            }
            else
            {
                source = original;
            }

            // Lock source bitmap in memory
            BitmapData sourceData = source.LockBits(new Rectangle(0, 0,
            source.Width, source.Height), ImageLockMode.ReadOnly,
            System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            // This is the whole locked buffer size, stride times height, not a per-row stride.
            int sourceStride = sourceData.Stride * source.Height;
            byte[] sourceBuffer = new byte[sourceStride];

            Marshal.Copy(sourceData.Scan0, sourceBuffer, 0, sourceStride);

            source.UnlockBits(sourceData);

            // Create destination bitmap
            Bitmap destination = new Bitmap(source.Width, source.Height,
            System.Drawing.Imaging.PixelFormat.Format1bppIndexed);

            // Lock destination bitmap in memory
            BitmapData destinationData = destination.LockBits(new Rectangle(0, 0,
            destination.Width, destination.Height),
            ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format1bppIndexed);

            // Create destination buffer
            int destinationStride = destinationData.Stride * destinationData.Height;
            byte[] destinationBuffer = new byte[destinationStride];
            int sourceIndex = 0;
            int destinationIndex = 0;
            int i = 0;
            // `pixel` is the bit mask for the current pixel within the output byte. It starts at
            // the high bit (128) and moves right once per pixel.
            int pixel = 128;
            // Iterate lines
            int sourceStrideHeight = source.Height;
            int sourceStrideWidth = source.Width;
            // The bytes at offsets 1, 2 and 3 of each 4-byte pixel are summed, giving 0–765.
            // Example: 200+200+150 = 550 exceeds 500 and sets the bit, while 150+150+150 = 450
            // leaves it clear.
            int minLimitColor = 500;
            for (int y = 0; y < sourceStrideHeight; y++)
            {
                // Each row starts at its own stride offset in both buffers, so the padding at the
                // end of a row is never read as pixel data.
                sourceIndex = y * sourceData.Stride;
                destinationIndex = y * destinationData.Stride;
                i = 0;
                pixel = 128;

                // Iterate pixels
                for (int x = 0; x < sourceStrideWidth; x++)
                {
                    // Compute pixel brightness (i.e. total of Red, Green, and Blue values)
                    if ((sourceBuffer[sourceIndex + 1] + sourceBuffer[sourceIndex + 2] + sourceBuffer[sourceIndex + 3]) > minLimitColor)
                    {
                        i += (byte)pixel;
                    }

                    // After the eighth pixel the mask reaches 1. The packed byte is then stored
                    // and the mask resets to 128.
                    if (pixel == 1)
                    {
                        destinationBuffer[destinationIndex] = (byte)i;
                        destinationIndex++;
                        i = 0;
                        pixel = 128;
                    }
                    else
                    {
                        pixel >>= 1;
                    }
                    sourceIndex += 4;
                }

                // Flushes a partly filled last byte. Example: a row 10 pixels wide stores one full
                // byte, and its last 2 pixels occupy the top two bits of a second byte.
                if (pixel != 128)
                {
                    destinationBuffer[destinationIndex] = (byte)i;
                }
            }

            // Copy binary buffer to destination bitmap
            Marshal.Copy(destinationBuffer, 0, destinationData.Scan0, destinationStride);

            // Unlock destination bitmap
            destination.UnlockBits(destinationData);

            return destination;
        }


        /// <summary>
        /// Returns a JPEG thumbnail `thumbnailWith` pixels wide, with height in proportion: a
        /// 2000×3000 image at width 200 gives 200×300. Errors are swallowed, so an unreadable file
        /// yields an empty stream rather than null.
        /// </summary>
        public static Stream GetThumbnailImage(string fullPath, int thumbnailWith)
        {
            var stream = new MemoryStream();
            try
            {

                using (Image originalImage = Image.FromFile(fullPath))
                {
                    int originalImageWidth = originalImage.Width;
                    int thumbnailHeight = (int)(((double)originalImage.Height / (double)originalImageWidth) * (double)thumbnailWith);

                    using (Image thumb = originalImage.GetThumbnailImage(thumbnailWith, thumbnailHeight, null, IntPtr.Zero))
                    {
                        thumb.Save(stream, ImageFormat.Jpeg);
                        stream.Position = 0;

                        thumb.Dispose();
                    }

                    originalImage.Dispose();
                }

            }
            catch
            {
            }

            return stream;
        }

        /// <summary>
        /// Same scaling as `GetThumbnailImage`, applied to the embedded `NotSupportedFormat`
        /// resource image. Errors also produce an empty stream.
        /// </summary>
        public static Stream GetDefaultThumbnailImage(int thumbnailWith)
        {
            var stream = new MemoryStream();
            try
            {

                using (Image defaultImage = Resources.NotSupportedFormat)
                {
                    int defaultImageWidth = defaultImage.Width;
                    int thumbnailHeight = (int)(((double)defaultImage.Height / (double)defaultImageWidth) * (double)thumbnailWith);

                    using (Image thumb = defaultImage.GetThumbnailImage(thumbnailWith, thumbnailHeight, null, IntPtr.Zero))
                    {
                        thumb.Save(stream, ImageFormat.Jpeg);
                        stream.Position = 0;

                        thumb.Dispose();
                    }

                    defaultImage.Dispose();
                }

            }
            catch
            {
            }

            return stream;
        }

        //Pegar os valores usado na compressão do TIF
        private static void GetTiffCompression(Image originalImage, string cropFile)
        {
            // Reads the TIFF Compression tag (0x0103) of the source image. It maps the value to a
            // single key/name pair and passes that to `CaptureActions.GetTiffCompressionAndSave`
            // for `cropFile`.
            long compression;
            Dictionary<int, string> dictionary = new Dictionary<int, string>();
            try
            {
                int[] propertyIDList = originalImage.PropertyIdList;
                var propertyItems = originalImage.PropertyItems;
                //0x0103 is the TIFF image compression ID
                int index = Array.IndexOf(propertyIDList, 0x0103);
                // Reading the tag as a signed 16-bit value wraps codes above 32767 to negative
                // numbers. Negating them gives the values matched below. Example: 32946 reads as
                // -32590 and becomes 32590; 32773 reads as -32763 and becomes 32763.
                compression = BitConverter.ToInt16(propertyItems[index].Value, 0);
                if (compression < 0)
                    compression = ~compression + 1;
                //Compression Value
                switch (compression)
                {
                    case 1:
                        dictionary.Add(9, "TifNone");//No compression for TIFF
                        break;
                    case 2:
                        dictionary.Add(8, "TifModCcittRle");//"Modified Huffman compression"
                        break;
                    case 3:
                        dictionary.Add(4, "TifGroup3");//1D compression for bitonal images other than JBIG
                        break;
                    case 4:
                        dictionary.Add(5, "TifGroup4");//2D compression for bitonal images other than JBIG
                        break;
                    case 5:
                        dictionary.Add(7, "TifLzw");//LZW compression for images with arbitrary pixel depth
                        break;
                    case 7:
                        dictionary.Add(6, "TifJpeg");//JPEG DCT compression for images with arbitrary pixel depth
                        break;
                    case 8:
                        dictionary.Add(1, "AdobeDeflate");
                        break;
                    case 32590:
                    case 32946:
                        dictionary.Add(2, "Deflate");//ZIP-style compression
                        break;
                    case 32763:
                    case 32773:
                        dictionary.Add(10, "TifPackbits");
                        break;
                    // For unlisted codes the dictionary stays empty, and the cropped file is left
                    // as it was saved.
                    default:
                        break;
                }
                if (dictionary.Count > 0)
                    CaptureActions.GetTiffCompressionAndSave(dictionary, cropFile);
            }
            catch (Exception exc)
            {
                // A missing tag makes the index -1 and the property lookup fails. That failure,
                // like any other here, is rethrown wrapped in a new exception with the cause as
                // inner exception.
                throw new Exception("Não foi possivel alterar a compressão", exc);
            }
        }
    }
}
