/*
 * Wraps local file and directory work behind IFileStorageBiz: existence checks, copy, move and
 * delete, hashing, MIME and data-URI output, text and image loading, and saving from strings,
 * Base64, byte arrays, streams and images. Reads go through GetStream, which copies the whole file
 * into a MemoryStream and closes the file, so the other readers work on an in-memory copy. Every
 * Save method creates the target's directory first and overwrites any existing file. Many members
 * are virtual, so a subclass can replace individual file-system calls.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Fenbeto.Econtent.Ecm.Library.IO.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.IO.Enums;

// ReSharper disable once CheckNamespace
// ReSharper disable CollectionNeverQueried.Local
namespace Fenbeto.Econtent.Ecm.Library.IO.Business
{
    public class FileStorageBiz : IFileStorageBiz
    {
        /// <summary>
        /// Chunk size in bytes for the copy loops in AppendTo and SaveFromStream.
        /// </summary>
        private const int BufferSize = 1024;

        /// <summary>
        /// Appends by rewriting: the existing file is loaded into memory, streamSource is copied
        /// onto its end, and the combined buffer replaces the file. Example: a 10-byte file plus a
        /// 5-byte source ends as a 15-byte file. The async copy runs on the thread pool and Wait
        /// blocks until it ends, so the call is synchronous and any exception surfaces wrapped in
        /// an AggregateException.
        /// </summary>
        public void AppendTo(Stream streamSource, string filePath)
        {
            System.Threading.Tasks.Task.Run(
                async () =>
                {
                    byte[] buffer = new byte[BufferSize];
                    using (Stream finalStream = GetNewOrExistentToAppend(filePath))
                    {
                        // The source is always copied from its start, whatever its position, so it
                        // must be seekable.
                        streamSource.Position = 0;
                        int readasync = await streamSource.ReadAsync(buffer, 0, BufferSize);
                        while (readasync > 0)
                        {
                            await finalStream.WriteAsync(buffer, 0, readasync);
                            readasync = await streamSource.ReadAsync(buffer, 0, BufferSize);
                        }

                        // SaveFromStream rewinds the combined buffer to 0 and writes all of it
                        // with FileMode.Create.
                        SaveFromStream(finalStream, filePath);
                    }
                }).Wait();
        }

        public virtual void CreateDirectory(string directory) { Directory.CreateDirectory(directory); }

        /// <summary>
        /// Null or empty paths give false without touching the file system; FileExists behaves the
        /// same way.
        /// </summary>
        public virtual bool DirectoryExists(string directory)
        {
            return !string.IsNullOrEmpty(directory) && new DirectoryInfo(directory).Exists;
        }

        /// <summary>
        /// Does nothing when the directory is missing; by default it also removes the directory's
        /// contents.
        /// </summary>
        public virtual void DirectoryDelete(string directory, bool recursive = true)
        {
            if (DirectoryExists(directory)) { Directory.Delete(directory, recursive); }
        }

        public virtual bool FileExists(string filePath)
        {
            return !string.IsNullOrEmpty(filePath) && new FileInfo(filePath).Exists;
        }

        public virtual void FileCopy(string sourceFile, string destinationFile, bool overWrite = true)
        {
            File.Copy(sourceFile, destinationFile, overWrite);
        }

        public virtual void FileDelete(string filePath) { File.Delete(filePath); }

        public string GetBase64(string filePath) { return Convert.ToBase64String(GetBytes(filePath)); }

        public byte[] GetBytes(string filePath) { return GetBytes(GetStream(filePath)); }

        /// <summary>
        /// A MemoryStream returns its whole buffer whatever its Position; any other stream is
        /// copied from its current position onward and is not disposed here.
        /// </summary>
        public byte[] GetBytes(Stream stream)
        {
            if (stream is MemoryStream stream1) { return stream1.ToArray(); }

            using (MemoryStream ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// The MemoryStream from GetStream is left open, since a GDI+ image reads from its source
        /// stream for as long as it lives; GetImage does the same.
        /// </summary>
        public Bitmap GetBitmap(string filePath) { return new Bitmap(GetStream(filePath)); }

        public virtual DateTime GetCreationDate(string filePath) { return File.GetCreationTime(filePath); }

        public virtual DirectoryInfo[] GetDirectoriesFrom(string directory)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(directory);
            return dirInfo.GetDirectories();
        }

        /// <summary>
        /// Builds a data URI, for example data:image/png;base64,... for a .png file; a missing file
        /// gives an empty string instead of an exception.
        /// </summary>
        public string GetFileContentToHtml(string filePath)
        {
            if (!FileExists(filePath)) { return string.Empty; }

            string mimeType = GetMimeType(filePath);
            string base64 = GetBase64(filePath);
            return $"data:{mimeType};base64,{base64}";
        }

        /// <summary>
        /// Drops the first character, the leading dot, and parses the rest case-insensitively, so
        /// .JPG and .jpg both give Jpg. An unknown extension leaves the enum at its zero value, and
        /// an empty string throws from Substring.
        /// </summary>
        public FileExtension GetFileExtensionEnum(string extension)
        {
            Enum.TryParse(extension.Substring(1), true, out FileExtension fileExtension);
            return fileExtension;
        }

        /// <summary>
        /// Rewinds to 0 first, so the whole stream is hashed. The result is uppercase hex with
        /// dashes removed (bytes AB 01 give AB01), whereas GetSHA256 returns lowercase hex for the
        /// same digest.
        /// </summary>
        public string GetFileHash(Stream fileContent)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                fileContent.Position = 0;
                return BitConverter.ToString(sha256.ComputeHash(fileContent)).Replace("-", string.Empty);
            }
        }

        public string GetFileHash(string filePath)
        {
            using (Stream stream = GetStream(filePath)) { return GetFileHash(stream); }
        }

        public string GetFileName(string filePath) { return Path.GetFileName(filePath); }

        public virtual FileInfo[] GetFilesFrom(string directory, string pattern = null)
        {
            if (string.IsNullOrEmpty(pattern)) { return new DirectoryInfo(directory).GetFiles(); }

            return new DirectoryInfo(directory).GetFiles(pattern);
        }

        public Image GetImage(string filePath) { return Image.FromStream(GetStream(filePath)); }

        /// <summary>
        /// Returns lowercase hex without dashes, 32 characters long here; the SHA1, SHA256 and
        /// SHA512 variants give 40, 64 and 128.
        /// </summary>
        public string GetMD5(string filePath)
        {
            using (Stream filestream = GetStream(filePath))
            {
                using (MD5 md5 = MD5.Create())
                {
                    return BitConverter.ToString(md5.ComputeHash(filestream)).Replace("-", "")
                        .ToLowerInvariant();
                }
            }
        }

        public string GetMimeType(string filePath) { return MimeMapping.GetMimeMapping(filePath); }

        public virtual DateTime GetModificationDate(string filePath) { return File.GetLastWriteTime(filePath); }

        public string GetSHA1(string filePath)
        {
            using (Stream filestream = GetStream(filePath))
            {
                using (SHA1 sha1 = SHA1.Create())
                {
                    return BitConverter.ToString(sha1.ComputeHash(filestream)).Replace("-", "")
                        .ToLowerInvariant();
                }
            }
        }

        public string GetSHA256(string filePath)
        {
            using (Stream filestream = GetStream(filePath))
            {
                using (SHA256 sha256 = SHA256.Create())
                {
                    return BitConverter.ToString(sha256.ComputeHash(filestream)).Replace("-", "")
                        .ToLowerInvariant();
                }
            }
        }

        public string GetSHA512(string filePath)
        {
            using (Stream filestream = GetStream(filePath))
            {
                using (SHA512 sha512 = SHA512.Create())
                {
                    return BitConverter.ToString(sha512.ComputeHash(filestream)).Replace("-", "")
                        .ToLowerInvariant();
                }
            }
        }

        /// <summary>
        /// A missing, null or empty path throws FileNotFoundException. Otherwise the file is read
        /// into a buffer of its length, copied into a new MemoryStream and closed. The copy is
        /// returned at position 0, and the caller owns it and disposes it.
        /// </summary>
        public virtual Stream GetStream(string filePath)
        {
            if (!FileExists(filePath)) { throw new FileNotFoundException(); }

            MemoryStream ms = new MemoryStream();
            FileStream sourceStream = File.OpenRead(filePath);
            byte[] buffer = new byte[sourceStream.Length];
            sourceStream.Read(buffer, 0, (int) sourceStream.Length);
            ms.Write(buffer, 0, (int) sourceStream.Length);
            sourceStream.Flush();
            sourceStream.Close();
            sourceStream.Dispose();
            ms.Position = 0;
            return ms;
        }

        /// <summary>
        /// Without an encoding, StreamReader honours a byte-order mark and otherwise reads UTF-8.
        /// </summary>
        public string GetTextContent(string filePath, Encoding encoding = null)
        {
            using (Stream stream = GetStream(filePath))
            {
                stream.Position = 0;
                using (StreamReader streamReader = encoding == null
                    ? new StreamReader(stream)
                    : new StreamReader(stream, encoding))
                { return streamReader.ReadToEnd(); }
            }
        }

        public virtual void FileMove(string sourceFilePath, string destinationFilePath)
        {
            File.Move(sourceFilePath, destinationFilePath);
        }

        public void SaveContents(string content, string serverFilePath, Encoding encoding = null)
        {
            // Encoding.GetBytes writes no byte-order mark, so the default output is UTF-8 without
            // one.
            if (encoding == null) { encoding = Encoding.UTF8; }

            SaveFromByteArray(encoding.GetBytes(content), serverFilePath);
        }

        public void SaveFromBase64(string base64Content, string serverFilePath)
        {
            try
            {
                byte[] bytes = Convert.FromBase64String(base64Content);
                SaveFromByteArray(bytes, serverFilePath);
            }
            catch (FormatException ex)
            {
                // The fixed message key replaces the decoder's text; the original error stays
                // available as InnerException.
                throw new FormatException("COULD_NOT_CONVERT_BASE64STRING_TO_FILE", ex);
            }
        }

        public virtual void SaveFromBitmap(Bitmap bitmap, string filePath, ImageFormat imageFormat = null)
        {
            CreateDirectory(Path.GetDirectoryName(filePath));
            if (imageFormat == null) { bitmap.Save(filePath); }
            else { bitmap.Save(filePath, imageFormat); }
        }

        public virtual void SaveFromByteArray(byte[] byteContent, string filePath)
        {
            CreateDirectory(Path.GetDirectoryName(filePath));
            File.WriteAllBytes(filePath, byteContent);
        }

        public virtual void SaveFromImage(Image image, string filePath, ImageFormat imageFormat)
        {
            CreateDirectory(Path.GetDirectoryName(filePath));
            if (imageFormat == null) { image.Save(filePath); }
            else { image.Save(filePath, imageFormat); }
        }

        /// <summary>
        /// Flushes and rewinds the source, so the whole stream is written no matter where the
        /// caller left it; FileMode.Create truncates an existing file. The source stream stays open
        /// for its owner.
        /// </summary>
        public virtual void SaveFromStream(Stream stream, string filePath)
        {
            CreateDirectory(Path.GetDirectoryName(filePath));
            stream.Flush();
            stream.Position = 0;
            using (FileStream destinationFileStream =
                new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite))
            {
                byte[] buf = new byte[BufferSize];
                int readbuffer = stream.Read(buf, 0, BufferSize);
                while (readbuffer > 0)
                {
                    destinationFileStream.Write(buf, 0, readbuffer);
                    readbuffer = stream.Read(buf, 0, BufferSize);
                }
            }
        }

        /// <summary>
        /// A missing file gives an empty MemoryStream; otherwise the in-memory copy is positioned
        /// at its end, so AppendTo's writes extend it.
        /// </summary>
        private Stream GetNewOrExistentToAppend(string filePath)
        {
            if (!FileExists(filePath)) { return new MemoryStream(); }

            Stream stream = GetStream(filePath);
            stream.Seek(stream.Length, SeekOrigin.Begin);
            return stream;
        }
    }
}
