/*
 * Static file utilities: GDI+ thumbnails and TIFF page extraction, extension-to-label mapping, zip
 * creation and extraction with SharpZipLib, recursive directory copy and SHA-256 hashing.
 * Thumbnails flow from FileToThumbnail, which decides by extension whether frames are counted,
 * into ImageToThumbnail, which writes a .jpg. Zip creation comes two ways: ZipFile updates aimed
 * at a path, and ZipOutputStream writing into a caller's stream. Each way takes either plain
 * paths, named by file name, or a map from entry name to source path. No state is shared between
 * members, so calls can come in any order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;

using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace Fenbeto.Econtent.Ecm.Library.Helper
{
    public static class FilesHelper
    {
        /// <summary>
        /// Loads the file, extracts the page through the Image overload, then disposes the file
        /// image; the result survives because that overload rebuilds it from its own memory stream.
        /// </summary>
        [Obsolete("Utilizar método de Fenbeto.Econtent.Library.IO.ImageBiz")]
        public static Image GetTiffImage(string sourceFile, int pageNumber)
        {
            Image imageOut = null;

            using (Image imageTif = Image.FromFile(sourceFile))
            {
                imageOut = GetTiffImage(imageTif, pageNumber);
            }

            return imageOut;
        }

        /// <summary>
        /// Moves the image's active frame along its first frame dimension (pages for a TIFF) to the
        /// zero-based pageNumber, so the passed image is left on that frame. The frame is
        /// re-encoded as PNG in memory and reloaded as a separate single-frame image.
        /// </summary>
        [Obsolete("Utilizar método de Fenbeto.Econtent.Library.IO.ImageBiz")]
        public static Image GetTiffImage(Image image, int pageNumber)
        {
            MemoryStream ms = null;
            ms = new MemoryStream();

            FrameDimension frameDimensions = new FrameDimension(image.FrameDimensionsList[0]);

            image.SelectActiveFrame(frameDimensions, pageNumber);
            image.Save(ms, ImageFormat.Png);
            // Rewinds so FromStream reads from the start; the stream is left open because GDI+
            // reads from it for the lifetime of the returned image.
            ms.Position = 0;

            return Image.FromStream(ms);
        }

        /// <summary>
        /// Scales the source to thumbWidth, keeping its aspect ratio, and writes it under
        /// destinationFile with the extension changed to .jpg. Returns the frame count when
        /// checkFrame is set, else 0. The file is read whole into memory first, so it is not held
        /// open while GDI+ works.
        /// </summary>
        [Obsolete("Utilize o metodo de Fenbeto.Econtent.Library.IO.ImageBiz")]
        public static int ImageToThumbnail (string sourceFile, string destinationFile, int thumbWidth, bool checkFrame, bool writeBytes)
        {
            int frameCount = 0;
            MemoryStream memoryStream = null;
            try
            {
                using (memoryStream = new MemoryStream(File.ReadAllBytes(sourceFile)))
                {
                    using (Image image = Image.FromStream(memoryStream))
                    {
                        int width = image.Width;
                        // Height follows the source ratio and is truncated: a 1000x500 image with
                        // thumbWidth 200 gives 500/1000*200 = 100.
                        int thumbHeight = (int)(((double)image.Height / (double)width) * thumbWidth);

                        if (checkFrame)
                        {
                            // Counts frames on the first frame dimension, such as the pages of a
                            // multi-page TIFF or the frames of an animated GIF.
                            frameCount = image.GetFrameCount(new FrameDimension(image.FrameDimensionsList[0]));
                        }

                        using (Image image2 = image.GetThumbnailImage(thumbWidth, thumbHeight, null, IntPtr.Zero))
                        {
                            // With writeBytes the thumbnail is serialized by ImageConverter and
                            // those bytes are written unchanged to the .jpg path; otherwise it is
                            // encoded explicitly as JPEG.
                            if (writeBytes)
                            {
                                ImageConverter converter = new ImageConverter();
                                byte[] imbytes = (byte[])converter.ConvertTo(image2, typeof(byte[]));

                                File.WriteAllBytes(Path.ChangeExtension(destinationFile, "jpg"), imbytes);
                            }
                            else
                            {
                                image2.Save(Path.ChangeExtension(destinationFile, "jpg"), ImageFormat.Jpeg);
                            }

                            image2.Dispose();
                        }

                        image.Dispose();
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any failure becomes a plain Exception whose message is the original's full text,
                // stack trace included, so callers cannot catch the original type.
                throw new System.Exception(ex.ToString());
            }
            finally
            {
                if (memoryStream != null)
                {
                    memoryStream.Dispose();
                }
            }

            memoryStream = null;
            return frameCount;
        }

        /// <summary>
        /// Takes the extension from sourceFile and defers to the overload that receives it
        /// explicitly.
        /// </summary>
        [Obsolete("Utilize o metodo de Fenbeto.Econtent.Library.IO.ImageBiz")]
        public static int FileToThumbnail(string sourceFile, string thumbnailFile, int thumbWidth, bool writeBytes)
        {
            string lowerInvariant = Path.GetExtension(sourceFile).ToLowerInvariant();
            return FileToThumbnail(sourceFile, thumbnailFile, thumbWidth, lowerInvariant, writeBytes);
        }

        /// <summary>
        /// The extension must carry its leading dot; case is ignored, so ".TIF" matches but "tif"
        /// does not. Single-frame raster types skip frame counting, while GIF and TIFF count
        /// frames. Office and unlisted extensions write nothing and return 0.
        /// </summary>
        [Obsolete("Utilize o metodo de Fenbeto.Econtent.Library.IO.ImageBiz")]
        public static int FileToThumbnail(string sourceFile, string thumbnailFile, int thumbWidth, string extension, bool writeBytes)
        {
            int frameCount = 0;

            switch (extension.ToLowerInvariant())
            {
                case ".jpg":
                case ".jpeg":
                case ".jpe":
                case ".jfif":
                case ".png":
                case ".bmp":
                case ".dib":
                    frameCount = ImageToThumbnail(sourceFile, thumbnailFile, thumbWidth, false, writeBytes);
                    break;
                case ".gif":
                case ".tif":
                case ".tiff":
                    frameCount = ImageToThumbnail(sourceFile, thumbnailFile, thumbWidth, true, writeBytes);
                    break;
                case ".xls":
                case ".xlsx":
                case ".doc":
                case ".docx":
                    break;
            }

            return frameCount;
        }

        /// <summary>
        /// Maps the extension, in any case, to a label. JPEG variants keep distinct labels, and
        /// unlisted extensions give string.Empty.
        /// </summary>
        public static string GetFileType(string path)
        {
            string lowerInvariant = Path.GetExtension(path).ToLowerInvariant();
            string value;
            switch (lowerInvariant)
            {
                case ".xlsx":
                case ".xls":
                    value = "Excel";
                    break;
                case ".pdf":
                    value = "Pdf";
                    break;
                case ".docx":
                case ".doc":
                    value = "Word";
                    break;
                case ".gif":
                    value = "Gif";
                    break;
                case ".tif":
                case ".tiff":
                    value = "Tif";
                    break;
                case ".jpg":
                    value = "Jpg";
                    break;
                case ".jpeg":
                    value = "Jpeg";
                    break;
                case ".jpe":
                    value = "Jpe";
                    break;
                case ".jfif":
                    value = "Jfif";
                    break;
                case ".bmp":
                    value = "Bmp";
                    break;
                case ".dib":
                    value = "Dib";
                    break;
                case ".png":
                    value = "Png";
                    break;
                default:
                    value = string.Empty;
                    break;
            }
            return value;
        }

        /// <summary>
        /// Creates the target folder if needed and adds every existing source in one update batch.
        /// Entries are named by file name only, so folder structure is dropped; missing sources are
        /// skipped silently.
        /// </summary>
        public static void CreateZipFile(string[] sourceFiles, string zipFile)
        {
            string directoryName = Path.GetDirectoryName(zipFile);
            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }
            using (ZipFile zip = ZipFile.Create(zipFile))
            {
                // Adds are queued between BeginUpdate and CommitUpdate and are written to the
                // archive only at commit.
                zip.BeginUpdate();
                foreach (string path in sourceFiles)
                {
                    if (File.Exists(path))
                    {
                        zip.Add(path, Path.GetFileName(path));
                    }
                }
                zip.CommitUpdate();
                zip.Close();
            }
        }

        /// <summary>
        /// Works like the array overload, but each key is the entry name inside the archive and
        /// each value is the source path, so callers choose names or folders within the zip.
        /// </summary>
        public static void CreateZipFile(Dictionary<string, string> sourceFiles, string zipFile)
        {
            string directoryName = Path.GetDirectoryName(zipFile);
            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }
            using (ZipFile zip = ZipFile.Create(zipFile))
            {
                zip.BeginUpdate();
                foreach (KeyValuePair<string, string> sourceFile in sourceFiles)
                {
                    if (File.Exists(sourceFile.Value))
                    {
                        zip.Add(sourceFile.Value, sourceFile.Key);
                    }
                }
                zip.CommitUpdate();
                zip.Close();
            }
        }

        /// <summary>
        /// Writes the zip into the caller's stream: each existing source gets an entry named by its
        /// file name, and its bytes are copied through one shared 8 KB buffer.
        /// </summary>
        public static void CreateZipFile(string[] sourceFiles, Stream stream)
        {
            byte[] buffer = new byte[8192];
            using (ZipOutputStream zipOutputStream = new ZipOutputStream(stream))
            {
                foreach (string path in sourceFiles)
                {
                    if (File.Exists(path))
                    {
                        ZipEntry zipEntry = new ZipEntry(Path.GetFileName(path));
                        zipOutputStream.PutNextEntry(zipEntry);
                        using (FileStream source = File.OpenRead(path))
                        {
                            StreamUtils.Copy(source, zipOutputStream, buffer);
                        }
                    }
                }
                // Finish writes the zip's closing directory; without it the output is not a
                // complete archive.
                zipOutputStream.Finish();
            }
        }

        /// <summary>
        /// Stream counterpart of the dictionary overload: keys are entry names, values are source
        /// paths.
        /// </summary>
        public static void CreateZipFile(Dictionary<string, string> sourceFiles, Stream stream)
        {
            byte[] buffer = new byte[8192];
            using (ZipOutputStream zipOutputStream = new ZipOutputStream(stream))
            {
                foreach (KeyValuePair<string, string> sourceFile in sourceFiles)
                {
                    if (File.Exists(sourceFile.Value))
                    {
                        ZipEntry zipEntry = new ZipEntry(sourceFile.Key);
                        zipOutputStream.PutNextEntry(zipEntry);
                        using (FileStream source = File.OpenRead(sourceFile.Value))
                        {
                            StreamUtils.Copy(source, zipOutputStream, buffer);
                        }
                    }
                }
                zipOutputStream.Finish();
            }
        }

        /// <summary>
        /// Zips the whole tree under tempFile, keeping relative paths. Entry names are full paths
        /// with the tempFile text removed, so with tempFile C:\t the file C:\t\a\b.txt becomes
        /// \a\b.txt. Folders are added as directory entries, so empty ones are kept.
        /// </summary>
        public static void CreateZipFileByFolderList(string tempFile, string zipFile)
        {
            string directoryName = Path.GetDirectoryName(zipFile);
            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }
            using (ZipFile zip = ZipFile.Create(zipFile))
            {
                zip.BeginUpdate();
                foreach (string text in ReadFolderContent(tempFile))
                {
                    if (File.Exists(text))
                    {
                        zip.Add(text, text.Replace(tempFile, string.Empty));
                        continue;
                    }
                    // The root reduces to an empty name and is skipped; every other folder becomes
                    // a directory entry.
                    string text2 = text.Replace(tempFile, string.Empty);
                    if (!string.IsNullOrEmpty(text2))
                    {
                        zip.AddDirectory(text2);
                    }
                }
                zip.CommitUpdate();
                zip.Close();
            }
        }

        /// <summary>
        /// Lists the folder itself, then each subfolder's listing recursively, then the folder's
        /// files, so every folder comes before its contents.
        /// </summary>
        private static string[] ReadFolderContent(string folder)
        {
            List<string> list = new List<string>();
            list.Add(folder);
            foreach (string folder2 in Directory.GetDirectories(folder))
            {
                list.AddRange(ReadFolderContent(folder2));
            }
            list.AddRange(Directory.GetFiles(folder));
            return list.ToArray();
        }

        /// <summary>
        /// Extracts each entry under path, creating folders as needed. An entry whose resolved path
        /// lies outside the extraction folder throws InvalidDataException; entries written before
        /// that point stay on disk.
        /// </summary>
        public static void ExtractZipFile(string zipFile, string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            // The trailing separator makes the prefix check exact: with base C:\out\ a resolved
            // C:\out2\x fails, whereas plain C:\out would match it.
            string basePath = Path.GetFullPath(path);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            using (ZipInputStream stream = new ZipInputStream(new FileStream(zipFile, FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                ZipEntry nextEntry;
                while ((nextEntry = stream.GetNextEntry()) != null)
                {
                    string text = Path.GetFullPath(Path.Combine(basePath, nextEntry.Name));
                    if (!text.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new InvalidDataException("Zip entry '" + nextEntry.Name + "' is outside the extraction folder.");
                    }
                    string directoryName = Path.GetDirectoryName(text);
                    if (!string.IsNullOrEmpty(directoryName) && !Directory.Exists(directoryName))
                    {
                        Directory.CreateDirectory(directoryName);
                    }
                    // Directory entries need only the folder creation above. File entries
                    // overwrite any existing file and are copied from the current entry in 2 KB
                    // chunks until Read returns 0.
                    if (!nextEntry.IsDirectory)
                    {
                        byte[] buffer = new byte[2048];
                        using (FileStream fileStream = File.Create(text))
                        {
                            int count;
                            while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                fileStream.Write(buffer, 0, count);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recursively copies each file and subfolder into destinyDirectory, creating folders as it
        /// goes and overwriting files that already exist.
        /// </summary>
        public static void CopyDirectoryTree(string sourceDirectory, string destinyDirectory)
        {
            // Adds a trailing separator so child names can be appended by plain concatenation.
            if (destinyDirectory[destinyDirectory.Length - 1] != Path.DirectorySeparatorChar)
            {
                destinyDirectory += Path.DirectorySeparatorChar;
            }
            if (!Directory.Exists(destinyDirectory))
            {
                Directory.CreateDirectory(destinyDirectory);
            }
            string[] fileSystemEntries = Directory.GetFileSystemEntries(sourceDirectory);
            foreach (string text in fileSystemEntries)
            {
                if (Directory.Exists(text))
                {
                    CopyDirectoryTree(text, destinyDirectory + Path.GetFileName(text));
                }
                else
                {
                    File.Copy(text, destinyDirectory + Path.GetFileName(text), overwrite: true);
                }
            }
        }

        public static string GetFileHash(string filePath)
        {
            using (FileStream stream = File.OpenRead(filePath))
            {
                return GetFileHash(stream);
            }
        }

        /// <summary>
        /// Returns the SHA-256 of the whole stream as 64 uppercase hex characters, with
        /// BitConverter's dashes stripped. The stream must be seekable because Position is reset to
        /// 0 first.
        /// </summary>
        public static string GetFileHash(Stream fileContent)
        {
            using (SHA256 sHA = SHA256.Create())
            {
                fileContent.Position = 0L;
                return BitConverter.ToString(sHA.ComputeHash(fileContent)).Replace("-", string.Empty);
            }
        }
    }
}
